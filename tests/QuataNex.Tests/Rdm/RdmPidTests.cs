using System;
using System.Linq;
using log4net.Appender;
using log4net.Repository.Hierarchy;
using QuataNex.Common.Protocols.E120;
using QuataNex.Common.Protocols.E133.RPT;
using QuataNex.RdmEmulator;
using QuataNex.RdmEmulator.StandardResponders;
using Xunit;
using static QuataNex.Common.Protocols.E120.Constants;
using static QuataNex.Tests.Rdm.RdmController;

namespace QuataNex.Tests.Rdm
{
	/// <summary>
	/// The PIDs the templates register answer with the responder's data, and SETs change it.
	/// </summary>
	public class RdmPidTests
	{
		private static byte[] Ascii(string text) => text.Select(c => (byte)c).ToArray();

		[Fact]
		public void LabelsAreReadAndTheDeviceLabelIsSet()
		{
			var responder = Online<RdmDimmerPack>();

			Assert.Equal("QuataNex (Emulated)", Text(Ack(responder.Get(RDM_PID.MANUFACTURER_LABEL))));
			Assert.Equal("Emulated 6 Way Dimmer", Text(Ack(responder.Get(RDM_PID.DEVICE_MODEL_DESCRIPTION))));
			Assert.Equal("Emulated V1", Text(Ack(responder.Get(RDM_PID.SOFTWARE_VERSION_LABEL))));

			Ack(responder.Set(RDM_PID.DEVICE_LABEL, 0, Ascii("Stage left")));
			Assert.Equal("Stage left", Text(Ack(responder.Get(RDM_PID.DEVICE_LABEL))));
			Nack(responder.Set(RDM_PID.DEVICE_LABEL, 0, Ascii(new string('x', 33))), RDM_COMMAND_CLASS.SET, RDM_NACK_REASONS.FORMAT_ERROR);
		}

		[Fact]
		public void StartAddressesUpTo512AreTakenAndTheRootPushesThemToItsSubDevices()
		{
			var responder = Online<RdmDimmerPackAdvanced>();

			Ack(responder.Set(RDM_PID.DMX_START_ADDRESS, 0, Bytes((ushort)512)));
			Assert.Equal(512, UInt16(Ack(responder.Get(RDM_PID.DMX_START_ADDRESS)), 0));

			Ack(responder.Set(RDM_PID.DMX_START_ADDRESS, 0, Bytes((ushort)100)));
			Assert.Equal(new[] { 100, 101, 102, 103, 104, 105 }, Enumerable.Range(1, 6).Select(sd => (int)UInt16(Ack(responder.Get(RDM_PID.DMX_START_ADDRESS, (ushort)sd)), 0)));

			Ack(responder.Set(RDM_PID.DMX_START_ADDRESS, 0, Bytes((ushort)510)));
			Assert.Equal(new[] { 510, 511, 512, 103, 104, 105 }, Enumerable.Range(1, 6).Select(sd => (int)UInt16(Ack(responder.Get(RDM_PID.DMX_START_ADDRESS, (ushort)sd)), 0)));
			Ack(responder.Set(RDM_PID.DMX_START_ADDRESS, 4, Bytes((ushort)511)));
			Assert.Equal(511, UInt16(Ack(responder.Get(RDM_PID.DMX_START_ADDRESS, 4)), 0));
		}

		[Fact]
		public void PersonalityChoosesTheFootprintAndSlots()
		{
			var responder = Online<RdmWLedDriver>();

			Ack(responder.Set(RDM_PID.DMX_PERSONALITY, 0, 2));
			Assert.Equal(new byte[] { 2, 2 }, Ack(responder.Get(RDM_PID.DMX_PERSONALITY)));
			Assert.Equal(2, Assert.IsType<QuataNex.Common.Protocols.E120.Payloads.GET_RESPONSE_DEVICE_INFO>(responder.Get(RDM_PID.DEVICE_INFO).Payload).DMXFootprint);

			var description = Ack(responder.Get(RDM_PID.DMX_PERSONALITY_DESCRIPTION, 0, 2));
			Assert.Equal(new byte[] { 2, 0, 2 }, description.Take(3));
			Assert.Equal("16 bit", Text(description.Skip(3).ToArray()));

			var slots = Ack(responder.Get(RDM_PID.SLOT_INFO));
			Assert.Equal(new byte[] { 0, 0, (byte)RDM_SLOT_ID_TYPE.ST_PRIMARY, 0, (byte)RDM_SLOT_ID_DEFINITION.SD_INTENSITY, 0, 1, (byte)RDM_SLOT_ID_TYPE.ST_SEC_FINE, 0, 0 }, slots);

			Assert.Equal(new byte[] { 0, 1 }, Ack(responder.Get(RDM_PID.SLOT_DESCRIPTION, 0, 0, 1)).Take(2));
			Nack(responder.Get(RDM_PID.SLOT_DESCRIPTION, 0, 0, 2), RDM_COMMAND_CLASS.GET, RDM_NACK_REASONS.DATA_OUT_OF_RANGE);
			Nack(responder.Set(RDM_PID.DMX_PERSONALITY, 0, 3), RDM_COMMAND_CLASS.SET, RDM_NACK_REASONS.DATA_OUT_OF_RANGE);
			Nack(responder.Get(RDM_PID.DMX_PERSONALITY_DESCRIPTION, 0, 3), RDM_COMMAND_CLASS.GET, RDM_NACK_REASONS.DATA_OUT_OF_RANGE);
		}

