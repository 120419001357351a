/*
 * Models an Art-Net output port that takes received DMX into its ArtDMXBuffers and reports the
 * buffer state two ways: as PortStatusFlags and readable text, and as Art-Net output status bits.
 * On each Tick it sends a ready output buffer to the attached output device under portLock. The
 * port also holds emulated RDM responders. StartRdmDiscovery fills rdmDevices from
 * EmulatedRdmManager, BuildTodData splits the online UIDs into ArtTodData blocks of 200, and
 * IncomingRdm queues requests on matching devices, whose replies SendRdmResponse returns to the
 * sender. DefaultCollection builds four ports with indices 0 to 3.
 */
namespace QuataNex.LPE.Core.Protocols.ArtNet
{
    using QuataNex.Common;
    using QuataNex.Common.Ethernet;
    using QuataNex.Common.Protocols.ArtNet;
    using QuataNex.Common.Protocols.E120;
    using QuataNex.Common.Ticks;
    using QuataNex.RdmEmulator;
    using QuataNex.LPE.Core.NetworkStacks.UDP;
    using QuataNex.LPE.Core.Protocols.DMX;
    using Newtonsoft.Json;
    using System.Linq;
    using MergeModes = QuataNex.Common.Protocols.E111.Constants.MergeModes;
    using PortTypeFlags = QuataNex.Common.Protocols.ArtNet.Constants.PortTypeFlags;
    using OutputStatusFlags = QuataNex.Common.Protocols.ArtNet.Constants.OutputStatusFlags;
    using OutputStatusFlagsB = QuataNex.Common.Protocols.ArtNet.Constants.OutputStatusFlagsB;

    public class ArtNetPortOutput : VirtualArtNetPort, IVirtualRdmGatewayPort, IRdmGatewayPort, IRemoteGatewayPort, ITick, IVirtualGatewayPort
    {
        /// <summary>
        /// Created in the constructor with the binding's node, so status changes in the buffers
        /// trigger that node's ArtPollReply.
        /// </summary>
        internal ArtDMXBuffers DMX;
        /// <summary>
        /// Set once a frame is accepted and never cleared here, which lets Status tell "never
        /// received" (NoData) apart from "received but now stale" (DataLoss).
        /// </summary>
        protected bool HasReceivedDmx;

        public override PortStatusFlags Status
        {
            // The order of checks matters: NoData and DataLoss are returned alone, without any
            // source flags. Among sACN flags, multicast outranks broadcast, which outranks
            // unicast. While merging, ApplyingPriority takes precedence and only one merge flag is
            // ever added. A merge mode other than HTP or LTP adds none.
            get
            {
                if (!HasReceivedDmx)
                {
                    return PortStatusFlags.NoData;
                }
                if (!HasData)
                {
                    return PortStatusFlags.DataLoss;
                }

                PortStatusFlags status = PortStatusFlags.HasData;

                if (DMX.IsReceivingArtNet)
                {
                    status |= PortStatusFlags.HasArtDMXData;
                    if (DMX.IsReceivingArtBroadcasts)
                    {
                        status |= PortStatusFlags.HasArtNetBroadcastData;
                    }
                    else
                    {
                        status |= PortStatusFlags.HasArtNetUnicastData;
                    }
                }

                if (DMX.IsReceivingSAcn)
                {
                    status |= PortStatusFlags.HasSAcnData;
                    if (DMX.IsReceivingSAcnMulticast)
                    {
                        status |= PortStatusFlags.HasSAcnMulticastData;
                    }
                    else if (DMX.IsReceivingSAcnBroadcasts)
                    {
                        status |= PortStatusFlags.HasSAcnBroadcastData;
                    }
                    else
                    {
                        status |= PortStatusFlags.HasSAcnUnicastData;
                    }
                }

                if (DMX.IsMerging)
                {
                    if (DMX.IsApplyingPriority)
                    {
                        return status | PortStatusFlags.ApplyingPriority;
                    }
                    if (MergeMode == MergeModes.HTP)
                    {
                        return status | PortStatusFlags.MergingHTP;
                    }
                    if (MergeMode == MergeModes.LTP)
                    {
                        return status | PortStatusFlags.MergingLTP;
                    }
                }

                return status;
            }
        }

