/*
 * Base for broker messages whose data is only a run of client entries, read until the PDU's end
 * and written in list order.
 */
using System.Collections.Generic;

namespace QuataNex.Common.Protocols.E133.Broker
{
    /// <summary>
    /// A broker message whose data is a list of client entry PDUs.
    /// </summary>
    public abstract class ClientListPdu
        : BrokerPdu
    {
        protected ClientListPdu(Constants.BROKER_VECTORS vector) : base(vector)
        {
        }

        public List<ClientEntryPduBase> Entries { get; } = new List<ClientEntryPduBase>();

        protected override void ReadData(EthernetBinaryReader reader)
        {
            // For a LengthOffset of 10 and a Length of 40, entries are read until the reader
            // reaches 50; an empty PDU gives no entries.
            long end = Offsets.LengthOffset + Offsets.Length;
            while (reader.Position < end)
            {
                Entries.Add(ClientEntryPduBase.ReadClientEntry(reader));
            }
        }

        protected override void WriteData(EthernetBinaryWriter writer)
        {
            foreach (var entry in Entries)
            {
                entry.WritePdu(writer);
            }
        }

        /// <summary>
        /// Adds each entry's full PDU length to the base count, so the result matches what
        /// WriteData emits.
        /// </summary>
        protected override uint CalculateDataLength()
        {
            uint length = base.CalculateDataLength();
            foreach (var entry in Entries)
            {
                length += entry.CalculatedPduLength;
            }
            return length;
        }
    }
}
