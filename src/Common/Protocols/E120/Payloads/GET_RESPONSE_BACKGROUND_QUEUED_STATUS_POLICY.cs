/*
 * 2-byte GET response for the background queued status policy, with the current policy at byte 0
 * and the count of available policy settings at byte 1.
 */
namespace QuataNex.Common.Protocols.E120.Payloads
{
	[RdmPayload(Constants.RDM_COMMAND_CLASS.GET_RESPONSE, Constants.RDM_PID.BACKGROUND_QUEUED_STATUS_POLICY, Min_PDL = 2, Max_PDL = 2, StandardDocument = StandardDocuments.E137_7, FormalName = "GET_RESPONSE_BACKGROUND_QUEUED_STATUS_POLICY", HelpfulName = "", Description = "", PageNumber = "42")]
	public class GET_RESPONSE_BACKGROUND_QUEUED_STATUS_POLICY : RdmPayload
	{
		#region Constructors
		public GET_RESPONSE_BACKGROUND_QUEUED_STATUS_POLICY(IBuffer packet) : base(packet)
		{
		}

		public GET_RESPONSE_BACKGROUND_QUEUED_STATUS_POLICY() : base()
		{
		}
		#endregion


		[RdmField("Current Policy Setting", ToolTip = "")]
		public byte CurrentPolicySetting
		{
			// Returned as stored, with no check that it lies within the count held in byte 1.
			get { return this[0]; }
			set { this[0] = value; }
		}

		[RdmField("Number Of Settings", ToolTip = "")]
		public byte NumberOfPolicySettings
		{
			get { return this[1]; }
			set { this[1] = value; }
		}
	}
}
