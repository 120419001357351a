using QuataNex.Common.Protocols.E120;
using static QuataNex.Common.Protocols.E120.Constants;
using QuataNex.LPE.Core;
using QuataNex.RdmEmulator.StorageTypes;

namespace QuataNex.RdmEmulator.PidHandlers
{
    /// <summary>
    ///     Handler for Apply Configuration commands
    /// </summary>
    internal class SetApplyConfigurationHandler : ANetworkDeviceHandler
    {
        /// <summary>
        ///     Static constructor
        /// </summary>
        static SetApplyConfigurationHandler()
        {
            // Declares the NetworkSettingsStore that holds the pending configuration.
            StorageRequirements[typeof(SetApplyConfigurationHandler)] = new[] { typeof(NetworkSettingsStore) };
        }

        /// <summary>
        ///     The response to send to the controling console when this handler succeeds
        /// </summary>
        private readonly Common.Protocols.E120.Payloads.SET_RESPONSE_INTERFACE_APPLY_CONFIGURATION response
            = new Common.Protocols.E120.Payloads.SET_RESPONSE_INTERFACE_APPLY_CONFIGURATION();

        /// <summary>
        ///     Constructor
        /// </summary>
        public SetApplyConfigurationHandler(IEmulatedRdmDevice device, IVirtualNetworkDevice networkDevice) :
            base(networkDevice, RDM_COMMAND_CLASS.SET, RDM_PID.INTERFACE_APPLY_CONFIGURATION, device, false)
        {
        }

        /// <summary>
        ///     Handles applying the pending network configuration
        /// </summary>
        public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket)
        {
            // Any other payload type gets no reply; only interface 1 is accepted.
            if (!(rdmPacket.Payload is Common.Protocols.E120.Payloads.SET_INTERFACE_APPLY_CONFIGURATION payload))
                return null;
            if (payload.InterfaceIdentifier != 1) return Nack(rdmPacket, RDM_NACK_REASONS.DATA_OUT_OF_RANGE);

            var networkSettings = RootDevice.GetShardData<NetworkSettingsStore>();
            // This commits whatever changes were staged earlier, such as a pending static address,
            // so those set commands have no effect until this call.
            networkSettings.ApplyConfiguration();

            return new RdmResponseInfo(rdmPacket, response);
        }
    }
}
