using System;
using System.IO;
using System.Linq;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using QuataNex.Common.UI;
using QuataNex.RdmEmulator;

namespace QuataNex.LPE.Core
{
    /// <summary>
    /// The channel to the user interface: reads one command per line and writes the state as one JSON document per line.
    /// A line starting with '{' is a JSON command envelope, any other line a typed command.
    /// </summary>
    public class UiPipe
    {
        private static readonly ILog Log = LogManager.GetLogger("main", "UI Pipe");

        private readonly TextReader input;
        private readonly TextWriter output;
        private readonly object outputLock = new object();

        public UiPipe(TextReader input, TextWriter output)
        {
            this.input = input;
            this.output = output;
        }

        /// <summary>
        /// Queues the commands of each line until the end of input.
        /// </summary>
        public void Run()
        {
            string line;
            while ((line = input.ReadLine()) != null)
            {
                try
                {
                    ReadCommandLine(line.Trim());
                }
                catch (Exception ex)
                {
                    Log.Error($"Failed to read command: {line}", ex);
                }
            }
        }

        public void ReadCommandLine(string line)
        {
            if (line.Length == 0)
                return;

            if (line.StartsWith("{"))
            {
                var commands = JsonCommands.ParseCommands(line);
                if (commands == null)
                {
                    Log.Warn($"Refused JSON command: {line}");
                    return;
                }
                var queued = 0;
                foreach (var command in commands.OfType<ICommand>())
                {
                    LibrarySetup.QueueCommand(command);
                    queued++;
                }
                if (queued == 0)
                    Log.Warn($"No known command in: {line}");
                return;
            }

            var cmd = CommandLineBase.ParseStringCommand(line);
            if (cmd == null)
            {
                Log.Warn($"Unknown command: {line}");
                return;
            }
            if (cmd.HasErrors)
                Log.Warn($"Refused command: {line}: {string.Join(" ", cmd.Errors)}");
            LibrarySetup.QueueCommand(cmd);
        }

        /// <summary>
        /// Writes the state: nodes, RDM responders, RDM ports, licence details and the network card.
        /// </summary>
        public void SendUpdateToUI()
        {
            var state = new JObject
            {
                ["nodes"] = ToToken(NodeManager.GetAllNodes()),
                ["responders"] = ToToken(EmulatedRdmManager.GetAll().ToArray()),
                ["rdmPorts"] = ToToken(NodeManager.GetRdmPorts().ToArray()),
                ["licence"] = ToToken(Licencing.LicenceDetails),
                ["networkCard"] = NetworkCardToken(),
            };
            var text = state.ToString(Formatting.None);
            lock (outputLock)
            {
                output.WriteLine(text);
                output.Flush();
            }
        }

        /// <summary>
        /// The converters write indented raw JSON, so each part is serialised and parsed back to fit on one line.
        /// </summary>
        private static JToken ToToken(object value)
        {
            return JToken.Parse(JsonConvert.SerializeObject(value));
        }

        private static JToken NetworkCardToken()
        {
            var index = NetworkProcessor.ConnectedNicIndex;
            var cards = NetworkProcessor.GetNetworkCards(out _);
            foreach (var card in cards)
            {
                if (card.Index == index)
                    return ToToken(card);
            }
            return new JObject { ["name"] = NetworkProcessor.AdaptorName(), ["index"] = index };
        }
    }
}
