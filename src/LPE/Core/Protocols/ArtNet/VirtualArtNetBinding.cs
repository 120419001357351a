/*
 * Base for one Art-Net bind of a virtual node. It holds four output and four input ports, builds
 * ArtPollReply from node and port state, routes ArtDmx to output ports, and queues RDM responses
 * and TOD data on the node. BindUniverse holds the Net and Sub-Net part of the port address. The
 * implemented-port cache is filled only by buildImplementedPortsList, so universe matching,
 * SetBindingUniverse and Tick see no ports until it runs after the collections are final. If the
 * node supports a web browser, the constructor starts an HTTP service answered by GetDynamicText.
 */
using System;
using System.Collections.Generic;
using QuataNex.Common.Ethernet;
using QuataNex.LPE.Core.NetworkStacks;
using QuataNex.Common.Ticks;
using Newtonsoft.Json;
using QuataNex.LPE.Core.Protocols.ArtNet.Json;
using QuataNex.Common.Protocols;
using QuataNex.Common.Protocols.ArtNet;
using QuataNex.LPE.Core.NetworkStacks.UDP;
using QuataNex.Common.Ethernet;
using System.Net;
using System.ComponentModel;
using QuataNex.LPE.Core.Protocols.HTTP.WebServices;
using QuataNex.Common.Protocols.E120;
using QuataNex.Common.Protocols.E131;
using System.Net.NetworkInformation;
using System.IO;
using System.Reflection;
using Constants = QuataNex.Common.Protocols.ArtNet.Constants;

namespace QuataNex.LPE.Core.Protocols.ArtNet
{

	/// <summary>
	/// Serialized through JsonBindingConverter, and ticked through ITick, which drives the web
	/// server and the cached ports.
	/// </summary>
	[JsonConverter(typeof(JsonBindingConverter))]
	public abstract class VirtualArtNetBinding:ITick
	{

		#region fields

		/// <summary>
		/// Net sits in bits 8-14 and Sub-Net in bits 4-7, while the low nibble belongs to each
		/// port. Subclasses compare it with universe &amp; 0x7FF0.
		/// </summary>
		protected ushort BindUniverse;

		/// <summary>
		/// Indexed 0-3 by GetOutputPort, BuildArtPollReply and SendArtTodData. Derived constructors
		/// may replace these collections.
		/// </summary>
		internal PortCollection<ArtNetPortOutput> OutputPorts;
		internal PortCollection<ArtNetPortInput> InputPorts;


		/// <summary>
		/// Stays null unless the node supports a web browser and the constructor picked a stack,
		/// hence the null-conditional call in Tick.
		/// </summary>
		protected HTTP.WebServices.WebServices WebServer = null;
		#endregion //fields

		#region properties
		public VirtualArtNetNode Node { get; }

		public string ShortName { get; set; }
		public string LongName { get; set; }

		public RdmUid DefaultResponder { get; protected set; } = new RdmUid();
		[Description("IP address for this bind. For an Art-Net 2/3 device this may change per binding")]
		public virtual IPv4Address BindingAddress
		{
			get
			{
				// Base bindings report the node-wide address. ArtNetBinding_II overrides this per
				// bind.
				return Node.IPAddress;
			}
		}

		[Description("MAC for this bind. For an Art-Net 2/3 device this may change per binding")]
		public virtual PhysicalAddress BindMac
		{
			get
			{
				// The first network stack's MAC is used whatever the BindIndex.
				return Node.NetworkStacks[0].MAC;
			}
		}

		public virtual IPv4Address SubNetMask
		{
			get
			{
				// Taken from the first stack for every bind. The TOD broadcast address and the web
				// subnet markers use it.
				return Node.NetworkStacks[0].IPv4SubnetMask;
			}
		}

		[Description("IP of the root device if this binding is part of a larger device")]
		public IPv4Address BindIp
		{
			get
			{
				// A non-zero bind reports the node's root IP, while bind 0, which means no
				// multi-bind support, reports 0.0.0.0.
				if(BindIndex != 0)
					return Node.IPAddress;
				return IPv4Address.Zero;

			}
		}

		[Description("The index of this bind within the node. Note that bind index 0 means that this node does not support multiple binds")]
		public byte BindIndex { get; }