        public override string StatusString
        {
            // Status is rebuilt on every access here. For example, Art-Net broadcast data merged
            // with HTP gives "Receiving Broadcast Art-Net which is being merged using HTP."
            get
            {
                if (Status == PortStatusFlags.NoData)
                {
                    return "No DMX Received";
                }
                if (Status == PortStatusFlags.DataLoss)
                {
                    return "DMX data lost";
                }

                // Starts empty, so when neither the Art-Net nor the sACN flag is set it ends up
                // holding only the suffix.
                string portDes = "";

                string artDir;
                if (Status.HasFlag(PortStatusFlags.HasArtNetBroadcastData) && Status.HasFlag(PortStatusFlags.HasArtNetUnicastData))
                {
                    artDir = "Broadcast and Unicast";
                }
                else if (Status.HasFlag(PortStatusFlags.HasArtNetBroadcastData))
                {
                    artDir = "Broadcast";
                }
                else
                {
                    artDir = "Unicast";
                }

                string acnDir;
                if (Status.HasFlag(PortStatusFlags.HasSAcnMulticastData) && Status.HasFlag(PortStatusFlags.HasSAcnUnicastData))
                {
                    acnDir = "Multicast and Unicast";
                }
                else if (Status.HasFlag(PortStatusFlags.HasSAcnMulticastData) && Status.HasFlag(PortStatusFlags.HasSAcnBroadcastData))
                {
                    acnDir = "Multicast and Broadcast";
                }
                else if (Status.HasFlag(PortStatusFlags.HasSAcnUnicastData) && Status.HasFlag(PortStatusFlags.HasSAcnBroadcastData))
                {
                    acnDir = "Unicast and Broadcast";
                }
                else if (Status.HasFlag(PortStatusFlags.HasSAcnBroadcastData))
                {
                    acnDir = "Broadcast";
                }
                else if (Status.HasFlag(PortStatusFlags.HasSAcnMulticastData))
                {
                    acnDir = "Multicast";
                }
                else
                {
                    acnDir = "Unicast";
                }

                if (Status.HasFlag(PortStatusFlags.HasSAcnData) && Status.HasFlag(PortStatusFlags.HasArtDMXData))
                {
                    portDes = $"Receiving {artDir} Art-Net and {acnDir} sACN";
                }
                else if (Status.HasFlag(PortStatusFlags.HasSAcnData))
                {
                    portDes = $"Receiving {acnDir} sACN";
                }
                else if (Status.HasFlag(PortStatusFlags.HasArtDMXData))
                {
                    portDes = $"Receiving {artDir} Art-Net";
                }

                if (Status.HasFlag(PortStatusFlags.MergingHTP))
                {
                    portDes += " which is being merged using HTP.";
                }
                else if (Status.HasFlag(PortStatusFlags.MergingLTP))
                {
                    portDes += " which is being merged using LTP.";
                }
                else if (Status.HasFlag(PortStatusFlags.ApplyingPriority))
                {
                    portDes += " and applying priority.";
                }
                else
                {
                    portDes += ".";
                }

                // A description with no source part falls back to the flag names from the enum.
                if (portDes == "" || portDes == ".")
                {
                    return Status.ToString();
                }
                return portDes;
            }
        }

        /// <summary>
        /// Stored in the DMX buffers, not in the port. Include forces it into the JSON even when it
        /// holds the default value.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public MergeModes MergeMode
        {
            get { return DMX.MergeMode; }
            set { DMX.MergeMode = value; }
        }

        public override string Direction => "Output";

        /// <summary>
        /// Serialises clearing the buffer against sending it in Tick, so a clear cannot interleave
        /// with an output send.
        /// </summary>
        protected object portLock = new object();

        /// <summary>
        /// Excluded from JSON and looked up by UID (ContainsUid, TryGetValue) when discovering
        /// devices and routing RDM.
        /// </summary>
        [JsonIgnore]
        public readonly RdmResponderCollection rdmDevices = new RdmResponderCollection();

        public ArtNetPortOutput(VirtualArtNetBinding binding, byte index)
            : base(binding, index)
        {
            DMX = new ArtDMXBuffers(binding.Node);
        }

        /// <summary>
        /// Reports the OUTPUT flag only when the port is implemented, and otherwise just the DMX
        /// type flag.
        /// </summary>
        public override PortTypeFlags GetPortType()
        {
            if (Implemented)
            {
                return PortTypeFlags.OUTPUT;
            }
            else
            {
                return PortTypeFlags.DMX;
            }
        }

