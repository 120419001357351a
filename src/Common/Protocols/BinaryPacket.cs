/*
 * Declares the serialization hooks a packet type can override: reading and writing a header,
 * reading and writing data, and writing the whole packet. Every default body is empty.
 */
namespace QuataNex.Common.Protocols
{
    public abstract class BinaryPacket
    {
        protected virtual void ReadHeader(EthernetBinaryReader reader)
        {

        }

        protected virtual void WriteHeader(EthernetBinaryWriter reader)
        {

        }

        protected virtual void ReadData(EthernetBinaryReader reader)
        {

        }

        protected virtual void WriteData(EthernetBinaryWriter writer)
        {

        }

        public virtual void WritePacket(EthernetBinaryWriter w)
        {

        }
    }
}
