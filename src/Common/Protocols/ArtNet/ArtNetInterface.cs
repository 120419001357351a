using log4net;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Linq;

namespace QuataNex.Common.Protocols.ArtNet
{
    /// <summary>
    /// Common header for Art-Net packets: an 8-byte ID followed by the op code.
    /// </summary>
    public abstract class ArtNetPacket : BinaryPacket
    {
        public ArtNetPacket(Constants.OpCodes opCode)
        {
            OpCode = opCode;
        }

        public char[] ID { get { return Constants.Art_Net_ID_Array; } }

        public Constants.OpCodes OpCode { get; private set; }

        public override string ToString() => GetType().Name + " " + base.ToString();

        public byte[] ToArray() => EthernetBinaryWriter.ToArray(this);

        protected static readonly ILog Log = LogManager.GetLogger("Art-Net", "Art-Net Parser");
        internal virtual void ReadPacket(EthernetBinaryReader r)
        {
            // Skips the 8-byte ID without checking it.
            r.ReadBytes(Constants.Art_Net_IDLength);
            // The op code comes from the packet as read, replacing the constructor value.
            OpCode = (Constants.OpCodes)r.ReadUInt16();
        }

        public override void WritePacket(EthernetBinaryWriter w)
        {
            ((BinaryWriter)w).Write(Constants.Art_Net_ID);
            ((BinaryWriter)w).Write((ushort)OpCode);
        }
    }

    public abstract class ArtNetPacketProtocol : ArtNetPacket
    {
        /// <summary>
        /// Art-Net protocol revision 14, which reading requires exactly.
        /// </summary>
        public UInt16 ProtocolVersion { get; protected set; } = Constants.Art_Net_ProtocolVersion;

        public ArtNetPacketProtocol(Constants.OpCodes opCode) : base(opCode) { }

        internal override void ReadPacket(EthernetBinaryReader r)
        {
            base.ReadPacket(r);
            ProtocolVersion = r.ReadOctet2();
            // Any other revision aborts parsing with an exception.
            if (ProtocolVersion != Constants.Art_Net_ProtocolVersion)
                throw new Exception("Invalid Protocol Version for Art-Net");
        }

        public override void WritePacket(EthernetBinaryWriter w)
        {
            base.WritePacket(w);
            w.WriteOctet(ProtocolVersion);
        }
    }

    /// <summary>
    /// Counter Manager, contains the counters for each supported Command Code.
    /// Each node has its own counter.
    /// </summary>
    public class ArtNetPacketCounter : IPacketCounters
    {
        // JSON = Each object within this Node Counter
        [JsonProperty("opCounters", DefaultValueHandling = DefaultValueHandling.Include)]
        private System.Collections.Generic.Dictionary<UInt16, OpCodeCounter> counters = new System.Collections.Generic.Dictionary<UInt16, OpCodeCounter>();

        /// <summary>
        /// Serialized so each node's counters can be told apart.
        /// </summary>
        [JsonProperty("deviceIndex", DefaultValueHandling = DefaultValueHandling.Include)]
        private int DeviceIndex { get; }

        public ArtNetPacketCounter(int deviceIndex)
        {
            DeviceIndex = deviceIndex;
        }

        /// <summary>
        /// Creates a zeroed counter the first time an op code is used, so increments never miss a
        /// key.
        /// </summary>
        public OpCodeCounter this[ushort opCode]
        {
            get
            {
                if (!counters.ContainsKey(opCode))
                {
                    counters.Add(opCode, new OpCodeCounter(opCode));
                }

                return counters[opCode];
            }
        }

        public void ResetCounters()
        {
            // Keys are copied so the dictionary is not walked while counters are touched.
            foreach (var key in counters.Keys.ToArray())
            {
                counters[key].ResetCounters();
            }
        }

        /// <summary>
        /// Unlike ResetCounters this drops the entries, so only op codes seen later reappear.
        /// </summary>
        public void ClearCounters()
        {
            counters.Clear();
        }

        public void IncrementTransmitCounter(Constants.OpCodes opCode, bool broadcast)
        {
            IncrementTransmitCounter((ushort)opCode, broadcast);
        }

        public void IncrementTransmitCounter(ushort opCode, bool broadcast)
        {
            if (broadcast)
            {
                this[opCode].TransmitBroadcast += 1;
            }
            else
            {
                this[opCode].TransmitUnicast += 1;
            }
        }

        public void IncrementReceiveCounter(Constants.OpCodes opCode, bool broadcast)
        {
            IncrementReceiveCounter((ushort)opCode, broadcast);
        }

        public void IncrementReceiveCounter(ushort opCode, bool broadcast)
        {
            if (broadcast)
            {
                this[opCode].ReceivedBroadcast += 1;
            }
            else
            {
                this[opCode].ReceivedUnicast += 1;
            }
        }

        public void IncrementIllegalFormat(ushort opCode)
        {
            this[opCode].IllegalFormat += 1;
        }

        [JsonIgnore]
        public bool ShowCounters { get { return true; } set { } }
    }

    /// <summary>
    /// The Counter for each Supportd Command Code within the Node.
    /// Tracking the number of packets and the types of packets that 
    /// are received and sent from the Node.
    /// </summary>
    public class OpCodeCounter : IPacketCounters
    {
        /// <summary>
        /// The Command Code that owns these counters.
        /// </summary>
        [JsonProperty(PropertyName = "op")]
        public ushort OpCode { get; }

        /// <summary>
        /// A String representation of the Code 
        /// </summary>
        public string OpCodeDescription { get; }

        /// <summary>
        /// Number of Unicast Packets received since the counters were reset
        /// </summary>
        [JsonProperty(PropertyName = "rxU")]
        public int ReceivedUnicast
        { get; set; }

        /// <summary>
        /// Number of Broadcast Packets received since the counters were reset
        /// </summary>
        [JsonProperty(PropertyName = "rxB")]
        public int ReceivedBroadcast
        { get; set; }

        /// <summary>
        /// Number of Unicast Packets sent since the counters were reset
        /// </summary>
        [JsonProperty(PropertyName = "txU")]
        public int TransmitUnicast
        { get; set; }

        /// <summary>
        /// Number of Broadcast Packets sent since the counters were reset
        /// </summary>
        [JsonProperty(PropertyName = "txB")]
        public int TransmitBroadcast
        { get; set; }

        /// <summary>
        /// Any erroneous packets received that matched this Code. 
        /// i.e. formatting errors, packet too small.
        /// </summary>
        [JsonProperty(PropertyName = "illegalFormat")]
        public int IllegalFormat
        { get; set; }

        public OpCodeCounter(ushort opCode)
        {
            OpCode = opCode;
            // Op code 0 is a placeholder for packets whose op code was not checked, so no lookup
            // is done.
            if (OpCode == 0)
            {
                OpCodeDescription = "OpCode not checked";
                return;
            }
            OpCodeDescription = Constants.GetOpCodeDescription(OpCode);
        }

        public void ResetCounters()
        {
            ReceivedUnicast = 0;
            ReceivedBroadcast = 0;
            TransmitUnicast = 0;
            TransmitBroadcast = 0;
            IllegalFormat = 0;
        }

        /// <summary>
        /// For a single op code, clearing means zeroing.
        /// </summary>
        void IPacketCounters.ClearCounters()
        {
            ResetCounters();
        }

        [JsonIgnore]
        public bool ShowCounters { get { return true; } set { } }
    }
}
