/*
 * Keeps an mDNS resource-record cache for one virtual network device and turns lookups that miss
 * it into delayed, batched multicast queries. The multicast service's receive events only enqueue
 * messages. FastTick drains those queues into DNSCache, then sends the queued questions with known
 * answers taken from the cache, unless a recent send is still holding transmission back. Tick runs
 * the expiry sweep over DNSCache under a lock on it and prunes QueryCache. The Resolve methods
 * only read the cache and queue a query on a miss, so a caller gets null or an empty result until
 * a response has been cached and it asks again; nothing arrives until Start attaches the handlers.
 */
using Makaretu.Dns;
using QuataNex.Common.Ticks;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;

namespace QuataNex.LPE.Core.NetworkStacks
{
    /// <summary>
    /// Mutable state sits in concurrent collections or behind locks because the receive handlers,
    /// FastTick and Tick may run on different threads.
    /// </summary>
    public class DnsSDApplication : IManagedTick
    {        
        /// <summary>
        /// Filled by the receive handlers and drained by FastTick. ClearCache swaps in new queues
        /// rather than draining them, which drops any message still waiting.
        /// </summary>
        private ConcurrentQueue<MessageEventArgs> receivedDnsResponses = new ConcurrentQueue<MessageEventArgs>();
        private ConcurrentQueue<MessageEventArgs> receivedDnsQuery = new ConcurrentQueue<MessageEventArgs>();
        /// <summary>
        /// Maps a canonical name, then a record type, to the cached records for that pair. A name
        /// entry is removed once its last type entry empties.
        /// </summary>
        private ConcurrentDictionary<string, ConcurrentDictionary<DnsType, CachedResourceRecords>> DNSCache = new ConcurrentDictionary<string, ConcurrentDictionary<DnsType, CachedResourceRecords>>();
        /// <summary>
        /// Queries heard from other hosts, keyed by name and type.
        /// CheckKnownAnswersOfRecievedQueries reads it, and Tick and ClearCache prune it.
        /// </summary>
        private ConcurrentDictionary<DnsKey, PreviouslyReceivedQuestions> QueryCache = new ConcurrentDictionary<DnsKey, PreviouslyReceivedQuestions>();
        public string ApplicationTickRunnerName { get; }
        /// <summary>
        /// Pending outgoing questions, at most one per name and type, because QueueQuery ignores a
        /// key that is already present.
        /// </summary>
        private ConcurrentDictionary<DnsKey, QueuedQuery> queryQueue = new ConcurrentDictionary<DnsKey, QueuedQuery>();

        private readonly log4net.ILog Log;
        

        /// <summary>
        /// Registers this instance on the runner that the static constructor created, which the
        /// language runs before any instance constructor.
        /// </summary>
        private DnsSDApplication(log4net.ILog log,  string applicationTickRunnerName)
        {
            this.Log = log;
            this.ApplicationTickRunnerName = applicationTickRunnerName;
            TickManager.RequestTicks(TickRunnerName, this, null);
        }

        public DnsSDApplication(IVirtualNetworkDevice virtualNetworkDevice, log4net.ILog log, string applicationTickRunnerName) :this(log, applicationTickRunnerName)
        {
            this.multicastService = new MulticastServiceVirtual(virtualNetworkDevice, log);
        }
       

        private void MulticastService_AnswerReceived(object sender, MessageEventArgs e)
        {
            // Truncated messages are not cached. Their arrival time lengthens the delay that
            // GetRandomDelayForQuery picks for queries queued within the next second.
            if(e.Message.TC)
            {
                LastTCQueryReceivedAt = TickManager.Now;
                return;
            }
            
            // Only queued here; the parse into the cache happens on the next FastTick.
            receivedDnsResponses.Enqueue(e);
            
        }
       

        private void MulticastService_QueryReceived(object sender, MessageEventArgs e)
        {
            // Handled like a truncated response: the time is recorded and the message is dropped.
            if(e.Message.TC)
            {
                LastTCQueryReceivedAt = TickManager.Now;
                return;
            }
            
            receivedDnsQuery.Enqueue(e);
        }
        
        /// <summary>
        /// Incoming messages are processed on every call. Outgoing ones wait while
        /// LastApplicationTickWhereQueryWasSent, set 50 ms past the last send, is still ahead of
        /// tick.
        /// </summary>
        public void FastTick(long tick)
        {
            ProcessIncomingMessages(tick);
            if (LastApplicationTickWhereQueryWasSent > tick)
                return;

            ProcessOutgoingMessages(tick);
        }

        private void ProcessIncomingMessages(long tick)
        {
            while (receivedDnsResponses.TryDequeue(out var e))
            {
                ProcessResponseMessage(e, tick);
            }

            while (receivedDnsQuery.TryDequeue(out var e))
            {
                ProcessQueryMessage(e, tick);
            }
        }

