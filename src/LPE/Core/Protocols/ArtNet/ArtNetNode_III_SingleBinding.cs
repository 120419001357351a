using Newtonsoft.Json;
using QuataNex.Common;
using QuataNex.Common.Ethernet;
using QuataNex.Common.Protocols;
using QuataNex.Common.Protocols.ArtNet;
using QuataNex.LPE.Core.NetworkStacks.UDP;
using System;

namespace QuataNex.LPE.Core.Protocols.ArtNet
{

    /// <summary>
    /// Implementation of Art-Net 3 device
    /// </summary>
    public class ArtNetNode_III_SingleBinding : ArtNetNode_II_SingleBinding
    {

        /// <summary>
        /// Single binding declared with Art-Net version III in public.
        /// Declared here with correct type as it is used in this class extensively for advanced features
        /// </summary>
        protected ArtNetBinding_III binding = null;

        /// <summary>
        /// Create a new Art-Net 3 node.
        /// Note that the only difference bewteen version II and version III is the inclusion of support for RDM
        /// </summary>
        /// <param name="ESTA">ESTA Code</param>
        /// <param name="OEM">OEM Code</param>
        /// <param name="supportWebPageConfig">Indicates to the library wether or not to show Configuration web pages</param>
        public ArtNetNode_III_SingleBinding(ushort ESTA, ushort OEM, bool supportWebPageConfig = false) : base(ESTA, OEM, supportWebPageConfig)
        { }


        /// <summary>
        /// Setup Art-Net bindings
        /// </summary>
        protected override void SetupBindings()
        {
            // The null check makes a second call throw, so the node keeps the single binding
            // created the first time and never swaps it for a new one.
            if (binding != null) { throw new Exception("Setup bindings can not be run twice"); }
            // Exactly one binding is accepted, so BindingCount must be 1 before bindings are set
            // up.
            if (BindingCount != 1) { throw new Exception("Must only have 1 binding for an Art-Net 2 single bound node"); }

            // The binding is created with index 0, which is why SetupPort and
            // BindPortToOutputDevice accept only bind index 0.
            binding = new ArtNetBinding_III(this, 0);
            // The base array holds the same object as the typed field, so code that walks the base
            // bindings and code in this class see the same state.
            bindings = new VirtualArtNetBinding[] { binding };
        }

        /// <summary>
        /// Process an ArtDmx packet
        /// </summary>
        /// <param name="dmx">The ArtDmx packet</param>
        /// <param name="e"></param>
        protected override void RxArtDMX(ref ArtNetPacket dmx, ReceivedUdpPacket e)
        {
            // The cast throws InvalidCastException if a packet that is not ArtDmx is routed here.
            ArtNet_ArtDmx dmxPacket = (ArtNet_ArtDmx)dmx;

            // Only process universe/subuniverse combination that we have setup
            if (!binding.HasUniverse(CalculateUniverse(dmxPacket.Net, dmxPacket.SubUni)))
            {
                // Data for universes this binding does not carry is dropped without any reply or
                // log.
                return;
            }

            // The packet is passed by reference, so any change the binding makes to it stays
            // visible to the caller.
            binding.RxArtDMX(ref dmxPacket, e);
        }




        /// <summary>
        /// Send reply to Art-Poll packet
        /// </summary>
        protected override void SendArtPollReplyNow()
        {

            // The counter is increased before the reply is built, so the reply should carry the
            // updated count.
            IncrementPollReplyCounter();

            // Optional - Send diagnostics messages in response to Art-Poll as well as in-line with Art-Poll rate
            SetNodeReport(null);

            // This list is not written to or passed on anywhere below.
            System.Collections.Generic.List<Byte> extensions = new System.Collections.Generic.List<byte>();

            // One broadcast reply is sent to the subnet broadcast address on port 6454, the
            // Art-Net UDP port, for both source and destination.
            QueueTxPacket(
                new TransmitUdpPacket()
                {
                    SrcMac = DefaultNetworkStack.MAC,
                    DstMac = Helper.BroadcastMac,
                    DstIP = IPAddress.GetBroadcastAddress(DefaultNetworkStack.IPv4SubnetMask),
                    SrcIP = IPAddress,
                    SrcPort = Constants.ARTNET_PORT,
                    DstPort = Constants.ARTNET_PORT,
                    Payload = EthernetBinaryWriter.ToArray(binding.BuildArtPollReply())
                },
                Constants.OpCodes.OpPollReply, 0);
        }


