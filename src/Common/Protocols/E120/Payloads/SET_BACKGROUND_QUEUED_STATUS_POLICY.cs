/*
 * 1-byte SET request choosing a background queued status policy, held entirely in byte 0.
 */
namespace QuataNex.Common.Protocols.E120.Payloads
{
	[RdmPayload(Constants.RDM_COMMAND_CLASS.SET, Constants.RDM_PID.BACKGROUND_QUEUED_STATUS_POLICY, Min_PDL = 1, Max_PDL = 1, StandardDocument = StandardDocuments.E137_7, FormalName = "SET_BACKGROUND_QUEUED_STATUS_POLICY", HelpfulName = "", Description = "", PageNumber = "43")]
	public class SET_BACKGROUND_QUEUED_STATUS_POLICY : RdmPayload
	{
		#region Constructors
		public SET_BACKGROUND_QUEUED_STATUS_POLICY(IBuffer packet) : base(packet)
		{
		}

		public SET_BACKGROUND_QUEUED_STATUS_POLICY() : base()
		{
		}
		#endregion


		[RdmField("Policy Setting", ToolTip = "")]
		public byte PolicySetting
		{
			// The requested policy is written to byte 0 with no range check.
			get { return this[0]; }
			set { this[0] = value; }
		}
	}
}
