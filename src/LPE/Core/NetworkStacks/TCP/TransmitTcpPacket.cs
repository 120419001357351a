using PacketDotNet;
using PacketDotNet.Tcp;
using PacketDotNet.Utils;
using System;
using System.Collections.Generic;

namespace QuataNex.LPE.Core.NetworkStacks.TCP
{
    /// <summary>
    /// A transmit packet for TCP.
    /// </summary>
    public class TransmitTcpPacket : TransmitIPPacket, ITcpSegment
    {
        private List<TcpOption> options;

        #region Properties

        /// <summary>
        /// The TCP Source Port
        /// </summary>
        public ushort SrcPort { get; set; }

        /// <summary>
        /// The TCP Destination Port.
        /// </summary>
        public ushort DstPort { get; set; }

        /// <summary>
        /// The payload for the TCP Packet.
        /// </summary>
        public byte[] Payload { get; set; }


        /// <summary>
        /// This is set by the virtual TCP layer with the value for the sequence number,
        /// This should not be used when processing packets externally as this value is not
        /// guaranteed to be useful or correct.
        /// </summary>
        public uint SequenceNumber { get; set; }

        /// <summary>
        /// This is set by the virtual TCP layer with the value for the acknowledgment number,
        /// This should not be used when processing packets externally as this value is not
        /// guaranteed to be useful or correct.
        /// </summary>
        public uint AcknowledgmentNumber { get; set; }

        /// <summary>
        /// The flags and data offset for the TCP packet.
        /// </summary>
        public ushort Flags { get; set; }

        /// <summary>
        /// Sets or clears only the bits in mask and leaves the other flag and data-offset bits as
        /// they are.
        /// </summary>
        private void SetFlag(bool on, int mask)
        {
            if (on)
                Flags = (ushort) (Flags | mask);
            else
                Flags = (ushort) (Flags & ~mask);
        }

        /// <summary>
        /// Is finished?
        /// </summary>
        public bool Finished
        {
            get { return (Flags & TcpFields.FinishedMask) != 0; }
            set { SetFlag(value, TcpFields.FinishedMask); }
        }

        /// <summary>
        /// Is this a SYN packet?
        /// </summary>
        public bool Synchronize
        {
            get { return (Flags & TcpFields.SynchronizationMask) != 0; }
            set { SetFlag(value, TcpFields.SynchronizationMask); }
        }

        /// <summary>
        /// Is this a RST packet?
        /// </summary>
        public bool Reset
        {
            get { return (Flags & TcpFields.ResetMask) != 0; }
            set { SetFlag(value, TcpFields.ResetMask); }
        }

        /// <summary>
        /// Is this a PUSH packet?
        /// </summary>
        public bool Push
        {
            get { return (Flags & TcpFields.PushMask) != 0; }
            set { SetFlag(value, TcpFields.PushMask); }
        }

        /// <summary>
        /// Is this a ACK packet?
        /// </summary>
        public bool Acknowledgment
        {
            get { return (Flags & TcpFields.TCPAckMask) != 0; }
            set { SetFlag(value, TcpFields.TCPAckMask); }
        }

        /// <summary>
        /// Is this a URG packet?
        /// </summary>
        public bool Urgent
        {
            get { return (Flags & TcpFields.UrgentMask) != 0; }
            set { SetFlag(value, TcpFields.UrgentMask); }
        }

        /// <summary>
        /// Is the Explicit Congestion Notification Echo Flag Set?
        /// </summary>
        public bool ExplicitCongestionNotificationEcho
        {
            get { return (Flags & TcpFields.ExplicitCongestionNotificationEchoMask) != 0; }
            set { SetFlag(value, TcpFields.ExplicitCongestionNotificationEchoMask); }
        }

        /// <summary>
        /// Is the Congestion Window Reduced Flag Set?
        /// </summary>
        public bool CongestionWindowReduced
        {
            get { return (Flags & TcpFields.CongestionWindowReducedMask) != 0; }
            set { SetFlag(value, TcpFields.CongestionWindowReducedMask); }
        }

        /// <summary>
        /// Gets a list of extended options that can be added to the packet.
        /// </summary>
        public IReadOnlyList<TcpOption> OptionsCollection => this.options;

        /// <summary>
        /// Gets the options for the TCP layer.
        /// </summary>
        public byte[] Options
        {
            // Returns OptionsLength bytes: every option in order, then zero padding up to a
            // multiple of 4. Example: one NOP (1 byte) gives 4 bytes, 01 00 00 00.
            get
            {
                if (this.Urgent)
                {
                    throw new NotImplementedException("Can not have Options if the urgent pointer is set");
                }

                var ret = new byte[OptionsLength];
                int offset = 0;

                // Throws if no option was ever added, because options stays null until then.
                foreach (var option in options)
                {
                    var bytes = option.Bytes;
                    System.Buffer.BlockCopy(bytes, 0, ret, offset, bytes.Length);
                    offset += option.Bytes.Length;
                }

                //We may need to end our options with a zero.
                if (offset < OptionsLength)
                {
                    ret[offset] = 0;
                }

                return ret;
            }
        }

        /// <summary>
        /// Get or Sets the urgent pointer for the packet.
        /// </summary>
        public int UrgentPointer { get; set; }

        /// <summary>
        /// Gets the window size.
        /// </summary>
        public ushort WindowSize { get; set; }

