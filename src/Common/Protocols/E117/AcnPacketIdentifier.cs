/*
 * Recognises the 12-byte identifier that both ACN packet readers require.
 */
using System.Linq;

namespace QuataNex.Common.Protocols.E117
{
    public static class AcnPacketIdentifier
    {
        /// <summary>
        /// "ASC-E1.17" padded with three NULs.
        /// </summary>
        public static readonly byte[] Identifier = { 0x41, 0x53, 0x43, 0x2D, 0x45, 0x31, 0x2E, 0x31, 0x37, 0x00, 0x00, 0x00 };

        public static bool IsAcnHeader(byte[] buffer)
        {
            // Returns false on null or short input rather than throwing; bytes past the twelfth
            // are ignored.
            return buffer != null && buffer.Length >= Identifier.Length && buffer.Take(Identifier.Length).SequenceEqual(Identifier);
        }
    }
}
