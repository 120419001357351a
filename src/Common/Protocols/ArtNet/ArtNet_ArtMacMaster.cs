/*
 * Holds the fields of the MAC-programming packet as private members. The constructor sets both
 * addresses to all-ones and the Esta, Oem and Pcb codes to 0xffff. GetDoMacsMatch is the only
 * member that reads them.
 */
using System;
using System.Net.NetworkInformation;

namespace QuataNex.Common.Protocols.ArtNet
{
    /// <summary>
    /// This incomplete packet is used to set the Mac Address of a device
    /// </summary>
    public class ArtNet_ArtMacMaster : ArtNetPacket
    {
        private byte PacketType;
        private byte BlockId;
        private PhysicalAddress MacA;
        private PhysicalAddress MacB;
        private byte Command;
        private byte Filler2;
        private UInt16 Esta;
        private UInt16 Oem;
        private UInt16 Pcb;

        private byte[] Spare;

        public ArtNet_ArtMacMaster() : base(Constants.OpCodes.OpMacMaster)
        {
            PacketType = 0xff;
            MacA = new PhysicalAddress(new byte[] { 0xff, 0xff, 0xff, 0xff, 0xff, 0xff });
            MacB = new PhysicalAddress(new byte[] { 0xff, 0xff, 0xff, 0xff, 0xff, 0xff });
            Esta = 0xffff;
            Oem = 0xffff;
            Pcb = 0xffff;

            Spare = new byte[12];
        }

        /// <summary>
        /// True only when the two addresses are equal and also differ from the all-ones value the
        /// constructor assigns, so untouched defaults never count as a match.
        /// </summary>
        bool GetDoMacsMatch()
        {
            return MacA.Equals(MacB) && !MacA.Equals(new PhysicalAddress(new byte[] { 0xff, 0xff, 0xff, 0xff, 0xff, 0xff }));
        }
    }
}
