/*
 * Builds and parses the broker CONNECT message: fixed-width scope, version, search domain and
 * flags fields, followed by one nested client entry PDU. Read and write walk the fields in the
 * same order, and CalculateDataLength adds the nested entry's length.
 */
using QuataNex.Common.Protocols.E117;

namespace QuataNex.Common.Protocols.E133.Broker
{
    public class ConnectPdu
        : BrokerPdu
    {
        public ConnectPdu() : base(Constants.BROKER_VECTORS.CONNECT)
        {
        }

        /// <summary>
        /// Scope, version and search domain have defaults, but ClientEntry has none, and WriteData
        /// and CalculateDataLength both use it, so it must be set before writing.
        /// </summary>
        [AcnDataFixedField("Client Scope", E133.Constants.SCOPE_LENGTH)]
        public string Scope { get; set; } = E133.Constants.E133_DEFAULT_SCOPE;

        [AcnDataFixedField("E1.33 Version", 2)]
        public ushort E133Version { get; set; } = E133.Constants.E133_VERSION;

        [AcnDataFixedField("Search Domain", E133.Constants.DNS_SEARCH_DOMAIN_LENGTH)]
        public string SearchDomain { get; set; } = "";

        [AcnDataFixedField("Connection Flags", 1)]
        public byte ConnectionFlags { get; set; }

        public ClientEntryPduBase ClientEntry { get; set; }

        protected override void ReadData(EthernetBinaryReader reader)
        {
            Scope = reader.ReadUtf8String(E133.Constants.SCOPE_LENGTH);
            E133Version = reader.ReadOctet2();
            SearchDomain = reader.ReadUtf8String(E133.Constants.DNS_SEARCH_DOMAIN_LENGTH);
            ConnectionFlags = reader.ReadByte();
            // The client entry is read with ReadClientEntry, so a non-RPT entry makes the whole
            // Connect read throw.
            ClientEntry = ClientEntryPduBase.ReadClientEntry(reader);
        }

        protected override void WriteData(EthernetBinaryWriter writer)
        {
            writer.WriteUtf8String(Scope, E133.Constants.SCOPE_LENGTH);
            writer.WriteOctet(E133Version);
            writer.WriteUtf8String(SearchDomain, E133.Constants.DNS_SEARCH_DOMAIN_LENGTH);
            writer.WriteByte(ConnectionFlags);
            ClientEntry.WritePdu(writer);
        }

        protected override uint CalculateDataLength()
        {
            return base.CalculateDataLength() + ClientEntry.CalculatedPduLength;
        }
    }
}
