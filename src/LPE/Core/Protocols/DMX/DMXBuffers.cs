using System;
using System.Linq;
using QuataNex.Common.Ticks;
using QuataNex.Common.Protocols.E111;
using Constants = QuataNex.Common.Protocols.E111.Constants;
using System.Net;

namespace QuataNex.LPE.Core.Protocols.DMX
{
    /// <summary>
    /// Holds two input slots of 512 channels each, one per source, and merges them into
    /// OutputBuffer. A third concurrent source is dropped until a slot frees up.
    /// </summary>
    internal abstract class DMXBuffers : ITick
    {

        static DMXBuffers()
        {
            // Ten seconds expressed in DateTime ticks (100 ns units): 10 * 10,000,000 =
            // 100,000,000. A slot whose timeout passes without new data is cleared.
            long t = default(DateTime).AddSeconds(10).Ticks;
            TimeoutPeriod = t;
        }
        
        #region Merge Mode
        Constants.MergeModes _MergeMode = Constants.MergeModes.HTP;
        public Constants.MergeModes MergeMode
        {
            get
            {
                return _MergeMode;
            }
            set
            {
                // The merge is recomputed only on an actual change, so that setting the same mode
                // again leaves OutputBuffer as it is.
                if (_MergeMode != value)
                {
                    _MergeMode = value;
                    ProcessMerge();
                }
            }
        }
        #endregion

        #region Data Buffers
        const uint bufferLength = 512;

        struct InputBuffer
        {
            public byte[] buffer;
            public bool[] lastChanged;

            public object sourceIdentifier;
            public long timeout;

            public bool isBroadcast;
            public bool isMulticast;

            public bool isArtNet;
            public bool isSAcn;

            public byte priority;
        }

        /// <summary>
        /// Exactly two slots. The code relies on "index ^ 1" to reach the other slot, so the count
        /// must stay at two.
        /// </summary>
        InputBuffer[] InputBuffers = new[]
        {
            new InputBuffer()
            {
                buffer = new byte[bufferLength],
                lastChanged = new bool[bufferLength]
            },
            new InputBuffer()
            {
                buffer = new byte[bufferLength],
                lastChanged = new bool[bufferLength]
            }
        };

        public byte[] OutputBuffer { get; private set; } = new byte[bufferLength];

        public bool OutputBufferReady { get; set; }

        public void ClearBuffer()
        {
            OutputBufferReady = false;
            OutputBuffer = new byte[bufferLength];
            ClearInputBuffer(0);
            ClearInputBuffer(1);
        }

        void ClearInputBuffer(int v)
        {
            for (int i = 0; i < bufferLength; i++)
            {
                InputBuffers[v].buffer[i] = 0;
                InputBuffers[v].lastChanged[i] = false;
            }
            InputBuffers[v].sourceIdentifier = null;
            InputBuffers[v].timeout = 0;
            InputBuffers[v].isBroadcast = false;
            InputBuffers[v].isMulticast = false;
            // 100 is treated as the neutral priority. IsApplyingPriority reports priority only
            // when a slot holds a value other than 100.
            InputBuffers[v].priority = 100;
            InputBuffers[v].isSAcn = false;
            InputBuffers[v].isArtNet = false;
        }
        #endregion

        #region Handling network messages
        static long TimeoutPeriod;

