/*
 * Restricts a sACN-capable output port to IV_Plus bindings and adds settable continuous-DMX and
 * RDM-disabled options, both reported in the status B flags. Disabling RDM turns RdmEnabled off,
 * so CountDiscoveredUIDs returns 0 and ArtTodData blocks carry no UIDs.
 */
namespace QuataNex.LPE.Core.Protocols.ArtNet
{
    using QuataNex.Common.Protocols.ArtNet;
    using System;
    using QuataNex.LPE.Core.Protocols.DMX;
    using OutputStatusFlagsB = QuataNex.Common.Protocols.ArtNet.Constants.OutputStatusFlagsB;


    public class ArtNetPortOutputPlus : ArtNetPortOutputAcn
    {
        public ArtNetPortOutputPlus(VirtualArtNetBinding binding, byte index)
            : base(binding, index)
        {
            // Checked after the base constructors' looser checks have passed, with an exact type
            // match.
            if (binding.GetType() != typeof(ArtNetBinding_IV_Plus))
            {
                throw new ArgumentException("Can not create this port for this type of binding");
            }
        }

        public bool ContinuousDmx { get; set; }
        public bool RdmDisabled { get; set; }

        public override bool RdmEnabled => !RdmDisabled;

        public override OutputStatusFlagsB GetStatusB()
        {
            // Starts from the base value, which is empty, and adds the two option bits.
            OutputStatusFlagsB flags = base.GetStatusB();

            if (ContinuousDmx)
            {
                flags |= OutputStatusFlagsB.OUTPUT_STYLE;
            }

            // This bit is set when RDM is disabled, not when it is enabled.
            if(RdmDisabled)
            {
                flags |= OutputStatusFlagsB.RDM;
            }
            return flags;
        }


        public static new PortCollection<ArtNetPortOutput> DefaultCollection(VirtualArtNetBinding binding)
        {
            return new PortCollection<ArtNetPortOutput>()
            {
                Port1 = new ArtNetPortOutputPlus(binding, 0),
                Port2 = new ArtNetPortOutputPlus(binding, 1),
                Port3 = new ArtNetPortOutputPlus(binding, 2),
                Port4 = new ArtNetPortOutputPlus(binding, 3)
            };
        }
    }
}
