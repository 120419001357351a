/*
 * Deadline timers counted in DateTime ticks of 100 ns, taken from DateTime.UtcNow. A TickTimer
 * keeps start, delay and end; each Restart sets end to start plus delay, and HasElapsed compares a
 * time against end only while hasStarted is true. Most clock-reading methods have an overload
 * taking an explicit tick, so several timers can be checked against one shared instant.
 * PausableTickTimer holds off expiry while paused and moves end back by the paused span.
 * TickWindowTimer adds a window after end, and BooleanSetTimerLock reports a pending Set at most
 * once per timeout.
 */
namespace QuataNex.Common.Ticks
{
    using System;

    public class TickTimer
    {
        public TickTimer(TimeSpan delay, bool autoStart = true)
            : this(delay.Ticks, autoStart)
        {
        }

        /// <summary>
        /// The delay is in ticks; with autoStart false, HasElapsed stays false until Start or
        /// Restart is called.
        /// </summary>
        public TickTimer(long delay, bool autoStart = true)
        {
            this.delay = delay;

            if (autoStart == true)
            {
                this.Start();
            }
        }

        protected static Random randomGenerator = new Random();

        protected long delay;

        protected long start;

        protected long end;

        protected bool hasStarted;

        public bool HasElapsed()
        {
            return this.HasElapsed(DateTime.UtcNow.Ticks);
        }

        public virtual bool HasElapsed(long time)
        {
            if (this.hasStarted == false)
            {
                return false;
            }

            // The time must be strictly later than end: with start 1000 and delay 500, end is
            // 1500, so 1500 is not elapsed and 1501 is.
            return time > this.end;
        }

        public void Restart()
        {
            this.Restart(DateTime.UtcNow.Ticks);
        }

        public void Restart(long time)
        {
            this.hasStarted = true;
            this.start = time;
            this.end = this.start + this.delay;
        }

        public void Restart(long time, long delay)
        {
            this.delay = delay;
            this.Restart(time);
        }

        public void Start()
        {
            this.Start(DateTime.UtcNow.Ticks);
        }

        public void Start(long time)
        {
            this.Restart(time);
        }

        public void Stop()
        {
            this.hasStarted = false;
        }

        public void SetDelay(long delay)
        {
            SetDelay(DateTime.UtcNow.Ticks, delay);
        }

        /// <summary>
        /// Recomputes end from the given time but leaves start and hasStarted unchanged, so a
        /// stopped timer stays stopped.
        /// </summary>
        public void SetDelay(long time, long delay)
        {
            this.delay = delay;
            end = time + delay;
        }

        public void Extend(TimeSpan timeSpan)
        {
            this.Extend(timeSpan.Ticks);
        }

        /// <summary>
        /// Moves only end; delay is unchanged, so the next Restart uses the old delay again. A
        /// negative value brings the deadline forward.
        /// </summary>
        public void Extend(long time)
        {
            this.end += time;
        }

        /// <summary>
        /// hasStarted true with end 0 makes HasElapsed true for any positive time.
        /// </summary>
        public void ForceExpire()
        {
            hasStarted = true;
            end = 0;
        }

        public long RemainingTime()
        {
            return RemainingTime(DateTime.UtcNow.Ticks);
        }

        /// <summary>
        /// Returns -1 once elapsed. For a stopped timer HasElapsed is false, so end minus time from
        /// the last deadline is returned.
        /// </summary>
        public long RemainingTime(long time)
        {
            if (this.HasElapsed(time))
            {
                return -1;
            }

            return end - time;
        }

        public int RemainingTimeInMilliseconds()
        {
            // The int cast truncates toward zero, so the -1 tick returned for an elapsed timer
            // becomes 0 ms.
            return (int)TimeSpan.FromTicks(this.RemainingTime()).TotalMilliseconds;
        }

        public int RemainingTimeInMilliseconds(long time)
        {
            return (int)TimeSpan.FromTicks(this.RemainingTime(time)).TotalMilliseconds;
        }

        public void AbortTimer()
        {
            this.hasStarted = false;
        }

