/*
 * Merges the client, virtual network device and RPT component contracts into one device. The
 * device owns a null endpoint, an endpoint store, separate IPv4 and IPv6 static broker settings,
 * and a writable search domain and device label. It also sends packets to a broker and disconnects
 * from it, and disconnecting takes a reason.
 */
using log4net;
using QuataNex.Common.Protocols.E117;
using QuataNex.Common.Protocols.E120;
using QuataNex.Common.Protocols.E120.Payloads;
using QuataNex.Common.Protocols.E133.Broker;
using QuataNex.Common.Protocols.E133.LLRP;
using QuataNex.LPE.Core;
using QuataNex.LPE.Core.NetworkStacks;
using QuataNex.LPE.Core.NetworkStacks.TCP;
using QuataNex.RdmEmulator;
using QuataNex.RdmEmulator.Sensors;
using QuataNex.RdmEmulator.StorageTypes;

namespace QuataNex.Common.Protocols.E133.RPT {

    public interface IRptDevice:IRptClient, IVirtualNetworkDevice, IRptComponent {
        RptNullEndpoint NullEndpoint { get; }
        RptEndpointStore Endpoints { get; }
        StaticBrokerConfiguration IpV4StaticConfig { get; set; }
        StaticBrokerConfiguration IpV6StaticConfig { get; set; }

        bool SendMessageToBroker(AcnPacket acnPacket);
        /// <summary>
        /// The reason given is the Broker constants enum.
        /// </summary>
        void DisconnectFromBroker(Broker.Constants.DisconectReasons reason);

        string SearchDomain {  get; set; }

        string DeviceLabel { get; set; }

    }
}
