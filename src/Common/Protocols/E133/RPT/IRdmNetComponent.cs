/*
 * Joins the two ACN component interfaces with a scope and a setter whose two optional flags, both
 * false by default, mark the change as coming from LLRP or RPT.
 */
using log4net;
using QuataNex.Common.Protocols.E117;
using QuataNex.Common.Protocols.E133;
using QuataNex.Common.Protocols.E133.Broker;
using QuataNex.LPE.Core;
using QuataNex.RdmEmulator;

namespace QuataNex.Common.Protocols.E133.RPT {

    public interface IRdmNetComponent : IAcnComponent, IRemoteAcnComponent {
        string Scope { get; }
        void SetScope(string scope, bool setByLLRP = false, bool setByRPT = false);
    }
}
