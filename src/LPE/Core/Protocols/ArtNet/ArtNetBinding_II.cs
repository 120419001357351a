/*
 * Gives each bind its own address. The IP and MAC are looked up on the node by BindIndex, instead
 * of using the node-wide address and the first stack's MAC as the base binding does. Universe
 * matching is inherited unchanged.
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
	public class ArtNetBinding_II: ArtNetBinding_I
	{

		public ArtNetBinding_II(VirtualArtNetNode node, byte bindIndex = 0) : base(node, bindIndex)
		{
			
		}

		public override IPv4Address BindingAddress
		{
			get
			{
				// The node resolves the address per BindIndex, so each bind reports its own IP in
				// ArtPollReply and in web markers.
				return Node.GetIPv4Address(BindIndex);
			}
			
		}

		public override PhysicalAddress BindMac
		{
			get
			{
				// The MAC also follows BindIndex and is used as the source MAC for RDM replies and
				// TOD broadcasts.
				return Node.GetMAC(BindIndex);				
			}
			
		}

	}




}
