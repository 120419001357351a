/*
 * Maps the first word of a command string to a CommandLineBase subclass tagged with
 * StringCommandAttribute, then uses CmdLineParser to fill an instance of that subclass from the
 * remaining words. The static constructor builds the identifier-to-type table once.
 * ParseStringCommand looks the type up, parses the rest, and attaches the parse errors and the raw
 * argument text. Subclasses hold their arguments as properties and do the work in RunCommand.
 */
using BizArk.ConsoleApp;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace QuataNex.Common.UI
{
    public abstract class CommandLineBase : ICommand
    {
        private static Dictionary<string, Type> Commands = new Dictionary<string, Type>();
        protected static readonly ILog Log;
        /// <summary>
        /// Any failure returns null: a null command, an identifier that is not registered, or an
        /// exception from the parser. Both the table keys and the looked-up word are lowercased, so
        /// matching ignores case.
        /// </summary>
        public static CommandLineBase ParseStringCommand(string command)
        {
            try
            {
                var cmds = command?.Split(' ');

                var commandPath = cmds.FirstOrDefault().ToLower();

                var parser = (new CmdLineParser(Commands[commandPath]));
                
                // For "ping host -n 3" the type registered as "ping" is used, and the parser sees
                // "host -n 3".
                var results = parser.Parse(CmdLineSplitter.SplitCommandLine(string.Join(" ", cmds.Skip(1))));
                var args = (CommandLineBase)results.Args;
                args.Errors = results.Errors;
                args.CommandArguments = string.Join(" ", cmds.Skip(1));
                return args;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        public abstract void RunCommand();

        [CmdLineArg(ShowDefaultValue = false, ShowInHelp = false, ShowInUsage = false)]
        public string CommandIdentifer { get { return GetType().GetCustomAttribute<StringCommandAttribute>().CommandIdentifier; } }

        [CmdLineArg(ShowDefaultValue = false, ShowInHelp = false, ShowInUsage = false)]
        public string[] Errors { get; internal set; }

        /// <summary>
        /// False both when Errors is null and when it is empty.
        /// </summary>
        [CmdLineArg(ShowDefaultValue = false, ShowInHelp = false, ShowInUsage = false)]
        public bool HasErrors { get { return Errors?.Length > 0; } }

        [CmdLineArg(ShowDefaultValue = false, ShowInHelp = false, ShowInUsage = false)]
        public string CommandArguments { get; set; }

        /// <summary>
        /// Only assemblies already loaded when the class is first used are scanned, because the
        /// static constructor reads this once.
        /// </summary>
        private static IEnumerable<TypeInfo> StringCommandTypes
        {
            get
            {
                var allAssemblies = AppDomain.CurrentDomain.GetAssemblies().ToList();

                List<Type> types = new List<Type>();

                allAssemblies.ForEach(a => { types.AddRange(a.GetTypes()); });

                return types.Where(t => t.GetTypeInfo().IsClass && t.GetTypeInfo().IsSubclassOf(typeof(CommandLineBase))).Select(t => t.GetTypeInfo());
            }
        }
        
        static CommandLineBase()
        {
            Log = LogManager.GetLogger("main", "Command Line");

            Commands = new Dictionary<string, Type>();

            foreach (var t in StringCommandTypes)
            {
                var a = t.GetCustomAttribute<StringCommandAttribute>();

                // Keys are lowercased, so two identifiers that differ only in case collide and
                // Dictionary.Add throws.
                if (a != null)
                    Commands.Add(a.CommandIdentifier.ToLower(), t.AsType());
            }
        }
    }
}
