/*
 * Answers a GET of COMPONENT_SCOPE from the RDMnet settings stored as shard data on the root
 * device. A static constructor records that this handler needs an RdmNetSettingsStore, and
 * ProcessMessage fills one reused response with the scope string and the static broker
 * configuration from that store.
 */
using System;
using QuataNex.Common.Protocols.E120;
using static QuataNex.Common.Protocols.E120.Constants;
using QuataNex.Common.Protocols.E120.Payloads;
using static QuataNex.Common.Protocols.E120.DmxPersonality;
using QuataNex.RdmEmulator.StorageTypes;
using QuataNex.Common.Protocols.E133.RPT;
using QuataNex.Common.Protocols;
using QuataNex.Common.Ethernet;

namespace QuataNex.RdmEmulator.PidHandlers
{
    class GetScopeHandler : AHandler
    {
        /// <summary>
        /// Runs once per type and registers the store type under this handler's type in
        /// StorageRequirements.
        /// </summary>
        static GetScopeHandler() {
            StorageRequirements[typeof(GetScopeHandler)] = new Type[] { typeof(RdmNetSettingsStore) };
        }

        readonly GET_RESPONSE_COMPONENT_SCOPE response = new GET_RESPONSE_COMPONENT_SCOPE();

        public GetScopeHandler(IEmulatedRdmDevice device) : base(RDM_COMMAND_CLASS.GET, RDM_PID.COMPONENT_SCOPE, device, false, false) { }

        public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket)
        {
            GET_COMPONENT_SCOPE getScope = rdmPacket.Payload as GET_COMPONENT_SCOPE;

            if (getScope != null)
            {
                // Only scope slot 1 is served. An empty request (PDL 0) is treated as asking for
                // slot 1, and any other slot is NACKed as out of range.
                if (getScope.PDL == 0 || getScope.ScopeSlot == 1)
                {
                    RdmNetSettingsStore store = ((IEmulatedSubDevice)RootDevice).GetShardData<RdmNetSettingsStore>();

                    response.ScopeSlot = 1;
                    response.ScopeString = store.GetScope();
                    // The response is reused between requests, so static fields are cleared before
                    // only the ones for the current configuration type are written.
                    response.ResetStatic();

                    RdmNetSettingsStore.BrokerConfiguration configType;

                    configType = store.GetBorkerConfiguration(out StaticBrokerConfiguration staticConfig);

                    response.StaticConfigType = (byte)configType;

                    // The same IpAddress value is wrapped as IPv4 or IPv6 according to the
                    // returned type; for any other type no address or port is written.
                    if (configType == RdmNetSettingsStore.BrokerConfiguration.IPv4)
                    {
                        response.StaticIPv4Address = new IPv4Address(staticConfig.IpAddress);
                        response.StaticPort = staticConfig.Port;
                    }
                    else if (configType == RdmNetSettingsStore.BrokerConfiguration.IPv6)
                    {
                        response.StaticIPv6Address = new IPv6Address(staticConfig.IpAddress);
                        response.StaticPort = staticConfig.Port;
                    }

                    return new RdmResponseInfo(rdmPacket, response);
                }
                return Nack(rdmPacket, RDM_NACK_REASONS.DATA_OUT_OF_RANGE);
            }

            // Payloads of another type get no reply.
            return null;
        }
    }
}
