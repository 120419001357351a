using System;

namespace QuataNex.Common.Protocols.E117
{
    /// <summary>
    /// The flag nibble of an ACN PDU. Length set means a 20-bit (3 octet) length field.
    /// </summary>
    [Flags]
    public enum PduFlags : byte
    {
        None = 0x00,
        Data = 0x10,
        Header = 0x20,
        Vector = 0x40,
        Length = 0x80,
    }
}
