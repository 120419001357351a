using System;
using System.Collections.Generic;
using System.Linq;
using QuataNex.Common.Protocols.E120;
using QuataNex.Common.Protocols.E120.Payloads;
using QuataNex.RdmEmulator;
using QuataNex.RdmEmulator.StandardResponders;
using QuataNex.RdmEmulator.StorageTypes;
using Xunit;
using static QuataNex.Common.Protocols.E120.Constants;
using static QuataNex.Tests.Rdm.RdmController;

namespace QuataNex.Tests.Rdm
{
	/// <summary>
	/// Every standard template answers DEVICE_INFO and SUPPORTED_PARAMETERS right.
	/// </summary>
	public class RdmTemplateTests
	{
		/// <summary>The PIDs E1.20 requires of every responder; SUPPORTED_PARAMETERS must not list them.</summary>
		private static readonly RDM_PID[] Required = { RDM_PID.DEVICE_INFO, RDM_PID.SOFTWARE_VERSION_LABEL, RDM_PID.DMX_START_ADDRESS, RDM_PID.IDENTIFY_DEVICE };

		/// <summary>
		/// Each row is the template type, the DEVICE_INFO model it must report, then its product
		/// category; 1289 equals 0x0509 and 258 equals 0x0102.
		/// </summary>
		public static IEnumerable<object[]> Templates() => new[]
		{
			new object[] { typeof(RdmDimmerPack), 16, 0x0501 },
			new object[] { typeof(RdmDimmerPackSubDevices), 0x11, 0x0501 },
			new object[] { typeof(RdmDimmerPackAdvanced), 20, 0x0501 },
			new object[] { typeof(RdmDimmerRack), 0x12, 0x0501 },
			new object[] { typeof(RdmLedDriver), 0x51, 0x0509 },
			new object[] { typeof(RdmRGBLedDriver), 97, 1289 },
			new object[] { typeof(RdmWLedDriver), 49, 1289 },
			new object[] { typeof(RdmWLedDriverNoQM), 48, 1289 },
			new object[] { typeof(RdmWLedDriverNoPIDs), 51, 1289 },
			new object[] { typeof(RdmMovingCMYWash), 130, 258 },
			new object[] { typeof(RdmMovingCMYProfile), 129, 258 },
			new object[] { typeof(RdmMovingRGBWash), 146, 258 },
			new object[] { typeof(RdmMovingRGBProfile), 145, 258 },
		};

		/// <summary>
		/// Collects the whole list, sending GET again while the reply is ACK_OVERFLOW, so each
		/// reply adds the next chunk and a plain ACK ends the loop.
		/// </summary>
		private static List<ushort> SupportedParameters(ARdmResponder responder, ushort subDevice = 0)
		{
			var pids = new List<ushort>();
			RdmPacket reply;
			do
			{
				reply = responder.Get(RDM_PID.SUPPORTED_PARAMETERS, subDevice);
				// A responder with no more than the required PIDs need not answer SUPPORTED_PARAMETERS.
				if (IsUnknown(reply))
					return pids;
				// Any other NACK fails here, because the payload is then not the list type.
				pids.AddRange(Assert.IsType<GET_RESPONSE_SUPPORTED_PARAMETERS>(reply.Payload).SupportedParamaters);
			}
			while (reply.ResponseType == RDM_RESPONSE_TYPE.ACK_OVERFLOW);
			return pids;
		}

