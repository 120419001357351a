/*
 * Answers GET INTERFACE_LABEL for interface 1 only, with a DATA_OUT_OF_RANGE NACK for any other
 * identifier. It reads the label from the root device's NetworkSettingsStore each time a request
 * arrives.
 */
using QuataNex.Common.Protocols.E120;
using static QuataNex.Common.Protocols.E120.Constants;
using QuataNex.Common.Protocols.E120.Payloads;
using System;
using QuataNex.LPE.Core;
using QuataNex.RdmEmulator.StorageTypes;

namespace QuataNex.RdmEmulator.PidHandlers {
    /// <summary>
    /// GET INTERFACE_LABEL
    /// </summary>
    internal class GetInterfaceLabelHandler : ANetworkDeviceHandler {

        static GetInterfaceLabelHandler() {
            StorageRequirements[typeof(GetInterfaceLabelHandler)] = new Type[] { typeof(NetworkSettingsStore) };
        }

        public GetInterfaceLabelHandler(IEmulatedRdmDevice device, IVirtualNetworkDevice networkDevice) : base(networkDevice, RDM_COMMAND_CLASS.GET, RDM_PID.INTERFACE_LABEL, device, false) {
        }

        public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket) {
            if (rdmPacket.Payload is GET_INTERFACE_LABEL) {
                var p = rdmPacket.Payload as GET_INTERFACE_LABEL;
                // Same single-interface rule as the hardware address handler, so both PIDs accept
                // exactly the identifiers listed by LIST_INTERFACES.
                if (p.InterfaceIdentifier != 1) {
                    return Nack(rdmPacket, RDM_NACK_REASONS.DATA_OUT_OF_RANGE);
                }

                var store = RootDevice.GetShardData<NetworkSettingsStore>();
                // A new response is built for each request, so a label changed in the store shows
                // up in the next GET.
                var response = new GET_RESPONSE_INTERFACE_LABEL(1, store.InterfaceLabel.Get());
                return new RdmResponseInfo(rdmPacket, response);
            }

            return null;
        }

    }
}
