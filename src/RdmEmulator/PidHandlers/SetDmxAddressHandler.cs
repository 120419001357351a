/*
 * Handles SET DMX_START_ADDRESS by validating the requested address and picking the root store,
 * every sub-device's store, or one sub-device's store. The address is written unless the store is
 * missing or its address value is locked. Refusals come back as NACKs with DATA_OUT_OF_RANGE,
 * HARDWARE_FAULT or WRITE_PROTECT, and payloads of any other type yield null.
 */
using QuataNex.Common.Protocols.E120;
using static QuataNex.Common.Protocols.E120.Constants;
using QuataNex.Common.Protocols.E120.Payloads;
using QuataNex.RdmEmulator.StorageTypes;

namespace QuataNex.RdmEmulator.PidHandlers
{
    class SetDmxAddressHandler : AHandler
    {
        /// <summary>
        /// DmxAddressStore of the device passed to the constructor, used for requests addressed to
        /// sub-device ROOT.
        /// </summary>
        private DmxAddressStore rootDmxStore;
        static SetDmxAddressHandler() {
            StorageRequirements[typeof(SetDmxAddressHandler)] = new[] { typeof(DmxAddressStore) };
        }

        private readonly SET_RESPONSE_DMX_START_ADDRESS response = new SET_RESPONSE_DMX_START_ADDRESS();

        public SetDmxAddressHandler(IEmulatedRdmDevice device)
            : base(RDM_COMMAND_CLASS.SET, RDM_PID.DMX_START_ADDRESS, device, true, true)
        {
            rootDmxStore = Device.GetShardData<DmxAddressStore>();
        }

        public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket)
        {   

            if (rdmPacket.Payload is SET_DMX_START_ADDRESS payload)
            {

                // Zero and anything above 512 are refused before any store is looked up; for
                // example 1 and 512 pass, while 0 and 513 are refused.
                if (payload.DMX512Address == 0) {
                    return Nack(rdmPacket, RDM_NACK_REASONS.DATA_OUT_OF_RANGE);
                }
                if(payload.DMX512Address > 512) {
                    return Nack(rdmPacket, RDM_NACK_REASONS.DATA_OUT_OF_RANGE);
                }
                
                DmxAddressStore store = null;
                // ROOT uses the cached store, ALL_SUBDEVICES loops and returns from inside its
                // branch, and any other number indexes RootDevice.SubDevices.
                if (rdmPacket.SubDevice == (ushort)RDM_DEFINED_SUBDEVICE.ROOT)
                {
                    store = rootDmxStore;
                }
                else if (rdmPacket.SubDevice == (ushort)RDM_DEFINED_SUBDEVICE.ALL_SUBDEVICES)
                {
                    // Each sub-device is checked and written before the loop moves on. A missing
                    // or locked store partway through therefore leaves earlier sub-devices with
                    // the new address while the reply is a NACK. For example, with three
                    // sub-devices and the second locked, only the first is changed.
                    foreach (var sd in RootDevice.SubDevices)
                    {
                        store = sd.GetShardData<DmxAddressStore>();
                        if (store == null) {
                            return Nack(rdmPacket, RDM_NACK_REASONS.HARDWARE_FAULT);
                        }

                        if (store.DmxAddress.IsLocked)
                        {
                            return Nack(rdmPacket, RDM_NACK_REASONS.WRITE_PROTECT);
                        }
                        store.DmxAddress.Set(payload.DMX512Address);
                    }
                    return new RdmResponseInfo(rdmPacket, response);
                }
                else
                {
                    store = RootDevice.SubDevices[rdmPacket.SubDevice].GetShardData<DmxAddressStore>();
                }

                if (store == null) {
                    return Nack(rdmPacket, RDM_NACK_REASONS.HARDWARE_FAULT);
                }

                // A locked address is refused with WRITE_PROTECT and left unchanged.
                if(store.DmxAddress.IsLocked) {
                    return Nack(rdmPacket, RDM_NACK_REASONS.WRITE_PROTECT);
                }
                
                store.DmxAddress.Set(payload.DMX512Address);

                return new RdmResponseInfo(rdmPacket, response);
            }

            return null;
        }
    }
}