        private void ProcessOutgoingMessages(long tick)
        {
            if(queryQueue.Count == 0)
                return;

            // The first pass only decides whether anything is due. Example: if A is due now and B
            // is due 80 ms later, the second pass sends both A and B in this batch, because it
            // walks every key and not only the due ones.
            bool queriesAreWaitingToSend = false;
            foreach (var dnskey in queryQueue.Keys)
            {
                if (queryQueue.TryGetValue(dnskey, out QueuedQuery queryToSend))
                {
                    if(queryToSend.transmitAttemptTick <= tick)
                    {
                        queriesAreWaitingToSend = true;
                    }
                }
            }

            if (!queriesAreWaitingToSend)
                return;

            List<Question> questionsToSend = new List<Question>();
            foreach (var questionKey in queryQueue.Keys)
            {
                // A question whose answers were already listed by every recent asker is dropped
                // instead of sent.
                if (CheckKnownAnswersOfRecievedQueries(questionKey, tick))
                {
                    queryQueue.TryRemove(questionKey, out QueuedQuery QueryThatIsNowRedundont);
                    continue;
                }
                
                questionsToSend.Add(new Question()
                {
                    Class = DnsClass.IN,
                    Name = questionKey.Canonical,
                    Type = questionKey.Type
                });
                // Keys is a snapshot, so a query queued after it was taken stays in the queue for
                // a later pass.
                queryQueue.TryRemove(questionKey, out QueuedQuery QueryThatWillSend);
            }

            // The known-answer list holds the cached records still in the first half of their TTL
            // for each question, so responders can leave out answers this host already holds.
            var knownAnswers = new List<ResourceRecord>();
            foreach (var question in questionsToSend)
            {
                knownAnswers.AddRange(GetKnownAnswersFromCache(question.Name.ToCanonical().ToString(), question.Type, tick));
            }

            // The multicast service splits the questions and known answers into one or more
            // messages, and every send pushes the hold-off to tick plus 50 ms.
            var messages = multicastService.PrepareMessagesToSend(questionsToSend, knownAnswers);
            foreach (var message in messages)
            {
                LastApplicationTickWhereQueryWasSent = tick + POST_TRANSMISSION_DELAY;
                multicastService.SendQuery(message);
             } 
            
            
        }

        /// <summary>
        /// Returns true only if a QueryCache entry exists with at least one received query and
        /// every known answer in those queries is also among our own known answers. A received
        /// query with no known answers passes, so an entry whose queries list none at all also
        /// yields true.
        /// </summary>
        private bool CheckKnownAnswersOfRecievedQueries(DnsKey key, long tick)
        {
            if (QueryCache.TryGetValue(key, out var previouslyReceivedQuestion))
            {
                var receivedQueries = previouslyReceivedQuestion.RecievedQueries;

                if (receivedQueries.Count == 0)
                    return false;

                var ourAnswers = GetKnownAnswersFromCache(key.Canonical, key.Type, tick);
                foreach (var receivedQuery in receivedQueries)
                {
                    if (receivedQuery.KnownAnswers.Count == 0)
                        continue;

                    foreach (var ka in receivedQuery.KnownAnswers)
                    {
                        if (!ourAnswers.Contains(ka))
                            return false;
                    }
                }
                
                return true;
            }
            return false;
        }


        /// <summary>
        /// Records from the answer, authority and additional sections are all cached the same way.
        /// </summary>
        private void ProcessResponseMessage(MessageEventArgs messageEvent, long tick)
        {
            if (!messageEvent.Message.IsResponse)
            {
                Log.Warn("mDNS Response message handler received a query.");
                return;
            }
            
            //Not likely we will know all the answers, but may as well cache the ones we know.
            // The clean-up tick runs on another thread and holds the same lock, so it cannot delete
            // a name entry between its creation here and the record being added to it.
            lock (DNSCache)
            {
                foreach (var r in messageEvent.Message.Answers)
                {
                    ProcessRR(r, tick);
                }
                foreach (var r in messageEvent.Message.AuthorityRecords)
                {
                    ProcessRR(r, tick);
                }
                foreach (var r in messageEvent.Message.AdditionalRecords)
                {
                    ProcessRR(r, tick);
                }
            }
        }

