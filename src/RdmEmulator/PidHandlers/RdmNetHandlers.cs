/*
 * Answers RDMnet (E1.33) GET and SET requests for component scope, search domain and TCP comms
 * status on an emulated RDM device. Each handler registers, in its static constructor, that it
 * needs an RdmNetSettingsStore. Its base constructor binds it to one command class and PID. When a
 * message arrives it fetches that store from the root device, reads or updates the RPT device
 * settings, and returns either an acknowledgement built from a reused response object or a NACK.
 */
using System.Net;
using QuataNex.Common.Ethernet;
using QuataNex.Common.Protocols.E120;
using static QuataNex.Common.Protocols.E120.Constants;
using QuataNex.Common.Protocols.E120.Payloads;
using QuataNex.Common.Protocols.E133.RPT;
using QuataNex.RdmEmulator.StorageTypes;


namespace QuataNex.RdmEmulator.PidHandlers
{
    // --------------------------------------- E1.33 RDMnet Handlers ---------------------------------------

    class SetScopeHandler : AHandler
    {

        /// <summary>
        /// One response instance is created per handler and returned with every reply, so any field
        /// set on it is shared by all later replies from this handler.
        /// </summary>
        private readonly SET_RESPONSE_COMPONENT_SCOPE response = new SET_RESPONSE_COMPONENT_SCOPE();


        static SetScopeHandler()
        {
            // Runs once per type before first use and records in the shared StorageRequirements
            // map that this handler depends on RdmNetSettingsStore.
            StorageRequirements[typeof(SetScopeHandler)] = new[] { typeof(RdmNetSettingsStore) };
        }

        public SetScopeHandler(IEmulatedRdmDevice device)
            : base(RDM_COMMAND_CLASS.SET, RDM_PID.COMPONENT_SCOPE, device, false, false)
        {
        }