        /// <summary>
        /// LTP is reported whenever the merge mode is LTP, even when no merge is in progress, while
        /// MERGING follows the buffers' actual merge state.
        /// </summary>
        public virtual OutputStatusFlags GetStatus()
        {
            OutputStatusFlags flags = 0;
            if (HasData)
            {
                flags |= OutputStatusFlags.DATA;
            }
            if (DMX.IsMerging)
            {
                flags |= OutputStatusFlags.MERGING;
            }
            if (MergeMode == MergeModes.LTP)
            {
                flags |= OutputStatusFlags.LTP;
            }
            return flags;
        }

        /// <summary>
        /// The base port reports no B flags; ArtNetPortOutputPlus adds its own.
        /// </summary>
        public virtual OutputStatusFlagsB GetStatusB()
        {
            return 0;
        }


        public override void IncomingArtDMX(byte[] data, IPv4Address srcAddress, IPv4Address dstAddress)
        {
            // Frames over 512 bytes are dropped without a trace. Accepted frames are tagged as not
            // sACN, not multicast and with a fixed priority of 100. They count as broadcast when
            // the destination is the broadcast address for the binding's subnet mask.
            if (data.Length <= 512)
            {
                DMX.ReceiveDmx(data, srcAddress, false, dstAddress.IsBroadcastAddress(Binding.SubNetMask), false, 100);
                HasReceivedDmx = true;
            }
        }

        /// <summary>
        /// Subclasses hide this with `new` so that each binding type gets four ports of its own
        /// class.
        /// </summary>
        public static PortCollection<ArtNetPortOutput> DefaultCollection(VirtualArtNetBinding binding)
        {
            return new PortCollection<ArtNetPortOutput>()
            {
                Port1 = new ArtNetPortOutput(binding, 0),
                Port2 = new ArtNetPortOutput(binding, 1),
                Port3 = new ArtNetPortOutput(binding, 2),
                Port4 = new ArtNetPortOutput(binding, 3)
            };
        }


        /// <summary>
        /// Takes portLock so a clear cannot happen in the middle of Tick sending the output buffer.
        /// </summary>
        internal void ClearBuffer()
        {
            lock (portLock)
            {
                DMX.ClearBuffer();
            }
        }

        /// <summary>
        /// A merge is cleared by dropping the whole buffer, not just one merge source.
        /// </summary>
        internal void ClearMerge()
        {
            ClearBuffer();
        }

        #region RDM

        /// <summary>
        /// Always on here; ArtNetPortOutputPlus overrides it. When it is false, CountDiscoveredUIDs
        /// reports 0.
        /// </summary>
        public virtual bool RdmEnabled => true;

        /// <summary>
        /// A full discovery (background false) rebuilds the list and never sends ArtTodData itself.
        /// A background discovery wipes the list if any known device has gone offline, then re-adds
        /// the online ones. It sends ArtTodData for this port only when that wipe happened or a UID
        /// not yet listed appeared.
        /// </summary>
        public void StartRdmDiscovery(bool background = true)
        {
            bool foundNew = false;
            if (!background)
            {
                rdmDevices.Clear();
            }
            else
            {
                foreach (IEmulatedRdmDevice device in rdmDevices.Values)
                {
                    if (!device.IsOnline)
                    {
                        foundNew = true;
                        rdmDevices.Clear();
                        break;
                    }
                }
            }

            // Only UIDs missing from the list are added, so devices that are still present are
            // neither duplicated nor counted as new.
            foreach (IEmulatedRdmDevice device in EmulatedRdmManager.GetOnlineDevicesForPort(this))
            {
                if (!rdmDevices.ContainsUid(device.Uid))
                {
                    rdmDevices.Add(device);
                    if (background)
                    {
                        foundNew = true;
                    }
                }
            }

            if (foundNew)
            {
                Binding.SendArtTodData(PortIndex);
            }
        }

        /// <summary>
        /// Counts only online devices, and this same filter is used when BuildTodData slices the
        /// list.
        /// </summary>
        public int CountDiscoveredUIDs()
        {
            if (!RdmEnabled)
            {
                return 0;
            }

            int count = 0;
            foreach (IEmulatedRdmDevice device in rdmDevices.Values)
            {
                if (device.IsOnline)
                {
                    count++;
                }
            }
            return count;
        }

