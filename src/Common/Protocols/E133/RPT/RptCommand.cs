/*
 * Defines PDUs that carry RDM packets inside RPT messages. RptCommandPdu wraps a single raw RDM
 * packet. RptNotificationPdu holds a list of these commands, reading them back to back until its
 * own length is used up, and its data length is the sum of their lengths.
 */
using QuataNex.Common.Protocols.E117;
using QuataNex.Common.Protocols.E120;
using System;
using System.Collections.Generic;

namespace QuataNex.Common.Protocols.E133.RPT
{
    [StandardDocument(StandardDocuments.E133, "117")]
    public class RptCommandPdu : AcnPdu
    {
        public RdmPacket RdmData { get; set; }

        /// <summary>
        /// The vector marks this PDU as carrying RDM data.
        /// </summary>
        public RptCommandPdu() : base(Constants.VECTOR_RDM_CMD_RDM_DATA)
        {
        }

        public RptCommandPdu(RdmPacket packet) : this()
        {
            RdmData = packet;
        }

        protected override void ReadData(EthernetBinaryReader reader)
        {
            // Offsets.Length less 4 bytes is taken as the RDM packet size. For example, a length
            // of 30 gives 26 bytes of RDM data.
            uint dataLength = this.Offsets.Length - 4;
            // Packets under 23 bytes are rejected before any bytes are read.
            if (dataLength < 23)
            {
                throw new Exception("RDM Packet is too short to be valid");
            }

            RdmData = new RdmPacket(new IBuffer(reader.ReadBytes((int)dataLength)));
        }

        protected override void WriteData(EthernetBinaryWriter writer)
        {
            if (RdmData == null)
            {
                // Writing with no packet set fails here rather than producing an empty PDU.
                throw new Exception("There is no RDM Packet to send");
            }

            writer.Write(RdmData.RawBuffer);
        }

        protected override uint CalculateDataLength()
        {
            // RdmData must be set before the length is calculated, since its length is added to
            // the base length.
            return base.CalculateDataLength() + RdmData.Length;
        }
    }

    [StandardDocument(StandardDocuments.E133, "113")]
    public class RptNotificationPdu : RptMessage
    {
        public RptNotificationPdu() : base(Constants.VECTOR_NOTIFICATION_RDM_CMD)
        {
            Commands = new List<RptCommandPdu>();
        }

        public List<RptCommandPdu> Commands { get; private set; }

        protected override void ReadData(EthernetBinaryReader reader)
        {
            // The end position is computed from the length and its offset, so the loop stops at
            // the end of this PDU even when more data follows.
            var finalPosition = this.Offsets.Length + this.Offsets.LengthOffset;
            while (reader.Position < finalPosition)
            {
                var command = new RptCommandPdu();
                command.ReadPdu(reader);
                // Commands are appended to the existing list, so reading into the same instance
                // twice accumulates entries.
                Commands.Add(command);
            }
        }

        protected override void WriteData(EthernetBinaryWriter writer)
        {
            foreach (var command in Commands)
            {
                command.WritePdu(writer);
            }
        }

        protected override uint CalculateDataLength()
        {
            var rtrn = base.CalculateDataLength();

            foreach (var command in Commands)
            {
                // Each command adds its full PDU length, including its own header, and not just
                // its RDM data.
                rtrn += command.CalculatedPduLength;
            }

            return rtrn;
        }

        public override string ToString()
        {
            var rtrn = base.ToString();

            rtrn += Environment.NewLine;
            rtrn += "\t Commands:";
            foreach (var command in Commands)
            {
                rtrn += Environment.NewLine;
                rtrn += "\t\t";
                // Each command's RDM packet is written on its own indented line.
                rtrn += $"{ command.RdmData }";
            }

            return rtrn;
        }
    }
}
