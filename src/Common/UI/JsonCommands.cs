/*
 * Turns a JSON document of the form {"commands":[{"command":...,"arguments":{...}}]} into typed
 * argument objects. The static constructor finds every ITorvatiaCommandArguments type in this
 * assembly and pairs it with its DisplayName and a generated JSchema; it also builds a schema for
 * the envelope. ParseCommands checks the envelope against that schema, finds each command's type
 * by name, validates the arguments against the type's schema and populates a new instance with
 * them.
 */
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Schema;
using Newtonsoft.Json.Schema.Generation;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace QuataNex.Common.UI
{
    public class JsonCommands
    {
        [JsonProperty("commands", Required = Required.Always)]
        public List<torvatiaJsonCommand> commands { get; set; }
        public struct torvatiaJsonCommand
        {
            public string command;
            /// <summary>
            /// Json.NET fills an object-typed member with a JToken, so ToString gives back the
            /// arguments as JSON text for validation.
            /// </summary>
            public object arguments;
        }
        private static ILog Log = LogManager.GetLogger("main", "CmdPraser");
        /// <summary>
        /// Each entry holds the arguments type, its DisplayName (matched against "command") and the
        /// schema its arguments must pass.
        /// </summary>
        private static (Type, string, JSchema)[] commandTypes;
        private static JSchemaGenerator generator = new JSchemaGenerator();
        private static JSchema schema;

        static JsonCommands()
        {
            try
            {
                // Every ITorvatiaCommandArguments type in this assembly must carry a
                // DisplayNameAttribute; a missing one throws here and leaves commandTypes null.
                commandTypes = typeof(JsonCommands).GetTypeInfo().Assembly.DefinedTypes.Where((TypeInfo t) =>
                {
                    return t.GetInterfaces().Contains(typeof(ITorvatiaCommandArguments));
                }).Select(t => (t.AsType(), t.GetCustomAttribute<DisplayNameAttribute>(true).DisplayName, generator.Generate(t))).ToArray();

                schema = generator.Generate(typeof(JsonCommands));
            }
            catch (Exception ex)
            {
                Log.Error($"Failed to build JSON Schemas for validation.", ex);
                Log.Error("The application can not proceed.");
            }
        }

        /// <summary>
        /// Validates before creating anything, so an instance is only built and populated when the
        /// arguments match the schema. Creation uses the type's parameterless constructor.
        /// </summary>
        private static bool IsCommandValid(string rawJson, (Type, string, JSchema) p, out ITorvatiaCommandArguments arguments)
        {
            JObject obj = JObject.Parse(rawJson);
            arguments = null;

            if (obj.IsValid(p.Item3))
            {
                Type t = p.Item1;
                arguments = Activator.CreateInstance(t) as ITorvatiaCommandArguments;
                JsonConvert.PopulateObject(rawJson, arguments);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns null when the text is not valid JSON, fails the envelope schema, or anything
        /// throws; one bad entry that throws loses the whole batch. A valid envelope with no
        /// matching commands gives an empty array.
        /// </summary>
        public static ITorvatiaCommandArguments[] ParseCommands(string s)
        {
            try
            {
                JObject obj = JObject.Parse(s);

                if (obj.IsValid(schema))
                {
                    var commands = JsonConvert.DeserializeObject<JsonCommands>(s);
                    var retval = new List<ITorvatiaCommandArguments>();

                    for (int i = 0; i < commands.commands.Count; i++)
                    {
                        var command = commands.commands[i];

                        // Names match DisplayName exactly and with case. An unknown name yields
                        // the default tuple, whose null Item1 makes the command be skipped without
                        // logging.
                        var root = commandTypes.Where(t => t.Item2 == command.command).FirstOrDefault();

                        if (root.Item1 != null)
                        {
                            if (IsCommandValid(command.arguments.ToString(), root, out ITorvatiaCommandArguments result))
                            {
                                retval.Add(result);
                            }
                            else
                            {
                                // Arguments that fail their schema are logged and dropped; the
                                // other commands are still returned.
                                Log.Error("Invalid JSON command received");
                            }
                        }

                    }

                    return retval.ToArray();
                }
            }
            catch (Exception ex)
            {
                Log.Error($"Failed to parse JSON command: {s}.", ex);
            }

            return null;
        }
    }
}