        public virtual ArtNet_ArtTodData[] BuildTodData()
        {
            // Always at least one packet. For example, 450 online UIDs give 450/200+1 = 3 packets
            // carrying 200, 200 and 50 UIDs, and 0 UIDs give one empty packet. Exactly 400 give 3
            // packets, the last one empty.
            int todPackets = CountDiscoveredUIDs() / 200;
            todPackets++;

            ArtNet_ArtTodData[] datas = new ArtNet_ArtTodData[todPackets];
            for (int i = 0; i < todPackets; i++)
            {
                // Every block carries the full UID total and its own block index, with a 1-based
                // port number taken from PortIndex+1.
                datas[i] = new ArtNet_ArtTodData()
                {
                    Net = Binding.NetSwitch,
                    Port = (byte)(PortIndex + 1),
                    BindIndex = Binding.BindIndex,
                    CommandResponse = (byte)ArtNet_ArtTodData.ArtTodCommandResponse.TodFull,
                    LowAddress = GetSubUniverse(),
                    UidTotal = (ushort)CountDiscoveredUIDs(),
                    BlockCount = (byte)i
                };

                // For block i=2 with 450 UIDs, startIndex is 400 and todToSend is 50.
                int startIndex = i * 200;
                int todToSend = CountDiscoveredUIDs() - startIndex;
                if (todToSend > 200)
                {
                    todToSend = 200;
                }
                // This takes the slice [i*200, i*200+todToSend) from the online devices, the same
                // set the count above covers.
                foreach (IEmulatedRdmDevice device in rdmDevices.GetAllPrt().Where(d => d.IsOnline).ToList().GetRange(i * 200, todToSend))
                {
                    datas[i].ToD.Add(device.Uid);
                }
            }

            return datas;
        }

        /// <summary>
        /// For a broadcast, the request is queued on every online device bound to this port.
        /// Otherwise only the device with the destination UID gets it. Offline devices, unknown
        /// UIDs and devices bound to another gateway port are ignored. The received packet goes
        /// along as state so the reply can find its sender.
        /// </summary>
        public void IncomingRdm(ArtNet_ArtRdm artRdm, ReceivedUdpPacket e)
        {
            if (artRdm.Rdm.IsBroadcast)
            {
                //Send to all online devices
                foreach (IEmulatedRdmDevice device in rdmDevices.Values)
                {
                    if (device.IsOnline)
                    {
                        if (device.GatewayPort == this)
                        {
                            device.QueueReceivedMessage(artRdm.Rdm, SendRdmResponse, e);
                        }
                    }
                }
            }
            else
            {
                //get specific response
                if (rdmDevices.TryGetValue(artRdm.Rdm.DestinationUID, out IEmulatedRdmDevice device))
                {
                    if (device.IsOnline)
                    {
                        if (device.GatewayPort == this)
                        {
                            device.QueueReceivedMessage(artRdm.Rdm, SendRdmResponse, e);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A null response sends nothing. A reply goes back only when the state is the original
        /// ReceivedUdpPacket, wrapped for this port's universe and unicast to that packet's source
        /// MAC and IP address.
        /// </summary>
        private void SendRdmResponse(RdmPacket response, object obj)
        {
            if (response != null)
            {
                if (obj is ReceivedUdpPacket e)
                {
                    ArtNet_ArtRdm artRdm = new ArtNet_ArtRdm(response, Universe);
                    Binding.SendArtRdmResponse(artRdm, e.srcMacAddress, e.srcIPAddress);
                }
            }
        }

        #endregion

        public override void Tick(long tick)
        {
            // The buffers advance first so that OutputBufferReady reflects this tick's data.
            DMX.Tick(tick);

            if (OutputDevice != null && DMX.OutputBufferReady)
            {
                lock (portLock)
                {
                    OutputDevice.DmxOutputPorts[OutputDevicePort].SendDmxPacket(0, DMX.OutputBuffer);
                }
                // Cleared only after a send, so each buffer goes out once. With no output device
                // attached, the flag stays set.
                DMX.OutputBufferReady = false;
            }
        }

        public override bool HasData => DMX.HasData;

    }
}
