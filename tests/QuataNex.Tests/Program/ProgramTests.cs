/*
 * Runs the program as a separate process and drives it the way a user does, with typed commands
 * and JSON command lines, then checks the JSON state it reports and its log. NewNode holds the
 * text AUTO, which each test replaces with true or false to set autoConnect. Node picks a node
 * entry from a state by its index field, or returns null.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using QuataNex.Tests.Support;
using Xunit;

namespace QuataNex.Tests.Program
{
	public class ProgramTests
	{
		private const string NewNode = "{\"commands\":[{\"command\":\"NewArtNetNode\",\"arguments\":{\"template\":\"OC - Art-Net 4 Node\",\"autoConnect\":AUTO}}]}";

		private static JToken Node(JObject state, int index) => state["nodes"].FirstOrDefault(n => (int)n["index"] == index);

		[Fact]
		public void UserStartsTheProgramAndAddsAnArtNetNode()
		{
			using var emu = EmulatorProcess.Start();
			emu.Send("App /Start");
			// Replacing AUTO makes autoConnect the JSON literal true.
			emu.Send(NewNode.Replace("AUTO", "true"));

			var state = emu.WaitForState(s => s["nodes"].Any());

			var node = Node(state, 1);
			Assert.Equal("ArtNetNode_IV", (string)node["typeName"]);
			Assert.True((bool)node["connected"]);
			// The OEM product table shipped with the program names the templates' OEM code.
			Assert.Equal("Unknown product", (string)node["productName"]);
			Assert.DoesNotContain("ERROR", emu.Log);
			Assert.Equal("VArt-Net", (string)state["networkCard"]["name"]);
			Assert.Equal("Unlicensed Edition", (string)state["licence"]["licenceType"]);
		}

		[Fact]
		public void TypedAndJsonCommandsChangeTheStateAndRefusedLinesAreLogged()
		{
			using var emu = EmulatorProcess.Start();
			emu.Send(NewNode.Replace("AUTO", "false"));
			var state = emu.WaitForState(s => Node(s, 1) != null);
			// connected may be missing, and a missing value counts as false.
			Assert.False((bool?)Node(state, 1)["connected"] ?? false);

			emu.Send("node 1 /Conn");
			// Written in lower case with a shortened switch; the wait passes only once node 1
			// reports connected.
			emu.WaitForState(s => (bool?)Node(s, 1)?["connected"] == true);

			// None of these lines may add a node or end the process; the log assertions below
			// match most of them to their messages.
			emu.Send("Bogus /Start");
			emu.Send("{\"commands\":[");
			emu.Send("{\"commands\":[{\"command\":\"NewArtNetNode\",\"arguments\":{\"qty\":1}}]}");
			emu.Send("Node 1 /Binding 0 /Port 9");
			emu.Send("Node 1 /Disconnect /Nope");
			emu.Send(NewNode.Replace("OC - Art-Net 4 Node", "OC - No such node").Replace("AUTO", "false"));
			emu.Send("{\"commands\":[{\"command\":\"NewResponder\",\"arguments\":{\"template\":\"OC - Dimmer pack\",\"port\":{\"NodeIndex\":-1,\"BindIndex\":-1,\"PortIndex\":-1}}}]}");
			emu.Send("Node -1 /Disconnect");

			// Waits until node 1 no longer reports connected.
			state = emu.WaitForState(s => (bool?)Node(s, 1)?["connected"] != true);
			// Only the node made at the start exists, so none of the refused lines added one.
			Assert.Single(state["nodes"]);
			Assert.Contains("Unknown command: Bogus /Start", emu.Log);
			Assert.Contains("Refused JSON command: {\"commands\":[", emu.Log);
			Assert.Contains("Port index must be between 1 and 8", emu.Log);
			Assert.Contains("Unknown argument 'Nope'", emu.Log);
			Assert.Contains("there is no node template 'OC - No such node'", emu.Log);
			Assert.Contains("the Unlicensed Edition does not allow the responder template 'OC - Dimmer pack'", emu.Log);
			// Bad input is logged, not fatal: the process is still running.
			Assert.False(emu.HasExited);
		}
	}
}
