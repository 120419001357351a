/*
 * Carries a broker's answer to a connect request: a 2-octet connection code, the E1.33 version,
 * then the broker's and the client's UIDs. ReadData and WriteData handle the four fields in the
 * same order as the fixed-field attributes, so a change to one must be made in both.
 */
using QuataNex.Common.Protocols.E117;
using QuataNex.Common.Protocols.E120;

namespace QuataNex.Common.Protocols.E133.Broker
{
    public class ConnectReplyPdu
        : BrokerPdu
    {
        public ConnectReplyPdu() : base(Constants.BROKER_VECTORS.CONNECT_REPLY)
        {
        }

        [AcnDataFixedField("Connection Code", 2)]
        public ushort ConnectionCode { get; set; }

        [AcnDataFixedField("E1.33 Version", 2)]
        public ushort E133Version { get; set; } = E133.Constants.E133_VERSION;

        [AcnDataFixedField("Broker UID", 6)]
        public RdmUid BrokerUid { get; set; }

        [AcnDataFixedField("Client UID", 6)]
        public RdmUid ClientUid { get; set; }

        public Constants.ConnectionCodes GetConnectionCode
        {
            get
            {
                // Plain cast, so an unlisted code reads as an unnamed enum value rather than
                // throwing.
                return (Constants.ConnectionCodes)ConnectionCode;
            }
        }

        protected override void ReadData(EthernetBinaryReader reader)
        {
            ConnectionCode = reader.ReadOctet2();
            E133Version = reader.ReadOctet2();
            BrokerUid = reader.ReadUid();
            ClientUid = reader.ReadUid();
        }

        protected override void WriteData(EthernetBinaryWriter writer)
        {
            writer.WriteOctet(ConnectionCode);
            writer.WriteOctet(E133Version);
            writer.Write(BrokerUid);
            writer.Write(ClientUid);
        }
    }
}