		[Fact]
		public void OnlyADeviceWithPersonalitiesWarnsOfOneItLacks()
		{
			var withNone = Online<RdmRGBLedDriver>();
			var withTwo = Online<RdmWLedDriver>();
			var memory = new MemoryAppender();
			var root = ((Hierarchy)withNone.Log.Logger.Repository).Root;
			root.AddAppender(memory);
			try
			{
				Assert.Empty(withNone.GetCurrentPersonality().Slots);
				Assert.Empty(withTwo.GetPersonality(3).Slots);
				Assert.Equal(new[] { "There is no DMX personality 3." }, memory.GetEvents().Select(e => e.RenderedMessage).Where(m => m.Contains("DMX personality")));
			}
			finally
			{
				root.RemoveAppender(memory);
			}
		}

		[Fact]
		public void SensorsGiveTheirDefinitionAndValue()
		{
			var responder = Online<RdmRGBLedDriver>();

			var definition = Ack(responder.Get(RDM_PID.SENSOR_DEFINITION, 0, 0));
			Assert.Equal(new byte[] { 0, (byte)RDM_SENSOR_TYPES.TEMPERATURE, (byte)RDM_SENSOR_UNITS.CENTIGRADE, (byte)RDM_SENSOR_PREFIX.NONE }, definition.Take(4));
			Assert.Equal(new short[] { 0, 70, 10, 50 }, Enumerable.Range(0, 4).Select(i => (short)UInt16(definition, 4 + 2 * i)));
			Assert.Equal("PCB Temperature", Text(definition.Skip(13).ToArray()));

			responder.GetSensorValue(0).SetSensorValue(42);
			var value = Ack(responder.Get(RDM_PID.SENSOR_VALUE, 0, 0));
			Assert.Equal(0, value[0]);
			Assert.Equal(42, (short)UInt16(value, 1));

			Nack(responder.Get(RDM_PID.SENSOR_VALUE, 0, 9), RDM_COMMAND_CLASS.GET, RDM_NACK_REASONS.DATA_OUT_OF_RANGE);
			Nack(responder.Set(RDM_PID.RECORD_SENSOR, 0, 0), RDM_COMMAND_CLASS.SET, RDM_NACK_REASONS.DATA_OUT_OF_RANGE);
			Assert.Equal("Red Temperature", Text(Ack(responder.Get(RDM_PID.SENSOR_DEFINITION, 1, 0)).Skip(13).ToArray()));
		}

		[Fact]
		public void DeviceAndLampCountersAreReadAndSet()
		{
			var responder = Online<RdmDimmerPackAdvanced>();

			Assert.Equal(1u, UInt32(Ack(responder.Get(RDM_PID.DEVICE_HOURS)), 0));
			Assert.Equal(2u, UInt32(Ack(responder.Get(RDM_PID.DEVICE_POWER_CYCLES)), 0));
			responder.Disconnect();
			responder.Connect();
			Assert.Equal(3u, UInt32(Ack(responder.Get(RDM_PID.DEVICE_POWER_CYCLES)), 0));

			Ack(responder.Set(RDM_PID.LAMP_HOURS, 0, Bytes(1234u)));
			Assert.Equal(1234u, UInt32(Ack(responder.Get(RDM_PID.LAMP_HOURS)), 0));
			Ack(responder.Set(RDM_PID.LAMP_STRIKES, 0, Bytes(56u)));
			Assert.Equal(56u, UInt32(Ack(responder.Get(RDM_PID.LAMP_STRIKES)), 0));
		}

		[Fact]
		public void IdentifyIsSwitchedOnAndOff()
		{
			var responder = Online<RdmDimmerPack>();

			Ack(responder.Set(RDM_PID.IDENTIFY_DEVICE, 0, 1));
			Assert.Equal(new byte[] { 1 }, Ack(responder.Get(RDM_PID.IDENTIFY_DEVICE)));
			Nack(responder.Set(RDM_PID.IDENTIFY_DEVICE, 0, 2), RDM_COMMAND_CLASS.SET, RDM_NACK_REASONS.DATA_OUT_OF_RANGE);
			Ack(responder.Set(RDM_PID.IDENTIFY_DEVICE, 0, 0));
			Assert.Equal(new byte[] { 0 }, Ack(responder.Get(RDM_PID.IDENTIFY_DEVICE)));
		}

