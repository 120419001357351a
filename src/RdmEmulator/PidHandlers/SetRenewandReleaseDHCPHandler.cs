/*
 * Handles SET of INTERFACE_RENEW_DHCP and INTERFACE_RELEASE_DHCP for interface 1 on the root
 * device's network settings store. Both handlers run the same checks in the same order: payload
 * type, then interface identifier, then the store must be neither statically addressed nor have
 * DHCP disabled. Each failed check ends the call before RenewDHCP or ReleaseDHCP is invoked.
 */
using QuataNex.Common.Protocols.E120;
using static QuataNex.Common.Protocols.E120.Constants;
using QuataNex.LPE.Core;
using QuataNex.RdmEmulator.StorageTypes;

namespace QuataNex.RdmEmulator.PidHandlers
{
    /// <summary>
    ///     Handler for Renew DHCP Address commands
    /// </summary>
    internal class SetRenewDHCPHandler : ANetworkDeviceHandler
    {
        /// <summary>
        ///     Static constructor
        /// </summary>
        static SetRenewDHCPHandler()
        {
            // This registers the network settings store as the single storage type this handler
            // requires.
            StorageRequirements[typeof(SetRenewDHCPHandler)] = new[] { typeof(NetworkSettingsStore) };
        }

        /// <summary>
        ///     The response to send to the controling console when this handler succeeds
        /// </summary>
        private readonly Common.Protocols.E120.Payloads.SET_RESPONSE_INTERFACE_RENEW_DHCP response
            = new Common.Protocols.E120.Payloads.SET_RESPONSE_INTERFACE_RENEW_DHCP();

        /// <summary>
        ///     Constructor
        /// </summary>
        public SetRenewDHCPHandler(IEmulatedRdmDevice device, IVirtualNetworkDevice networkDevice) :
            base(networkDevice, RDM_COMMAND_CLASS.SET, RDM_PID.INTERFACE_RENEW_DHCP, device, false)
        {
        }

        /// <summary>
        ///     Handles renewing the DHCP address
        /// </summary>
        public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket)
        {
            // A payload of another type returns null, not a NACK.
            if (!(rdmPacket.Payload is Common.Protocols.E120.Payloads.SET_INTERFACE_RENEW_DHCP payload)) return null;
            // Interface 1 is the only identifier accepted; any other gets DATA_OUT_OF_RANGE.
            if (payload.InterfaceIdentifier != 1) return Nack(rdmPacket, RDM_NACK_REASONS.DATA_OUT_OF_RANGE);

            var networkSettings = RootDevice.GetShardData<NetworkSettingsStore>();
            // A statically addressed store is refused with ACTION_NOT_SUPPORTED even if its DHCP
            // flag is set.
            if (networkSettings.IsStaticallyAddressed)
                return Nack(rdmPacket, RDM_NACK_REASONS.ACTION_NOT_SUPPORTED);

            // DHCP must also be enabled. Both refusals use ACTION_NOT_SUPPORTED, so the reply does
            // not show which condition failed.
            if (networkSettings.IsDHCPEnabled == false)
                return Nack(rdmPacket, RDM_NACK_REASONS.ACTION_NOT_SUPPORTED);

            // This is reached only when both state checks pass, and the reply is built after the
            // renew call returns.
            networkSettings.RenewDHCP();

            return new RdmResponseInfo(rdmPacket, response);
        }
    }


    /// <summary>
    ///     Handler for Release DHCP Address commands
    /// </summary>
    internal class SetReleaseDHCPHandler : ANetworkDeviceHandler
    {
        /// <summary>
        ///     Static constructor
        /// </summary>
        static SetReleaseDHCPHandler()
        {
            // This handler has the same single storage requirement as the renew handler.
            StorageRequirements[typeof(SetReleaseDHCPHandler)] = new[] { typeof(NetworkSettingsStore) };
        }

        /// <summary>
        ///     The response to send to the controling console when this handler succeeds
        /// </summary>
        private readonly Common.Protocols.E120.Payloads.SET_RESPONSE_INTERFACE_RELEASE_DHCP response
            = new Common.Protocols.E120.Payloads.SET_RESPONSE_INTERFACE_RELEASE_DHCP();

        /// <summary>
        ///     Constructor
        /// </summary>
        public SetReleaseDHCPHandler(IEmulatedRdmDevice device, IVirtualNetworkDevice networkDevice) :
            base(networkDevice, RDM_COMMAND_CLASS.SET, RDM_PID.INTERFACE_RELEASE_DHCP, device, false)
        {
        }

        /// <summary>
        ///     Handles releasing the DHCP address
        /// </summary>
        public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket)
        {
            if (!(rdmPacket.Payload is Common.Protocols.E120.Payloads.SET_INTERFACE_RELEASE_DHCP payload)) return null;
            if (payload.InterfaceIdentifier != 1) return Nack(rdmPacket, RDM_NACK_REASONS.DATA_OUT_OF_RANGE);

            var networkSettings = RootDevice.GetShardData<NetworkSettingsStore>();
            // This uses the same static-address gate as renewing: a statically addressed store is
            // refused with ACTION_NOT_SUPPORTED.
            if (networkSettings.IsStaticallyAddressed)
                return Nack(rdmPacket, RDM_NACK_REASONS.ACTION_NOT_SUPPORTED);

            // Releasing also requires DHCP to be enabled; otherwise the reply is
            // ACTION_NOT_SUPPORTED with no change to the store.
            if (networkSettings.IsDHCPEnabled == false)
                return Nack(rdmPacket, RDM_NACK_REASONS.ACTION_NOT_SUPPORTED);

            // This is reached only when the payload type, interface and both state checks have all
            // passed.
            networkSettings.ReleaseDHCP();

            return new RdmResponseInfo(rdmPacket, response);
        }
    }
}
