/*
 * Holds the fields of the MAC reply packet as private members. The constructor only passes the
 * opcode and allocates the spare block, leaving the other fields at their default values.
 */
using QuataNex.Common.Ethernet;
using QuataNex.Common.Protocols.ArtNet.Exceptions;
using System;
using System.CodeDom;
using System.Net.NetworkInformation;
using static QuataNex.Common.Protocols.ArtNet.Constants;

namespace QuataNex.Common.Protocols.ArtNet
{
    public class ArtNet_ArtMacSlave : ArtNetPacket
    {
        private UInt16 Pcb;
        private UInt16 Esta;
        private UInt16 FirmwareVersion;
        private UInt16 ProtocolVersion;

        private PhysicalAddress MacAddress;
        private IPv4Address IpAddress;
        private string Report;
        private byte[] Spare;

        public ArtNet_ArtMacSlave() : base(OpCodes.OpMacSlave)
        {
            // Twenty spare bytes, all zero.
            Spare = new byte[20];
        }
    }
}
