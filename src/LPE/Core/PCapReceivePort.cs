using QuataNex.Common;
using QuataNex.Common.Ethernet;
using QuataNex.Common.Protocols;
using QuataNex.Common.Protocols.ArtNet;
using QuataNex.Common.Protocols.E117;
using QuataNex.LPE.Core.NetworkStacks.TCP;
using QuataNex.LPE.Core.NetworkStacks.UDP;
using PacketDotNet;
using SharpPcap;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading.Tasks;
using Makaretu.Dns;
using SharpPcap.LibPcap;
using StringBuilder = System.Text.StringBuilder;

namespace QuataNex.LPE.Core {
  public class PCapReceivePort : IRawNetworkAdaptorConnection {

    /// <summary>
    /// Prevent the reportign of "no network cards" multiple times
    /// </summary>
    private static bool logNoNetworkCards = false;
    /// <summary>
    /// Flag to say whether the network card list has been generated or not
    /// </summary>
    private static bool goodCache = false;
    /// <summary>
    /// Cache of the available network cards
    /// </summary>
    private static NetworkCard[] cachedNICs = new NetworkCard[0];






    /// <summary>
    /// Task to enable us to build the network card list in a background thread.
    /// </summary>
    private static Task<NetworkCardSearchResult> BuildNetworkCardListTask;


    /// <summary>
    /// Get the list of available network cards
    /// </summary>
    /// <param name="searchResult">Found list of network cards</param>
    /// <param name="WaitForCache">flag to say whether to wait for the list to be generated or not</param>
    /// <returns>List of found network cards</returns>
    public static NetworkCard[] GetDeviceList(out NetworkCardSearchResult searchResult, bool WaitForCache = false) {

      // Once a non-empty list has been built, every call returns the same array until ResetCache
      // clears it.
      if (goodCache) {
        searchResult = NetworkCardSearchResult.CachedResults;
        return cachedNICs;
      }

      // Start a new task to generate the list of Network Cards, and return immediately
      if (WaitForCache) {
        // Wait for the network cards to be found
        searchResult = BuildNetworkCardListAsync();
        return cachedNICs;
      }

      // The first call without waiting starts discovery in the background and returns the current
      // cache, which is empty until the task finishes. Later calls report DiscoveryPending until
      // the task has completed.
      if (BuildNetworkCardListTask == null) {
        searchResult = NetworkCardSearchResult.DiscoveryPending;
        BuildNetworkCardListTask = Task.Run(() => BuildNetworkCardListAsync()); // Get the network card list in the background thread, then return
      } else {
        if (BuildNetworkCardListTask.IsCompleted) {
          // The background task stores the cards in cachedNICs itself, so only its result code
          // needs to be read here.
          searchResult = BuildNetworkCardListTask.Result;
          return cachedNICs;
        }
        searchResult = NetworkCardSearchResult.DiscoveryPending;
        return cachedNICs;
      }

      return cachedNICs;
    }


    /// <summary>
    /// Cache for the version of the NPCap driver in use.
    /// </summary>
    private static string _driverVersion = null;

    /// <summary>
    /// Count of the number of packets that we have processed.
    /// </summary>
    private static long processedPacketCounter = 0;

    /// <summary>
    /// Count of the number of packets that we have dropped.
    /// </summary>
    private static long droppedPacketCounter = 0;

    /// <summary>
    /// This all-zero address only fills the reusable Ethernet frame until a transmit sets the real
    /// addresses.
    /// </summary>
    private static readonly PhysicalAddress EmptyMac = new PhysicalAddress(new byte[] { 0, 0, 0, 0, 0, 0 });

    /// <summary>
    /// This holds the hashes of recently seen frames. The buffer has a fixed capacity, so the
    /// oldest hash falls out as new ones are pushed in.
    /// </summary>
    private class PacketHashBuffer : CircularBuffer<int> {
      public PacketHashBuffer(int capacity) : base(capacity) { }

