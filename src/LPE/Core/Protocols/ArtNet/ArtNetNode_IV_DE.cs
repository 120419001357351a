using QuataNex.Common;
using QuataNex.Common.Ethernet;
using QuataNex.Common.Protocols;
using QuataNex.Common.Protocols.ArtNet;
using QuataNex.LPE.Core.NetworkStacks.UDP;
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;


namespace QuataNex.LPE.Core.Protocols.ArtNet
{

    /// <summary>
    /// Art-Net 4 node with distributed intelligence mode enabled
    /// </summary>
    public class ArtNetNode_IV_DE : ArtNetNode_IV_Plus
    {

        #region DISTRIBUTED_INTELLIGENCE_FEATURES

        /// <summary>
        /// This is where we unicast replies to
        /// </summary>
        protected IPv4Address ArtPollReplyUnicastAddress;

        /// <summary>
        /// The MAC address where we unicast our ArtPollReply to
        /// </summary>
        protected PhysicalAddress ArtPollReplyUnicastMACAddress;
        #endregion

        /// <summary>
        /// Constructor for the device
        /// </summary>
        /// <param name="ESTA">ESTA code allocated by http://tsp.esta.org/tsp/working_groups/CP/mfctrIDs.php </param>
        /// <param name="OEM">Self-declared OEM code</param>
        /// <param name="bindings">Number of binds supported</param>
        /// <param name="supportWebPageConfig">Indicates to the library wether or not to show Configuration web pages</param>
        /// <param name="canSquawk">Indicates if this node should handle unknown artfilter packets by spouting data about received packets.</param>
        /// <param name="_mac">MAC address to use. Leave null to randomly generate it.</param>
        public ArtNetNode_IV_DE(ushort ESTA, ushort OEM, byte bindings = 1, bool supportWebPageConfig = false, bool canSquawk = false, PhysicalAddress _mac = null) : base(ESTA, OEM, bindings, supportWebPageConfig, canSquawk, _mac)
        {}


        /// <summary>
        /// Process an ArtPoll packet
        /// </summary>
        /// <param name="artPoll">The ArtNet</param>
        /// <param name="e">UDP packet information (for segregating network stacks</param>
        protected override void RxArtPoll(ref ArtNetPacket artPoll, ReceivedUdpPacket e)
        {
            //generate the Unicast Response Address
            ArtPollReplyUnicastAddress = e.srcIPAddress;
            // The poll sender is remembered so that later replies go to it alone. A new poll from
            // someone else replaces the stored target.
            ArtPollReplyUnicastMACAddress = e.srcMacAddress;

            //call the base, which will move it on.
            base.RxArtPoll(ref artPoll, e);
        }

        /// <summary>
        /// Send reply to Art-Poll packet
        /// </summary>
        protected override void SendArtPollReplyNow()
        {
            // The counter is increased before the replies are built.
            IncrementPollReplyCounter();

            // Optional - Send diagnostics messages in response to Art-Poll as well as in-line with Art-Poll rate
            SetNodeReport(null);

            // This list is not used below.
            System.Collections.Generic.List<Byte> extensions = new List<byte>();

            //generate and send the packet.
            foreach (var binding in bindings.Values)
            {
                // One reply is sent per binding. Until any poll has been received the addresses
                // are null, so the reply falls back to broadcast.
                QueueTxPacket(
                    new TransmitUdpPacket()
                    {
                        SrcMac = GetMAC(0),
                        DstMac = ArtPollReplyUnicastMACAddress ?? Helper.BroadcastMac,
                        DstIP = ArtPollReplyUnicastAddress ?? IPAddressExtensions.GetBroadcastAddress(IPAddress, _NetworkStacks[0].IPv4SubnetMask),
                        SrcIP = IPAddress,
                        SrcPort = Constants.ARTNET_PORT,
                        DstPort = Constants.ARTNET_PORT,
                        Payload = EthernetBinaryWriter.ToArray(binding.BuildArtPollReply())
                    },
                    Constants.OpCodes.OpPollReply, 0);
            }
        }
    }
}
