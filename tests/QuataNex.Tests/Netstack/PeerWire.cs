using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using PacketDotNet;
using SharpPcap;
using SharpPcap.LibPcap;
using QuataNex.Tests.Support;

namespace QuataNex.Tests.Netstack
{
	/// <summary>Frames seen and sent on the controller's side of the veth, for what ordinary sockets cannot show (ARP, IGMP, broadcast ping).</summary>
	public sealed class PeerWire : IDisposable
	{
		private readonly LibPcapLiveDevice device;
		private readonly BlockingCollection<EthernetPacket> frames = new BlockingCollection<EthernetPacket>();

		public PeerWire()
		{
			device = LibPcapLiveDeviceList.New().First(d => d.Name == Peer.Interface);
			device.Open(DeviceModes.Promiscuous | DeviceModes.MaxResponsiveness, 10);
			Mac = device.MacAddress;
			device.OnPacketArrival += (s, e) =>
			{
				if (Packet.ParsePacket(e.Device.LinkType, e.GetPacket().Data) is EthernetPacket eth)
					frames.Add(eth);
			};
			device.StartCapture();
		}

		public PhysicalAddress Mac { get; }

		public void Send(EthernetPacket frame) => device.SendPacket(frame.Bytes);

		public void Send(byte[] frame) => device.SendPacket(frame);

		/// <summary>Forgets the frames seen so far.</summary>
		public void Clear()
		{
			while (frames.TryTake(out _)) { }
		}

		/// <summary>The payload of type T of the first frame from now on that matches, or null after the timeout.</summary>
		public T WaitFor<T>(Func<T, bool> match, int timeoutMs = 5000) where T : Packet
		{
			var until = DateTime.UtcNow.AddMilliseconds(timeoutMs);
			while (true)
			{
				var left = until - DateTime.UtcNow;
				if (left <= TimeSpan.Zero || !frames.TryTake(out var frame, left))
					return null;
				var p = frame.Extract<T>();
				if (p != null && match(p))
					return p;
			}
		}

		public EthernetPacket Frame(PhysicalAddress dst, EthernetType type, Packet payload)
		{
			return new EthernetPacket(Mac, dst, type) { PayloadPacket = payload };
		}

		public void Dispose()
		{
			try { device.StopCapture(); } catch (PcapException) { }
			device.Close();
		}
	}
}
