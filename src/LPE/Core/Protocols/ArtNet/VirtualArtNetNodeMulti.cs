/*
 * Emulates an Art-Net node that exposes several bindings, each with its own virtual IPv4 network
 * stack, MAC and IP address. Setup derives the extra stacks from the default stack's MAC. The
 * public getters map 1-based binding numbers onto the 0-based stack array, treating 0 and 1 as the
 * first stack. Incoming ArtDmx packets go to every binding that serves the packet's universe,
 * while poll replies are broadcast once per binding from that binding's stack. ArtIpProg packets
 * are matched to a binding by destination IP and can reprogram one stack or, when aimed at the
 * first binding, every stack together; each is answered with an ArtIpProgReply and a new poll
 * reply.
 */
namespace QuataNex.LPE.Core.Protocols.ArtNet
{
    using QuataNex.Common;
    using QuataNex.Common.Ethernet;
    using QuataNex.Common.Protocols;
    using QuataNex.Common.Protocols.ArtNet;
    using static QuataNex.Common.Protocols.ArtNet.Constants;
    using QuataNex.LPE.Core.NetworkStacks;
    using QuataNex.LPE.Core.NetworkStacks.UDP;
    using System;
    using System.Net.NetworkInformation;
    using System.Text;

    /// <summary>
    /// Bindings are numbered from 1 to BindingCount, and binding n uses _NetworkStacks[n - 1] in
    /// every loop below; keep that pairing when changing any member.
    /// </summary>
    public abstract class VirtualArtNetNodeMulti : VirtualArtNetNode, IArtNetNode_II
    {
        /// <summary>
        /// Passes the binding count and web-config flag straight to the base constructor; stacks
        /// for bindings after the first are built in PreBindingSetup.
        /// </summary>
        public VirtualArtNetNodeMulti(UInt16 ESTA, UInt16 OEM, byte bindingsCount = 1, bool supportWebPageConfig = false)
            : base(ESTA, OEM, bindingsCount, null, supportWebPageConfig)
        {
        }

        protected override void PreBindingSetup(int bindingsCount)
        {
            // Stack 0 is not created here; its MAC seeds the chain, so with three bindings and a
            // default MAC ending 0x10 the extra stacks get MACs ending 0x11 and 0x12.
            PhysicalAddress lastMac = DefaultNetworkStack.MAC;

            // Create the network stack for each of the other binds.
            for (byte bind = 1; bind < bindingsCount; bind++)
            {
                // Increment the base address by 1 for each binding.
                PhysicalAddress nextMac = Helper.Plus1(lastMac);
                this._NetworkStacks[bind] = new VirtualIPv4NetworkStack(this, nextMac, Log);
                this._NetworkStacks[bind].SetStaticIPAddress(ArtNetExtensions.GetDefaultArtNetIPAddress(nextMac, OEMCode),
                    new IPv4Address(new byte[] { 255, 0, 0, 0 }));
                // Every extra stack listens on 6454 and 5569 and feeds the shared OnPacketRx
                // handler, so that handler sees traffic from all of them.
                this._NetworkStacks[bind].UDPLayer.StartListening(OnPacketRx,
                    new UInt16[] { 6454, 5569 });
                // Carrying the last MAC forward makes the offsets cumulative instead of every
                // stack getting the default MAC plus one.
                lastMac = nextMac;
            }
        }

        public override PhysicalAddress GetMAC(byte bindIndex = 0)
        {
            // Binding numbers are 1-based while the stack array is 0-based; 0 is accepted as an
            // alias for binding 1, so 0 and 1 both return stack 0 and binding 2 returns stack 1.
            if (bindIndex > 0) 
                bindIndex--;
            return _NetworkStacks[bindIndex].MAC;
        }

        public override IPv4Address GetIPv4Address(byte bindIndex)
        {
            // Same mapping as GetMAC: 0 and 1 both resolve to the first stack.
            if (bindIndex > 0) 
                bindIndex--;
            return _NetworkStacks[bindIndex].IPv4Address;
        }

