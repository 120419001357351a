using QuataNex.Common.Protocols.E120;
using static QuataNex.Common.Protocols.E120.Constants;
using QuataNex.LPE.Core;
using QuataNex.RdmEmulator.StorageTypes;

namespace QuataNex.RdmEmulator.PidHandlers
{
    /// <summary>
    ///     Handles requests for Current IP Address
    /// </summary>
    internal class GetCurrentIPAddressHandler : ANetworkDeviceHandler
    {
        /// <summary>
        ///     Static constructor
        /// </summary>
        static GetCurrentIPAddressHandler()
        {
            // Declares the NetworkSettingsStore that supplies the address fields reported below.
            StorageRequirements[typeof(GetCurrentIPAddressHandler)] = new[] { typeof(NetworkSettingsStore) };
        }

        /// <summary>
        ///     The response to be sent to the requesting controller
        /// </summary>
        private readonly Common.Protocols.E120.Payloads.GET_RESPONSE_IPV4_CURRENT_ADDRESS response
            = new Common.Protocols.E120.Payloads.GET_RESPONSE_IPV4_CURRENT_ADDRESS();

        /// <summary>
        ///     Constructor
        /// </summary>
        public GetCurrentIPAddressHandler(IEmulatedRdmDevice device, IVirtualNetworkDevice networkDevice) :
            base(networkDevice, RDM_COMMAND_CLASS.GET, RDM_PID.IPV4_CURRENT_ADDRESS, device, false)
        {
        }


        /// <summary>
        ///     Responds to the controller with the current IP address, netmask and DHCP status
        /// </summary>
        public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket)
        {
            // Any other payload type gets no reply; only interface 1 is accepted.
            if (!(rdmPacket.Payload is Common.Protocols.E120.Payloads.GET_IPV4_CURRENT_ADDRESS payload)) return null;
            if (payload.InterfaceIdentifier != 1) return Nack(rdmPacket, RDM_NACK_REASONS.DATA_OUT_OF_RANGE);

            var networkSettings = RootDevice.GetShardData<NetworkSettingsStore>();

            // Every field is written on each call because the response object is reused, so no
            // value carries over from a previous request.
            response.InterfaceIdentifier = 1;
            response.IPv4 = networkSettings.IpAddress;
            response.Netmask = networkSettings.NetMask;
            // The DHCP status is sent with the address so the console can tell whether the current
            // address was leased or set statically.
            response.DHCPStatus = networkSettings.DHCPStatus;

            return new RdmResponseInfo(rdmPacket, response);
        }
    }
}
