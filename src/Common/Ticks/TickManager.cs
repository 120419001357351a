/*
 * Runs registered IManagedTick objects on background threads, one thread per named runner.
 * TickManager is a static front that keeps a name-to-runner map with a default runner and forwards
 * Start, Stop and Pause to every runner. Each TickRunner thread waits for threadSleepTime
 * milliseconds or until TickNow signals it, takes a high-resolution timestamp as Now, and then
 * calls Tick on each entry that has no timer, whose timer has elapsed or whose delay was reset.
 * Entries whose Object has become null are dropped after the cycle, and on stop the thread calls
 * StopTask on its entries and exits. ManualResetEventBool supplies the wake-up signal,
 * HighResolutionDateTime the timestamp, and TickStruct the per-entry timing counters.
 */
using log4net;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace QuataNex.Common.Ticks
{
    /// <summary>
    /// The class <c>TickManager</c> is a static class that handles the generation of ticks for anything that requires them.
    /// <para>
    /// <c>Tick Velocity</c>: Each TickManager will run in a single thread, basically an infinite loop. The generation of ticks is based on a combination of HighResolutionTimer and ManualResetEvent. 
    /// Each loop processes pending requests for the tick and then calls <c>Manual.WaitOne()</c> which puts the thread into sleep until the next tick or the velocity expires.
    /// </para>
    /// <para>
    /// There are multiple ways of coordinating ticks. Your class could implement the <c>ManagedTick</c> class or the <c>Tickable</c> interface.
    /// </para>
    /// </summary>
    public static class TickManager
    {
        /// <summary>
        /// Key and thread name of the runner built by the static constructor; it is also the
        /// default name for RunnerNow.
        /// </summary>
        const string DefaultRunnerName = "DefaultRunner";

        private static bool stopRequested = false;
        private static bool Paused = false;
        /// <summary>
        /// IsRunning decides whether a runner created later starts its thread at once. Start sets
        /// it and both Stop and Pause clear it, so a runner created while paused waits for the next
        /// Start.
        /// </summary>
        private static bool IsRunning = false;

        /// <summary>
        /// Held while the runner dictionary is changed by createRunner or swept by Start, Stop and
        /// Pause.
        /// </summary>
        private static object RunnerLock = new object();
        private readonly static log4net.ILog Log = LogManager.GetLogger("main", "OC Tick Manager");

        private static Dictionary<string, TickRunner> tickRunners = new Dictionary<string, TickRunner>();
        private static TickRunner DefaultRunner;
        static TickManager()
        {
            // The default runner exists from the first use of TickManager, but IsRunning is still
            // false here, so its thread only starts when Start is called.
            DefaultRunner = createRunner(DefaultRunnerName);
        }

        // create a new runner, optionally with a set thread sleep time.
        private static TickRunner createRunner(string name, int threadSleepTime = TickRunner.DefaultThreadSleepTime)
        {
            // Dictionary.Add throws ArgumentException for a name that already exists, so each name
            // can be created once; RequestTicks(string, ...) checks ContainsKey before creating.
            lock (RunnerLock)
            {
                var runner = new TickRunner(name, threadSleepTime);
                tickRunners.Add(name, runner);
                if (IsRunning) runner.Start();
                return runner;
            }
        }

        // create a new runner, optionally with a set thread sleep time.
        public static void CreateRunner(string name, int threadSleepTime = TickRunner.DefaultThreadSleepTime)
        {
            createRunner(name, threadSleepTime);
        }

        // returns the named runner.
        private static TickRunner GetTickRunner(string name)
        {
            // An unknown name gives null rather than an exception; TickNow(string) relies on this
            // and does nothing for such a name.
            if (tickRunners.TryGetValue(name, out TickRunner r)) return r;
            return null;
        }

        #region Public Properties
        /// <summary>
        /// Timestamp in DateTime ticks (100 ns units) taken by the default runner at the start of
        /// its latest cycle, before any entry is ticked; it is 0 until the first cycle runs.
        /// </summary>
        public static long Now
        {
            get { return DefaultRunner.Now; }
        }

        // Time in ticks of the last complete cycle.
        public static long RunnerNow(string tickRunner = DefaultRunnerName) => GetTickRunner(tickRunner).Now;
        #endregion Public Properties

        #region Public Methods

        // Uses the default runner
        public static void RequestTicks(IManagedTick obj, TickTimer timer = null)
        {
            DefaultRunner.RequestTicks(obj, timer);
        }

        public static void RequestTicks(string runnerName, IManagedTick obj, TickTimer timer = null)
        {
            // A runner that does not exist yet is created with the default sleep time, and it
            // starts at once if the manager is running.
            if (!tickRunners.ContainsKey(runnerName)) CreateRunner(runnerName);
            GetTickRunner(runnerName).RequestTicks(obj, timer);
        }

        // Configures the Thread Runner to tick the now
        public static void TickNow()
        {
            // Sets the wake event, so the runner's thread cuts its current wait short; if the
            // event is set while a cycle is running, the next wait returns at once.
            DefaultRunner.TickNow();
        }

        public static void TickNow(string RunnerName)
        {
            GetTickRunner(RunnerName)?.TickNow();
        }
        #endregion Public Methods

        #region Internal Methods
        /// <summary>
        /// Flags every entry registered for this object, in any runner, to tick on the next cycle.
        /// </summary>
        public static void ResetTickDelay(object obj)
        {
            // Entries are keyed by the TickStruct hash, so each runner matches the object itself.
            foreach (var t in tickRunners.Values) t.ResetTickDelay(obj);

        }
        #endregion Internal Methods
        #region Private Methods
        /// <summary>
        /// IsRunning is set before the sweep, so a runner created from here on starts its thread
        /// inside createRunner.
        /// </summary>
        internal static void Start()
        {
            IsRunning = true;
            // tell all the runners to start, in case they are paused, or not started initially
            lock (RunnerLock)
            {
                foreach (var t in tickRunners.Values)
                {
                    t.Start();
                }
            }
        }

        /// <summary>
        /// Only sets flags: each runner thread ends after its next wake-up, once it has called
        /// StopTask on its entries. Nothing here waits for the threads to finish.
        /// </summary>
        internal static void Stop()
        {
            stopRequested = true;

            lock (RunnerLock)
            {
                foreach (var t in tickRunners.Values)
                {
                    t.Stop();
                }
            }
            IsRunning = false;
        }

        /// <summary>
        /// Paused threads keep waking and updating Now but tick nothing; a later Start clears the
        /// flag and lets them continue without creating new threads.
        /// </summary>
        internal static void Pause()
        {
            Paused = true;

            lock (RunnerLock)
            {
                foreach (var t in tickRunners.Values)
                {
                    t.Pause();
                }
            }
            IsRunning = false;   
        }
        #endregion Private Methods


    }

    /// <summary>
    /// Caches the signaled state in flag, so a repeated Set or Reset skips the call to the base
    /// handle and WaitOne returns true at once while the flag is set. Set and Reset hide the base
    /// methods rather than override them, so only calls made through this type keep flag in step.
    /// </summary>
    internal class ManualResetEventBool : System.Threading.EventWaitHandle
    {
        bool flag;
        public ManualResetEventBool(bool initialState) : base(initialState, EventResetMode.ManualReset)
        {
            flag = initialState;
        }
        /// <summary>
        /// Returns the flag, which is true after every call.
        /// </summary>
        public bool Set()
        {
            if (!flag)
            {
                base.Set();
                flag = true;

            }
            return flag;
        }

        /// <summary>
        /// Returns the flag, which is false after every call.
        /// </summary>
        public bool Reset()
        {
            if (flag)
            {
                base.Reset();
                flag = false;

            }
            return flag;
        }

        public override bool WaitOne()
        {
            // When the flag is already set the wait is skipped and reported as signaled.
            if (flag) return true;
            return base.WaitOne();
        }
        public override bool WaitOne(Int32 millisecondsTimeout, Boolean exitContext)
        {
            if (flag) return true;
            return base.WaitOne(millisecondsTimeout, exitContext);
        }
        public override bool WaitOne(TimeSpan timeout, bool exitContext)
        {
            if (flag) return true;
            return base.WaitOne(timeout, exitContext);
        }
        public override bool WaitOne(Int32 millisecondsTimeout)
        {
            if (flag) return true;
            return base.WaitOne(millisecondsTimeout);
        }
        public override bool WaitOne(TimeSpan timeout)
        {
            if (flag) return true;
            return base.WaitOne(timeout);
        }
    }

    



    /// <summary>
    /// Owns one ticker thread and a map of TickStruct entries. RequestTicks and ResetTickDelay
    /// change entries from other threads under tickCollectionLock, while the thread reads a
    /// snapshot of the map each cycle.
    /// </summary>
    internal class TickRunner
    {
        #region Constructors
        private object tickCollectionLock = new object();

        /// <summary>
        /// Default wait in milliseconds between cycles when TickNow does not wake the thread
        /// earlier.
        /// </summary>
        public const int DefaultThreadSleepTime = 1;
        private int threadSleepTime = DefaultThreadSleepTime;

        public TickRunner(string RunnerName, int threadSleepTime = DefaultThreadSleepTime)
        {
            this.RunnerName = RunnerName;
            this.threadSleepTime = threadSleepTime;
            Log = LogManager.GetLogger("main", RunnerName);
            tickObjects = new Dictionary<int, TickStruct>();
        }

        // a new thread wakes up when the tick arrives
        //Manual Mode event lets the ticker reset the event and go back to sleep one tick got too big
        private ManualResetEventBool _manualResetEvent = new ManualResetEventBool(false);

        // Configures the Thread Runner to tick the now
        internal void TickNow()
        {
            _manualResetEvent.Set();
        }
        #endregion Constructors

        #region Public Properties
        /// <summary>
        /// Takes the key of a TickStruct wrapper, not the hash of the ticked object, and reads the
        /// map without the lock.
        /// </summary>
        public bool HasObjectHash(int hash)
        {
            return tickObjects.ContainsKey(hash);
        }
        public long Now { get; private set; }

        #endregion Public Properties

        #region Public Methods
        public void RequestTicks(IManagedTick obj, TickTimer timer = null)
        {
            lock (tickCollectionLock)
            {
                Log.Debug($"Ticks requested from {obj.ProcessName}");
                var tks = new TickStruct()
                {
                    Object = obj,
                    Timer = timer
                };

                // Each request wraps the object in a new TickStruct keyed by the wrapper's hash,
                // so registering the same object twice gives two entries that both tick.
                tickObjects.Add(tks.GetHashCode(), tks);
            }
        }
        #endregion Public Methods

        

        #region Private Methods
        /// <summary>
        /// Thread body: wait, timestamp, tick the due entries, then remove dead ones. It repeats
        /// until a stop is seen after a wait.
        /// </summary>
        private void Ticker()
        {
            var itemsToDelete = new Stack<TickStruct>();

            while (true)
            {

                _manualResetEvent.WaitOne(threadSleepTime);
                // Reset straight after waking clears a TickNow that came before this cycle; a
                // TickNow arriving during the cycle stays set, so the next WaitOne returns without
                // sleeping.
                _manualResetEvent.Reset();
                // Taken once per cycle, so every entry ticked in the same cycle receives the same
                // value.
                Now = HighResolutionDateTime.Tick;

                if (!Paused || stopRequested)
                {
                    TickStruct[] ts;
                    // Ticks run on this copy outside the lock, so RequestTicks and ResetTickDelay
                    // from other threads are not blocked during Tick calls. Entries added
                    // mid-cycle run from the next cycle.
                    lock (tickCollectionLock) ts = tickObjects.Values.ToArray();

                    // Stop is checked even while paused, so a paused runner still ends its
                    // thread.
                    if (stopRequested)
                    {
                        foreach (var t in ts)
                        {
                            try
                            {
                                // StopTask is called for each entry with a non-null Object. An
                                // exception is stored on the entry and logged, and the remaining
                                // entries are still stopped.
                                t.Object?.StopTask();
                            }
                            catch (Exception ex)
                            {
                                t.Exception = ex;
                                Log.Error($"Tick manager encountered an error stopping {t.Object.ProcessName}: {Environment.NewLine} {ex.Message}");
                            }
                        }
                        // end the main tick thread.
                        return;
                    }
                    foreach (var t in ts)
                    {
                        // Setting an entry's Object to null is how it is removed; the entry is
                        // deleted after the loop so the snapshot stays unchanged while it is
                        // iterated.
                        if (t.Object == null)
                        {
                            //schedule for removal.
                            itemsToDelete.Push(t);
                        }
                        else
                        {
                            // do not remove
                            if (t.OverrideTimer)
                            {
                                // The flag is cleared before the run, so one ResetTickDelay forces
                                // exactly one tick regardless of the timer.
                                t.OverrideTimer = false;
                                RunTask(t, Now);
                            }
                            else if (t.Timer?.HasElapsed() != false)
                            {
                                // Reached when HasElapsed returns true or when Timer is null: null
                                // != false is true, so an entry without a timer ticks on every
                                // cycle.
                                RunTask(t, Now);
                               
                            }
                        }
                    }

                    lock (tickCollectionLock)
                    {
                        while (itemsToDelete.Count > 0)
                        {
                            // Removal uses the wrapper's hash, which is the key RequestTicks
                            // stored it under.
                            tickObjects.Remove(itemsToDelete.Pop().GetHashCode());
                        }
                    }
                }
            }
        }
        private bool RunTask(TickStruct task, long Now)
        {
            bool retval = false;
            // Counter is incremented before Tick runs, so it counts failed runs too and is at
            // least 1 when AverageTimePerTick is read below.
            task.Counter++;
            try
            {
                task.StopWatch.Start();

                // An exception from Tick is kept in task.Exception and logged. The method then
                // returns false, and the thread carries on with the next entry.
                task.Object.Tick(Now);

                retval = true;
            }
            catch (Exception ex)
            {
                task.Exception = ex;
                Log.Error($"Tick manager encountered an error whilst running {task.Object.ProcessName}: {Environment.NewLine} {ex.Message}");
            }
            finally
            {
                task.StopWatch.Stop();
                // TimeConsumed adds up the stopwatch ticks of every run, and AverageTimePerTick
                // divides it by Counter.
                task.TimeConsumed += task.StopWatch.ElapsedTicks;

                // MaximumTimeConsumedForATick only grows. The debug line is written only when a
                // new maximum is above half a second, so a task that is slow on every tick is
                // logged only when it gets slower still.
                if (task.MaximumTimeConsumedForATick.Ticks < task.StopWatch.ElapsedTicks)
                {
                    task.MaximumTimeConsumedForATick = new TimeSpan(task.StopWatch.ElapsedTicks);
                    if (task.MaximumTimeConsumedForATick > TimeSpan.FromSeconds(0.5))
                    {
                        Log.Debug($"Task {task.Object.ProcessName} took " +
                         $"{string.Format("{0}ms to ", task.MaximumTimeConsumedForATick.TotalMilliseconds)}complete its last tick \n" +
                         $" with an average of {string.Format("{0}ms over the ", task.AverageTimePerTick.TotalMilliseconds)}last {task.Counter} ticks.");
                    }
                }

                // The stopwatch is reset so the next run is measured on its own. The timer
                // restarts in finally, so the interval counts from the end of each run, including
                // runs that failed.
                task.StopWatch.Reset();
                task.Timer?.Restart();


            }

            return retval;
        }

        /// <summary>
        /// Matches by reference, so every entry wrapping this object is flagged, and the object's
        /// own Equals or GetHashCode play no part.
        /// </summary>
        public void ResetTickDelay(object obj)
        {
            lock (tickCollectionLock)
            {
                foreach (var t in tickObjects.Values)
                {
                    if (ReferenceEquals(t.Object, obj)) t.OverrideTimer = true;
                }
            }
        }

        /// <summary>
        /// Takes a wrapper key as stored by RequestTicks; an unknown key is ignored.
        /// </summary>
        public void ResetTickDelay(int hash)
        {
            lock (tickCollectionLock)
            {
                if (tickObjects.TryGetValue(hash, out TickStruct t))
                {
                    t.OverrideTimer = true;
                }
            }
        }

        private int tickPointer = 0;

        /// <summary>
        /// Set by Stop and checked by the thread only after each wait, so a stop takes effect after
        /// the current cycle and at most one more wait.
        /// </summary>
        private bool stopRequested = false;

        private bool Paused = false;

        /// <summary>
        /// Kept so that a restart after Stop can join the previous thread.
        /// </summary>
        private Thread tickerThread;

        private string RunnerName;

        private Dictionary<int, TickStruct> tickObjects;

        private TimeSpan[] tickBeat;

        private readonly log4net.ILog Log;

 
        // restarts ticking if paused
        internal void Start()
        {
            // A runner that is paused but not stopped still has a live thread, so clearing the
            // flag is enough and no new thread is made.
            if (Paused)
            {
                Paused = false;
                if (!stopRequested) return;
            }

            // The old thread is joined before stopRequested is cleared; clearing it first could
            // let the old loop miss the stop and run alongside the new one. Skipping the join on
            // the ticker thread itself avoids a thread waiting on itself when Start is called from
            // inside a Tick.
            if (stopRequested && tickerThread != null && tickerThread != Thread.CurrentThread) tickerThread.Join();
            stopRequested = false;
            // The thread is named after the runner.
            var thread = new Thread(this.Ticker)
            {
                Name = RunnerName

            };
            tickerThread = thread;

            thread.Start();
        }
        internal void Stop()
        {
            // Returns at once; the thread sees the flag after its next wait.
            stopRequested = true;
        }

        internal void Pause()
        {
            Paused = true;
        }
        #endregion Private Methods
    }

    // From Microsoft Docs.
    // https://docs.microsoft.com/en-us/dotnet/core/api/system.datetime.hightimeresolution?view=netframework-4.7.2#sample
    public static class HighResolutionDateTime
    {
        /// <summary>
        /// Set once by the static constructor; when false, Tick and FileTime fall back to
        /// DateTime.UtcNow.
        /// </summary>
        public static bool IsAvailable { get; private set; }

        [System.Runtime.InteropServices.DllImport("Kernel32.dll")]
        private static extern void GetSystemTimePreciseAsFileTime(out long filetime);

        public static DateTime UtcNow
        {
            get
            {
                // Tick is already in DateTime ticks, so it can be wrapped directly as a UTC
                // DateTime.
                return new DateTime(Tick, DateTimeKind.Utc);
            }
        }

        public static long FileTime
        {
            get
            {
                if (!IsAvailable)
                {
                    return DateTime.UtcNow.Ticks;
                }

                GetSystemTimePreciseAsFileTime(out long filetime);
                return filetime;
            }
        }

        /// <summary>
        /// DateTime ticks of the file-time epoch. A FILETIME counts 100 ns units from that epoch
        /// and DateTime ticks are also 100 ns, so adding this value converts one into the other.
        /// </summary>
        private static long fileTimeDifference;

        public static long Tick
        {
            get
            {
                if (!IsAvailable)
                {
                    return DateTime.UtcNow.Ticks;
                }

                // Converts the precise FILETIME into DateTime ticks by adding the epoch offset.
                return FileTime + fileTimeDifference;
            }
        }

        static HighResolutionDateTime()
        {
            try
            {
                fileTimeDifference = System.DateTime.FromFileTimeUtc(0).Ticks;

                // A trial call: it throws if the DLL or the entry point is missing, and the catch
                // blocks below then turn availability off.
                GetSystemTimePreciseAsFileTime(out long filetime);

                IsAvailable = true;
            }
            catch (EntryPointNotFoundException)
            {
                // Not running Windows 8 or higher.
                IsAvailable = false;
            }
            catch (DllNotFoundException)
            {
                // Not running Windows.
                IsAvailable = false;
            }
        }
    }

    /// <summary>
    /// Per-registration record that RunTask updates with timing statistics after every run.
    /// </summary>
    internal class TickStruct
    {
        public IManagedTick Object;

        /// <summary>
        /// Counter is 0 until the first RunTask, and a long division by zero throws, so this should
        /// only be read after a tick has run.
        /// </summary>
        public TimeSpan AverageTimePerTick => new TimeSpan(TimeConsumed / Counter);
        public TickTimer Timer;

        /// <summary>
        /// Reused for every run; RunTask starts, stops and resets it around each Tick.
        /// </summary>
        public System.Diagnostics.Stopwatch StopWatch = new System.Diagnostics.Stopwatch();
        // used to quickly update the clock pause at ends
        public bool OverrideTimer;

        public Exception Exception;


        /// <summary>
        /// Largest single run seen so far; it starts at zero, so the first run always sets it.
        /// </summary>
        public TimeSpan MaximumTimeConsumedForATick = new TimeSpan(0);
        public long TimeConsumed;
        public long Counter;

    }
}
