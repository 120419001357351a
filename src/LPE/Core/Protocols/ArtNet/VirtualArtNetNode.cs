/*
 * Emulates an Art-Net node whose state lives in bindings of ports, served by one or more virtual
 * IPv4 stacks. UDP packets go through OnPacketRx into a queue; Tick drains it, counts each packet
 * and dispatches by destination port and opcode to handlers that change names, universes, merge
 * modes, the IP address or RDM state. Handlers do not answer ArtPoll directly: they set a flag
 * that the same Tick turns into one SendArtPollReplyNow call while connected. Every outgoing
 * packet passes QueueTxPacket, which drops it while disconnected. Subclasses supply the bindings,
 * DMX handling and the poll reply itself.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;
using log4net;
using Newtonsoft.Json;
using QuataNex.Common;
using QuataNex.Common.Ethernet;
using QuataNex.Common.Protocols;
using QuataNex.Common.Protocols.ArtNet;
using QuataNex.Common.Protocols.E117;
using QuataNex.Common.Protocols.E131;
using QuataNex.Common.Ticks;
using QuataNex.Common.UI;
using QuataNex.LPE.Core.NetworkStacks;
using QuataNex.LPE.Core.NetworkStacks.UDP;
using QuataNex.LPE.Core.Protocols.ArtNet.Json;
using Constants = QuataNex.Common.Protocols.ArtNet.Constants;
using MergeModes = QuataNex.Common.Protocols.E111.Constants.MergeModes;

namespace QuataNex.LPE.Core.Protocols.ArtNet
{
	/// <summary>
	/// Base of every emulated Art-Net node: identity, network stacks, the receive dispatch on
	/// port 6454 (and sACN on 5568), ArtAddress/ArtIpProg handling, counters and the tick.
	/// </summary>
	[JsonConverter(typeof(JsonArtNetNodeConverter))]
	public abstract class VirtualArtNetNode : IVirtualNetworkDevice, INode, IPacketCounters, IManagedTick, IConnectable, IJsonCollapsable
	{
		#region fields
		/// <summary>
		/// Also held in slot 0 of _NetworkStacks; the node's IP address, mask and IpProg handling
		/// all use this stack.
		/// </summary>
		protected VirtualIPv4NetworkStack DefaultNetworkStack;
		protected List<VirtualIPv4NetworkStack> _NetworkStacks { get; set; }

		/// <summary>
		/// Returned by GetBindings and expected to be filled by SetupBindings; until then it is
		/// null, which AllBindings turns into an empty sequence.
		/// </summary>
		protected VirtualArtNetBinding[] bindings;

		/// <summary>
		/// Packets can be enqueued from outside the tick, and Tick removes them, which is why a
		/// concurrent queue is used.
		/// </summary>
		private readonly ConcurrentQueue<ReceivedUdpPacket> rxBuffer = new ConcurrentQueue<ReceivedUdpPacket>();
		/// <summary>
		/// Set by RequestSendArtPollReplyNow and cleared in Tick, so several requests between two
		/// ticks give a single reply.
		/// </summary>
		private volatile bool pollReplyRequested;
		/// <summary>
		/// Printed in the node report as four digits; IncrementPollReplyCounter keeps it in 0-9999.
		/// </summary>
		private int pollReplyCounter;
		private Constants.NodeReportCodes nodeReportCode = Constants.NodeReportCodes.RcPowerOk;
		private string nodeReportText = "Power On Tests successful";
		/// <summary>
		/// Backs both ShowCounters and IJsonCollapsable.IsCollapsed, so setting either one changes
		/// the other.
		/// </summary>
		private bool isCollapsed;
		/// <summary>
		/// Paces the periodic incremental RDM discovery in Tick.
		/// </summary>
		private readonly TickTimer rdmDiscoveryTimer = TickTimer.NewTimerInSeconds(5);
		#endregion

		protected VirtualArtNetNode(ushort ESTA, ushort OEM, byte bindingsCount, PhysicalAddress mac, bool supportWebPageConfig)
		{
			ESTACode = ESTA;
			OEMCode = OEM;
			BindingCount = bindingsCount;
			mac ??= NodeManager.GetNewMacAddress();
			Log = LogManager.GetLogger("Art-Net", $"Art-Net\\{mac}");

			// The bindings read WebBrowserSupported in their constructors, so this comes first.
			StatusCodeStorage = new ArtPollReply_StatusCodes(this)
			{
				WebBrowserSupported = supportWebPageConfig,
				BootedFromFlash = true,
				RDMCapable = SupportArtNetIII,
				ExtendedAddressablePorts = SupportArtNetIII,
				CanSwitchToSAcn = SupportArtNetIV,
			};

			// HasNetworkStackPerBinding is virtual and read inside the base constructor, so a
			// subclass override runs before that subclass's own constructor body. Example: 4
			// bindings give 4 slots, and 0 bindings still give 1 slot.
			int stackCount = HasNetworkStackPerBinding ? Math.Max((int)BindingCount, 1) : 1;
			_NetworkStacks = new List<VirtualIPv4NetworkStack>(stackCount);
			for (int i = 0; i < stackCount; i++)
			{
				// Only slot 0 is filled below, so the other slots remain null here; Connect and
				// Disconnect skip null entries through the `as` cast.
				_NetworkStacks.Add(null);
			}
			DefaultNetworkStack = new VirtualIPv4NetworkStack(this, mac, Log);
			_NetworkStacks[0] = DefaultNetworkStack;
			DefaultNetworkStack.SetStaticIPAddress(mac.GetDefaultArtNetIPAddress(OEM), new IPv4Address(255, 0, 0, 0));
			// Port 5569 is listened on too, but ProcessRxPacket only dispatches 6454 and 5568, so
			// packets on it are counted in RxTotalPackets and otherwise ignored.
			DefaultNetworkStack.UDPLayer.StartListening(OnPacketRx, Constants.ARTNET_PORT, 5568, 5569);

			// The ports read DeviceIndex in their constructors, so the node registers before the
			// bindings are made.
			DeviceIndex = NodeManager.RegisterNode(this);
			// Keyed by the index just returned, which is why this line follows RegisterNode.
			ArtNetPacketCounter = new ArtNetPacketCounter(DeviceIndex);

			PreBindingSetup(BindingCount);
			SetupBindings();

			foreach (VirtualArtNetBinding binding in AllBindings)
			{
				// `??=` keeps any names SetupBindings already gave. Example: device 3 gives bind 1
				// "Node 3" and bind 2 "Node 3-2".
				binding.ShortName ??= $"Node {DeviceIndex}" + (binding.BindIndex > 1 ? $"-{binding.BindIndex}" : "");
				binding.LongName ??= $"{ManufacturerName} {ModelName} {DeviceIndex}" + (binding.BindIndex > 1 ? $" bind {binding.BindIndex}" : "");
			}

			// Builds the first NodeReport string; the counter is still 0, so it reads "[0000]".
			SetNodeReport(Constants.NodeReportCodes.RcPowerOk, nodeReportText);
			// From here on Tick is called, which is when queued packets and poll reply requests
			// start being handled.
			TickManager.RequestTicks(this);
		}

		public static ushort CalculateUniverse(byte net, byte subnetUniverse)
		{
			// Net supplies bits 14-8 and the Sub-Net/Universe byte supplies bits 7-0. Example: net
			// 0x81, subUni 0x23 gives (0x01 << 8) | 0x23 = 0x0123 = 291.
			return (ushort)(((net & 0x7F) << 8) | subnetUniverse);
		}

		#region identity
		public ushort ESTACode { get; }
		public ushort OEMCode { get; }
		public byte BindingCount { get; }
		public string OEMProductName => OEM.GetProductName(OEMCode);
		public string ShortName => GetShortName(0);
		public string LongName => GetLongName(0);
		public string NodeReport { get; protected set; }
		public ILog Log { get; }

		public virtual string ManufacturerName => "QuataNex";
		public virtual string ModelName => GetType().Name;
		public virtual string FirmwareVersion => "1.0";
		public virtual decimal FirmwareVersionNumber => 1;

		public ArtPollReply_StatusCodes StatusCodeStorage { get; }
		public byte Status1Flags => StatusCodeStorage.Status1Flags;
		public byte Status2Flags => StatusCodeStorage.Status2Flags;
		public byte Status3Flags => StatusCodeStorage.Status3Flags;

		public override string ToString()
		{
			return $"Art-Net node {DeviceIndex} ({GetType().Name}, {DefaultNetworkStack?.MAC})";
		}
		#endregion

		#region capabilities
		public virtual bool SupportArtNetIII => false;
		public virtual bool SupportArtNetIV => false;
		public virtual bool SupportBindings => false;
		public virtual bool CanSquawk { get; }
		/// <summary>
		/// True: one network stack per binding. Nodes whose bindings share one stack override it.
		/// </summary>
		protected virtual bool HasNetworkStackPerBinding => true;

		public int RdmResponderCount
		{
			get
			{
				// Only output ports count. With no output port the result is -1, so "no RDM ports"
				// can be told apart from "no responders found" (0).
				var ports = AllBindings.SelectMany(b => b.GetAllImplmentedPorts()).OfType<ArtNetPortOutput>().ToList();
				if (ports.Count == 0)
				{
					return -1;
				}
				return ports.Sum(p => p.CountDiscoveredUIDs());
			}
		}
		#endregion

		#region network
		public IReadOnlyList<IVirtualNetworkStack> NetworkStacks => _NetworkStacks;
		public IPv4Address IPAddress => DefaultNetworkStack.IPv4Address;
		public IPv4Address SubnetMask => DefaultNetworkStack.IPv4SubnetMask;
		public bool SupportsIPv4 => true;
		public bool SupportsIPv6 => false;

		/// <summary>
		/// A node with one stack answers every bind index with it. Otherwise bind 0 and 1 are stack 0.
		/// </summary>
		public virtual VirtualIPv4NetworkStack GetNetworkStack(byte bindIndex)
		{
			// Bind index 1 maps to slot 0 as well, so bind 2 uses slot 1 and bind N uses slot N-1.
			if (_NetworkStacks.Count == 1 || bindIndex == 0)
			{
				return _NetworkStacks[0];
			}
			return _NetworkStacks[bindIndex - 1];
		}

		public virtual PhysicalAddress GetMAC(byte bindIndex = 0)
		{
			return GetNetworkStack(bindIndex).MAC;
		}

		public virtual IPv4Address GetIPv4Address(byte bindIndex)
		{
			return GetNetworkStack(bindIndex).IPv4Address;
		}
		#endregion

		#region bindings
		protected virtual void PreBindingSetup(int bindingsCount) { }
		protected abstract void SetupBindings();
		public abstract VirtualArtNetBinding GetBinding(byte bindIndex);
		public virtual VirtualArtNetBinding[] GetBindings() => bindings;
		/// <summary>
		/// Lets callers loop over the bindings before SetupBindings has run, when GetBindings still
		/// returns null.
		/// </summary>
		public IEnumerable<VirtualArtNetBinding> AllBindings => GetBindings() ?? new VirtualArtNetBinding[0];
		public abstract void SetupPort(byte portId, ushort universe = 0, bool implemented = true, bool output = true, byte bindIndex = 0);
		public abstract void BindPortToOutputDevice(byte portId, IUSBDMXGateway device, bool output = true, byte bindIndex = 0, int devicePort = 0);

		protected virtual void ProcessBindings(long tick)
		{
			foreach (VirtualArtNetBinding binding in AllBindings)
			{
				binding.Tick(tick);
			}
		}

		public string GetShortName(byte bindIndex)
		{
			// Returns null while no bindings exist, which makes ShortName and LongName null during
			// construction.
			return GetBindings() == null ? null : GetBinding(bindIndex)?.ShortName;
		}

		public string GetLongName(byte bindIndex)
		{
			return GetBindings() == null ? null : GetBinding(bindIndex)?.LongName;
		}

		/// <summary>
		/// Bind 0 names the node, so every binding takes the name.
		/// </summary>
		public void SetShortName(string name, byte bindIndex)
		{
			foreach (VirtualArtNetBinding binding in bindIndex == 0 ? AllBindings : new[] { GetBinding(bindIndex) })
			{
				binding.ShortName = name;
			}
		}

		public void SetLongName(string name, byte bindIndex)
		{
			foreach (VirtualArtNetBinding binding in bindIndex == 0 ? AllBindings : new[] { GetBinding(bindIndex) })
			{
				binding.LongName = name;
			}
		}
		#endregion

		#region receive
		public void OnPacketRx(ReceivedUdpPacket e)
		{
			// Parsing and dispatch happen later in Tick; TickNow asks for that tick to come
			// promptly instead of waiting for the regular one.
			rxBuffer.Enqueue(e);
			TickManager.TickNow();
		}

		private void ProcessRxPacket(ReceivedUdpPacket e)
		{
			RxTotalPackets++;
			// Ports other than 6454 and 5568 are only counted in RxTotalPackets.
			switch (e.dstPort)
			{
				case Constants.ARTNET_PORT:
					ProcessArtNetPacket(e);
					break;
				case 5568:
					ProcessSAcnPacket(e);
					break;
			}
		}

		private void ProcessArtNetPacket(ReceivedUdpPacket e)
		{
			// Reuses a payload already parsed upstream and parses the raw data only when there is
			// none.
			ArtNetPacket packet = e.ParsedPayload as ArtNetPacket;
			Constants.OpCodes opCode;
			if (packet == null)
			{
				ArtNetListener.ParsePacket(e, out opCode, out packet);
			}
			else
			{
				opCode = packet.OpCode;
			}

			if (packet == null)
			{
				RxInvalidPackets++;
				// The opcode counted here is whatever the parser reported for the malformed
				// packet.
				ArtNetPacketCounter.IncrementIllegalFormat((ushort)opCode);
				return;
			}

			ArtNetPacketCounter.IncrementReceiveCounter(opCode, e.IsBroadcast);

			switch (opCode)
			{
				case Constants.OpCodes.OpPoll:
					RxArtPoll(ref packet, e);
					break;
				case Constants.OpCodes.OpDmx:
					RxArtDMX(ref packet, e);
					break;
				case Constants.OpCodes.OpAddress:
					RxArtAddress(ref packet, e);
					// Every ArtAddress is answered with a poll reply, whether or not it changed
					// anything.
					RequestSendArtPollReplyNow();
					break;
				case Constants.OpCodes.OpIpProg:
					RxIpProg(packet, e);
					break;
				case Constants.OpCodes.OpCommand:
					RxArtCommand((ArtNet_ArtCommand)packet, e);
					break;
				case Constants.OpCodes.OpTodRequest:
					RxArtTodRequest((ArtNet_ArtTodRequest)packet);
					break;
				case Constants.OpCodes.OpTodControl:
					RxArtTodControl((ArtNet_ArtTodControl)packet);
					break;
				case Constants.OpCodes.OpRdm:
					RxArtRdm((ArtNet_ArtRdm)packet, e);
					break;
				default:
					// Opcodes without a handler are dropped; they are logged only while the node
					// is squawking.
					if (StatusCodeStorage.IsSquaking)
					{
						Log.Info($"Squawk: {packet} from {e.srcIPAddress}");
					}
					break;
			}
		}

		private void ProcessSAcnPacket(ReceivedUdpPacket e)
		{
			sAcnPacket sAcn = e.ParsedPayload as sAcnPacket;
			// Parses only when nothing was parsed upstream. A payload that was parsed but is not
			// sACN, or one that throws while parsing, ends up invalid.
			if (sAcn == null && e.ParsedPayload == null)
			{
				try
				{
					sAcn = AcnPacket.ReadPacket(new EthernetBinaryReader(e.GetUdpPayloadData())) as sAcnPacket;
				}
				catch (Exception)
				{
					sAcn = null;
				}
			}
			if (sAcn?.Pdu?.DMPLayer == null)
			{
				RxInvalidPackets++;
				return;
			}
			foreach (VirtualArtNetBinding binding in AllBindings)
			{
				// Only Art-Net 4 bindings take sACN data; other binding types ignore it.
				if (binding is ArtNetBinding_IV bindingIv)
				{
					bindingIv.RxSAcnDMP(sAcn, e);
				}
			}
		}

		/// <summary>
		/// TalkToMe bit 5 asks only nodes with a port in the target range to answer.
		/// </summary>
		protected virtual void RxArtPoll(ref ArtNetPacket artPoll, ReceivedUdpPacket e)
		{
			if (artPoll is ArtNet_ArtPoll poll && (poll.TalkToMe & 0x20) != 0)
			{
				// Both bounds are inclusive. Example: range 10-20 with ports on universes 5 and 15
				// gives a reply through the port on 15; ports only on 5 and 25 give none.
				bool inRange = AllBindings.SelectMany(b => b.GetAllImplmentedPorts())
					.Any(p => p.Universe >= poll.TargetPortAddressBottom && p.Universe <= poll.TargetPortAddressTop);
				if (!inRange)
				{
					return;
				}
			}
			RequestSendArtPollReplyNow();
		}

		protected abstract void RxArtDMX(ref ArtNetPacket dmx, ReceivedUdpPacket e);

		/// <summary>
		/// Names are set when not empty. The switches are programmed only when bit 7 is set:
		/// NetSwitch bits 14-8, SubSwitch bits 7-4 and SwIn/SwOut bits 3-0 of the Port-Address.
		/// </summary>
		protected void RxArtAddress(ref ArtNetPacket address, ReceivedUdpPacket e)
		{
			ArtNet_ArtAddress packet = (ArtNet_ArtAddress)address;
			VirtualArtNetBinding binding;
			try
			{
				// An unknown bind index may cause GetBinding to throw or to return null; both
				// cases lead to the same warning and return.
				binding = GetBinding(packet.BindIndex);
			}
			catch (Exception)
			{
				binding = null;
			}
			if (binding == null)
			{
				Log.Warn($"ArtAddress for unknown bind index {packet.BindIndex}");
				return;
			}

			bool programmed = false;
			if (!string.IsNullOrEmpty(packet.ShortName))
			{
				binding.ShortName = packet.ShortName;
				programmed = true;
			}
			if (!string.IsNullOrEmpty(packet.LongName))
			{
				binding.LongName = packet.LongName;
				programmed = true;
			}

			for (byte i = 0; i < 4; i++)
			{
				// Only the low nibble is passed to SetUniverse. Example: SwOut 0x83 sets the
				// output port's universe nibble to 3, and 0x03 (bit 7 clear) changes nothing.
				if ((packet.SwOut[i] & 0x80) != 0)
				{
					binding.GetOutputPort(i).SetUniverse((byte)(packet.SwOut[i] & 0x0F));
					programmed = true;
				}
				if ((packet.SwIn[i] & 0x80) != 0)
				{
					binding.GetInputPort(i).SetUniverse((byte)(packet.SwIn[i] & 0x0F));
					programmed = true;
				}
			}

			byte net = binding.NetSwitch;
			byte sub = binding.SubSwitch;
			if ((packet.NetSwitch & 0x80) != 0)
			{
				// Example: NetSwitch 0x85 gives Net 5 and SubSwitch 0x82 gives Sub-Net 2, passed
				// on below as 0x20.
				net = (byte)(packet.NetSwitch & 0x7F);
				programmed = true;
			}
			if ((packet.SubSwitch & 0x80) != 0)
			{
				sub = (byte)(packet.SubSwitch & 0x0F);
				programmed = true;
			}
			// Re-applied every time so the ports keep the binding's Net and Sub-Net.
			binding.SetBindingUniverse(net, (byte)(sub << 4));

			StringBuilder diagnosticNote = new StringBuilder();
			// The base SwVideo step adds nothing to diagnosticNote, so the RcSwitchErr report can
			// only come from an override.
			ProcessArtAddressSwVideo(ref address, ref packet, binding, diagnosticNote);
			ProcessArtAddressCommands(ref address, ref packet, binding);

			if (programmed)
			{
				// Records that the network programmed the ports; a packet that changed nothing
				// leaves the source as it was.
				StatusCodeStorage.NodeProgrammingSource = ArtPollReply_StatusCodes.NodePortsProgrammedBy.Network;
			}
			if (diagnosticNote.Length > 0)
			{
				SetNodeReport(Constants.NodeReportCodes.RcSwitchErr, diagnosticNote.ToString());
			}
		}

		protected virtual void ProcessArtAddressSwVideo(ref ArtNetPacket address, ref ArtNet_ArtAddress packet, VirtualArtNetBinding binding, StringBuilder diagnosticNote)
		{
		}

		protected virtual void ProcessArtAddressCommands(ref ArtNetPacket address, ref ArtNet_ArtAddress packet, VirtualArtNetBinding binding)
		{
			var command = (Constants.NodeConfigurationCommands)packet.Command;
			switch (command)
			{
				case Constants.NodeConfigurationCommands.AcNone:
					break;
				case Constants.NodeConfigurationCommands.AcCancelMerge:
					// Only ports that are currently merging are cleared.
					foreach (ArtNetPortOutput port in binding.OutputPorts)
					{
						if (port.DMX.IsMerging)
						{
							port.ClearMerge();
						}
					}
					break;
				case Constants.NodeConfigurationCommands.AcLedNormal:
					StatusCodeStorage.Indicators = ArtPollReply_StatusCodes.NodeIndicators.Normal;
					break;
				case Constants.NodeConfigurationCommands.AcLedMute:
					StatusCodeStorage.Indicators = ArtPollReply_StatusCodes.NodeIndicators.Mute;
					break;
				case Constants.NodeConfigurationCommands.AcLedLocate:
					StatusCodeStorage.Indicators = ArtPollReply_StatusCodes.NodeIndicators.Locate;
					break;
				case Constants.NodeConfigurationCommands.AcResetRxFlags:
					// Only logged; no node state changes.
					Log.Info("Receive flags reset");
					break;
				case Constants.NodeConfigurationCommands.AcMergeLtp0:
				case Constants.NodeConfigurationCommands.AcMergeLtp1:
				case Constants.NodeConfigurationCommands.AcMergeLtp2:
				case Constants.NodeConfigurationCommands.AcMergeLtp3:
					// The low two bits of the command select output port 0-3 within each group of
					// four commands.
					binding.GetOutputPort((byte)(packet.Command & 0x03)).MergeMode = MergeModes.LTP;
					Log.Info($"Output port {packet.Command & 0x03} merge mode set to LTP");
					break;
				case Constants.NodeConfigurationCommands.AcMergeHtp0:
				case Constants.NodeConfigurationCommands.AcMergeHtp1:
				case Constants.NodeConfigurationCommands.AcMergeHtp2:
				case Constants.NodeConfigurationCommands.AcMergeHtp3:
					binding.GetOutputPort((byte)(packet.Command & 0x03)).MergeMode = MergeModes.HTP;
					Log.Info($"Output port {packet.Command & 0x03} merge mode set to HTP");
					break;
				case Constants.NodeConfigurationCommands.AcClearOp0:
				case Constants.NodeConfigurationCommands.AcClearOp1:
				case Constants.NodeConfigurationCommands.AcClearOp2:
				case Constants.NodeConfigurationCommands.AcClearOp3:
					binding.GetOutputPort((byte)(packet.Command & 0x03)).ClearBuffer();
					Log.Info($"Output port {packet.Command & 0x03} buffer cleared");
					break;
				default:
					// Commands not handled here are logged as warnings and otherwise ignored.
					Log.Warn($"ArtAddress command {command} is not supported by {GetType().Name}");
					break;
			}
		}

		/// <summary>
		/// Single stack: program or reset the default stack's address and mask, then reply.
		/// </summary>
		protected virtual void RxIpProg(ArtNetPacket artIpProg, ReceivedUdpPacket e)
		{
			ArtNet_ArtIpProg ipProg = (ArtNet_ArtIpProg)artIpProg;

			// A broadcast ArtIpProg changes nothing and gets no ArtIpProgReply; it only sets a
			// parse-fail report and gets a poll reply.
			if (e.dstIPAddress.IsBroadcastAddress(SubnetMask))
			{
				SetNodeReport(Constants.NodeReportCodes.RcParseFail, "Broadcast ArtIpProg packets are not allowed.");
				RequestSendArtPollReplyNow();
				return;
			}

			if (ipProg.Command.HasFlag(Constants.IPProgCommandFlags.PROGRAM))
			{
				IPv4Address newIp = DefaultNetworkStack.IPv4Address;
				IPv4Address newSubnetMask = DefaultNetworkStack.IPv4SubnetMask;
				// SetToDefault takes precedence over the IPAddress and SubnetMask flags in the
				// same command.
				if (ipProg.Command.HasFlag(Constants.IPProgCommandFlags.SetToDefault))
				{
					newIp = DefaultNetworkStack.MAC.GetDefaultArtNetIPAddress(OEMCode);
					newSubnetMask = new IPv4Address(255, 0, 0, 0);
				}
				else
				{
					if (ipProg.Command.HasFlag(Constants.IPProgCommandFlags.IPAddress))
					{
						newIp = ipProg.ProgIp;
					}
					if (ipProg.Command.HasFlag(Constants.IPProgCommandFlags.SubnetMask))
					{
						newSubnetMask = ipProg.ProgSm;
					}
				}
				// The stack is only re-addressed when the address or the mask actually differs
				// from the current value.
				if (!DefaultNetworkStack.IPv4Address.Equals(newIp) || !DefaultNetworkStack.IPv4SubnetMask.Equals(newSubnetMask))
				{
					DefaultNetworkStack.SetStaticIPAddress(newIp, newSubnetMask);
					Log.Info($"Updated IP address to {newIp}, {newSubnetMask}.");
				}
			}

			// Always answered, even without PROGRAM, so the reply reports the current address.
			// Bind index 0 maps to stack 0 through GetNetworkStack.
			SendIpProgReplyNow(e.srcIPAddress, e.srcMacAddress, 0);
			RequestSendArtPollReplyNow();
		}

		/// <summary>
		/// Only commands for this node's ESTA code or for all (0xFFFF) are taken; they are logged.
		/// </summary>
		private void RxArtCommand(ArtNet_ArtCommand command, ReceivedUdpPacket e)
		{
			// 0xFFFF addresses every manufacturer; commands for any other ESTA code are ignored.
			if (command.EstaManufacturer != 0xFFFF && command.EstaManufacturer != ESTACode)
			{
				return;
			}
			foreach (string key in new[] { "SwoutText", "SwinText" })
			{
				string value = command.GetData(key);
				if (value != null)
				{
					Log.Info($"ArtCommand from {e.srcIPAddress}: {key}={value}");
				}
			}
			// The command data is only logged; nothing in the node changes.
			Log.Info($"ArtCommand from {e.srcIPAddress} with {command.Length} bytes of commands");
		}

		private IEnumerable<(VirtualArtNetBinding binding, ArtNetPortOutput port)> OutputPortsForUniverse(ushort universe)
		{
			foreach (VirtualArtNetBinding binding in AllBindings)
			{
				foreach (VirtualArtNetPort port in binding.GetAllImplmentedPorts())
				{
					// Matches the full 15-bit Port-Address, so equal low bits on a different Net
					// do not match.
					if (port is ArtNetPortOutput output && output.Universe == universe)
					{
						yield return (binding, output);
					}
				}
			}
		}

		private void RxArtTodRequest(ArtNet_ArtTodRequest request)
		{
			// Each address byte is combined with the packet's Net. Example: Net 1 with address
			// 0x23 looks up universe 0x0123.
			foreach (byte address in request.Address)
			{
				// The matches are copied to a list first, so all of them are found before any TOD
				// data is sent.
				foreach (var (binding, port) in OutputPortsForUniverse(CalculateUniverse(request.Net, address)).ToList())
				{
					binding.SendArtTodData(port.PortIndex);
				}
			}
		}

		private void RxArtTodControl(ArtNet_ArtTodControl control)
		{
			foreach (var (binding, port) in OutputPortsForUniverse(CalculateUniverse(control.Net, control.Address)).ToList())
			{
				if (control.Command == Constants.TODControlCommand.AtcFlush)
				{
					// Only AtcFlush restarts full discovery before the TOD is sent; any other
					// command just resends the current TOD.
					port.StartRdmDiscovery(false);
				}
				binding.SendArtTodData(port.PortIndex);
			}
		}

		private void RxArtRdm(ArtNet_ArtRdm artRdm, ReceivedUdpPacket e)
		{
			foreach (var (binding, port) in OutputPortsForUniverse(artRdm.Universe).ToList())
			{
				// Ports with RDM disabled drop the request without any reply.
				if (port.RdmEnabled)
				{
					port.IncomingRdm(artRdm, e);
				}
			}
		}
		#endregion

		#region transmit
		/// <summary>
		/// Only sets a flag, so it is safe while the node is still being built; the reply goes
		/// out on the next tick.
		/// </summary>
		public void RequestSendArtPollReplyNow()
		{
			pollReplyRequested = true;
			TickManager.TickNow();
		}

		protected abstract void SendArtPollReplyNow();

		protected virtual void SendIpProgReplyNow(IPv4Address dstAddress, PhysicalAddress dstMac, byte bindIndex = 1)
		{
			// Carries the address and mask of the stack for bindIndex after any change made by
			// RxIpProg.
			ArtNet_ArtIpProgReply reply = new ArtNet_ArtIpProgReply()
			{
				ProgIp = GetIPv4Address(bindIndex),
				ProgSm = GetNetworkStack(bindIndex).IPv4SubnetMask,
				ProgPort = Constants.ARTNET_PORT
			};
			// Sent back to the requester's IP and MAC from the Art-Net port; it is dropped while
			// disconnected.
			QueueTxPacket(new TransmitUdpPacket
			{
				SrcMac = GetMAC(bindIndex),
				DstMac = dstMac,
				DstIP = dstAddress,
				SrcIP = GetIPv4Address(bindIndex),
				SrcPort = Constants.ARTNET_PORT,
				DstPort = Constants.ARTNET_PORT,
				Payload = reply.ToArray()
			}, Constants.OpCodes.OpIpProgReply, bindIndex);
		}

		protected void IncrementPollReplyCounter()
		{
			// Wraps from 9999 back to 0, so the D4 format always gives four digits.
			pollReplyCounter = (pollReplyCounter + 1) % 10000;
		}

		/// <summary>
		/// Builds "#xxxx [yyyy] text": the report code in hex and the poll reply counter. A null
		/// text keeps the last one.
		/// </summary>
		protected void SetNodeReport(string text = null)
		{
			SetNodeReport(nodeReportCode, text);
		}

		protected void SetNodeReport(Constants.NodeReportCodes code, string text)
		{
			// The code is stored even when text is null, so the report can change its code while
			// keeping the last text.
			nodeReportCode = code;
			if (text != null)
			{
				// Longer texts are cut to Art_Net_NodeReportTextLength characters.
				nodeReportText = text.Length > Constants.Art_Net_NodeReportTextLength ? text.Substring(0, Constants.Art_Net_NodeReportTextLength) : text;
			}
			// Example shape: "#xxxx [0042] Power On Tests successful", with the code as four hex
			// digits.
			NodeReport = $"#{(int)nodeReportCode:X4} [{pollReplyCounter:D4}] {nodeReportText}";
		}

		internal void QueueTxPacket(TransmitUdpPacket packet, Constants.OpCodes opCode, byte bindIndex)
		{
			// Packets queued while disconnected are only counted as dropped.
			if (!IsConnected)
			{
				DroppedPackets++;
				return;
			}
			TxTotalPackets++;
			// Counts transmissions per opcode and separately notes whether the destination MAC is
			// a group address.
			ArtNetPacketCounter.IncrementTransmitCounter(opCode, packet.IsDestinationMacAGroupAddress);
			NetworkProcessor.QueueTransmitPacket(packet);
		}
		#endregion

		#region counters
		public ArtNetPacketCounter ArtNetPacketCounter { get; }
		public int RxTotalPackets { get; protected set; }
		public int RxInvalidPackets { get; protected set; }
		public int TxTotalPackets { get; protected set; }
		public int DroppedPackets { get; protected set; }

		public bool ShowCounters { get { return isCollapsed; } set { isCollapsed = value; } }

		public void ResetCounters()
		{
			RxTotalPackets = 0;
			RxInvalidPackets = 0;
			TxTotalPackets = 0;
			DroppedPackets = 0;
			// Zeroes the same four totals as ClearCounters; the two differ only in the
			// ArtNetPacketCounter method they call.
			ArtNetPacketCounter.ResetCounters();
		}

		public void ClearCounters()
		{
			RxTotalPackets = 0;
			RxInvalidPackets = 0;
			TxTotalPackets = 0;
			DroppedPackets = 0;
			ArtNetPacketCounter.ClearCounters();
		}
		#endregion

		#region INode / IConnectable / UI
		public int DeviceIndex { get; private set; }
		public bool IsConnected { get; private set; }
		bool IJsonCollapsable.IsCollapsed { get { return isCollapsed; } set { isCollapsed = value; } }

		/// <summary>
		/// Connects every stack, then announces the node with an ArtPollReply and discovers the
		/// RDM responders behind its output ports.
		/// </summary>
		public void Connect()
		{
			foreach (var ns in _NetworkStacks)
			{
				(ns as IConnectable)?.Connect();
			}
			// Set only after the stacks connect, so QueueTxPacket keeps dropping until they are
			// ready.
			IsConnected = true;
			Log.Info("Connected to network.");
			foreach (var port in AllBindings.SelectMany(b => b.GetAllImplmentedPorts()).OfType<ArtNetPortOutput>())
			{
				// Full discovery (false) at connect; the periodic pass in Tick uses incremental
				// discovery (true).
				port.StartRdmDiscovery(false);
			}
			// The reply is sent on the next tick, which is after IsConnected has been set.
			RequestSendArtPollReplyNow();
		}

		public void Disconnect()
		{
			// Cleared before the stacks disconnect, so any packet queued meanwhile is dropped
			// rather than sent.
			IsConnected = false;
			foreach (var ns in _NetworkStacks)
			{
				(ns as IConnectable)?.Disconnect();
			}
			Log.Info("Disconnected from network.");
		}
		#endregion

		#region tick
		public string ProcessName => "Art-Net node " + DeviceIndex;
		public bool HasStopped => false;
		public bool StopTask() => true;

		public virtual void Tick(long tick)
		{
			while (rxBuffer.TryDequeue(out ReceivedUdpPacket e))
			{
				try
				{
					// One bad packet does not stop the loop: its exception is counted as invalid
					// and logged, and the queue keeps draining.
					ProcessRxPacket(e);
				}
				catch (Exception ex)
				{
					RxInvalidPackets++;
					Log.Error($"Failed to process packet from {e?.srcIPAddress}", ex);
				}
			}

			if (pollReplyRequested)
			{
				// The flag is cleared even while disconnected, so a request made then is
				// discarded, not delayed until connect.
				pollReplyRequested = false;
				if (IsConnected)
				{
					SendArtPollReplyNow();
				}
			}

			// Bindings tick after the received packets, so they see any changes those packets made
			// in the same tick.
			ProcessBindings(tick);

			// Responders attached to a port after connecting are found here.
			if (IsConnected && rdmDiscoveryTimer.HasElapsed())
			{
				// Restarting before the loop schedules the next incremental pass 5 s from now,
				// however long this pass takes.
				rdmDiscoveryTimer.Restart();
				foreach (var port in AllBindings.SelectMany(b => b.GetAllImplmentedPorts()).OfType<ArtNetPortOutput>())
				{
					if (port.RdmEnabled)
					{
						port.StartRdmDiscovery(true);
					}
				}
			}
		}
		#endregion
	}
}
