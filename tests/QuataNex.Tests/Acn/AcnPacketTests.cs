/*
 * Checks the ACN wire formats in two ways. An E1.31 data packet is built octet by octet, apart
 * from the library's writer, and fed to AcnPacket.ReadPacket, which must recover every field and
 * return null for other root vectors, cut packets and noise. The other tests build packets from
 * the library's types, write them with WritePacketToArray and read them back through RoundTrip.
 * They then compare the fields and, where the layout matters, the raw octets. All tests share one
 * fixed CID, so a written value can be compared with the one read back.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using QuataNex.Common.Protocols;
using QuataNex.Common.Protocols.E117;
using QuataNex.Common.Protocols.E120;
using QuataNex.Common.Protocols.E120.Payloads;
using QuataNex.Common.Protocols.E131;
using QuataNex.Common.Protocols.E133.Broker;
using QuataNex.Common.Protocols.E133.EPT;
using QuataNex.Common.Protocols.E133.LLRP;
using QuataNex.Common.Protocols.E133.RPT;
using Xunit;
using EptConstants = QuataNex.Common.Protocols.E133.EPT.Constants;
using LlrpConstants = QuataNex.Common.Protocols.E133.LLRP.Constants;

namespace QuataNex.Tests.Acn
{
	/// <summary>
	/// The wire formats: sACN as a source sends it, and the E1.33 messages written and read back.
	/// </summary>
	public class AcnPacketTests
	{
		/// <summary>
		/// Fixed so the CID written into a packet can be compared with the one read back;
		/// SacnDataPacket puts its octets on the wire in the order of this string form.
		/// </summary>
		private static readonly Guid Cid = new Guid("6f1a3c2e-0b7d-4e55-9a10-2c3d4e5f6a7b");

		/// <summary>An E1.31 data packet laid out octet by octet as E1.31 §4-7 give it.</summary>
		internal static byte[] SacnDataPacket(ushort universe, byte priority, string source, byte[] slots, uint rootVector = 4)
		{
			// The local helpers append to m; Two and Four write the most significant octet first,
			// so Two(0x1234) appends 0x12 then 0x34.
			var m = new MemoryStream();
			void Octets(params byte[] b) => m.Write(b, 0, b.Length);
			void Two(int v) => Octets((byte)(v >> 8), (byte)v);
			void Four(uint v) => Octets((byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v);
			// Octets before the first slot: 16 of preamble, 22 more for the root layer, 77 for the
			// framing layer, a 10-octet DMP header and 1 start code, so 512 slots give a total of
			// 638.
			int total = 126 + slots.Length;
			// Preamble size 16 and postamble size 0, then the 12-octet packet identifier.
			Two(0x0010); Two(0x0000);
			Octets(Encoding.ASCII.GetBytes("ASC-E1.17\0\0\0"));
			// Each length field carries the flags 0x7 in its top four bits and counts from the
			// start of its own layer to the end of the packet: the root layer starts at octet 16,
			// so 512 slots give 622. The first three GUID fields are reversed because
			// Guid.ToByteArray stores them little-endian; this puts the CID on the wire in the
			// octet order of its string form.
			Two(0x7000 | (total - 16)); Four(rootVector); Octets(Cid.ToByteArray().Take(4).Reverse().Concat(Cid.ToByteArray().Skip(4).Take(2).Reverse()).Concat(Cid.ToByteArray().Skip(6).Take(2).Reverse()).Concat(Cid.ToByteArray().Skip(8)).ToArray());
			// The framing layer starts at octet 38, so 512 slots give a length of 600.
			Two(0x7000 | (total - 38)); Four(2);
			var name = new byte[64];
			Encoding.UTF8.GetBytes(source).CopyTo(name, 0);
			// The source name is padded with zeros to 64 octets; a name longer than 64 UTF-8
			// octets makes CopyTo throw. Then come the priority, sync address 0, sequence number
			// 7, options 0 and the universe.
			Octets(name); Octets(priority); Two(0); Octets(7); Octets(0); Two(universe);
			// The DMP layer starts at octet 115 (length 523 with 512 slots): vector, address type
			// 0xA1, first address 0, increment 1, and a count that includes the start code.
			Two(0x7000 | (total - 115)); Octets(0x02, 0xA1); Two(0); Two(1); Two(slots.Length + 1);
			// Start code 0 comes before the slot values, which is why the reader sees slots.Length
			// + 1 values.
			Octets(0); Octets(slots);
			return m.ToArray();
		}

		/// <summary>
		/// Writes the packet and reads it back with the TCP or UDP reader, as IsTcp chooses; IsType
		/// fails the test if the reader returns null or another packet type.
		/// </summary>
		private static T RoundTrip<T>(AcnPacket packet) where T : AcnPacket
		{
			var bytes = AcnPacket.WritePacketToArray(packet);
			var read = packet.IsTcp ? AcnPacket.ReadTcpPacket(new EthernetBinaryReader(bytes)) : AcnPacket.ReadPacket(new EthernetBinaryReader(bytes));
			return Assert.IsType<T>(read);
		}

		[Fact]
		public void SacnDataPacketParsesAsASourceSendsIt()
		{
			// Slot i holds i mod 256, so a shifted or reordered slot shows in the comparison.
			var slots = Enumerable.Range(0, 512).Select(i => (byte)i).ToArray();
			var packet = Assert.IsType<sAcnPacket>(AcnPacket.ReadPacket(new EthernetBinaryReader(SacnDataPacket(0x1234, 150, "Desk A", slots))));

			Assert.Equal(Cid, packet.Root.SenderCid);
			Assert.Equal(0x1234, packet.Pdu.Universe);
			Assert.Equal(150, packet.Pdu.Priority);
			Assert.Equal(7, packet.Pdu.SequenceNumber);
			Assert.Equal("Desk A", packet.Pdu.SourceName);
			// 512 slots plus the start code.
			Assert.Equal(513, packet.Pdu.DMPLayer.PropertyValueCount);
			Assert.Equal(new byte[] { 0 }.Concat(slots), packet.Pdu.DMPLayer.PropertyValues);

			// Universe discovery / sync (root vector 8), a cut packet and noise give null, never a throw.
			Assert.Null(AcnPacket.ReadPacket(new EthernetBinaryReader(SacnDataPacket(1, 100, "x", slots, 8))));
			// 120 octets stop inside the DMP layer header, which ends at octet 125.
			Assert.Null(AcnPacket.ReadPacket(new EthernetBinaryReader(SacnDataPacket(1, 100, "x", slots).Take(120).ToArray())));
			// Seven octets that begin like a preamble but end long before the packet identifier.
			Assert.Null(AcnPacket.ReadPacket(new EthernetBinaryReader(new byte[] { 0, 0x10, 0, 0, 1, 2, 3 })));
		}

		[Fact]
		public void SacnDataPacketReadsBackWhatItWrites()
		{
			var packet = new sAcnPacket(QuataNex.Common.Protocols.E131.Constants.SACN_ROOT_VECTORS.DATA);
			packet.Root.SenderCid = Cid;
			packet.Pdu.SourceName = "Desk A";
			packet.Pdu.Priority = 150;
			packet.Pdu.Universe = 0x1234;
			// A count of 3 covers the start code 0 and the two slot values.
			packet.Pdu.DMPLayer = new DMPLayerPdu { AddressType = 0xA1, AddressIncrement = 1, PropertyValueCount = 3, PropertyValues = new byte[] { 0, 10, 20 } };

			var bytes = AcnPacket.WritePacketToArray(packet);
			// RoundTrip writes the packet a second time; bytes serves only the length check below.
			var read = RoundTrip<sAcnPacket>(packet);
			// The framing layer's length covers everything to the end of the packet.
			Assert.Equal(bytes.Length, read.Pdu.Offsets.LengthOffset + read.Pdu.Offsets.Length);
			Assert.Equal(0x1234, read.Pdu.Universe);
			Assert.Equal(150, read.Pdu.Priority);
			Assert.Equal("Desk A", read.Pdu.SourceName);
			Assert.Equal(new byte[] { 0, 10, 20 }, read.Pdu.DMPLayer.PropertyValues);
		}

		[Fact]
		public void EptDataAndStatusReadBackWhatTheyWrite()
		{
			var data = new EptPacket(EptConstants.EPT_VECTORS.DATA);
			data.Root.SenderCid = Cid;
			data.EptPdu.DestinationCid = Guid.NewGuid();
			// The data message carries a manufacturer ID, a protocol ID and opaque octets that
			// must come back unchanged.
			data.EptPdu.EptMessage = new EptDataPdu(0x7FF0, 0x0005) { OpaqueData = new byte[] { 1, 2, 3, 4, 5 } };
			var readData = RoundTrip<EptPacket>(data);
			Assert.Equal(data.EptPdu.DestinationCid, readData.EptPdu.DestinationCid);
			var message = Assert.IsType<EptDataPdu>(readData.EptPdu.EptMessage);
			Assert.Equal((0x7FF0, 0x0005), (message.ManufacturerId, message.ProtocolId));
			Assert.Equal(new byte[] { 1, 2, 3, 4, 5 }, message.OpaqueData);

			// Status packets are built without a sender CID; only their message fields are
			// compared.
			var status = new EptPacket(EptConstants.EPT_STATUS_VECTORS.UNKNOWN_VECTOR);
			status.EptPdu.EptMessage = new EptStatusUnknownVectorPdu { UnknownVector = 0x12345678, StatusMessage = "no such protocol" };
			var readStatus = Assert.IsType<EptStatusUnknownVectorPdu>(RoundTrip<EptPacket>(status).EptPdu.EptMessage);
			Assert.Equal(0x12345678u, readStatus.UnknownVector);
			Assert.Equal("no such protocol", readStatus.StatusMessage);

			var unknownCid = new EptPacket(EptConstants.EPT_STATUS_VECTORS.UNKNOWN_CID);
			unknownCid.EptPdu.EptMessage = new EptStatusUnknownCidPdu { UnknownCid = Cid, StatusMessage = "gone" };
			var readCid = Assert.IsType<EptStatusUnknownCidPdu>(RoundTrip<EptPacket>(unknownCid).EptPdu.EptMessage);
			Assert.Equal((Cid, "gone"), (readCid.UnknownCid, readCid.StatusMessage));
		}

		[Fact]
		public void LlrpProbeRequestKeepsFilterAndKnownUids()
		{
			var probe = new LlrpPacket(LlrpConstants.LLRP_VECTORS.PROBE_REQUEST);
			probe.Root.SenderCid = Cid;
			// The probe is sent to the LLRP broadcast CID, and the transaction number is checked
			// after reading.
			probe.LlrpPdu.DestinationCid = LlrpConstants.LLRP_BROADCAST_CID;
			probe.LlrpPdu.TransactionNumber = 0xA1B2C3D4;
			var request = (LlrpProbeRequestPdu)probe.LlrpPdu.LlrpMessage;
			request.LowerUID = new RdmUid(0x0001, 0u);
			request.UpperUID = new RdmUid(0xFFFF, 0xFFFFFFFEu);
			request.Filter = 0x0002;
			request.KnownUIDs.Add(new RdmUid(0x7FF0, 5u));
			request.KnownUIDs.Add(new RdmUid(0x7FF0, 6u));

			// The packet ends with the known UIDs, 6 octets each, so two of them take the last 12
			// octets and the filter sits in the 2 octets before them.
			var bytes = AcnPacket.WritePacketToArray(probe);
			// Filter is big-endian on the wire, right after the two UIDs.
			Assert.Equal(new byte[] { 0x00, 0x02 }, bytes.Skip(bytes.Length - 12 - 2).Take(2));
			var read = RoundTrip<LlrpPacket>(probe);
			Assert.Equal(0xA1B2C3D4, read.LlrpPdu.TransactionNumber);
			var readRequest = Assert.IsType<LlrpProbeRequestPdu>(read.LlrpPdu.LlrpMessage);
			Assert.Equal(0x0002, readRequest.Filter);
			Assert.Equal(request.UpperUID, readRequest.UpperUID);
			// The known UIDs must come back in the order they were added.
			Assert.Equal(request.KnownUIDs, readRequest.KnownUIDs);
		}

		[Fact]
		public void BrokerConnectAndRptNotificationReadBackWhatTheyWrite()
		{
			var connect = new BrokerPacket(QuataNex.Common.Protocols.E133.Broker.Constants.BROKER_VECTORS.CONNECT);
			var pdu = (ConnectPdu)connect.BrokerPdu;
			pdu.SearchDomain = "local.";
			pdu.ClientEntry = new ClientEntryRptPdu { Cid = Cid, Uid = new RdmUid(0xFFF0, 0u), ClientTypeCode = 0, BindingCid = Guid.Empty };
			var bytes = AcnPacket.WritePacketToArray(connect);
			// Identifier, block size (everything after the 16-octet preamble), then the root PDU.
			Assert.Equal((uint)bytes.Length - 16, (uint)(bytes[12] << 24 | bytes[13] << 16 | bytes[14] << 8 | bytes[15]));
			var readConnect = (ConnectPdu)RoundTrip<BrokerPacket>(connect).BrokerPdu;
			// Scope and E1.33 version were never set, so the read-back shows the ConnectPdu
			// defaults, "default" and 1.
			Assert.Equal(("default", "local.", (ushort)1), (readConnect.Scope, readConnect.SearchDomain, readConnect.E133Version));
			Assert.Equal(new RdmUid(0xFFF0, 0u), ((ClientEntryRptPdu)readConnect.ClientEntry).Uid);

			// A GET DEVICE_LABEL with no parameter data; it is added twice below, so the reader
			// must split two commands from one notification.
			var request = new RdmPacket(new RdmUid(0x7FF0, 9u), new RdmUid(0x7FF0, 1u), 0, new RdmPayload(QuataNex.Common.Protocols.E120.Constants.RDM_COMMAND_CLASS.GET, QuataNex.Common.Protocols.E120.Constants.RDM_PID.DEVICE_LABEL, new byte[0]));
			var notification = new RptPacket(QuataNex.Common.Protocols.E133.RPT.Constants.RPT_VECTORS.NOTIFICATION);
			notification.RptPdu.SourceRptUid = new RdmUid(0x7FF0, 9u);
			notification.RptPdu.DestinationRptUid = QuataNex.Common.Protocols.E133.Constants.RPT_ALL_CONTROLLERS;
			notification.RptPdu.SourceEndPoint = 3;
			notification.RptPdu.SequenceNumber = 77;
			((RptNotificationPdu)notification.RptPdu.RptMessage).Commands.Add(new RptCommandPdu(request));
			((RptNotificationPdu)notification.RptPdu.RptMessage).Commands.Add(new RptCommandPdu(request));
			var read = RoundTrip<RptPacket>(notification);
			Assert.Equal((3, 77u), (read.RptPdu.SourceEndPoint, read.RptPdu.SequenceNumber));
			Assert.Equal(QuataNex.Common.Protocols.E133.Constants.RPT_ALL_CONTROLLERS, read.RptPdu.DestinationRptUid);
			var commands = Assert.IsType<RptNotificationPdu>(read.RptPdu.RptMessage).Commands;
			Assert.Equal(2, commands.Count);
			// The RDM octets of each command must equal those of the request.
			Assert.All(commands, c => Assert.Equal(request.MakeCopyOfBuffer(), c.RdmData.MakeCopyOfBuffer()));

			var status = new RptPacket(QuataNex.Common.Protocols.E133.RPT.Constants.RPT_STATUS_VECTORS.UNKNOWN_ENDPOINT);
			// Source and destination share one UID; only the status code and message are checked.
			status.RptPdu.SourceRptUid = status.RptPdu.DestinationRptUid = new RdmUid(0x7FF0, 9u);
			((RptStatusPdu)status.RptPdu.RptMessage).StatusMessage = "endpoint 9";
			var readStatus = Assert.IsType<RptStatusPdu>(RoundTrip<RptPacket>(status).RptPdu.RptMessage);
			// StatusCode reads back as the status vector the packet was built with.
			Assert.Equal((QuataNex.Common.Protocols.E133.RPT.Constants.RPT_STATUS_VECTORS.UNKNOWN_ENDPOINT, "endpoint 9"), (readStatus.StatusCode, readStatus.StatusMessage));
		}

		[Fact]
		public void WriterPutsIPv4AddressesInNetworkOrder()
		{
			var stream = new MemoryStream();
			new EthernetBinaryWriter(stream).Write(IPAddress.Parse("1.2.3.4"));
			Assert.Equal(new byte[] { 1, 2, 3, 4 }, stream.ToArray());
		}
	}
}