        private void ProcessRR(ResourceRecord record, long tick)
        {
            var newCacheFlushState = false;
            // The top bit is stripped from the record itself before the class check. A flushed IN
            // record (0x8001) becomes plain IN (1) and is kept, and the cached copy carries the
            // bare class.
            if ((record.Class & CacheRecordFlushFlag) == CacheRecordFlushFlag)
            {
                newCacheFlushState = true;
                record.Class &= ~CacheRecordFlushFlag;
            }

            // Only class IN records are cached.
            if (record.Class != DnsClass.IN)
                return;
            

            var key = record.CanonicalName;
            // Get-or-add for the name entry, then the same for the type entry. Both happen under
            // the DNSCache lock taken by ProcessResponseMessage.
            if(!DNSCache.TryGetValue(key, out var dict))
            {
                dict = new ConcurrentDictionary<DnsType, CachedResourceRecords>();
                if (!DNSCache.TryAdd(key, dict))
                {
                    Log.Warn("Failed to add " + key + " to cache.");
                }
            }
            
            if(!dict.TryGetValue(record.Type, out var cachedRR))
            {
                cachedRR = new CachedResourceRecords(record.CanonicalName, record.Type);
                if (!dict.TryAdd(record.Type, cachedRR))
                {
                    Log.Warn($"Failed to cache DNS record. Type {record.Type}. {record}");
                }
            }
            
            if(cachedRR == null)
            {
                Log.Error($"There was an error trying to cache an mDNS response record. {record.CanonicalName}:{record.Type}");
                return;
            }
            
            // Update either refreshes an equal cached record or appends a new one. With the flush
            // bit set it also expires older siblings.
            cachedRR.Update(record, newCacheFlushState, tick);
            if(cachedRR.Records.Count == 0)
            {
                Log.Error($"Should have at least one record in the cache.");
            }

        }
        
        private void ProcessQueryMessage(MessageEventArgs messageEvent, long tick)
        {
            if (!messageEvent.Message.IsQuery)
            {
                Log.Warn("mDNS Query message handler received a response.");
                return;
            }

            foreach (var q in messageEvent.Message.Questions)
            {
                ProcessQuery(q, messageEvent.Message, messageEvent.RemoteEndPoint.Address, tick);
            }                    
        }

        private void ProcessQuery(Question question, Message msg, IPAddress srcAddress, long tick)
        {
            // The same top bit is cleared from the question's class before the class is examined.
            if ((question.Class & CacheRecordFlushFlag) == CacheRecordFlushFlag)
            {
                question.Class &= ~CacheRecordFlushFlag;
            }

            switch (question.Class)
            {
                default:
                    break;
            }
        }
        
        [DebuggerStepThrough]
        public IReadOnlyCollection<PTRRecord> ResolveSinglePtr(params string[] labels)
        {
            // Single mode returns the cached PTRs without querying whenever at least one is
            // cached.
            var domainName = StrArrayToDomainName(labels);
            return ResolvePtr(domainName, true);
            
        }

        /// <summary>
        /// Lower-cases each label and joins them with dots, e.g. {"_http", "_TCP", "local"} becomes
        /// "_http._tcp.local". Null or empty input throws, and a null label throws
        /// NullReferenceException from ToLowerInvariant.
        /// </summary>
        private static string StrArrayToDomainName(string[] labels)
        {
            if(labels == null)
            {
                throw new ArgumentNullException(nameof(labels));
            }

            if(labels.Length == 0)
            {
                throw new ArgumentException("At least one label is required.");
            }


            return string.Join(".", labels.Select(l => l.ToLowerInvariant()));
        }

        [DebuggerStepThrough]
        public IReadOnlyCollection<PTRRecord> ResolveMultiplePtr(params string[] labels)
        {

            // Multiple mode queues a PTR query on every call, even when records are cached, unless
            // the same query is already pending.
            var domainName = StrArrayToDomainName(labels);
            return ResolvePtr(domainName, false);


        }
        /// <summary>
        /// Returns what is cached now, which may be empty. Answers to the queued query show up only
        /// on a later call, once a response has been cached.
        /// </summary>
        public IReadOnlyCollection<PTRRecord> ResolvePtr(string domainName, bool singleRecordExpected = false)
        {

            domainName = domainName.ToLower();
            // Names longer than 255 characters throw before the cache or the queue is touched.
            if (domainName.Length > 255)
                throw new ArgumentException("Domain name is too long to fit in a DNS message");
            
            var PTR_records = GetResourceRecordsFromCache<PTRRecord>(domainName, DnsType.PTR);
            
            if (singleRecordExpected && PTR_records.Length > 0)
                return PTR_records;

            QueueQuery(domainName, DnsType.PTR);


            return PTR_records;
        } 

        internal SRVRecord ResolveSRV(string domainName)
        {
            

            if (domainName == null) throw new ArgumentNullException("Name cannot be null.");
            domainName = domainName.ToLowerInvariant();
            
            var srvRecArr = GetResourceRecordsFromCache<SRVRecord>(domainName, DnsType.SRV);

            // A cached SRV is returned only when exactly one exists. With none or several, a query
            // is queued and null is returned. The as-cast in GetResourceRecordsFromCache can yield
            // null, hence the null check.
            if(srvRecArr.Count() == 1)
            {
                var srvRec = srvRecArr[0];
                if (srvRec != null)
                {
                    return srvRec;
                }
            }    

            QueueQuery(domainName, DnsType.SRV);
            return null;
        }

        

       

