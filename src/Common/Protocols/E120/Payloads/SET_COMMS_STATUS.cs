/*
 * Models the SET for communication status, which has no payload; the attribute fixes PDL at zero
 * and forbids sub-device targets.
 */
namespace QuataNex.Common.Protocols.E120.Payloads
{
    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET, Constants.RDM_PID.COMMS_STATUS, Min_PDL = 0, Max_PDL = 0, FormalName = "SET_COMMS_STATUS", HelpfulName = "", CanSendToSubDevices = false, Description = "", PageNumber = "45")]
    public class SET_COMMS_STATUS : RdmPayload
    {
        public SET_COMMS_STATUS(IBuffer packet) : base(packet) { }
        public SET_COMMS_STATUS() { }
    }
}