        /// <summary>
        /// Configure bindings and port as per make of node.
        /// BindIndex must be 0 for single bind nodes
        /// </summary>
        /// <param name="portId">Port index</param>
        /// <param name="universe">Universe device will map to</param>
        /// <param name="implemented">Is the port implemented or not</param>
        /// <param name="output">Is the port an output or not</param>
        /// <param name="bindIndex">For devices that support multi-binding. Port 0 of the primary binding.</param>
        public override void SetupPort(byte portId, ushort universe = 0, bool implemented = true, bool output = true, byte bindIndex = 0)
        {

            // Any non-zero bind index is rejected, because the single binding was created with
            // index 0.
            if (bindIndex > 0)
            {
                throw new ArgumentException("Bind is not supported by single Art-Net 2 nodes");
            }

            VirtualArtNetPort port;
            // Input and output ports are looked up separately, so the same portId can point to two
            // different port objects.
            if (output == false)
            {
                port = binding.GetInputPort(portId);
            }
            else
            {
                port = binding.GetOutputPort(portId);
            }

            // The port is always implemented, whatever value is passed in "implemented".
            port.Implement();
            // The universe is cut to a byte for the port, so only the low 8 bits are kept. For
            // example 0x0123 becomes 0x23, while the binding gets the full 0x0123.
            port.SetUniverse((byte)universe);
            binding.SetUniverse(universe);

        }

        /// <summary>
        /// Bind a port on this device to an output device
        /// </summary>
        /// <param name="portIndex">Port index</param>
        /// <param name="device">Output device</param>
        /// <param name="output">Wether the port is an output or not</param>
        /// <param name="bindIndex">The binding to configure the port in</param>
        /// <param name="devicePort">The port on the device to output to (some nodes, TORVATIA with multi port outgoing adaptor)</param>
        public override void BindPortToOutputDevice(byte portIndex, IUSBDMXGateway device, bool output = true, byte bindIndex = 0, int devicePort = 0)
        {
            // Only bind index 0 is accepted, which matches the index the single binding was
            // created with.
            if (bindIndex == 0)
            {
                // The output port is fetched twice, so the device and the device port must both
                // land on the same port object.
                binding.GetOutputPort(portIndex).OutputDevice = device;
                binding.GetOutputPort(portIndex).OutputDevicePort = devicePort;
            }
            else
            {
                throw new ArgumentException("Bind is not supported by single Art-Net 3 nodes");
            }
        }

        /// <summary>
        /// Get an Art-Net Binding
        /// </summary>
        /// <param name="BindIndex">Binding Index (0 for primary or single bind nodes, 1 for the first multi bind, etc.)</param>
        /// <returns>The requested binding or an exception is thrown</returns>
        public override VirtualArtNetBinding GetBinding(byte BindIndex)
        {
            // Indexes 0 and 1 both return the same single binding, so callers that count from 0
            // and callers that count from 1 both work.
            if (BindIndex == 0 || BindIndex == 1) { return binding; }
            throw new ArgumentException("Bind Index must be 0 or 1 for an Art-Net 3 single bind node");
        }


        /// <summary>
        /// Provides access to the serialization engine
        /// </summary>
        /// <remarks>This propery name must remain named "Binding", thus the
        ///          override from the base in order to change the type</remarks>
        [JsonProperty]
        new ArtNetBinding_III Binding
        {
            // The JSON serializer writes this property under the name "Binding", so renaming it
            // changes the serialized form.
            get
            {
                return binding;
            }
        }


        /// <summary>
        /// Indicate if the protocol supports Art-Net III or not
        /// </summary>
        public override bool SupportArtNetIII
        {
            get
            {
                return true;
            }
        }
    }
}
