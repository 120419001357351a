/*
 * Adds sACN as an alternative input to the extended output port. The acnEnabled setting decides
 * which of the two paths feeds the DMX buffers, and while sACN is on, the port holds a
 * subscription to the multicast group of its current universe. Switching protocol or universe
 * moves that subscription, and a protocol switch also clears the buffer. The port can be built
 * only on IV and IV_Plus bindings.
 */
namespace QuataNex.LPE.Core.Protocols.ArtNet
{
    using QuataNex.Common.Ethernet;
    using QuataNex.Common.Protocols.ArtNet;
    using System;
    using QuataNex.LPE.Core.Protocols.DMX;
    using Newtonsoft.Json;
    using Constants = QuataNex.Common.Protocols.E131.Constants;
    using OutputStatusFlags = QuataNex.Common.Protocols.ArtNet.Constants.OutputStatusFlags;

    public class ArtNetPortOutputAcn : ArtNetPortOutputExtended
    {
        public ArtNetPortOutputAcn(VirtualArtNetBinding binding, byte index)
            : base(binding, index)
        {
            // Exact type comparison, so classes derived from these bindings are rejected too.
            if (binding.GetType() != typeof(ArtNetBinding_IV) && binding.GetType() != typeof(ArtNetBinding_IV_Plus))
            {
                throw new ArgumentException("Can not create an sACN port for this type of binding");
            }
            // Subscribing here lets the multicast membership follow universe changes made through
            // the extended-address setters.
            OnUniverseChanged += sACNUniverseChanged;

        }

        /// <summary>
        /// Leaves the old universe's group and joins the new one, but only while sACN is the active
        /// input and the universe really changed.
        /// </summary>
        private void sACNUniverseChanged(ushort oldUniverse, ushort newUniverse)
        {
            if (oldUniverse == newUniverse)
            {
                return;
            }

            if (OutputAcn)
            {
                Binding.GetNetworkStack().UnsubscribeToMulticastAddress(Constants.GetGroupAddressForUniverse(oldUniverse));
                Binding.GetNetworkStack().SubscribeToMulticastAddress(Constants.GetGroupAddressForUniverse(newUniverse));
            }
        }
        #region Extended port

        /// <summary>
        /// Serialised as "acnEnabled". True means input comes from sACN and ArtDMX is ignored.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include, PropertyName = "acnEnabled")]
        private bool OutputProtocol { get; set; }

        public virtual bool OutputAcn => OutputProtocol;

        /// <summary>
        /// Calling it again does nothing. It joins the group for the current Universe and clears
        /// the buffer so Art-Net data does not linger into sACN output.
        /// </summary>
        public void SetOutputToAcn()
        {
            if (OutputProtocol)
            {
                return;
            }

            OutputProtocol = true;
            Binding.GetNetworkStack().SubscribeToMulticastAddress(Constants.GetGroupAddressForUniverse(Universe));
            DMX.ClearBuffer();
        }


        /// <summary>
        /// The reverse of SetOutputToAcn: it leaves the current universe's group and clears the
        /// buffer, and does nothing when Art-Net is already the input.
        /// </summary>
        public void SetOutputToArtNet()
        {
            if (!OutputProtocol)
            {
                return;
            }

            OutputProtocol = false;
            Binding.GetNetworkStack().UnsubscribeToMulticastAddress(Constants.GetGroupAddressForUniverse(Universe));
            DMX.ClearBuffer();
        }


        public override string Direction => OutputAcn ? "Output sACN" : "Output Art-Net";


        /// <summary>
        /// ArtDMX is taken only while the port is in Art-Net mode.
        /// </summary>
        public override void IncomingArtDMX(byte[] data, IPv4Address srcAddress, IPv4Address dstAddress)
        {
            if (!OutputProtocol)
            {
                base.IncomingArtDMX(data, srcAddress, dstAddress);
            }
        }

        /// <summary>
        /// Taken only in sACN mode and for up to 513 bytes, one more than the ArtDMX limit. The
        /// data is tagged as sACN and keyed by the source CID with the sender's priority, and the
        /// broadcast and multicast hints come from the caller.
        /// </summary>
        public virtual void IncomingDMP(byte[] data, Guid SourceCID, byte Priority, bool broadcast = false, bool multicast = true)
        {
            if (OutputProtocol && data.Length <= 513)
            {
                DMX.ReceiveDmx(data, SourceCID, true, broadcast, multicast, Priority);
                HasReceivedDmx = true;
            }
        }

        public override OutputStatusFlags GetStatus()
        {
            // Adds the SACN bit to the base DATA, MERGING and LTP bits when sACN is the input.
            var flags = base.GetStatus();
            if (OutputAcn)
            {
                flags |= OutputStatusFlags.SACN;
            }
            return flags;
        }


        public static new PortCollection<ArtNetPortOutput> DefaultCollection(VirtualArtNetBinding binding)
        {
            return new PortCollection<ArtNetPortOutput>()
            {
                Port1 = new ArtNetPortOutputAcn(binding, 0),
                Port2 = new ArtNetPortOutputAcn(binding, 1),
                Port3 = new ArtNetPortOutputAcn(binding, 2),
                Port4 = new ArtNetPortOutputAcn(binding, 3)
            };
        }

        #endregion

    }
}
