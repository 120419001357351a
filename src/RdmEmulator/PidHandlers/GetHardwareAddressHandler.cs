/*
 * Answers GET INTERFACE_HARDWARE_ADDRESS_TYPE1 for the single emulated interface. It reads the MAC
 * from the root device's NetworkSettingsStore, which the static constructor registers as a storage
 * requirement. An interface identifier other than 1 gets a DATA_OUT_OF_RANGE NACK. A missing
 * address gets a HARDWARE_FAULT NACK. Otherwise one reused payload object is filled and returned.
 */
using QuataNex.Common.Protocols.E120;
using static QuataNex.Common.Protocols.E120.Constants;
using QuataNex.Common.Protocols.E120.Payloads;
using System;
using QuataNex.LPE.Core;
using QuataNex.RdmEmulator.StorageTypes;

namespace QuataNex.RdmEmulator.PidHandlers {
    /// <summary>
    /// GET INTERFACE_HARDWARE_ADDRESS_TYPE1
    /// </summary>
    internal class GetHardwareAddressHandler : ANetworkDeviceHandler {
        /// <summary>
        /// One payload instance is shared by every request to this handler. Each call overwrites
        /// both fields before the payload is returned.
        /// </summary>
        private readonly GET_RESPONSE_INTERFACE_HARDWARE_ADDRESS_TYPE1 response = new GET_RESPONSE_INTERFACE_HARDWARE_ADDRESS_TYPE1();

        static GetHardwareAddressHandler() {
            // Declares that this handler needs a NetworkSettingsStore, so the store's presence is
            // tied to the handler type rather than to an instance.
            StorageRequirements[typeof(GetHardwareAddressHandler)] = new Type[] { typeof(NetworkSettingsStore) };
        }

        public GetHardwareAddressHandler(IEmulatedRdmDevice device, IVirtualNetworkDevice networkDevice) : base(networkDevice, RDM_COMMAND_CLASS.GET, RDM_PID.INTERFACE_HARDWARE_ADDRESS_TYPE1, device, false) {
        }

        public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket) {
            if (rdmPacket.Payload is GET_INTERFACE_HARDWARE_ADDRESS_TYPE1) {
                var p = rdmPacket.Payload as GET_INTERFACE_HARDWARE_ADDRESS_TYPE1;
                // Only interface 1 exists. For example, a request for interface 2 is refused here
                // before the store is read.
                if (p.InterfaceIdentifier != 1) {
                    return Nack(rdmPacket, RDM_NACK_REASONS.DATA_OUT_OF_RANGE);
                }

                var store = RootDevice.GetShardData<NetworkSettingsStore>();
                if (store.HardwareAddress == null) {
                    // Indicates that this interface has no MAC assigned
                    return Nack(rdmPacket, RDM_NACK_REASONS.HARDWARE_FAULT);
                }

                response.InterfaceIdentifier = 1;
                response.HardwareAddresses = store.HardwareAddress;
                return new RdmResponseInfo(rdmPacket, response);
            }

            // Any payload that is not this GET request makes the method return null.
            return null;
        }
    }
}
