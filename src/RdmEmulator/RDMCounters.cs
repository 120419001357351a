/*
 * Tallies RDM traffic per PID for one device. A counter record is created for a PID the first time
 * it is read or written. The set is serialised to JSON together with the device index and the
 * number of PIDs tracked.
 */
using Newtonsoft.Json;
using QuataNex.Common;
using QuataNex.Common.Protocols.E120;
using static QuataNex.Common.Protocols.E120.Constants;
using QuataNex.Common.Protocols.E120.Payloads;
using System.Collections.Generic;
using System.Linq;

namespace QuataNex.RdmEmulator
{
	public class RdmCounters : IPacketCounters
	{
		/// <summary>
		/// Private, but serialised through the attribute so the JSON names its device.
		/// </summary>
		[JsonProperty("deviceIndex", DefaultValueHandling = DefaultValueHandling.Include)]
		private int DeviceIndex { get; }

		[JsonProperty("pidCounters", DefaultValueHandling = DefaultValueHandling.Include)]
		private Dictionary<ushort, RdmPidCounter> counters = new Dictionary<ushort, RdmPidCounter>();

		[JsonProperty("counters", DefaultValueHandling = DefaultValueHandling.Include)]
		public int Counters => counters.Count;

		[JsonIgnore]
		public bool ShowCounters { get; set; }



		public class RdmPidCounter : IPacketCounters
		{
            [JsonProperty(PropertyName = "pid")]
            public ushort PID { get; }

			public string PidDescription { get; }

			[JsonProperty(PropertyName = "rxGet")]
			public int ReceivedGet { get; set; }
			
			[JsonProperty(PropertyName = "rxSet")]
			public int ReceivedSet { get; set; }

			[JsonProperty(PropertyName = "broadcast")]
			public int Broadcast { get; set; }

			[JsonProperty(PropertyName = "ack")]
			public int ACK { get; set; }

			[JsonProperty(PropertyName = "nack")]
			public int NACK { get; set; }

			[JsonProperty(PropertyName = "ackTimer")]
			public int ACK_TIMER { get; set; }

			[JsonProperty(PropertyName = "ackOverflow")]
			public int ACK_OVERFLOW { get; set; }


			[JsonProperty(PropertyName = "illegalFormat")]
			public int IllegalFormat { get; set; }

			/// <summary>
			/// Reads as true on every PID record. Assignments are ignored.
			/// </summary>
			[JsonIgnore]
			public bool ShowCounters { get { return true; } set { } }

			public RdmPidCounter(ushort pid)
			{
				PID = pid;
				// PID 0 gets a fixed description instead of a payload lookup.
				if(PID == 0)
				{
					PidDescription = "PID Not checked";
				}
				else
				{
					PidDescription = RdmPayload.GetPayloadEnum(PID);
				}


			}

			public void ResetCounters()
			{
				ReceivedGet = 0;
				ReceivedSet = 0;
				Broadcast = 0;
				ACK = 0;
				NACK = 0;
				ACK_TIMER = 0;
				ACK_OVERFLOW = 0;
				IllegalFormat = 0;
			}

			void IPacketCounters.ClearCounters()
			{
				this.ResetCounters();	
			}
		}

		public RdmCounters(int deviceIndex)
		{
            this.DeviceIndex = deviceIndex;
		}

		public RdmPidCounter this[ushort pid]
		{
			get
			{
				// Reading is enough to create a record, so looking up an unseen PID adds it to the
				// JSON output.
				if (!this.counters.ContainsKey(pid))
				{
					this.counters.Add(pid, new RdmPidCounter(pid));
				}
				return this.counters[pid];

			}
			set
			{
				if (!this.counters.ContainsKey(pid))
				{
					this.counters.Add(pid, new RdmPidCounter(pid));
				}
				// The placeholder record is replaced by the assigned value.
				this.counters[pid] = value;
			}
		}

		/// <summary>
		/// Zeroes each record but keeps the PIDs, unlike ClearCounters, which removes them so
		/// Counters drops to 0.
		/// </summary>
		public void ResetCounters()
		{
			var keys = this.counters.Keys.ToArray();
			foreach(var key in keys)
			{
				this.counters[key].ResetCounters();
			}
		}

		public Dictionary<ushort, RdmPidCounter> GetAllCounters()
		{
			// Returns the live dictionary, not a copy.
			return this.counters;
		}

		public void IncrementCounter(ushort PID, RDM_RESPONSE_TYPE type)
		{
			switch (type)
			{
				case RDM_RESPONSE_TYPE.ACK: this[PID].ACK++; break;
				case RDM_RESPONSE_TYPE.ACK_TIMER: this[PID].ACK_TIMER++; break;
				case RDM_RESPONSE_TYPE.NACK_REASON: this[PID].NACK++; break;
				case RDM_RESPONSE_TYPE.ACK_OVERFLOW: this[PID].ACK_OVERFLOW++; break;
				// Other response types return before the indexer is used, so no record is created
				// for their PID.
				default: break;
			}
		}

        public void ClearCounters()
        {
            this.counters.Clear();
        }
    }
}
