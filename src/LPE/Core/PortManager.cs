/*
 * Moves raw Ethernet frames between the program and one adaptor held in NIC, using a transmit
 * thread and a receive thread that run while started, not stopped and NIC is set.
 * QueueTransmitPacket puts undelayed frames on txBuffer and wakes the transmit thread; delayed
 * frames go into a ring of 1600 ten-millisecond slots that DoTasks, driven by the tick, drains
 * into txBuffer as time passes. SetNIC picks an adaptor from the pcap device list, stops the old
 * one and calls Start. The types below carry received frames and frames to send.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using log4net;
using System.Runtime.InteropServices;
using System.Threading;
using QuataNex.LPE.Core.Protocols.ArtNet;
using System.Net.NetworkInformation;
using PacketDotNet;
using QuataNex.Common.Ethernet;

using Newtonsoft.Json;
using SharpPcap.LibPcap;
using SharpPcap;
using Newtonsoft.Json.Linq;


namespace QuataNex.LPE.Core
{
	public static class NetworkProcessor
	{
		static readonly ILog Log = LogManager.GetLogger("main", "Network Worker");

		/// <summary>
		/// Volatile because the worker threads read these flags while other threads set them; both
		/// loops end when _shouldStop is true or _hasStarted is false. Nothing in this class clears
		/// _shouldStop once set.
		/// </summary>
		static volatile bool _shouldStop;
		static volatile bool _hasStarted;

		/// <summary>
		/// Kept even while stopped or paused, because QueueTransmitPacket measures delays from it.
		/// </summary>
		static long lastTickTime = 0;

		static int lastTransmitSlot = 0;

		static Thread transmitWorker = null;
		/// <summary>
		/// Set on every enqueue to txBuffer, and by RequestStop and Pause, so the transmit thread
		/// does not sit out its one-second wait.
		/// </summary>
		static AutoResetEvent transmitResetEvent = new AutoResetEvent(false);

		static Thread ReceiveWorkerThread;
		static SpinWait ReceiveSpinWait = new SpinWait();

		public static bool NetworkDriverAvailable = true; //Beware! This is assumed to be true by most code here. 
		static volatile IRawNetworkAdaptorConnection NIC;
		static volatile ConcurrentQueue<TransmitPacket> txBuffer = new ConcurrentQueue<TransmitPacket>();
		/// <summary>
		/// 1600 slots of 10 ms span 16 s, enough for the 15 s maximum delay without wrapping onto
		/// the current slot.
		/// </summary>
		static ConcurrentQueue<TransmitPacket>[] TimeDelayedBuffer;  //10ms 
		static volatile ConcurrentQueue<ReceivedPacket> rxQueue = new ConcurrentQueue<ReceivedPacket>();


		static NetworkProcessor()
		{
			TimeDelayedBuffer = new ConcurrentQueue<TransmitPacket>[160 * 10];  //10ms * 10...
			for (int i = 0; i < 160 * 10; i++)
			{
				TimeDelayedBuffer[i] = new ConcurrentQueue<TransmitPacket>();
			}
			// A time of 123,456,789 ms gives 12,345,678 % 1600 = 78.
			lastTransmitSlot = (int)((DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond / 10) % (160 * 10)); //Equating to intervals of 10ms
		}


		//Called every 10ms
		public static void DoTasks(long tick)
		{
			lastTickTime = tick;

			if (_shouldStop || !_hasStarted) { return; }
			int actualTransmitSlot = (int)((tick / TimeSpan.TicksPerMillisecond / 10) % (160 * 10));


			// Drains every slot after lastTransmitSlot up to the current one, wrapping at 1600, so
			// slots skipped by a late tick are still sent.
			while (lastTransmitSlot != actualTransmitSlot)
			{
				lastTransmitSlot++;
				if (lastTransmitSlot == 160 * 10) { lastTransmitSlot = 0; }
				while (TimeDelayedBuffer[lastTransmitSlot].TryDequeue(out TransmitPacket p))
				{
					//We don't do anything with timestamp, because sending packets early is not going to play havoc anywhere like receiving early.
					txBuffer.Enqueue(p);
					transmitResetEvent.Set();
				}
			}
					
		}

		public static void RequestStop()
		{
			_shouldStop = true;
			NIC?.StopListening();
			transmitResetEvent.Set();
			transmitWorker = null;
		}

		/// <summary>
		/// _hasStarted is set first because each worker loop exits at once while it is false. A
		/// non-null thread field is taken to mean that worker is still running, so no second one is
		/// made.
		/// </summary>
		public static void Start()
		{
			Log.Debug("Network processor started.");
			_hasStarted = true;
			NIC?.StartListening();

			if (transmitWorker == null)
			{
				transmitWorker = new Thread(TransmitWorker);
				transmitWorker.Name = "TORVATIA Transmit Worker";
				transmitWorker.Start();
			}
			if (ReceiveWorkerThread == null)
			{
				ReceiveWorkerThread = new Thread(ReceiveWorker);
				ReceiveWorkerThread.Name = "TORVATIA Receive Worker";
				ReceiveWorkerThread.Start();
			}
		}

		private static void ReceiveWorker()
		{
			// ReceivePackets returning false means nothing arrived; SpinOnce then backs off
			// briefly. NIC is re-read each pass, so clearing it ends the loop.
			while (_hasStarted && !_shouldStop && NIC != null)
			{
				//If it wasn't packets we received, we try to spin and wait for a few micro seconds and lock up less of the porcessor time. 
				if (NIC?.ReceivePackets() == false)
				{
					ReceiveSpinWait.SpinOnce();
				}
			}

			ReceiveWorkerThread = null;
		}

		private static void TransmitWorker()
		{
			// The one-second timeout lets the loop recheck its exit condition when nothing is
			// signalled.
			while (_hasStarted && !_shouldStop && NIC != null)
			{
				//Wait for something to transmit, or a second to timeout
				transmitResetEvent.WaitOne(1000);

				// An adaptor error is logged and the loop goes on; the packet whose send threw was
				// already dequeued and is not resent.
				try
				{
					while (txBuffer.TryDequeue(out TransmitPacket packet))
					{
						NIC.TransmitPacket(packet);
					}
				}
				catch (Exception ex)
				{
					Log.Error("Transmit worker has encountered an error.", ex);
				}
			}
			Log.Warn("Transmit worker has stopped");
			transmitWorker = null;
		}


		/// <summary>
		/// Unlike RequestStop this leaves _shouldStop false, so a later Start resumes.
		/// </summary>
		public static void Pause()
		{
			_hasStarted = false;
			NIC?.StopListening();
			transmitResetEvent.Set();   //Exit out of TransmitWorker
		}

		public static bool IsRunning()
		{
			if (_shouldStop)
			{
				return false;
			}
			return _hasStarted;
		}

		public static string NetworkDriverVersion
		{
			get
			{
				return PCapReceivePort.DriverVersion;
			}
		}

		/// <summary>
		/// Once the driver is reported missing, later calls return an empty array without querying
		/// pcap again.
		/// </summary>
		public static NetworkCard[] GetNetworkCards(out NetworkCardSearchResult result, bool WaitForCacheToBuild = false)
		{
			if (NetworkDriverAvailable == false)
			{
				result = NetworkCardSearchResult.DriverNotFound;
				return Array.Empty<NetworkCard>();
			}

			var list = PCapReceivePort.GetDeviceList(out result, WaitForCacheToBuild);

			if (result == NetworkCardSearchResult.DriverNotFound)
			{
				NetworkDriverAvailable = false;
			}
			return list;
		}

		public static int ConnectedNicIndex
		{
			get
			{
				return NIC?.Index ?? -1;
			}
		}


		public static void QueueTransmitPacket(params TransmitPacket[] tx)
		{
			// With no listening adaptor the whole batch is dropped silently.
			if (!IsConnectedToNIC()) return;

			foreach (var packet in tx)
			{
				if (packet.DstMac == null)
				{
					// Frame 1 is the caller of QueueTransmitPacket; only this packet is skipped.
					string name = new System.Diagnostics.StackTrace().GetFrame(1).GetMethod().Name;
					Log.Warn("Attempted to send packet with no Destination MAC. Called by: " + name);
					continue;
				}
				if (packet.SrcMac == null)
				{
					string name = new System.Diagnostics.StackTrace().GetFrame(1).GetMethod().Name;
					Log.Warn("Attempted to send packet with no Source MAC. Called by: " + name);
					continue;
				}

				if (packet.DelayByMs == 0) 
				{
					txBuffer.Enqueue(packet);
					transmitResetEvent.Set();
				}
				else
				{
					// Delays are clamped to 15 s; below 10 ms, including negatives, they are sent
					// at once, since they would round to zero slots.
					if (packet.DelayByMs > 15_000) //Max 15s
					{
						packet.DelayByMs = 15_000;
					}
					if (packet.DelayByMs < 10)  //odd.
					{
						txBuffer.Enqueue(packet);
						transmitResetEvent.Set();
						continue;
					}
					int nextSlot = (int)((lastTickTime / TimeSpan.TicksPerMillisecond / 10) % (160 * 10));
					// Rounds down to whole slots: from slot 1595 with DelayByMs 125, (1595 + 12) %
					// 1600 = 7.
					int slot = (nextSlot + (packet.DelayByMs / 10)) % TimeDelayedBuffer.Length;
					TimeDelayedBuffer[slot].Enqueue(packet);  
				}
			}
		}

		/// <summary>
		/// For a non-negative index nic always has a value; with no match FirstOrDefault gives a
		/// default NetworkCard whose null Device yields false.
		/// </summary>
		public static bool IsIndexValid(int index, out NetworkCard? nic)
		{
			nic = null;

			if (index < 0)
			{
				return false;
			}

			nic = GetNetworkCards(out _).Where(n => n.Index == index).FirstOrDefault();
			return nic.Value.Device != null;
		}


		public static void SetNIC(NetworkCard nic)
		{
			SetNIC(nic.Index);
		}

		public static void SetNIC(int nicIndex)
		{
			// An invalid index, including -1, sets NIC to null, which ends both worker loops and
			// makes QueueTransmitPacket drop packets.
			if (IsIndexValid(nicIndex, out var realNic))
			{
				RegisterNIC(new PCapReceivePort(realNic.Value));
				return;
			}

			Log.Info("Networking disabled");
			NIC = null; //Fine to just switch it off
		}

		private static void RegisterNIC(IRawNetworkAdaptorConnection nic)
		{
			if (NIC != null)
			{
				NIC.StopListening();
			}
			NIC = nic;
			Start();
			Log.Info("Network card registered " + AdaptorName());
		}

		/// <summary>
		/// Queues the frame and asks the tick manager to tick now.
		/// </summary>
		private static void NIC_OnPacketReceived(ReceivedPacket packet)
		{
			rxQueue.Enqueue(packet);
			QuataNex.Common.Ticks.TickManager.TickNow();
		}


		/// <summary>
		/// An adaptor paused or stopped counts as not connected.
		/// </summary>
		public static bool IsConnectedToNIC()
		{
			return NIC != null && NIC.IsListening();
		}

		public static string AdaptorName()
		{
			if (NIC == null)
			{
				return "No Network Connection";
			}
			return NIC.AdapterName();
		}

		public static bool IsEnabled
		{
			get
			{
				return NIC == null ? false : true;
			}
		}

	}


	/// <summary>
	/// Index is written to JSON even when 0; the pcap Device is left out.
	/// </summary>
	public struct NetworkCard
	{
		public string Name { get; set; }
		public string Description { get; set; }
		public string Addresses { get; set; }
		public PhysicalAddress MAC { get; set; }
		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
		public int Index { get; set; }

		[JsonIgnore]
		public LibPcapLiveDevice Device { get; set; }
	}

	/// <summary>
	/// Derived values are Lazy, so dstMacAddress and srcMacAddress must be set before the matching
	/// property is first read.
	/// </summary>
	public class ReceivedPacket
	{
		public PhysicalAddress dstMacAddress;
		private Lazy<byte[]> dstAddressBytesData;
		public byte[] dstAddressBytes => dstAddressBytesData.Value;
		public PhysicalAddress srcMacAddress;
		private Lazy<byte[]> srcAddressBytesData;
		public byte[] srcAddressBytes => srcAddressBytesData.Value;

		private Lazy<bool> isBroadcast;
		public bool IsBroadcast => isBroadcast.Value;

		private Lazy<bool> isMulticast;
		public bool IsMulticast => isMulticast.Value;

		public DateTime TimeStamp;

		public byte[] rawData;

		public EthernetPacket EncapsulatedPayload; 

		public string PrintData()
		{
			return Helper.ByteArrayToString(rawData);
		}

		public ReceivedPacket()
		{
			dstAddressBytesData = new Lazy<byte[]>(() => dstMacAddress.GetAddressBytes());
			srcAddressBytesData = new Lazy<byte[]>(() => srcMacAddress.GetAddressBytes());

			// Only the 01-00-5E IPv4 multicast prefix counts; a 33-33 IPv6 multicast frame gives
			// false.
			isMulticast = new Lazy<bool>(() =>
			{
				// https://stackoverflow.com/a/28936202
				if (dstAddressBytes[0] == 0x01 &&
					dstAddressBytes[1] == 0x00 &&
					dstAddressBytes[2] == 0x5E)
				{
					return true;
				}
				return false;
			});

			isBroadcast = new Lazy<bool>(() =>
			{
				if (dstAddressBytes[0] == 0xFF &&
					dstAddressBytes[1] == 0xFF &&
					dstAddressBytes[2] == 0xFF &&
					dstAddressBytes[3] == 0xFF &&
					dstAddressBytes[4] == 0xFF &&
					dstAddressBytes[5] == 0xFF)
				{
					return true;
				}
				return false;
			});
		}

	}

	public abstract partial class TransmitPacket
	{
		public PhysicalAddress SrcMac { get; set; }
		public PhysicalAddress DstMac { get; set; }
		public bool IsDestinationMacAGroupAddress => _IsDestinationAGroupAddress.Value;

		public int DelayByMs { get; set; } = 0;
		
	}

	public abstract class TransmitIPPacket : TransmitPacket
	{
		public System.Net.IPAddress SrcIP { get; set; }
		public System.Net.IPAddress DstIP { get; set; }
		/// <summary>
		/// IPv6 or a null DstIP gives false.
		/// </summary>
		public bool IsDestinationInLocalNetworkControlBlock
		{
			get
			{
				if (DstIP == null)
				{
					return false;
				}
				if (DstIP.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
				{
					//Any DstIP in the IPv4 range 224.0.0.0 through 224.0.0.255 (224.0.0/24)
					if ((DstIP.GetAddressBytes()[0] == 224) && (DstIP.GetAddressBytes()[1] == 0) && (DstIP.GetAddressBytes()[2] == 0))
					{
						return true;
					}
				}
				return false;
			}
		}

		public byte TTL { get; set; } = 64;
	}

	public class TransmitArpPacket : TransmitPacket
	{
		public ushort OpCode { get; set; }
		public ArpOperation ArpOpCode { get { return (ArpOperation)OpCode; } set { OpCode = (ushort)value; } }
		public LinkLayers HardwareType { get; set; }
		public ProtocolType ProtocolType { get; set; }
		public PhysicalAddress SenderMAC { get; set; }
		public System.Net.IPAddress SenderIPAddress { get; set; }
		public PhysicalAddress TargetMAC { get; set; }
		public System.Net.IPAddress TargetIPAddress { get; set; }
	}

	public class TransmitInternetPacket : TransmitIPPacket
	{
		public InternetPacket Packet { get; set; }
	}
	
}
