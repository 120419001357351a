/*
 * Answers GET and SET of IPV4_STATIC_ADDRESS for interface 1 using the root device's network
 * settings store. GET reports the store's current address and netmask, but only while the store
 * says it is statically addressed; otherwise it NACKs with HARDWARE_FAULT. SET validates the
 * address against its netmask and then writes both into the store's to-be-applied properties.
 * Those properties are separate from the IpAddress and NetMask that GET reads.
 */
using QuataNex.Common.Ethernet;
using QuataNex.Common.Protocols.E120;
using static QuataNex.Common.Protocols.E120.Constants;
using QuataNex.LPE.Core;
using QuataNex.RdmEmulator.StorageTypes;

namespace QuataNex.RdmEmulator.PidHandlers
{
    /// <summary>
    ///     Handles requests for IPv4 Static Address
    /// </summary>
    internal class GetIPv4StaticAddressHandler : ANetworkDeviceHandler
    {
        /// <summary>
        ///     Static constructor
        /// </summary>
        static GetIPv4StaticAddressHandler()
        {
            // This is registered in the static dictionary keyed by handler type;
            // GetStorageRequirements returns an empty array for any type missing from it.
            StorageRequirements[typeof(GetIPv4StaticAddressHandler)] = new[] { typeof(NetworkSettingsStore) };
        }

        /// <summary>
        ///     The response to be sent to the requesting controller
        /// </summary>
        private readonly Common.Protocols.E120.Payloads.GET_RESPONSE_IPV4_STATIC_ADDRESS response
            = new Common.Protocols.E120.Payloads.GET_RESPONSE_IPV4_STATIC_ADDRESS();

        /// <summary>
        ///     Constructor
        /// </summary>
        public GetIPv4StaticAddressHandler(IEmulatedRdmDevice device, IVirtualNetworkDevice networkDevice) :
            base(networkDevice, RDM_COMMAND_CLASS.GET, RDM_PID.IPV4_STATIC_ADDRESS, device, false)
        {
        }


        /// <summary>
        ///     Message-processing method
        /// </summary>
        public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket)
        {
            if (!(rdmPacket.Payload is Common.Protocols.E120.Payloads.GET_IPV4_STATIC_ADDRESS payload)) return null;
            // Interface 1 is the only one accepted; any other identifier is answered with
            // DATA_OUT_OF_RANGE before the store is touched.
            if (payload.InterfaceIdentifier != 1) return Nack(rdmPacket, RDM_NACK_REASONS.DATA_OUT_OF_RANGE);

            var networkSettings = RootDevice.GetShardData<NetworkSettingsStore>();
            // When the store is not statically addressed, the request is NACKed with
            // HARDWARE_FAULT instead of reporting the current address and netmask.
            if (networkSettings.IsStaticallyAddressed == false)
                return Nack(rdmPacket, RDM_NACK_REASONS.HARDWARE_FAULT);

            response.InterfaceIdentifier = 1;
            // These are the store's current IpAddress and NetMask, not the pending pair that the
            // SET handler below writes.
            response.IPv4 = networkSettings.IpAddress;
            response.Netmask = networkSettings.NetMask;

            return new RdmResponseInfo(rdmPacket, response);
        }
    }


    /// <summary>
    ///     Handler for Static IPv4 Address set-commands
    /// </summary>
    internal class SetIPv4StaticAddressHandler : ANetworkDeviceHandler
    {
        /// <summary>
        ///     Static constructor
        /// </summary>
        static SetIPv4StaticAddressHandler()
        {
            StorageRequirements[typeof(SetIPv4StaticAddressHandler)] = new[] { typeof(NetworkSettingsStore) };
        }


        /// <summary>
        ///     The response to send to the controling console when this handler succeeds
        /// </summary>
        private readonly Common.Protocols.E120.Payloads.SET_RESPONSE_IPV4_STATIC_ADDRESS response
            = new Common.Protocols.E120.Payloads.SET_RESPONSE_IPV4_STATIC_ADDRESS();

        /// <summary>
        ///     Constructor
        /// </summary>
        public SetIPv4StaticAddressHandler(IEmulatedRdmDevice device, IVirtualNetworkDevice networkDevice) :
            base(networkDevice, RDM_COMMAND_CLASS.SET, RDM_PID.IPV4_STATIC_ADDRESS, device, false)
        {
        }


        /// <summary>
        ///     Handles setting the static IPv4 address to be applied
        /// </summary>
        public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket)
        {
            if (!(rdmPacket.Payload is Common.Protocols.E120.Payloads.SET_IPV4_STATIC_ADDRESS payload)) return null;
            if (payload.InterfaceIdentifier != 1) return Nack(rdmPacket, RDM_NACK_REASONS.DATA_OUT_OF_RANGE);
            // The address is checked together with its netmask through IsValidIPv4; a combination
            // it rejects gets DATA_OUT_OF_RANGE and nothing is stored.
            if (payload.IPv4.IsValidIPv4(payload.Netmask) == false)
                return Nack(rdmPacket, RDM_NACK_REASONS.DATA_OUT_OF_RANGE);

            var networkSettings = RootDevice.GetShardData<NetworkSettingsStore>();
            // The address and netmask are staged as pending values; this handler never writes the
            // current IpAddress or NetMask.
            networkSettings.StaticIPToBeApplied = new IPv4Address(payload.IPv4);
            networkSettings.NetMaskToBeApplied = payload.Netmask;

            return new RdmResponseInfo(rdmPacket, response);
        }
    }
}
