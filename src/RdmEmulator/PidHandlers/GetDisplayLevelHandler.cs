/*
 * Answers GET DISPLAY_LEVEL by reading DisplayLevel from the addressed device's
 * DisplaySettingsStore into one response payload that is reused across requests.
 */
using QuataNex.Common.Protocols.E120;
using static QuataNex.Common.Protocols.E120.Constants;
using QuataNex.Common.Protocols.E120.Payloads;
using QuataNex.RdmEmulator.StorageTypes;

namespace QuataNex.RdmEmulator.PidHandlers
{
    class GetDisplayLevelHandler : AHandler
    {
        static GetDisplayLevelHandler() {
            StorageRequirements[typeof(GetDisplayLevelHandler)] = new[] { typeof(DisplaySettingsStore) };
        }

        private readonly GET_RESPONSE_DISPLAY_LEVEL response = new GET_RESPONSE_DISPLAY_LEVEL();

        public GetDisplayLevelHandler(IEmulatedRdmDevice device)
            : base(RDM_COMMAND_CLASS.GET, RDM_PID.DISPLAY_LEVEL, device, true, false)
        {
        }

        public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket)
        {
            // The sub-device number from the packet is used unchanged as the index into
            // RootDevice.SubDevices, 0 included.
            DisplaySettingsStore displayStore = RootDevice.SubDevices[rdmPacket.SubDevice].GetShardData<DisplaySettingsStore>();

            response.DisplayLevel = displayStore.DisplayLevel.Get();

            return new RdmResponseInfo(rdmPacket, response);
        }
    }
}
