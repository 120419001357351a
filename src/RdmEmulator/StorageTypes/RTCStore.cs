/*
 * Emulates a real-time clock by storing the time that was set together with the system tick at
 * which it was set. Reading adds the ticks elapsed since then, so the clock keeps running without
 * a timer. The constructor starts the clock at the current local time without queuing a message.
 * SetTime replaces it and by default queues a REAL_TIME_CLOCK response. Factory reset does nothing
 * and the store always reports factory defaults.
 */
using System;
using static QuataNex.Common.Protocols.E120.Constants;
using QuataNex.Common.Protocols.E120.Payloads;


namespace QuataNex.RdmEmulator.StorageTypes {
    public class RTCStore : ASharedStore {
        /// <summary>
        /// A value type, so every stored copy keeps its own set time and tick.
        /// </summary>
        private struct RTC {
            public DateTime dateTime;
            public long tick;
            public bool IsSet;
        }

        StorageMember<RTC> clock;

        /// <summary>
        /// Passed by ref so the caller's struct is filled in place rather than a copy.
        /// </summary>
        private void setRTC(ref RTC clock, DateTime dt) {
            clock.dateTime = dt;           // Year, month, day, hour, minute, second.
            clock.tick = DateTime.Now.Ticks;
            clock.IsSet = true;
        }

        /// <summary>
        /// Builds a fresh RTC and stores it. With queueMessage false, the time changes silently.
        /// </summary>
        public void SetTime(DateTime dt, bool queueMessage = true) {
            var m = new RTC();
            setRTC(ref m, dt);
            clock.Set(m, queueMessage);
        }

        public RTCStore(IEmulatedSubDevice host) : base(host) {
            var defaultClock = new RTC();
            setRTC(ref defaultClock, DateTime.Now);

            clock = new StorageMember<RTC>(() => {
                // For simplicity of design, not sending any custom RTCs here.
                if (clock.Get().IsSet) {
                    QueueMessage(buildResponsePayload(), RDM_RESPONSE_TYPE.ACK);
                }
            });

            // False keeps the starting clock from queuing a response during construction.
            clock.Set(defaultClock, false);
        }

        public GET_RESPONSE_REAL_TIME_CLOCK buildResponsePayload() {
            var clock = this.clock.Get();

            if (clock.IsSet) {
                DateTime utc = clock.dateTime;
                // If the clock was set to 12:00:00 and 90 seconds of ticks have passed, the reply
                // reads 12:01:30.
                utc = utc.AddTicks(DateTime.Now.Ticks - clock.tick);

                return new GET_RESPONSE_REAL_TIME_CLOCK() {
                    Year = (ushort)utc.Year,
                    Month = (byte)utc.Month,
                    Day = (byte)utc.Day,
                    Hour = (byte)utc.Hour,
                    Minute = (byte)utc.Minute,
                    Second = (byte)utc.Second,
                };
            } else {
                // An unset clock gives no payload, and the callback in the constructor queues
                // nothing in that case.
                return null;
            }
        }

        public override void ResetToFactoryDefaults() {
        }

        public override bool IsUsingFactoryDefaults() {
            return true;            // Actually a read-only address.
        }
    }
}
