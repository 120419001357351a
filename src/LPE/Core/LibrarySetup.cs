/*
 * A singleton sub-library that runs queued commands and drives the network processor on each
 * managed tick. Commands can be queued from any thread into a shared static queue; each tick
 * drains it, sends one UI update if anything ran, then runs the network processor's tasks.
 * Starting first picks a network card by adapter name, unless the processor is already enabled,
 * and then starts the processor. Stopping, pausing and StopTask all forward to the processor.
 */
using QuataNex.Common;
using QuataNex.Common.Ticks;
using QuataNex.Common.UI;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Timers;

namespace QuataNex.LPE.Core {
    public class LibrarySetup : SubLibrary, IManagedTick {
        private static LibrarySetup instance;

        public static LibrarySetup Instance {
            get {
                // Created on first access; the constructor requests ticks for the instance, so the
                // first read of Instance is what registers it with the tick manager.
                if (instance == null) {
                    instance = new LibrarySetup();
                }
                return instance;
            }
        }

        /// <summary>
        /// setupNIC matches this with exact, case-sensitive string equality, and only when Start
        /// runs while the processor is not yet enabled.
        /// </summary>
        public string DefaultNetworkAdaptorName { get; set; } = "VArt-Net";

        /// <summary>
        /// Don't use this constructor. use Instance.
        /// </summary>
        private LibrarySetup() {
            TickManager.RequestTicks(this, null);
        }

        /// <summary>
        /// Static and concurrent, so commands queued before or after the instance exists are all
        /// drained by Tick. QueueCommand then calls TickManager.TickNow so a tick can drain it.
        /// </summary>
        private static ConcurrentQueue<ICommand> commands = new ConcurrentQueue<ICommand>();
        public static void QueueCommand(ICommand cmd) {
            commands.Enqueue(cmd);
            TickManager.TickNow();
        }

        public string ProcessName {
            get {
                return Name;
            }
        }

        public bool HasStopped {
            get {
                // Always false, so this task never reports itself finished; stopping goes through
                // StopTask.
                return false;
            }
        }
        
        public void Tick(long tick) {
            bool hasCommands = false;
            // Loops until the queue is empty, running commands in the order they were queued on
            // the thread calling Tick, including any enqueued while the loop runs.
            while (commands.TryDequeue(out var cmd)) {
                cmd.RunCommand();
                hasCommands = true;
            }
            // One UI update per tick rather than per command: three queued commands lead to a
            // single SendUpdateToUI call.
            if (hasCommands)
                Program.MainPipe.SendUpdateToUI();

            NetworkProcessor.DoTasks(tick);
        }

        /// <summary>
        /// Signal the ManagedTask to exit it's execution loop.
        /// </summary>
        public bool StopTask() {
            // Only asks the network processor to stop and returns true at once, without waiting
            // for it.
            Stop();
            return true;
        }

        #region SubLibrary
        /// <summary>The name of the sub library.</summary>
        public override string Name => "LPE";
        
        /// <summary>Called when the library is started.</summary>
        public override void Start() {
            if (!NetworkProcessor.IsEnabled)
                setupNIC();
            NetworkProcessor.Start();
        }

        /// <summary>Called when the library is stopped.</summary>
        public override void Stop() {
            NetworkProcessor.RequestStop();
        }

        /// <summary>Called when the normal Wait method is used on the main task manager. This method should pause its execution until .Run or .Stop are called.</summary>
        public override void Pause() {
            NetworkProcessor.Pause();
        }


        #endregion
        /// <summary>Called to ensure the machine has the perquisites to run this sub library.</summary>
        public override bool HasPrerequisites() {
            return true;
        }
        private void setupNIC() {
            Logging.MainApplicationLog.Debug("Setting up network card list.");
            var nicIndex = -1;
            NetworkCard[] networkCards = new NetworkCard[0];
            try {
                // Waits for discovery, so the card list is built before the card is chosen.
                var discoverIfNeeded = true;
                networkCards = PCapReceivePort.GetDeviceList(out NetworkCardSearchResult searchResult, discoverIfNeeded);

                // Failure results set the card to -1 and return before any name search.
                switch (searchResult) {
                    case NetworkCardSearchResult.NoCardsFound:
                    case NetworkCardSearchResult.DiscoveryPending:
                    case NetworkCardSearchResult.UnknownException:
                    case NetworkCardSearchResult.DriverNotFound: {
                            NetworkProcessor.SetNIC(-1);
                            Logging.MainApplicationLog.Debug("Failed to build network card list on start up.");
                            return;
                        }
                    case NetworkCardSearchResult.OneCardFound:
                    case NetworkCardSearchResult.CachedResults:
                    default: {
                            // The first card whose Name matches wins, and its own Index, not the
                            // loop position i, is passed on; with no match the card is set to -1.
                            for (int i = 0; i < networkCards.Count(); i++) {
                                if (networkCards[i].Name == DefaultNetworkAdaptorName) {
                                    nicIndex = networkCards[i].Index;
                                    break;
                                }
                            }
                            if (nicIndex >= 0) {
                                NetworkProcessor.SetNIC(nicIndex);
                            }
                            else {
                                NetworkProcessor.SetNIC(-1);
                            }
                            return;
                        }
                }
            }
            catch (Exception exp) {
                // On any exception the card is set to -1, and Start still goes on to start the
                // network processor.
                Logging.MainApplicationLog.Debug($"Failed to build network card list on start up.", exp);
                NetworkProcessor.SetNIC(-1);
            }
        }
    }
}
