/*
 * Answers GET DMX_START_ADDRESS for the root or one sub-device by reading the address from that
 * device's DmxAddressStore. When the device's current personality has a footprint of zero, the
 * address is reported as 0xFFFF instead.
 */
using QuataNex.Common.Protocols.E120;
using static QuataNex.Common.Protocols.E120.Constants;
using QuataNex.Common.Protocols.E120.Payloads;
using QuataNex.RdmEmulator.StorageTypes;

namespace QuataNex.RdmEmulator.PidHandlers
{
    class GetDmxAddressHandler : AHandler
    {
        /// <summary>
        /// Root device's store, looked up once in the constructor and read when the request targets
        /// sub-device 0.
        /// </summary>
        private readonly DmxAddressStore rootDmxStore;
        static GetDmxAddressHandler() {
            StorageRequirements[typeof(GetDmxAddressHandler)] = new[] { typeof(DmxAddressStore) };
        }

        GET_RESPONSE_DMX_START_ADDRESS response = new GET_RESPONSE_DMX_START_ADDRESS();


        public GetDmxAddressHandler(IEmulatedRdmDevice device)
            : base(RDM_COMMAND_CLASS.GET, RDM_PID.DMX_START_ADDRESS, device, true, false)
        {
            rootDmxStore = Device.GetShardData<DmxAddressStore>();
        }

        public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket) {
            ushort? address = null;
            if (rdmPacket.SubDevice == 0)
            {
                address = rootDmxStore.DmxAddress.Get();
                // A footprint of 0 overrides the stored value; for example, a stored address of 1
                // is reported as 0xFFFF.
                if (RootDevice.GetCurrentPersonality().Footprint == 0)
                {
                    address = 0XFFFF;
                }
            }
            else
            {
                // The null-conditional lookups leave address null when the sub-device has no
                // DmxAddressStore. The footprint check that follows can still replace that null
                // with 0xFFFF, so no NACK is sent in that case.
                address = RootDevice.SubDevices[rdmPacket.SubDevice]?.GetShardData<DmxAddressStore>()?.DmxAddress.Get();
                if (RootDevice.SubDevices[rdmPacket.SubDevice].GetCurrentPersonality().Footprint == 0)
                {
                    address = 0XFFFF;
                }
            }

            // Null here means no stored address was found and the footprint override did not
            // apply.
            if (address == null) {
                return Nack(rdmPacket, RDM_NACK_REASONS.HARDWARE_FAULT);
            }
            response.DMX512Address = address.Value;

            return new RdmResponseInfo(rdmPacket, response);
        }
    }
}
