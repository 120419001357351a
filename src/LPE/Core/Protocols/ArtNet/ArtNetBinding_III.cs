/*
 * Adds Net switch support to per-bind addressing. The constructor installs extended port
 * collections, and Net is reported from bits 8-14 of BindUniverse. Universes with Net bits set are
 * no longer rejected.
 */
using QuataNex.Common.Ethernet;
using QuataNex.LPE.Core.NetworkStacks;
using QuataNex.Common.Ticks;
using Newtonsoft.Json;
using QuataNex.LPE.Core.Protocols.ArtNet.Json;
using QuataNex.Common.Protocols.ArtNet;
using QuataNex.LPE.Core.NetworkStacks.UDP;
using QuataNex.Common.Ethernet;
using QuataNex.LPE.Core.Protocols.HTTP.WebServices;
using QuataNex.Common.Protocols.E120;
using QuataNex.Common.Protocols.E131;
using System.Net.NetworkInformation;
namespace QuataNex.LPE.Core.Protocols.ArtNet
{
	public class ArtNetBinding_III: ArtNetBinding_II
	{

		public ArtNetBinding_III(VirtualArtNetNode node, byte bindIndex = 0) : base(node, bindIndex)
		{
			// These assignments run after the base constructors, so they replace the default
			// collections built there.
			OutputPorts = ArtNetPortOutputExtended.DefaultCollection(this);
			InputPorts = ArtNetPortInputExtended.DefaultCollection(this);
		}


		public override byte NetSwitch
		{
			get
			{
				// Takes bits 8-14 of BindUniverse, so 0x0310 gives Net 3.
				return (byte)((BindUniverse & 0x7F00) >> 8);
			}
		}

		public override bool HasUniverse(ushort universe)
		{
			// Net bits now take part in the match, so 0x0315 matches BindUniverse 0x0310 when an
			// implemented port reports 5.
			if ((universe & 0x7FF0) == BindUniverse)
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
	}
}
