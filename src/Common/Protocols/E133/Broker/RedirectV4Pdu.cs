/*
 * Tells a client to connect elsewhere, using an IPv4 address as 4 raw octets followed by a 2-octet
 * TCP port.
 */
using QuataNex.Common.Protocols.E117;
using System.Net;

namespace QuataNex.Common.Protocols.E133.Broker
{
    public class RedirectV4Pdu
        : BrokerPdu
    {
        public RedirectV4Pdu() : base(Constants.BROKER_VECTORS.REDIRECT_V4)
        {
        }

        [AcnDataFixedField("IPv4 Address", 4)]
        public IPAddress IpAddress { get; set; }

        [AcnDataFixedField("TCP Port", 2)]
        public ushort TcpPort { get; set; }

        protected override void ReadData(EthernetBinaryReader reader)
        {
            IpAddress = new IPAddress(reader.ReadBytes(4));
            TcpPort = reader.ReadOctet2();
        }

        protected override void WriteData(EthernetBinaryWriter writer)
        {
            // The field is fixed at 4 octets, and only an IPv4 address gives 4 bytes here, so
            // IpAddress must be IPv4 and not null.
            writer.Write(IpAddress.GetAddressBytes());
            writer.WriteOctet(TcpPort);
        }
    }
}
