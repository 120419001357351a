namespace QuataNex.Common.Protocols.E120
{
    using System;
    using Protocols.E120.Payloads;
    using static Constants;

    /// <summary>
    /// An E1.20 message from the sub start code to the checksum (the start code itself is not in
    /// the buffer, see the offsets in Constants).
    /// </summary>
    public class RdmPacket : E111.DmxPacket
    {
        private RdmPayload payload;

        public RdmPacket(IBuffer frame) : base(frame) { }

        /// <summary>
        /// Builds a request with transaction number 0 and port id 1.
        /// </summary>
        public RdmPacket(RdmUid destination, RdmUid source, ushort subDevice, RdmPayload payload)
            : this(destination, source, 0, 1, 0, subDevice, payload) { }

        private RdmPacket(RdmUid destination, RdmUid source, byte transactionNumber, byte portOrResponseType, byte messageCount, ushort subDevice, RdmPayload payload)
            : base(new byte[RDM_PACKET_PAYLOAD_OFFSET + RdmPayload.RDM_PAYLOAD_HEADER_SIZE + payload.PDL + RDM_CHECKSUM_LENGTH])
        {
            this[RDM_PACKET_SUB_START_CODE_OFFSET] = RDM_SC_SUB_MESSAGE;
            this[RDM_PACKET_MESSAGE_LENGTH_OFFSET] = (byte)(Length - RDM_CHECKSUM_LENGTH + 1);
            SetArray(RDM_PACKET_DESTINATION_UID_OFFSET, destination.ToByteArray(), RDM_UID_LENGTH);
            SetArray(RDM_PACKET_SOURCE_UID_OFFSET, source.ToByteArray(), RDM_UID_LENGTH);
            this[RDM_PACKET_TRANSACTION_NUMBER_OFFSET] = transactionNumber;
            this[RDM_PACKET_PORT_OFFSET] = portOrResponseType;
            this[RDM_PACKET_MESSAGE_COUNT_OFFSET] = messageCount;
            SetUInt16(RDM_PACKET_SUB_DEVICE_OFFSET, subDevice);
            SetArray(RDM_PACKET_PAYLOAD_OFFSET, payload.MakeCopyOfBuffer(), RdmPayload.RDM_PAYLOAD_HEADER_SIZE + payload.PDL);
            UpdateChecksum();
        }

        #region Header

        public byte SubStartCode { get { return this[RDM_PACKET_SUB_START_CODE_OFFSET]; } }

        private byte MessageLength { get { return this[RDM_PACKET_MESSAGE_LENGTH_OFFSET]; } }

        public RdmUid DestinationUID { get { return new RdmUid(this, RDM_PACKET_DESTINATION_UID_OFFSET); } }

        public RdmUid SourceUID { get { return new RdmUid(this, RDM_PACKET_SOURCE_UID_OFFSET); } }

        public byte TransactionNumber
        {
            get { return this[RDM_PACKET_TRANSACTION_NUMBER_OFFSET]; }
            set
            {
                this[RDM_PACKET_TRANSACTION_NUMBER_OFFSET] = value;
                UpdateChecksum();
            }
        }

        public byte Port { get { return this[RDM_PACKET_PORT_OFFSET]; } }

        public RDM_RESPONSE_TYPE ResponseType { get { return (RDM_RESPONSE_TYPE)this[RDM_PACKET_RESPONSE_TYPE_OFFSET]; } }

        public byte MessageCount { get { return this[RDM_PACKET_MESSAGE_COUNT_OFFSET]; } }

        public ushort SubDevice
        {
            get { return GetUInt16(RDM_PACKET_SUB_DEVICE_OFFSET); }
            set
            {
                SetUInt16(RDM_PACKET_SUB_DEVICE_OFFSET, value);
                UpdateChecksum();
            }
        }

        public byte CommandClass { get { return this[RDM_PACKET_COMMAND_CLASS_OFFSET]; } }

        public ushort ParameterId { get { return GetUInt16(RDM_PACKET_PID_OFFSET); } }

        public byte ParameterDataLength { get { return this[RDM_PACKET_PDL_OFFSET]; } }

        public bool IsResponse { get { return (CommandClass & 0x01) == 0x01; } }

        public bool IsBroadcast { get { return DestinationUID.IsBroadcast; } }

        public bool IsSet { get { return CommandClass == (byte)RDM_COMMAND_CLASS.SET; } }

        #endregion

        /// <summary>
        /// The typed payload, built once over the packet's own bytes. A frame too short or too
        /// garbled for its payload type gives a plain RdmPayload.
        /// </summary>
        public RdmPayload Payload
        {
            get
            {
                if (payload == null && Length >= RDM_PACKET_PAYLOAD_OFFSET + RdmPayload.RDM_PAYLOAD_HEADER_SIZE)
                {
                    uint length = Math.Min(RdmPayload.RDM_PAYLOAD_HEADER_SIZE + (uint)ParameterDataLength, Length - RDM_PACKET_PAYLOAD_OFFSET);
                    var view = GetArray(RDM_PACKET_PAYLOAD_OFFSET, length);
                    try
                    {
                        payload = PayloadFactory.Rdm_ParamatorDataFacory(view, ParameterId, CommandClass, this[RDM_PACKET_RESPONSE_TYPE_OFFSET]);
                    }
                    catch (Exception)
                    {
                        payload = new RdmPayload(view);
                    }
                }
                return payload;
            }
        }

        #region Checksum

        /// <summary>
        /// The checksum follows the message length count, which includes the start code missing
        /// from this buffer.
        /// </summary>
        private uint ChecksumOffset { get { return (uint)MessageLength - 1; } }

        private ushort CalculateChecksum()
        {
            ushort sum = RDM_SC_RDM_STD;
            for (uint i = 0; i < ChecksumOffset; i++)
            {
                sum += this[i];
            }
            return sum;
        }

        private void UpdateChecksum()
        {
            if (ChecksumOffset + RDM_CHECKSUM_LENGTH <= Length)
            {
                SetUInt16(ChecksumOffset, CalculateChecksum());
            }
        }

        /// <summary>
        /// True when the frame holds a whole message whose length agrees with its PDL and whose
        /// checksum is right.
        /// </summary>
        public bool ValidateChecksum()
        {
            if (Length < RDM_PACKET_PDL_OFFSET + 1 + RDM_CHECKSUM_LENGTH)
            {
                return false;
            }
            if (MessageLength != RDM_PACKET_PDL_OFFSET + 2 + ParameterDataLength || ChecksumOffset + RDM_CHECKSUM_LENGTH > Length)
            {
                return false;
            }
            return GetUInt16(ChecksumOffset) == CalculateChecksum();
        }

        #endregion

        /// <summary>
        /// Builds the reply to a request: source and destination swapped, same transaction number
        /// and sub-device, the response type and queued message count given. A payload still
        /// carrying the request's command class gets the response class (request + 1), and a
        /// NACK_REASON or ACK_TIMER payload always goes out with its own response type.
        /// </summary>
        public static RdmPacket GenerateResponse(RdmPacket request, RdmPayload payload, RDM_RESPONSE_TYPE type, byte messageCount)
        {
            if (payload is RDM_NACK_REASON)
            {
                type = RDM_RESPONSE_TYPE.NACK_REASON;
            }
            else if (payload is RDM_ACK_TIMER)
            {
                type = RDM_RESPONSE_TYPE.ACK_TIMER;
            }
            var response = new RdmPacket(request.SourceUID, request.DestinationUID, request.TransactionNumber, (byte)type, messageCount, request.SubDevice, payload);
            if (!response.IsResponse)
            {
                response[RDM_PACKET_COMMAND_CLASS_OFFSET] = (byte)(request.CommandClass + 1);
                response.UpdateChecksum();
            }
            return response;
        }

        public override string ToString()
        {
            return string.Format("{0}->{1} TN:{2} SD:{3} CC:0x{4:X2} PID:0x{5:X4} PDL:{6}", SourceUID, DestinationUID, TransactionNumber, SubDevice, CommandClass, ParameterId, ParameterDataLength);
        }
    }
}
