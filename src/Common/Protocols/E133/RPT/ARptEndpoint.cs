using System;
using System.Linq;
using QuataNex.Common.Protocols.E120;
using QuataNex.Common.Protocols.E120.Payloads;
using QuataNex.Common.Protocols.E133.LLRP;
using QuataNex.Common.Ticks;
using QuataNex.LPE.Core;
using QuataNex.LPE.TORVATIA_Core.Protocols.RDMNet;
using QuataNex.RdmEmulator;

namespace QuataNex.Common.Protocols.E133.RPT
{
	/// <summary>
	/// Base class Endpoint. All endpoints must conform to the behavior of this class.
	/// </summary>
	public abstract class ARptEndpoint
	: IVirtualRdmGatewayPort
	{
		/// <summary>
		/// Abstract Constructor. Typical use to any endpoint should initialize the endpoint with an ID. ID's 0 and 65535 are reserved.
		/// </summary>
		/// <param name="endpointID"></param>
		/// <param name="gateway"></param>
		public ARptEndpoint(
			ushort endpointID, IRptDevice gateway)
		{
			this.EndpointID = endpointID;
			// PortIndices reads RptDevice, so the gateway has to be assigned first.
			this.RptDevice = gateway ?? throw new ArgumentNullException("gateway");
			
			this.PortIndices = new PortIndices() 
			{                     
				NodeIndex = RptDevice.DeviceIndex,
				BindIndex = 0,
				PortIndex = endpointID
			};
		}

		
		public abstract void Tick(long tick);

		#region RPT Port Functionality
		public ushort EndpointID { get; }
		
		
		public int PortNumber { get { return EndpointID; }}
		public PortIndices PortIndices { get; }

		public abstract Constants.EndpointType EndpointType { get; }

		[Newtonsoft.Json.JsonIgnore]
		public IRptDevice RptDevice { get; }
		
		[Newtonsoft.Json.JsonIgnore]
		protected readonly RdmResponderCollection rdmDevices = new RdmResponderCollection();
		#endregion
		
		#region IRdmGatewayPort
		/// <summary>
		/// Initiates the discovery of RDM Devices
		/// </summary>
		public virtual void StartRdmDiscovery(bool background = false)
		{
			bool doIncrement = false;
			var previousUids = rdmDevices.Values.Select((v) => v.Uid).ToArray();
			
			if (!background)
			{
				// A foreground discovery always rebuilds the list and raises the change number
				// only when the set of responders differs from the previous pass.
				rdmDevices.Clear();
			}
			else
			{
				//Prune the list before starting to discover.
				foreach (var i in rdmDevices.Values)
				{
					// One offline device is enough to clear the whole list; it is rebuilt below
					// and the change number is raised.
					if (!i.IsOnline)
					{
						doIncrement = true;
						rdmDevices.Clear();
						break;
					}
				}
			}

			foreach (var r in EmulatedRdmManager.GetOnlineDevicesForPort(this))
			{

				if (!rdmDevices.ContainsUid(r.Uid))
				{
					rdmDevices.Add(r);
					// In the background only new UIDs raise the change number, so an unchanged
					// port sends nothing.
					if (background) doIncrement = true;
				}
			}
			
			if (!background && (previousUids.Length != rdmDevices.Values.Count() ||
			    previousUids.Any((u) => !rdmDevices.ContainsUid(u))))
			{
				doIncrement = true;
			}
			
			if (doIncrement)
			{
				// At most one increment, and so one notification, is sent per discovery pass.
				UIDLastChangeNumber++;
			}
		}
		
		/// <summary>
		/// Return the number of UIDs that have previously been discovered and have not been
		/// marked as offline, including muted UIDs.
		/// </summary>
		/// <returns></returns>
		public virtual int CountDiscoveredUIDs()
		{
			if (!this.RdmEnabled) return 0;
			var count = 0;
			foreach(var dev in rdmDevices.Values)
			{
				if (dev.IsOnline) count++;
			}
			return count;

		}

		/// <summary>
		/// A list of discovered UIDs by the Default Responder of this gateway.
		/// </summary>
		public virtual RdmUid[] TableOfDevices
		{
			get {
				return rdmDevices.Values
				       .Select((v) => { return v.Uid; })
				       .ToArray();
			} 
		}
		#endregion

		#region IRptPortFunctionality
		public bool IsIdentifying { get; protected set; } = false;
		public string Label { get; protected set; }
		public abstract void SetIdentifying(bool identify);
		public abstract void SetLabel(string label);
		public abstract void SetRdmEnabled(bool enable);
		public bool RdmEnabled { get; protected set; }

		private uint uidLastChangedNumber = 0;

		public UInt32 UIDLastChangeNumber
		{
			get { return uidLastChangedNumber; }
			set
			{
				// Every assignment sends a responder-list-change notification, even when the value
				// stays the same.
				uidLastChangedNumber = value;
				var rn = new GET_RESPONSE_ENDPOINT_RESPONDER_LIST_CHANGE()
				{
					EndpointId = this.EndpointID,
					ListChangeNumber = uidLastChangedNumber,
				};

				RptDevice.DefaultResponder.SendUnsolicitedRdmMessage(rn, ushort.MinValue, ushort.MinValue);
			}
		}
		#endregion

		#region Local endpoint Behavior
		/// <summary>
		/// Async call from an endpoint instance manager.
		/// </summary>
		/// <param name="commandPdu"></param>
		/// <param name="e"></param>
		public void IncomingRdm(RptCommandPdu commandPdu, RptPacket e)
		{
			if (commandPdu.RdmData.IsBroadcast)
			{
				foreach (var r in rdmDevices.Values)
				{
					if (r.IsOnline && r.GatewayPort == this)
					{
						// Each responder is handed the original packet, so its reply can be
						// matched to the request when the notification is built.
						r.QueueReceivedMessage(commandPdu.RdmData, SendRdmResponse, e);
					}
				}
			}
			else
			{
				if (rdmDevices.TryGetValue(commandPdu.RdmData.DestinationUID, out var response) &&
				    response.IsOnline && response.GatewayPort == this)
				{
					response.QueueReceivedMessage(commandPdu.RdmData, SendRdmResponse, e);
				}
				else
				{
					RptDevice.SendMessageToBroker(e.BuildStatusResponse(Constants.RPT_STATUS_VECTORS.UNKNOWN_RDM_UID, RptDevice));
				}
			}
		}

		void SendRdmResponse(RdmPacket response, object obj)
		{
			if (response is null)
			{
				return;
			}

			// Replies whose state object is not an RptPacket, such as queued-message polls that
			// pass null, are dropped here.
			if (obj is RptPacket e)
			{
				RptDevice.SendMessageToBroker(RptResponseFactory.BuildNotification(e, RptDevice, response));
			}
		}
		#endregion


	}
}
