/*
 * Simulates a network node with one IPv4 stack whose static address comes from its MAC. The stack
 * carries a TCP listener on port 17, a UDP responder on port 18 and a web server on port 80. UDP
 * datagrams arrive through the OnPacketRx callback and are only queued there; Tick later takes at
 * most one from the queue, answers port-18 traffic with "OK", then ticks the web server. Connect
 * and Disconnect pass through to each stack that implements IConnectable and set IsConnected.
 * Counters, addresses and connection state are exposed for JSON through JsonNodeConverter.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using log4net;
using Newtonsoft.Json;
using QuataNex.Common;
using QuataNex.Common.Ethernet;
using QuataNex.Common.Ticks;
using QuataNex.Common.UI;
using QuataNex.LPE.Core;
using QuataNex.LPE.Core.NetworkStacks.UDP;
using QuataNex.LPE.Core.Protocols.HTTP.WebServices;
using QuataNex.LPE.Json;

namespace QuataNex.LPE.Core.NetworkStacks.TCP.TestNodes
{
    [JsonConverter(typeof(JsonNodeConverter))]
    public class TcpTestNode : IVirtualNetworkDevice, INode, IPacketCounters, ITick, IManagedTick, IJsonCollapsable, IConnectable
    {
        internal readonly ILog Log;

        WebServices webServer = null;

        protected VirtualIPv4NetworkStack DefaultNetworkStack;
        private VirtualTCPListener Port17Listener;
        VirtualTCPConnection c1;

        VirtualTCPConnection activeConnection;

        Task<PhysicalAddress> getMacTask;

        private PhysicalAddress remoteMAC;

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public int RxTotalPackets { get; protected set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public int TxTotalPackets { get; protected set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public int DroppedPackets { get; protected set; }

        bool IVirtualNetworkDevice.SupportsIPv4 => true;
        bool IVirtualNetworkDevice.SupportsIPv6 => false;

        private ConcurrentQueue<ReceivedUdpPacket> rxBuffer = new ConcurrentQueue<ReceivedUdpPacket>();
        private IPEndPoint remoteEndpoint = new IPEndPoint(new IPAddress(new byte[] { 2, 0, 0, 2 }), 7);

        private TickTimer debug = TickTimer.NewTimerInSeconds(2);

        private TickTimer debug2 = TickTimer.NewTimerInSeconds(10);

        public string ManufacturerName { get; set; } = "Example Systems";

        public string ModelName { get; set; } = "Test Gateway";

        public string FirmwareVersion { get; set; } = "0.1";
        /// <summary>
        /// The decimal constructor takes lo=1, mid=0, hi=0, positive, scale=1, which gives 1 / 10^1
        /// = 0.1.
        /// </summary>
        public decimal FirmwareVersionNumber { get; set; } = new decimal(1, 0, 0, false, 1);

        public TcpTestNode(PhysicalAddress mac = null, uint networkConnections = 1)
        {
            // The list is filled with nulls so that indexed assignment works, because a List
            // indexer cannot add items. networkConnections must be at least 1, or the assignment
            // to slot 0 below throws ArgumentOutOfRangeException.
            _NetworkStacks = new List<VirtualIPv4NetworkStack>((int)networkConnections);
            for (int i = 0; i < networkConnections; i++)
            {
                _NetworkStacks.Add(null);
            }

            if (mac == null)
                mac = NodeManager.GetNewMacAddress();

            // Naming the logger after the MAC keeps log output from several test nodes apart.
            Log = LogManager.GetLogger("TCP", $"TCP-Test\\{mac}");

            DefaultNetworkStack = new VirtualIPv4NetworkStack(this, mac);
            _NetworkStacks[0] = DefaultNetworkStack;

            byte[] macBytes = mac.GetAddressBytes();
            DefaultNetworkStack.SetStaticIPAddress(new IPv4Address(10, macBytes[3], macBytes[4], macBytes[5]), new IPv4Address(255, 0, 0, 0), null);

            // The listener must be started before the TCP layer hands it packets or before any
            // accept call, since both throw in the Created state.
            Port17Listener = DefaultNetworkStack.TCPLayer.OpenListening(17);
            Port17Listener.Start();

            // OnPacketRx is the receive callback for UDP port 18.
            DefaultNetworkStack.UDPLayer.StartListening(OnPacketRx, 18);

            // Website files are looked for in an InternalWebsite folder next to the running
            // assembly, not next to the working directory.
            string path = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "InternalWebsite\\");
            webServer = new WebServices(path, DefaultNetworkStack.TCPLayer, Log, 80);

            // Registration comes after the stack and its services exist, so the node is fully
            // built when NodeManager sees it.
            DeviceIndex = NodeManager.RegisterNode(this);

            // Tick is only called once the node has been registered with TickManager.
            TickManager.RequestTicks(this);

            Log.Info("*******************************************");
            Log.Info($"TCP TEST Node initialised @ {DefaultNetworkStack.IPv4Address}");
            Log.Info("Starting web server");
        }

        #region INode

        public int DeviceIndex { get; private set; }

        public bool ShowCounters { get; set; }

        public void ClearCounters()
        {

        }

        public void ResetCounters()
        {

        }
        #endregion

        #region IVirtualNetworkDevice
        protected List<VirtualIPv4NetworkStack> _NetworkStacks { get; set; }
        public IReadOnlyList<IVirtualNetworkStack> NetworkStacks => _NetworkStacks;

        [JsonIgnore]
        public IPv4Address IPAddress => DefaultNetworkStack.IPv4Address;
        [JsonIgnore]
        public IPv4Address SubnetMask => DefaultNetworkStack.IPv4SubnetMask;

        public void OnPacketRx(ReceivedUdpPacket e)
        {
            // The packet is only queued here; the reply is built later in Tick through
            // ProcessUdpRxBuffer, and TickNow is called to prompt that tick.
            rxBuffer.Enqueue(e);
            TickManager.TickNow();
        }

        private void ProcessUdpRxBuffer()
        {
            // Only one packet is taken per call. A burst of N packets needs N ticks, and each
            // OnPacketRx call requests one.
            if (rxBuffer.TryDequeue(out ReceivedUdpPacket e))
            {
                if (e == null)
                    return;

                // Any other destination port counts as a dropped packet.
                if (e.dstPort == 18)
                {
                    NetworkProcessor.QueueTransmitPacket(new TransmitPacket[] {
                        new TransmitUdpPacket()
                        {
                            SrcIP = DefaultNetworkStack.IPv4Address,
                            SrcMac = DefaultNetworkStack.MAC,
                            SrcPort = e.dstPort,
                            DstPort = e.srcPort,
                            DstIP = e.srcIPAddress,
                            DstMac = e.srcMacAddress,
                            Payload = Encoding.ASCII.GetBytes("OK")
                        }
                    });
                }
                else
                {
                    DroppedPackets++;
                }
            }
        }
        #endregion

        #region Json serialisation
        [JsonProperty("IPAddress")]
        string IPAddressString => IPAddress.ToString();
        [JsonProperty("MAC")]
        string MACAddressString => DefaultNetworkStack.MAC.ToString();
        public virtual PhysicalAddress GetMAC(byte bindIndex = 0)
        {
            // Only bind index 0 exists, because this node exposes only its default stack.
            if (bindIndex != 0) throw new ArgumentException("NOT AVILABLE ON A TCP TEST NODE");
            else
                return DefaultNetworkStack.MAC;
        }

        [JsonProperty("AllMACs")]
        string[] AllMacStrings => this.GetAllMACs().Select(x => x.ToString()).ToArray();

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public bool IsConnected { get; private set; }

        public string ProcessName => "TCP Test Node" + DeviceIndex;
        public bool HasStopped => false;

        public void OnConnected()
        {
            Log.Info("Connected to network");
        }

        public void OnDisconnected()
        {
            Log.Info("Disconnected from network");
        }

        internal void SetTransmitPacketDelay(int packetDelay)
        {
            // The delay is applied to every slot in the stack list.
            foreach (VirtualIPv4NetworkStack ns in _NetworkStacks)
                ns.TransmitPacketDelay = packetDelay;
        }
        #endregion

        public void Tick(long tick)
        {
            // Queued UDP is handled before the web server gets its tick.
            ProcessUdpRxBuffer();

            webServer.Tick(tick);
        }

        public bool StopTask()
        {
            return true;
        }

        #region UI Visibility
        bool IJsonCollapsable.IsCollapsed { get; set; }
        #endregion

        void IConnectable.Connect()
        {
            // Null stack slots are skipped, because the as/?. pattern yields null for them.
            foreach (var ns in NetworkStacks)
                (ns as IConnectable)?.Connect();

            Log.Info("Connected to network.");
            // IsConnected becomes true only after every stack has been asked to connect.
            IsConnected = true;
        }

        void IConnectable.Disconnect()
        {
            // On disconnect the flag is cleared before the stacks are disconnected, which is the
            // reverse of the order in Connect.
            IsConnected = false;
            foreach (var ns in NetworkStacks)
                (ns as IConnectable)?.Disconnect();

            Log.Info("Disconnected from network.");
        }
    }
}
