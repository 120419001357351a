/*
 * Models the GET for communication status, which has no payload; its attribute allows neither
 * parameter data nor sub-device targets.
 */
namespace QuataNex.Common.Protocols.E120.Payloads
{
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET, Constants.RDM_PID.COMMS_STATUS, Min_PDL = 0, Max_PDL = 0, FormalName = "GET_COMMS_STATUS", HelpfulName = "", CanSendToSubDevices = false, Description = "", PageNumber = "44")]
    public class GET_COMMS_STATUS : RdmPayload
    {
        public GET_COMMS_STATUS(IBuffer packet) : base(packet) { }

        public GET_COMMS_STATUS() { }
    }
}
