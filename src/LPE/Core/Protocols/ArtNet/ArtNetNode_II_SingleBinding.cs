using Newtonsoft.Json;
using QuataNex.Common;
using QuataNex.Common.Ethernet;
using QuataNex.Common.Protocols;
using QuataNex.Common.Protocols.ArtNet;
using QuataNex.LPE.Core.NetworkStacks.UDP;
using System;

namespace QuataNex.LPE.Core.Protocols.ArtNet
{
	/// <summary>
	/// Art-Net 2 node with a single binding (index 0) on one network stack.
	/// </summary>
	public class ArtNetNode_II_SingleBinding : VirtualArtNetNode
	{
		protected ArtNetBinding_II binding = null;

		public ArtNetNode_II_SingleBinding(ushort ESTA, ushort OEM, bool supportWebPageConfig = false) : base(ESTA, OEM, 1, null, supportWebPageConfig)
		{ }

		protected override void SetupBindings()
		{
			if (binding != null) { throw new Exception("Setup bindings can not be run twice"); }
			binding = new ArtNetBinding_II(this, 0);
			bindings = new VirtualArtNetBinding[] { binding };
		}

		protected override void RxArtDMX(ref ArtNetPacket dmx, ReceivedUdpPacket e)
		{
			ArtNet_ArtDmx dmxPacket = (ArtNet_ArtDmx)dmx;
			if (!binding.HasUniverse(CalculateUniverse(dmxPacket.Net, dmxPacket.SubUni)))
			{
				return;
			}
			binding.RxArtDMX(ref dmxPacket, e);
		}

		protected override void SendArtPollReplyNow()
		{
			IncrementPollReplyCounter();
			SetNodeReport(null);
			QueueTxPacket(
				new TransmitUdpPacket()
				{
					SrcMac = DefaultNetworkStack.MAC,
					DstMac = Helper.BroadcastMac,
					DstIP = IPAddress.GetBroadcastAddress(DefaultNetworkStack.IPv4SubnetMask),
					SrcIP = IPAddress,
					SrcPort = Constants.ARTNET_PORT,
					DstPort = Constants.ARTNET_PORT,
					Payload = EthernetBinaryWriter.ToArray(binding.BuildArtPollReply())
				},
				Constants.OpCodes.OpPollReply, 0);
		}

		public override void SetupPort(byte portId, ushort universe = 0, bool implemented = true, bool output = true, byte bindIndex = 0)
		{
			if (bindIndex > 0)
			{
				throw new ArgumentException("Bind is not supported by single Art-Net 2 nodes");
			}
			VirtualArtNetPort port = output ? (VirtualArtNetPort)binding.GetOutputPort(portId) : binding.GetInputPort(portId);
			port.Implement();
			port.SetUniverse((byte)universe);
			binding.SetUniverse(universe);
		}

		public override void BindPortToOutputDevice(byte portId, IUSBDMXGateway device, bool output = true, byte bindIndex = 0, int devicePort = 0)
		{
			if (bindIndex != 0)
			{
				throw new ArgumentException("Bind is not supported by single Art-Net 2 nodes");
			}
			binding.GetOutputPort(portId).OutputDevice = device;
			binding.GetOutputPort(portId).OutputDevicePort = devicePort;
		}

		public override VirtualArtNetBinding GetBinding(byte bindIndex)
		{
			if (bindIndex == 0 || bindIndex == 1) { return binding; }
			throw new ArgumentException("Bind Index must be 0 or 1 for an Art-Net 2 single bind node");
		}

		[JsonProperty]
		protected ArtNetBinding_II Binding => binding;
	}
}
