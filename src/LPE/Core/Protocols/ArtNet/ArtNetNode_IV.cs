using QuataNex.Common;
using QuataNex.Common.Ethernet;
using QuataNex.Common.Protocols;
using QuataNex.Common.Protocols.ArtNet;
using QuataNex.LPE.Core.NetworkStacks;
using QuataNex.LPE.Core.NetworkStacks.UDP;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;

namespace QuataNex.LPE.Core.Protocols.ArtNet
{

    /// <summary>
    /// Full implementation of Art-Net 4 server
    /// </summary>
    public class ArtNetNode_IV : VirtualArtNetNode, IArtNetNode_II
    {

        /// <summary>
        /// Bindings of this node, keyed by bind index (starting at 1)
        /// </summary>
        protected Dictionary<int, ArtNetBinding_IV> bindings;

        /// <summary>
        /// Binding storage
        /// </summary>
        protected VirtualArtNetBinding _bindings;

        /// <summary>
        /// Constructor for the device
        /// </summary>
        /// <param name="ESTA">ESTA code allocated by http://tsp.esta.org/tsp/working_groups/CP/mfctrIDs.php </param>
        /// <param name="OEM">Self-declared OEM code</param>
        /// <param name="bindings">Number of binds supported</param>
        /// <param name="_mac">MAC address to use. Leave null to randomly generate it.</param>
        /// <param name="supportWebPageConfig">Indicates to the library wether or not to show Configuration web pages</param>
        public ArtNetNode_IV(ushort ESTA, ushort OEM, byte bindings = 1, bool supportWebPageConfig = false, PhysicalAddress _mac = null) : base(ESTA, OEM, bindings, _mac, supportWebPageConfig)
        { }

        /// <summary>
        /// Not in use
        /// </summary>
        /// <param name="bindingCount"></param>
        protected override void PreBindingSetup(int bindingCount)
        {}