      /// <summary>
      /// This is a linear scan over the live entries. It stays cheap because the buffer is small.
      /// </summary>
      public bool Contains(int hash) {
        for (int i = 0; i < Size; i++) {
          if (hash == this[i])
            return true;
        }
        return false;
      }
    }

    /// <summary>
    /// Attempt to get the version number of the wpcap driver in user.
    /// </summary>
    /// <returns>The version number of the driver, or an error</returns>
    private static string GetDriverVersion() {
      try {
        return Pcap.Version;
      } catch (DllNotFoundException) {
        return @"No PCAP driver found";
      } catch (Exception e) {
        return @"Unknown exception occurred whilst getting PCAP version: " + e.Message;
      }
    }

    /// <summary>
    /// The driver version is looked up once and then cached. An error message is cached in the same
    /// way, so a failed lookup is not retried.
    /// </summary>
    public static string DriverVersion {
      get {
        if (_driverVersion == null) {
          _driverVersion = PCapReceivePort.GetDriverVersion();
        }
        return _driverVersion;
      }
    }

    /// <summary>
    /// Create the list of available network cards that we can receive Network traffic on.
    /// </summary>
    /// <returns>The list of found devices</returns>
    private static NetworkCardSearchResult BuildNetworkCardListAsync() {
      // The cache may have been filled after this call was queued. In that case the cached result
      // is kept and the task is replaced with a completed one.
      if (goodCache) {
        BuildNetworkCardListTask = Task.FromResult(NetworkCardSearchResult.CachedResults);
        return NetworkCardSearchResult.CachedResults;
      }

      NetworkCardSearchResult result = NetworkCardSearchResult.DiscoveryPending;

      List<NetworkCard> ncl = new List<NetworkCard>();

      Logging.MainApplicationLog.Debug("Building network card list.");
      CaptureDeviceList cdl = null;
      try {
        cdl = CaptureDeviceList.New();
        Logging.MainApplicationLog.Debug($@"{cdl.Count} network devices found.");
      } catch (PcapException e) {
        result = NetworkCardSearchResult.NoCardsFound;
        // This exact library message is treated as "this machine has no interfaces" and is logged
        // only once. Any other pcap failure is logged every time.
        if (e.Message == @"No interfaces found! Make sure libpcap/WinPcap is properly installed on the local machine.") {
          // Probably because there are no network devices in this computer
          if (!logNoNetworkCards) {
            logNoNetworkCards = true;
            Logging.MainApplicationLog.Warn(@"No network cards found.");
          }
        } else {
          Logging.MainApplicationLog.Error(@"Failed to get network device list from WinPCap.", e);
        }
      } catch (DllNotFoundException dllNotFound) {
        result = NetworkCardSearchResult.DriverNotFound;
        if (!logNoNetworkCards) {
          logNoNetworkCards = true;
          Logging.MainApplicationLog.Error(@"Network driver has not been found. Please ensure that WinPCap or NPcap has been installed.", dllNotFound);
        }
      } catch (Exception e) {
        result = NetworkCardSearchResult.UnknownException;
        Logging.MainApplicationLog.Error(@"Failed to get network device list from WinPCap.", e);
      }

      // If we failed to get a list of devices, then abort and leave the cached list empty
      if (cdl == null) {
        ResetCache();
        BuildNetworkCardListTask = Task.FromResult(result);
        return result;
      }

      // Index is the position in the pcap device list. Constructors look cards up by this value,
      // so skipped devices leave gaps in the numbering.
      for (int i = 0; i < cdl.Count; i++) {
        try {
          LibPcapLiveDevice device = cdl[i] as LibPcapLiveDevice;
          if (device != null) {
            // Devices without an interface, or without any address, cannot be used and are left
            // out of the list.
            if (device.Interface == null) {
              Logging.MainApplicationLog.Info($@"Skipping device {i} as it has no PCap interface.");
              continue; // There are no addresses available for this device, skip it
            }
            if (device.Interface.Addresses == null) {
              Logging.MainApplicationLog.Info($@"Skipping device {i} as its address list is null.");
              continue; // There are no addresses available for this device, skip it
            }
            if (device.Interface.Addresses.Count == 0) {
              Logging.MainApplicationLog.Info($@"Skipping device {i} as it has no addresses.");
              continue; // There are no addresses available for this device, skip it
            }

            // Build the string of addresses to show the user
            StringBuilder sb = new StringBuilder();
            foreach (var pcapAddress in device.Interface.Addresses) {
              if (pcapAddress.Addr?.ipAddress?.AddressFamily == AddressFamily.InterNetwork) {
                sb.Append(pcapAddress.Addr.ipAddress);
                sb.Append(@", ");
              }
            }
            Logging.MainApplicationLog.Debug($@"Device {i} has addresses {sb.ToString()}");


            ncl.Add(new NetworkCard() {
              Name = device.Interface.FriendlyName,
              Description = device.Interface.Description,
              MAC = device.Interface.MacAddress,
              Addresses = sb.ToString().Trim(',', ' '),
              Device = device,
              Index = i
            });
          }
        } catch (Exception e) {
          Logging.MainApplicationLog.Error($@"Failed to parse network device {i}.", e);
        }
      }

      // An empty scan leaves goodCache false, so a later call searches again.
      if (!goodCache && ncl.Count > 0) {
        goodCache = true;
        cachedNICs = ncl.ToArray();

        Logging.MainApplicationLog.Info(PrintNetworkCards());

        if (ncl.Count == 1) {
          result = NetworkCardSearchResult.OneCardFound;
        } else if (ncl.Count > 1) {
          result = NetworkCardSearchResult.MultipleCardsFound;
        }

      } else {
        result = NetworkCardSearchResult.NoCardsFound;
      }
      BuildNetworkCardListTask = Task.FromResult(result);
      return result;
    }

