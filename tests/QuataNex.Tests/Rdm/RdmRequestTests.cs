using System;
using System.Linq;
using QuataNex.Common;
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
	/// Requests through ARdmResponder.ActionReceivedMessage and QueueReceivedMessage, as the ports hand them on.
	/// </summary>
	public class RdmRequestTests
	{
		[Fact]
		public void RequestQueuedByAPortIsAnsweredOnTheResponderTick()
		{
			var responder = Online<RdmDimmerPack>();
			var request = Request(responder.Uid, RDM_COMMAND_CLASS.GET, RDM_PID.DEVICE_INFO);
			request.TransactionNumber = 7;
			RdmPacket reply = null;
			object context = null;
			var port = new object();

			// This first request is for another UID and gets no reply, so reply ends up holding
			// the answer to the second. Neither is answered until Tick.
			responder.QueueReceivedMessage(Request(new RdmUid(0x7FF0, 0x00000099u), RDM_COMMAND_CLASS.GET, RDM_PID.DEVICE_INFO), (p, e) => reply = p, port);
			responder.QueueReceivedMessage(request, (p, e) => { reply = p; context = e; }, port);
			responder.Tick(0);

			// The third argument given to QueueReceivedMessage comes back as the callback's second
			// argument.
			Assert.Same(port, context);
			Ack(reply);
			// The reply goes back to the controller that sent the request.
			Assert.Equal(Uid, reply.DestinationUID);
			Assert.Equal(responder.Uid, reply.SourceUID);
			Assert.Equal(7, reply.TransactionNumber);
			Assert.Equal((byte)RDM_COMMAND_CLASS.GET_RESPONSE, reply.CommandClass);
			Assert.Equal((ushort)RDM_PID.DEVICE_INFO, reply.ParameterId);
			Assert.Equal(16, Assert.IsType<GET_RESPONSE_DEVICE_INFO>(reply.Payload).DeviceModel);
		}

		/// <summary>Each frame is a valid request with one byte changed (the checksum put right again unless it is the fault).</summary>
		[Theory]
		[InlineData("checksum", -1, 0)]
		[InlineData("cut short", -2, 0)]
		[InlineData("message length", 1, 0x20)]
		[InlineData("sub start code", 0, 0x02)]
		[InlineData("message count", 16, 0x01)]
		[InlineData("port id 0", 15, 0x00)]
		[InlineData("response class", 19, 0x21)]
		[InlineData("unknown class", 19, 0x40)]
		public void MalformedRequestsAreDropped(string fault, int offset, byte value)
		{
			var responder = Online<RdmDimmerPack>();
			// The buffer starts at the sub start code. The offsets used are 0 sub start code, 1
			// message length, 15 port id, 16 message count and 19 command class.
			var frame = Request(responder.Uid, RDM_COMMAND_CLASS.GET, RDM_PID.DEVICE_INFO).MakeCopyOfBuffer();
			if (offset == -1)
				frame[frame.Length - 1]++;
			else if (offset == -2)
				frame = frame.Take(frame.Length - 3).ToArray();
			else
			{
				frame[offset] = value;
				// The checksum also covers the 0xCC start code, which the buffer leaves out. It is
				// stored high byte first in the last two bytes.
				ushort sum = 0xCC;
				for (int i = 0; i < frame.Length - 2; i++)
					sum += frame[i];
				frame[frame.Length - 2] = (byte)(sum >> 8);
				frame[frame.Length - 1] = (byte)sum;
			}

			// A malformed frame gets no reply at all, not even a NACK.
			Assert.True(responder.ActionReceivedMessage(new RdmPacket(new IBuffer(frame))) == null, fault);
		}

		[Fact]
		public void BroadcastAndVendorcastSetsChangeTheResponderWithoutAReply()
		{
			var responder = Online<RdmDimmerPack>();
			var label = responder.GetShardData<DeviceInfoStore>().DeviceLabel;
			RdmPacket SetLabel(RdmUid to, string text) => responder.ActionReceivedMessage(Request(to, RDM_COMMAND_CLASS.SET, RDM_PID.DEVICE_LABEL, 0, text.Select(c => (byte)c).ToArray()));

			// The same manufacturer with another device id is neither this device nor a
			// vendorcast.
			Assert.Null(SetLabel(new RdmUid(responder.Uid.ManufacturerCode, 0x12345678u), "other"));
			Assert.NotEqual("other", label.Get());
			// A broadcast SET is applied but never answered.
			Assert.Null(SetLabel(RDM_BROADCAST, "all"));
			Assert.Equal("all", label.Get());
			// An all-ones device id with the responder's own manufacturer is a vendorcast.
			Assert.Null(SetLabel(new RdmUid(responder.Uid.ManufacturerCode, 0xFFFFFFFFu), "vendor"));
			Assert.Equal("vendor", label.Get());
			// A vendorcast for another manufacturer is ignored.
			Assert.Null(SetLabel(new RdmUid(0x1234, 0xFFFFFFFFu), "someone else"));
			Assert.Equal("vendor", label.Get());
			Ack(SetLabel(responder.Uid, "mine"));
			Assert.Equal("mine", label.Get());
		}

		/// <summary>
		/// Sub-device 7 lies past the six, and 0xFFFF is the all-call a GET may not use. Start
		/// address 0 is too low, and 0x0201 is 513, too high.
		/// </summary>
		[Theory]
		[InlineData(RDM_COMMAND_CLASS.GET, (ushort)0x8123, (ushort)0, new byte[0], RDM_NACK_REASONS.UNKNOWN_PID)]
		[InlineData(RDM_COMMAND_CLASS.SET, (ushort)RDM_PID.DEVICE_INFO, (ushort)0, new byte[0], RDM_NACK_REASONS.UNSUPPORTED_COMMAND_CLASS)]
		[InlineData(RDM_COMMAND_CLASS.GET, (ushort)RDM_PID.DEVICE_INFO, (ushort)7, new byte[0], RDM_NACK_REASONS.SUB_DEVICE_OUT_OF_RANGE)]
		[InlineData(RDM_COMMAND_CLASS.GET, (ushort)RDM_PID.DEVICE_INFO, (ushort)0xFFFF, new byte[0], RDM_NACK_REASONS.SUB_DEVICE_OUT_OF_RANGE)]
		[InlineData(RDM_COMMAND_CLASS.GET, (ushort)RDM_PID.DEVICE_INFO, (ushort)0, new byte[] { 1 }, RDM_NACK_REASONS.FORMAT_ERROR)]
		[InlineData(RDM_COMMAND_CLASS.SET, (ushort)RDM_PID.DMX_START_ADDRESS, (ushort)0, new byte[] { 0, 0 }, RDM_NACK_REASONS.DATA_OUT_OF_RANGE)]
		[InlineData(RDM_COMMAND_CLASS.SET, (ushort)RDM_PID.DMX_START_ADDRESS, (ushort)1, new byte[] { 0x02, 0x01 }, RDM_NACK_REASONS.DATA_OUT_OF_RANGE)]
		public void RefusedRequestsAreNackedInTheResponseCommandClass(RDM_COMMAND_CLASS cc, ushort pid, ushort subDevice, byte[] data, RDM_NACK_REASONS reason)
		{
			var responder = Online<RdmDimmerPackSubDevices>();
			var reply = responder.ActionReceivedMessage(Request(responder.Uid, cc, (RDM_PID)pid, subDevice, data));
			Nack(reply, cc, reason);
			// The NACK keeps the request's PID and sub-device.
			Assert.Equal(pid, reply.ParameterId);
			Assert.Equal(subDevice, reply.SubDevice);

			// The same request broadcast gets no reply, not even a NACK.
			Assert.Null(responder.ActionReceivedMessage(Request(RDM_BROADCAST, cc, (RDM_PID)pid, subDevice, data)));
		}

		[Fact]
		public void SetToAllSubDevicesReachesEverySubDevice()
		{
			var responder = Online<RdmDimmerPackSubDevices>();
			var reply = responder.Set(RDM_PID.IDENTIFY_DEVICE, RDM_SUB_DEVICE_ALL_CALL, 1);

			Ack(reply);
			// The reply carries the all-call sub-device, and the root's own identify stays off.
			Assert.Equal(RDM_SUB_DEVICE_ALL_CALL, reply.SubDevice);
			for (ushort sd = 1; sd <= responder.SubDeviceCount; sd++)
				Assert.Equal(new byte[] { 1 }, Ack(responder.Get(RDM_PID.IDENTIFY_DEVICE, sd)));
			Assert.Equal(new byte[] { 0 }, Ack(responder.Get(RDM_PID.IDENTIFY_DEVICE)));
		}

		[Fact]
		public void LongSlotListsArePagedWithAckOverflow()
		{
			var responder = Online<RdmDimmerRack>();

			var first = Ack(responder.Get(RDM_PID.SLOT_INFO), RDM_RESPONSE_TYPE.ACK_OVERFLOW);
			var last = Ack(responder.Get(RDM_PID.SLOT_INFO));
			// 48 slots at 5 bytes each are split into 46 in the first reply (230 bytes) and 2 in
			// the last.
			Assert.Equal(46 * 5, first.Length);
			Assert.Equal(2 * 5, last.Length);
			Assert.Equal(46, UInt16(last, 0));
			Assert.Equal(47, UInt16(last, 5));

			// Another PID in between drops the unfinished sequence; the next SLOT_INFO starts again at slot 0.
			Ack(responder.Get(RDM_PID.SLOT_INFO), RDM_RESPONSE_TYPE.ACK_OVERFLOW);
			Ack(responder.Get(RDM_PID.DEVICE_INFO));
			Assert.Equal(0, UInt16(Ack(responder.Get(RDM_PID.SLOT_INFO), RDM_RESPONSE_TYPE.ACK_OVERFLOW), 0));
		}

		[Fact]
		public void LocalChangesAreQueuedAndCollectedWithQueuedMessage()
		{
			var responder = Online<RdmDimmerPack>();
			RdmPacket Poll(RDM_STATUS_TYPES type) => responder.Get(RDM_PID.QUEUED_MESSAGE, 0, (byte)type);
			// Messages already queued before the change. The local change must add exactly one.
			var waiting = responder.Get(RDM_PID.DMX_START_ADDRESS).MessageCount;

			responder.Label = "Changed at the desk";
			Assert.Equal(waiting + 1, responder.Get(RDM_PID.DMX_START_ADDRESS).MessageCount);

			var queued = Poll(RDM_STATUS_TYPES.RDM_STATUS_ADVISORY);
			Assert.Equal("Changed at the desk", Text(Ack(queued)));
			Assert.Equal((ushort)RDM_PID.DEVICE_LABEL, queued.ParameterId);
			Assert.Equal((byte)RDM_COMMAND_CLASS.GET_RESPONSE, queued.CommandClass);
			// The count in a queued reply is what remains after it.
			Assert.Equal(waiting, queued.MessageCount);

			// Drains what was queued earlier. The queue then answers with an empty
			// STATUS_MESSAGES.
			for (int i = 0; i < waiting; i++)
				Assert.NotEqual((ushort)RDM_PID.STATUS_MESSAGES, Poll(RDM_STATUS_TYPES.RDM_STATUS_ADVISORY).ParameterId);
			var empty = Poll(RDM_STATUS_TYPES.RDM_STATUS_ADVISORY);
			Assert.Equal((ushort)RDM_PID.STATUS_MESSAGES, empty.ParameterId);
			Assert.Empty(Ack(empty));
			Assert.Equal(0, empty.MessageCount);
			// With the queue empty, GET_LAST_MESSAGE also falls back to STATUS_MESSAGES.
			Assert.Equal((ushort)RDM_PID.STATUS_MESSAGES, Poll(RDM_STATUS_TYPES.RDM_STATUS_GET_LAST_MESSAGE).ParameterId);
			// STATUS_NONE is refused as a poll type.
			Nack(Poll(RDM_STATUS_TYPES.RDM_STATUS_NONE), RDM_COMMAND_CLASS.GET, RDM_NACK_REASONS.DATA_OUT_OF_RANGE);
		}
	}
}
