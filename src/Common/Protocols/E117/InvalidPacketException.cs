/*
 * Thrown by ReadTcpPacket and ReadPdu when a packet does not parse.
 */
using System;

namespace QuataNex.Common.Protocols.E117
{
    public class InvalidPacketException : Exception
    {
        public InvalidPacketException(string message) : base(message)
        {
        }
    }
}
