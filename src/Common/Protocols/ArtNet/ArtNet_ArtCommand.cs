using QuataNex.Common.Protocols.ArtNet.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace QuataNex.Common.Protocols.ArtNet
{
    /// <summary>
    /// Holds text commands as key=value pairs. On the wire the pairs are joined by '&amp;', and
    /// every pair, including the last, is followed by '&amp;'.
    /// </summary>
    public class ArtNet_ArtCommand : ArtNetPacketProtocol
    {
        Dictionary<string, string> CommandData;

        public ArtNet_ArtCommand() : base(Constants.OpCodes.OpCommand)
        {
            CommandData = new Dictionary<string, string>();
        }
        public ushort EstaManufacturer { get; set; }

        /// <summary>
        /// Counts each pair as key plus value plus 2, covering the '=' and the trailing '&amp;'.
        /// For example, a=1 and bb=2 give 4 + 5 = 9.
        /// </summary>
        public ushort Length
        {
            get
            {
                int length = 0;
                foreach (var key in CommandData.Keys)
                {
                    length += key.Length;
                    length++; // '='
                    length += CommandData[key].Length;
                    length++; // '&'
                }

                return (ushort)length;
            }
        }

        /// <summary>
        /// Reads a predefined set of bytes from a received packet
        /// </summary>
        /// <remarks>Opcode is assumed to already be consumed.</remarks>
        /// <param name="r">The data stream to read from</param>
        internal override void ReadPacket(EthernetBinaryReader r)
        {
            base.ReadPacket(r);
            EstaManufacturer = r.ReadOctet2();
            ushort length = r.ReadOctet2();
            // The byte count comes from the packet itself, so the data length is set by the
            // sender.
            byte[] DataString = r.ReadBytes(length);

            // The trailing '&' leaves an empty last piece. That piece, like any piece with no '='
            // or with more than one '=', fails the length-2 check below and is dropped.
            string[] commands = Encoding.ASCII.GetString(DataString).Split('&');

            foreach (string command in commands)
            {
                string[] cmdData = command.Split('=');

                if (cmdData.Length == 2)
                    AddCommand(cmdData[0], cmdData[1]);
            }

        }

        /// <summary>
        /// Writes a predefined set of bytes to a transmitting packet
        /// </summary>
        /// <param name="w">The data stream to write from begginning with PackCode</param>
        public override void WritePacket(EthernetBinaryWriter w)
        {
            base.WritePacket(w);

            StringBuilder Data = new StringBuilder();

            // Dictionary Keys and Values enumerate in the same order, so pairing them by index
            // keeps each key with its own value.
            var keys = CommandData.Keys.ToArray();
            var vals = CommandData.Values.ToArray();
            for (int i = 0; i < CommandData.Count; i++)
            {
                Data.Append(keys[i]);
                Data.Append('=');
                Data.Append(vals[i]);
                Data.Append('&');
            }

            string s = Data.ToString();
            byte[] d = Encoding.ASCII.GetBytes(s);

            w.WriteOctet(EstaManufacturer);
            // The length written is the ASCII byte count, which includes the trailing '&'.
            w.WriteOctet((ushort)d.Length);
            w.Write(d);
        }

        /// <summary>   Adds a command to the ArtCommand packet. </summary>
        /// <exception cref="Exception">    Thrown when Command or Data contain either = or &, which are reserved symbols. </exception>
        /// <param name="command">  The command to add. </param>
        /// <param name="data"> The command data. </param>
        /// <returns>   True if command can be added, without exceeding packet length (511 bytes). </returns>
        public bool AddCommand(string command, string data)
        {
            if (command.Contains("=") || data.Contains("=") || command.Contains("&") || data.Contains("&"))
                throw new Exception("Invalid characters present");

            if (command.Contains(command))
                CommandData[command] = data;
            else
                CommandData.Add(command, data);

            // The 511 limit is checked after the insert, so any rejected command has to be removed
            // again.
            if (Length> 511)
            {
                CommandData.Remove(command);
                return false;
            }
            return true;
        }

        /// <summary>   Removes the command described by command. </summary>
        /// <param name="command">  The command. </param>
        public void RemoveCommand(string command)
        {
            if (CommandData.ContainsKey(command))
                CommandData.Remove(command);
        }

        public string GetData(string command)
        {
            if (CommandData.TryGetValue(command, out string result))
                return result;
            return null;
        }
    }
}