    /// <summary>
    /// Output a summary of the available network cards
    /// </summary>
    /// <returns>The list of network cards that have been found on this system</returns>
    private static string PrintNetworkCards() {
      if (goodCache) {
        var sb = new StringBuilder();
        sb.AppendLine(@"** Network card list **");

        foreach (NetworkCard nic in cachedNICs) {
          sb.AppendLine($@"Device index: 	{nic.Index}");
          sb.AppendLine(@"	Name: 	" + nic.Name);
          sb.AppendLine(@"	Description: 	" + nic.Description);
          sb.AppendLine($@"	MAC: 	{nic.MAC}");
          sb.AppendLine(@"	Addresses: 	" + nic.Addresses);
        }
        sb.AppendLine(@"** End of list. **");

        return sb.ToString();
      }
      return @"Network card list not ready.";
    }

    /// <summary>
    /// Clear the network cards cache
    /// </summary>
    public static void ResetCache() {
      goodCache = false;
      cachedNICs = new NetworkCard[0];
      BuildNetworkCardListTask = null;
      Logging.MainApplicationLog.Debug(@"Network card list reset");
    }

    /// <summary>
    /// Flag to say this software is currently using this network card or not
    /// </summary>
    private bool active = false;

    public int Index {
      get;
    }

    /// <summary>
    /// This class represents the network card
    /// </summary>
    private LibPcapLiveDevice NIC;

    /// <summary>
    /// Counter of IP packets.
    /// </summary>
    ushort IPIdentity;

    private static byte[] NullByteArray = new byte[0];

    /// <summary>
    /// This remembers the CRC32 values of the last 10 IPv4 frames, which are used to drop copies of
    /// the same frame.
    /// </summary>
    private PacketHashBuffer receivedPacketHashes = new PacketHashBuffer(10);

