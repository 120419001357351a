/*
 * Creates Qty nodes from a named template and then optionally gives each a random name, assigns
 * universes and connects it. Art-Net nodes and RPT devices take separate branches because they
 * store names and universes differently. A single universe counter runs across every node made in
 * one call, so the nodes continue each other's numbering instead of each starting again at 1. Once
 * the loop ends, NodeManager.BuildRdmPortsList is called so the RDM port list includes the new
 * nodes.
 */
using QuataNex.Common.Protocols.E133.RPT;
using QuataNex.Common.UI;
using QuataNex.LPE.Core;
using QuataNex.LPE.Core.Protocols.ArtNet;
using QuataNex.RdmEmulator;
using System;
using System.ComponentModel;
using Newtonsoft.Json;

namespace QuataNex.LPE.Json
{
    [DisplayName("NewArtNetNode")]
	// -NewNode: Create a new random node of a specified template type.
	internal class JNewNode : ITorvatiaCommandArguments, ICommand
    {
        [JsonProperty("template", Required = Required.Always)]
        public string Template { get; set; }
        [Description("Number of nodes to create, default is 1.")]
        [JsonProperty("qty", NullValueHandling = NullValueHandling.Ignore)]
        public int Qty { get; set; } = 1;
        [JsonProperty("autoConnect", NullValueHandling = NullValueHandling.Ignore)]
        public bool AutoConnect { get; set; }
        [JsonProperty("randomName", NullValueHandling = NullValueHandling.Ignore)]
        public bool RandomName { get; set; }
        [JsonProperty("incrementUniverse", NullValueHandling = NullValueHandling.Ignore)]
        public bool IncrementUniverse { get; set; }

        void ICommand.RunCommand()
        {
            // The counter starts at 1 and is shared by all bindings, ports and endpoints created
            // in this call.
            ushort nextUniv = 1;

            for (int i = 0; i < Qty; i++)
            {
                var node = TemplateManager.GenerateNodeFromTemplate(Template);
                if (node == null)
                {
                    // An unknown template stops the whole command. Nodes already made in this call
                    // are kept, but BuildRdmPortsList is skipped.
                    return;
                }

                var avan = node as VirtualArtNetNode;
                if (avan != null)
                {
                    if (RandomName)
                    {
                        string sName, lName;
                        NodeNameGenerator.GetNames(out sName, out lName);
                        avan.SetLongName(lName, 0);
                        // The short name is only set when the node lacks Art-Net 4 support.
                        if (!avan.SupportArtNetIV)
                        {
                            avan.SetShortName(sName, 0);
                        }
                    }

					if (IncrementUniverse)
					{
						foreach (var binding in avan.AllBindings)
						{
							// A binding with no implemented ports gets no universe and uses up no
							// counter values.
							int reqNumUniv = binding.GetAllImplmentedPorts().Count;
							if (reqNumUniv > 0)
							{
								if (reqNumUniv > 1)
								{
									// Universes come in nice blocks of 16, so don't allow wraparounds while inserting a new universe.
									// Machines usually have contiguous universes, blocks of 16.
									while ((nextUniv & 0x7FF0) != ((nextUniv + reqNumUniv - 1) & 0x7FF0))
									{
										// This moves the start forward until the first and last
										// universe fall in the same block of 16. For example, 14
										// with 4 ports covers 14..17 across two blocks, so it
										// moves to 16 and covers 16..19.
										nextUniv++;
									}
								}
								binding.SetUniverse(nextUniv);
								foreach (var port in binding.GetAllImplmentedPorts())
								{
									// Each port receives only the low byte of the counter, and the
									// counter advances once per port.
									port.SetUniverse((byte)nextUniv++);
								}
							}
						}
					}

					if (AutoConnect)
                    {
                        NodeManager.Connect(node);
                    }
                }
                else
                {
                    var rdmDevice = node as IRptDevice;
                    if (rdmDevice != null)
                    {
                        if (RandomName)
                        {
                            string sName, lName;
                            NodeNameGenerator.GetNames(out sName, out lName);
                            rdmDevice.DeviceLabel = lName;
                        }

						if (IncrementUniverse)
						{
							foreach (var ep in rdmDevice.Endpoints.GetAll())
							{
								var sACNep = ep as RptSAcnEndpoint;
								if(sACNep != null)
								{
									// sACN endpoints take consecutive universes with no block
									// alignment, and other endpoint types are skipped.
									sACNep.SetUniverse(nextUniv++);
								}
							}
						}

						if (AutoConnect)
                        {
                            NodeManager.Connect(node);
                        }
                    }
                    else
                    {
                        // Nodes created before this point in the loop are not removed.
                        throw new Exception("A node of unknown type was created. Please contact QuataNex support.");
                    }
                }
            }

            // create the updateable node list for every node we've created
            NodeManager.BuildRdmPortsList();
        }
    }
}
