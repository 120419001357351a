using System.Diagnostics;
using System.Net.NetworkInformation;
using QuataNex.Common;
using QuataNex.Common.Protocols.E120;
using QuataNex.LPE.Core;
using QuataNex.LPE.Core.NetworkStacks.TCP.TestNodes;
using QuataNex.Tests.Support;

namespace QuataNex.Tests.Netstack
{
	/// <summary>
	/// The library started inside the test process on the card VArt-Net, in Program.Main's order, for devices the
	/// program's commands cannot make (the test nodes). The test nodes take 10.x.y.z from their MAC, so the peer
	/// side gets a route to 10.0.0.0/8.
	/// </summary>
	public static class InProcessLibrary
	{
		private static readonly object sync = new object();
		private static TcpTestNode tcpNode;
		private static UdpTestNode udpNode;
		private static TcpTestNode multicastNode;

		/// <summary>TCP 17 listener, UDP 18, web server on 80; at 10.126.0.17.</summary>
		public static TcpTestNode TcpNode { get { Start(); return tcpNode; } }

		/// <summary>UDP 17; at 10.126.0.18.</summary>
		public static UdpTestNode UdpNode { get { Start(); return udpNode; } }

		/// <summary>A node for the multicast tests (mDNS, IGMP); at 10.126.0.19.</summary>
		public static TcpTestNode MulticastNode { get { Start(); return multicastNode; } }

		private static void Start()
		{
			lock (sync)
			{
				if (tcpNode != null)
					return;
				Process.Start("ip", $"route replace 10.0.0.0/8 dev {Peer.Interface}").WaitForExit();

				QuataNex.LPE.Core.Program.SetupLogging();
				Setup.SetupLibrary(new SetupConfig { DefaultEstaManufacturer = Constants.QuataNexEstaCode, ResponderType = typeof(RemoteRdmResponder) });
				_ = LibrarySetup.Instance;
				_ = QuataNex.RdmEmulator.LibrarySetup.Instance;
				NetworkProcessor.GetNetworkCards(out _, true);
				// The first licence check (reached here through the node cap) restarts the node manager, so it
				// comes before any device exists, as in Program.Main.
				_ = NodeManager.CanConnect();
				Setup.StartLibrary();

				tcpNode = new TcpTestNode(PhysicalAddress.Parse("02-00-00-7E-00-11"));
				udpNode = new UdpTestNode(PhysicalAddress.Parse("02-00-00-7E-00-12"));
				multicastNode = new TcpTestNode(PhysicalAddress.Parse("02-00-00-7E-00-13"));
				((IConnectable)tcpNode).Connect();
				((IConnectable)udpNode).Connect();
				((IConnectable)multicastNode).Connect();
			}
		}
	}
}
