/*
 * Adds sACN reception to a bind. Output ports become the sACN-aware kind, and SwVideoValue doubles
 * as the sACN priority, defaulting to 100. Received DMP data goes to every output port whose
 * Universe equals the packet's universe.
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
	public class ArtNetBinding_IV:ArtNetBinding_III
	{
		public ArtNetBinding_IV(VirtualArtNetNode node, byte bindIndex = 0) : base(node, bindIndex)
		{
			OutputPorts = ArtNetPortOutputAcn.DefaultCollection(this);
			InputPorts = ArtNetPortInputExtended.DefaultCollection(this);
			// This value is shown through sAcnPriority and also appears as SwVideo in
			// ArtPollReply.
			SwVideoValue = 100;
		}

		public byte sAcnPriority { get { return SwVideoValue; } set { SwVideoValue = value; } }
		public virtual void RxSAcnDMP(sAcnPacket sACN, ReceivedUdpPacket e)
		{
			// foreach casts each element to ArtNetPortOutputAcn, so every non-null element must be
			// that type.
			foreach (ArtNetPortOutputAcn port in OutputPorts)
			{
				if (port != null)
				{
					if (port.Universe == sACN.Pdu.Universe)
					{
						// Hands over the property values with the packet's sender CID and
						// priority, plus whether it arrived as broadcast or multicast.
						port.IncomingDMP(sACN.Pdu.DMPLayer.PropertyValues, sACN.Root.SenderCid, sACN.Pdu.Priority, e.IsBroadcast, e.IsMulticast);
					}
				}
			}

		}
	}

}