        /// <summary>
        /// Follows the same rule as ResolveSRV: exactly one cached A record gives its address;
        /// otherwise an A query is queued and null is returned, so callers poll.
        /// </summary>
        public IPAddress ResolveAAddress(params string[] names)
        {
            var domainName = StrArrayToDomainName(names);
            var arecs = GetResourceRecordsFromCache<ARecord>(domainName, DnsType.A);

            if (arecs.Count() == 1)
            {
                var arec = arecs[0];
                if (arec != null)
                    return arec.Address;
            }            
            QueueQuery(domainName, DnsType.A);
            return null;
            
        }

        /// <summary>
        /// AAAA counterpart of ResolveAAddress, with the same one-record rule.
        /// </summary>
        public IPAddress ResolveAAAAAddress(params string[] names)
        {
            var domainName = StrArrayToDomainName(names);
            var arecs = GetResourceRecordsFromCache<AAAARecord>(domainName, DnsType.AAAA);

            if (arecs.Count() == 1)
            {
                var arec = arecs[0];
                if (arec != null)
                    return arec.Address;
            }

            QueueQuery(domainName, DnsType.AAAA);
            return null;
        }


        /// <summary>
        /// Queue's the query for transmission.  
        /// </summary>
        private void QueueQuery(string name, DnsType type)
        {
            // The key uses the name exactly as given. It matches later lookups only because
            // callers lower-case first, since DnsKey equality is case-sensitive.
            var key = new DnsKey(name, type);
            if (queryQueue.ContainsKey(key))
                return;

            // This value is a delay, not a tick; QueuedQuery adds it to TickManager.Now to get the
            // due tick.
            long transmitAttemptTick = GetRandomDelayForQuery();

            // TryAdd also fails silently if another thread queued the same key after the
            // ContainsKey check.
            queryQueue.TryAdd(key, new QueuedQuery(name, type, transmitAttemptTick));
        }


        /// <summary>
        /// Strips trailing dots, so "host.local." and "host.local" find the same entry, and returns
        /// an empty array when nothing is cached. Records hides entries marked expired, and the
        /// as-cast gives null for a record of another CLR type.
        /// </summary>
        private T[] GetResourceRecordsFromCache<T>(string canonicalName, DnsType dnsType) where T : ResourceRecord
        {
            canonicalName = canonicalName.TrimEnd('.');

            if (DNSCache.TryGetValue(canonicalName, out var canRecords))
            {
                if (canRecords.TryGetValue(dnsType, out var cachedRecords))
                {
                    var records = cachedRecords.Records;
                    if (records.Any())
                    {
                        return records.Select(r => r.RR as T).ToArray();
                    }
                }
            }
            return new T[0];
        }
        
        /// <summary>
        /// Messages start feeding the receive queues only once these handlers are attached.
        /// </summary>
        public void Start()
        {
            multicastService.Start();
            multicastService.AnswerReceived += MulticastService_AnswerReceived;
            multicastService.QueryReceived += MulticastService_QueryReceived;
        }

        /// <summary>
        /// After the service stops, ClearCache drops all cached records, pending queries and
        /// unprocessed messages.
        /// </summary>
        public void Stop()
        {

            multicastService.Stop();            
            ClearCache();
        }

        public void ClearCache()
        {
            DNSCache.Clear();
            queryQueue.Clear();
            receivedDnsQuery = new ConcurrentQueue<MessageEventArgs>();
            receivedDnsResponses = new ConcurrentQueue<MessageEventArgs>();
            QueryCache.Clear();
        }

        string IManagedTick.ProcessName => "mDNS cache.";

        private bool tickHasStopped = false;
        bool IManagedTick.HasStopped => tickHasStopped;


        /// <summary>
        /// Only sets the flag that HasStopped reports, and reports success.
        /// </summary>
        bool IManagedTick.StopTask()
        {
            tickHasStopped = true;
            return true;
        }


        /// <summary>
        /// The DNSCache lock pairs with the one in ProcessResponseMessage. QueryCache is pruned
        /// outside it because its entries use their own locks.
        /// </summary>
        void ITick.Tick(long tick)
        {
            lock (DNSCache)
                CleanUpDnsCache(tick);
            CleanUpReceivedQueriesCache(tick);
        }

