/*
 * Adds an RdmUid identity to the E133 component contract.
 */
using QuataNex.Common.Protocols.E120;
using QuataNex.LPE.Core;
namespace QuataNex.Common.Protocols.E133.RPT {
    public interface IRptClient: IRdmNetComponent {
        RdmUid Uid { get; }
    }
}
