/*
 * GET request for the background queued status policy, which carries no parameter data because
 * minimum and maximum length are both 0, so it adds no fields to RdmPayload.
 */
namespace QuataNex.Common.Protocols.E120.Payloads
{
	[RdmPayload(Constants.RDM_COMMAND_CLASS.GET, Constants.RDM_PID.BACKGROUND_QUEUED_STATUS_POLICY, Min_PDL = 0, Max_PDL = 0, StandardDocument = StandardDocuments.E137_7, FormalName = "GET_BACKGROUND_QUEUED_STATUS_POLICY", HelpfulName = "", Description = "", PageNumber = "42")]
	public class GET_BACKGROUND_QUEUED_STATUS_POLICY : RdmPayload
	{
		#region Constructors
		public GET_BACKGROUND_QUEUED_STATUS_POLICY(IBuffer packet) : base(packet)
		{
		}

		public GET_BACKGROUND_QUEUED_STATUS_POLICY() : base()
		{
		}
		#endregion

	}
}
