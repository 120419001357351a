using System;
using System.Linq;
using QuataNex.Common.Protocols.E120;
using QuataNex.Common.Protocols.E120.Payloads;

namespace QuataNex.Common.Protocols.E111
{
    /// <summary>
    /// This is presented in the DMX Buffer
    /// </summary>
    public class DmxPacket : IBufferINotify
    {
        /// <summary>
        /// DMX payload of up to 512 slots held in the shared buffer type.
        /// </summary>
        public DmxPacket(IBuffer packet) : base(packet) { }

        public DmxPacket() : base(512u) { }

        public DmxPacket(byte[] packet): base(packet) { }

        public IBuffer DMXPacket { get { return this; } }
    }

    /// <summary>
    /// Responsible for the Start Codes bytes in the DMX packet
    /// </summary>
    static public class PayloadFactory
    {
        /// <summary>
        /// Factory that decides on how to process the Start Code.
        /// </summary>
        static public IBuffer DMXFactory(byte StartCode, IBuffer Frame)
        {
            // Chooses the packet type by start code; any unlisted code is treated as plain DMX.
            switch (StartCode)
            {
                case E120.Constants.RDM_SC_RDM_STD:
                    return new RdmPacket(Frame);

                case 0xaa:
                    return new DISCOVERY_UNIQUE_BRANCH_RESPONSE(Frame.ToArray());

                // Both listed discovery codes are parsed as the same response type.
                case 0xfe:
                    return new DISCOVERY_UNIQUE_BRANCH_RESPONSE(Frame.ToArray());

                default:
                    return new DmxPacket(Frame);
            }
        }
    }
}
