/*
 * Defines the LLRP constants and packet model: LlrpPacket wraps one LlrpPdu, which carries a
 * destination CID, a transaction number and one inner message (a probe request, a probe reply or
 * an RDM command). The LlrpPdu constructor picks the inner message type from its vector, so
 * reading only needs to peek at the outer vector in LlrpPacket and then let each layer parse its
 * own fields in order. Unrecognised outer vectors throw InvalidPacketException. Writing emits the
 * same fields in the same order, and data lengths add up from the innermost PDU outwards.
 */
using QuataNex.Common.Protocols.E120;
using QuataNex.Common.Protocols.E133.RPT;
using QuataNex.Common.Protocols.E117;
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;

namespace QuataNex.Common.Protocols.E133.LLRP
{
    public static class Constants
    {
        public const ushort LLRP_PORT = 5569;
        /// <summary>
        /// Upper bound on known UIDs in one probe request, enforced both when reading and when
        /// writing.
        /// </summary>
        public const int LLRP_KNOWN_UID_SIZE = 200;

        public const uint VECTOR_LLRP_PROBE_REQUEST = 0x00000001;
        /// <summary>
        /// The enum repeats the VECTOR_LLRP_* constant values and is the form LlrpPacket and
        /// LlrpPdu use to dispatch.
        /// </summary>
        public enum LLRP_VECTORS : uint { PROBE_REQUEST = 0x00000001, PROBE_REPLY = 0x000000002, RDM_CMD = 0x00000003 }
        public const uint VECTOR_LLRP_PROBE_REPLY = 0x00000002;
        public const uint VECTOR_LLRP_RDM_CMD = 0x00000003;

        /// <summary>
        /// One-byte vectors passed by the inner probe request and reply PDUs, both 0x01; the inner
        /// type is chosen from the outer LLRP vector, not from these.
        /// </summary>
        public const byte VECTOR_LLRP_PROBE_REQUEST_DATA = 0x01;
        public const byte VECTOR_LLRP_PROBE_REPLY_DATA = 0x01;

        public const byte LLRP_COMPONENT_TYPE_RPT_DEVICE = 0x00;
        public const byte LLRP_COMPONENT_TYPE_RPT_CONTROLLER = 0x01;
        public const byte LLRP_COMPONENT_TYPE_BROKER = 0x02;
        public const byte LLRP_COMPONENT_TYPE_NON_RDM = 0xFF;

        public enum LLRP_COMPONENT_TYPES : byte { RPT_DEVICE = 0x00, RPT_CONTROLLER = 0x01, BROKER = 0x02, NON_RDM = 0xFF }

        public const int LLRP_DISCOVERY_MAX_RETRY = 3;

        public static Ethernet.IPv4Address LLRP_MULTICAST_IPV4_ADDRESS_REQUEST = new Ethernet.IPv4Address(239, 255, 250, 133);
        public static Ethernet.IPv4Address LLRP_MULTICAST_IPV4_ADDRESS_RESPONSE = new Ethernet.IPv4Address(239, 255, 250, 134);

        /// <summary>
        /// These are mutable statics initialised once, in textual order, when the type loads:
        /// LLRP_TIMEOUT reads the millisecond field declared just above it (2000 ms gives
        /// 20,000,000 TimeSpan ticks), so placing it first would read 0, and later changes to the
        /// millisecond field do not update it.
        /// </summary>
        public static int LLRP_TIMEOUT_MILISECONDS = 2000;
        public static long LLRP_TIMEOUT = TimeSpan.FromMilliseconds(LLRP_TIMEOUT_MILISECONDS).Ticks;

        public static long LLRP_TARGET_TIMEOUT = TimeSpan.FromMilliseconds(500).Ticks;

        /// <summary>
        /// 1500 ms gives LLRP_MAX_BACKOFF of 15,000,000 ticks; LlrpVirtualTarget passes the
        /// millisecond value to its reply timer.
        /// </summary>
        public static int LLRP_MAX_BACKOFF_MILISECONDS = 1500;
        public static long LLRP_MAX_BACKOFF = TimeSpan.FromMilliseconds(LLRP_MAX_BACKOFF_MILISECONDS).Ticks;