    /// <summary>
    /// These frames are reused for every transmit and changed in place. Calls to TransmitPacket
    /// must therefore not overlap.
    /// </summary>
    private PacketDotNet.EthernetPacket ethernetFrame = new PacketDotNet.EthernetPacket(EmptyMac, EmptyMac, EthernetType.IPv4);
    private PacketDotNet.IPv4Packet ipV4Frame = new PacketDotNet.IPv4Packet(IPAddress.None, IPAddress.None);
    private PacketDotNet.UdpPacket udpFrame = new PacketDotNet.UdpPacket(0, 0);
    /// <summary>
    /// TCP headers are prebuilt for the common option sizes, so each send does not have to allocate
    /// a new one.
    /// </summary>
    private PacketDotNet.TcpPacket tcpLayerWith00BytesOfOptions = TransmitTcpPacket.GenerateTcpPacketWithSpaceForOptions(0);
    private PacketDotNet.TcpPacket tcpLayerWith04BytesOfOptions = TransmitTcpPacket.GenerateTcpPacketWithSpaceForOptions(4);
    private PacketDotNet.TcpPacket tcpLayerWith08BytesOfOptions = TransmitTcpPacket.GenerateTcpPacketWithSpaceForOptions(8);
    private PacketDotNet.TcpPacket tcpLayerWith12BytesOfOptions = TransmitTcpPacket.GenerateTcpPacketWithSpaceForOptions(12);

    /// <summary>
    /// If no cards are known yet, this returns with NIC left null. StartListening then does nothing
    /// for this port.
    /// </summary>
    public PCapReceivePort(int index) {
      NetworkCard[] networkCards = PCapReceivePort.GetDeviceList(out NetworkCardSearchResult networkCardSearchResult);
      if (networkCards.Length < 1) {
        Logging.MainApplicationLog.Warn("No devices were found on this machine");
        return;
      }

      this.Index = index;
      // First throws if no cached card has this index.
      this.NIC = networkCards
        .Where(n => {
          return n.Index == index;
        })
        .First()
        .Device;

      // Don't try to close this, as it will fail
      this.NIC.Open(DeviceModes.Promiscuous | DeviceModes.MaxResponsiveness, 1000);
      // Set up non-blocking IO
      this.NIC.NonBlockingMode = true;

    }

    public PCapReceivePort(NetworkCard nic) {
      this.Index = nic.Index;
      this.NIC = nic.Device;

      // Don't try to close this, as it will fail
      this.NIC.Open(DeviceModes.Promiscuous | DeviceModes.MaxResponsiveness, 1000);
      // Set up non-blocking IO
      this.NIC.NonBlockingMode = true;
    }

    /// <summary>
    /// Read all packets in the buffers from the driver, so that we don't generate a storm of packets after a reconnect.
    /// </summary>
    private void ClearPacketBuffer() {
      // Stale frames are drained and thrown away, so that starting to listen does not replay a
      // backlog to the stacks.
      GetPacketStatus status = NIC.GetNextPacket(out PacketCapture packet);
      while (status == GetPacketStatus.PacketRead) {
        status = NIC.GetNextPacket(out packet);
      }
    }

    /// <summary>
    /// Check for waiting packets
    /// </summary>
    public bool ReceivePackets() {
      var somethingWasReceived = false;

      if (active) {
        try {
          // In non-blocking mode this returns at once. The loop drains everything currently
          // queued, and the return value only says whether the first read got a frame.
          GetPacketStatus status = NIC.GetNextPacket(out PacketCapture packet);
          somethingWasReceived = status == GetPacketStatus.PacketRead;
          while (status == GetPacketStatus.PacketRead) {

            ProcessCapturedPacket(packet);

            status = NIC.GetNextPacket(out packet);
          }
        } catch (Exception ex) {
          Logging.MainApplicationLog.Error(@"Error whilst receiving a network packet", ex);
        }
      }

      return somethingWasReceived;
    }

