/*
 * Gives output ports extended addressing, where the universe is a 15-bit value made of Net/SubNet
 * bits and a low 4-bit universe nibble. Each setter replaces one part, keeps the other and then
 * raises UniverseChanged with the old and new values. The port can be built only on III, IV and
 * IV_Plus bindings.
 */
namespace QuataNex.LPE.Core.Protocols.ArtNet
{
    using QuataNex.Common.Protocols.ArtNet;
    using System;

    public class ArtNetPortOutputExtended : ArtNetPortOutput
    {
        public ArtNetPortOutputExtended(VirtualArtNetBinding binding, byte index)
            : base(binding, index)
        {
            if (binding.GetType() != typeof(ArtNetBinding_IV)
                && binding.GetType() != typeof(ArtNetBinding_III)
                && binding.GetType() != typeof(ArtNetBinding_IV_Plus))
            {
                throw new ArgumentException("Can not create an extended port for this type of binding");
            }
        }

        #region Extended port

        /// <summary>
        /// Selects bits 4 to 14, the Net/SubNet part. Bits 0 to 3 are the universe nibble, and bit
        /// 15 is always cleared.
        /// </summary>
        private const ushort NetSubMask = 0b0111111111110000;

        internal override void SetUpperUniverse(ushort universe)
        {
            var oldUniverse = Universe;
            // Example: with Universe 0x0123 and an argument of 0x4567, the result is (0x4567 &
            // 0x7FF0) + 0x3 = 0x4563.
            Universe = (ushort)((universe & NetSubMask) + (Universe & 0x0F));

            UniverseChanged(oldUniverse, Universe);
        }

        public override void SetUniverse(byte universe)
        {
            var oldUniverse = Universe;
            // Since the argument is a byte, only its low 4 bits survive the inverted mask. With
            // Universe 0x4563, an argument of 0x1A gives 0x4560 + 0xA = 0x456A.
            Universe = (ushort)((Universe & NetSubMask) + (universe & ~NetSubMask));

            UniverseChanged(oldUniverse, Universe);
        }

        public override bool SupportExtendedAddressing => true;


        public static new PortCollection<ArtNetPortOutput> DefaultCollection(VirtualArtNetBinding binding)
        {
            return new PortCollection<ArtNetPortOutput>()
            {
                Port1 = new ArtNetPortOutputExtended(binding, 0),
                Port2 = new ArtNetPortOutputExtended(binding, 1),
                Port3 = new ArtNetPortOutputExtended(binding, 2),
                Port4 = new ArtNetPortOutputExtended(binding, 3)
            };
        }

        #endregion

    }
}