        private void CleanUpDnsCache(long tick)
        {
            if (!DNSCache.Any())
                return;
            

            // Keys are copied to arrays so that entries can be removed while iterating.
            var canonicalNameKeys = DNSCache.Keys.ToArray();
            foreach(var canonicalName in canonicalNameKeys)
            {
                ConcurrentDictionary<DnsType, CachedResourceRecords> canonicalDict = DNSCache[canonicalName];
                
                if (canonicalDict.Any())
                {
                    var typecachedKeys = canonicalDict.Keys.ToArray();
                    foreach (var typeKey in typecachedKeys)
                    {
                        var cachedResourceRecord = canonicalDict[typeKey];
                        // A null entry is dropped outright.
                        if(cachedResourceRecord == null)
                        {
                            canonicalDict.TryRemove(typeKey, out var rrString);
                            continue;
                        }
                        // CleanUp removes records past ExpiryTick. An emptied type entry is
                        // removed; any other entry is checked for a due refresh.
                        cachedResourceRecord.CleanUp(tick);

                        if (cachedResourceRecord.ShouldDelete())
                        {
                            canonicalDict.TryRemove(typeKey, out var rrString);
                            continue;
                        }
                        else
                        {
                            if (cachedResourceRecord.ShouldSendRefreshQuery(tick, out string domain, out DnsType type))
                            {
                                QueueRefereshQuery(domain, type);
                            }
                        }

                    }
                }

                // A name entry left with no types is removed.
                if (!canonicalDict.Any())
                {
                    DNSCache.TryRemove(canonicalName, out var cDict);
                }
            }            
        }

        private void CleanUpReceivedQueriesCache(long tick)
        {
            if (!QueryCache.Any())
                return;

            // ConcurrentDictionary.Keys returns a snapshot, so TryRemove inside the loop is
            // allowed.
            foreach (var key in QueryCache.Keys)
            {
                var ReceivedQuery = QueryCache[key];
                // An entry goes once every sender's question is more than a second old; later
                // updates from the same sender do not extend that second.
                ReceivedQuery.CleanUp(tick);
                if (ReceivedQuery.ShouldDelete())
                {
                    QueryCache.TryRemove(key, out var rq);
                }
            }
        }
        
        private void QueueRefereshQuery(string domain, DnsType type)
        {
        }

        

        /// <summary>
        /// Looks up the name as given, without trimming dots. The per-type dictionary holds at most
        /// one entry for the type, and KnownAnswers keeps only records whose half-life has not
        /// passed.
        /// </summary>
        private IReadOnlyList<ResourceRecord> GetKnownAnswersFromCache(string domainName, DnsType type, long tick)
        {
            if(DNSCache.TryGetValue(domainName, out var domainResoureRecords))
            {
                return domainResoureRecords.Where(r => r.Value.Type == type).SelectMany(r => r.Value.KnownAnswers(tick)).ToList();
            }

            return new ResourceRecord[0];
        }

        public string PrintDnsCache()
        {
            StringBuilder sb = new StringBuilder();
            if (!DNSCache.Any())
            {
                return "DNS Cache is empty.";
            }

            foreach(var domainResult in DNSCache)
            {
                if(domainResult.Value.Any())
                {
                    sb.AppendLine("DNS Cache for " + domainResult.Key);
                    foreach (var rrResult in domainResult.Value)
                    {
                        foreach (var r in rrResult.Value.Records)
                        {
                            sb.AppendLine($"\tRecord Type: {r.RR.Type}");
                            // ExpiryTick is in UTC ticks, so the remaining lifetime is measured
                            // against DateTime.UtcNow. A record that has expired but not yet been
                            // swept prints a negative number.
                            var ttl  = (int)TimeSpan.FromTicks(r.ExpiryTick - DateTime.UtcNow.Ticks).TotalSeconds;
                            sb.AppendLine($"\t\tExpires in: {ttl} seconds");
                            if (r.RR is AddressRecord ar)
                            {
                                sb.AppendLine($"\t\tIP Address: {ar.Address}");
                                continue;
                            }
                            else if (r.RR is TXTRecord txt)
                            {
                                foreach(var str in txt.Strings)
                                {
                                    sb.AppendLine("\t\t" + str);
                                }
                                continue;
                            }
                            else if (r.RR is SRVRecord srv)
                            {
                                sb.AppendLine($"\t\tTarget: {srv.Target}");
                                sb.AppendLine($"\t\tPort: {srv.Port}");
                                sb.AppendLine($"\t\tPriority: {srv.Priority}");
                                sb.AppendLine($"\t\tWeight: {srv.Weight}");
                                continue;
                            }
                            else if (r.RR is PTRRecord ptr)
                            {
                                sb.AppendLine($"\t\tPointer: {ptr.DomainName}");
                                continue;
                            }
                            sb.AppendLine($"\t\t{r.RR}");
                        }
                    }
                    sb.AppendLine("");
                }
            }
            sb.AppendLine("END OF CACHE");
            return sb.ToString();
        }

        /// <summary>
        /// Holds every cached record for one canonical name and record type; changes to the list
        /// happen under lock(this).
        /// </summary>
        private class CachedResourceRecords
        {
            public CachedResourceRecords(string canonicalName, DnsType type)
            {
                this.CanonicalName = canonicalName;
                this.Type = type;
            }
            public string CanonicalName { get; private set; }
            public DnsType Type { get; private set; }
            
