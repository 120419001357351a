/*
 * Keeps the library's lifecycle in static state shared by the whole process. SetupLibrary applies
 * a configuration once. StartLibrary sets up defaults if needed, then starts ticks and every
 * registered sub library; StopLibrary and PauseLibrary pass their call on to the ticks and to each
 * sub library in the same way. Sub libraries register themselves from their base constructor, so
 * StartLibrary starts those that exist already, and registration starts later ones while the
 * library is running.
 */
using QuataNex.Common.Ethernet;
using QuataNex.Common.Protocols.E120;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;

namespace QuataNex.Common
{
    public class SetupConfig
    {
        public ushort DefaultEstaManufacturer { get; set; }
        public Type ResponderType { get; set; }
    }
        
    public static class Setup
    {
        /// <summary>
        /// Holds the QuataNex code until SetupLibrary replaces it with the configured value.
        /// </summary>
        public static ushort DefaultEataManufacturer { get; private set; } = Protocols.E120.Constants.QuataNexEstaCode;
        /// <summary>
        /// Kept apart from State so that a second SetupLibrary call is refused; nothing shown ever
        /// clears it, not even StopLibrary.
        /// </summary>
        private static bool init = false;
        private enum States
        {
            /// <summary>
            /// Library is not initialised
            /// </summary>
            NOT_INIT,
            /// <summary>
            /// Library is initialised
            /// </summary>
            INIT,
            /// <summary>
            /// Library is running with ticks, etc
            /// </summary>
            RUNNING,
            /// <summary>
            /// Library is running but the ticks have been paused
            /// </summary>
            PAUSED,
            /// <summary>
            /// Library has been stopped.
            /// </summary>
            STOPPED
        }
        /// <summary>
        /// Only StartLibrary, which refuses STOPPED, and RegisterSubLibrary, which starts on
        /// RUNNING, read this.
        /// </summary>
        private static States State = States.NOT_INIT;

        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger("main", "OC Library Setup");

        /// <summary>
        /// The registered sub libraries, keyed by name
        /// </summary>
        private static Dictionary<string, SubLibrary> SubLibraries = new Dictionary<string, SubLibrary>();

        /// <summary>
        /// config must not be null, because its members are read after init has already been set.
        /// </summary>
        public static void SetupLibrary(SetupConfig config)
        {
            // A repeat call only logs, and its config is ignored.
            if (init)
            {
                Log.Error("Can not initialise the library more than once");
                return;
            }
            init = true;
            State = States.INIT;
            DefaultEataManufacturer = config.DefaultEstaManufacturer;
            Protocols.E120.RdmRemoteProcessor.SetResponderType(config.ResponderType);

            // Changes Newtonsoft's global defaults, so every JsonConvert call made without its own
            // settings writes camelCase names, leaves out nulls and default values, indents output
            // and uses the IP and MAC converters.
            JsonConvert.DefaultSettings = () => new JsonSerializerSettings
            {
                ContractResolver = new CamelCasePropertyNamesContractResolver(),
                NullValueHandling = NullValueHandling.Ignore,
                DefaultValueHandling = DefaultValueHandling.Ignore,
                Formatting = Newtonsoft.Json.Formatting.Indented,
                Converters = new List<JsonConverter>{ new JsonIPConverter(), new JsonMACConverter() }
            };
            Log.Info("QuataNex Library Initiated");
        }

        public static void StartLibrary()
        {
            if (!init)
            {
                // Starting without setup falls back to the QuataNex ESTA code and
                // RemoteRdmResponder.
                SetupLibrary(new SetupConfig() { DefaultEstaManufacturer = Protocols.E120.Constants.QuataNexEstaCode, ResponderType = typeof(RemoteRdmResponder) });
            }
            // Only STOPPED is refused; starting again from PAUSED calls Start on every sub library
            // a second time.
            if(State == States.STOPPED)
            {
                Log.Error("Can not restart the library.");
                throw new Exception("Can not restart the library.");
            }
            //Tick stuff.
            Ticks.TickManager.Start();
            State = States.RUNNING;

            Log.Info("QuataNex library started");
            foreach (var sublib in SubLibraries.Values)
            {
                sublib.Start();
                Logging.MainApplicationLog.Debug($"Started {sublib.Name} library.");
            }
        }

        /// <summary>
        /// Stops the library, including all sublibraries.
        /// </summary>
        public static void StopLibrary()
        {
            //Stop ticks.
            Ticks.TickManager.Stop();
            State = States.STOPPED;

            Log.Info("QuataNex Library Stopped");
            foreach (var sublib in SubLibraries.Values)
            {
                sublib.Stop();
            }
        }

        /// <summary>
        /// Pauses the library without closing sublibraries.
        /// </summary>
        public static void PauseLibrary()
        {
            //Stop ticks.
            Ticks.TickManager.Pause();
            State = States.PAUSED;

            Log.Info("QuataNex Library Paused");
            foreach (var sublib in SubLibraries.Values)
            {
                sublib.Pause();
            }
        }

        public static void RegisterSubLibrary(SubLibrary library)
        {
            // Dictionary.Add throws on a repeated name, before any logging or starting, so sub
            // library names must be unique.
            SubLibraries.Add(library.Name, library);
            Log.Info($"Sub library {library.Name} has been registered.");
            // A library registered in any state other than RUNNING, PAUSED included, waits for
            // StartLibrary.
            if (State == States.RUNNING)
            {
                library.Start();
                Logging.MainApplicationLog.Debug($"Started {library.Name} library.");
            }
        }
    }

    public abstract class SubLibrary
    {
        /// <summary>
        /// Name of the sub library
        /// </summary>
        public abstract string Name { get; }

        /// <summary>
        /// Runs before the derived constructor body, so Name is read before fields assigned in that
        /// body are set.
        /// </summary>
        public SubLibrary()
        {
            //Force register.
            Setup.RegisterSubLibrary(this);
        }

        public abstract bool HasPrerequisites();

        public abstract void Start();
        public abstract void Stop();
        public abstract void Pause();
    }
}
