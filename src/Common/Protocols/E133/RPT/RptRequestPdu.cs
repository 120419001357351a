/*
 * Describes an RPT request PDU that holds exactly one RptCommandPdu. The command is created in the
 * constructor, so reading, writing and length calculation can all pass straight through to it
 * without a null check.
 */
using QuataNex.Common.Protocols.E117;
using QuataNex.Common.Protocols.E120;
using System;

namespace QuataNex.Common.Protocols.E133.RPT
{
    [StandardDocument(StandardDocuments.E133, "106")]
    public class RptRequestPdu : RptMessage
    {
        public RptRequestPdu() : base(Constants.VECTOR_REQUEST_RDM_CMD)
        {
            // Created up front so that ReadData has an instance to fill.
            Command = new RptCommandPdu();
        }

        public RptCommandPdu Command { get; private set; }

        protected override void ReadData(EthernetBinaryReader reader)
        {
            Command.ReadPdu(reader);
        }

        protected override void WriteData(EthernetBinaryWriter writer)
        {
            Command.WritePdu(writer);
        }

        protected override uint CalculateDataLength()
        {
            // Adds the command's full PDU length to the base length.
            return base.CalculateDataLength() + Command.CalculatedPduLength;
        }

        public override string ToString()
        {
            var rtrn = base.ToString();

            rtrn += Environment.NewLine;
            rtrn += "\t Command:";
            rtrn += Environment.NewLine;
            rtrn += "\t\t";
            // Prints the wrapped RDM packet on its own indented line.
            rtrn += $"{ Command.RdmData }";

            return rtrn;
        }
    }
}
