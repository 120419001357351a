using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using QuataNex.Common.Protocols.E120;
using QuataNex.Common.Ticks;

namespace QuataNex.Common.Protocols.E111
{
    /// <summary>
    /// Manages all the DMXUniverse objects
    /// </summary>
    public class DmxUniverseManager : IManagedTick, ITick
    {
        /// <summary>
        /// One shared set of universes guarded by UniSync; all access goes through the static
        /// members.
        /// </summary>
        static DmxUniverseCollection Universes;
        static object UniSync;
        static DmxUniverseManager Instance;

        private DmxUniverseManager()
        {
            Universes = new DmxUniverseCollection();
            // Registers for a tick every 5 ms so each universe can decide whether to send.
            TickManager.RequestTicks("DMX Universes Ticker",this, TickTimer.NewTimerInMilliseconds(5));
        }

        static DmxUniverseManager()
        {
            UniSync = new object();
            // Created in the static constructor so UniSync exists before the instance uses it.
            Instance = new DmxUniverseManager();
        }

        public string ProcessName { get { return "DMX Universe Manager"; } }
        public bool HasStopped
        {
            get
            {
                lock (UniSync)
                {
                    // Reading this property empties the universe list as part of stopping.
                    Universes.Clear();
                    return true;
                }
            }
        }

        /// <summary>
        /// Polls all the fixed rate objects and allows them to ready a new data buffer
        /// </summary>
        /// <param name="tick">Current time stamp in .net ticks</param>
        public void Tick(long tick)
        {
            lock (UniSync)
            {
                foreach (var val in Universes)
                {
                   val.Tick(tick);
                }
            }
        }

        /// <summary>
        /// Attempts to get an existing Universe from the universe list. 
        /// if it is not found a new universe is created.
        /// </summary>
        /// <param name="universe">Universe as defined by ANSI E1.11 Specification</param>
        /// <returns>Dmx Universe</returns>
        public static DmxUniverse GetUniverse(ushort universe)
        {
            // Creates the universe on first use, so any number returns a live universe.
            lock (UniSync)
                {
                    if (!Universes.Contains(universe))
                    {
                        AddUniverse(new DmxUniverse(universe));
                    }
                    return Universes[universe];
                }
        }

        /// <summary>
        /// Callers must hold UniSync.
        /// </summary>
        internal static void AddUniverse(DmxUniverse universe)
        {
            Universes.Add(universe);
        }

        public static void SubscribeOutput(ushort universe, IDmxOutputGatewayPort port)
        {
            if (port == null)
                throw new ArgumentNullException("port");
            lock (UniSync)
            {
                // A port feeds only one universe, so it is removed from all others first.
                foreach (var val in Universes)
                {
                    val.UnSubscribeOutput(port);
                }

                GetUniverse(universe).SubscribeOutput(port);
            }
        }


        public static DmxUniverseCollection GetAllUniverses()
        {
            DmxUniverseCollection tmp = new DmxUniverseCollection();
            lock (UniSync)
            {
                foreach (var val in Universes)
                {
                    tmp.Add(val);
                }
            }
            return tmp;
        }

        public bool StopTask()
        {
            return HasStopped;
        }
    }

    /// <summary>
    /// A collection of DmxUniverse Objects
    /// </summary>
    public class DmxUniverseCollection : KeyedCollection<ushort, DmxUniverse>
    {
        /// <summary>
        /// Get the Key for the item
        /// </summary>
        protected override ushort GetKeyForItem(DmxUniverse item)
        {
            return item.Universe;
        }
    }

    /// <summary>
    /// Operates A DMX Universe
    /// </summary>
    public class DmxUniverse : ITick
    {
        /// <summary>
        /// Slot 0 holds the start code and slots 1 to 512 the levels, hence 513 bytes.
        /// </summary>
        private byte[] DmxBuffer;
        /// <summary>
        /// Holds only the 512 level slots handed to outputs.
        /// </summary>
        private byte[] OutputBuffer;
        private long lastPush;
        private long packetInterval;

