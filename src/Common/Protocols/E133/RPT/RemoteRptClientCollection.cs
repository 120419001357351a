/*
 * Keeps the remote RPT clients known to a controller, keyed by CID so each CID has at most one
 * entry. Add replaces any entry with the same CID, Remove ignores an unknown CID, and the indexer
 * returns null instead of throwing, so callers check Contains or test for null. Enumeration
 * follows the dictionary's values, in no set order.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace QuataNex.Common.Protocols.E133.RPT
{
    public class RemoteRptClientCollection : IEnumerable<RemoteRptClient>
    {
        private readonly Dictionary<Guid, RemoteRptClient> clients = new Dictionary<Guid, RemoteRptClient>();

        public bool Contains(Guid cid)
        {
            return clients.ContainsKey(cid);
        }

        public void Add(RemoteRptClient client)
        {
            clients[client.Cid] = client;
        }

        public void Remove(Guid cid)
        {
            clients.Remove(cid);
        }

        /// <summary>
        /// Null when the CID is not known.
        /// </summary>
        public RemoteRptClient this[Guid cid]
        {
            get
            {
                clients.TryGetValue(cid, out var client);
                return client;
            }
        }

        public IEnumerator<RemoteRptClient> GetEnumerator()
        {
            return clients.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
