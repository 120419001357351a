/*
 * Defines the discovery un-mute request. It reuses the empty mute layout through inheritance, and
 * its own attribute gives it a separate command class and PID key in the payload registry.
 */
namespace QuataNex.Common.Protocols.E120.Payloads
{
    [RdmPayload(Constants.RDM_COMMAND_CLASS.DISCOVERY, Constants.RDM_PID.DISC_UN_MUTE, Min_PDL = 0x00, Max_PDL = 0x00, FormalName = "DISCOVERY_DISC_UN_MUTE", HelpfulName = "", CanSendToSubDevices = false, Description = "", PageNumber = "36", IsRequired = true)]
    public class DISCOVERY_DISC_UN_MUTE : DISCOVERY_DISC_MUTE
    {
        public DISCOVERY_DISC_UN_MUTE(IBuffer packet) : base(packet) { }
        public DISCOVERY_DISC_UN_MUTE() { }
    }
}
