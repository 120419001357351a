/*
 * Models the GET for the sub-device status report threshold. The request carries no data, and its
 * attribute, unlike its neighbours', leaves sub-device targeting at its default.
 */
namespace QuataNex.Common.Protocols.E120.Payloads
{
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET, Constants.RDM_PID.SUB_DEVICE_STATUS_REPORT_THRESHOLD, Min_PDL = 0, Max_PDL = 0, FormalName = "GET_SUB_DEVICE_STATUS_REPORT_THRESHOLD", HelpfulName = "", Description = "", PageNumber = "53")]
    public class GET_SUB_DEVICE_STATUS_REPORT_THRESHOLD : RdmPayload
    {
        public GET_SUB_DEVICE_STATUS_REPORT_THRESHOLD(IBuffer packet) : base(packet) { }
        public GET_SUB_DEVICE_STATUS_REPORT_THRESHOLD() { }
    }
}