        int MostRecentlyReceivedIndex;
        public void ReceiveDmx(byte[] buffer, object srcIdentifier, bool containsStartCode, bool broadcasting = false, bool multicasting = false, byte priority = 100)
        {
            int indexToWriteTo = -1;

            // The payload length only ever grows, and only from frames longer than 25 bytes.
            // Example: a 513-byte frame with a start code gives 512.
            if (buffer.Length > 25)
            {
                if (OutputPayloadLength < buffer.Length)
                {
                    OutputPayloadLength = (ushort)buffer.Length;
                    if (containsStartCode)
                    {
                        OutputPayloadLength -= 1;
                    }
                }
            }

            // The order of these checks matters. An owner match must be tested before a free slot
            // is taken, or one source could occupy both slots.
            if (InputBuffers[0].sourceIdentifier == null && InputBuffers[1].sourceIdentifier == null) //If both buffers are free, write into buffer 0
            {
                indexToWriteTo = 0;
                OnStatusChanged();
            }
            else if (srcIdentifier.Equals(InputBuffers[0].sourceIdentifier))  //If buffer 0 is held by the current node, write into buffer 0
            {
                indexToWriteTo = 0;
            }
            else if (srcIdentifier.Equals(InputBuffers[1].sourceIdentifier)) //If buffer 1 is held by the current node, write into buffer 1
            {
                indexToWriteTo = 1;
            }
            else if (InputBuffers[0].sourceIdentifier == null && InputBuffers[1].sourceIdentifier != null) //Buffer 0 is free and buffer 1 is used by another node, write into buffer 0
            {
                indexToWriteTo = 0;
                OnStatusChanged();
            }
            else if (InputBuffers[1].sourceIdentifier == null && InputBuffers[0].sourceIdentifier != null) //Buffer 1 is free and buffer 0 is used by another node, write into buffer 1
            {
                indexToWriteTo = 1;
                OnStatusChanged();
            }
            else if (!srcIdentifier.Equals(InputBuffers[0].sourceIdentifier) && !srcIdentifier.Equals(InputBuffers[1].sourceIdentifier)) //We have to ignore the packet, as both buffers are used by somone else.
            {
                return;
            }

            if (indexToWriteTo == 0 || indexToWriteTo == 1) //A valid buffer has been selected
            {

                MostRecentlyReceivedIndex = indexToWriteTo;
                InputBuffers[indexToWriteTo].sourceIdentifier = srcIdentifier; //Take ownership of the buffer
                // A timeout of zero means "slot empty" everywhere in this class, so an owned slot
                // must always carry a non-zero timeout.
                InputBuffers[indexToWriteTo].timeout = TickManager.Now + TimeoutPeriod; //Refresh timeout on buffer
                InputBuffers[indexToWriteTo].isBroadcast = broadcasting; //Handle if incoming message was a broadcast
                InputBuffers[indexToWriteTo].isMulticast = multicasting; //Handle if incoming message was a multicast
                InputBuffers[indexToWriteTo].priority = priority; //Handle if incoming message had a priority attached (applies to sACN)
                // The kind of the identifier decides the protocol. A Guid marks sACN and an
                // IPAddress marks Art-Net. Any other type sets neither flag.
                InputBuffers[indexToWriteTo].isSAcn = srcIdentifier is Guid; //Is this input sourced from sACN (denoted by a guid attached to it)
                InputBuffers[indexToWriteTo].isArtNet = srcIdentifier is IPAddress; //Is this input sourced from ArtNet (denoted by an IP attached to it)

                for (int i = 0; i < bufferLength; i++) //Go through the entire DMX buffer and process changes.
                {
                    int index = i;
                    if (containsStartCode)
                    {//If this data includes a startcode byte we must offset reading by 1
                        index++;
                    }

                    if (index >= buffer.Length) //Incoming data carries fewer channels than the buffer holds
                    {
                        break;
                    }

                    if (InputBuffers[indexToWriteTo].buffer[i] != buffer[index]) //If the incoming data is different from the stored data, take note.
                    {
                        InputBuffers[indexToWriteTo].lastChanged[i] = true;
                        // Only one slot may claim the most recent change per channel, and the LTP
                        // merge reads this flag to pick the winner.
                        InputBuffers[indexToWriteTo ^ 1].lastChanged[i] = false;
                        InputBuffers[indexToWriteTo].buffer[i] = buffer[index];
                    }
                }

                ProcessMerge(); //Merge buffers together down to a single buffer

                OutputBufferReady = true; //Signal that the output buffer is ready for sending.
            }
            else
            {
                throw new Exception("Should never happen!");
            }
        }

        void ProcessTimeouts(long now)
        {
            bool processMergeNeeded = false;

            // A timeout of zero is skipped because it marks a slot that is already empty.
            if (InputBuffers[0].timeout < now && InputBuffers[0].timeout != 0) //Check for passed timeouts
            {
                ClearInputBuffer(0);
                processMergeNeeded = true;
                OnStatusChanged();
            }

            if (InputBuffers[1].timeout < now && InputBuffers[1].timeout != 0) //Check for passed timeouts
            {
                ClearInputBuffer(1);
                processMergeNeeded = true;
                OnStatusChanged();
            }

            if (processMergeNeeded)
            {
                ProcessMerge(); //Merge on changes
                OutputBufferReady = true; //Signal that the output buffer is ready for sending.	
            }

            return;
        }