        internal bool FrameNeedsToBePushed;
        private Queue<byte[]> ASC_Packets;
        private TimeSpan keepAliveInterval;
        private List<IDmxOutputGatewayPort> Outputs;

        /// <summary>
        /// If the Universe has no output or no data
        /// it will not create traffic.
        /// </summary>
        public bool Disabled { get; private set; } = true;

        /// <summary>
        /// Constructor for the Dmx Universe.
        /// </summary>
        /// <param name="universe">ANSI E1.31 Universe</param>
        public DmxUniverse(ushort universe)
        {
            Universe = universe;
            DmxBuffer = new byte[513];
            OutputBuffer = new byte[512];
            SycnLock = new object();
            ASC_Packets = new Queue<byte[]>();
            KeepAliveInterval = TimeSpan.FromMilliseconds(1000);
            // 43 frames per second is the default cap, giving an interval near 232558 ticks.
            MaxRefreshRate = 43;
            Outputs = new List<IDmxOutputGatewayPort>();
            FrameNeedsToBePushed = false;
        }

        /// <summary>
        /// ANSI E1.31 Universe number.
        /// </summary>
        /// <remarks>Starts at 1</remarks>
        public ushort Universe { get; }
        public object SycnLock { get; private set; }
        public bool TimingDisabled { get; private set; }
        public bool KeepAliveDisabled { get; private set; }

        /// <summary>
        /// Sets the Max refresh rate of the DMX Universe 
        /// </summary>
        /// <remarks>
        /// Setting the rate to 0 this will disable the index from any timing, this will cause the system send the packet 
        /// as fast as the system can process the new command. This is to allow the system to run at the command processing 
        /// speed.
        /// 
        /// Settings this value less than 0 will stop any transmission of data and will keep alive messages.
        /// </remarks>
        public double MaxRefreshRate
        {
            get
            {
                // Converts the interval back to frames per second from the 10,000,000 ticks in a
                // second.
                return 10000000L / packetInterval;
            }
            set
            {
                if (value < 0)
                {
                    TimingDisabled = true;
                    packetInterval = -1;
                }
                else if (value == 0)
                {
                    packetInterval = 1;
                }
                else if (value > 45)
                {
                    value = 45;
                    TimingDisabled = false;
                    // Capped at 45, integer division gives 1000 / 45 = 22 ms, so 220000 ticks.
                    packetInterval = (long)(1000 / (value) * ((1000 / (1000)) * 10000));
                }
                else
                {
                    TimingDisabled = false;
                    // Interval in 100 ns ticks, e.g. 40 frames per second gives 25 ms, 250000
                    // ticks.
                    packetInterval = (long)(1000d / (value) * (1000d / (1000d) * 10000d));
                }
            }
        }

        /// <summary>
        /// Sets the interval between the Keep Alive Packets
        /// </summary>
        /// <remarks> Minimum time is 500mS if the time is smaller than 500mS it will be 
        /// set to 500mS. Maximum value = 10Sec.
        /// If the Timespan is 0 the system will no longer send out keep alive packets.
        /// </remarks>
        public TimeSpan KeepAliveInterval
        {
            get { return keepAliveInterval; }
            set
            {
                // Zero turns keep-alive off and leaves the last interval stored.
                if (value == TimeSpan.FromMilliseconds(0))
                {
                    KeepAliveDisabled = true;
                }
                else if (value < TimeSpan.FromMilliseconds(500))
                {
                    KeepAliveDisabled = false;
                    keepAliveInterval = TimeSpan.FromMilliseconds(500);
                }
                else
                {
                    if (value > TimeSpan.FromMilliseconds(10000))
                    {
                        KeepAliveDisabled = false;
                        keepAliveInterval = TimeSpan.FromMilliseconds(10000);
                    }
                    else
                    {
                        KeepAliveDisabled = false;
                        keepAliveInterval = value;
                    }
                }

            }
        }



