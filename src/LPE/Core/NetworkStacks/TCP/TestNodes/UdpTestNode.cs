/*
 * Emulates a simple network device with one virtual IPv4 stack that answers UDP packets on port 17
 * with a two-byte reply. Packets reach OnPacketRx from the stack's UDP layer and wait in a
 * concurrent queue. Each Tick from the tick manager takes packets from that queue and builds
 * replies, which go out through NetworkProcessor. The IConnectable members connect or disconnect
 * every stack and track IsConnected. JSON attributes expose the counters, addresses and MACs for
 * display.
 */
using log4net;
using Newtonsoft.Json;
using QuataNex.Common;
using QuataNex.Common.Ethernet;
using QuataNex.Common.Ticks;
using QuataNex.LPE.Core.NetworkStacks.TCP;
using QuataNex.LPE.Core.NetworkStacks.UDP;
using PacketDotNet;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;

namespace QuataNex.LPE.Core.NetworkStacks.TCP.TestNodes
{
    /// <summary>
    /// Simple UDP test node that replies to packets received on port 17
    /// </summary>
    public class UdpTestNode : IVirtualNetworkDevice, IManagedTick, IConnectable
    {
        internal readonly ILog Log;

        protected VirtualIPv4NetworkStack DefaultNetworkStack;

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public int RxTotalPackets { get; protected set; } = 0;

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public int TxTotalPackets { get; protected set; } = 0;

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public int DroppedPackets { get; protected set; } = 0;

        public string ManufacturerName { get; set; } = "QuataNex";

        public string ModelName { get; set; } = "Test Gateway";

        public string FirmwareVersion { get; set; } = "0.1";

        public decimal FirmwareVersionNumber { get; set; } = 0.1m;

        /// <summary>
        /// Filled by OnPacketRx and emptied by Tick, so the reply work runs on the ticking thread
        /// rather than the receive path.
        /// </summary>
        private ConcurrentQueue<ReceivedUdpPacket> rxBuffer = new ConcurrentQueue<ReceivedUdpPacket>();


        public UdpTestNode(System.Net.NetworkInformation.PhysicalAddress mac = null, uint networkConnections = 1)
        {
            // networkConnections sets the list length using null placeholders, and only slot 0
            // gets a stack. A value of 0 leaves the list empty, so the slot-0 assignment below
            // throws.
            _NetworkStacks = new List<VirtualIPv4NetworkStack>((int)networkConnections);
            for (int i = 0; i < networkConnections; i++)
            {
                _NetworkStacks.Add(null);
            }
            if (mac == null)
            {
                // Without a MAC argument, the node takes a new one from NodeManager.
                mac = NodeManager.GetNewMacAddress();
            }

            DefaultNetworkStack = new VirtualIPv4NetworkStack(this, mac);
            _NetworkStacks[0] = DefaultNetworkStack;
            //Intercept UDP frames for filtering and process in the node class
            DefaultNetworkStack.UDPLayer.StartListening(OnPacketRx, 17);

            //Set static IP address
            var macBytes = mac.GetAddressBytes();
            // The address is 10.x.y.z built from the last three MAC bytes, with mask 255.0.0.0.
            // Example: MAC 02-00-00-12-34-56 gives 10.18.52.86.
            DefaultNetworkStack.SetStaticIPAddress(new IPv4Address(10, macBytes[3], macBytes[4], macBytes[5]), new IPv4Address(0xFF, 0, 0, 0));

            //UDP test node doesn't have an output stage that needs ticking but request a tick to process the receive buffer
            TickManager.RequestTicks(this);

            //Start logging
            Log = Logging.CreateNewEmulatedDeviceLog("TCP Test Node", mac.ToString(), $"TCP-Test\\{mac.ToString()}");
            Log.Info("*******************************************");
            Log.Info("UDP TEST Node initialised @ " + DefaultNetworkStack.IPv4Address);
        }

        public int DeviceIndex { get; private set; }

        public bool ShowCounters { get; set; }

