/*
 * Tells a client to connect elsewhere, using an IPv6 address as 16 raw octets followed by a
 * 2-octet TCP port.
 */
using QuataNex.Common.Protocols.E117;
using System.Net;

namespace QuataNex.Common.Protocols.E133.Broker
{
    public class RedirectV6Pdu
        : BrokerPdu
    {
        public RedirectV6Pdu() : base(Constants.BROKER_VECTORS.REDIRECT_V6)
        {
        }

        [AcnDataFixedField("IPv6 Address", 16)]
        public IPAddress IpAddress { get; set; }

        [AcnDataFixedField("TCP Port", 2)]
        public ushort TcpPort { get; set; }

        protected override void ReadData(EthernetBinaryReader reader)
        {
            IpAddress = new IPAddress(reader.ReadBytes(16));
            TcpPort = reader.ReadOctet2();
        }

        protected override void WriteData(EthernetBinaryWriter writer)
        {
            // The field is fixed at 16 octets, and only an IPv6 address gives 16 bytes here, so
            // IpAddress must be IPv6 and not null.
            writer.Write(IpAddress.GetAddressBytes());
            writer.WriteOctet(TcpPort);
        }
    }
}