		[Theory]
		[InlineData(RDM_PID.PAN_INVERT, 1, 2)]
		[InlineData(RDM_PID.TILT_INVERT, 1, 2)]
		[InlineData(RDM_PID.PAN_TILT_SWAP, 1, 2)]
		[InlineData(RDM_PID.DISPLAY_INVERT, 2, 3)]
		[InlineData(RDM_PID.DISPLAY_LEVEL, 0x80, -1)]
		public void MovingHeadAndDisplaySettingsAreSet(RDM_PID pid, byte value, int outOfRange)
		{
			var responder = Online<RdmMovingCMYProfile>();

			Ack(responder.Set(pid, 0, value));
			Assert.Equal(new[] { value }, Ack(responder.Get(pid)));
			if (outOfRange >= 0)
				Nack(responder.Set(pid, 0, (byte)outOfRange), RDM_COMMAND_CLASS.SET, RDM_NACK_REASONS.DATA_OUT_OF_RANGE);
			Assert.Equal(new[] { value }, Ack(responder.Get(pid)));
		}

		[Fact]
		public void RealTimeClockRunsFromTheTimeSet()
		{
			var responder = Online<RdmDimmerPackAdvanced>();

			Ack(responder.Set(RDM_PID.REAL_TIME_CLOCK, 0, 0x07, 0xE8, 2, 29, 23, 59, 58));
			var clock = Ack(responder.Get(RDM_PID.REAL_TIME_CLOCK));
			var time = new DateTime(UInt16(clock, 0), clock[2], clock[3], clock[4], clock[5], clock[6]);
			Assert.InRange(time, new DateTime(2024, 2, 29, 23, 59, 58), new DateTime(2024, 3, 1, 0, 0, 1));

			Nack(responder.Set(RDM_PID.REAL_TIME_CLOCK, 0, 0x07, 0xE9, 2, 29, 0, 0, 0), RDM_COMMAND_CLASS.SET, RDM_NACK_REASONS.DATA_OUT_OF_RANGE);
		}

		[Fact]
		public void ComponentResponderAnswersItsNetworkSettingsAndLlrpReadsTheSameStores()
		{
			QuataNex.LPE.Core.Program.SetupLogging();
			var device = new RptDevice();
			var responder = (ARdmResponder)device.DefaultResponder;
			var stack = device.NetworkStacks[0];
			var firstInterface = new byte[] { 0, 0, 0, 1 };

			Assert.True(responder.IsOnline);
			Assert.Equal(new byte[] { 0, 0, 0, 1, 0, 1 }, Ack(responder.Get(RDM_PID.LIST_INTERFACES)));
			var current = Ack(responder.Get(RDM_PID.IPV4_CURRENT_ADDRESS, 0, firstInterface));
			Assert.Equal(stack.IPv4Address.Address, UInt32(current, 4));
			Assert.Equal(stack.MAC.GetAddressBytes(), Ack(responder.Get(RDM_PID.INTERFACE_HARDWARE_ADDRESS_TYPE1, 0, firstInterface)).Skip(4));
			Assert.Equal("Primary Network Card", Text(Ack(responder.Get(RDM_PID.INTERFACE_LABEL, 0, firstInterface)).Skip(4).ToArray()));
			Nack(responder.Get(RDM_PID.INTERFACE_LABEL, 0, 0, 0, 0, 9), RDM_COMMAND_CLASS.GET, RDM_NACK_REASONS.DATA_OUT_OF_RANGE);

			var llrp = device.LlrpTarget.Responder;
			Ack(responder.Set(RDM_PID.DEVICE_LABEL, 0, Ascii("Truss 3")));
			Assert.Equal("Truss 3", Text(Ack(llrp.Get(RDM_PID.DEVICE_LABEL))));
			Assert.Equal(Ack(responder.Get(RDM_PID.DEVICE_INFO)), Ack(llrp.Get(RDM_PID.DEVICE_INFO)));
			Assert.Equal(current, Ack(llrp.Get(RDM_PID.IPV4_CURRENT_ADDRESS, 0, firstInterface)));
		}

		[Fact]
		public void GatewayListsEveryEndpoint()
		{
			QuataNex.LPE.Core.Program.SetupLogging();
			var gateway = new RptGateway("RPT Gateway", 4);
			var responder = (ARdmResponder)gateway.DefaultResponder;

			var list = Assert.IsType<QuataNex.Common.Protocols.E120.Payloads.GET_RESPONSE_ENDPOINT_LIST>(responder.Get(RDM_PID.ENDPOINT_LIST).Payload);
			Assert.Equal(gateway.Endpoints.Count, list.EndpointData.Count());
			Assert.True(gateway.Endpoints.Count >= 4);
		}
	}
}
