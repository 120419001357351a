/*
 * Declares two responder contracts. IDefaultEndpointResponder is a default responder that also
 * holds an RPT endpoint store. IDefaultResponder is an emulated RDM device that can connect, has a
 * CID, accepts a dynamic UID and sends unsolicited RDM messages to an endpoint.
 */
using log4net;
using QuataNex.Common;
using QuataNex.Common.Ticks;
using QuataNex.Common.Protocols.E120;
using QuataNex.Common.Protocols.E120.Payloads;
using QuataNex.RdmEmulator.Sensors;
using QuataNex.RdmEmulator.SubDevices;
using Zalratec.USB;
using System.Runtime.CompilerServices;
using QuataNex.Common.Protocols.E117;
using QuataNex.LPE.Core;
using QuataNex.RdmEmulator.StorageTypes;

namespace QuataNex.RdmEmulator {
    public interface IDefaultEndpointResponder: IDefaultResponder, IConnectable, ICid {
        QuataNex.Common.Protocols.E133.RPT.RptEndpointStore Endpoints{ get; }
    }
    public interface IDefaultResponder : IEmulatedRdmDevice, IConnectable, ICid {
        void SetDynamicUid(RdmUid value);

        /// <summary>
        /// The first overload takes a payload and a sub-device number that defaults to 0. The
        /// second overload takes a whole packet and has no sub-device argument.
        /// </summary>
        void SendUnsolicitedRdmMessage(RdmPayload payload, ushort EndpointId, ushort Subdevice = 0);
        void SendUnsolicitedRdmMessage(RdmPacket payload, ushort EndpointId);
    }
}