        public IPv4Address GetIPv4SubnetMask(byte bindIndex)
        {
            if (bindIndex > 0) 
                bindIndex--;
            return _NetworkStacks[bindIndex].IPv4SubnetMask;
        }

        public override VirtualIPv4NetworkStack GetNetworkStack(byte bindIndex)
        {
            // Same mapping as GetMAC, so GetNetworkStack(0) and GetNetworkStack(1) return the same
            // stack.
            if (bindIndex > 0) 
                bindIndex--;
            return _NetworkStacks[bindIndex];
        }

        public bool SupportWebPageConfig => StatusCodeStorage.WebBrowserSupported;

        protected override void RxArtDMX(ref ArtNetPacket dmx, ReceivedUdpPacket e)
        {
            ArtNet_ArtDmx dmxPacket = (ArtNet_ArtDmx)dmx;
            // Runs 1..BindingCount inclusive because bindings are numbered from 1.
            for (byte bind = 1; bind < this.BindingCount + 1; bind++)
            {
                // The universe is built from the packet's Net and SubUni fields, and every binding
                // that has it receives the packet, so two bindings on one universe both get it.
                if (GetBinding(bind).HasUniverse(VirtualArtNetNode.CalculateUniverse(net: dmxPacket.Net, subnetUniverse: dmxPacket.SubUni)))
                {
                    GetBinding(bind).RxArtDMX(ref dmxPacket, e);
                }
            }
        }

        public override void SetupPort(byte portId, UInt16 universe = 0, bool implemented = true, bool output = true,
            byte bindIndex = 0)
        {
            VirtualArtNetBinding binding = GetBinding(bindIndex);
            // The output flag decides which port list portId indexes; marking the port implemented
            // is what lets BindPortToOutputDevice attach a device later.
            VirtualArtNetPort port = (output ? binding.GetOutputPort(portId) : binding.GetInputPort(portId));
            port.Implement();
            port.SetUniverse((byte)universe);
            // Besides the port, the binding itself is given the universe value.
            binding.SetUniverse(universe);
        }

        protected override void SendArtPollReplyNow()
        {
            // The counter and node report are updated once per poll cycle, before any binding's
            // reply is built.
            IncrementPollReplyCounter();
            SetNodeReport();

            for (byte bind = 1; bind < this.BindingCount + 1; bind++)
            {
                byte bindIdx = (byte)(bind - 1);
                QueueTxPacket(new TransmitUdpPacket
                {
                    SrcMac = this._NetworkStacks[bindIdx].MAC,
                    DstMac = Helper.BroadcastMac,
                    DstIP = this._NetworkStacks[bindIdx].IPv4Address.GetBroadcastAddress(this._NetworkStacks[bindIdx].IPv4SubnetMask),
                    SrcIP = this._NetworkStacks[bindIdx].IPv4Address,
                    SrcPort = Constants.ARTNET_PORT,
                    DstPort = Constants.ARTNET_PORT,
                    Payload = this.GetBinding(bind).BuildArtPollReply().ToArray()
                }, OpCodes.OpPollReply, bind);
            }
        }

        protected override void ProcessBindings(long tick)
        {
            for (byte bind = 1; bind < this.BindingCount + 1; bind++)
            {
                // Every binding gets the same tick value, in binding order.
                this.GetBinding(bind).Tick(tick);
            }
        }

        /// <summary>
        /// Returns the 1-based number of the first binding whose stack IP equals ip, or 0 when none
        /// match; if only the second stack holds the address, the result is 2. Callers treat 0 as
        /// no binding.
        /// </summary>
        private byte GetBinding(IPv4Address ip)
        {
            int tempIdx = 0;
            for (byte bind = 1; bind <= this.BindingCount; bind++)
            {
                if (this._NetworkStacks[bind - 1].IPv4Address.Equals(ip))
                {
                    tempIdx = bind;
                    break;
                }
            }
            return (byte)tempIdx;
        }

