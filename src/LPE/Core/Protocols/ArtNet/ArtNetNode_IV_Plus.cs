/*
 * Extends the Art-Net 4 node so that each binding is an ArtNetBinding_IV_Plus and so that
 * ArtAddress commands can change fail-safe behaviour, output style and RDM per port. The
 * constructor records the squawk setting and turns on the StatusCodeStorage flags for the features
 * this class handles. ProcessArtAddressCommands handles data-loss, delta/continuous and RDM
 * commands itself. Any other command, or any binding that is not an ArtNetBinding_IV, goes to
 * ArtNetNode_IV.ProcessArtAddressCommands, which handles the Art-Net/sACN selection commands and
 * passes the rest further up.
 */
using QuataNex.Common;
using QuataNex.Common.Ethernet;
using QuataNex.Common.Protocols;
using QuataNex.Common.Protocols.ArtNet;
using QuataNex.LPE.Core.NetworkStacks.UDP;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;

namespace QuataNex.LPE.Core.Protocols.ArtNet
{
    /// <summary>
    /// Implementation of Art-Net 4 plus nodes
    /// </summary>
    public class ArtNetNode_IV_Plus : ArtNetNode_IV
    {

        /// <summary>
        /// Constructor for the device
        /// </summary>
        /// <param name="ESTA">ESTA code allocated by http://tsp.esta.org/tsp/working_groups/CP/mfctrIDs.php </param>
        /// <param name="OEM">Self-declared OEM code</param>
        /// <param name="bindings">Number of binds supported</param>
        /// <param name="supportWebPageConfig">Indicates to the library wether or not to show Configuration web pages</param>
        /// <param name="canSquawk">Indicates if this node should handle unknown artfilter packets by spouting data about received packets.</param>
        /// <param name="_mac">MAC address to use. Leave null to randomly generate it.</param>
        public ArtNetNode_IV_Plus(ushort ESTA, ushort OEM, byte bindings = 1, bool supportWebPageConfig = false, bool canSquawk = false, PhysicalAddress _mac = null) : base(ESTA, OEM, bindings, supportWebPageConfig, _mac)
        {
            // CanSquawk is a getter-only auto-property, so the constructor is the only place its
            // value can be set.
            CanSquawk = canSquawk;
            // These three flags match the command groups handled in ProcessArtAddressCommands
            // below: output style (AcStyle*), RDM switching (AcRdm*) and fail-safe (AcFail*).
            StatusCodeStorage.CanSwitchOutputStyle = true;
            StatusCodeStorage.CanSwitchRDMFunctionality = true;
            StatusCodeStorage.CanSetFailsafe = true;
        }

        /// <summary>
        /// Setup Art-Net bindings (override from Art-Net 3 to use newer type of Art-Net 4 binding)
        /// </summary>
        protected override void SetupBindings()
        {
            // A second call would replace the binding objects that callers and the Bindings array
            // may already hold, so it throws instead.
            if (bindings != null) { throw new Exception("Setup bindings can not be run twice"); }

            // Keys start at 1, not 0. SetupPort, BindPortToOutputDevice and GetBinding in
            // ArtNetNode_IV turn a bind index of 0 into 1 before looking up this dictionary.
            bindings = new Dictionary<int, ArtNetBinding_IV>();
            // A ushort counter can go above 255 without wrapping. For example, with BindingCount 3
            // the keys are 1, 2 and 3, and each binding gets the same value cast to byte as its
            // index.
            for (ushort i = 1; i < BindingCount + 1; i++)
            {
                // The dictionary is typed for ArtNetBinding_IV, so Plus bindings fit without
                // changing the base class's lookups or the RxArtDMX and poll-reply loops.
                bindings.Add(i, new ArtNetBinding_IV_Plus(this, (byte)i));
            }
            // Bindings holds the same objects as the dictionary. GetBindings returns it and
            // ProcessBindings ticks each entry on every call, so it must be refreshed whenever the
            // dictionary is filled.
            Bindings = bindings.Values.ToArray();
        }