		#endregion

		/// <summary>
		/// Ports with Implemented set, outputs before inputs. It stays empty until
		/// buildImplementedPortsList runs.
		/// </summary>
		private List<VirtualArtNetPort> implementedPorts = new List<VirtualArtNetPort>();

		public VirtualArtNetBinding(VirtualArtNetNode node, byte bindIndex = 0)
		{


			this.BindIndex = bindIndex;
			this.Node = node;


			// Created first here, then possibly replaced by derived constructors that run
			// afterwards.
			OutputPorts = ArtNetPortOutput.DefaultCollection(this);
			InputPorts = ArtNetPortInput.DefaultCollection(this);

			// Binds 0 and 1 serve on network stack 1, port 80. Any other bind gets a server only
			// if its stack differs from stack 1; otherwise WebServer stays null.
			if (node.StatusCodeStorage.WebBrowserSupported)
			{
				VirtualIPv4NetworkStack webStack = node.GetNetworkStack(1);
				// Site files are served from an InternalWebsite folder next to the executing
				// assembly.
				string webServicesDirectory = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "InternalWebsite" + Path.DirectorySeparatorChar);
				if (bindIndex == 0 || bindIndex == 1)
				{
					WebServer = new HTTP.WebServices.WebServices(webServicesDirectory, webStack.TCPLayer, node.Log, 80);
				}
				else if (node.GetNetworkStack(bindIndex) != webStack)
				{
					WebServer = new HTTP.WebServices.WebServices(webServicesDirectory, node.GetNetworkStack(bindIndex).TCPLayer, node.Log, 80);
				}

				if(WebServer != null)
				{
					// Every dynamic marker the server requests is resolved through the overridable
					// GetDynamicText.
					WebServer.RequestDynamicStringEvent += WebServer_RequestDynamicStringEvent;
				}


				
			}
		}

		private string WebServer_RequestDynamicStringEvent(object sender, RequestDynamicStringEventArgs e)
		{
			return GetDynamicText(e.RequestString, e.Value);
		}

		/// <summary>
		/// Gets the dynamic marker from the web server
		/// </summary>
		/// <param name="requestString"></param>
		/// <param name="value">An integer value of the radio button or check box selected</param>
		/// <returns></returns>
		protected virtual string GetDynamicText(string requestString, int? value)
		{
			// Each marker maps to a fixed or computed string. Markers that break out of the
			// switch, and unknown markers, reach the final return and yield null.
			switch (requestString)
			{

				case "cn":
					return "false";
				case "led":
					// For led, a value of 0 gives "1" and 1 gives "2"; null or any other value
					// gives "3".
					if (value != null)
					{
						switch ((int)value)
						{
							case 0:
								return "1";
							case 1:
								return "2";
						}
					}
					return "3";
				case "universes":
					// Fixed object lists ending in an empty object, returned verbatim for
					// universes and devices.
					return @"
		{
			""uni"": 0,
			""dir"": ""o"",
			""nme"": ""Sample's"",
			""pri"": 100,
			""isd"": 0,
			""net"": 0,
			""sbu"": 1,
			""rdm"": ""v"",
			""del"": ""n"",
			""mrg"": 0,
			""pro"": 0
		},
		{
			""uni"": 0,
			""dir"": ""o"",
			""nme"": ""Sample's"",
			""pri"": 100,
			""isd"": 0,
			""net"": 0,
			""sbu"": 2,
			""rdm"": ""v"",
			""del"": ""n"",
			""mrg"": 0,
			""pro"": 0
		},
		{}
	";
				case "devices":
					return @"
		{
			""lab"": ""Virtual 1"",
			""prt"": 0,
			""dmx"": [
				1,
				2,
				3,
				4
			]
		},
		{
			""lab"": ""Virtual 2"",
			""prt"": 0,
			""dmx"": [
				5
			]
		},
		{
			""lab"": ""Virtual 3"",
			""prt"": 1,
			""dmx"": [
			]
		},
		{}
	";
				case "reboot":
					return null;
				case "curl":
					return String.Format(@"http://{0}", BindingAddress);

				case "cid":
					break;

				case "locate":
					return "false";

				case "muid":
					break;

				case "integrity":
					break;

				case "mac":
					return BindMac.ToString();

				case "firmvers":
					return Node.FirmwareVersion;

				case "diagmsg":
					return "";

				case "noderep":
					break;


				case "defaultip":
					// The default IP comes from ArtNetExtensions for this node, while the subnet
					// and gateway defaults below are fixed strings.
					return ArtNetExtensions.GetDefaultArtNetIPAddress(Node).ToString();

				case "defaultsn":
					return "255.0.0.0";

				case "defaultgw":
					return "255.255.255.255";

				case "ipmode":
					return "default";

				case "manufacturerlabel":
					return Node.ManufacturerName;

				case "currentip":
					return BindingAddress.ToString();

				case "nodename":
					return Node.LongName;

				case "modelname":
					return "Emulated gateway!";

				case "currentsn":
					return SubNetMask.ToString();

				case "currentgw":
					return "0.0.0.0";

				case "dhcpip":
					return "Not yet assigned";

				case "dhcpsn":
					return SubNetMask.ToString();

				case "dhcpgw":
					return "0.0.0.0";

				case "hostname":
					return "HostName";

				case "bidirectional":
					return "false";

				case "scope":
					break;

				case "brokermode":
					return "mdns";

				case "brokerstaticip":
					break;

				case "curbip":
					break;

				case "brokerportmode":
					break;

				case "brokerport":
					break;

				case "searchdomain":
					break;

				case "partialsaveresponse":
					return "DONE";
				default:
					break;
			}

			return null;
		}