    private void ProcessCapturedPacket(PacketCapture packet) {
      var packetData = packet.Data;

      // Bit 0 of the first destination-MAC byte is the Ethernet group bit. Multicast and broadcast
      // frames go to every stack, while unicast frames go only to the stack that owns that MAC.
      if ((packetData[0] & 1) == 1) {
        if (ParseRecievedPacket(packet.GetPacket(), out var receivedPacket)) {
          NodeManager.ReceivePacketOnAllNetworkStacks(receivedPacket);
          ++processedPacketCounter;
        }
      } else {
        // Unicast frames for an unknown MAC, or for a stack that is not connected, are counted as
        // dropped without being parsed.
        if (FindNetworkStackForPacket(packet, out IVirtualNetworkStack networkStack) && (networkStack.IsConnected)) {
          if (ParseRecievedPacket(packet.GetPacket(), out var receivedPacket)) {
            networkStack.OnPacketRx(receivedPacket);
            ++processedPacketCounter;
          }
        } else {
          ++droppedPacketCounter;
        }
      }
    }

    private bool FindNetworkStackForPacket(PacketCapture packet, out IVirtualNetworkStack ns) {
      var packetData = packet.Data;

      // The six destination-MAC bytes are packed into a 64-bit key. Bytes 0–3 go into the high 32
      // bits and bytes 4–5 into bits 16–31. For example, 00:11:22:33:44:55 gives
      // 0x0011223344550000.
      var key = ((uint)(packetData[4] << 24 | packetData[5] << 16)) | (((ulong)(packetData[0] << 24 | packetData[1] << 16 | packetData[2] << 8 | packetData[3]) << 32));

      return NodeManager.GetNetworkStack(key, out ns);

    }