        public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket)
        {
            if (rdmPacket.Payload is SET_COMPONENT_SCOPE setRequest)
            {
                // Only scope slot 1 is accepted; slot 0 or any higher slot is rejected with
                // DATA_OUT_OF_RANGE before the store is touched.
                if (setRequest.ScopeSlot == 0 || setRequest.ScopeSlot > 1)
                    return Nack(rdmPacket, RDM_NACK_REASONS.DATA_OUT_OF_RANGE);

                var rdmNetSettingsStore = RootDevice.GetShardData<RdmNetSettingsStore>();
                // Values above 2 are rejected before any settings change, so a bad type leaves the
                // stored configuration untouched.
                if (setRequest.StaticConfigType > 2)
                    return Nack(rdmPacket, RDM_NACK_REASONS.INVALID_STATIC_CONFIG_TYPE);
                // Type 0 removes both static broker addresses.
                if (setRequest.StaticConfigType == 0)
                {
                    rdmNetSettingsStore.RptDevice.IpV4StaticConfig = null;
                    rdmNetSettingsStore.RptDevice.IpV6StaticConfig = null;
                }
                else if (setRequest.StaticConfigType == 1)
                {
                    // Type 1 stores the IPv4 address and port from the request and clears any IPv6
                    // configuration, so only one static address family is kept at a time.
                    rdmNetSettingsStore.RptDevice.IpV4StaticConfig = new StaticBrokerConfiguration()
                    {
                        IpAddress = setRequest.StaticIPv4Address,
                        Port = setRequest.StaticPort,
                    };
                    rdmNetSettingsStore.RptDevice.IpV6StaticConfig = null;
                }
                else if (setRequest.StaticConfigType == 2)
                {
                    // Type 2 is refused with ACTION_NOT_SUPPORTED.
                    return Nack(rdmPacket, RDM_NACK_REASONS.ACTION_NOT_SUPPORTED);
                }
                // Empty or null scope strings are refused with DATA_OUT_OF_RANGE.
                if (setRequest.ScopeString == null || setRequest.ScopeString.Length == 0)
                    return Nack(rdmPacket, RDM_NACK_REASONS.DATA_OUT_OF_RANGE);
                rdmNetSettingsStore.RptDevice.SetScope(setRequest.ScopeString, false, false);
                return new RdmResponseInfo(rdmPacket, response);
            }
            // A payload of another type gets no reply object, only null.
            return null;
        }

    }


    class GetSearchDomainHandler : AHandler
    {

        private readonly GET_RESPONSE_SEARCH_DOMAIN response = new GET_RESPONSE_SEARCH_DOMAIN();


        static GetSearchDomainHandler()
        {
            StorageRequirements[typeof(GetSearchDomainHandler)] = new[] { typeof(RdmNetSettingsStore) };
        }

        public GetSearchDomainHandler(IEmulatedRdmDevice device)
            : base(RDM_COMMAND_CLASS.GET, RDM_PID.SEARCH_DOMAIN, device, false, false)
        {
        }

        public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket)
        {
            var rdmNetSettingsStore = RootDevice.GetShardData<RdmNetSettingsStore>();
            // Copies the stored search domain straight into the shared response; no validation or
            // defaulting happens on the GET path.
            response.DNSDomainName = rdmNetSettingsStore.RptDevice.SearchDomain;
            return new RdmResponseInfo(rdmPacket, response);
        }

    }


    class SetSearchDomainHandler : AHandler
    {

        private readonly SET_RESPONSE_SEARCH_DOMAIN response = new SET_RESPONSE_SEARCH_DOMAIN();


        static SetSearchDomainHandler()
        {
            StorageRequirements[typeof(SetSearchDomainHandler)] = new[] { typeof(RdmNetSettingsStore) };
        }

        public SetSearchDomainHandler(IEmulatedRdmDevice device)
            : base(RDM_COMMAND_CLASS.SET, RDM_PID.SEARCH_DOMAIN, device, false, false)
        {
        }

        public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket)
        {
            if (rdmPacket.Payload is SET_SEARCH_DOMAIN setRequest)
            {
                var rdmNetSettingsStore = RootDevice.GetShardData<RdmNetSettingsStore>();
                // The domain name from the request is stored as given, without any length or
                // content check here.
                rdmNetSettingsStore.RptDevice.SearchDomain = setRequest.DNSDomainName;
                return new RdmResponseInfo(rdmPacket, response);
            }
            return null;
        }

    }


    class GetTCPCommsStatusHandler : AHandler
    {

        private readonly GET_RESPONSE_TCP_COMMS_STATUS response = new GET_RESPONSE_TCP_COMMS_STATUS();


        static GetTCPCommsStatusHandler()
        {
            StorageRequirements[typeof(GetTCPCommsStatusHandler)] = new[] { typeof(RdmNetSettingsStore) };
        }

        public GetTCPCommsStatusHandler(IEmulatedRdmDevice device)
            : base(RDM_COMMAND_CLASS.GET, RDM_PID.TCP_COMMS_STATUS, device, false, false)
        {
        }

        public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket)
        {
            var rdmNetSettingsStore = RootDevice.GetShardData<RdmNetSettingsStore>();
            response.ScopeString = rdmNetSettingsStore.GetScope();
            // With no broker configuration the reply reports zero IPv4, the IPv6 "any" address and
            // port 0.
            rdmNetSettingsStore.GetBorkerConfiguration(out var brokerConfiguration);
            if (brokerConfiguration == null)
            {
                response.BrokerIPv4Address = 0;
                response.BrokerIPv6Address = new IPv6Address(IPAddress.IPv6Any);
                response.Port = 0;
            }
            else if (brokerConfiguration.IpAddress.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
            {
                response.BrokerIPv4Address = new IPv4Address(brokerConfiguration.IpAddress).Address;
                // For an IPv4 broker the IPv6 field is filled with IPAddress.IPv6None, which in
                // .NET is the same all-zero address as IPv6Any.
                response.BrokerIPv6Address = new IPv6Address(IPAddress.IPv6None);
                response.Port = brokerConfiguration.Port;
            }
            else if (brokerConfiguration.IpAddress.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6)
            {
                response.BrokerIPv4Address = 0;
                response.BrokerIPv6Address = new IPv6Address(brokerConfiguration.IpAddress);
                response.Port = brokerConfiguration.Port;
            }
            // TCPEvents is always reported as 0 by this handler.
            response.TCPEvents = 0;

            return new RdmResponseInfo(rdmPacket, response);
        }

    }


    class SetTCPCommsStatusHandler : AHandler
    {

        private readonly SET_RESPONSE_TCP_COMMS_STATUS response = new SET_RESPONSE_TCP_COMMS_STATUS();


        static SetTCPCommsStatusHandler()
        {
            StorageRequirements[typeof(SetTCPCommsStatusHandler)] = new[] { typeof(RdmNetSettingsStore) };
        }

        public SetTCPCommsStatusHandler(IEmulatedRdmDevice device)
            : base(RDM_COMMAND_CLASS.SET, RDM_PID.TCP_COMMS_STATUS, device, false, false)
        {
        }

        public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket)
        {
            if (rdmPacket.Payload is SET_TCP_COMMS_STATUS setRequest)
            {
                var rdmNetSettingsStore = RootDevice.GetShardData<RdmNetSettingsStore>();
                // Uses ordinal string equality. If the requested scope matches the current one, it
                // acknowledges without changing any stored state.
                if (setRequest.ScopeString == rdmNetSettingsStore.GetScope())
                    return new RdmResponseInfo(rdmPacket, response);
                // Any other scope string, including a different letter case, gets UNKNOWN_SCOPE.
                return Nack(rdmPacket, RDM_NACK_REASONS.UNKNOWN_SCOPE);
            }
            return null;
        }

    }

}
