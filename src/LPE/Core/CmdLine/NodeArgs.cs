/*
 * Handles the "Node" text command. A negative Index makes it act on every node from NodeManager,
 * and any other value makes it act on the single node at Index. For one node the flags apply in
 * sequence: connect or disconnect, open a browser, resolve the Art-Net binding and port, send a
 * poll reply, toggle squawk, apply merge settings, then expand or collapse and change counters.
 * Conflicting flag pairs are logged as syntax errors instead of applied. A missing binding or
 * port, or a merge change on an input port, throws and stops the remaining steps.
 */
using BizArk.ConsoleApp;
using QuataNex.Common;
using MergeModes = QuataNex.Common.Protocols.E111.Constants.MergeModes;
using QuataNex.Common.UI;
using QuataNex.LPE.Core.Protocols.ArtNet;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.Linq;
using System.Net.NetworkInformation;

namespace QuataNex.LPE.Core.CmdLine
{
    [StringCommand("Node")]
    [CmdLineOptions("Index")]
    public class NodeArgs : CommandLineBase
    {
        /// <summary>
        /// Negative values select all nodes. Zero or more selects one node through
        /// NodeManager.GetNode, which can return null.
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// Art-Net binding number passed to GetBinding. When it is absent, Port, Merge and
        /// ClearMerge have no effect.
        /// </summary>
        public byte? Binding { get; set; }

        /// <summary>
        /// Port is one-based: value 1 maps to element 0 of the binding's implemented-port list.
        /// Example: Port 3 on a binding with two implemented ports finds no port and throws
        /// ArgumentException.
        /// </summary>
        [Description("Art-Net port index between 1 and 8. Output ports are listed first. Only implemented ports are counted")]
        [Range(1, 8, ErrorMessage = "Port index must be between 1 and 8")]
        public byte? Port { get; set; }

        public bool Connect { get; set; }

        public bool Disconnect { get; set; }

        public bool Collapse { get; set; }

        public bool Expand { get; set; }

        public bool ToggleSquawk { get; set; }

        public bool OpenBrowser { get; set; }

        [CmdLineArg("rc")]
        public bool ResetCounters { get; set; }

        public bool ClearCounters { get; set; }

        [CmdLineArg("poll")]
        public bool SendArtPollReply { get; set; }

        /// <summary>
        /// Applied only to output ports, and only when both Binding and Port resolve. On an input
        /// port it throws.
        /// </summary>
        [Description("HTP - Highest takes precedence, LTP - Latest takes precedence")]
        public MergeModes? Merge { get; set; }

        /// <summary>
        /// Runs before Merge, so giving both clears the merge and then sets the new mode.
        /// </summary>
        public bool ClearMerge { get; set; }

