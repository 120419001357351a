/*
 * Models an emulated RPT device. It creates an endpoint store with the null endpoint fixed at slot
 * 0, registers itself as a node, and sets up one IPv4 stack with a static address. A default
 * responder, an LLRP target, a web server and a DNS-SD app all run on that stack, and one tick
 * drives each of them in turn. Incoming RPT requests go to the endpoint the packet names. Connect
 * and Disconnect bring the stacks and DNS-SD up or down together and set IsConnected, which the
 * endpoint store reads before it announces list changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuataNex.Common.Ethernet;
using QuataNex.Common.Protocols.E117;
using QuataNex.Common.Protocols.E120;
using QuataNex.Common.Protocols.E133.LLRP;
using static QuataNex.Common.Protocols.E133.LLRP.Constants;
using QuataNex.Common.Ticks;
using QuataNex.Common.UI;
using QuataNex.LPE.Core;
using QuataNex.LPE.Core.NetworkStacks;
using QuataNex.LPE.Core.Protocols.E133;
using QuataNex.LPE.Core.Protocols.HTTP.WebServices;
using QuataNex.RdmEmulator;
using WebServices = QuataNex.LPE.Core.Protocols.HTTP.WebServices.WebServices;
using Newtonsoft.Json;

namespace QuataNex.Common.Protocols.E133.RPT
{
	[JsonConverter(typeof(JsonRDMNetDeviceConverter))]
	public class RptDevice : ARptComponent, IRptDevice, IVirtualNetworkDevice, IJsonCollapsable, IConnectable
	{
		
		public bool IsCollapsed { get; set; } = true;
		
		public string ManufacturerName { get; set; } = "QuataNex";
		public string ModelName { get; set; } = "RPT Gateway";
		public string FirmwareVersion { get; set; } = "1.0";
		public decimal FirmwareVersionNumber { get; set; } = decimal.One;

		public RptDevice(RdmUid uid) : this("RPT Device", uid)
		{}

		public RptDevice() : this("RPT Device", RdmUid.DymanicUidRequest)
		{}

		public RptDevice(string name, RdmUid uid)
			: base(name, uid)
		{
			// The store must exist before slot 0 is assigned. Index 0 goes into the store's
			// NullEndpoint property, not its dictionary, so GetAll, Count and Contains never
			// include it.
			Endpoints = new RptEndpointStore(this);
			NullEndpoint = new RptNullEndpoint(this);
			Endpoints[0] = NullEndpoint; //Forced Reservation.
			
			
			DeviceIndex = NodeManager.RegisterNode(this);
			var m = NodeManager.GetNewMacAddress(null, false);
			DefaultNetworkStack = new VirtualIPv4NetworkStack(this, m, Log);
			_NetworkStacks = new List<VirtualIPv4NetworkStack>() { DefaultNetworkStack };
			// nextAddress is static and is replaced by its AddOne result before each use, so every
			// device built moves the shared value on and the starting value itself is never
			// assigned.
			nextAddress = IPv4Address.AddOne(nextAddress);
			DefaultNetworkStack.SetStaticIPAddress(nextAddress,
				new System.Net.IPAddress(new byte[] {255, 0, 0, 0}), null);
			
			// These objects need the null endpoint and the stack built above. The web server takes
			// the stack's TCP layer and serves the InternalWebsite folder beside the executable on
			// port 80.
			DefaultResponder = new DefaultSAcnEndpointResponder(this, this, NullEndpoint);
			LlrpTarget = new LlrpVirtualTarget(this, this, DefaultNetworkStack, Log);
			
			var pathToExe = System.IO.Path.GetDirectoryName(
				System.Reflection.Assembly.GetExecutingAssembly().Location);
			var webPath = System.IO.Path.Combine(pathToExe, @"InternalWebsite\");
			webServer = new WebServices(webPath, this.DefaultNetworkStack.TCPLayer, Log, 80);
			
			DnsSDApp = new DnsSDApplication(this, Log, RunnerName);
			// Ticks are requested last, once every object Tick touches exists.
			TickManager.RequestTicks(RunnerName, this, null);
		}

		#region Network Stacks
		protected VirtualIPv4NetworkStack DefaultNetworkStack;
		protected List<VirtualIPv4NetworkStack> _NetworkStacks { get; set; }
		public IReadOnlyList<IVirtualNetworkStack> NetworkStacks { get { return _NetworkStacks; }  }
		bool IVirtualNetworkDevice.SupportsIPv4 => true;
		bool IVirtualNetworkDevice.SupportsIPv6 => false;
		#endregion
		
		#region Overrides of ARptComponent
		public override LLRP.Constants.LLRP_COMPONENT_TYPES LlrpType => LLRP.Constants.LLRP_COMPONENT_TYPES.RPT_DEVICE;
		#endregion

		#region Overrides of ARptComponent
		public override Constants.RPT_CLIENT_TYPE RptType => Constants.RPT_CLIENT_TYPE.DEVICE;
		#endregion

		public RptEndpointStore Endpoints { get; }
		public virtual RptNullEndpoint NullEndpoint { get; }
		
		public int DeviceIndex { get; }
		
		public string DeviceLabel
		{ 
			get { return this.DefaultResponder?.Label ?? ""; }
			set
			{
				if (this.DefaultResponder == null) return;
				this.DefaultResponder.Label = value;
			}
		}
		
		protected WebServices webServer;
		
		public bool IsConnected { get; private set; } = false;
		
		#region IConnectable
		void IConnectable.Connect()
		{
			foreach(var i in NetworkStacks ) (i as IConnectable)?.Connect();
			DnsSDApp.Start();
			Log.Info($@"Connected to network.");
			IsConnected = true;
		}
    
		/// <summary>
		/// Disconnect clears IsConnected first, so endpoints added from then on send no list-change
		/// notice, and it takes the stacks down only after DNS-SD stops.
		/// </summary>
		void IConnectable.Disconnect()
		{
			IsConnected = false;
			DnsSDApp.Stop();
			foreach(var i in NetworkStacks ) (i as IConnectable)?.Disconnect();
			Log.Info($@"Disconnected from network.");
		}
		#endregion

		#region Overrides of ARptComponent
		
		/// <summary>
		/// The null endpoint is ticked separately because GetAll leaves it out. Null entries in the
		/// store are skipped.
		/// </summary>
		public override void Tick(long tick)
		{
			base.Tick(tick);
			NullEndpoint.Tick(tick);
			foreach (var e in Endpoints.GetAll())
			{
				e?.Tick(tick);
			}
			DnsSDApp.FastTick(tick);
			LlrpTarget.Tick(tick);
			webServer.Tick(tick);
		}

		/// <summary>
		/// Only RPT requests are handled. The destination endpoint gets the RDM command, or the
		/// sender gets an UNKNOWN_ENDPOINT status, and both cases return true to mark the packet
		/// consumed. Notifications, status messages and other packets return false.
		/// </summary>
		protected override bool ComponentProcessReceivedPacket(AcnPacket packet)
		{
			if (packet is RptPacket typed)
			{
				if (typed.RptPdu.RptMessage is RptRequestPdu req)
				{
					//Received a request
					if (Endpoints.Contains(typed.RptPdu.DestinationEndPoint, out var e))
					{
						e.IncomingRdm(req.Command, typed);
						return true;
					}
					SendMessageToBroker(typed.BuildStatusResponse(Constants.RPT_STATUS_VECTORS.UNKNOWN_ENDPOINT, this));
					return true;
				}
				else if (typed.RptPdu.RptMessage is RptNotificationPdu)
				{
					//Received a notification
					Log.Debug($@"Not sure what to do with this, notification PDUs probably shouldn't get here?");
					return false;
				}
				else if (typed.RptPdu.RptMessage is RptStatusPdu)
				{
					//Received a status update
					Log.Debug($@"Not sure what to do with this, status PDUs probably shouldn't get here?");
					return false;
				}
			}
			return false;
		}

		protected override void ComponentConnectedTick(long tick)
		{
			NullEndpoint.Tick(tick);
			foreach (var e in Endpoints.GetAll())
			{
				e.Tick(tick);
			}
		}
		#endregion

		#region Overrides of IRptDevice
		/// <summary>
		/// Counters are not kept: this always reads false and ignores writes, and the two methods
		/// below do nothing.
		/// </summary>
		public bool ShowCounters
		{
			get => false;
			set { }
		}

		public void ResetCounters() { }

		public void ClearCounters() { }
		#endregion

		#region Overrides of IRptDevice
		/// <summary>
		/// Returns -1 when the store holds no endpoints. Otherwise it counts emulated responders
		/// whose GatewayPort is a stored endpoint; for example, endpoints with three and one
		/// responders give 4.
		/// </summary>
		public int RdmResponderCount
		{
			get
			{
				if (Endpoints.Count == 0) return -1;
				var devs = EmulatedRdmManager.GetAll().ToList();
				var c = 0;
				foreach (var ep in Endpoints.GetAll())
				{
					if (ep == null) continue;
					c+= devs.Where(r => r.GatewayPort == ep).Count();
				}
				return c;
			}
		}
		#endregion

		private static System.Net.IPAddress nextAddress =
			new System.Net.IPAddress(new byte[] {2, 99, 99, 1});
	}
}
