/*
 * Base for client entry PDUs, whose vector is the client protocol. ReadClientEntry peeks that
 * four-byte vector, picks the subclass and lets it read the whole entry.
 */
using QuataNex.Common.Protocols.E117;
using System;

namespace QuataNex.Common.Protocols.E133.Broker
{
    /// <summary>
    /// Client Entry PDU: the vector is the client protocol (RPT 5, EPT 0x0B), then the client CID.
    /// </summary>
    public abstract class ClientEntryPduBase
        : AcnPdu
    {
        protected ClientEntryPduBase(E133.Constants.RdmNetClientProtocol protocol) : base((uint)protocol)
        {
        }

        [AcnDataFixedField("CID", 16)]
        public Guid Cid { get; set; }

        /// <summary>
        /// Rewinds to the length offset after peeking, so ReadPdu parses the header again. Only RPT
        /// is built; any other protocol throws InvalidPacketException, which propagates out of the
        /// list or Connect read that called this.
        /// </summary>
        public static ClientEntryPduBase ReadClientEntry(EthernetBinaryReader reader)
        {
            var offsets = ReadFlagLengthVector(reader, 4, out _, out _, out uint protocol);
            reader.Position = offsets.LengthOffset;

            ClientEntryPduBase entry;
            switch ((E133.Constants.RdmNetClientProtocol)protocol)
            {
                case E133.Constants.RdmNetClientProtocol.RPT:
                    entry = new ClientEntryRptPdu();
                    break;
                default:
                    throw new InvalidPacketException("Client protocol is not recognised");
            }

            entry.ReadPdu(reader);
            return entry;
        }
    }
}
