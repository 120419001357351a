/*
 * Drives the rdm and sensor commands in-process through CommandLineBase and checks their effect on
 * responders, sub-devices and their stores. Also covers the licence refusals, the responders' JSON
 * entries, and a request queued on a responder; one test runs the program as a separate process.
 * Run parses a command line, fails the test with the parser's errors if there are any, and then
 * runs it. Online, Request, Ack, UInt16 and Text come from RdmController through the static using.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using QuataNex.Common;
using QuataNex.Common.Protocols.E120;
using QuataNex.Common.UI;
using QuataNex.LPE.Core;
using QuataNex.RdmEmulator;
using QuataNex.RdmEmulator.StandardResponders;
using QuataNex.RdmEmulator.StorageTypes;
using QuataNex.Tests.Support;
using Xunit;
using static QuataNex.Common.Protocols.E120.Constants;
using static QuataNex.Tests.Rdm.RdmController;

namespace QuataNex.Tests.Rdm
{
	/// <summary>
	/// The user's side: the rdm and sensor commands, the licence cap, the state line and the RDM tick.
	/// </summary>
	public class RdmCommandTests
	{
		private static void Run(string command)
		{
			var parsed = CommandLineBase.ParseStringCommand(command);
			Assert.NotNull(parsed);
			// Errors may be null, so an empty array is joined in its place; the failure message
			// lists every parse error.
			Assert.False(parsed.HasErrors, string.Join("; ", parsed.Errors ?? new string[0]));
			parsed.RunCommand();
		}

		[Fact]
		public void RdmCommandChangesTheResponderAndItsSubDevices()
		{
			var responder = Online<RdmDimmerPackSubDevices>();
			var info = responder.GetShardData<DeviceInfoStore>();
			var address = responder.GetShardData<DmxAddressStore>();
			var factoryLabel = info.DeviceLabel.Get();
			var factoryAddress = address.DmxAddress.Get();
			var index = responder.DeviceIndex;

			// One line carries several switches; the assertions below check the start address,
			// label, identify and collapsed state it leaves.
			Run($"rdm {index} /sa 200 /p 1 /l Hall /ToggleIdentify /Expand");
			Assert.Equal(200, address.DmxAddress.Get());
			Assert.Equal("Hall", info.DeviceLabel.Get());
			Assert.True(info.IsIdentifying.Get());
			Assert.False(((IJsonCollapsable)responder).IsCollapsed);

			// With /sd 2 the same kind of switches reach SubDevices[2] instead of the root device.
			Run($"rdm {index} /sd 2 /sa 300 /l Bar");
			var sub = ((IEmulatedRdmDevice)responder).SubDevices[2];
			Assert.Equal(300, sub.GetShardData<DmxAddressStore>().DmxAddress.Get());
			Assert.Equal("Bar", sub.GetShardData<DeviceInfoStore>().DeviceLabel.Get());

			// A GET first, so the zero below shows the count was cleared rather than never
			// counted.
			responder.Get(RDM_PID.DEVICE_INFO);
			Run($"rdm {index} /rc /Collapse");
			Assert.Equal(0, responder.Counters[(ushort)RDM_PID.DEVICE_INFO].ReceivedGet);
			Assert.True(((IJsonCollapsable)responder).IsCollapsed);

			Run($"rdm {index} /Factory-Restore");
			Assert.Equal(factoryLabel, info.DeviceLabel.Get());
			Assert.Equal(factoryAddress, address.DmxAddress.Get());
			Assert.False(info.IsIdentifying.Get());
			// Factory-Restore also puts sub-device 2 back at start address 2.
			Assert.Equal(2, sub.GetShardData<DmxAddressStore>().DmxAddress.Get());

			Run($"rdm {index} /Disconnect");
			Assert.False(responder.IsOnline);
			// Offline, the responder answers nothing, so Get returns null.
			Assert.Null(responder.Get(RDM_PID.DEVICE_INFO));
		}

		[Fact]
		public void TheLicenceRefusesTemplatesAndConnectingResponders()
		{
			var responder = Online<RdmDimmerPack>();
			responder.Disconnect();

			// The manager allows no further connection, so both the typed connect and a responder
			// made from a template are refused.
			Assert.False(EmulatedRdmManager.CanConnect());
			Run($"rdm {responder.DeviceIndex} /Connect");
			Assert.False(responder.IsOnline);
			Assert.Null(TemplateManager.GenerateRdmResponderFromTemplate("OC - Dimmer pack"));
		}

		[Fact]
		public void SensorCommandSetsTheValueAControllerReads()
		{
			var responder = Online<RdmRGBLedDriver>();

			Run($"sensor {responder.DeviceIndex} 1 0 /Set 60");
			// The SENSOR_VALUE reply begins with the sensor number, so the present value is the
			// 16-bit word at offset 1, read as signed.
			Assert.Equal(60, (short)UInt16(Ack(responder.Get(RDM_PID.SENSOR_VALUE, 1, 0)), 1));
			Run($"sensor {responder.DeviceIndex} 0 0 /Set -5");
			// -5 comes back as 0xFFFB, and the short cast restores the sign.
			Assert.Equal(-5, (short)UInt16(Ack(responder.Get(RDM_PID.SENSOR_VALUE, 0, 0)), 1));
		}

		[Fact]
		public void StateListsTheResponders()
		{
			var responder = Online<RdmDimmerPackSubDevices>();
			((IJsonCollapsable)responder).IsCollapsed = false;

			var json = JArray.Parse(JsonConvert.SerializeObject(EmulatedRdmManager.GetAll()));
			// Picks this responder's entry out of the serialized list by its index.
			var entry = json.Single(r => (int)r["index"] == responder.DeviceIndex);
			Assert.True((bool)entry["online"]);
			Assert.Equal(responder.Label, (string)entry["label"]);
			Assert.Equal(responder.Uid.DisplayString, (string)entry["uid"]);
			Assert.Equal(responder.GetShardData<DmxAddressStore>().DmxAddress.Get(), (int)entry["startAddress"]);
			Assert.Equal("RdmDimmerPackSubDevices", (string)entry["typeName"]);
			// With collapsing turned off above, the entry lists 6 sub-devices.
			Assert.Equal(6, ((JArray)entry["subDevices"]).Count);
		}

		[Fact]
		public void ProgramListsRespondersChangesThemAndReportsMissingOnes()
		{
			using var emu = EmulatorProcess.Start();
			emu.Send("App /Start");
			emu.Send("{\"commands\":[{\"command\":\"NewArtNetNode\",\"arguments\":{\"template\":\"OC - RDMnet Device\"}}]}");
			// responders may be missing, hence the ?.; the wait ends once an entry with a nullcid
			// field appears.
			var state = emu.WaitForState(s => s["responders"]?.Any(r => r["nullcid"] != null) == true);
			var index = (int)state["responders"].First(r => r["nullcid"] != null)["index"];

			emu.Send($"rdm {index} /l Truss /Expand");
			// Index 99999 names no responder; this line and the sensor line below must each log
			// that it could not be found.
			emu.Send("rdm 99999 /Connect");
			emu.Send("sensor 99999 0 0 /Set 5");
			var responder = emu.WaitForState(s => (string)s["responders"]?.FirstOrDefault(r => (int)r["index"] == index)?["label"] == "Truss")["responders"].First(r => (int)r["index"] == index);

			Assert.NotNull(responder["uid"]);
			var until = DateTime.UtcNow.AddSeconds(10);
			// Polls the log for up to 10 s until both messages have appeared.
			while (Regex.Matches(emu.Log, "RDM Device 99999 could not be found").Count < 2 && DateTime.UtcNow < until)
				Thread.Sleep(100);
			Assert.Equal(2, Regex.Matches(emu.Log, "RDM Device 99999 could not be found").Count);
			Assert.False(emu.HasExited);
		}

		[Fact]
		public void RequestsQueuedByPortsAreAnsweredOnceTheLibraryRuns()
		{
			// Reading TcpNode starts the in-process library, and the next line the emulator
			// library, before the request is queued.
			_ = QuataNex.Tests.Netstack.InProcessLibrary.TcpNode;
			_ = QuataNex.RdmEmulator.LibrarySetup.Instance;
			var responder = Online<RdmDimmerPack>();
			var answered = new ManualResetEventSlim();
			RdmPacket reply = null;

			// The callback keeps the reply and signals the event the test waits on.
			responder.QueueReceivedMessage(Request(responder.Uid, RDM_COMMAND_CLASS.GET, RDM_PID.DEVICE_LABEL), (p, e) => { reply = p; answered.Set(); }, null);

			Assert.True(answered.Wait(5000));
			// The label arrives as text in an ACK to GET DEVICE_LABEL.
			Assert.Equal(responder.Label, Text(Ack(reply)));
		}
	}
}