        public override string ToString()
        {
            if (!hasStarted)
            {
                return "Not currently running.";
            }
            if (this.HasElapsed())
            {
                return "Has elapsed";
            }

            return string.Format("Will elapse in {0} ms", TimeSpan.FromTicks(end - DateTime.UtcNow.Ticks).TotalMilliseconds);
        }

        public static TickTimer NewTimerInMinutes(double minutesDelay)
        {
            return new TickTimer(TimeSpan.FromMinutes(minutesDelay));
        }

        public static TickTimer NewTimerInSeconds(double secondsDelay)
        {
            return new TickTimer(TimeSpan.FromSeconds(secondsDelay));
        }

        public static TickTimer NewTimerInMilliseconds(double millisecondsDelay)
        {
            return new TickTimer(TimeSpan.FromMilliseconds(millisecondsDelay));
        }

        public static TickTimer RandomTimerMilliseconds(int minimumTime, int maximumTime)
        {
            // Random.Next excludes its upper bound, so the delay falls between minimumTime and
            // maximumTime minus 1 milliseconds.
            return new TickTimer(TimeSpan.FromMilliseconds(randomGenerator.Next(minimumTime, maximumTime)).Ticks);
        }
    }

    public class PausableTickTimer : TickTimer
    {
        public PausableTickTimer(TimeSpan delay)
            : base(delay)
        {
        }

        public bool IsPaused { get; private set; }

        long pausedAt = 0;

        public void Pause()
        {
            Pause(DateTime.UtcNow.Ticks);
        }

        public void Pause(long tick)
        {
            // A second Pause overwrites pausedAt, so only the time since the last Pause is added
            // on Continue.
            this.pausedAt = tick;
            this.IsPaused = true;
        }

        public void Continue()
        {
            Continue(DateTime.UtcNow.Ticks);
        }

        public void Continue(long tick)
        {
            this.IsPaused = false;

            // A pausedAt of 0 means no Pause is pending, so no extension is applied. pausedAt
            // is reset after use, so a repeated Continue does not extend the deadline again.
            if (this.pausedAt != 0)
            {
                // For example, end 1500, paused at 1200 and continued at 1700 moves end to 2000.
                Extend(tick - pausedAt);
                this.pausedAt = 0;
            }
        }

        public override bool HasElapsed(long time)
        {
            if (hasStarted == false)
            {
                return false;
            }

            if (this.IsPaused == true)
            {
                return false;
            }

            return base.HasElapsed(time);
        }
    }

    public class TickWindowTimer : TickTimer
    {
        public TickWindowTimer(long delay, long windowLength)
            : base(delay)
        {
            this.WindowLength = windowLength;
        }

        long WindowLength;

        public bool InWindow()
        {
            return this.InWindow(DateTime.UtcNow.Ticks);
        }

        public bool InWindow(long time)
        {
            // Ignores hasStarted; with end 1000 and a window of 200, times 1001 to 1199 are
            // inside.
            return time > this.end && time < end + WindowLength;
        }

        public static TickWindowTimer RandomTimerMiliSeconds(int minimumTime, int maximumTime, int windowLength)
        {
            return new TickWindowTimer(TimeSpan.FromMilliseconds(TickTimer.randomGenerator.Next(minimumTime, maximumTime)).Ticks, TimeSpan.FromMilliseconds(windowLength).Ticks);
        }
    }

    public class BooleanSetTimerLock
    {
        public BooleanSetTimerLock(TimeSpan timeout)
        {
            this.timeout = new TickTimer(timeout);
        }

        TickTimer timeout;
        bool SetRequested = false;

        /// <summary>
        /// Returns true only when Set has been called and the timeout has elapsed. It then clears
        /// the request and restarts the timeout, so the next true needs another Set and a further
        /// full timeout. The timer starts at construction, so the first true comes one timeout
        /// after it at the earliest.
        /// </summary>
        public bool IsSet(long tick)
        {
            if (SetRequested == true && timeout.HasElapsed(tick))
            {
                SetRequested = false;

                timeout.Restart(tick);

                return true;
            }

            return false;
        }

        public void Set()
        {
            // Repeated calls before IsSet reports collapse into one pending request.
            if (SetRequested) return;

            this.SetRequested = true;
        }
    }
}
