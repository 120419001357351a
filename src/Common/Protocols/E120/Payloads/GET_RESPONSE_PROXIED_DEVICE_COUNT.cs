/*
 * Exposes the three-byte PROXIED_DEVICE_COUNT reply as a 16-bit device count in bytes 0–1 and a
 * list-change byte in byte 2. These fill the fixed length exactly, and the payload may not be sent
 * to sub-devices.
 */
using QuataNex.Common.Protocols.E120;
using System;
using System.Collections.Generic;

namespace QuataNex.Common.Protocols.E120.Payloads
{
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET_RESPONSE, Constants.RDM_PID.PROXIED_DEVICE_COUNT,
        Min_PDL = 3, Max_PDL = 3,
        FormalName = "GET_RESPONSE_PROXIED_DEVICE_COUNT", HelpfulName = "", CanSendToSubDevices = false, Description = "", PageNumber = "41")]
    public class GET_RESPONSE_PROXIED_DEVICE_COUNT : RdmPayload
    {
        public GET_RESPONSE_PROXIED_DEVICE_COUNT(IBuffer packet) : base(packet)
        {
        }

        public GET_RESPONSE_PROXIED_DEVICE_COUNT() : base()
        {
        }

        /// <summary>
        /// Total number of Devices proxied by the responder
        /// </summary>
        [RdmField("Device Count", ToolTip = "")]
        public UInt16 DeviceCount
        {
            // The count takes two bytes, so up to 65535 proxied devices can be reported.
            get { return GetUInt16(0, true); }
            set { SetUInt16(0, value, true); }
        }

        /// <summary>
        /// Indicates whether the list of proxied devices has changed
        /// </summary>
        [RdmField("List Change", ToolTip = "")]
        public byte ListChange
        {
            // The list-change flag is the final byte, directly after the count.
            get { return this[2]; }
            set { this[2] = value; }
        }
    }
}
