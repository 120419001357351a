using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Net.NetworkInformation;
using QuataNex.Common;
using QuataNex.LPE.Core.Protocols.ArtNet;
using QuataNex.Common.Protocols.ArtNet;
using QuataNex.Common.Ethernet;
using QuataNex.Common.Protocols.E133.RPT;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using static QuataNex.LPE.Licencing;

namespace QuataNex.LPE.Core
{
	/*
	In this file these terms are used to mean:
	Bind = a VirtualArtNetBinding object, within a Node. These are the ArtNet ports.
	Port = an ArtNetPortOutput or ArtNetPortInput (which are both ArtNetPort),  Which is a value within Bind.
	Interface = IP address on a VirtualNetworkStack on a VirtualArtNetNode*/

	public static class NodeManager
	{
		static object registerLock = new object();
		static List<INode> RegisteredNodes = new List<INode>();

		static ConcurrentDictionary<ulong, IVirtualNetworkStack> RegisteredNetworkStacks = new ConcurrentDictionary<ulong, IVirtualNetworkStack>();

		static List<VirtualArtNetNode> ArtNetNodes = new List<VirtualArtNetNode>();

		static List<RptDevice> RptDevices = new List<RptDevice>();

		static List<LabelledPortIndices> RdmPorts = new List<LabelledPortIndices>();

		/// <summary>
		/// Returns the 1-based position in RegisteredNodes, so 0 never names a node. A node that
		/// already has a positive DeviceIndex is not added again, and its index is returned
		/// unchanged.
		/// </summary>
		public static int RegisterNode(INode node)
		{
			if (node.DeviceIndex > 0)
			{
				return node.DeviceIndex;
			}
			lock (registerLock)
			{
				RegisteredNodes.Add(node);
				if (node is VirtualArtNetNode)
				{
					ArtNetNodes.Add(node as VirtualArtNetNode);
				}
				if (node is RptDevice)
				{
					RptDevices.Add(node as RptDevice);
				}
				// IndexOf gives the first match, so a node added twice keeps its earlier index.
				return RegisteredNodes.IndexOf(node) + 1;
			}
		}


		internal static void RegisterNetworkStack(IVirtualNetworkStack stack)
		{
			// The key is the stack's MAC value, so a second stack with the same MAC is silently
			// not registered.
			RegisteredNetworkStacks.TryAdd(stack.MACValue, stack);
		}

		/// <summary>
		/// Gets a physical address that is unique to all virtual network stacks that have previously received it.
		/// </summary>
		/// <param name="OUI">If not specified, the default locally administered OUI (aka MAC address Vendor Prefix) will be used.</param>
		/// <param name="Random">
		/// Generates a random MAC address instead of sequential.
		/// </param>
		public static PhysicalAddress GetNewMacAddress(byte[] OUI = null, bool Random = false)
		{
			if (OUI == null)
			{
				OUI = DefaultOUI;
			}

			if (OUI.Length != 3)
			{
				throw new ArgumentException("OUI must be three bytes long");
			}

			lock (registerLock)
			{
				//This generates a simple, human readable, serial number.
				//This relies on each network stack being registered as soon as it's constructed. This is the case now, but this will result in the same address being used twice (which is bad) if anything else registers a stack later. 

				if (Random)
				{
					PhysicalAddress tryNext = Helper.GetRndAddress(OUI);
					// Random addresses are also checked only against registered stacks, and the
					// loop keeps going until one is not in use.
					while (RegisteredNetworkStacks.Values.Any(ns => ns.MAC.Equals(tryNext)))
					{
						tryNext = Helper.GetRndAddress(OUI);
					}
					return tryNext;
				}
				else
				{
					// The low three bytes hold the counter, big-endian. With counter 258 and the
					// default OUI this gives 02:00:00:00:01:02. Past 16777215 the bytes wrap round
					// and earlier suffixes can come back.
					byte[] address = new byte[6] { OUI[0], OUI[1], OUI[2], (byte)((lastIssuedIncrementalAddress >> 16) & 255), (byte)((lastIssuedIncrementalAddress >> 8) & 255), (byte)(lastIssuedIncrementalAddress & 255) };
					lastIssuedIncrementalAddress++;
					PhysicalAddress tryNext = new PhysicalAddress(address);

					// Only registered stacks are checked, so an address issued but not yet
					// registered can be issued again.
					while (RegisteredNetworkStacks.Values.Any(ns => ns.MAC.Equals(tryNext)))
					{
						address[3] = (byte)((lastIssuedIncrementalAddress >> 16) & 255);
						address[4] = (byte)((lastIssuedIncrementalAddress >> 8) & 255);
						address[5] = (byte)(lastIssuedIncrementalAddress & 255);

						lastIssuedIncrementalAddress++;
						tryNext = new PhysicalAddress(address);
					}

					return tryNext;
				}
			}
		}

		/// <summary>
		/// The first octet 0x02 sets the locally administered bit and clears the multicast bit.
		/// </summary>
		private static readonly byte[] DefaultOUI = new byte[] { 0x02, 0x00, 0x00 };

		static int lastIssuedIncrementalAddress = 1;

		public static int GetNodeIndex(this INode node)
		{
			return RegisteredNodes.IndexOf(node) + 1;
		}

		/// <summary>
		/// The index is 1-based, matching RegisterNode. Zero or an index past the end gives null.
		/// </summary>
		public static INode GetNode(int index)
		{
			return index > 0 && index <= RegisteredNodes.Count ? RegisteredNodes[index - 1] : null;
		}

