/*
 * Handles SET MINIMUM_LEVEL by checking the raw on-below-minimum flag and then writing the
 * increasing and decreasing minimum levels and the flag. The values go into the
 * DimmerLevelSettingsStore of every sub-device or of one addressed sub-device, and the handler
 * replies with a reused response payload. Payloads of other types yield null.
 */
using QuataNex.Common.Protocols.E120;
using static QuataNex.Common.Protocols.E120.Constants;
using QuataNex.Common.Protocols.E120.Payloads;
using QuataNex.RdmEmulator.StorageTypes;

namespace QuataNex.RdmEmulator.PidHandlers
{
    class SetMinimumDimmerLevelHandler : AHandler
    {
        static SetMinimumDimmerLevelHandler() {
            StorageRequirements[typeof(SetMinimumDimmerLevelHandler)] = new[] { typeof(DimmerLevelSettingsStore) };
        }

        private readonly SET_RESPONSE_MINIMUM_LEVEL response = new SET_RESPONSE_MINIMUM_LEVEL();

        public SetMinimumDimmerLevelHandler(IEmulatedRdmDevice device)
            : base(RDM_COMMAND_CLASS.SET, RDM_PID.MINIMUM_LEVEL, device, true, true)
        {
        }

        public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket)
        {
            if (rdmPacket.Payload is SET_MINIMUM_LEVEL payload)
            {
                // The raw flag must be 0 or 1. For example, 2 is logged as a warning and refused
                // with DATA_OUT_OF_RANGE before any value is written; the two level values are not
                // range-checked.
                if(payload.OnBelowMinimumRaw > 0x01) {
                    RootDevice.Log.Warn("OnBellowMinium field is iligal.");
                    return Nack(rdmPacket, RDM_NACK_REASONS.DATA_OUT_OF_RANGE);
                }

                // Both branches write the same three values, each with true as the second
                // argument, and fetch the store once per value.
                if (rdmPacket.SubDevice == (ushort)RDM_DEFINED_SUBDEVICE.ALL_SUBDEVICES)
                {
                    foreach(var sd in RootDevice.SubDevices) {
                        sd.GetShardData<DimmerLevelSettingsStore>().MinimumLevelIncreasing.Set(payload.MinimumIncreasing, true);
                        sd.GetShardData<DimmerLevelSettingsStore>().MinimumLevelDecreasing.Set(payload.MinimumDecreasing, true);
                        sd.GetShardData<DimmerLevelSettingsStore>().OnBellowMinimum.Set(payload.OnBelowMinimum, true);
                    }
                }
                else
                {
                    IEmulatedSubDevice sd = RootDevice.SubDevices[rdmPacket.SubDevice];
                    sd.GetShardData<DimmerLevelSettingsStore>().MinimumLevelIncreasing.Set(payload.MinimumIncreasing, true);
                    sd.GetShardData<DimmerLevelSettingsStore>().MinimumLevelDecreasing.Set(payload.MinimumDecreasing, true);
                    sd.GetShardData<DimmerLevelSettingsStore>().OnBellowMinimum.Set(payload.OnBelowMinimum, true);
                }

                return new RdmResponseInfo(rdmPacket, response);
            }

            return null;
        }
    }
}