        public override void BindPortToOutputDevice(byte portId, IUSBDMXGateway device, bool output = true, byte bindIndex = 0, int devicePort = 0)
        {
            VirtualArtNetBinding binding = GetBinding(bindIndex);
            VirtualArtNetPort port = (output ? binding.GetOutputPort(portId) : binding.GetInputPort(portId));
            // A port must first be implemented through SetupPort; otherwise this throws before the
            // device or device port is stored.
            if (!port.Implemented) throw new System.Exception("Can not assign an output to a port that hasn't be implemented");
            port.OutputDevice = device;
            port.OutputDevicePort = devicePort;
        }

        protected override void RxIpProg(ArtNetPacket artIpProg, ReceivedUdpPacket e)
        {
            ArtNet_ArtIpProg ipProg = (ArtNet_ArtIpProg)artIpProg;

            StringBuilder report = new StringBuilder();

            //Ignore any broadcasted packets of this type.
            if (e.dstIPAddress.IsBroadcastAddress(this.SubnetMask))
            {
                // The broadcast test uses the node-wide SubnetMask, not a per-binding mask; such
                // packets get a node report and a poll reply but no ArtIpProgReply.
                report.Append("Broadcast ArtIpProg packets are not allowed.");
                SetNodeReport(report.ToString());
                RequestSendArtPollReplyNow();
                return;
            }

            //Return the index of the packet based on the IP Address of the binding.
            byte bindIndex = GetBinding(e.dstIPAddress);

            // Without the PROGRAM flag nothing is changed, and control falls through to the reply,
            // which reports the addressed binding's current settings.
            if (ipProg.Command.HasFlag(IPProgCommandFlags.PROGRAM))
            {
                // A program request for an address that no binding owns is refused without an
                // ArtIpProgReply.
                if (bindIndex == 0)
                {
                    report.Append("Could not find bind for this IpProg packet");
                    SetNodeReport(report.ToString());
                    RequestSendArtPollReplyNow();
                    return;
                }
                if (ipProg.Command.HasFlag(IPProgCommandFlags.SetToDefault))
                {
                    IPv4Address defaultSubnetMask = new IPv4Address(new byte[] { 255, 0, 0, 0 });
                    IPv4Address defaultIp = null;
                    // Special case - update all to default if the first one is on default.
                    if (bindIndex == 1)
                    {
                        bool needToUpdate = false;
                        for (int i = 0; i < this.BindingCount; i++)
                        {
                            var stack = this._NetworkStacks[i];
                            defaultIp = this._NetworkStacks[i].MAC.GetDefaultArtNetIPAddress(this.OEMCode);
                            if (!stack.IPv4Address.Equals(defaultIp) || !stack.IPv4SubnetMask.Equals(defaultSubnetMask))
                            {
                                needToUpdate = true;
                                break;
                            }
                        }

                        if (needToUpdate)
                        {
                            Log.Info("Resetting all IP address for this device to their defaults.");
                            for (int i = 0; i < this.BindingCount; i++)
                            {
                                var stack = this._NetworkStacks[i];
                                defaultIp = this._NetworkStacks[i].MAC.GetDefaultArtNetIPAddress(this.OEMCode);
                                stack.SetStaticIPAddress(defaultIp, defaultSubnetMask);
                                Log.Info($"Updated IP address for binding {i + 1} to {defaultIp}, {defaultSubnetMask}.");
                            }
                        }
                    }
                    else
                    {
                        // For any other binding only its own stack is reset, and only if it is not
                        // already on its defaults.
                        var stack = this._NetworkStacks[bindIndex - 1];
                        defaultIp = stack.MAC.GetDefaultArtNetIPAddress(OEMCode);
                        if (!stack.IPv4Address.Equals(defaultIp) || !stack.IPv4SubnetMask.Equals(defaultSubnetMask))
                        {
                            stack.SetStaticIPAddress(defaultIp, defaultSubnetMask);
                            Log.Info($"Updated IP address for binding {bindIndex} to {defaultIp}, {defaultSubnetMask}.");
                        }
                    }
                }
                else
                {
                    // Only the SubnetMask and IPAddress flags count here; with neither set,
                    // needToUpdate stays false and no stack changes.
                    bool needToUpdate = false;
                    IPv4Address progIp = null;
                    IPv4Address progSubnetMask = null;

                    if (ipProg.Command.HasFlag(IPProgCommandFlags.SubnetMask))
                    {
                        needToUpdate = true;
                        progSubnetMask = ipProg.ProgSm;
                    }
                    if (ipProg.Command.HasFlag(IPProgCommandFlags.IPAddress))
                    {
                        needToUpdate = true;
                        progIp = ipProg.ProgIp;
                    }
                    if (needToUpdate)
                    {
                        if (bindIndex == 1)
                        {
                            Log.Info("Resetting all IP address for this device to their defaults.");

                            IPv4Address newIpAddress = progIp;
                            IPv4Address newSubnetMask = progSubnetMask;
                            for (int i = 0; i < this.BindingCount; i++)
                            {
                                var stack = this._NetworkStacks[i];
                                // When no IP was sent, newIpAddress is set back to null after each
                                // pass, so each stack keeps its own address.
                                if (newIpAddress == null)
                                {
                                    newIpAddress = stack.IPv4Address;
                                }
                                // The mask is chosen once, from the packet or else from the first
                                // stack, and is never reset, so every later stack gets that same
                                // mask.
                                if (newSubnetMask == null)
                                {
                                    newSubnetMask = stack.IPv4SubnetMask;
                                }

                                stack.SetStaticIPAddress(newIpAddress, newSubnetMask);
                                Log.Info($"Updated IP address for binding {i + 1} to {newIpAddress}, {newSubnetMask}.");

                                newIpAddress = progIp != null ? newIpAddress.Plus(1) : null;
                            }
                        }
                        else
                        {
                            // Any other binding is programmed alone. Missing fields fall back to
                            // the stack's current values, and the stack is rewritten only when
                            // something actually differs.
                            var stack = this._NetworkStacks[bindIndex - 1];
                            IPv4Address newIpAddress = progIp ?? stack.IPv4Address;
                            IPv4Address newSubnetMask = progSubnetMask ?? stack.IPv4SubnetMask;
                            if (!stack.IPv4Address.Equals(newIpAddress) || !stack.IPv4SubnetMask.Equals(newSubnetMask))
                            {
                                stack.SetStaticIPAddress(newIpAddress, newSubnetMask);
                                Log.Info($"Updated IP address for binding {bindIndex} to {newIpAddress}, {newSubnetMask}.");
                            }
                        }
                    }
                }
            }
            // The reply goes back to the sender's IP and MAC and carries the binding's settings
            // after any change above.
            SendIpProgReplyNow(e.srcIPAddress, e.srcMacAddress, bindIndex);
            RequestSendArtPollReplyNow();
        }

        protected override void SendIpProgReplyNow(IPv4Address dstAddress, PhysicalAddress dstMac, byte bindIndex = 1)
        {
            // GetIPv4Address and GetIPv4SubnetMask apply the 1-based mapping, so bindIndex 0 and 1
            // both report the first stack.
            ArtNet_ArtIpProgReply reply = new ArtNet_ArtIpProgReply()
            {
                ProgIp = GetIPv4Address(bindIndex),
                ProgSm = GetIPv4SubnetMask(bindIndex),
                ProgPort = Constants.ARTNET_PORT
            };
            // Sent as unicast to the requester from the addressed binding's own MAC and IP.
            QueueTxPacket(new TransmitUdpPacket
            {
                SrcMac = GetMAC(bindIndex),
                DstMac = dstMac,
                DstIP = dstAddress,
                SrcIP = GetIPv4Address(bindIndex),
                SrcPort = Constants.ARTNET_PORT,
                DstPort = Constants.ARTNET_PORT,
                Payload = reply.ToArray()
            }, OpCodes.OpIpProgReply, 0);
        }

        /// <summary>
        /// Reports binding support as true whatever the value of BindingCount.
        /// </summary>
        public override bool SupportBindings { get { return true; } }
    }
}