        void ProcessMerge()
        {
            // With no live input, OutputBuffer keeps its last contents.
            if (InputBuffers[0].timeout == 0 && InputBuffers[1].timeout == 0) //We have no valid packets to process, do nothing.
            {
                return;
            }

            if (InputBuffers[0].timeout == 0) //We have only have valid input in the latest buffer
            {
                Buffer.BlockCopy(InputBuffers[1].buffer, 0, OutputBuffer, 0, (int)bufferLength);
                return;
            }

            if (InputBuffers[1].timeout == 0) //We have only have valid input in the prior buffer
            {
                Buffer.BlockCopy(InputBuffers[0].buffer, 0, OutputBuffer, 0, (int)bufferLength);
                return;
            }

            // Higher priority wins outright, and the merge mode applies only when the priorities
            // are equal. Example: 0 at 120 and 1 at 100 copies slot 0.
            if (InputBuffers[0].priority > InputBuffers[1].priority)
            {
                Buffer.BlockCopy(InputBuffers[0].buffer, 0, OutputBuffer, 0, (int)bufferLength);
                return;
            }

            if (InputBuffers[1].priority > InputBuffers[0].priority)
            {
                Buffer.BlockCopy(InputBuffers[1].buffer, 0, OutputBuffer, 0, (int)bufferLength);
                return;
            }

            switch (MergeMode)
            {
                case Constants.MergeModes.LTP:
                    {
                        // MostRecentlyReceivedIndex names the slot that was written last. For each
                        // channel, the value from the slot whose lastChanged flag is set is taken.
                        var prior = InputBuffers[MostRecentlyReceivedIndex];
                        var latest = InputBuffers[MostRecentlyReceivedIndex ^ 1];
                        for (int i = 0; i < bufferLength; i++)
                        {
                            OutputBuffer[i] = prior.lastChanged[i] ? prior.buffer[i] : latest.buffer[i];
                        }
                    }
                    break;
                case Constants.MergeModes.HTP:
                    for (int i = 0; i < bufferLength; i++)
                    {
                        // HTP takes the higher of the two values per channel. Example: 40 and 200
                        // gives 200.
                        OutputBuffer[i] = InputBuffers[0].buffer[i] > InputBuffers[1].buffer[i] ? InputBuffers[0].buffer[i] : InputBuffers[1].buffer[i];
                    }
                    break;
            }

        } //Process incoming input correctly, supporting LTP / HTP and priority systems

        public void Tick(long tick)
        {
            ProcessTimeouts(tick);
        }

        protected DMXBuffers()
        {
            
        }

        protected abstract void OnStatusChanged();

        /// <summary>
        /// Starts at 24 and rises only through ReceiveDmx, never back down except on a new
        /// instance.
        /// </summary>
        public ushort OutputPayloadLength { get; private set; } = 24;

        public bool HasData
        {
            get
            {
                return InputBuffers.Where(b => b.timeout > 0).Any();
            }
        }
        public bool IsMerging
        {
            get
            {
                return InputBuffers.Where(b => b.timeout > 0).Count() >= 2;
            }
        }
        public bool IsApplyingPriority
        {
            get
            {
                if (IsMerging)
                {
                    return InputBuffers.Where(b => b.priority != 100).Any();
                }
                else
                {
                    return false;
                }
            }
        }
        public bool IsReceivingArtBroadcasts
        {
            get
            {
                return InputBuffers.Where(b => b.isBroadcast && b.isArtNet).Any();
            }
        }
        public bool IsReceivingSAcnBroadcasts
        {
            get
            {
                return InputBuffers.Where(b => b.isBroadcast && b.isSAcn).Any();
            }
        }
        public bool IsReceivingSAcnMulticast
        {
            get
            {
                return InputBuffers.Where(b => b.isMulticast && b.isSAcn).Any();
            }
        }
        public bool IsReceivingArtNet
        {
            get
            {
                return InputBuffers.Where(b => b.isArtNet).Any();
            }
        }
        public bool IsReceivingSAcn
        {
            get
            {
                return InputBuffers.Where(b => b.isSAcn).Any();
            }
        }
        #endregion

    }
}
