using QuataNex.Common.Protocols.E117;
using QuataNex.Common.Protocols.E133.Broker;
using QuataNex.Common.Ticks;
using System;

namespace QuataNex.Common.Protocols.E133.RPT
{
    /// <summary>
    /// Another RPT client known to a controller from the broker's client list.
    /// </summary>
    public class RemoteRptClient : ITick, IRemoteAcnComponent
    {
        public RemoteRptClient(ClientEntryRptPdu entry, ARptComponent owner)
        {
            ClientEntry = entry;
        }

        public ClientEntryRptPdu ClientEntry { get; }

        public Guid Cid
        {
            get
            {
                return ClientEntry.Cid;
            }
        }

        void ITick.Tick(long tick)
        {
        }

        /// <summary>
        /// Not reached: ARptComponent answers endpoint 0 requests to this UID first.
        /// </summary>
        public void ProcessRpt(RptPacket packet)
        {
        }
    }
}
