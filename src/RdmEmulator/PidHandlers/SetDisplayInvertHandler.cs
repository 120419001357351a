/*
 * Handles SET DISPLAY_INVERT by range-checking the requested inversion value and writing it into
 * the DisplaySettingsStore of every sub-device or of the one addressed sub-device. It then replies
 * with a fixed response payload. Payloads of any other type yield null.
 */
using QuataNex.Common.Protocols.E120;
using static QuataNex.Common.Protocols.E120.Constants;
using QuataNex.Common.Protocols.E120.Payloads;
using QuataNex.RdmEmulator.StorageTypes;

namespace QuataNex.RdmEmulator.PidHandlers
{
    class SetDisplayInvertHandler : AHandler
    {
        static SetDisplayInvertHandler() {
            StorageRequirements[typeof(SetDisplayInvertHandler)] = new[] { typeof(DisplaySettingsStore) };
        }

        private readonly SET_RESPONSE_DISPLAY_INVERT response = new SET_RESPONSE_DISPLAY_INVERT();

        public SetDisplayInvertHandler(IEmulatedRdmDevice device)
            : base(RDM_COMMAND_CLASS.SET, RDM_PID.DISPLAY_INVERT, device, true, true)
        {
        }

        public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket)
        {
            if (rdmPacket.Payload is SET_DISPLAY_INVERT payload)
            {
                var inversion = payload.DisplayInversion;
                // Values 0, 1 and 2 pass, while 3 or higher is refused with DATA_OUT_OF_RANGE
                // before any store is touched.
                if(inversion > 0x02) {
                    return Nack(rdmPacket, RDM_NACK_REASONS.DATA_OUT_OF_RANGE);
                }

                if (rdmPacket.SubDevice == (ushort)RDM_DEFINED_SUBDEVICE.ALL_SUBDEVICES)
                {
                    // Sub-devices without a DisplaySettingsStore are skipped by the
                    // null-conditional call, so a broadcast still succeeds when some of them have
                    // none.
                    foreach(var sd in RootDevice.SubDevices) {
                        sd.GetShardData<DisplaySettingsStore>()?.DisplayInvert.Set(inversion, true);
                    }
                }
                else
                {
                    // A single target's store is dereferenced directly and written with the
                    // one-argument Set overload.
                    RootDevice.SubDevices[rdmPacket.SubDevice].GetShardData<DisplaySettingsStore>().DisplayInvert.Set(inversion);
                }

                return new RdmResponseInfo(rdmPacket, response);
            }

            return null;
        }
    }
}
