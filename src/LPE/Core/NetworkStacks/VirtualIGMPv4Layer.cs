using QuataNex.Common.Ethernet;
using QuataNex.Common.Ticks;
using QuataNex.LPE.Core.Protocols.IGMP;
using PacketDotNet;
using PacketDotNet.Utils;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace QuataNex.LPE.Core.NetworkStacks
{
	public class VirtualIGMPv4Layer : IVirtualNetworkLayer, ITick
	{
		readonly IVirtualNetworkStack networkStack;
		IVirtualNetworkStack IVirtualNetworkLayer.NetworkStack => networkStack;

		/// <summary>
		/// Keyed by the group address hash code; every lookup, add and remove must derive the key
		/// the same way.
		/// </summary>
		private ConcurrentDictionary<int, MulticastGroupAddressState> multicastGroupState = new ConcurrentDictionary<int, MulticastGroupAddressState>();

		public VirtualIGMPv4Layer(IVirtualNetworkStack NetworkStack)
		{
			networkStack = NetworkStack;

			// All Systems Group must always be on the system as soon as it is created
			var allSystemsGroupAddressState = new MulticastGroupAddressState(IPv4Address.AllSystemsGroup);
			// Created in IdleMember, so this group never starts a report timer.
			multicastGroupState.TryAdd(IPv4Address.AllSystemsGroup.GetHashCode(), allSystemsGroupAddressState);
		}

		public void OnReceivePacket(ReceivedPacket e, IgmpPacket igmp)
		{
			// While disconnected, incoming IGMP is ignored and Tick does nothing, so pending flags
			// wait for reconnection.
			if (!networkStack.IsConnected)
			{
				return;
			}
			// verify checksum
			if (!IGMPHelper.CheckReceivedChecksum(igmp))
			{
				return;
			}

			// verify it's a known message type
			if (!Enum.IsDefined(typeof(IgmpMessageType), igmp.Type))
			{
				networkStack.Log.Info($"An IGMP packet was received with an unknown message type 0x{((byte)igmp.Type):x2}");
				return;

			}

			// figure out what to do with it
			switch (igmp.Type)
			{
				case IgmpMessageType.MembershipQuery:


					if (igmp is IgmpV2Packet v2)
					{
						ProcessQueryAsV2(v2.GroupAddress, v2.MaxResponseTime);
					}
					else if (igmp is IgmpV3MembershipQueryPacket V3)
					{
						// v3 queries are handled by v2 rules; only the group address and max
						// response time are used.
						ProcessQueryAsV2(V3.GroupAddress, V3.MaxResponseTime);
					}

					break;

				case IgmpMessageType.MembershipReportIGMPv1:
				case IgmpMessageType.MembershipReportIGMPv2:
					var report = igmp as IgmpV2Packet;
					// Another host's report for a group we are delaying on suppresses our pending
					// report and clears LastHostFlag, so a later Leave sends no leave message.
					if (multicastGroupState.TryGetValue(report.GroupAddress.GetHashCode(), out var state))
					{
						if (state.state == MulticastGroupAddressState.State.DelayingMember)
						{
							state.ReportReceived();
						}
					}
					break;

				case IgmpMessageType.MembershipReportIGMPv3:
					var reportV3 = igmp as IgmpV3MembershipReportPacket;
					foreach (var record in reportV3.GroupRecords)
					{
						if (multicastGroupState.TryGetValue(record.MulticastAddress.GetHashCode(), out var memberState))
						{
							// v3 reports suppress in any state, but ReportReceived ignores groups
							// with a leave pending.
							memberState.ReportReceived();
						}
					}
					break;

				case IgmpMessageType.LeaveGroup:

					break;

				default:
					break;
			}
		}

		private void ProcessQueryAsV2(IPAddress groupAddres, ushort MaxResponseTime)
		{
			// the query is for everyone
			if (groupAddres.Equals(IPAddress.Any))
			{
				// A general query restarts the response timer of every group except NonMember
				// ones.
				var queryGroups = multicastGroupState.Where(m => m.Value.state != MulticastGroupAddressState.State.NonMember);

				foreach (var m in queryGroups)
				{
					m.Value.QueryReceived(MaxResponseTime);
				}

			}
			else
			{
				if (multicastGroupState.TryGetValue(groupAddres.GetHashCode(), out MulticastGroupAddressState state))
				{
					// if we are a member of the group that has a query for it start the timer
					if (state.state == MulticastGroupAddressState.State.NonMember)
					{
						return;
					}
					state.QueryReceived(MaxResponseTime);
				}
			}
		}

		public void Tick(long tick)
		{
			if (!networkStack.IsConnected) { return; }

			// A leave goes out in the tick where its timer expires, since the switch already chose
			// the DelayingMember case; the group is NonMember afterwards and is removed on the
			// next tick.
			var removeGroups = multicastGroupState.Where(m => m.Value.state == MulticastGroupAddressState.State.NonMember);
			// remove any groups in the Non Member State
			foreach (var group in removeGroups)
			{
				multicastGroupState.TryRemove(group.Key, out MulticastGroupAddressState s);
			}


			foreach (var multicastGroup in multicastGroupState.Values)
			{
				// special case always in Idle Member is the All Systems Group Address
				if (multicastGroup.groupAddress.Equals(IPv4Address.AllSystemsGroup))
				{
					// Forced on every tick so this group never reports or leaves.
					multicastGroup.state = MulticastGroupAddressState.State.IdleMember;
				}
				else
				{
					// all others need to respond to the protocol
					switch (multicastGroup.state)
					{
						case MulticastGroupAddressState.State.DelayingMember:
							if (multicastGroup.timer.HasElapsed(tick))
							{
								multicastGroup.OnTimerExpired();
							}

							// Join sets SendReport, so the first tick after joining sends an
							// unsolicited report at once and timer expiry sends a second one.
							if (multicastGroup.SendReport)
							{
								// make a report
								IgmpV2Packet report = new IgmpV2Packet(new ByteArraySegment(new byte[8]))
								{
									Type = IgmpMessageType.MembershipReportIGMPv2,
									MaxResponseTime = 0
								};
								var groupBytes = multicastGroup.groupAddress.GetAddressBytes();

								// The group address goes in bytes 4 to 7 of the 8-byte header; the
								// checksum must be computed afterwards because it covers these
								// bytes.
								report.BytesSegment[4] = groupBytes[0];
								report.BytesSegment[5] = groupBytes[1];
								report.BytesSegment[6] = groupBytes[2];
								report.BytesSegment[7] = groupBytes[3];

								// calculate the checksum
								IGMPHelper.CalculateIGMPChecksum(report);

								// address it
								TransmitInternetPacket packet = new TransmitInternetPacket
								{
									SrcMac = networkStack.MAC,
									DstMac = IGMPHelper.DestinationMacForGroupAddress(multicastGroup.groupAddress),
									SrcIP = networkStack.IPv4Address,
									DstIP = multicastGroup.groupAddress,
									TTL = 1,
									Packet = report
								};

								NetworkProcessor.QueueTransmitPacket(packet);
								multicastGroup.SendReport = false;
							}

							if (multicastGroup.SendLeave)
							{
								// make a leave
								IgmpV2Packet leave = new IgmpV2Packet(new ByteArraySegment(new byte[8]))
								{
									Type = IgmpMessageType.LeaveGroup,
									MaxResponseTime = 0
								};
								var groupBytes = multicastGroup.groupAddress.GetAddressBytes();
								leave.BytesSegment[4] = groupBytes[0];
								leave.BytesSegment[5] = groupBytes[1];
								leave.BytesSegment[6] = groupBytes[2];
								leave.BytesSegment[7] = groupBytes[3];

								// calculate the checksum
								IGMPHelper.CalculateIGMPChecksum(leave);

								// address it
								TransmitInternetPacket packet = new TransmitInternetPacket
								{
									SrcMac = networkStack.MAC,
									DstMac = IGMPHelper.DestinationMacForGroupAddress(IPv4Address.AllSystemsGroup),
									SrcIP = networkStack.IPv4Address,
									DstIP = IPv4Address.AllSystemsGroup, // leaves are always sent to the all systems group address as of V2
									TTL = 1,
									Packet = leave
								};

								NetworkProcessor.QueueTransmitPacket(packet);
								multicastGroup.SendLeave = false;
							}

							break;
					}

				}
			}
		}

		/// <summary>
		/// Leave the group
		/// </summary>
		/// <param name="groupAddress"></param>
		internal void Leave(IPAddress groupAddress)
		{
			if (groupAddress.AddressFamily != System.Net.Sockets.AddressFamily.InterNetwork)
			{
				throw new NotImplementedException("IGMP layer doesn't support any network protocol other than IPv4.");
			}

			// All Systems group can never be left by a host so we return and do nothing
			if (groupAddress == IPv4Address.AllSystemsGroup)
			{
				return;
			}

			// Leaving a group that was never joined does nothing.
			int addressKey = groupAddress.GetHashCode();
			if (multicastGroupState.TryGetValue(addressKey, out MulticastGroupAddressState state))
			{
				state.Leave();
			}
		}

		internal void Join(IPAddress groupAddress)
		{
			// only join multicast group addresses
			if (groupAddress.AddressFamily != System.Net.Sockets.AddressFamily.InterNetwork)
			{
				throw new NotImplementedException("IGMP layer doesn't support any network protocol other than IPv4.");
			}
			if ((groupAddress.Address & 0xE0L) != 0xE0L)
			{
				return; // not a multicast group address
			}

			int addressKey = groupAddress.GetHashCode();
			if (multicastGroupState.TryGetValue(addressKey, out MulticastGroupAddressState state))
			{
				state.Join();
			}
			else
			{
				// The new state's constructor calls Join, so a new group starts in DelayingMember
				// with a report pending.
				multicastGroupState.TryAdd(addressKey, new MulticastGroupAddressState(groupAddress));
			}
		}

		/// <summary>
		/// When a network reset occurs we need to do a new join to all the groups since the clean network may not have received the membership as of yet
		/// in reality we only need to do a join if we have already received a report for that specific group since all answeres queries based on having received a
		/// report.
		/// </summary>
		public void OnNetworkReset()
		{
			foreach (var group in multicastGroupState)
			{
				group.Value.Reset();
			}
		}

		public bool IsSubscribedToGroupAddress(IPAddress groupAddress)
		{
			if (multicastGroupState.ContainsKey(groupAddress.GetHashCode()))
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Lists multicast group this network stack is subscribed to for downstream service to create
		/// joins when we need to rejoin a network.
		/// </summary>
		/// <returns></returns>
		public IReadOnlyCollection<IPAddress> GetMulticastSubscriptions()
		{
			// Groups with a leave pending are left out even though they stay in the table until
			// removed.
			return multicastGroupState.Values.Where(m => m.state != MulticastGroupAddressState.State.NonMember && !m.LeaveRequested).Select(m => m.groupAddress).ToList();

		}

		private class MulticastGroupAddressState
		{
			public IPAddress groupAddress;
			public enum State
			{
				NonMember,
				DelayingMember,
				IdleMember
			}
			public State state;
			public bool SendLeave;
			public bool SendReport;
			public bool LeaveRequested
			{
				get;
				private set;
			}

			public bool LastHostFlag;
			private static int UnsolicitedReportInterval = 100; // units of 100ms unsolicited report interval => target time ~10s
			private static Random random = new Random();

			public TickTimer timer = new TickTimer(UnsolicitedReportInterval, false);

			public MulticastGroupAddressState(IPAddress groupAddress)
			{
				this.groupAddress = groupAddress;
				if (groupAddress.Equals(IPv4Address.AllSystemsGroup))
				{
					state = State.IdleMember;
				}
				else
				{
					this.Join();
				}
			}

			public void Leave()
			{
				if (groupAddress == IPv4Address.AllSystemsGroup)
				{
					return; // never leave the All Systems Group
				}
				else if (LeaveRequested)
				{
					return; // Leave request already pending we don't need to do anything else.
				}

				// abort any timers if needed
				if (state == State.DelayingMember)
				{
					timer.AbortTimer();
				}

				// only send leaves if we were the last host sending a report in response to a query
				if (LastHostFlag)
				{
					// A leave message is flagged only if our report was the last one seen;
					// otherwise the group just waits for its timer.
					SendLeave = true;
					SendReport = false;
				}
				LeaveRequested = true;
				// The group goes back to DelayingMember; when the random delay expires,
				// OnTimerExpired flags the leave and moves to NonMember.
				timer.SetDelay(GetRandomUnsolicitatedReportDelay());
				timer.Start();
				state = State.DelayingMember;


			}

			public void Join()
			{
				if (groupAddress == IPv4Address.AllSystemsGroup)
				{
					return; // the All Systems Group is always joined
				}

				LeaveRequested = false;

				SendReport = true;
				SendLeave = false;
				LastHostFlag = true; // reset this and wait to see if another host reports first
				timer.SetDelay(GetRandomUnsolicitatedReportDelay());
				timer.Start();
				state = State.DelayingMember;
			}

			/// <summary>
			/// Gets a random Unsolicited delay
			/// </summary>
			/// <returns></returns>
			private long GetRandomUnsolicitatedReportDelay()
			{
				// 100 * 100 = 10000, so the delay is 0 to 9.999 seconds, returned in TimeSpan
				// ticks.
				return TimeSpan.FromMilliseconds(random.Next(UnsolicitedReportInterval * 100)).Ticks;
			}

			public void QueryReceived(int maxResponseTime)
			{
				if (groupAddress == IPv4Address.AllSystemsGroup)
				{
					return; // not a membership query
				}
				// get a random number
				int randomDelay = random.Next(maxResponseTime);
				// convert to MS/Ticks
				var delayTicks = TimeSpan.FromMilliseconds(randomDelay * 100).Ticks;

				if (state == State.DelayingMember)
				{
					// A running timer is restarted only when the query allows less time than is
					// left, so a response is never pushed later.
					if (maxResponseTime * 100 < timer.RemainingTimeInMilliseconds())
					{
						timer.SetDelay(delayTicks);
						timer.Start();
					}
				}
				else if (state == State.IdleMember)
				{
					timer.SetDelay(delayTicks);
					timer.Start();
					state = State.DelayingMember;
				}
			}

			public void ReportReceived()
			{
				if (groupAddress == IPv4Address.AllSystemsGroup)
				{
					return; // not a membership query
				}
				if (LeaveRequested)
				{
					return; // leave pending, let the timer finish it
				}
				timer.Stop();
				LastHostFlag = false;
				state = State.IdleMember;
			}

			public void OnTimerExpired()
			{
				if (LeaveRequested)
				{
					SendLeave = true;
					state = State.NonMember;
				}
				else
				{
					SendReport = true;
					state = State.IdleMember;
				}

				// Set because our own report or leave was the last one sent for this group.
				LastHostFlag = true;
			}

			public override int GetHashCode()
			{
				return groupAddress.GetHashCode();
			}

			public override bool Equals(object obj)
			{
				var other = obj as MulticastGroupAddressState;

				if (other == null)
				{
					return false;
				}

				return other.groupAddress.Equals(this.groupAddress);
			}

			internal void Reset()
			{
				// A pending leave is not turned back into a join by a network reset.
				if (LeaveRequested) { return; }

				this.Join();
			}
		}
	}
}
