/*
 * Resolves IPv4 addresses to MAC addresses for a virtual network stack and answers incoming IPv4
 * ARP requests. GetMac first checks a static cache (multicast group addresses are mapped
 * directly). On a miss with a connected stack, it records a pending request with a three-second
 * timer and broadcasts an ARP request. OnReceivePacket caches the sender of every IPv4 ARP packet
 * and completes the pending requests for that sender. Tick fails requests whose timer has elapsed.
 * The tasks list is shared by these paths and guarded by taskLock.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using PacketDotNet;
using QuataNex.Common.Ethernet;
using QuataNex.Common.Ticks;
using QuataNex.LPE.Core.Protocols.ARP;
using QuataNex.LPE.Core.Protocols.IGMP;

namespace QuataNex.LPE.Core.NetworkStacks
{
	public class VirtualARPLayer : IVirtualNetworkLayer, ITick, IVirtualARPLayer
	{
		readonly IVirtualNetworkStack networkStack;
		private object taskLock = new object();



		/// <summary>
		/// Pending lookups. The same IP can appear several times if GetMac is called again before a
		/// reply, and one reply completes every matching entry.
		/// </summary>
		private List<RequestTask> tasks = new List<RequestTask>();

		IVirtualNetworkStack IVirtualNetworkLayer.NetworkStack => networkStack;

		public VirtualARPLayer(IVirtualNetworkStack NetworkStack)
		{
			this.networkStack = NetworkStack;
		}

		/// <summary>
		/// Handles a received <see cref="ArpPacket"/>.
		/// </summary>
		/// <param name="arp"> The ARP packet.</param>
		public void OnReceivePacket(ReceivedPacket e, ArpPacket arp)
		{
			switch (arp.ProtocolAddressType)
			{
				case EthernetType.IPv4:
					switch (arp.Operation)
					{
						case ArpOperation.Request:
							// A null TransmitPackets means there is nothing to send back.
							ARPProcessor.Process(arp, networkStack, out var TransmitPackets);
							if (TransmitPackets != null)
							{
								NetworkProcessor.QueueTransmitPacket(TransmitPackets);
							}
							break;

						case ArpOperation.Response:
						default:
							break;
					}

					// Requests and responses both reach this point, so a peer's request also
					// teaches this stack that peer's MAC.
					IPv4Address senderIP = new IPv4Address(arp.SenderProtocolAddress);

					CacheARP(senderIP, arp.SenderHardwareAddress);

					// check to see if any requests were waiting for this
					lock (taskLock)
					{
						// ToList snapshots the matches, so removing entries from tasks inside
						// ForEach does not alter the sequence being walked.
						tasks.Where(task => task.ip.Equals(senderIP)).ToList().ForEach(task =>
						{
							task.task.SetResult(arp.SenderHardwareAddress);
							tasks.Remove(task);
						});
					}

					break;

				default:
					break;
			}
		}

		public Task<PhysicalAddress> GetMac(IPAddress ip)
		{
			if (ip is IPv4Address ipv4)
			{
				return GetMac(ipv4);
			}
			else if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
			{
				// Other IPv4 addresses are wrapped so the cache lookup and the pending entries
				// always use the IPv4Address type.
				return GetMac(new IPv4Address(ip));
			}
			else
			{
				throw new NotImplementedException("Get MAC has only been implemented for IPv4");
			}
		}

		public Task<PhysicalAddress> GetMac(IPv4Address ip)
		{
			var cachedMac = GetCachedMacForIP(ip);
			if (cachedMac != null)
			{
				// Cache hits and group addresses return an already completed task and put nothing
				// on the wire.
				return Task.FromResult(cachedMac);
			}

			// if the user states they are not connected don't send 
			// the ARP and throw an error instead
			if (networkStack.IsConnected)
			{
				// wait, then send the ARP: the reply may be handled before the send returns
				var arpTask = new TaskCompletionSource<PhysicalAddress>();
				lock (taskLock)
				{
					tasks.Add(new RequestTask
					{
						ip = ip,
						task = arpTask,
						timeoutTimer = new TickTimer(TimeSpan.FromSeconds(3), true)
					});
				}

				var transmittedARP = BuildArpRequest(ip);

				if (transmittedARP != null)
				{
					NetworkProcessor.QueueTransmitPacket(transmittedARP);
				}

				return arpTask.Task;
			}
			else
			{
				return Task.FromException<PhysicalAddress>(new InvalidOperationException("Network Stack is not connected so an ARP message can not be sent"));
			}
		}


		public TransmitPacket BuildArpRequest(IPv4Address targetIP)
		{
			if (networkStack.StackMode == DualStackMode.IPv6)
			{
				throw new NotImplementedException("ARP hasn't been implemented for IPv6 yet.");
			}
			TransmitArpPacket arp = new TransmitArpPacket();
			arp.DstMac = Helper.BroadcastMac;
			arp.SrcMac = networkStack.MAC;
			arp.ArpOpCode = ArpOperation.Request;
			arp.SenderMAC = networkStack.MAC;
			arp.SenderIPAddress = networkStack.IPv4Address;
			// The target MAC is unknown, so it is left as six zero bytes. The broadcast
			// destination lets every host on the segment see the request.
			arp.TargetMAC = new PhysicalAddress(new byte[6]);
			arp.TargetIPAddress = targetIP;

			return arp;
		}



		#region ARP Cache
		/// <summary>
		/// Static, so it is shared by all VirtualARPLayer instances: a mapping learned by one stack
		/// also answers GetMac on another. Only CacheARP writes to it.
		/// </summary>
		private static ConcurrentDictionary<IPv4Address, PhysicalAddress> IPCache =
			new ConcurrentDictionary<IPv4Address, PhysicalAddress>();

		private static PhysicalAddress GetCachedMacForIP(IPv4Address ip)
		{
			// multicast address will have special cases
			if (ip.IsGroupAddress)
			{
				return IGMPHelper.DestinationMacForGroupAddress(ip);
			}

			// if not check the cache for unicast mac's
			if (IPCache.TryGetValue(ip, out PhysicalAddress output))
			{
				return output;
			}

			return null;
		}

		private static void CacheARP(IPv4Address ip, PhysicalAddress mac)
		{
			// An existing entry is overwritten, so the most recently seen sender MAC wins.
			if (IPCache.ContainsKey(ip))
			{
				IPCache[ip] = mac;
			}
			else
			{
				IPCache.TryAdd(ip, mac);
			}
		}
		#endregion


		#region Ticking and Task Tracking
		/// <summary>
		/// Checks for any ARP requests that have timed out
		/// </summary>
		public void Tick(long tick)
		{
			if (tasks.Any())
			{
				lock (taskLock)
				{

					// Iterating a copy lets timed-out entries be removed from tasks inside the
					// loop.
					foreach (var task in tasks.ToList())
					{
						if (task.timeoutTimer.HasElapsed())
						{
							// a timeout occured no response from sender
							task.task.TrySetException(new TimeoutException("ARP Response was not received"));

							tasks.Remove(task);
						}
					}
				}
			}
		}

		/// <summary>
		/// Because this is a struct, Remove finds an entry by comparing its field values rather
		/// than by reference.
		/// </summary>
		private struct RequestTask
		{
			public TaskCompletionSource<PhysicalAddress> task;
			public IPv4Address ip;
			public TickTimer timeoutTimer;
		}
		#endregion
	}
}
