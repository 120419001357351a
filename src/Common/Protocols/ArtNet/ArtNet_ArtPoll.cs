using QuataNex.Common.Protocols.ArtNet.Exceptions;
using System;

namespace QuataNex.Common.Protocols.ArtNet
{
    public class ArtNet_ArtPoll : ArtNetPacketProtocol
    {
        /// <summary>
        /// Each value is a total packet length in bytes. 14 is the 12-byte minimum plus TalkToMe
        /// and Priority. 18 adds the two target port addresses, and 22 adds the ESTA and OEM codes.
        /// </summary>
        public enum ArtPollLengths : uint
        {
            ArtNet1 = 14,
            ArtNet4_de = 18,
            ArtNet4_di = 22,
        }

        /// <summary>
        /// By default the longest layout is written.
        /// </summary>
        ArtPollLengths length = ArtPollLengths.ArtNet4_di;

        public ArtNet_ArtPoll() : base(Constants.OpCodes.OpPoll)
        {
            // 0b00000110 sets bits 1 and 2.
            TalkToMe = 0b00000110; // Send packets when new conditions arise
            Priority = 0; //No prority settings to report
        }

        public ArtNet_ArtPoll(ArtPollLengths length) : this()
        {
            this.length = length;
        }

        public byte TalkToMe { get; private set; }

        /// <summary>
        /// Flags is a second name for TalkToMe. It gives public write access to the same byte,
        /// whose own setter is private.
        /// </summary>
        public byte Flags
        {
            get { return TalkToMe; }
            set { TalkToMe = value; }
        }

        public byte Priority { get; set; }

        //Used when Bit 5 (targeted mode) is set.
        public UInt16 TargetPortAddressTop { get; set; }
        //Used when Bit 5 (targeted mode) is set.
        public UInt16 TargetPortAddressBottom { get; set; }
        //Only Used from Art Net 3 & 4
        public UInt16 SenderEstaManufacturer { get; set; }
        //Only Used from Art Net 4
        public UInt16 SenderOem { get; set; }

        /// <summary>
        /// Reads a predefined set of bytes from a received packet
        /// </summary>
        /// <remarks>Opcode is assumed to already be consumed.</remarks>
        /// <param name="r">The data stream to read from</param>
        internal override void ReadPacket(EthernetBinaryReader r)
        {
            base.ReadPacket(r);

            TalkToMe = r.ReadByte();
            Priority = r.ReadByte();

            // The target port addresses are always present in Art-Net 4 polls; bit 5 of TalkToMe
            // says whether they apply. Shorter polls from older senders end early. The method
            // returns at the first field that cannot be read, so that field and all later ones
            // keep their previous values. All four fields are big-endian.
            if (!r.TryRead(r.ReadOctet2, (data) => TargetPortAddressTop = data, 2)) return;
            if (!r.TryRead(r.ReadOctet2, (data) => TargetPortAddressBottom = data, 2)) return;
            if (!r.TryRead(r.ReadOctet2, (data) => SenderEstaManufacturer = data, 2)) return; //Only Used from Art Net 3 & 4 
            r.TryRead(r.ReadOctet2, (data) => SenderOem = data, 2); //Only Used from Art Net 4
        }

        /// <summary>
        /// Writes a predefined set of bytes to a transmitting packet
        /// </summary>
        /// <param name="w">The data stream to write from begginning with PackCode</param>
        public override void WritePacket(EthernetBinaryWriter w)
        {
            base.WritePacket(w);

            w.Write(TalkToMe);
            w.Write(Priority);

            // The ArtNet1 layout stops after TalkToMe and Priority.
            if (length == ArtPollLengths.ArtNet1) return;
            w.WriteOctet(TargetPortAddressTop);
            w.WriteOctet(TargetPortAddressBottom);
            if (length == ArtPollLengths.ArtNet4_de) return;
            w.WriteOctet(SenderEstaManufacturer); //Only Used from Art Net 3 & 4 
            w.WriteOctet(SenderOem); //Only Used from Art Net 4
        }
    }
}
