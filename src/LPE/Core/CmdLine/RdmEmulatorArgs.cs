/*
 * Handles the "rdm" text command for emulated RDM responders held by EmulatedRdmManager. A
 * negative Index makes it act on all responders, and any other value makes it act on one
 * responder. For one responder, the DMX address, personality, label and identify changes go to the
 * root device's shard data stores, or to one sub device's stores when SubDevice is given.
 * Conflicting flag pairs are logged and skipped while the other options continue.
 */
using BizArk.ConsoleApp;
using QuataNex.Common;
using QuataNex.Common.Protocols.E133.RPT;
using QuataNex.Common.UI;
using QuataNex.RdmEmulator;
using QuataNex.RdmEmulator.StorageTypes;
using System;

namespace QuataNex.LPE.Core.CmdLine
{
    [StringCommand("rdm")]
    [CmdLineOptions("Index")]
    public class RdmEmulatorArgs : CommandLineBase
    {
        public int Index
        {
            get; set;
        }

        /// <summary>
        /// Key into node.SubDevices. When it is absent, the settings go to the responder's own
        /// stores.
        /// </summary>
        [CmdLineArg("sd")]
        public ushort? SubDevice
        {
            get; set;
        }

        public bool Connect { get; set; }

        public bool Disconnect { get; set; }

        public bool Expand { get; set; }

        public bool Collapse { get; set; }

        [CmdLineArg("rc")]
        public bool ResetCounters { get; set; }

        public bool ClearCounters { get; set; }

        [CmdLineArg("Factory-Restore")]
        public bool FactoryRestore { get; set; }

        /// <summary>
        /// Used only for a single responder; the global path logs a warning instead.
        /// </summary>
        [CmdLineArg("sa")]
        public ushort? DmxStartAddress { get; set; }

        [CmdLineArg("p")]
        public byte? Personality { get; set; }

        /// <summary>
        /// On the global path this is ignored without a warning, unlike the address and personality
        /// options.
        /// </summary>
        [CmdLineArg("l")]
        public string Label { get; set; }

        public bool ToggleIdentify { get; set; }


        public override void RunCommand()
        {
            if (HasErrors) { return; }

            if (Index < 0)
            {
                if (Connect && Disconnect)
                {
                    Log.Error("Syntax error, can not connect and disconnect devices at the same time " + CommandIdentifer + " " + CommandArguments);
                }
                else if (Connect == true)
                {
                    // Only offline responders are connected.
                    foreach (var x in EmulatedRdmManager.GetAll())
                    {
                        if (x.IsOnline == false)
                        {
                            EmulatedRdmManager.Connect(x);
                        }
                    }
                }
                else if (Disconnect == true)
                {
                    foreach (var x in EmulatedRdmManager.GetAll())
                    {
                        // The global flag never disconnects default responders or responders that
                        // are already offline.
                        if (x.IsOnline == true && !(x is IDefaultResponder))
                        {
                            x.Disconnect();
                        }
                    }
                }

                if (ResetCounters)
                {
                    foreach (var x in EmulatedRdmManager.GetAll())
                    {
                        if (x != null)
                        {
                            x.ResetCounters();
                        }
                    }
                }
                if (ClearCounters)
                {
                    foreach (var x in EmulatedRdmManager.GetAll())
                    {
                        if (x != null)
                        {
                            x.ClearCounters();
                        }
                    }
                }

                if (Expand && Collapse)
                {
                    Log.Error("Syntax error, can not expand and collapse responders at the same time " + CommandIdentifer + " " + CommandArguments);
                }
                else
                {
                    if (Expand)
                    {
                        foreach (var x in EmulatedRdmManager.GetAll())
                        {
                            (x as IJsonCollapsable).IsCollapsed = false;
                        }
                    }

                    if (Collapse)
                    {
                        foreach (var x in EmulatedRdmManager.GetAll())
                        {
                            (x as IJsonCollapsable).IsCollapsed = true;
                        }
                    }
                }

                if (FactoryRestore)
                {
                    foreach (var x in EmulatedRdmManager.GetAll())
                    {
                        x.FactoryRestore();
                    }
                }

                // Address and personality are set per responder, so the global form only warns.
                if (DmxStartAddress.HasValue)
                {
                    Log.Warn("Can not set DMX start address globally.");
                }
                if (Personality.HasValue)
                {
                    Log.Warn("Can not set DMX personality globally.");
                }
                return;
            }

            //An index doesn't guarantee that a node exists at that index
            IEmulatedRdmDevice node = EmulatedRdmManager.GetDevice(Index);

            // A missing responder is reported at Info level, not as an error, and nothing else
            // runs.
            if (node == null)
            {
                Log.Info($"RDM Device {Index} could not be found");
                return;
            }

            if (Connect && Disconnect)
            {
                Log.Error("Syntax error, can not connect and disconnect a responder at the same time " + CommandIdentifer + " " + CommandArguments);
            }
            else if (Connect == true)
            {
                EmulatedRdmManager.Connect(node);
            }
            else if (Disconnect == true)
            {
                // Unlike the global path, this disconnects a default responder as well.
                node.Disconnect();
            }

            if (Expand && Collapse)
            {
                Log.Error("Syntax error, can not expand and collapse a responder at the same time " + CommandIdentifer + " " + CommandArguments);
            }
            else
            {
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
                node.ResetCounters();
            }

            //Clear counters
            if (ClearCounters)
            {
                node.ClearCounters();
            }

            // Restore runs before the settings below, so values given in the same command are
            // applied after it.
            if (FactoryRestore)
            {
                node.FactoryRestore();
            }

            if (!SubDevice.HasValue)
            {
                if (DmxStartAddress.HasValue)
                {
                    // GetShardData may return null when the responder lacks that store; the ?.
                    // operator then skips the change without a message.
                    node.GetShardData<DmxAddressStore>()?.DmxAddress.Set(DmxStartAddress.Value);
                }
                if (Personality.HasValue)
                {
                    node.GetShardData<DmxAddressStore>()?.PersonalityIndex.Set(Personality.Value);
                }
                if (Label != null)
                {
                    node.GetShardData<DeviceInfoStore>()?.DeviceLabel.Set(Label);
                }
                if (ToggleIdentify)
                {
                    node.GetShardData<DeviceInfoStore>()?.IsIdentifying.Toggle();
                }
            }
            else
            {
                // A null entry ends the command without a message. The connection, collapse,
                // counter and restore steps have already run by this point.
                IEmulatedSubDevice subDevice = node.SubDevices[SubDevice.Value];
                if (subDevice == null)
                {
                    return;
                }

                if (DmxStartAddress.HasValue)
                {
                    subDevice.GetShardData<DmxAddressStore>()?.DmxAddress.Set(DmxStartAddress.Value);
                }
                if (Personality.HasValue)
                {
                    subDevice.GetShardData<DmxAddressStore>()?.PersonalityIndex.Set(Personality.Value);
                }
                if (Label != null)
                {
                    subDevice.GetShardData<DeviceInfoStore>()?.DeviceLabel.Set(Label);
                }
                if (ToggleIdentify)
                {
                    subDevice.GetShardData<DeviceInfoStore>()?.IsIdentifying.Toggle();
                }
            }
        }
    }
}