        /// <summary>
        /// Sends at most one frame per tick: a changed frame once the interval has passed,
        /// otherwise a keep-alive when the keep-alive interval has passed.
        /// </summary>
        public void Tick(long tick)
        {
            if (Disabled || packetInterval < 0)
                return;
            // Without timing, queued alternate start code packets go first, then any changed
            // frame, at tick speed.
            if (TimingDisabled)
            {
                if (ASC_Packets.Count > 0)
                {
                    Push();
                    return;
                }
                else
                {
                    if (FrameNeedsToBePushed)
                        Push();
                    return;
                }
            }

            var deltaTicks = tick - lastPush;
            if (deltaTicks > packetInterval && FrameNeedsToBePushed)
            {
                Push();
                return;
            }

            if (!KeepAliveDisabled && deltaTicks > keepAliveInterval.Ticks)
                Push();
        }
        /// <summary>
        /// Sends the DMX Packets to all listeners
        /// </summary>
        internal void Push()
        {
            // The time stamp is taken before sending so intervals are measured from send start.
            lastPush = DateTime.UtcNow.Ticks;

            byte[] selectedBuffer;
            byte startCode = 0x00;
            if (ASC_Packets.Count > 0)
            {
                // Queued packets carry their start code in byte 0, like DmxBuffer.
                selectedBuffer = ASC_Packets.Dequeue();
                startCode = selectedBuffer[0];
            }
            else
            {
                selectedBuffer = DmxBuffer;
                FrameNeedsToBePushed = false;
            }

            lock (SycnLock)
            {
                // Copies slots 1 to 512 under the lock so a frame is never half written when sent.
                for (int i = 0; i < OutputBuffer.Length; i++)
                {
                    OutputBuffer[i] = selectedBuffer[i + 1];
                }
            }

            foreach (var port in Outputs)
            {
                port?.SendDmxPacket(startCode, OutputBuffer);
            }
        }

        internal void SubscribeOutput(IDmxOutputGatewayPort port)
        {
            if (port == null)
                throw new ArgumentNullException("port");
            // Adding a port twice has no effect.
            if (Outputs.Contains(port))
                return;
            Outputs.Add(port);
        }

        internal void UnSubscribeOutput(IDmxOutputGatewayPort port)
        {
            if (Outputs.Contains(port))
                Outputs.Remove(port);
        }

        /// <summary>
        /// Sets the DMX Packet to the pending buffer to be send
        /// </summary>
        /// <param name="dmxPacket">The DmxPaket to be send out</param>
        /// <remarks>
        /// This will override the current values and will present the new values to the system.
        /// However, this presented "Frame" will not get sent out if the DMX Packet does not differ from the 
        /// previous frame. The DMX Packet is compared to the pending buffer and not to the last pushed packet to the system.
        /// </remarks>
        public void SetDmx(byte[] dmxPacket)
        {
            if (dmxPacket == null)
                return;

            uint len = (uint)dmxPacket.Length;
            if (len > 513)
                len = 513;

            lock (SycnLock)
            {
                // Only differing bytes are copied, so an identical packet neither marks the frame
                // nor enables the universe; packets longer than 513 bytes are cut.
                for (uint loc = 0; loc < len; loc++)
                {
                    if (DmxBuffer[loc] != dmxPacket[loc])
                    {
                        DmxBuffer[loc] = dmxPacket[loc];
                        FrameNeedsToBePushed = true;
                    }
                }

                if(FrameNeedsToBePushed)
                {
                    Disabled = false;
                }
            }
        }

        public void SetDmx(ushort slot, byte value)
        {
            // Slot 0 is accepted and overwrites the start code byte.
            if (slot > 512)
                throw new IndexOutOfRangeException();

            if (DmxBuffer[slot] != value)
            {
                lock (SycnLock)
                {
                    DmxBuffer[slot] = value;
                    FrameNeedsToBePushed = true;
                    Disabled = false;
                }
            }
        }

        public byte GetDmx(ushort slot)
        {
            if (slot <= 512)
                return DmxBuffer[slot];
            throw new IndexOutOfRangeException();
        }
    }
}
