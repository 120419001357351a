namespace QuataNex.Common.Protocols.E117
{
    /// <summary>
    /// Stream positions of a PDU as read. Length counts from the first flag/length octet.
    /// </summary>
    public class PduOffsets
    {
        public PduFlags Flags { get; set; }
        public long LengthOffset { get; set; }
        public uint Length { get; set; }
        public long VectorOffset { get; set; }
        public long? DataOffset { get; set; }
    }
}