            private List<ResourceRecordCached> records = new List<ResourceRecordCached>();
            /// <summary>
            /// Returns a copy that leaves out records whose HalfTimeTick equals LastUpdatedTick,
            /// which SetExpired and a zero TTL produce. Those records stay in the list only until
            /// CleanUp drops them.
            /// </summary>
            internal IReadOnlyCollection<ResourceRecordCached> Records
            {
                get
                {
                    if (records.Count == 0)
                        return new ResourceRecordCached[0];
                    List<ResourceRecordCached> rtrn = new List<ResourceRecordCached>();
                    lock(this)
                    {
                        foreach(var r in records)
                        {
                            if(r.HalfTimeTick != r.LastUpdatedTick)
                            {
                                rtrn.Add(r);
                            }
                        }
                    }
                    return rtrn;
                }
            }

            /// <summary>
            /// The local-minus-UTC offset in ticks, taken once when the type initialises; at UTC+2
            /// it is 72,000,000,000. Subtracting it turns a local-time Ticks value into UTC ticks.
            /// </summary>
            private static long NowTimeDifference = (DateTime.Now - DateTime.UtcNow).Ticks;
            /// <summary>
            /// One cached record together with its refresh and expiry timeline.
            /// </summary>
            internal class ResourceRecordCached
            {

                public ResourceRecord RR;
                public ResourceRecordCached(ResourceRecord record)
                {
                    this.RR = record;
                    Update(record);
                }

                public long LastUpdatedTick;
                public long HalfTimeTick;
                public long ExpiryTick;

                public long[] RefreshTimes = new long[4];

                /// <summary>
                /// Changes nothing and returns false unless the record equals the stored one by
                /// ResourceRecord.Equals. The constructor stores the record first, so its call
                /// compares the record with itself.
                /// </summary>
                public bool Update(ResourceRecord record)
                {
                    if (!record.Equals(this.RR))
                        return false;

                    this.RR = record;
                    RefreshTimes[0] = 0;
                    RefreshTimes[1] = 0;
                    RefreshTimes[2] = 0;
                    RefreshTimes[3] = 0;
                    // Example: a TTL of 120 s gives ExpiryTick = LastUpdatedTick + 1,200,000,000
                    // and HalfTimeTick = LastUpdatedTick + 600,000,000.
                    LastUpdatedTick = (RR.CreationTime.Ticks - NowTimeDifference);
                    ExpiryTick = LastUpdatedTick + RR.TTL.Ticks;
                    HalfTimeTick = LastUpdatedTick + (RR.TTL.Ticks / 2);

                    SetNextTTLRefreshTick();

                    // A zero TTL is a goodbye record. It is kept one more second but hidden at
                    // once, because SetExpired makes HalfTimeTick equal LastUpdatedTick.
                    if(RR.TTL == System.TimeSpan.Zero)
                    {
                        SetExpired(LastUpdatedTick);
                    }

                    return true;
                }

                /// <summary>
                /// A record marked expired never asks for a refresh; otherwise any non-zero slot
                /// lower than tick triggers one.
                /// </summary>
                public bool ShouldSendRefreshQuery(long tick)
                {
                    if (LastUpdatedTick == HalfTimeTick)
                        return false;
                    for (int i = 0; i < RefreshTimes.Length; i++)
                    {
                        var refreshTime = RefreshTimes[i];
                        if (refreshTime > 0 && refreshTime < tick)
                        {
                            return true;
                        }
                    }
                    return false;
                }

                /// <summary>
                /// Update zeroes every slot first, so this fills slot 0 with the TTL length in
                /// ticks, ExpiryTick minus LastUpdatedTick.
                /// </summary>
                private void SetNextTTLRefreshTick()
                {
                    for (int i = 0; i < RefreshTimes.Length; i++)
                    {
                        if (RefreshTimes[i] == 0)
                        {
                            var time = ExpiryTick - LastUpdatedTick;
                            RefreshTimes[i] = time;
                            return;
                        }
                    }
                }

                public bool ShouldDelete(long tick)
                {
                    return ExpiryTick < tick;
                }

                /// <summary>
                /// Known answers are limited to records in the first half of their TTL, so a
                /// responder still re-sends a record this host is about to lose.
                /// </summary>
                public bool ShouldIncludeInKnownAnswers(long tick)
                {
                    if (tick > HalfTimeTick)
                        return false;

                    return true;
                }

                /// <summary>
                /// Keeps the record one more second past tick and hides it by making HalfTimeTick
                /// equal LastUpdatedTick. It also leaves the known answers once tick passes
                /// LastUpdatedTick.
                /// </summary>
                internal void SetExpired(long tick)
                {
                    ExpiryTick = tick + TimeSpan.TicksPerSecond;
                    HalfTimeTick = LastUpdatedTick;
                }
            }



