/*
 * Exposes RDMnet settings read straight from an RPT device: its scope, a fixed search domain and
 * any static broker configuration. No value is stored here, so factory reset does nothing and
 * factory defaults are always reported.
 */
using QuataNex.Common.Protocols.E133.RPT;

namespace QuataNex.RdmEmulator.StorageTypes {
    public class RdmNetSettingsStore : ASharedStore {
        /// <summary>
        /// Byte values 0 to 2 tell whether a static broker is configured and which address family
        /// it uses.
        /// </summary>
        public enum BrokerConfiguration : byte {
            NoStaticConfig = 0,
            IPv4 = 1,
            IPv6 = 2
        }

        public IRptDevice RptDevice {
            get;
        }

        public RdmNetSettingsStore(IEmulatedSubDevice host, IRptDevice device) : base(host) {
            RptDevice = device;
        }

        public string GetScope() {
            return RptDevice.Scope;
        }

        /// <summary>
        /// Always the fixed domain "local.", independent of the RPT device.
        /// </summary>
        public string GetSearchDomain() {
            return "local.";
        }

        /// <summary>
        /// IPv4 is checked first, so when both static configurations exist, IPv4 is reported and
        /// IPv6 is ignored. When neither exists, brokerConfig is set to null.
        /// </summary>
        public BrokerConfiguration GetBorkerConfiguration(out StaticBrokerConfiguration brokerConfig) {
            if (RptDevice.IpV4StaticConfig != null) {
                brokerConfig = RptDevice.IpV4StaticConfig;
                return BrokerConfiguration.IPv4;
            } else if (RptDevice.IpV6StaticConfig != null) {
                brokerConfig = RptDevice.IpV6StaticConfig;
                return BrokerConfiguration.IPv6;
            } else {
                brokerConfig = null;
                return BrokerConfiguration.NoStaticConfig;
            }
        }

        public override bool IsUsingFactoryDefaults() {
            return true;            // All read-only for now.
        }

        public override void ResetToFactoryDefaults() {
           // READONLY
        }
    }
}
