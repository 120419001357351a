/*
 * Defines the discovery mute request, which carries no parameter data. The parameterless
 * constructor uses RdmPayload, which sizes the buffer from this attribute's Max_PDL of zero.
 */
namespace QuataNex.Common.Protocols.E120.Payloads
{
    [RdmPayload(Constants.RDM_COMMAND_CLASS.DISCOVERY, Constants.RDM_PID.DISC_MUTE, Min_PDL = 0x00, Max_PDL = 0x00, FormalName = "DISCOVERY_DISC_MUTE", HelpfulName = "", CanSendToSubDevices = false, Description = "", PageNumber = "35", IsRequired = true)]
    public class DISCOVERY_DISC_MUTE : RdmPayload
    {
        public DISCOVERY_DISC_MUTE(IBuffer packet) : base(packet) { }
        public DISCOVERY_DISC_MUTE() { }
    }
}