		#region Output and Input Ports


		public ArtNetPortOutput GetOutputPort(byte index)
		{
			// Only indexes 0-3 exist; 4 or higher returns null without touching the collection.
			if (index >= 4)
			{
				return null;
			}

			return OutputPorts[index];
		}

		public ArtNetPortInput GetInputPort(byte index)
		{
			// Same 0-3 bound as for outputs.
			if (index >= 4)
			{
				return null;
			}
			return InputPorts[index];
		}

		/// <summary>
		/// Rebuilds the cache from scratch. Call it again whenever the collections are replaced or
		/// a port's Implemented changes, because HasUniverse, SetBindingUniverse and Tick read only
		/// this list.
		/// </summary>
		public void buildImplementedPortsList()
		{
			implementedPorts.Clear();
			foreach (VirtualArtNetPort port in OutputPorts)
			{
				if (port.Implemented)
					implementedPorts.Add(port);
			}

			foreach (VirtualArtNetPort port in InputPorts)
			{
				if (port.Implemented)
					implementedPorts.Add(port);
			}
		}

		/// <summary>
		/// Returns the live cached list itself, which reflects the last rebuild.
		/// </summary>
		public List<VirtualArtNetPort> GetAllImplmentedPorts()
		{
			return implementedPorts;
		}

		#endregion //Output and Input Ports

		#region ArtPollReply
		/// <summary>
		/// Combines the node's identity and status flags with this bind's address, MAC, switches
		/// and per-port data.
		/// </summary>
		public virtual ArtNet_ArtPollReply BuildArtPollReply()
		{
			ArtNet_ArtPollReply artPollReply = new ArtNet_ArtPollReply
			{
				ShortName = Node.GetShortName(BindIndex),
				LongName = Node.GetLongName(BindIndex),
				NodeReport = Node.NodeReport,
				ESTA = Node.ESTACode,
				OEM = Node.OEMCode,
				IpAddress = BindingAddress,
				BindIp = BindIp,
				BindIndex = BindIndex,
				Mac = BindMac,
				NetSwitch = NetSwitch,
				SubSwitch = SubSwitch,
				VersionInfo = (ushort)Node.FirmwareVersionNumber,
				Status1 = Node.Status1Flags,
				Status2 = Node.Status2Flags,
				Status3 = Node.Status3Flags,
				SwVideo = SwVideoValue,
				DefaultResponderUid = DefaultResponder,
				NumberOfPorts = CountPorts()
			};
			// Each of the four slots merges the output and input port at the same index. Port
			// types are ORed, and status and universe come from the matching direction. Both
			// collections need a port at every index 0-3, because no null check is made.
			for(uint i = 0; i < 4; i++)
			{
				ArtNetPortOutput outputPort = OutputPorts[i];
				ArtNetPortInput inputPort = InputPorts[i];

				artPollReply.PortTypes[i] = outputPort.GetPortType() | inputPort.GetPortType();
				artPollReply.GoodInput[i] = inputPort.GetStatus();
				artPollReply.GoodOutput[i] = outputPort.GetStatus();
				artPollReply.SwIn[i] = inputPort.GetUniverse();
				artPollReply.SwOut[i] = outputPort.GetUniverse();
				artPollReply.GoodOutputB[i] = outputPort.GetStatusB();
			}

			return artPollReply;
		}