		public static INode[] GetAllNodes()
		{
			return RegisteredNodes.ToArray();
		}

		public static int CountConnectedNodes()
		{
			return RegisteredNodes.Where(n => n.IsConnected).Count();
		}

		public static bool CanConnect()
		{
			// The licence caps how many nodes may be connected at once, counting every registered
			// node that reports IsConnected.
			return CountConnectedNodes() < LicenceDetails.MaxArtNetNodes;
		}

		public static void Connect(INode node)
		{
			if (CanConnect())
			{
				if (node is IConnectable connectable)
					connectable.Connect();
			}
		}


		public static void Disconnect(INode node)
		{
			if (node is IConnectable connectable)
				connectable.Disconnect();
		}

		public static void DisconnectAll()
		{
			foreach (var node in RegisteredNodes)
			{
				if (node is IConnectable connectable)
					connectable.Disconnect();
			}
		}

		/// <summary>
		/// RptDevices and RdmPorts are not cleared here, and lastIssuedIncrementalAddress is not
		/// reset, so the sequential numbering carries on after a restart.
		/// </summary>
		internal static void Restart()
		{
			RegisteredNodes.Clear();
			RegisteredNetworkStacks.Clear();
			ArtNetNodes.Clear();
		}

		internal static IEnumerable<object> GetOpenCounters()
		{
			return ArtNetNodes.Where(r => r.ShowCounters == false).Select(r => r.ArtNetPacketCounter);
		}

		internal static bool GetNetworkStack(ulong destinationMacValue, out IVirtualNetworkStack ns)
		{
			return RegisteredNetworkStacks.TryGetValue(destinationMacValue, out ns);
		}

		/// <summary>
		/// Deliver broadcast and multicast packets to all connected VirtualNetworkStacks
		/// </summary>
		/// <param name="receivedPacket"></param>
		internal static void ReceivePacketOnAllNetworkStacks(ReceivedPacket receivedPacket)
		{
			if (receivedPacket == null)
			{
				return;
			}

			foreach (var networkStack in RegisteredNetworkStacks.Values)
			{
				if (networkStack.IsConnected)
				{
					// Unicast frames are never delivered here; only broadcast and IPv4-multicast
					// frames reach every connected stack.
					if (receivedPacket.IsBroadcast)
					{
						networkStack.OnPacketRx(receivedPacket);
					}
					else if (receivedPacket.IsMulticast)
					{
						networkStack.OnPacketRx(receivedPacket);
					}
				}
			}
		}

		public static void BuildRdmPortsList()
		{
			lock (registerLock)
			{
				RdmPorts.Clear();
				// The -1 indices sort this entry first, and each per-node "All ports" entry ahead
				// of that node's ports.
				RdmPorts.Add(new LabelledPortIndices() { NodeIndex = -1, BindIndex = -1, PortIndex = -1, Label = "All ports" });
				foreach (var node in ArtNetNodes)
				{
					bool haveAddedNode = false;
					foreach (var bind in node.AllBindings)
					{
						foreach (var port in bind.OutputPorts)
						{
							if (port is ArtNetPortOutput artNetPortOutput)
							{
								if (artNetPortOutput.Implemented && artNetPortOutput.RdmEnabled)
								{
									RdmPorts.Add(new LabelledPortIndices() { NodeIndex = node.DeviceIndex, BindIndex = bind.BindIndex, PortIndex = artNetPortOutput.PortIndex, Label = $"    {node.LongName} / {bind.ShortName} / {artNetPortOutput.PortIndex}" });
									haveAddedNode = true;
								}
							}
						}
					}
					if (haveAddedNode)
					{
						RdmPorts.Add(new LabelledPortIndices() { NodeIndex = node.DeviceIndex, BindIndex = -1, PortIndex = -1, Label = $"#{node.DeviceIndex} - All ports on {node.LongName}" });
					}
				}

				// E133 Gateways and rpt endpoints
				foreach (var rpt in RptDevices)
				{
					if (rpt is RptGateway gw)
					{
						bool haveAddedGateway = false;
						foreach (var ep in gw.Endpoints.GetAll())
						{
							if (ep.RdmEnabled)
							{
								// Gateway ports all use BindIndex 0, so they sort after their -1
								// "All ports" entry and are ordered by port number.
								RdmPorts.Add(new LabelledPortIndices() { NodeIndex = rpt.DeviceIndex, BindIndex = 0, PortIndex = (ushort)ep.PortNumber, Label = $"    Gateway:{rpt.ComponentName} \t Port: {ep.PortNumber}" });
								haveAddedGateway = true;
							}
						}
						if (haveAddedGateway)
						{
							RdmPorts.Add(new LabelledPortIndices() { NodeIndex = rpt.DeviceIndex, BindIndex = -1, PortIndex = -1, Label = $"#{rpt.DeviceIndex} - All ports on {rpt.ComponentName}" });
						}
					}
				}

				// This builds a new list and replaces the field, so enumerables already handed out
				// by GetRdmPorts keep the old snapshot.
				RdmPorts = RdmPorts.OrderBy(n => n.NodeIndex).ThenBy(n => n.BindIndex).ThenBy(n => n.PortIndex).ToList();
			}
		}

		public static IEnumerable<LabelledPortIndices> GetRdmPorts()
		{
			return RdmPorts;
		}
	}
}
