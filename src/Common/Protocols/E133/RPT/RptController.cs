/*
 * Keeps a table of the other RPT clients on the broker, keyed by CID, for a component acting as a
 * controller. On its first connected tick it asks the broker for the client list. Client-list,
 * add, change and remove messages then update the table, and every connected tick also ticks each
 * remote client. SyncLock guards the table across these paths. RPT requests addressed to the
 * controller's UID go to the remote client that matches the sender CID, while status and
 * notification messages are only logged.
 */
using QuataNex.Common.Protocols.E117;
using QuataNex.Common.Protocols.E120;
using QuataNex.Common.Protocols.E133;
using QuataNex.Common.Protocols.E133.Broker;
using QuataNex.Common.Protocols.E133.LLRP;
using static QuataNex.Common.Protocols.E133.LLRP.Constants;
using QuataNex.Common.Ticks;
using QuataNex.LPE.Core.Protocols.E117;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;


namespace QuataNex.Common.Protocols.E133.RPT
{
    /// <summary>
    /// An RPT Component intended to be a controller on the network.
    /// </summary>
    public class RptController : ARptComponent, IRptController
    {
        /// <summary>
        /// Returns the LLRP Device Target Type ID of RPT Controller.
        /// </summary>
        public override LLRP_COMPONENT_TYPES LlrpType
        {
            get { return LLRP_COMPONENT_TYPES.RPT_CONTROLLER; }
        }
        /// <summary>
        /// Controllers return CONTROLLER as their type, also the DNS-SD _tcp value that identifies the client.
        /// </summary>
        public override Constants.RPT_CLIENT_TYPE RptType
        {
            get { return Constants.RPT_CLIENT_TYPE.CONTROLLER; }
        }

        /// <summary>
        /// Becomes true once REQUEST_CLIENT_LIST has been sent and then stays true, so the request
        /// goes out on the first connected tick only.
        /// </summary>
        private bool Setup = false;

        private RemoteRptClientCollection remoteRptClients = new RemoteRptClientCollection();
        /// <summary>
        /// Guards remoteRptClients, which is read while ticking and changed while handling broker
        /// messages.
        /// </summary>
        private object SyncLock = new object();
        /// <summary>
        /// Constructor
        /// </summary>
        public RptController() : base("RTP Controller", RdmUid.DymanicUidRequest) { }

        /// <summary>
        /// Periodic timer tick.
        /// </summary>
        /// <param name="tick"></param>
        protected override void ComponentConnectedTick(long tick)
        {
            lock (SyncLock)
            {
                // The lock is held for the whole loop, so the table cannot change while clients
                // are being ticked.
                foreach (RemoteRptClient client in remoteRptClients)
                {
                    ((ITick)client).Tick(tick);
                }
            }
            if (!Setup)
            {
                Setup = true;
                BrokerPacket packet = new BrokerPacket(Broker.Constants.BROKER_VECTORS.REQUEST_CLIENT_LIST);
                packet.Root.SenderCid = Cid;
                SendMessageToBroker(packet);
            }
        }

