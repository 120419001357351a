/*
 * Decides whether this bind serves a universe, and refuses any universe that has Net bits set. It
 * then matches the Sub-Net against BindUniverse and the low nibble against each cached implemented
 * port. The byte overloads pack their arguments and call the ushort version.
 */
using QuataNex.Common.Ethernet;
using QuataNex.Common.Protocols.E120;

namespace QuataNex.LPE.Core.Protocols.ArtNet
{
	public class ArtNetBinding_I:VirtualArtNetBinding
	{

		public ArtNetBinding_I(VirtualArtNetNode node):base(node)
		{

		}

		protected ArtNetBinding_I(VirtualArtNetNode node, byte bindIndex):base(node, bindIndex)
		{

		}

		public override bool HasUniverse(ushort universe)
		{
			// Any bit in 0x7F00 means a non-zero Net, so 0x0103 returns false here.
			if((universe & 0x7F00) > 0)
			{
				return false;
			}

			// 0x0013 matches when BindUniverse is 0x0010 and an implemented port reports 3.
			if((universe & 0x7FF0) == BindUniverse)
			{
				foreach (VirtualArtNetPort port in GetAllImplmentedPorts())
				{
					if (port.GetUniverse() == (universe & 0xF))
					{
						return true;
					}
				}
			}

			return false;

		}

		public override bool HasUniverse(byte net, byte subUniverse)
		{
			return HasUniverse(VirtualArtNetNode.CalculateUniverse(net, subUniverse));
		}

		public override bool HasUniverse(byte net, byte sub, byte universe)
		{
			// Moves sub into the high nibble, so sub 2 and universe 5 give 0x25 before net is
			// combined.
			byte sua = sub;
			sua <<= 4;
			sua += (byte)(universe & 0xF);
			return HasUniverse(VirtualArtNetNode.CalculateUniverse(net, sua));
		}

		
	}
}
