/*
 * Answers GET and SET of IPV4_ZEROCONF_MODE for interface 1 against the root device's network
 * settings store. Unlike the other network handlers here, these derive directly from AHandler and
 * take no network device. GET reports zero-conf as disabled when the store lacks support, and
 * otherwise reports the store's enabled flag. SET enables zero-conf only with support and disables
 * it with no check.
 */
using QuataNex.Common.Protocols.E120;
using static QuataNex.Common.Protocols.E120.Constants;
using QuataNex.RdmEmulator.StorageTypes;

namespace QuataNex.RdmEmulator.PidHandlers
{
    /// <summary>
    ///     Handles requests for Zero Configuration
    /// </summary>
    internal class GetZeroConfHandler : AHandler
    {
        /// <summary>
        ///     Static constructor
        /// </summary>
        static GetZeroConfHandler()
        {
            // This declares the network settings store as the only storage requirement for this
            // exact type.
            StorageRequirements[typeof(GetZeroConfHandler)] = new[] { typeof(NetworkSettingsStore) };
        }

        /// <summary>
        ///     The response to be sent to the requesting controller
        /// </summary>
        private readonly Common.Protocols.E120.Payloads.GET_RESPONSE_IPV4_ZEROCONF_MODE response
            = new Common.Protocols.E120.Payloads.GET_RESPONSE_IPV4_ZEROCONF_MODE();

        /// <summary>
        ///     Constructor
        /// </summary>
        public GetZeroConfHandler(IEmulatedRdmDevice device) :
            base(RDM_COMMAND_CLASS.GET, RDM_PID.IPV4_ZEROCONF_MODE, device, false)
        {
        }

        /// <summary>
        ///     Message-processing method
        /// </summary>
        public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket)
        {
            // A payload of another type returns null rather than a NACK.
            if (!(rdmPacket.Payload is Common.Protocols.E120.Payloads.GET_IPV4_ZEROCONF_MODE payload)) return null;
            // Any interface identifier other than 1 is refused with DATA_OUT_OF_RANGE.
            if (payload.InterfaceIdentifier != 1) return Nack(rdmPacket, RDM_NACK_REASONS.DATA_OUT_OF_RANGE);

            var networkSettings = RootDevice.GetShardData<NetworkSettingsStore>();
            // Without zero-conf support the reply is a plain disabled, not a NACK, whatever
            // IsZeroConfEnabled holds. The SET handler instead NACKs an enable request in that
            // case.
            if (networkSettings.SupportsZeroConf == false)
            {
                response.InterfaceIdentifier = 1;
                response.ZeroConfEnable = false;

                return new RdmResponseInfo(rdmPacket, response);
            }

            response.InterfaceIdentifier = 1;
            response.ZeroConfEnable = networkSettings.IsZeroConfEnabled;
            return new RdmResponseInfo(rdmPacket, response);
        }
    }


    /// <summary>
    ///     Handles requests to change zero conf mode.
    /// </summary>
    internal class SetZeroConfHandler : AHandler
    {
        /// <summary>
        ///     Static constructor
        /// </summary>
        static SetZeroConfHandler()
        {
            StorageRequirements[typeof(SetZeroConfHandler)] = new[] { typeof(NetworkSettingsStore) };
        }

        /// <summary>
        ///     The response to send to the controling console when this handler succeeds
        /// </summary>
        private readonly Common.Protocols.E120.Payloads.SET_RESPONSE_IPV4_ZEROCONF_MODE response
            = new Common.Protocols.E120.Payloads.SET_RESPONSE_IPV4_ZEROCONF_MODE();

        /// <summary>
        ///     Constructor
        /// </summary>
        public SetZeroConfHandler(IEmulatedRdmDevice device) :
            base(RDM_COMMAND_CLASS.SET, RDM_PID.IPV4_ZEROCONF_MODE, device, false)
        {
        }

        /// <summary>
        ///     Handles changing the zero conf mode
        /// </summary>
        public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket)
        {
            if (!(rdmPacket.Payload is Common.Protocols.E120.Payloads.SET_IPV4_ZEROCONF_MODE payload)) return null;
            if (payload.InterfaceIdentifier != 1) return Nack(rdmPacket, RDM_NACK_REASONS.DATA_OUT_OF_RANGE);
            // Only raw values 0x00 and 0x01 are accepted; for example, 0x02 is NACKed here before
            // ZeroConfEnable is consulted.
            if (payload.ZeroConfEnableRaw > 0x01) return Nack(rdmPacket, RDM_NACK_REASONS.DATA_OUT_OF_RANGE);

            var networkSettings = RootDevice.GetShardData<NetworkSettingsStore>();
            if (payload.ZeroConfEnable)
            {
                // Enabling requires support; otherwise it gets ACTION_NOT_SUPPORTED and the store
                // is not changed.
                if (networkSettings.SupportsZeroConf)
                    networkSettings.EnableZeroConf();
                else
                    return Nack(rdmPacket, RDM_NACK_REASONS.ACTION_NOT_SUPPORTED);
            }
            else
            {
                // Disabling skips the support check, so it succeeds even when the store does not
                // support zero-conf.
                networkSettings.DisableZeroConf();
            }

            // The enable and disable paths both reach this single success reply.
            return new RdmResponseInfo(rdmPacket, response);
        }
    }
}
