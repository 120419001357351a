/*
 * Declares two internal classes, MacAddressManager and RdmAddressManager, each with only a public
 * parameterless constructor and no fields or methods.
 */
using log4net;
using Newtonsoft.Json;
using QuataNex.Common;
using QuataNex.Common.UI;
using QuataNex.LPE.Core.CmdLine;
using QuataNex.LPE.Core.NetworkStacks.TCP.TestNodes;
using QuataNex.RdmEmulator;
using PacketDotNet;
using System.Collections.Concurrent;
using System.Net.NetworkInformation;
using Newtonsoft.Json.Converters;
using QuataNex.LPE.Core.Protocols.ArtNet;
using QuataNex.LPE.Core.NetworkStacks.UDP;
using QuataNex.Common.Protocols.E133.RPT;
using QuataNex.LPE.Core.NetworkStacks.TCP;
using System.Runtime.CompilerServices;

namespace QuataNex.LPE.Core.Management
{
    /// <summary>
    /// Holds no state; constructing it has no effect.
    /// </summary>
    internal class MacAddressManager
    {
        public MacAddressManager()
        {
        }
    }

    /// <summary>
    /// Like MacAddressManager, it holds no state and its constructor does nothing.
    /// </summary>
    internal class RdmAddressManager
    {
        public RdmAddressManager()
        {
        }
    }
}
