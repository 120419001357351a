/*
 * Declares three LLRP contracts. The first is a component that exposes its default responder, CID,
 * broker connection state, name and component type. The second is a target that handles probe
 * requests and RDM commands, each passed with its enclosing packet. The third is a target endpoint
 * identified by UID, MAC and component type.
 */
using log4net;
using QuataNex.Common;
using QuataNex.Common.Protocols.E117;
using QuataNex.Common.Protocols.E120;
using QuataNex.Common.Protocols.E133;
using QuataNex.Common.Protocols.E133.LLRP;
using QuataNex.Common.Protocols.E133.RPT;
using QuataNex.LPE.Core;
using QuataNex.LPE.Core.NetworkStacks;
using QuataNex.RdmEmulator;
using System;
using System.Net.NetworkInformation;

namespace QuataNex.Common.Protocols.E133.LLRP {
    public interface ILlrpComponent {
        IDefaultResponder DefaultResponder { get; }
        Guid Cid { get; }
        bool IsConnectedToBroker { get; }
        string ComponentName { get; }
        Constants.LLRP_COMPONENT_TYPES LlrpType { get; }
    }

    public interface ILlrpTarget {
        void ProcessProbeRequest(LlrpPacket packet, LlrpProbeRequestPdu probeRequest);
        void ProcessRdmCommand(LlrpPacket packet, RptCommandPdu rptCommand);
    }

    public interface ILlrpTargetEndPoint: ICid {
        RdmUid Uid { get; }
        PhysicalAddress Mac { get; }
        Constants.LLRP_COMPONENT_TYPES ComponentType { get; }
    }


}
