using System;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Core;
using log4net.Layout;
using QuataNex.Common;
using QuataNex.Common.Protocols.E120;

namespace QuataNex.LPE.Core
{
    /// <summary>
    /// The worker program: commands come in on standard input, the state goes out on standard output, one JSON
    /// document per line, and the log goes to standard error.
    /// </summary>
    public static class Program
    {
        public static UiPipe MainPipe { get; private set; }

        /// <summary>
        /// There is no window; the licence registration dialogue is handed this as its owner.
        /// </summary>
        public static object MainForm => null;

        /// <summary>
        /// Starts the library on the network card named by the first argument ("VArt-Net" when none is given), then
        /// reads commands until the end of input.
        /// </summary>
        public static int Main(string[] args)
        {
            SetupLogging();
            Setup.SetupLibrary(new SetupConfig { DefaultEstaManufacturer = Constants.QuataNexEstaCode, ResponderType = typeof(RemoteRdmResponder) });
            if (args.Length > 0)
                LibrarySetup.Instance.DefaultNetworkAdaptorName = args[0];
            _ = LibrarySetup.Instance;
            _ = QuataNex.RdmEmulator.LibrarySetup.Instance;
            MainPipe = new UiPipe(Console.In, Console.Out);

            NetworkProcessor.GetNetworkCards(out _, true);
            // The licence check also builds the templates and the start-up devices, so it runs before any device exists.
            _ = Licencing.LicenceDetails;

            Setup.StartLibrary();
            MainPipe.Run();
            Setup.StopLibrary();
            return 0;
        }

        private static readonly string[] LogRepositories = { "main", "TCP", "Art-Net", "Networking" };

        /// <summary>
        /// Creates the log repositories the loggers name, and configures the default one that loggers taken by type
        /// use, each logging to standard error. Must run before any class with a static logger is touched; a
        /// repository that exists or is configured already is left as it is.
        /// </summary>
        public static void SetupLogging()
        {
            foreach (var name in LogRepositories)
            {
                if (!Array.Exists(LogManager.GetAllRepositories(), r => r.Name == name))
                    BasicConfigurator.Configure(LogManager.CreateRepository(name), StandardErrorAppender());
            }
            var defaultRepository = LogManager.GetRepository(typeof(Program).Assembly);
            if (!defaultRepository.Configured)
                BasicConfigurator.Configure(defaultRepository, StandardErrorAppender());
        }

        private static ConsoleAppender StandardErrorAppender()
        {
            var layout = new PatternLayout("%date{HH:mm:ss.fff} %-5level [%logger] %message%newline%exception");
            layout.ActivateOptions();
            var appender = new ConsoleAppender { Target = ConsoleAppender.ConsoleError, Layout = layout, Threshold = Level.Info };
            appender.ActivateOptions();
            return appender;
        }
    }
}
