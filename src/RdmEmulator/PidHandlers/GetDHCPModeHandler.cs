/*
 * Answers GET and SET of IPV4_DHCP_MODE for interface 1 against the root device's network settings
 * store. The GET handler reports the store's DHCP-enabled flag. The SET handler, declared nested
 * inside it, enables DHCP only when the store reports support and disables it with no support
 * check. Both return null for a payload of another type, and both answer any interface other than
 * 1 with DATA_OUT_OF_RANGE. Each handler instance reuses a single response object.
 */
using QuataNex.Common.Protocols.E120;
using static QuataNex.Common.Protocols.E120.Constants;
using QuataNex.LPE.Core;
using QuataNex.RdmEmulator.StorageTypes;

namespace QuataNex.RdmEmulator.PidHandlers
{
    /// <summary>
    ///     Handles requests for DHCP Mode
    /// </summary>
    internal class GetDHCPModeHandler : ANetworkDeviceHandler
    {
        /// <summary>
        ///     Static constructor
        /// </summary>
        static GetDHCPModeHandler()
        {
            // This registers the network settings store in the shared static dictionary that
            // GetStorageRequirements reads, keyed by this exact type.
            StorageRequirements[typeof(GetDHCPModeHandler)] = new[] { typeof(NetworkSettingsStore) };
        }

        /// <summary>
        ///     The response to be sent to the requesting controller
        /// </summary>
        private readonly Common.Protocols.E120.Payloads.GET_RESPONSE_IPV4_DHCP_MODE response
            = new Common.Protocols.E120.Payloads.GET_RESPONSE_IPV4_DHCP_MODE();

        /// <summary>
        ///     Constructor
        /// </summary>
        public GetDHCPModeHandler(IEmulatedRdmDevice device, IVirtualNetworkDevice networkDevice) :
            base(networkDevice, RDM_COMMAND_CLASS.GET, RDM_PID.IPV4_DHCP_MODE, device, false)
        {
        }


        /// <summary>
        ///     Message-processing method
        /// </summary>
        public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket)
        {
            // A payload of another type returns null rather than a NACK.
            if (!(rdmPacket.Payload is Common.Protocols.E120.Payloads.GET_IPV4_DHCP_MODE payload)) return null;
            // Only interface identifier 1 is accepted; any other, for example 0 or 2, gets
            // DATA_OUT_OF_RANGE.
            if (payload.InterfaceIdentifier != 1) return Nack(rdmPacket, RDM_NACK_REASONS.DATA_OUT_OF_RANGE);

            // Settings are always read from the root device's store, and this handler is built
            // with sub-device support turned off.
            var networkSettings = RootDevice.GetShardData<NetworkSettingsStore>();

            // Both response fields are reassigned on each call, so nothing from an earlier request
            // carries over into this reply.
            response.InterfaceIdentifier = 1;
            response.DHCPEnable = networkSettings.IsDHCPEnabled;
            return new RdmResponseInfo(rdmPacket, response);
        }

        /// <summary>
        ///     Handler for DHCP Mode set-commands
        /// </summary>
        internal class SetDHCPModeHandler : ANetworkDeviceHandler
        {
            /// <summary>
            ///     Static constructor
            /// </summary>
            static SetDHCPModeHandler()
            {
                StorageRequirements[typeof(SetDHCPModeHandler)] = new[] { typeof(NetworkSettingsStore) };
            }

            /// <summary>
            ///     The response to send to the controling console when this handler succeeds
            /// </summary>
            private readonly Common.Protocols.E120.Payloads.SET_RESPONSE_IPV4_DHCP_MODE response
                = new Common.Protocols.E120.Payloads.SET_RESPONSE_IPV4_DHCP_MODE();

            /// <summary>
            ///     Constructor
            /// </summary>
            public SetDHCPModeHandler(IEmulatedRdmDevice device, IVirtualNetworkDevice networkDevice) :
                base(networkDevice, RDM_COMMAND_CLASS.SET, RDM_PID.IPV4_DHCP_MODE, device, false)
            {
            }

            /// <summary>
            ///     Handles changing the DHCP mode
            /// </summary>
            public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket)
            {
                if (!(rdmPacket.Payload is Common.Protocols.E120.Payloads.SET_IPV4_DHCP_MODE payload)) return null;
                if (payload.InterfaceIdentifier != 1) return Nack(rdmPacket, RDM_NACK_REASONS.DATA_OUT_OF_RANGE);
                // Only raw values 0x00 and 0x01 are valid; a raw value of 0x02 is NACKed here
                // before DHCPEnable is consulted.
                if (payload.DHCPEnableRaw > 0x01) return Nack(rdmPacket, RDM_NACK_REASONS.DATA_OUT_OF_RANGE);

                var networkSettings = RootDevice.GetShardData<NetworkSettingsStore>();

                if (payload.DHCPEnable)
                {
                    // Enabling requires the store to report DHCP support; without it the request
                    // gets ACTION_NOT_SUPPORTED and the store is left unchanged.
                    if (networkSettings.SupportsDHCP)
                    {
                        networkSettings.EnableDHCP();

                        return new RdmResponseInfo(rdmPacket, response);
                    }

                    return Nack(rdmPacket, RDM_NACK_REASONS.ACTION_NOT_SUPPORTED);
                }

                // Disabling has no support check, so a raw value of 0 succeeds once the interface
                // and raw byte have passed.
                networkSettings.DisableDHCP();
                return new RdmResponseInfo(rdmPacket, response);
            }
        }
    }
}
