/*
 * Keeps TCP segments in order of sequence number, using the wrap-around comparisons from
 * UIntExtentions, and caches the head and tail sequence numbers as LowestSequenceNumberInQueue and
 * HighestSequenceNumberInQueue. Enqueue inserts each segment at its sorted place, Dequeue and Peek
 * work from the head, and ClearAcknowledged removes head segments whose data ends at or before an
 * acknowledgment number. Most members lock the instance.
 */
using log4net;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

namespace QuataNex.LPE.Core.NetworkStacks.TCP
{
    internal class TcpSegmentQueue
    {
        #region ClassVariables

        /// <summary>
        /// Held in ascending sequence order, with the lowest number at the head.
        /// </summary>
        private LinkedList<ITcpSegment> SegmentStore = new LinkedList<ITcpSegment>();

        #endregion

        #region Properties

        /// <summary>
        /// These mirror the sequence numbers at the head and tail, and are 0 when the queue is
        /// empty.
        /// </summary>
        public uint LowestSequenceNumberInQueue { get; private set; }
        public uint HighestSequenceNumberInQueue { get; private set; }

        #endregion

        #region Methods

        public int Count
        {
            get
            {
                lock (this)
                {
                    return SegmentStore.Count;
                }
            }
        }

        public bool HasSegments
        {
            get
            {
                return SegmentStore.Any();
            }
        }
        public void Clear()
        {
            SegmentStore.Clear();
            this.LowestSequenceNumberInQueue = 0;
            this.HighestSequenceNumberInQueue = 0;
        }

        //Peek the head of the linked list.
        public ITcpSegment Peek()
        {
            lock (this)
            {
                return SegmentStore.FirstOrDefault();
            }
        }

        public void Enqueue(ITcpSegment received)
        {
            lock (this)
            {
                var node = SegmentStore.Last;
                var ptcpSequenceNumber = received.SequenceNumber;

                if (node == null)
                {
                    SegmentStore.AddFirst(received);
                    this.LowestSequenceNumberInQueue = ptcpSequenceNumber;
                    this.HighestSequenceNumberInQueue = ptcpSequenceNumber;
                    return;
                }

                // Fast path: a number newer than the tail is appended. The comparison wraps, so
                // 0x00000010 counts as greater than 0xFFFFFFF0 because their difference of 0x20 is
                // below 2^31.
                if (ptcpSequenceNumber.GreaterThan(node.Value.SequenceNumber))
                {
                    SegmentStore.AddLast(received);
                    this.HighestSequenceNumberInQueue = ptcpSequenceNumber;
                    return;
                }

                // A number at or below the head goes to the front, so a duplicate of the lowest
                // number is placed before the existing one.
                if (ptcpSequenceNumber.LessThanOrEqual(LowestSequenceNumberInQueue))
                {
                    SegmentStore.AddFirst(received);
                    this.LowestSequenceNumberInQueue = ptcpSequenceNumber;
                    return;
                }

                // Walks back from the tail to the last node that is not greater than the new
                // number and inserts after it, so equal numbers land after existing ones. For
                // 100,300 with 200 added, 300 is greater, the walk steps to 100, and the result is
                // 100,200,300.
                while (node != null)
                {
                    if (node.Value.SequenceNumber.GreaterThan(ptcpSequenceNumber))
                    {
                        node = node.Previous;
                        continue;
                    }

                    SegmentStore.AddAfter(node, received);
                    break;
                }

                // Refreshes both bounds from the list ends after a middle insert.
                this.LowestSequenceNumberInQueue = SegmentStore.First.Value.SequenceNumber;
                this.HighestSequenceNumberInQueue = SegmentStore.Last.Value.SequenceNumber;
            }
        }

        /// <summary>
        /// Dequeue the next value in the Queue.  If the queue is empty, null is returned.
        /// </summary>
        public ITcpSegment Dequeue()
        {
            lock (this)
            {
                var node = SegmentStore.First;
                if (node != null)
                {
                    SegmentStore.RemoveFirst();
                    // The bounds follow the new ends, or become 0 once the last segment is taken.
                    this.LowestSequenceNumberInQueue = SegmentStore.First?.Value.SequenceNumber ?? 0;
                    this.HighestSequenceNumberInQueue = SegmentStore.Last?.Value.SequenceNumber ?? 0;
                    return node.Value;
                }
                return null;
            }
        }

        /// <summary>
        /// Clears all segments in the queue that have been acknowledged.
        /// </summary>
        internal void ClearAcknowledged(uint acknowledgmentNumber, ILog log)
        {
            lock (this)
            {
                //It is impossible for us to have these cases so don't continue through the process.
                if (!SegmentStore.Any()) return;
                // An ack below the lowest held number acknowledges nothing here.
                if (acknowledgmentNumber.LessThan(LowestSequenceNumberInQueue)) return;

                if (acknowledgmentNumber.GreaterThanOrEqual(this.HighestSequenceNumberInQueue))
                {
                    var lastSegment = SegmentStore.Last.Value;
                    // The ack covers the tail only if it reaches the tail's end as well as its
                    // start. A last segment at 5000 with 100 bytes ends at 5100, so an ack of 5100
                    // clears everything.
                    if ((lastSegment.SegmentTextLength + lastSegment.SequenceNumber).LessThanOrEqual(acknowledgmentNumber))
                    {
                        SegmentStore.Clear();
                        this.HighestSequenceNumberInQueue = 0;
                        this.LowestSequenceNumberInQueue = 0;
                        return;
                    }
                }

                // Otherwise, fully acknowledged segments are removed from the head, stopping at
                // the first one that ends past the ack. The Lowest bound is updated when the
                // loop stops.
                while (true)
                {
                    var node = SegmentStore.FirstOrDefault();
                    if (node == null)
                    {
                        this.LowestSequenceNumberInQueue = 0;
                        this.HighestSequenceNumberInQueue = 0;
                        return;
                    }
                    // A segment is removed only when all of it is acknowledged. Sequence 1000 with
                    // 500 bytes ends at 1500, so an ack of 1500 removes it and 1499 stops the
                    // loop.
                    if ((node.SegmentTextLength + node.SequenceNumber).LessThanOrEqual(acknowledgmentNumber))
                    {
                        SegmentStore.Remove(node);
                    }
                    else
                    {
                        this.LowestSequenceNumberInQueue = node.SequenceNumber;
                        return;
                    }
                }
            }

        }
        #endregion
    }
}
