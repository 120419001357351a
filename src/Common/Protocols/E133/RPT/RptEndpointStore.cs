using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using QuataNex.Common.Protocols.E120.Payloads;
using QuataNex.LPE.TORVATIA_Core.Protocols.RDMNet;

namespace QuataNex.Common.Protocols.E133.RPT
{
	/// <summary>
	/// Use this class to manage the endpoints connected to the RPT device.
	/// </summary>
	[JsonConverter(typeof(JsonRdmNetpointStorageConverter))]
	public class RptEndpointStore
	{
		/// <summary>
		/// Starts at 0 and is raised once per list change, so the first notification carries 1.
		/// </summary>
		public UInt32 LastChangeNumber { get; protected set; } = 0U;
		
		/// <summary>
		/// Reference to the null endpoint.
		/// </summary>
		protected RptNullEndpoint NullEndpoint { get; set; }

		/// <summary>
		/// Storage dictionary
		/// </summary>
		private Dictionary<UInt16, ARptEndpoint> storage =
			new Dictionary<ushort, ARptEndpoint>();

		/// <summary>
		/// A reference to the gateway associated with the endpoints.
		/// </summary>
		private IRptDevice hostDevice;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="host">An RPT device that will own this store.</param>
		public RptEndpointStore(IRptDevice host)
		{
			this.hostDevice = host;
		}

		/// <summary>
		/// Get all endpoints that are currently stored.
		/// </summary>
		/// <returns>Enumerable list of endpoints.</returns>
		public IReadOnlyCollection<ARptEndpoint> GetAll()
		{
			// This is a live view of the dictionary, so changing the store while the caller
			// enumerates it throws.
			return storage.Values;
		}
		
		/// <summary>
		/// The number of currently held endpoints (excluding the null endpoint (from E1.33 and 0x0001).
		/// </summary>
		public int Count { get { return storage.Count; } }

		/// <summary>
		/// Indexer, allow specification as index
		/// </summary>
		/// <param name="i">Index</param>
		public ARptEndpoint this[int i]
		{
			get
			{
				// 0 maps to the null endpoint; a negative index throws. Reserved values, values
				// above ushort range and absent ids give null, which callers answer with a NACK.
				if (i < 0)
				{
					throw new IndexOutOfRangeException("Index must be between 0 or greater.");
				}
				else if (i == 0)
				{
					return NullEndpoint;
				}
				else if (i >= 0xFA00)
				{
					return null;
				}
				else return storage.TryGetValue((ushort)i, out var endpoint) ? endpoint : null;
				
			}
			set
			{
				if (i < 0)
				{
					throw new IndexOutOfRangeException("Index must be between 0 or greater.");
				}
				else if (i == 0)
				{
					// Slot 0 accepts only an RptNullEndpoint and replaces the held reference
					// instead of writing into storage.
					if(value is RptNullEndpoint typed)
					{
						this.NullEndpoint = typed;
					}
					else throw new ArgumentException("NullEndpoint type mismatch.");
				}
				else if (i >= 0xFA00 && i <= 0xFFFE )
				{
					throw new IndexOutOfRangeException(
						$"Index must not be a reserved value (0xFA00-0xFFFE)");
				}
				else if (i == Constants.BROADCAST_ENDPOINT)
				{
					throw new IndexOutOfRangeException(
						$"Index must not be a reserved value {(ushort)0xFFFF}.");
				}
				else if (i > ushort.MaxValue)
				{
					throw new IndexOutOfRangeException("Index must be between a ushort.");
				}
				else storage[(ushort)i] = value;
			}
		}
		
		/// <summary>
		/// Indexer, allow specification as index
		/// </summary>
		/// <param name="i">Index</param>
		public ARptEndpoint this[UInt32 i]
		{
			get {
				// A value above int.MaxValue wraps to a negative int and is rejected by the
				// negative-index check.
				return this[(int) i];
			}
			set
			{
				this[(int) i] = value;
			}
		}

		/// <summary>
		/// Add a new endpoint to the store.
		/// </summary>
		/// <param name="endpoint"></param>
		public void Add(ARptEndpoint endpoint)
		{
			// The key is taken from the endpoint's own PortNumber, so the reserved-range checks in
			// the indexer apply when adding.
			this[endpoint.PortNumber] = endpoint;
			// A notification goes out only while connected; Remove always notifies.
			if (hostDevice.IsConnected)
			{
				updateEndpointList();
			}
		}

		/// <summary>
		/// Attempt to remove an endpoint by it's ID
		/// </summary>
		/// <param name="endpointId">The endpoint to remove.</param>
		public void Remove(UInt16 endpointId)
		{
			if (storage.ContainsKey(endpointId))
			{
				storage.Remove(endpointId);
				// Removing an id that is not present sends no notification.
				updateEndpointList();
			}
		}

		/// <summary>
		/// Queries if the store contains this endpoint ID.
		/// </summary>
		/// <param name="endpointId">Endpoint ID to query for.</param>
		/// <returns>true if the endpoint ID is found, false otherwise.</returns>
		public bool Contains(UInt16 endpointId)
		{
			return storage.ContainsKey(endpointId);
		}
		
		/// <summary>
		/// Queries if the store contains this endpoint ID and returns the endpoint if found.
		/// </summary>
		/// <param name="endpointId">Endpoint ID to query for.</param>
		/// <param name="endpoint">The endpoint that was found.</param>
		/// <returns>true if the endpoint ID is found, false otherwise.</returns>
		public bool Contains(UInt16 endpointId, out ARptEndpoint endpoint)
		{
			if (Contains(endpointId))
			{
				endpoint = this[endpointId];
				return true;
			}
			
			endpoint = null;
			return false;
		}

        /// <summary>
        /// This will send a ENDPOINT_LIST_CHANGE notification.
        /// </summary>
        public void updateEndpointList()
        {
            // The counter is raised before the message is built so that each notification carries
            // a new number.
            LastChangeNumber++;
            var msg = new GET_RESPONSE_ENDPOINT_LIST_CHANGE() { ListChangeNumber = LastChangeNumber };
            hostDevice.DefaultResponder.SendUnsolicitedRdmMessage(msg, ushort.MinValue, ushort.MinValue);
        }
	}
}