        /// <summary>
        /// Adds a TCP option to the TCP layer outbound packet.
        /// Currently only the end of option list and no operation options are accepted, other options will be silently ignored.
        /// </summary>
        public void AddOption(TcpOption tcpOption)
        {
            // Only End-of-List and NOP are kept. Every other kind is ignored, so the MSS, window
            // scale and timestamp builders below produce options this method drops.
            if (tcpOption.Kind != OptionTypes.EndOfOptionList && tcpOption.Kind != OptionTypes.NoOperation)
            {
                return;
            }

            if (OptionsCollection == null)
            {
                options = new List<TcpOption>();
            }

            // At most one option of each kind is kept. A later option replaces an earlier one of
            // the same kind.
            options.RemoveAll(o => o.Kind == tcpOption.Kind);
            options.Add(tcpOption);
            UpdateOptionsLength();
        }

        /// <summary>
        /// Gets the value for OptionsLength.
        /// </summary>
        public int OptionsLength { get; private set; }

        /// <summary>
        /// Gets the value for HasOptions.
        /// </summary>
        public bool HasOptions { get; private set; }

        private void UpdateOptionsLength()
        {
            if (OptionsCollection == null)
            {
                OptionsLength = 0;
                return;
            }

            int optionLength = 0;

            foreach (var o in options)
            {
                optionLength += o.Length;
            }

            // Rounds up to the 32-bit boundary the TCP data offset needs. Example: 5 bytes become
            // 8.
            while (optionLength % 4 != 0)
            {
                optionLength++;
            }

            this.OptionsLength = optionLength;
            this.HasOptions = optionLength > 0;
        }
        #endregion

        #region Static Methods

        /// <summary>
        /// This TCP Packet will have room for options...no other options will be set.
        /// </summary>
        /// <param name="optionLength">The number of bytes that they will require - they will be set to NOP</param>
        public static TcpPacket GenerateTcpPacketWithSpaceForOptions(int optionLength)
        {
            // Padding rounds optionLength up to a multiple of 4. DataOffset counts 32-bit words,
            // so it grows by optionLength / 4.
            var result = new TcpPacket(0, 0);

            if (optionLength == 0)
            {
                return result;
            }

            while (optionLength % 4 != 0)
            {
                optionLength++;
            }

            //Update the Data Offset field, TcpPacket has this nice convenience value we know 
            //not to be aligned by 4 bytes.
            result.DataOffset += optionLength / 4;

            var bytes = result.Bytes;
            var buffer = new byte[bytes.Length + optionLength];
            //Copy the bytes to the new buffer.
            System.Buffer.BlockCopy(bytes, 0, buffer, 0, bytes.Length);
            // Fills every padding byte but the last with NOP (0x01). The last byte stays 0, which
            // ends the option list. Example: 6 is rounded to 8 and gives seven NOPs, then a 0.
            for (int i = 0; i < optionLength - 1; i++)
            {
                buffer[(buffer.Length - optionLength) + i] = 0x01;
            }

            return new TcpPacket(new ByteArraySegment(buffer));
        }

        /// <summary>
        /// Generates a MSS option that can be added to a TCP packet.
        /// </summary>
        public static MaximumSegmentSizeOption GenerateMSSOption(ushort MMS = 536)
        {
            if (MMS < 536)
            {
                Logging.MainApplicationLog.Warn($"TCP MMS Option being generated with MMS less than 536.");
            }
            else if (MMS > 1460)
            {
                Logging.MainApplicationLog.Warn($"TCP MMS Option being generated that is greater than 1460.");
            }

            // Kind 2, length 4, then the value with its high byte first.
            return new MaximumSegmentSizeOption(new byte[] { 2, 4, (byte)((MMS >> 8) & 0xFF), (byte)(MMS & 0xFF) }, 0, 4);
        }

        /// <summary>
        /// Generates a TCP Window Scale Option
        /// </summary>
        /// <param name="scaleFactor">Ranges from 0-14</param>
        public static WindowScaleFactorOption GenerateWindowScaleFactorOption(byte scaleFactor = 0)
        {
            // Values above 14 are logged and clamped to 14.
            if (scaleFactor > 14)
            {
                Logging.MainApplicationLog.Warn($"Scale factor can not be greater than 14");
                scaleFactor = 14;
            }

            return new WindowScaleFactorOption(new byte[] { 3, 3, scaleFactor }, 0, 3);
        }

        /// <summary>
        /// Generates a TCP option to attempt to estimate round trip time with the remote device and account
        /// for out of order segments.
        /// </summary>
        public static TimeStampOption GenerateWindowScaleFactorOption(uint TSValue, uint EchoReply)
        {
            // Kind 8, length 10, then two 32-bit values, each with its high byte first.
            return new TimeStampOption(new byte[] { 8, 10, (byte)((TSValue >> 24) & 0xFF), (byte)((TSValue >> 16) & 0xFF), (byte)((TSValue >> 8) & 0xFF), (byte)(TSValue & 0xFF), (byte)((EchoReply >> 24) & 0xFF), (byte)((EchoReply >> 16) & 0xFF), (byte)((EchoReply >> 8) & 0xFF), (byte)(EchoReply & 0xFF) }, 0, 10);
        }
        #endregion

        #region ITCLSegment

        public uint SegmentTextLength
            => (uint) (Payload == null ? 0 : Payload.Length);
        #endregion
    }
}
