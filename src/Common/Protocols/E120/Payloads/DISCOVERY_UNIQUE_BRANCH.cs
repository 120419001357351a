namespace QuataNex.Common.Protocols.E120.Payloads
{
    using System;

    /// <summary>
    /// Provides the Upper and Lower Bound of the RDM UID
    /// </summary>
    [RdmPayload(Constants.RDM_COMMAND_CLASS.DISCOVERY, Constants.RDM_PID.DISC_UNIQUE_BRANCH, Max_PDL = 12, Min_PDL = 12, CanSendToSubDevices = false, PageNumber = "32", IsRequired = true)]
    public class DISCOVERY_UNIQUE_BRANCH : RdmPayload
    {
        /// <summary>
        /// Creates a Unique Branch request from the network
        /// </summary>
        /// <param name="packet">Bytes array</param>
        public DISCOVERY_UNIQUE_BRANCH(IBuffer packet) : base(packet)
        {
            // Rejects short buffers here so the LowerBound and UpperBound getters cannot read past
            // the end.
            if (packet.Length < 12)
            {
                throw new ArgumentException("Payload is too short");
            }
        }
        /// <summary>
        /// Create a new Unique Branch request. Used to represent the 
        /// number space we want the Devices to respond in
        /// </summary>
        /// <param name="LowerBound">Lower Bound of the RDM UID space (Inclusive)</param>
        /// <param name="UpperBound">Upper Bound of the RDM UID space (Inclusive)</param>
        public DISCOVERY_UNIQUE_BRANCH(RdmUid LowerBound, RdmUid UpperBound)
        {
            // Interleaves the copy: byte n of the lower bound goes to position n, and byte n of
            // the upper bound goes to position n+6.
            byte read = 0;
            byte write = 6;
            while (read < 6)
            {
                this[read] = LowerBound[read];
                this[write] = UpperBound[read];
                read++;
                write++;
            }
        }

        public RdmUid LowerBound { get { return new RdmUid(GetArray(0, 6), 0); } }
        public RdmUid UpperBound { get { return new RdmUid(GetArray(6, 6), 0); } }
    }

    /// <summary>
    /// Represents a Unique Branch Response
    /// </summary>
    public class DISCOVERY_UNIQUE_BRANCH_RESPONSE : QuataNex.Common.Protocols.E111.DmxPacket
    {
        /// <summary>
        /// Length of the Preamble in bytes (Max of 7)
        /// </summary>
        public byte PreambleLength { get; private set; }
        byte PreambleSeperatorOffset;

        /// <summary>
        /// Indicates if the message has a valid format and the checksum is correct
        /// </summary>
        public bool IsValid { get; private set; }

        /// <summary>
        /// Manufacturer Id of the responder
        /// </summary>
        public ushort ManufacturerID { get; private set; }

        /// <summary>
        /// Device Id of the responder
        /// </summary>
        public uint DeviceID { get; private set; }

        /// <summary>
        /// 16 Bit checksum provided by the responder
        /// </summary>
        private ushort Checksum { get; set; }

        public RdmUid UID { get { return new RdmUid(this.ManufacturerID, this.DeviceID); } }

        /// <summary>
        /// Creates the Packet from a network message
        /// </summary>
        /// <param name="packet">Bytes recevied</param>
        public DISCOVERY_UNIQUE_BRANCH_RESPONSE(byte[] packet) : base(packet)
        {
            if (packet == null) { throw new ArgumentNullException(); }
            // The parser accepts only 17 to 24 bytes, which covers the 16 encoded bytes plus the
            // separator and up to 7 preamble bytes.
            if (packet.Length < Constants.RDM_MIN_DISC_RESPONSE_LENGTH) { return; }
            if (packet.Length > Constants.RDM_MAX_DISC_RESPONSE_LENGTH) { return; }

            // Skips leading 0xFE preamble bytes up to the 0xAA separator; any other byte aborts
            // the parse.
            for (byte i = 0; i < 8; i++)
            {
                if (this[i] == 0xAA)
                {
                    PreambleSeperatorOffset = i;
                    break;
                }
                else if (this[i] == 0xFE)
                {
                    PreambleLength++;
                }
                else
                { return; } // Found a invalid byte
            }

            uint position = (uint)(PreambleSeperatorOffset + 1);

            #region Payload
            if (packet.Length - position < 16) { return; } //There is less than 16 bytes left in the packet
            // Each value byte is sent twice and recovered by ANDing the pair, so 16 encoded bytes
            // give 8 bytes of data.
            this.ManufacturerID = (ushort)(((this[position++] & this[position++]) << 8));
            this.ManufacturerID += (ushort)(this[position++] & this[position++]);
            this.DeviceID = ((uint)this[position++] & (uint)this[position++]) << 24;
            this.DeviceID += ((uint)this[position++] & (uint)this[position++]) << 16;
            this.DeviceID += ((uint)this[position++] & (uint)this[position++]) << 8;
            this.DeviceID += ((uint)this[position++] & (uint)this[position++]);
            this.Checksum = (ushort)(((this[position++] & this[position++]) << 8));
            this.Checksum += (ushort)(this[position++] & this[position++]);
            #endregion
            ushort sum = 0;

            #region Calculate Checksum
            // The checksum is a 16-bit sum of the 12 encoded UID bytes after the separator, not of
            // the decoded values, and it wraps on overflow.
            for (int i = 1; i < 13; i++)
            {
                sum += this[(uint)(PreambleSeperatorOffset + i)];
            }
            this.IsValid = sum == this.Checksum;
            #endregion
        }
    }
}