            /// <summary>
            /// Name and type must match this entry; otherwise the record is ignored.
            /// </summary>
            public void Update(ResourceRecord record, bool flushCache, long tick)
            {
                if (record.CanonicalName != CanonicalName)
                    return;
                if (record.Type != Type)
                    return;
                
                lock (this)
                {
                    if (records.Count == 0)
                    {
                        records.Add(new ResourceRecordCached(record));
                        return;
                    }
                    // Flush grace example: a flush at tick T expires a sibling last updated at T −
                    // 3 s (its ExpiryTick becomes T + 1 s), but leaves one updated at T − 0.5 s,
                    // which falls inside the one-second window.
                    var expireTick = tick - TimeSpan.TicksPerSecond;

                    ResourceRecordCached updatedRecord = null;

                    foreach (var r in records)
                    {
                        // The short-circuit lets only the first equal record refresh. Without the
                        // flush bit, the loop stops right after that match.
                        if (updatedRecord == null && r.Update(record))
                        {
                            updatedRecord = r;
                            continue;
                        }

                        if (flushCache)
                        {
                            if (r.LastUpdatedTick < expireTick)
                            {
                                r.SetExpired(tick);
                            }
                        }
                        else if (updatedRecord != null)
                        {
                            break; //We are at the end of the list before r.LastUpdated is outside the time frame.
                        }
                    }

                    // When no equal record is found, a new one is appended, so distinct records of
                    // one name and type, such as several addresses or PTRs, build up side by side.
                    if(updatedRecord == null)
                        records.Add(new ResourceRecordCached(record));
                }
            }

            public void CleanUp(long tick)
            {
                lock(this)
                {
                    // Drops every record whose ExpiryTick is already behind tick.
                    records.RemoveAll(r => r.ShouldDelete(tick));
                }
            }