        /// <summary>
        /// Setup Art-Net bindings (override from Art-Net 3 to use newer type of Art-Net 4 binding)
        /// </summary>
        protected override void SetupBindings()
        {
            // The null check makes a second call throw, so existing bindings are never replaced.
            if (bindings != null) { throw new Exception("Setup bindings can not be run twice"); }

            bindings = new Dictionary<int, ArtNetBinding_IV>();
            // The loop counter is a byte, so BindingCount is expected to stay below 255 for the
            // loop to end.
            for (byte i = 1; i < BindingCount + 1; i++)
            {
                // Keys start at 1, so bind index 0 has to be mapped to 1 by callers before looking
                // up a binding.
                bindings.Add(i, new ArtNetBinding_IV(this, i));
            }
            // Bindings holds the same objects as the dictionary, in insertion order.
            Bindings = bindings.Values.ToArray();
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

        /// <summary>
        /// Indicate if the protocol supports Art-Net IV or not
        /// </summary>
        public override bool SupportArtNetIV
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Defines if the protoocl supports multiple binds or not
        /// </summary>
        public override bool SupportBindings
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// All bindings share a single network stack
        /// </summary>
        protected override bool HasNetworkStackPerBinding
        {
            get
            {
                return false;
            }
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

            // For each binding, check if the universe is mapped in. Only 1 to many or many to many mappings are supported for this version
            foreach (ArtNetBinding_IV binding in bindings.Values)
            {
                // One universe can feed several bindings, and each binding that carries it gets
                // the same packet.
                if (!binding.HasUniverse(CalculateUniverse(dmxPacket.Net, dmxPacket.SubUni)))
                {
                    continue;
                }
                binding.RxArtDMX(ref dmxPacket, e);
            }
        }




        /// <summary>
        /// Send reply to Art-Poll packet
        /// </summary>
        protected override void SendArtPollReplyNow()
        {
            // The counter is increased once per poll, however many replies are sent.
            IncrementPollReplyCounter();

            // Optional - Send diagnostics messages in response to Art-Poll as well as in-line with Art-Poll rate
            SetNodeReport(null);

            // This list is not used below.
            System.Collections.Generic.List<Byte> extensions = new System.Collections.Generic.List<byte>();

            // One broadcast reply is sent per binding, on the Art-Net port 6454.
            foreach (var binding in bindings.Values)
            {
                QueueTxPacket(
                    new TransmitUdpPacket()
                    {
                        SrcMac = GetMAC(0),
                        DstMac = Helper.BroadcastMac,
                        DstIP = IPAddressExtensions.GetBroadcastAddress(IPAddress, _NetworkStacks[0].IPv4SubnetMask),
                        SrcIP = IPAddress,
                        SrcPort = Constants.ARTNET_PORT,
                        DstPort = Constants.ARTNET_PORT,
                        Payload = EthernetBinaryWriter.ToArray(binding.BuildArtPollReply())
                    },
                    Constants.OpCodes.OpPollReply, 0);
            }
        }


        /// <summary>
        /// Process an ArtAddress packet
        /// </summary>
        /// <param name="address">The ArtNetPacket packet</param>
        /// <param name="packet">The deserialized packet</param>
        /// <param name="binding">Which Binding was effected by this command</param>
        protected override void ProcessArtAddressCommands(ref ArtNetPacket address, ref ArtNet_ArtAddress packet, VirtualArtNetBinding binding)
        {
            // Each protocol-select command casts the port to ArtNetPortOutputAcn, so that port
            // must be of that type or the cast throws.
            switch ((Constants.NodeConfigurationCommands)packet.Command)
            {
                case Constants.NodeConfigurationCommands.AcArtNetSel0:
                    ((ArtNetPortOutputAcn)binding.GetOutputPort(0)).SetOutputToArtNet();
                    Log.Info("Output port 0 protocol set to Art-Net");
                    break;
                case Constants.NodeConfigurationCommands.AcArtNetSel1:
                    ((ArtNetPortOutputAcn)binding.GetOutputPort(1)).SetOutputToArtNet();
                    Log.Info("Output port 1 protocol set to Art-Net");
                    break;
                case Constants.NodeConfigurationCommands.AcArtNetSel2:
                    ((ArtNetPortOutputAcn)binding.GetOutputPort(2)).SetOutputToArtNet();
                    Log.Info("Output port 2 protocol set to Art-Net");
                    break;
                case Constants.NodeConfigurationCommands.AcArtNetSel3:
                    ((ArtNetPortOutputAcn)binding.GetOutputPort(3)).SetOutputToArtNet();
                    Log.Info("Output port 3 protocol set to Art-Net");
                    break;
                case Constants.NodeConfigurationCommands.AcAcnSel0:
                    ((ArtNetPortOutputAcn)binding.GetOutputPort(0)).SetOutputToAcn();
                    Log.Info("Output port 0 protocol set to sACN");
                    break;
                case Constants.NodeConfigurationCommands.AcAcnSel1:
                    ((ArtNetPortOutputAcn)binding.GetOutputPort(1)).SetOutputToAcn();
                    Log.Info("Output port 1 protocol set to sACN");
                    break;
                case Constants.NodeConfigurationCommands.AcAcnSel2:
                    ((ArtNetPortOutputAcn)binding.GetOutputPort(2)).SetOutputToAcn();
                    Log.Info("Output port 2 protocol set to sACN");
                    break;
                case Constants.NodeConfigurationCommands.AcAcnSel3:
                    ((ArtNetPortOutputAcn)binding.GetOutputPort(3)).SetOutputToAcn();
                    Log.Info("Output port 3 protocol set to sACN");
                    break;
                // Commands not handled here go to VirtualArtNetNode.
                default:
                    base.ProcessArtAddressCommands(ref address, ref packet, binding);
                    break;
            }
        }

        /// <summary>
        /// Process an ArtAddress packet
        /// </summary>
        /// <param name="address">The ArtNetPacket packet</param>
        /// <param name="packet">The deserialized packet</param>
        /// <param name="binding">Which Binding was effected by this command</param>
        /// <param name="diagnosticNote">A stringbuiler that is pre-populated with any issues generated by this packet by generic code. The string is output alongside the software version.</param>
        protected override void ProcessArtAddressSwVideo(ref ArtNetPacket address, ref ArtNet_ArtAddress packet, VirtualArtNetBinding binding, StringBuilder diagnosticNote)
        {
            // Bindings that are not Art-Net 4 are ignored without any message.
            if (binding is ArtNetBinding_IV bindingIv)
            {
                // Priorities from 0 to 200 are stored. 255 leaves the current value unchanged. Any
                // other value is rejected and a diagnostic note is added.
                if (packet.AcnPriority >= 0 && packet.AcnPriority <= 200)
                {
                    bindingIv.sAcnPriority = packet.AcnPriority;

                }
                else
                {
                    if (packet.AcnPriority == 255)
                    {
                        //this indicates that the priority is not to be changed.
                        return;
                    }
                    else
                    {
                        //this packet should be rejected. log this fact and set a diagnostic
                        Log.Warn($"AcnPriority field was set to an invalid value: {packet.AcnPriority}. Value must be between 0 and 200");
                        diagnosticNote.Append("AcnPriority field is invalid");
                        return;
                    }
                }
            }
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
            // Index 0 means the first binding, because the dictionary keys start at 1.
            if (bindIndex == 0) { bindIndex = 1; }

            // An index above BindingCount throws KeyNotFoundException.
            var binding = bindings[bindIndex];

            VirtualArtNetPort port;
            if (output == true)
            {
                port = binding.GetOutputPort(portId);
            }
            else
            {
                port = binding.GetInputPort(portId);

            }

            // The port is always implemented, whatever value is passed in "implemented".
            port.Implement();
            // Only the low 8 bits are kept for the port, while the binding gets the full 16-bit
            // universe.
            port.SetUniverse((byte)universe);
            binding.SetUniverse(universe);
        }

        /// <summary>
        /// Bind a port on this device to an output device
        /// </summary>
        /// <param name="Art_Net_Port">Port index</param>
        /// <param name="device">Output device</param>
        /// <param name="Output">Wether the port is an output or not</param>
        /// <param name="BindIndex">The binding to configure the port in</param>
        /// <param name="devicePort">The port on the device to output to (some nodes, TORVATIA with multi port outgoing adaptor)</param>
        public override void BindPortToOutputDevice(byte Art_Net_Port, IUSBDMXGateway device, bool Output = true, byte BindIndex = 0, int devicePort = 0)
        {
            // Index 0 is mapped to key 1 so that callers written for single-bind nodes still work.
            if (BindIndex == 0)
            {
                BindIndex = 1; //start from the first bind instead
            }
            ArtNetBinding_IV binding = bindings[BindIndex];

            binding.GetOutputPort(Art_Net_Port).OutputDevice = device;
            binding.GetOutputPort(Art_Net_Port).OutputDevicePort = devicePort;
        }


        /// <summary>
        /// Get an Art-Net Binding
        /// </summary>
        /// <param name="BindIndex">Binding Index (0 for primary or single bind nodes, 1 for the first multi bind, etc.)</param>
        /// <returns>The requested binding or an exception is thrown</returns>
        public override VirtualArtNetBinding GetBinding(byte BindIndex)
        {
            // Index 0 maps to the first binding, and an unknown index throws KeyNotFoundException.
            if (BindIndex == 0) { return bindings[1]; } //handle for legacy and passive mode
            return bindings[BindIndex];
        }


        /// <summary>
        /// Get all Art-Net Bindings
        /// </summary>
        /// <returns>List of all Art-Net bindings requested</returns>
        public override VirtualArtNetBinding[] GetBindings()
        {
            return Bindings;
        }


        /// <summary>
        /// Provides access to the serialization engine
        /// </summary>
        public ArtNetBinding_IV[] Bindings { get; protected set; }

        /// <summary>
        /// Indicates if code needs to display actievx / web dialogs etc. or not.
        /// </summary>
        public bool SupportWebPageConfig
        {
            get
            {
                return StatusCodeStorage.WebBrowserSupported;
            }
        }
        /// <summary>
        /// Every bind index returns the MAC of the first network stack, because all bindings share
        /// one stack.
        /// </summary>
        public override PhysicalAddress GetMAC(byte bindIndex = 0)
        {
            return _NetworkStacks[0].MAC;
        }
        /// <summary>
        /// Each binding is ticked once per call, in the order of the Bindings array.
        /// </summary>
        protected override void ProcessBindings(long tick)
        {
            foreach (ArtNetBinding_IV binding in Bindings)
            {
                binding.Tick(tick);
            }
        }

    }


}