        /// <summary>
        /// Destination CID on which LlrpVirtualTarget accepts RDM commands in addition to its own.
        /// </summary>
        public static Guid LLRP_BROADCAST_CID = new Guid("fbad822c-bd0c-4d4c-bdc8-7eabebc85aff");

    }

    [StandardDocument(StandardDocuments.E133, "34")]
    public class LlrpPacket : AcnPacket
    {
        public LlrpPacket() : base(RootLayerPduVectors.LLRP, false, true)
        {

        }
        public LlrpPacket(Constants.LLRP_VECTORS vector) : this()
        {
            LlrpPdu = new LlrpPdu(vector);
        }
        public override AcnPdu PDU
        {
            get
            {
                return LlrpPdu;
            }
        }
        public LlrpPdu LlrpPdu { get; private set; }
        protected override void ReadData(EthernetBinaryReader reader)
        {
            // Peeks the 4-byte LLRP vector, then rewinds to the length offset so that
            // LlrpPdu.ReadPdu parses the full header itself.
            var lenOffsets = AcnPdu.ReadFlagLengthVector(reader, 4, out var flags, out var length, out var vector);
            reader.Position = lenOffsets.LengthOffset;
            if (Enum.IsDefined(typeof(Constants.LLRP_VECTORS), vector))
            {
                // The constructor creates the matching inner message, which ReadPdu then fills.
                LlrpPdu = new LlrpPdu((Constants.LLRP_VECTORS)vector);
                LlrpPdu.ReadPdu(reader);
            }
            else
            {
                throw new InvalidPacketException("LLRP Vector is not recognised");
            }
        }
        protected override void WriteData(EthernetBinaryWriter writer)
        {
            LlrpPdu.WritePdu(writer);
        }
    }



    [StandardDocument(StandardDocuments.E133, "45")]
    public class LlrpPdu : AcnPdu
    {
        /// <summary>
        /// Creates the inner message up front so ReadData can hand the reader straight to it; a
        /// vector value outside the three cases leaves LlrpMessage null.
        /// </summary>
        public LlrpPdu(Constants.LLRP_VECTORS llrpVector) : base((uint)llrpVector)
        {
            switch (llrpVector)
            {
                case Constants.LLRP_VECTORS.PROBE_REQUEST:
                    LlrpMessage = new LlrpProbeRequestPdu();
                    break;
                case Constants.LLRP_VECTORS.PROBE_REPLY:
                    LlrpMessage = new LlrpProbeReplyPdu();
                    break;
                case Constants.LLRP_VECTORS.RDM_CMD:
                    LlrpMessage = new RptCommandPdu();
                    break;
            }
        }

        [AcnDataFixedField("Destination CID", 16)]
        public Guid DestinationCid { get; set; }
        [AcnDataFixedField("Destination CID", 4)]
        public uint TransactionNumber { get; set; }

        public AcnPdu LlrpMessage { get; set; }

        /// <summary>
        /// Field order is fixed: a 16-byte destination CID, a 4-byte transaction number, then the
        /// inner PDU, mirrored by WriteData.
        /// </summary>
        protected override void ReadData(EthernetBinaryReader reader)
        {
            DestinationCid = reader.ReadGuid();
            TransactionNumber = reader.ReadOctet4();
            LlrpMessage.ReadPdu(reader);
        }

        protected override void WriteData(EthernetBinaryWriter writer)
        {
            writer.Write(DestinationCid);
            writer.WriteOctet(TransactionNumber);
            LlrpMessage.WritePdu(writer);
        }
        protected override uint CalculateDataLength()
        {
            // Counts the inner PDU's full length and requires LlrpMessage to be set.
            return base.CalculateDataLength() + LlrpMessage.CalculatedPduLength;
        }
    }
    [StandardDocument(StandardDocuments.E133, "37")]
    public class LlrpProbeRequestPdu : AcnPdu
    {
        public LlrpProbeRequestPdu() : base(Constants.VECTOR_LLRP_PROBE_REQUEST_DATA) { }
        [AcnDataFixedField("Lower UID", 6)]
        public RdmUid LowerUID { get; set; }
        [AcnDataFixedField("Lower UID", 6)]
        public RdmUid UpperUID { get; set; }
        [AcnDataFixedField("Filter", 2)]
        public ushort Filter { get; set; }