		public byte SwVideoValue { get; protected set; }

		/// <summary>
		/// Returns the larger of the implemented output and input counts: three outputs and one
		/// input give 3. The locals shadow the fields, hence the this. prefix.
		/// </summary>
		private ushort CountPorts()
		{
			ushort OutputPorts = 0;
			ushort InputPorts = 0;
			foreach (VirtualArtNetPort port in this.OutputPorts)
			{
				if (port.Implemented)
					OutputPorts++;
			}
			foreach (VirtualArtNetPort port in this.InputPorts)
			{
				if (port.Implemented)
					InputPorts++;
			}

			return OutputPorts > InputPorts ? OutputPorts : InputPorts;
		}

		public virtual byte SubSwitch
		{
			get
			{
				// Bits 4-7 of BindUniverse, so 0x0310 gives Sub-Net 1.
				return (byte)((BindUniverse & 0x00F0) >> 4);
			}

		}

		public virtual byte NetSwitch
		{
			get
			{
				// Base bindings always report Net 0. ArtNetBinding_III derives it from
				// BindUniverse.
				return 0;
			}
		}
		#endregion //ArtPollReply

		/// <summary>
		/// Subclasses decide whether Net bits may be set and match the low nibble against
		/// implemented ports.
		/// </summary>
		public abstract bool HasUniverse(ushort universe);

		public abstract bool HasUniverse(byte net, byte subUniverse);

		public abstract bool HasUniverse(byte net, byte sub, byte universe);

		/// <summary>
		/// Stores Net &lt;&lt; 8 plus Sub without shifting it, so Sub must already sit in bits 4-7:
		/// Net 2 with Sub 0x30 gives 0x0230. Only cached implemented ports receive the new upper
		/// bits.
		/// </summary>
		public void SetBindingUniverse(byte Net, byte Sub)
		{
			ushort uni = Net;
			uni <<= 8;
			uni += Sub;
			BindUniverse = uni;
			foreach (VirtualArtNetPort port in GetAllImplmentedPorts())
			{
				port.SetUpperUniverse(uni);
			}
		}

		internal void SetUniverse(ushort universe)
		{
			// Splits a 15-bit universe: 0x0235 yields Net 2 and Sub 0x30, and the port nibble 5 is
			// dropped.
			SetBindingUniverse((byte)((universe & 0x7F00) >> 8), (byte)(universe & 0xF0));
		}

		public virtual void RxArtDMX(ref ArtNet_ArtDmx dmx, ReceivedUdpPacket e)
		{
			// Every output port that passes the test receives the data, so ports sharing a nibble
			// all get it.
			foreach (ArtNetPortOutput port in OutputPorts)
			{
				// Only the low nibble of SubUni is compared with each implemented port. Net and
				// Sub-Net are not checked here.
				if (port.Implemented && port.GetUniverse() == (dmx.SubUni & 0x0F))
				{
					port.IncomingArtDMX(dmx.Data, e.srcIPAddress, e.dstIPAddress);
				}
			}

		}
		#region tick stuff

		/// <summary>
		/// Ticks the web server if present, then each cached port. Ports missing from the cache are
		/// not ticked.
		/// </summary>
		public virtual void Tick(long tick)
		{
			WebServer?.Tick(tick);
			foreach (VirtualArtNetPort port in implementedPorts)
			{
				port.Tick(tick);
			}

	}
		#endregion //tick stuff