        public void ClearCounters()
        {
            //No persistent stats
        }

        public void ResetCounters()
        {
            //No persistent stats
        }

        protected List<VirtualIPv4NetworkStack> _NetworkStacks { get; set; }
        /// <summary>
        /// Read-only view of the stack list; entries after the first may be null.
        /// </summary>
        public IReadOnlyList<IVirtualNetworkStack> NetworkStacks => _NetworkStacks;

        [JsonIgnore]
        public IPv4Address IPAddress => DefaultNetworkStack.IPv4Address;

        [JsonIgnore]
        public IPv4Address SubnetMask => DefaultNetworkStack.IPv4SubnetMask;

        public void OnPacketRx(ReceivedUdpPacket e)
        {
            //Process received packets in main thread so that the network stack is run on one thread
            rxBuffer.Enqueue(e);
        }

        private void ProcessUdpRxBuffer()
        {
            // Handles at most one packet per call, so a burst of N packets takes N ticks to
            // answer.
            if (rxBuffer.TryDequeue(out var packet))
            {
                if (packet == null) { return; }

                switch (packet.dstPort)
                {
                    case 17: //Test port

                        //Return test packet
                        var response = new TransmitPacket[] { new TransmitUdpPacket() {
                            // The reply swaps source and destination IP, MAC and port, so it
                            // returns to the sender from port 17 with the payload bytes 'O' and
                            // 'K'.
                            SrcIP = DefaultNetworkStack.IPv4Address,
                            SrcMac = DefaultNetworkStack.MAC,
                            SrcPort = packet.dstPort,

                            DstPort = packet.srcPort,
                            DstIP = packet.srcIPAddress,
                            DstMac = packet.srcMacAddress,
                            Payload = new byte[]{ (byte)'O', (byte)'K'}

                            } };
                        NetworkProcessor.QueueTransmitPacket(response);
                        break;

                    default:
                        // Packets for any other port are counted as dropped and get no answer.
                        DroppedPackets++;
                        break;
                }

            }
        }

        [JsonProperty("IPAddress")]
        private string IPAddressString => this.IPAddress.ToString();

        [JsonProperty("MAC")]
        private string MACAddressString => DefaultNetworkStack.MAC.ToString();

        /// <summary>
        /// Only bind index 0 exists; any other value throws ArgumentException.
        /// </summary>
        public virtual PhysicalAddress GetMAC(byte bindIndex = 0)
        {
            if (bindIndex == 0)
            {
                return DefaultNetworkStack.MAC;
            }
            throw new ArgumentException("Only Art-Net II nodes and above support binds");
        }

        [JsonProperty("AllMACs")]
        private string[] AllMacStrings => this.GetAllMACs().Select(x => x.ToString()).ToArray();

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public bool IsConnected { get; private set; } = false;

        public string ProcessName => "TCP Test Node" + DeviceIndex.ToString();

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
            foreach (VirtualIPv4NetworkStack stack in _NetworkStacks)
            {
                stack.TransmitPacketDelay = packetDelay;
            }
        }

        //Interface hide implementations - IConnectable so the data switches can connect / disconnect network stacks
        bool IVirtualNetworkDevice.SupportsIPv4 => true;
        bool IVirtualNetworkDevice.SupportsIPv6 => false;

        public void Tick(long tick)
        {
            ProcessUdpRxBuffer();
        }

        public bool StopTask()
        {
            return true;
        }

        void IConnectable.Connect()
        {
            // Stacks that are null or not IConnectable are skipped by the ?. call.
            foreach (var stack in NetworkStacks)
            {
                (stack as IConnectable)?.Connect();
            }
            Log.Info("Connected to network.");
            // IsConnected becomes true only after the stacks are connected, while Disconnect
            // clears it before touching the stacks.
            IsConnected = true;
        }

        void IConnectable.Disconnect()
        {
            IsConnected = false;
            foreach (var stack in NetworkStacks)
            {
                (stack as IConnectable)?.Disconnect();
            }
            Log.Info("Disconnected from network.");
        }
    }
}
