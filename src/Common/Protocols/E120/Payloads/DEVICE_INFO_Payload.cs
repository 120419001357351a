/*
 * Maps the boot software version messages onto payload classes over a byte buffer: a GET_RESPONSE
 * with a four-byte ID, a GET with no data, and a GET_RESPONSE with a text label. The RdmPayload
 * attribute on each class ties it to a command class, a parameter ID and PDL bounds. Properties
 * read and write the buffer directly through base accessors and keep no state of their own.
 */
using System;

namespace QuataNex.Common.Protocols.E120.Payloads
{
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET_RESPONSE, Constants.RDM_PID.BOOT_SOFTWARE_VERSION_ID, Min_PDL = 0x04, Max_PDL = 0x04, FormalName = "GET_BOOT_SOFTWARE_VERSION_ID", HelpfulName = "", Description = "", PageNumber = "68")]
    public class GET_RESPONSE_BOOT_SOFTWARE_VERSION_ID : RdmPayload
    {
        public GET_RESPONSE_BOOT_SOFTWARE_VERSION_ID(IBuffer packet) : base(packet) { }
        public GET_RESPONSE_BOOT_SOFTWARE_VERSION_ID() : base() { }
        [RdmField("Boot Software Version ID", ToolTip = "")]
        public uint BootSoftwareVersionID { get { return GetUInt32(0, true); } set { SetUInt32(0, value, true); } }
    }

    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET, Constants.RDM_PID.BOOT_SOFTWARE_VERSION_LABEL, Min_PDL = 0x00, Max_PDL = 0x00, FormalName = "GET_BOOT_SOFTWARE_VERSION_LABEL", HelpfulName = "", Description = "", PageNumber = "69")]
    public class RDM_BOOT_SOFTWARE_VERSION_LABEL : RdmPayload
    {
        public RDM_BOOT_SOFTWARE_VERSION_LABEL(IBuffer packet) : base(packet) { }
        public RDM_BOOT_SOFTWARE_VERSION_LABEL() : base() { }
    }

    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET_RESPONSE, Constants.RDM_PID.BOOT_SOFTWARE_VERSION_LABEL, Min_PDL = 0x00, Max_PDL = 0x20, FormalName = "GET_RESPONSE_BOOT_SOFTWARE_VERSION_LABEL", HelpfulName = "", Description = "", PageNumber = "69")]
    public class GET_RESPONSE_BOOT_SOFTWARE_VERSION_LABEL : RdmPayload
    {
        public GET_RESPONSE_BOOT_SOFTWARE_VERSION_LABEL(IBuffer packet) : base(packet) { }
        public GET_RESPONSE_BOOT_SOFTWARE_VERSION_LABEL() : base() { }
        [RdmField("Boot Software Version")]
        public string BootSoftwareVersion { get { return GetString(0, PDL); } set { SetString(0, PDL, 32, value); } }
    }
}
