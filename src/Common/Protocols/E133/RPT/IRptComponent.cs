/*
 * Minimal RPT component contract: a Guid CID and a default responder.
 */
using log4net;
using QuataNex.Common.Protocols.E117;
using QuataNex.Common.Protocols.E120;
using QuataNex.RdmEmulator;
using System;

namespace QuataNex.Common.Protocols.E133.RPT {
    public interface IRptComponent {
        Guid Cid { get; }
        IDefaultResponder DefaultResponder { get; }
    }
}
