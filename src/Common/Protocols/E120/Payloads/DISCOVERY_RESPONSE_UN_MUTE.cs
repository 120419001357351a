/*
 * Models the discovery un-mute reply. It has the same control field and optional binding UID
 * layout as the mute reply and differs only in the command class and PID key on its attribute.
 */
namespace QuataNex.Common.Protocols.E120.Payloads
{
    [RdmPayload(Constants.RDM_COMMAND_CLASS.DISCOVERY_RESPONSE, Constants.RDM_PID.DISC_UN_MUTE, Min_PDL = 0x02, Max_PDL = 0x08, FormalName = "DISCOVERY_RESPONSE_DISC_UN_MUTE", HelpfulName = "", CanSendToSubDevices = false, Description = "", PageNumber = "36", IsRequired = true)]
    public class DISCOVERY_RESPONSE_UN_MUTE : DISCOVERY_RESPONSE_MUTE
    {
        public DISCOVERY_RESPONSE_UN_MUTE(IBuffer packet) : base(packet) { }
        public DISCOVERY_RESPONSE_UN_MUTE(RdmUid BindingUID, Constants.RDM_Mute_Response_Control_Field ControlField) : base(BindingUID, ControlField) { }
    }
}