        public List<RdmUid> KnownUIDs { get; private set; } = new List<RdmUid>();

        protected override void ReadData(EthernetBinaryReader reader)
        {
            // A length of 17 is treated as a request with no known UIDs; anything shorter is
            // rejected before reading.
            if (Offsets.Length < 17)
                throw new InvalidPacketException("LLRP probe request is too short");

            LowerUID = reader.ReadUid();
            UpperUID = reader.ReadUid();
            Filter = reader.ReadOctet2();

            // Every 6 bytes past 17 count as one known UID, and a remainder under 6 is not read;
            // for example, a length of 29 gives (29 - 17) / 6 = 2 UIDs and a length of 20 gives 0.
            // More than LLRP_KNOWN_UID_SIZE (200) throws before any are read.
            uint numKnownUIDs = (uint)(Offsets.Length - 17) / 6;
            if (numKnownUIDs > Constants.LLRP_KNOWN_UID_SIZE)
                throw new InvalidPacketException("LLRP probe request has too many known UIDs");
            // UIDs are appended to KnownUIDs, which starts empty on a new instance.
            for(int i = 0; i < numKnownUIDs; i++)
            {
                KnownUIDs.Add(reader.ReadUid());
            }
        }

        protected override void WriteData(EthernetBinaryWriter writer)
        {
            writer.Write(LowerUID);
            writer.Write(UpperUID);
            writer.WriteOctet(Filter);
            // Lists longer than LLRP_KNOWN_UID_SIZE cannot be written and throw
            // NotImplementedException.
            if(KnownUIDs.Count <= Constants.LLRP_KNOWN_UID_SIZE)
            {
                foreach (RdmUid uid in KnownUIDs)
                    writer.Write(uid);
            }
            else
            {
                throw new NotImplementedException("Have not implemented larger than maximum known UID sized packets");
            }
        }
        protected override uint CalculateDataLength()
        {
            // Adds 6 bytes per known UID; for example, 3 known UIDs add 18.
            return base.CalculateDataLength() + (uint)(KnownUIDs.Count * 6);
        }
    }
    [StandardDocument(StandardDocuments.E133, "49")]
    public class LlrpProbeReplyPdu : AcnPdu
    {
        public LlrpProbeReplyPdu() : base(Constants.VECTOR_LLRP_PROBE_REPLY_DATA) { }
        [AcnDataFixedField("UID", 6)]
        public RdmUid UID { get; set; }
        [AcnDataFixedField("MAC Address", 6)]
        public PhysicalAddress MAC { get; set; }
        [AcnDataFixedField("Component Type", 1)]
        public byte ComponentType { get; set; }

        /// <summary>
        /// Reads the 6-byte UID, the MAC and one component-type byte in the order WriteData writes
        /// them, keeping the raw byte even when it is not a defined component type.
        /// </summary>
        protected override void ReadData(EthernetBinaryReader reader)
        {
            UID = reader.ReadUid();
            MAC = reader.ReadMac();
            ComponentType = reader.ReadByte();
        }

        protected override void WriteData(EthernetBinaryWriter writer)
        {
            writer.Write(UID);
            writer.Write(MAC);
            writer.Write(ComponentType);
        }

        /// <summary>
        /// Maps the raw byte to LLRP_COMPONENT_TYPES and treats any undefined value as NON_RDM:
        /// 0x02 gives BROKER, and 0x05 gives NON_RDM.
        /// </summary>
        public Constants.LLRP_COMPONENT_TYPES GetComponentType()
        {
            if (Enum.IsDefined(typeof(Constants.LLRP_COMPONENT_TYPES), ComponentType))
            {
                return (Constants.LLRP_COMPONENT_TYPES)ComponentType;
            }
            else return Constants.LLRP_COMPONENT_TYPES.NON_RDM;
        }
    }

}