        /// <summary>
        /// Process any messages from the broker not handlded by the ARptComponent.
        /// </summary>
        /// <param name="packet"></param>
        /// <returns></returns>
        protected override bool ComponentProcessReceivedPacket(AcnPacket packet)
        {
            if (packet is BrokerPacket)
            {
                BrokerPacket broker = (BrokerPacket)packet;
                lock (SyncLock)
                {
                    // The full client list and add messages are handled the same way: only CIDs
                    // not yet in the table are added. Every entry is cast to an RPT client entry.
                    if (broker.BrokerPdu is ConnectedClientListPdu)
                    {
                        ConnectedClientListPdu pdu = ((ConnectedClientListPdu)broker.BrokerPdu);
                        foreach (ClientEntryPduBase entry in pdu.Entries)
                        {

                            // The lookup is by CID, so an entry listed twice, or already known
                            // from an earlier message, is added only once.
                            if (!remoteRptClients.Contains(entry.Cid))
                            {
                                Log.Info(string.Format("Found new client {0} ", ((ClientEntryRptPdu)entry).Uid));

                                remoteRptClients.Add(new RemoteRptClient((ClientEntryRptPdu)entry, this));
                            }
                        }
                        return true;
                    }
                    else if (broker.BrokerPdu is ClientAddPdu)
                    {
                        ClientAddPdu pdu = ((ClientAddPdu)broker.BrokerPdu);
                        foreach (ClientEntryPduBase entry in pdu.Entries)
                        {
                            if (!remoteRptClients.Contains(entry.Cid))
                            {
                                Log.Info(string.Format("Added new client {0} ", ((ClientEntryRptPdu)entry).Uid));
                                remoteRptClients.Add(new RemoteRptClient((ClientEntryRptPdu)entry, this));
                            }
                        }
                        return true;
                    }
                    else if (broker.BrokerPdu is ClientEntryChangePdu)
                    {
                        ClientEntryChangePdu pdu = ((ClientEntryChangePdu)broker.BrokerPdu);
                        foreach (ClientEntryPduBase entry in pdu.Entries)
                        {
                            // A change replaces the stored client with a new object built from the
                            // new entry. Changes for unknown CIDs are ignored rather than added.
                            if (remoteRptClients.Contains(entry.Cid))
                            {
                                Log.Info(string.Format("Changed client entry for {0} ", ((ClientEntryRptPdu)entry).Uid));
                                remoteRptClients.Remove(entry.Cid);
                                remoteRptClients.Add(new RemoteRptClient((ClientEntryRptPdu)entry, this));
                            }
                        }
                        return true;
                    }
                    else if (broker.BrokerPdu is ClientRemovePdu)
                    {
                        ClientRemovePdu pdu = ((ClientRemovePdu)broker.BrokerPdu);
                        foreach (ClientEntryPduBase entry in pdu.Entries)
                        {
                            // Removal is by CID; a CID not in the table is ignored.
                            if (remoteRptClients.Contains(entry.Cid))
                            {
                                Log.Info(string.Format("Removed client {0} ", ((ClientEntryRptPdu)entry).Uid));
                                remoteRptClients.Remove(entry.Cid);
                            }
                        }
                        return true;
                    }
                }
            }
            else
            {
                //Common to Device and Controllers is done my the base class.
                if (packet is RptPacket)
                {
                    RptPacket rptPacket = (RptPacket)packet;

                    // Packets aimed at any other endpoint are logged and consumed, so nothing
                    // further handles them.
                    if (rptPacket.RptPdu.DestinationEndPoint != Constants.NULL_ENDPOINT)
                    {
                        Log.Info("Received a packet that was not on the null end point which is illegal for controllers.");
                        return true;
                    }

                    if (rptPacket.RptPdu.RptMessage is RptRequestPdu)
                    {
                        if (rptPacket.RptPdu.DestinationRptUid == Uid)
                        {
                            lock (SyncLock)
                            {
                                // The remote client is looked up by the sender's CID. A sender not
                                // in the table is ignored, but the packet still counts as handled.
                                RemoteRptClient? client = remoteRptClients[rptPacket.Root.SenderCid];
                                if (client != null)
                                {
                                    client.ProcessRpt(rptPacket);
                                }
                            }
                            return true;
                        }
                    }
                    else if (rptPacket.RptPdu.RptMessage is RptStatusPdu)
                    {
                        // A status message is only logged, and the method then returns false.
                        Log.Info(string.Format("Received Status Message from {0}, {1}", rptPacket.RptPdu.SourceRptUid, rptPacket.RptPdu.RptMessage));
                    }
                    else if (rptPacket.RptPdu.RptMessage is RptNotificationPdu)
                    {

                        // Each RDM command in the notification is logged on its own line, numbered
                        // from 0, for example "(0)..." and "(1)...".
                        RptNotificationPdu notification = (RptNotificationPdu)rptPacket.RptPdu.RptMessage;
                        StringBuilder messageBuilder = new StringBuilder();
                        messageBuilder.AppendLine(string.Format("Received Status Message from {0}", rptPacket.RptPdu.SourceRptUid));
                        int i = 0;
                        foreach (RptCommandPdu command in notification.Commands)
                        {
                            messageBuilder.AppendLine(string.Format("({0}){1}", i++, command.RdmData));
                        }
                        Log.Info(messageBuilder.ToString());
                    }
                }
            }
            // Reached by every packet not consumed above, including logged status and notification
            // messages.
            return false;
        }
    }
}