        public override void RunCommand()
        {
            if (HasErrors) { return; }

            // Global path: each step here loops over the full node list, and the method returns
            // before reaching the single-node code.
            if (Index < 0)
            {
                if (Connect && Disconnect)
                {
                    Log.Error("Syntax error, can not connect and disconnect devices at the same time " + CommandIdentifer + " " + CommandArguments);
                }
                else if (Connect == true)
                {
                    // Only nodes that are not yet connected are passed to Connect, so nodes that
                    // are already connected are not connected again.
                    foreach (var x in NodeManager.GetAllNodes())
                    {
                        if (!x.IsConnected)
                        {
                            NodeManager.Connect(x);
                        }
                    }
                }
                else if (Disconnect == true)
                {
                    NodeManager.DisconnectAll();
                }

                if (ResetCounters)
                {
                    foreach (var x in NodeManager.GetAllNodes())
                    {
                        if (x != null)
                        {
                            x.ResetCounters();
                        }
                    }
                }
                if (ClearCounters)
                {
                    foreach (var x in NodeManager.GetAllNodes())
                    {
                        if (x != null)
                        {
                            x.ClearCounters();
                        }
                    }
                }

                // Checked after the connection and counter steps, so a conflicting expand and
                // collapse still lets those steps run before the early return.
                if (Expand && Collapse)
                {
                    Log.Error("Syntax error, can not expand and collapse nodes at the same time " + CommandIdentifer + " " + CommandArguments);
                    return;
                }

                if (Expand)
                {
                    foreach (var x in NodeManager.GetAllNodes())
                    {
                        (x as IJsonCollapsable).IsCollapsed = false;
                    }
                }

                if (Collapse)
                {
                    foreach (var x in NodeManager.GetAllNodes())
                    {
                        (x as IJsonCollapsable).IsCollapsed = true;
                    }
                }

                return;
            }

            //An index doesn't guarantee that a node exists at that index
            INode node = NodeManager.GetNode(Index);
            // An unknown index is logged and ends the command before any flag is applied.
            if (node == null)
            {
                Log.Error($"No node at index {Index}: " + CommandIdentifer + " " + CommandArguments);
                return;
            }

            var bNodeIsImplementedAndExists = false;
            var bPortIsImplementedAndExists = false;

            // Either cast may give null. The Art-Net steps need artNode and the browser step needs
            // a network device.
            var artNode = node as VirtualArtNetNode;

            var networkEmulatorNode = node as IVirtualNetworkDevice;

            VirtualArtNetPort port = null;

            // Conflicting connect flags only log an error; the remaining options for this node
            // still run.
            if (Connect && Disconnect)
            {
                Log.Error("Syntax error, can not connect and disconnect devices at the same time " + CommandIdentifer + " " + CommandArguments);
            }
            else if (Connect == true)
            {
                NodeManager.Connect(node);
            }
            else if (Disconnect == true)
            {
                NodeManager.Disconnect(node);
            }

            //Handle browser first, low threshold check
            if (OpenBrowser == true && networkEmulatorNode != null)
            {
                // Uses the IPv4 address of the first network stack. With no stacks the address is
                // null and no browser is started.
                var ipAddress = networkEmulatorNode.NetworkStacks.FirstOrDefault()?.IPv4Address.ToString();
                if (ipAddress != null)
                {
                    try
                    {
                        // UseShellExecute lets the operating system open the URL with its default
                        // handler. A launch failure is logged and the command continues.
                        Process.Start(new ProcessStartInfo("http://" + ipAddress + "/") { UseShellExecute = true });
                    }
                    catch (Exception exception)
                    {
                        Log.Error($"Failed to open browser for node {node}. {exception.Message}");
                    }
                }
            }

            if (artNode != null)
            {
                if (Binding.HasValue)
                {
                    VirtualArtNetBinding binding = artNode.GetBinding(Binding.Value);
                    if (binding == null)
                    {
                        // The binding is checked only after the connect, disconnect and browser
                        // steps, so those have already taken effect when this throws.
                        throw new ArgumentException(String.Format("Binding {0} was not found on node: {1}.", Binding.Value, artNode));
                    }

                    bNodeIsImplementedAndExists = true;

                    if (Port.HasValue)
                    {
                        var portList = binding.GetAllImplmentedPorts();

                        // This bound check keeps the list index in range. A Port value above the
                        // implemented count leaves port null.
                        if (Port <= portList.Count)
                        {
                            port = portList[(int)Port - 1];
                        }

                        if (port == null)
                        {
                            throw new ArgumentException($"Port {Port.Value} was not found for Binding: {Binding.Value} on node: {artNode}.");
                        }
                        else
                        {
                            //Match to my Port
                            bPortIsImplementedAndExists = true;
                        }
                    }
                }

                if (SendArtPollReply)
                {
                    artNode.RequestSendArtPollReplyNow();
                }

                // Squawk is flipped only on nodes that report CanSquawk; on other nodes the flag
                // is ignored without a message.
                if (ToggleSquawk == true && artNode.CanSquawk)
                {
                    artNode.StatusCodeStorage.IsSquaking = !artNode.StatusCodeStorage.IsSquaking;
                }

                // Both flags are true only when Binding and Port were given and resolved, so merge
                // options without them are ignored silently.
                if (bNodeIsImplementedAndExists && bPortIsImplementedAndExists)
                {
                    if (ClearMerge)
                    {
                        // Only ArtNetPortOutput ports hold merge state; any other port type makes
                        // the command throw.
                        var outPort = port as ArtNetPortOutput;
                        if (outPort != null)
                        {
                            outPort.ClearMerge();
                        }
                        else
                        {
                            throw new System.ArgumentException("Can not clear merge of an input port");
                        }
                    }
                }

                if (bNodeIsImplementedAndExists && bPortIsImplementedAndExists)
                {
                    if (Merge.HasValue)
                    {
                        var outPort = port as ArtNetPortOutput;
                        if (outPort != null)
                        {
                            outPort.MergeMode = Merge.Value;
                        }
                        else
                        {
                            throw new System.ArgumentException("Can not set merge mode of an input port");
                        }
                    }
                }
            }

            //Expand / collapse
            if (Expand && Collapse)
            {
                Log.Error("Syntax error, can not expand and collapse nodes at the same time " + CommandIdentifer + " " + CommandArguments);
            }
            else
            {
                // This cast is not null-checked before the collapse state is set.
                IJsonCollapsable collapsable = node as IJsonCollapsable;
                if (Expand)
                {
                    collapsable.IsCollapsed = false;
                }
                else if (Collapse)
                {
                    collapsable.IsCollapsed = true;
                }
            }

            //Reset counters
            if (ResetCounters)
            {
                // ResetCounters runs before ClearCounters when both are set.
                node?.ResetCounters();
            }

            //Clear counters
            if (ClearCounters)
            {
                node?.ClearCounters();
            }
        }
    }
}
