/*
 * Same as the sACN binding except for its output ports. After the base constructors have run, they
 * are replaced by the Plus variant, while the input ports stay the extended collection.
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
using System.ComponentModel.DataAnnotations;

namespace QuataNex.LPE.Core.Protocols.ArtNet
{
	public class ArtNetBinding_IV_Plus:ArtNetBinding_IV
	{

		public ArtNetBinding_IV_Plus(VirtualArtNetNode node, byte bindIndex = 0) :base(node, bindIndex)
		{
			// Runs last in the constructor chain, so the ArtNetPortOutputAcn collection built by
			// the base is discarded.
			OutputPorts = ArtNetPortOutputPlus.DefaultCollection(this);
		}



	}


}