    /// <summary>
    /// Parse the incoming packet, and determine what sort of packet it is. This can have performance implications.
    /// </summary>
    /// <param name="e">The raw PCap captured packet</param>
    /// <param name="receivedPacket"> The parsed data, if we can parse it</param>
    /// <returns>True if the packet can be parsed, false otherwise</returns>
    private bool ParseRecievedPacket(RawCapture e, out ReceivedPacket receivedPacket) {
      var rawCapturedPacket = e;
      // Only Ethernet frames are accepted. Any other link type is rejected.
      var encapsulatedPayload = Packet.ParsePacket(rawCapturedPacket.LinkLayerType, rawCapturedPacket.Data) as EthernetPacket;
      if (encapsulatedPayload == null) {
        receivedPacket = null;
        return false;
      }

      if (encapsulatedPayload.Type == EthernetType.IPv4) {
        var ipHeader = (IPv4Packet)encapsulatedPayload.PayloadPacket;

        // The duplicate check runs only on IPv4 frames, and it covers the whole captured frame. A
        // byte-identical frame seen within the last 10 IPv4 frames is dropped.
        if (CheckForDuplication(rawCapturedPacket)) {
          receivedPacket = null;
          return false;
        }

        if (ipHeader.Protocol == PacketDotNet.ProtocolType.Udp) {
          var udpPacket = (UdpPacket)ipHeader.PayloadPacket;
          // Offsets are counted from the start of the frame. The Ethernet header is 14 bytes, and
          // HeaderLength is measured in 32-bit words. For example, an IHL of 5 puts the UDP header
          // at 34 and the payload at 42.
          var udpPacketA = new PCapUdpReceivedPacket() {
            rawData = rawCapturedPacket.Data,
            ipHeader = ipHeader,
            dstMacAddress = encapsulatedPayload.DestinationHardwareAddress,
            srcMacAddress = encapsulatedPayload.SourceHardwareAddress,
            dstIPAddress = new IPv4Address(ipHeader.DestinationAddress),
            srcIPAddress = new IPv4Address(ipHeader.SourceAddress),
            dstPort = udpPacket.DestinationPort,
            srcPort = udpPacket.SourcePort,
            TimeStamp = rawCapturedPacket.Timeval.Date,
            EthernetHeaderOffset = 0,
            IPHeaderOffset = 14,
            UDPHeaderOffset = 14 + ipHeader.HeaderLength * 4,
            UDPPayloadOffset = 14 + ipHeader.HeaderLength * 4 + 8,
            EncapsulatedPayload = encapsulatedPayload,
            rawCapturedPacket = e,
            UdpPacket = udpPacket
          };
          receivedPacket = udpPacketA;

          // Payloads are decoded only for group-addressed UDP. Unicast UDP keeps ParsedPayload
          // unset.
          if (Common.Ethernet.Helper.IsGroupAddress(receivedPacket.dstMacAddress)) {
            if (udpPacketA.dstPort == 5569) {
              var udpPayload = udpPacketA.GetUdpPayloadData();

              udpPacketA.ParsedPayload = AcnPacket.ReadPacket(new EthernetBinaryReader(udpPayload));
            } else if (udpPacketA.dstPort == 5568) {
              var udpPayload = udpPacketA.GetUdpPayloadData();

              udpPacketA.ParsedPayload = AcnPacket.ReadPacket(new EthernetBinaryReader(udpPayload));
            } else if (udpPacketA.dstPort == 6454) {
              var udpPayload = udpPacketA.GetUdpPayloadData();

              udpPacketA.ParsedPayload = PayloadFactory.ArtNet_Parser(udpPayload, out _);
            } else if (udpPacketA.dstPort == 5353) {
              // A malformed mDNS message on port 5353 leaves ParsedPayload null, but the packet is
              // still delivered.
              var udpPayload = udpPacketA.GetUdpPayloadData();
              Message mDnsParsedPayload = new Message();

              try {
                mDnsParsedPayload.Read(udpPayload);
              } catch {
                mDnsParsedPayload = null;
              }
              udpPacketA.ParsedPayload = mDnsParsedPayload;
            }
          }

          return true;

        } else if (ipHeader.Protocol == PacketDotNet.ProtocolType.Tcp) {
          var tcpPacket = (TcpPacket)ipHeader.PayloadPacket;
          receivedPacket = new PCapTcpReceivedPacket() {
            rawData = rawCapturedPacket.Data,
            ipHeader = ipHeader,
            dstMacAddress = encapsulatedPayload.DestinationHardwareAddress,
            srcMacAddress = encapsulatedPayload.SourceHardwareAddress,
            dstIPAddress = new IPv4Address(ipHeader.DestinationAddress),
            srcIPAddress = new IPv4Address(ipHeader.SourceAddress),
            dstPort = tcpPacket.DestinationPort,
            srcPort = tcpPacket.SourcePort,
            TimeStamp = rawCapturedPacket.Timeval.Date,
            EthernetHeaderOffset = 0,
            IPHeaderOffset = 14,
            TCPHeaderOffset =
              14 + ipHeader.HeaderLength * 4,
            TCPPayloadOffset = 14 +
                               ipHeader.HeaderLength * 4 +
                               tcpPacket.HeaderData.Length,
            EncapsulatedPayload = encapsulatedPayload,
            rawCapturedPacket = e,
            TcpPacket = tcpPacket
          };
          return true;
        } else {
          receivedPacket = new ReceivedPacket() {
            rawData = rawCapturedPacket.Data,
            EncapsulatedPayload = encapsulatedPayload,
            dstMacAddress = encapsulatedPayload.DestinationHardwareAddress,
            srcMacAddress = encapsulatedPayload.SourceHardwareAddress
          };
          return true;
        }


      } else if (encapsulatedPayload.Type == EthernetType.IPv6) {
        // We get many of these, but we don't care about them
        receivedPacket = null;
        return false;
      } else {
        receivedPacket = new ReceivedPacket() {
          rawData = rawCapturedPacket.Data,
          EncapsulatedPayload = encapsulatedPayload,
          dstMacAddress = encapsulatedPayload.DestinationHardwareAddress,
          srcMacAddress = encapsulatedPayload.SourceHardwareAddress
        };
        return true;
      }

    }