        /// <summary>
        /// Get wether this node can squak about the data it receives
        /// </summary>
        public override bool CanSquawk { get; }

        /// <summary>
        /// Process an ArtAddress packet
        /// </summary>
        /// <param name="address">The ArtNetPacket packet</param>
        /// <param name="packet">The deserialized packet</param>
        /// <param name="binding">Which Binding was effected by this command</param>
        protected override void ProcessArtAddressCommands(ref ArtNetPacket address, ref ArtNet_ArtAddress packet, VirtualArtNetBinding binding)
        {
            // Only ArtNetBinding_IV bindings can take the per-port Plus commands. Any other
            // binding sends every command to the base handler unchanged.
            if (binding is ArtNetBinding_IV bindingIv)
            {
                switch ((Constants.NodeConfigurationCommands)packet.Command)
                {
                    case Constants.NodeConfigurationCommands.AcAnalysisOn:
                        break;
                    case Constants.NodeConfigurationCommands.AcAnalysisOff:
                        break;
                    // The data-loss mode lives in StatusCodeStorage, not on the binding. A command
                    // that arrives through any one binding changes the setting for the whole node.
                    case Constants.NodeConfigurationCommands.AcFailHold:
                        StatusCodeStorage.DataLossModeSetting = ArtPollReply_StatusCodes.DataLossMode.HoldLastState;
                        Log.Info("Data loss mode set to hold current state");
                        break;
                    case Constants.NodeConfigurationCommands.AcFailZero:
                        StatusCodeStorage.DataLossModeSetting = ArtPollReply_StatusCodes.DataLossMode.AllOutputsToOff;
                        Log.Info("Data loss mode set to all outputs to zero");
                        break;
                    case Constants.NodeConfigurationCommands.AcFailFull:
                        StatusCodeStorage.DataLossModeSetting = ArtPollReply_StatusCodes.DataLossMode.AllOutputsToFull;
                        Log.Info("Data loss mode set to all outputs to full");
                        break;
                    case Constants.NodeConfigurationCommands.AcFailScene:
                        StatusCodeStorage.DataLossModeSetting = ArtPollReply_StatusCodes.DataLossMode.PlaybackFailSafeScene;
                        Log.Info("Data loss mode set to play the fail-safe scene");
                        break;
                    case Constants.NodeConfigurationCommands.AcFailRecord:
                        Log.Info("Fail-safe scene recorded");
                        break;

                    // The digit at the end of each style command names the output port, 0 to 3.
                    // Each case casts that port to ArtNetPortOutputPlus, so the port must be of
                    // that type or the cast throws InvalidCastException.
                    case Constants.NodeConfigurationCommands.AcStyleDelta0:
                        ((ArtNetPortOutputPlus)bindingIv.GetOutputPort(0)).ContinuousDmx = false;
                        Log.Info("Output port 0 output set to delta");
                        break;
                    case Constants.NodeConfigurationCommands.AcStyleDelta1:
                        ((ArtNetPortOutputPlus)bindingIv.GetOutputPort(1)).ContinuousDmx = false;
                        Log.Info("Output port 1 output set to delta");
                        break;
                    case Constants.NodeConfigurationCommands.AcStyleDelta2:
                        ((ArtNetPortOutputPlus)bindingIv.GetOutputPort(2)).ContinuousDmx = false;
                        Log.Info("Output port 2 output set to delta");
                        break;
                    case Constants.NodeConfigurationCommands.AcStyleDelta3:
                        ((ArtNetPortOutputPlus)bindingIv.GetOutputPort(3)).ContinuousDmx = false;
                        Log.Info("Output port 3 output set to delta");
                        break;
                    // ContinuousDmx true selects continuous output, and the delta cases above set
                    // it to false. The last command received for a port sets its style.
                    case Constants.NodeConfigurationCommands.AcStyleConstant0:
                        ((ArtNetPortOutputPlus)bindingIv.GetOutputPort(0)).ContinuousDmx = true;
                        Log.Info("Output port 0 output set to continuous");
                        break;
                    case Constants.NodeConfigurationCommands.AcStyleConstant1:
                        ((ArtNetPortOutputPlus)bindingIv.GetOutputPort(1)).ContinuousDmx = true;
                        Log.Info("Output port 1 output set to continuous");
                        break;
                    case Constants.NodeConfigurationCommands.AcStyleConstant2:
                        ((ArtNetPortOutputPlus)bindingIv.GetOutputPort(2)).ContinuousDmx = true;
                        Log.Info("Output port 2 output set to continuous");
                        break;
                    case Constants.NodeConfigurationCommands.AcStyleConstant3:
                        ((ArtNetPortOutputPlus)bindingIv.GetOutputPort(3)).ContinuousDmx = true;
                        Log.Info("Output port 3 output set to continuous");
                        break;

                    // RdmDisabled is set per output port, so turning off RDM on port 0 leaves
                    // ports 1 to 3 as they were.
                    case Constants.NodeConfigurationCommands.AcRdmDisable0:
                        ((ArtNetPortOutputPlus)bindingIv.GetOutputPort(0)).RdmDisabled = true;
                        Log.Info("Output port 0 RDM disabled");
                        break;
                    case Constants.NodeConfigurationCommands.AcRdmDisable1:
                        ((ArtNetPortOutputPlus)bindingIv.GetOutputPort(1)).RdmDisabled = true;
                        Log.Info("Output port 1 RDM disabled");
                        break;
                    case Constants.NodeConfigurationCommands.AcRdmDisable2:
                        ((ArtNetPortOutputPlus)bindingIv.GetOutputPort(2)).RdmDisabled = true;
                        Log.Info("Output port 2 RDM disabled");
                        break;
                    case Constants.NodeConfigurationCommands.AcRdmDisable3:
                        ((ArtNetPortOutputPlus)bindingIv.GetOutputPort(3)).RdmDisabled = true;
                        Log.Info("Output port 3 RDM disabled");
                        break;
                    // The enable cases clear the same flag that the disable cases set, again on
                    // only the port named by the command's last digit.
                    case Constants.NodeConfigurationCommands.AcRdmEnable0:
                        ((ArtNetPortOutputPlus)bindingIv.GetOutputPort(0)).RdmDisabled = false;
                        Log.Info("Output port 0 RDM enabled");
                        break;
                    case Constants.NodeConfigurationCommands.AcRdmEnable1:
                        ((ArtNetPortOutputPlus)bindingIv.GetOutputPort(1)).RdmDisabled = false;
                        Log.Info("Output port 1 RDM enabled");
                        break;
                    case Constants.NodeConfigurationCommands.AcRdmEnable2:
                        ((ArtNetPortOutputPlus)bindingIv.GetOutputPort(2)).RdmDisabled = false;
                        Log.Info("Output port 2 RDM enabled");
                        break;
                    case Constants.NodeConfigurationCommands.AcRdmEnable3:
                        ((ArtNetPortOutputPlus)bindingIv.GetOutputPort(3)).RdmDisabled = false;
                        Log.Info("Output port 3 RDM enabled");
                        break;
                    // Commands not matched above, such as AcArtNetSel0 to 3 and AcAcnSel0 to 3,
                    // are handled by ArtNetNode_IV. That handler casts ports to
                    // ArtNetPortOutputAcn and sends anything it does not know to its own base.
                    default:
                        base.ProcessArtAddressCommands(ref address, ref packet, binding);
                        break;
                }
            }
            else
            {
                // Bindings of other types still get the Art-Net/sACN selection and generic
                // handling from the base class.
                base.ProcessArtAddressCommands(ref address, ref packet, binding);
            }
        }

    }
}