		[Theory]
		[MemberData(nameof(Templates))]
		public void TemplateAnswersDeviceInfoAndSupportedParameters(Type template, int model, int category)
		{
			QuataNex.LPE.Core.Program.SetupLogging();
			var responder = (ARdmResponder)Activator.CreateInstance(template);
			responder.Connect();

			var reply = responder.Get(RDM_PID.DEVICE_INFO);
			Ack(reply);
			var info = Assert.IsType<GET_RESPONSE_DEVICE_INFO>(reply.Payload);
			var address = responder.GetShardData<DmxAddressStore>();
			// 0x0100 is E1.20 protocol version 1.0.
			Assert.Equal(0x0100, info.ProtocolVersion);
			Assert.Equal(model, info.DeviceModel);
			Assert.Equal(category, info.ProductCategory);
			Assert.Equal(responder.GetShardData<DeviceInfoStore>().SoftwareVersion.Get(), info.SoftwareVersion);
			Assert.Equal(responder.GetCurrentPersonality().Slots.Length, info.DMXFootprint);
			Assert.Equal(responder.PersonalityCount, info.DMXPersonalityCount);
			Assert.Equal(address.PersonalityIndex.Get(), info.DMXPersonality);
			Assert.Equal(address.DmxAddress.Get(), info.DMXStartAddress);
			Assert.Equal(responder.SubDeviceCount, info.SubDeviceCount);
			Assert.Equal(responder.SensorCount, info.SensorCount);

			var pids = SupportedParameters(responder);
			// A PID repeated within one reply or across overflow chunks fails here.
			Assert.Equal(pids.Distinct().Count(), pids.Count);
			Assert.DoesNotContain(pids, pid => Required.Contains((RDM_PID)pid) || pid == (ushort)RDM_PID.SUPPORTED_PARAMETERS);
			// Passes unless both GET and SET give UNKNOWN_PID; any other NACK to the empty SET
			// still counts as answered.
			foreach (var pid in pids.Concat(Required.Select(p => (ushort)p)))
			{
				var get = responder.Get((RDM_PID)pid);
				var set = responder.Set((RDM_PID)pid);
				Assert.False(IsUnknown(get) && IsUnknown(set), $"{template.Name} does not answer PID 0x{pid:X4}");
			}
		}

		/// <summary>
		/// The payload is cast to a NACK reason only after the response type says it is one.
		/// </summary>
		private static bool IsUnknown(RdmPacket reply) => reply.ResponseType == RDM_RESPONSE_TYPE.NACK_REASON && ((RDM_NACK_REASON)reply.Payload).Reason == RDM_NACK_REASONS.UNKNOWN_PID;

		[Fact]
		public void SubDevicesAnswerTheDimmerLevelsTheirHandlerTableHolds()
		{
			var responder = Online<RdmDimmerPackAdvanced>();

			var pids = SupportedParameters(responder, 2).Select(p => (RDM_PID)p).ToList();
			Assert.Contains(RDM_PID.MAXIMUM_LEVEL, pids);
			Assert.Contains(RDM_PID.MINIMUM_LEVEL, pids);
			Assert.Contains(RDM_PID.BURN_IN, pids);

			Ack(responder.Set(RDM_PID.MAXIMUM_LEVEL, 2, Bytes((ushort)0x8000)));
			Assert.Equal(0x8000, UInt16(Ack(responder.Get(RDM_PID.MAXIMUM_LEVEL, 2)), 0));
			// Sub-devices keep separate levels, so setting sub-device 2 must leave sub-device 3
			// unchanged.
			Assert.NotEqual(0x8000, UInt16(Ack(responder.Get(RDM_PID.MAXIMUM_LEVEL, 3)), 0));

			// ALL_CALL reaches every sub-device, so sub-device 6 reads back the same five bytes.
			Ack(responder.Set(RDM_PID.MINIMUM_LEVEL, RDM_SUB_DEVICE_ALL_CALL, 0x01, 0x00, 0x02, 0x00, 0x01));
			Assert.Equal(new byte[] { 0x01, 0x00, 0x02, 0x00, 0x01 }, Ack(responder.Get(RDM_PID.MINIMUM_LEVEL, 6)));
			// The last byte of MINIMUM_LEVEL is an on/off flag, so 2 is out of range.
			Nack(responder.Set(RDM_PID.MINIMUM_LEVEL, 2, 0, 0, 0, 0, 2), RDM_COMMAND_CLASS.SET, RDM_NACK_REASONS.DATA_OUT_OF_RANGE);

			Ack(responder.Set(RDM_PID.BURN_IN, 1, 5));
			Assert.Equal(5, Ack(responder.Get(RDM_PID.BURN_IN, 1))[0]);
		}
	}
}
