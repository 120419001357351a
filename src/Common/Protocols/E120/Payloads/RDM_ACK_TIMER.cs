/*
 * Models the ACK_TIMER payload, one big-endian 16-bit estimated time at offset 0. The
 * parameterless constructor sizes two bytes directly; for example, raw 0x0019 reads as 25, which
 * is 2.5 seconds.
 */
namespace QuataNex.Common.Protocols.E120.Payloads
{
    [RdmAckPayload(
        Description = "Responder needs more time.",
        FormalName = "ACK_TIMER",
        HelpfulName = "Acknowledgement will follow",
        Max_PDL = 2,
        Min_PDL = 2,
        PageNumber = "27")]
    public class RDM_ACK_TIMER : RdmPayload
    {
        public RDM_ACK_TIMER(IBuffer packet) : base(packet) { }
        public RDM_ACK_TIMER() : base(2) { }
        [RdmField("Estimated Response Time", ToolTip = "in tenths of seconds")]
        public ushort EstimatedResponseTime
        {
            get
            { return this.GetUInt16(0); }
            set
            { this.SetUInt16(0, value); }
        }
    }
}
