/*
 * SET response for RDM traffic enable, with no parameter data because minimum and maximum length
 * are both 0, so it adds no fields.
 */
namespace QuataNex.Common.Protocols.E120.Payloads
{
	[RdmPayload(Constants.RDM_COMMAND_CLASS.SET_RESPONSE, Constants.RDM_PID.RDM_TRAFFIC_ENABLE, Min_PDL = 0, Max_PDL = 0, StandardDocument = StandardDocuments.E137_7, FormalName = "SET_RESPONSE_RDM_TRAFFIC_ENABLE", HelpfulName = "", Description = "", PageNumber = "29")]
	public class SET_RESPONSE_RDM_TRAFFIC_ENABLE : RdmPayload
	{
		#region Constructors
		public SET_RESPONSE_RDM_TRAFFIC_ENABLE(IBuffer packet) : base(packet)
		{
		}

		public SET_RESPONSE_RDM_TRAFFIC_ENABLE() : base()
		{
		}
		#endregion

	}
}