		#region Respond to valid RDM commands
		/// <summary>
		/// A unicast reply from this bind's MAC and IP to the requester on the Art-Net port, queued
		/// on the node with OpRdm and BindIndex.
		/// </summary>
		internal void SendArtRdmResponse(ArtNet_ArtRdm artRdm, PhysicalAddress dstMac, IPv4Address dstIp)
		{
			Node.QueueTxPacket(new TransmitUdpPacket()
			{
				SrcMac = BindMac,
				DstMac = dstMac,
				SrcIP = BindingAddress,
				DstIP = dstIp,
				SrcPort = Constants.ARTNET_PORT,
				DstPort = Constants.ARTNET_PORT,
				Payload = EthernetBinaryWriter.ToArray(artRdm)
			}, Constants.OpCodes.OpRdm, BindIndex);
		}
		#endregion //Respond to valid RDM commands

		#region ArtTodData
		internal void SendArtTodData(byte portIndex = 0xFF)
		{
			// The default 0xFF means all ports: it recurses for indexes 0-3 and then returns.
			if (portIndex == 0xFF)
			{
				SendArtTodData(0);
				SendArtTodData(1);
				SendArtTodData(2);
				SendArtTodData(3);
				return;
			}

			ArtNetPortOutput port = GetOutputPort(portIndex);
			// A missing or unimplemented port sends nothing.
			if (port?.Implemented == true)
			{
				var todDatas = port.BuildTodData();

				foreach (ArtNet_ArtTodData todData in todDatas)
				{
					// Each TOD block goes to the broadcast MAC and to the subnet's directed
					// broadcast address, built from BindingAddress and SubNetMask.
					Node.QueueTxPacket(new TransmitUdpPacket()
					{
						SrcMac = BindMac,
						DstMac = Helper.BroadcastMac,
						SrcIP = BindingAddress,
						DstIP = BindingAddress.GetBroadcastAddress(SubNetMask),
						SrcPort = Constants.ARTNET_PORT,
						DstPort = Constants.ARTNET_PORT,
						Payload = EthernetBinaryWriter.ToArray(todData)
					}, Constants.OpCodes.OpTodData, BindIndex);
				}
			}
		}

		public VirtualIPv4NetworkStack GetNetworkStack()
		{
			// The stack is chosen by this bind's index.
			return Node.GetNetworkStack(BindIndex);
		}
		#endregion //ArtTodData
	}

	#region NodeNameGenerator

	/// <summary>
	/// Builds random short and long node names from matching prefix and area tables, numbering each
	/// combination.
	/// </summary>
	public static class NodeNameGenerator
	{

		private static Random rdn = new Random();
		private const int PREFIX_COUNT = 6;
		private const int AREA_COUNT = 7;

		/// <summary>
		/// The short and long prefix tables line up by index, as do the two area tables. The empty
		/// prefix gives a name with no stage location.
		/// </summary>
		private static readonly string[] shortPrefixes = { "", "SL", "CS", "SR", "FoH", "SS" };
		private static readonly string[] longPrefixes = { "", "Stage Left", "Centre Stage", "Stage Right", "Front of House", "Sub Stage" };
		private static readonly string[] shortArea = { "FF", "LX", "CR", "DR", "TR", "PR", "OP" };
		private static readonly string[] longArea = { "Fly Floor", "Electrics Gallery", "Control Room", "Dimmer Room", "Trap", "Proscenium", "Orchestra Pit" };
		/// <summary>
		/// One counter per prefix and area pair, shared by every call in the process.
		/// </summary>
		private static int[,] counter = new int[PREFIX_COUNT, AREA_COUNT];

		public static void GetNames(out string ShortName, out string LongName)
		{
			int prefix = rdn.Next(PREFIX_COUNT);
			int area = rdn.Next(AREA_COUNT);
			// Pre-increment numbers each pair from 1, and Trim drops the space left by the empty
			// prefix. For example, prefix 0 and area 1 on the first call give "LX 1" and
			// "Electrics Gallery 1".
			ShortName = (shortPrefixes[prefix] + " " + shortArea[area] + " " + (++counter[prefix, area]).ToString()).Trim();
			LongName = (longPrefixes[prefix] + " " + longArea[area] + " " + counter[prefix, area].ToString()).Trim();
		}
	}

	#endregion //nodeNameGenerator
}