    /// <summary>
    /// Attempt to detect the same packet arriving twice via different routes.
    /// </summary>
    /// <param name="rawPacket"></param>
    /// <returns></returns>
    private bool CheckForDuplication(RawCapture rawPacket) {
      // CRC32 covers every captured byte. Frames that differ in any byte, TTL included, count as
      // distinct.
      int hash = PacketDotNet.Utils.Crc32.Compute(rawPacket.Data, 0, rawPacket.PacketLength);

      if (receivedPacketHashes.Contains(hash))
        return true;

      // Only new hashes are stored. A repeated duplicate does not refresh its place in the buffer.
      receivedPacketHashes.PushFront(hash);
      return false;
    }

    bool IRawNetworkAdaptorConnection.IsListening() {
      return (this.active);
    }

    void IRawNetworkAdaptorConnection.StartListening() {
      if (NIC == null)
        return;


      // The backlog is drained before the port is marked active, so the first ReceivePackets call
      // sees only new traffic.
      ClearPacketBuffer();

      this.active = true;
    }

    void IRawNetworkAdaptorConnection.StopListening() {
      this.active = false;
    }

    void IRawNetworkAdaptorConnection.TransmitRawPacket(byte[] data) {
      // Don't transmit if we are not active
      if (active == false)
        return;

      NIC.SendPacket(data);
    }

