/*
 * Turns the PortIndices selector into a list of gateway ports and then attaches Qty new responders
 * from the template to each one. A value of -1 at the node, bind or port level acts as a wildcard,
 * and it is resolved against the rows returned by NodeManager.GetRdmPorts. Art-Net nodes are
 * resolved through bindings and output ports, while RPT devices are resolved through endpoint
 * indices.
 */
using QuataNex.Common.Protocols.E133.RPT;
using QuataNex.Common.UI;
using QuataNex.LPE.Core;
using QuataNex.LPE.Core.Protocols.ArtNet;
using QuataNex.RdmEmulator;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Newtonsoft.Json;
using QuataNex.Common;

namespace QuataNex.LPE.Json
{
    //! Create a new responder of a certain template and connect it to a certain port.
    [DisplayName("NewResponder")]
    internal class JNewResponder : ITorvatiaCommandArguments, ICommand
    {
        [JsonProperty("template", Required = Required.Always)]
        public string Template { get; set; }
        [Description("Number of responders to create, default is 1.")]
        [JsonProperty("qty", NullValueHandling = NullValueHandling.Ignore)]
        public int Qty { get; set; } = 1;
        [JsonProperty("autoConnect", NullValueHandling = NullValueHandling.Ignore)]
        public bool AutoConnect { get; set; }
        [JsonProperty("port", Required = Required.Always)]
        public PortIndices Port { get; set; }

        void ICommand.RunCommand()
        {
            var RDMports = NodeManager.GetRdmPorts();
            var nodes = new List<INode>();
            var ports = new List<IVirtualRdmGatewayPort>();

            // NodeIndex -1 means "all nodes in this machine"
            if (Port.NodeIndex == -1)
            {
                // Distinct removes repeated node indices, since the list holds one row per port.
                // Rows with NodeIndex -1 do not refer to a single node and are skipped.
                foreach (var nodeIdx in RDMports.Select(n => n.NodeIndex).Distinct().ToList())
                {
                    if (nodeIdx != -1)
                    {
                        nodes.Add(NodeManager.GetNode(nodeIdx));
                    }
                }
            }
            else
            {
                nodes.Add(NodeManager.GetNode(Port.NodeIndex));
            }

            foreach (var node in nodes)
            {
                // GetNode can return null for an index with no node, and such nodes are simply
                // skipped.
                if (node != null)
                {
                    var avan = node as VirtualArtNetNode;
                    if (avan != null)
                    {
                        // This means all binding nodes in this node. Add all ports.
                        if (Port.BindIndex == -1)
                        {
                            // Rows with bind or port index -1 are excluded, so only concrete
                            // output ports of this node are collected.
                            foreach (var p in RDMports.Where(p => p.NodeIndex == avan.DeviceIndex && p.BindIndex != -1 && p.PortIndex != -1).ToList())
                            {
                                ports.Add(avan.GetBinding((byte)p.BindIndex).GetOutputPort((byte)p.PortIndex));
                            }
                        }
                        // All ports on this bind index.
                        else if (Port.PortIndex == -1)
                        {
                            foreach (var p in RDMports.Where(p => p.NodeIndex == avan.DeviceIndex && p.BindIndex == Port.BindIndex).ToList())
                            {
                                // The bind index comes from the request, and the port index comes
                                // from each matching row.
                                ports.Add(avan.GetBinding((byte)Port.BindIndex).GetOutputPort((byte)p.PortIndex));
                            }
                        }
                        // Specific port.
                        else
                        {
                            // A node that is neither an Art-Net node nor an RPT device adds no
                            // ports.
                            ports.Add(avan.GetBinding((byte)Port.BindIndex).GetOutputPort((byte)Port.PortIndex));
                        }
                    }
                    else
                    {
                        var rdmDevice = node as IRptDevice;
                        if (rdmDevice != null)
                        {
                            // This means all ports on this node. Add all ports.
                            if (Port.PortIndex == -1)
                            {
                                // Only rows for this device that name a concrete endpoint are
                                // used, and PortIndex then indexes its Endpoints.
                                foreach (var p in RDMports.Where(p => p.NodeIndex == rdmDevice.DeviceIndex && p.PortIndex != -1).ToList())
                                {
                                    ports.Add(rdmDevice.Endpoints[p.PortIndex]);
                                }
                            }
                            // Specific port.
                            else
                            {
                                ports.Add(rdmDevice.Endpoints[Port.PortIndex]);
                            }
                        }
                    }
                }
            }

            // Null ports are skipped without stopping the loop.
            foreach (var port in ports)
            {
                if (port != null)
                {
                    // Each port gets its own Qty responders, so 3 ports with Qty 2 give 6
                    // responders.
                    for (int i = 0; i < Qty; i++)
                    {
                        var newResponder = TemplateManager.GenerateRdmResponderFromTemplate(Template);
                        if (newResponder == null)
                        {
                            // An unknown template ends the command for all remaining ports, but
                            // responders already created stay attached.
                            return;
                        }

                        // The gateway port is assigned before Connect, so the responder is already
                        // bound when it is connected.
                        newResponder.GatewayPort = port;
                        if (AutoConnect)
                        {
                            EmulatedRdmManager.Connect(newResponder);
                        }
                    }
                }
            }
        }
    }
}
