/*
 * Holds an RPT client entry: the inherited CID, then the UID, the client type byte and the binding
 * CID.
 */
using QuataNex.Common.Protocols.E117;
using QuataNex.Common.Protocols.E120;
using System;

namespace QuataNex.Common.Protocols.E133.Broker
{
    public class ClientEntryRptPdu
        : ClientEntryPduBase
    {
        public ClientEntryRptPdu() : base(E133.Constants.RdmNetClientProtocol.RPT)
        {
        }

        [AcnDataFixedField("Client UID", 6)]
        public RdmUid Uid { get; set; }

        [AcnDataFixedField("Client Type", 1)]
        public byte ClientTypeCode { get; set; }

        [AcnDataFixedField("Binding CID", 16)]
        public Guid BindingCid { get; set; }

        /// <summary>
        /// Field order must match WriteData exactly; by the attribute sizes the data is 16 + 6 + 1
        /// + 16 = 39 bytes after the header.
        /// </summary>
        protected override void ReadData(EthernetBinaryReader reader)
        {
            Cid = reader.ReadGuid();
            Uid = reader.ReadUid();
            ClientTypeCode = reader.ReadByte();
            BindingCid = reader.ReadGuid();
        }

        /// <summary>
        /// Writes Cid first even though it is declared in the base class.
        /// </summary>
        protected override void WriteData(EthernetBinaryWriter writer)
        {
            writer.Write(Cid);
            writer.Write(Uid);
            writer.WriteByte(ClientTypeCode);
            writer.Write(BindingCid);
        }
    }
}