            public bool ShouldSendRefreshQuery(long tick, out string domain, out DnsType type)
            {
                // The out values are set before the lock, so they are filled whatever the method
                // returns.
                domain = this.CanonicalName;
                type = this.Type;
                lock (this)
                {
                    foreach (var r in this.records)
                    {
                        if (r.ShouldSendRefreshQuery(tick))
                            return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// Copies, under the lock, the records still in the first half of their TTL at tick.
            /// </summary>
            internal IReadOnlyCollection<ResourceRecord> KnownAnswers(long tick)
            {
                if (records.Count == 0)
                    return new ResourceRecord[0];
                List<ResourceRecord> knownAnswers = new List<ResourceRecord>();

                lock (this)
                {
                    foreach (var r in this.records)
                    {
                        if (r.ShouldIncludeInKnownAnswers(tick))
                            knownAnswers.Add(r.RR);
                    }
                }
                return knownAnswers;
            }

            /// <summary>
            /// Read without the lock. Tick calls it right after CleanUp to drop an emptied type
            /// entry.
            /// </summary>
            internal bool ShouldDelete()
            {
                return records.Count == 0;
            }
        }
        /// <summary>
        /// Queries heard for one name and type, grouped by sender address.
        /// </summary>
        private class PreviouslyReceivedQuestions
        {
            private DnsKey Key { get; }
            /// <summary>
            /// A copy taken under the lock, so callers can iterate while Update adds entries.
            /// </summary>
            internal IReadOnlyCollection<QuestionCached> RecievedQueries
            {
                get
                {
                    if (recievedQueries.Count == 0)
                        return new QuestionCached[0];
                    List<QuestionCached> rtrn = new List<QuestionCached>();
                    lock (this)
                    {
                        foreach (var r in recievedQueries)
                        {                           
                            rtrn.Add(r);
                            
                        }
                    }
                    return rtrn;
                }
            }

            public PreviouslyReceivedQuestions(DnsKey key)
            {
                this.Key = key;

            }
            private List<QuestionCached> recievedQueries = new List<QuestionCached>();

            internal class QuestionCached
            {
                /// <summary>
                /// Each cached question expires one second after TickManager.Now at creation. Later
                /// Update calls add known answers but do not extend that second.
                /// </summary>
                public QuestionCached(DnsKey key, IPAddress srcAddress)
                {
                    this.Key = key;
                    this.SrcAddress = srcAddress;
                    this.CreatedTick = TickManager.Now;
                    this.ExpiryTick = CreatedTick + TimeSpan.TicksPerSecond;
                }

                public DnsKey Key { get; }
                public IPAddress SrcAddress { get; }
                public List<ResourceRecord> KnownAnswers = new List<ResourceRecord>();
                public long CreatedTick;
                public long ExpiryTick;

                /// <summary>
                /// Collects only the answers whose type and canonical name match the key. Answers
                /// from repeated messages are appended to the same list.
                /// </summary>
                public void Update(Message msg)
                {
                    foreach(var ka in msg.Answers)
                    {
                        if (ka.Type != Key.Type)
                            continue;
                        if (ka.CanonicalName != Key.Canonical)
                            continue;

                        KnownAnswers.Add(ka);
                    }
                }

                public bool ShouldDelete(long tick)
                {
                    return ExpiryTick < tick;
                }

                private static long NowTimeDifference = (DateTime.Now - DateTime.UtcNow).Ticks;
            }
            /// <summary>
            /// Finds the sender's entry or creates one, then merges this message's matching answers
            /// into it, all under the lock.
            /// </summary>
            public void Update(IPAddress senderIP, Message msg)
            {
                lock (this)
                {
                    var q = recievedQueries.Where(r => r.SrcAddress == senderIP).FirstOrDefault();
                    if (q == null)
                    {
                        q  = new QuestionCached(this.Key, senderIP);
                        q.Update(msg);
                        recievedQueries.Add(q);
                    }
                    else
                    {
                        q.Update(msg);
                    }
                    
                }
            }

            public void CleanUp(long tick)
            {
                lock (this)
                {
                    recievedQueries.RemoveAll(r => r.ShouldDelete(tick));
                }
            }
            public bool ShouldDelete()
            {
                return recievedQueries.Count == 0;
            }
        }
        /// <summary>
        /// One runner shared by every instance. The static constructor creates it with
        /// TickSleepTime, and each instance registers on it.
        /// </summary>
        public const string TickRunnerName = "Virtual mDNS Applications";
        private const int TickSleepTime = 10;
        /// <summary>
        /// One Random shared by every instance for query delays.
        /// </summary>
        private readonly static Random rnd = new Random();

        /// <summary>
        /// The language runs this once, before the first instance or static member use, so the
        /// runner exists before any constructor calls RequestTicks.
        /// </summary>
        static DnsSDApplication()
        {
            TickManager.CreateRunner(TickRunnerName, TickSleepTime);
        }
        private MulticastServiceBase multicastService;

        /// <summary>
        /// The top bit of the class field, the mDNS cache flush flag (RFC 6762 section 10.2).
        /// </summary>
        private const DnsClass CacheRecordFlushFlag = (DnsClass)0x8000;
        /// <summary>
        /// Static, so the 50 ms post-send hold-off set by one instance applies to every instance.
        /// </summary>
        private static long LastApplicationTickWhereQueryWasSent;
        /// <summary>
        /// Dictionary key for a name plus a type. Equals compares Canonical with ordinal,
        /// case-sensitive string equality, so "Host.local" and "host.local" are different keys. The
        /// hash is computed once from the name and the type name.
        /// </summary>
        private struct DnsKey
        {
            public DnsKey(string domainName, DnsType type)
            {
                this.Type = type;
                this.Canonical = domainName;
                this.Hash = (Canonical + Type.ToString()).GetHashCode();
            }
            public DnsType Type;
            public string Canonical;
            public override bool Equals(object obj)
            {
                if (obj == null)
                    return false;
                if(obj is DnsKey)
                {
                    var k = (DnsKey)obj;
                    if (k.Type != this.Type)
                        return false;
                    if (k.Canonical != this.Canonical)
                        return false;

                    return true;
                }
                return false;
            }

            private int Hash;
            public override int GetHashCode()
            {
                return Hash;
            }
        }

        /// <summary>
        /// transmitAttemptTick is createdTick plus the random delay; ProcessOutgoingMessages
        /// compares it with the tick passed to FastTick.
        /// </summary>
        private struct QueuedQuery
        {
            public QueuedQuery(DomainName name, DnsType type, long delay)
            {
                Name = name;
                Type = type;

                this.createdTick = TickManager.Now;
                transmitAttemptTick = createdTick + delay;
            }
            public DomainName Name;
            public DnsType Type;
            public long createdTick;
            public long transmitAttemptTick;
        }

        /// <summary>
        /// 50 ms is 500,000 ticks.
        /// </summary>
        private const long POST_TRANSMISSION_DELAY = TimeSpan.TicksPerMillisecond * 50;
        /// <summary>
        /// Written by the receive handlers and read by GetRandomDelayForQuery.
        /// </summary>
        private long LastTCQueryReceivedAt;

        /// <summary>
        /// Normally 20–119 ms, since Random.Next excludes the upper bound. Within one second of a
        /// truncated message it is 400–499 ms: a TC packet at tick T makes a query queued at T +
        /// 0.5 s wait at least 400 ms.
        /// </summary>
        private long GetRandomDelayForQuery()
        {            
            if(LastTCQueryReceivedAt > TickManager.Now - TimeSpan.TicksPerSecond)
            {
                return TimeSpan.FromMilliseconds(rnd.Next(400,500)).Ticks;
            }


            return TimeSpan.FromMilliseconds(rnd.Next(20, 120)).Ticks;
        }
    }
    
    
}
