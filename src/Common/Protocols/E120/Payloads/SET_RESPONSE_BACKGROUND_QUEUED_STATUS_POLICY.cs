/*
 * SET response for the background queued status policy, which carries no parameter data at all,
 * with minimum and maximum length both 0, and so declares no fields.
 */
namespace QuataNex.Common.Protocols.E120.Payloads
{
	[RdmPayload(Constants.RDM_COMMAND_CLASS.SET_RESPONSE, Constants.RDM_PID.BACKGROUND_QUEUED_STATUS_POLICY, Min_PDL = 0, Max_PDL = 0, StandardDocument = StandardDocuments.E137_7, FormalName = "SET_RESPONSE_BACKGROUND_QUEUED_STATUS_POLICY", HelpfulName = "", Description = "", PageNumber = "43")]
	public class SET_RESPONSE_BACKGROUND_QUEUED_STATUS_POLICY : RdmPayload
	{
		#region Constructors
		public SET_RESPONSE_BACKGROUND_QUEUED_STATUS_POLICY(IBuffer packet) : base(packet)
		{
		}

		public SET_RESPONSE_BACKGROUND_QUEUED_STATUS_POLICY() : base()
		{
		}
		#endregion

	}
}