    /// <summary>
    /// This works across all layers of the network stack and probably needs to be removed
    /// </summary>
    /// <param name="packet"></param>
    [Obsolete("This works across all layers of the network stack and probably needs to be removed", false)]
    void IRawNetworkAdaptorConnection.TransmitPacket(TransmitPacket packet) {
      // Don't transmit if we are not active
      if (active == false) {
        return;
      }

      byte[] packetToTx = null;

      ethernetFrame.SourceHardwareAddress = packet.SrcMac;
      ethernetFrame.DestinationHardwareAddress = packet.DstMac;

      switch (packet) {
        case TransmitUdpPacket transmitUdpPacket:
          ipV4Frame.SourceAddress = transmitUdpPacket.SrcIP;
          ipV4Frame.DestinationAddress = transmitUdpPacket.DstIP;
          // IPIdentity is a ushort, so it wraps from 65535 to 0. It is shared by UDP, TCP and raw
          // IP sends.
          ipV4Frame.Id = ++IPIdentity;

          udpFrame.SourcePort = transmitUdpPacket.SrcPort;
          udpFrame.DestinationPort = transmitUdpPacket.DstPort;
          udpFrame.PayloadData = transmitUdpPacket.Payload ?? NullByteArray;

          // The layers must be linked before the checksums are computed. The UDP checksum covers a
          // pseudo-header made from the IP addresses.
          ipV4Frame.PayloadPacket = udpFrame;
          ethernetFrame.PayloadPacket = ipV4Frame;

          SetTimeToLive(transmitUdpPacket);

          udpFrame.UpdateUdpChecksum();

          // The IP checksum is computed last because it covers the TTL set just above.
          ipV4Frame.UpdateIPChecksum();

          packetToTx = ethernetFrame.Bytes;
          break;

        case TransmitTcpPacket transmitTcpPacket:
          ipV4Frame.SourceAddress = transmitTcpPacket.SrcIP;
          ipV4Frame.DestinationAddress = transmitTcpPacket.DstIP;
          ipV4Frame.Id = ++IPIdentity;

          PacketDotNet.TcpPacket tcpFrame;
          // The prebuilt headers are reused when the option length matches one of them. Any other
          // length gets a newly generated header.
          if (transmitTcpPacket.HasOptions) {
            switch (transmitTcpPacket.OptionsLength) {
              case 4:
                tcpFrame = tcpLayerWith04BytesOfOptions;
                break;
              case 8:
                tcpFrame = tcpLayerWith08BytesOfOptions;
                break;
              case 10:
                tcpFrame = tcpLayerWith12BytesOfOptions;
                break;
              default:
                tcpFrame =
                  TransmitTcpPacket.GenerateTcpPacketWithSpaceForOptions(transmitTcpPacket
                    .OptionsLength);
                break;
            }

            // Options are written into the chosen header, so a reused header carries them until
            // the next send overwrites them.
            tcpFrame.Options = transmitTcpPacket.Options;
          } else {
            tcpFrame = tcpLayerWith00BytesOfOptions;
          }


          tcpFrame.SourcePort = transmitTcpPacket.SrcPort;
          tcpFrame.DestinationPort = transmitTcpPacket.DstPort;
          tcpFrame.SequenceNumber = transmitTcpPacket.SequenceNumber;
          tcpFrame.AcknowledgmentNumber = transmitTcpPacket.AcknowledgmentNumber;
          tcpFrame.UrgentPointer = transmitTcpPacket.UrgentPointer;
          tcpFrame.WindowSize = transmitTcpPacket.WindowSize;
          tcpFrame.Flags = transmitTcpPacket.Flags;
          tcpFrame.PayloadData = transmitTcpPacket.Payload ?? NullByteArray;

          ipV4Frame.PayloadPacket = tcpFrame;
          ethernetFrame.PayloadPacket = ipV4Frame;

          SetTimeToLive(transmitTcpPacket);

          // The TCP checksum also uses the IP pseudo-header, so it is computed after the frames
          // are linked.
          tcpFrame.UpdateTcpChecksum();

          ipV4Frame.UpdateIPChecksum();

          packetToTx = ethernetFrame.Bytes;
          break;

        case TransmitArpPacket transmitArpPacket:
          // Only ARP requests and responses are built. Any other opcode leaves packetToTx null,
          // which makes the send below throw.
          if (transmitArpPacket.ArpOpCode == ArpOperation.Response ||
              transmitArpPacket.ArpOpCode == ArpOperation.Request) {
            ethernetFrame.PayloadPacket = new PacketDotNet.ArpPacket(transmitArpPacket.ArpOpCode,
              transmitArpPacket.TargetMAC,
              transmitArpPacket.TargetIPAddress,
              transmitArpPacket.SenderMAC,
              transmitArpPacket.SenderIPAddress);
            packetToTx = ethernetFrame.Bytes;
          } else {
            Logging.MainApplicationLog.Debug($@"Umm, why?");
          }

          break;

        case TransmitInternetPacket transmitInternetPacket:
          ipV4Frame.SourceAddress = transmitInternetPacket.SrcIP;
          ipV4Frame.DestinationAddress = transmitInternetPacket.DstIP;
          ipV4Frame.Id = ++IPIdentity;

          // The caller's packet becomes the IP payload as given. Only the IP header checksum is
          // recomputed here.
          ipV4Frame.PayloadPacket = transmitInternetPacket.Packet;
          ethernetFrame.PayloadPacket = ipV4Frame;

          SetTimeToLive(transmitInternetPacket);

          ipV4Frame.UpdateIPChecksum();

          packetToTx = ethernetFrame.Bytes;
          break;
      }

      // A packet type that matches none of the cases also ends up here and throws.
      if (packetToTx != null) {
        NIC.SendPacket(packetToTx);
      } else
        throw new Exception(@"Failed to transmit packet");
    }

    private void SetTimeToLive(TransmitIPPacket ipPacket) {
      ipV4Frame.TimeToLive = ipPacket.TTL;
    }

    public string AdapterName() {
      return this.NIC != null ? this.NIC.Interface.FriendlyName ?? this.NIC.Name : null;
    }

  }
}
