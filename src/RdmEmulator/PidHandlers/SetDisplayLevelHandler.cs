/*
 * Handles SET DISPLAY_LEVEL by writing the requested level into the DisplaySettingsStore of every
 * sub-device, or of the one addressed sub-device, and replying with a reused response payload.
 * Other payload types yield null.
 */
using QuataNex.Common.Protocols.E120;
using static QuataNex.Common.Protocols.E120.Constants;
using QuataNex.Common.Protocols.E120.Payloads;
using QuataNex.RdmEmulator.StorageTypes;

namespace QuataNex.RdmEmulator.PidHandlers
{
    class SetDisplayLevelHandler : AHandler
    {
        static SetDisplayLevelHandler() {
            StorageRequirements[typeof(SetDisplayLevelHandler)] = new[] { typeof(DisplaySettingsStore) };
        }

        private readonly SET_RESPONSE_DISPLAY_LEVEL response = new SET_RESPONSE_DISPLAY_LEVEL();

        public SetDisplayLevelHandler(IEmulatedRdmDevice device)
            : base(RDM_COMMAND_CLASS.SET, RDM_PID.DISPLAY_LEVEL, device, true, true)
        {
        }

        public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket)
        {
            if (rdmPacket.Payload is SET_DISPLAY_LEVEL payload)
            {
                // Any byte value is accepted; no range check is made before storing.
                var level = payload.DisplayLevel;


                if (rdmPacket.SubDevice == (ushort)RDM_DEFINED_SUBDEVICE.ALL_SUBDEVICES)
                {
                    // Sub-devices lacking a DisplaySettingsStore are skipped through the
                    // null-conditional call, and each write passes true as the second argument.
                    foreach(var sd in RootDevice.SubDevices) {
                        sd.GetShardData<DisplaySettingsStore>()?.DisplayLevel.Set(level, true);
                    }
                }
                else
                {
                    // The single-target path indexes RootDevice.SubDevices with the packet's
                    // number and uses the one-argument Set overload.
                    RootDevice.SubDevices[rdmPacket.SubDevice].GetShardData<DisplaySettingsStore>().DisplayLevel.Set(level);
                }

                return new RdmResponseInfo(rdmPacket, response);
            }

            return null;
        }
    }
}
