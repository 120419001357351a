/*
 * Handles SET MAXIMUM_LEVEL by storing the requested level in the DimmerLevelSettingsStore of
 * every sub-device, or of the one addressed sub-device, and replying with a reused response
 * payload. Other payload types yield null.
 */
using QuataNex.Common.Protocols.E120;
using static QuataNex.Common.Protocols.E120.Constants;
using QuataNex.Common.Protocols.E120.Payloads;
using QuataNex.RdmEmulator.StorageTypes;

namespace QuataNex.RdmEmulator.PidHandlers
{
    class SetMaximumDimmerLevelHandler : AHandler
    {
        static SetMaximumDimmerLevelHandler() {
            StorageRequirements[typeof(SetMaximumDimmerLevelHandler)] = new[] { typeof(DimmerLevelSettingsStore) };
        }

        private readonly SET_RESPONSE_MAXIMUM_LEVEL response = new SET_RESPONSE_MAXIMUM_LEVEL();

        public SetMaximumDimmerLevelHandler(IEmulatedRdmDevice device)
            : base(RDM_COMMAND_CLASS.SET, RDM_PID.MAXIMUM_LEVEL, device, true, true)
        {
        }

        public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket)
        {
            if (rdmPacket.Payload is SET_MAXIMUM_LEVEL payload)
            {
                // The level is stored as given; no range check is made.
                ushort maxLevel = payload.MaximumLevel;
                if (rdmPacket.SubDevice == (ushort)RDM_DEFINED_SUBDEVICE.ALL_SUBDEVICES)
                {
                    // Each sub-device's store is dereferenced without a null check. These
                    // broadcast writes pass true as the second argument, while the single-target
                    // write uses the one-argument overload.
                    foreach(var sd in RootDevice.SubDevices) {
                        sd.GetShardData<DimmerLevelSettingsStore>().MaximumLevel.Set(maxLevel, true);
                    }
                   
                }
                else
                {
                    RootDevice.SubDevices[rdmPacket.SubDevice].GetShardData<DimmerLevelSettingsStore>().MaximumLevel.Set(maxLevel);
                }

                return new RdmResponseInfo(rdmPacket, response);
            }

            return null;
        }
    }
}
