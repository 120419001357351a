/*
 * Answers GET DISPLAY_INVERT by reading the DisplayInvert value from the DisplaySettingsStore of
 * the addressed device and copying it into one response payload that the handler reuses for every
 * request.
 */
using QuataNex.Common.Protocols.E120;
using static QuataNex.Common.Protocols.E120.Constants;
using QuataNex.Common.Protocols.E120.Payloads;
using QuataNex.RdmEmulator.StorageTypes;

namespace QuataNex.RdmEmulator.PidHandlers
{
    class GetDisplayInvertHandler : AHandler
    {
        static GetDisplayInvertHandler() {
            StorageRequirements[typeof(GetDisplayInvertHandler)] = new[] { typeof(DisplaySettingsStore) };
        }

        private readonly GET_RESPONSE_DISPLAY_INVERT response = new GET_RESPONSE_DISPLAY_INVERT();

        public GetDisplayInvertHandler(IEmulatedRdmDevice device)
            : base(RDM_COMMAND_CLASS.GET, RDM_PID.DISPLAY_INVERT, device, true, false)
        {
        }

        public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket)
        {
            // The packet's sub-device number indexes RootDevice.SubDevices directly, with no
            // separate branch for the root.
            DisplaySettingsStore displayStore = RootDevice.SubDevices[rdmPacket.SubDevice].GetShardData<DisplaySettingsStore>();

            response.DisplayInversion = displayStore.DisplayInvert.Get();

            return new RdmResponseInfo(rdmPacket, response);
        }
    }
}
