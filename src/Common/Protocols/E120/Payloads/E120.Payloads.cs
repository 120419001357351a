/*
 * Gives typed, named access to the parameter data of several RDM parameters, with one class per
 * command class (GET, GET_RESPONSE, SET, SET_RESPONSE) for each parameter. Each class carries an
 * RdmPayload attribute that records its command class, PID, allowed parameter data length, page
 * and formal name, and the later regions are also tagged with StandardDocument E137_1. Properties
 * marked RdmField read and write fixed byte offsets in the buffer held by the RdmPayload base,
 * using GetUInt16/SetUInt16, GetUInt32/SetUInt32, GetString/SetString, GetArray/SetArray or the
 * byte indexer. In every class that declares fields, the fields sit back to back and the last one
 * ends exactly at the declared PDL. Changing one field's width therefore means shifting every
 * later offset and updating Min_PDL and Max_PDL to match.
 */
#region Using...

using QuataNex.Common.Ethernet;
using System;
using System.Linq;

#endregion

#region Namespace...

namespace QuataNex.Common.Protocols.E120.Payloads
{
    #region Component Scope [Page 121]

    #region Response

    /// <summary>
    /// Min_PDL and Max_PDL are both 88, so the payload has a fixed size: 2 (slot) + 63 (scope) + 1
    /// (config type) + 4 (IPv4) + 16 (IPv6) + 2 (port) = 88, and the properties below fill that
    /// range with no gaps.
    /// </summary>
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET_RESPONSE, Constants.RDM_PID.COMPONENT_SCOPE, Min_PDL = 88, Max_PDL = 88, PageNumber = "121", FormalName = "GET_RESPONSE_COMPONENT_SCOPE")]
    public class GET_RESPONSE_COMPONENT_SCOPE : RdmPayload
    {
        /// <summary>
        /// The IBuffer overload hands an existing buffer to RdmPayload so the properties read from
        /// it; the parameterless overload leaves buffer setup to the base default constructor.
        /// Every class in this file follows the same pair.
        /// </summary>
        public GET_RESPONSE_COMPONENT_SCOPE(IBuffer packet) : base(packet) { }

        public GET_RESPONSE_COMPONENT_SCOPE() : base() { }

        [RdmField("Scope Slot")]
        public UInt16 ScopeSlot
        {
            // Two bytes at offsets 0 and 1; the scope string starts immediately after, at offset
            // 2.
            get { return GetUInt16((uint)0); }
            set { SetUInt16((uint)0, value); } 
        }

        [RdmField("Scope String")]
        public string ScopeString
        {
            // Getter and setter both use offset 2 and width 63, so the scope spans bytes 2 to 64
            // and the next field lands at 65 (2 + 63) whatever the length of the text actually
            // stored.
            get { return GetString((uint)2, 63); }
            set { SetString((uint)2, 63, 63, value); }
        }

        [RdmField("Static Config Type")]
        public byte StaticConfigType
        {
            // One raw byte at offset 65, returned without interpretation; the static addresses
            // follow at 66.
            get { return this[(uint)65]; }
            set { this[(uint)65] = value; }
        }

        [RdmField("Static IPv4 Address")]
        public IPv4Address StaticIPv4Address
        {
            // Reads the four bytes 66 to 69 and wraps them in an IPv4Address; the setter writes
            // value.Address back to the same offset with the same true flag as the getter, so
            // reads and writes stay in step.
            get { return new IPv4Address(GetUInt32((uint)66, true)); }
            set { SetUInt32((uint)66, value.Address, true); }
        }

        // Explicitly say we are pulling that 128-bit number (16 bytes)
        // Also note how it's "STATIC" IPv6, not "DHCP" IPV6. "STATIC" just means what we put in is what the controller gets. Not a random address assigned by a DHCP server (auto-assigned address)

        [RdmField("Static IPv6 Address")]
        public IPv6Address StaticIPv6Address
        {
            // Covers the 16 bytes 70 to 85 (70 + 16 = 86, where the port starts); ToArray turns
            // the GetArray result into the array the IPv6Address constructor takes, and the setter
            // writes GetAddressBytes back with an explicit length of 16.
            get { return new IPv6Address(GetArray((uint)70, 16).ToArray()); }
            set { SetArray((uint)70, value.GetAddressBytes(), (uint)16); } 
        }

        /// <summary>
        /// STATIC CONFIG PORT
        /// </summary>
        [RdmField("Static Port")]
        public UInt16 StaticPort
        {
            // Bytes 86 and 87, the last field, so it ends exactly at the 88-byte PDL declared
            // above.
            get { return GetUInt16((uint)86); }
            set { SetUInt16((uint)86, value); }
        }

        /// <summary>
        /// Reset the static IPv4 address, IPv6 address and port to 0
        /// </summary>
        internal void ResetStatic()
        {
            // We need to reset the actual values, not just Length
            // Empty bytes indicate 0
            // 4-byte IPv4 address, 16-byte IPv6 address and 2-byte port: 22 bytes of zeros
            SetArray((uint)66, new byte[22], (uint)22); // 66 is where, 22 is length
        }

    }

    #endregion

    #region Set

    /// <summary>
    /// Inherits every property and ResetStatic from GET_RESPONSE_COMPONENT_SCOPE, so a SET uses the
    /// same offsets and the same 88-byte length as the response; a layout change made in the base
    /// class applies to both.
    /// </summary>
    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET, Constants.RDM_PID.COMPONENT_SCOPE, Min_PDL = 88, Max_PDL = 88, PageNumber = "121", FormalName = "SET_COMPONENT_SCOPE")]
    public class SET_COMPONENT_SCOPE : GET_RESPONSE_COMPONENT_SCOPE
    {
        public SET_COMPONENT_SCOPE(IBuffer packet) : base(packet) { }

        public SET_COMPONENT_SCOPE() : base() { }
    }

    /// <summary>
    /// Zero-length payload: the response carries no parameter data, so the class declares no
    /// fields.
    /// </summary>
    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET_RESPONSE, Constants.RDM_PID.COMPONENT_SCOPE, Min_PDL = 0, Max_PDL = 0, PageNumber = "121", FormalName = "SET_RESPONSE_COMPONENT_SCOPE")]
    public class SET_RESPONSE_COMPONENT_SCOPE : RdmPayload
    {
        public SET_RESPONSE_COMPONENT_SCOPE(IBuffer packet) : base(packet) { }

        public SET_RESPONSE_COMPONENT_SCOPE() : base() { }
    }

    #endregion

    #endregion

    #region TCP Communications Status [Page 124]

    #region Get

    /// <summary>
    /// Zero-length GET: the request is identified by its command class and PID alone and carries no
    /// data.
    /// </summary>
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET, Constants.RDM_PID.TCP_COMMS_STATUS, Min_PDL = 0, Max_PDL = 0, PageNumber = "124", FormalName = "GET_TCP_COMMS_STATUS")]
    public class GET_TCP_COMMS_STATUS : RdmPayload
    {
        public GET_TCP_COMMS_STATUS(IBuffer packet) : base(packet) { }

        public GET_TCP_COMMS_STATUS() : base() { }
    }

    /// <summary>
    /// Fixed length 87 = 63 (scope) + 4 (broker IPv4) + 16 (broker IPv6) + 2 (port) + 2 (TCP
    /// events), and the offsets below follow that order.
    /// </summary>
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET_RESPONSE, Constants.RDM_PID.TCP_COMMS_STATUS, PageNumber = "124", Min_PDL = 87, Max_PDL = 87, FormalName = "GET_RESPONSE_TCP_COMMS_STATUS")]
    public class GET_RESPONSE_TCP_COMMS_STATUS : RdmPayload
    {
        public GET_RESPONSE_TCP_COMMS_STATUS(IBuffer packet) : base(packet) { }

        public GET_RESPONSE_TCP_COMMS_STATUS() : base() { }

        [RdmField("Scope String")]
        public string ScopeString
        {
            // The scope starts at offset 0 here, not 2 as in the component scope payload, because
            // this message has no slot field in front of it; it runs to byte 62.
            get { return GetString((uint)0, 63); }
            set { SetString((uint)0, 63, 63, value); }
        }

        [RdmField("Broker IPv4 Address")]
        public uint BrokerIPv4Address
        {
            // Exposed as a raw uint rather than an IPv4Address, over bytes 63 to 66, with the same
            // true flag passed by both the getter and the setter.
            get { return GetUInt32((uint)63, true); }
            set { SetUInt32((uint)63, value, true); }
        }

        [RdmField("Broker IPv6 Address")]
        public IPv6Address BrokerIPv6Address
        {
            // Bytes 67 to 82 (67 + 16 = 83), converted the same way as the static IPv6 address in
            // the component scope payload.
            get { return new IPv6Address(GetArray((uint)67, 16).ToArray()); }
            set { SetArray((uint)67, value.GetAddressBytes(), (uint)16); }
        }

        [RdmField("Port")]
        public UInt16 Port
        {
            // Bytes 83 and 84, directly after the broker IPv6 address.
            get { return GetUInt16((uint)83); } 
            set { SetUInt16((uint)83, value); }
        }

        [RdmField("TCP Events")]
        public UInt16 TCPEvents
        {
            // Bytes 85 and 86, the last field, ending at the declared PDL of 87; the value is
            // returned as a plain number with no further decoding.
            get { return GetUInt16((uint)85); } 
            set { SetUInt16((uint)85, value); }
        }
    }

    /// <summary>
    /// The SET carries only the 63-byte scope string, so its PDL is fixed at 63 and the address,
    /// port and event fields of the response are absent.
    /// </summary>
    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET, Constants.RDM_PID.TCP_COMMS_STATUS, PageNumber = "124", Min_PDL = 63, Max_PDL = 63, FormalName = "SET_TCP_COMMS_STATUS")]
    public class SET_TCP_COMMS_STATUS : RdmPayload
    {
        public SET_TCP_COMMS_STATUS(IBuffer packet) : base(packet) { }

        public SET_TCP_COMMS_STATUS() : base() { }

        [RdmField("Scope String")]
        public string ScopeString
        {
            // The ALWAYS length 63 (even if string is smaller, we still need to account for 63 characters)
            get { return GetString((uint)0, 63); }
            // Uses the same offset and width as the getter, so a written scope occupies all 63
            // bytes of the payload.
            set { SetString((uint)0, 63, 63, value); }
        }
    }

    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET_RESPONSE, Constants.RDM_PID.TCP_COMMS_STATUS, PageNumber = "125", Min_PDL = 0, Max_PDL = 0, FormalName = "SET_RESPONSE_TCP_COMMS_STATUS")]
    public class SET_RESPONSE_TCP_COMMS_STATUS : RdmPayload
    {
        public SET_RESPONSE_TCP_COMMS_STATUS(IBuffer packet) : base(packet) { }

        /// <summary>
        /// Zero-length reply, so only the two constructors are defined.
        /// </summary>
        public SET_RESPONSE_TCP_COMMS_STATUS() : base() { }
    }

    #endregion

    #endregion

    #region Broker Status [Page 126]

    #region Get

    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET, Constants.RDM_PID.BROKER_STATUS, Min_PDL = 0, Max_PDL = 0, PageNumber = "126", FormalName = "GET_BROKER_STATUS")]
    public class GET_BROKER_STATUS : RdmPayload
    {
        public GET_BROKER_STATUS(IBuffer packet) : base(packet) { }

        public GET_BROKER_STATUS() : base() { }
    }

    /// <summary>
    /// Two one-byte fields: Set Allowed at offset 0 and Broker State at offset 1.
    /// </summary>
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET_RESPONSE, Constants.RDM_PID.BROKER_STATUS, PageNumber = "126", Min_PDL = 2, Max_PDL = 2, FormalName = "GET_RESPONSE_BROKER_STATUS")]
    public class GET_RESPONSE_BROKER_STATUS : RdmPayload
    {
        public GET_RESPONSE_BROKER_STATUS(IBuffer packet) : base(packet) { }

        public GET_RESPONSE_BROKER_STATUS() : base() { }

        [RdmField("Set Allowed")]
        public byte SetAllowed
        {
            // Raw byte at offset 0, returned without any mapping to named values.
            get { return this[(uint)0]; }
            set { this[(uint)0] = value; }
        }

        [RdmField("Broker State")]
        public byte BrokerState
        {
            // Raw byte at offset 1, the last byte of the 2-byte payload.
            get { return this[(uint)1]; }
            set { this[(uint)1] = value; } 
        }
    }

    /// <summary>
    /// The SET holds only the one-byte broker state, at offset 0 rather than offset 1 as in the
    /// response, which is why this class does not reuse the response class.
    /// </summary>
    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET, Constants.RDM_PID.BROKER_STATUS, PageNumber = "126", Min_PDL = 1, Max_PDL = 1, FormalName = "SET_BROKER_STATUS")]
    public class SET_BROKER_STATUS : RdmPayload
    {
        public SET_BROKER_STATUS(IBuffer packet) : base(packet) { }

        public SET_BROKER_STATUS() : base() { }

        [RdmField("Broker State")]
        public byte BrokerState
        {
            // Offset 0 is the whole 1-byte payload.
            get { return this[(uint)0]; }
            set { this[(uint)0] = value; }
        }
    }

    /// <summary>
    /// Zero-length reply with no fields.
    /// </summary>
    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET_RESPONSE, Constants.RDM_PID.BROKER_STATUS, PageNumber = "127", Min_PDL = 0, Max_PDL = 0, FormalName = "SET_RESPONSE_TCP_COMMS_STATUS")]
    public class SET_RESPONSE_BROKER_STATUS : RdmPayload
    {
        public SET_RESPONSE_BROKER_STATUS(IBuffer packet) : base(packet) { }

        public SET_RESPONSE_BROKER_STATUS() : base() { }
    }

    #endregion

    #endregion

    #region Identify Mode [Page 4]

    #region Get

    /// <summary>
    /// From this region on, the attributes add StandardDocument E137_1, so the PageNumber values
    /// refer to that document rather than to the one used by the regions above.
    /// </summary>
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET, Constants.RDM_PID.IDENTIFY_MODE, Min_PDL = 0, Max_PDL = 0, PageNumber = "4", FormalName = "GET_IDENTIFY_MODE", StandardDocument = StandardDocuments.E137_1)]
    public class GET_IDENTIFY_MODE : RdmPayload
    {
        public GET_IDENTIFY_MODE(IBuffer packet) : base(packet) { }

        public GET_IDENTIFY_MODE() : base() { }
    }

    /// <summary>
    /// Fixed at 1 byte: only the identify mode value.
    /// </summary>
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET_RESPONSE, Constants.RDM_PID.IDENTIFY_MODE, PageNumber = "4", Min_PDL = 1, Max_PDL = 1, FormalName = "GET_RESPONSE_IDENTIFY_MODE", StandardDocument = StandardDocuments.E137_1)]
    public class GET_RESPONSE_IDENTIFY_MODE : RdmPayload
    {
        public GET_RESPONSE_IDENTIFY_MODE(IBuffer packet) : base(packet) { }

        public GET_RESPONSE_IDENTIFY_MODE() : base() { }

        [RdmField("Identify Mode")]
        public byte IdentifyMode
        {
            // Raw byte at offset 0, with no mapping to named modes.
            get { return this[(uint)0]; }
            set { this[(uint)0] = value; }
        }
    }

    /// <summary>
    /// Same one-byte layout as the response, declared as a separate class rather than inherited.
    /// </summary>
    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET, Constants.RDM_PID.IDENTIFY_MODE, PageNumber = "4", Min_PDL = 1, Max_PDL = 1, FormalName = "SET_IDENTIFY_MODE", StandardDocument = StandardDocuments.E137_1)]
    public class SET_IDENTIFY_MODE : RdmPayload
    {
        public SET_IDENTIFY_MODE(IBuffer packet) : base(packet) { }

        public SET_IDENTIFY_MODE() : base() { }

        [RdmField("Identify Mode")]
        public byte IdentifyMode
        {
            // Offset 0 again, so a value copied from the response byte lands in the same place.
            get { return this[(uint)0]; }
            set { this[(uint)0] = value; }
        }
    }

    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET_RESPONSE, Constants.RDM_PID.IDENTIFY_MODE, PageNumber = "4", Min_PDL = 0, Max_PDL = 0, FormalName = "SET_RESPONSE_IDENTIFY_MODE", StandardDocument = StandardDocuments.E137_1)]
    public class SET_RESPONSE_IDENTIFY_MODE : RdmPayload
    {
        public SET_RESPONSE_IDENTIFY_MODE(IBuffer packet) : base(packet) { }

        public SET_RESPONSE_IDENTIFY_MODE() : base() { }
    }

    #endregion

    #endregion

    #region DMX Block Address [Page 5]

    #region Get

    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET, Constants.RDM_PID.DMX_BLOCK_ADDRESS, Min_PDL = 0, Max_PDL = 0, PageNumber = "5", FormalName = "GET_DMX_BLOCK_ADDRESS", StandardDocument = StandardDocuments.E137_1)]
    public class GET_DMX_BLOCK_ADDRESS : RdmPayload
    {
        public GET_DMX_BLOCK_ADDRESS(IBuffer packet) : base(packet) { }

        public GET_DMX_BLOCK_ADDRESS() : base() { }
    }

    /// <summary>
    /// Fixed length 4: the footprint in bytes 0 and 1, then the base address in bytes 2 and 3.
    /// </summary>
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET_RESPONSE, Constants.RDM_PID.DMX_BLOCK_ADDRESS, PageNumber = "5", Min_PDL = 4, Max_PDL = 4, FormalName = "GET_RESPONSE_DMX_BLOCK_ADDRESS", StandardDocument = StandardDocuments.E137_1)]
    public class GET_RESPONSE_DMX_BLOCK_ADDRESS : RdmPayload
    {
        public GET_RESPONSE_DMX_BLOCK_ADDRESS(IBuffer packet) : base(packet) { }

        public GET_RESPONSE_DMX_BLOCK_ADDRESS() : base() { }

        [RdmField("Total Sub-Device Footprint")]
        public UInt16 TotalSubDeviceFootprint
        {
            // Bytes 0 and 1, read as one 16-bit value.
            get { return GetUInt16((uint)0); }
            set { SetUInt16((uint)0, value); }
        }

        [RdmField("Base DMX Address")]
        public UInt16 BaseDMXAddress
        {
            // Bytes 2 and 3; the SET places this same field at offset 0 instead.
            get { return GetUInt16((uint)2); }
            set { SetUInt16((uint)2, value); }
        }
    }

    /// <summary>
    /// The SET sends only the base address, so its PDL is 2 and the field moves to offset 0.
    /// </summary>
    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET, Constants.RDM_PID.DMX_BLOCK_ADDRESS, PageNumber = "5", Min_PDL = 2, Max_PDL = 2, FormalName = "SET_DMX_BLOCK_ADDRESS", StandardDocument = StandardDocuments.E137_1)]
    public class SET_DMX_BLOCK_ADDRESS : RdmPayload
    {
        public SET_DMX_BLOCK_ADDRESS(IBuffer packet) : base(packet) { }

        public SET_DMX_BLOCK_ADDRESS() : base() { }

        [RdmField("Base DMX Address")]
        public UInt16 BaseDMXAddress
        {
            // Offset 0 here, against offset 2 in the response; a value copied between the two
            // classes has to go through the properties, not through raw offsets.
            get { return GetUInt16((uint)0); }
            set { SetUInt16((uint)0, value); }
        }
    }

    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET_RESPONSE, Constants.RDM_PID.DMX_BLOCK_ADDRESS, PageNumber = "5", Min_PDL = 0, Max_PDL = 0, FormalName = "SET_RESPONSE_DMX_BLOCK_ADDRESS", StandardDocument = StandardDocuments.E137_1)]
    public class SET_RESPONSE_DMX_BLOCK_ADDRESS : RdmPayload
    {
        public SET_RESPONSE_DMX_BLOCK_ADDRESS(IBuffer packet) : base(packet) { }

        public SET_RESPONSE_DMX_BLOCK_ADDRESS() : base() { }
    }

    #endregion

    #endregion

    #region DMX Fail Mode [Page 6]

    #region Get

    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET, Constants.RDM_PID.DMX_FAIL_MODE, Min_PDL = 0, Max_PDL = 0, PageNumber = "6", FormalName = "GET_DMX_FAIL_MODE", StandardDocument = StandardDocuments.E137_1)]
    public class GET_DMX_FAIL_MODE : RdmPayload
    {
        public GET_DMX_FAIL_MODE(IBuffer packet) : base(packet) { }

        public GET_DMX_FAIL_MODE() : base() { }
    }

    /// <summary>
    /// Fixed length 7 = 2 (scene) + 2 (loss of signal delay) + 2 (hold time) + 1 (level).
    /// </summary>
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET_RESPONSE, Constants.RDM_PID.DMX_FAIL_MODE, PageNumber = "7", Min_PDL = 7, Max_PDL = 7, FormalName = "GET_RESPONSE_DMX_FAIL_MODE", StandardDocument = StandardDocuments.E137_1)]
    public class GET_RESPONSE_DMX_FAIL_MODE : RdmPayload
    {
        public GET_RESPONSE_DMX_FAIL_MODE(IBuffer packet) : base(packet) { }

        public GET_RESPONSE_DMX_FAIL_MODE() : base() { }

        [RdmField("Scene")]
        public UInt16 Scene
        {
            // Bytes 0 and 1.
            get { return GetUInt16((uint)0); }
            set { SetUInt16((uint)0, value); }
        }

        [RdmField("Loss Of Signal Delay", ToolTip = "in tenths of a second / 0xffff for infinite delay")]
        public UInt16 LOSDelay
        {
            // Bytes 2 and 3; going by the tooltip, a value of 50 means 5.0 seconds and 0xffff
            // means an infinite delay.
            get { return GetUInt16((uint)2); }
            set { SetUInt16((uint)2, value); }
        }

        [RdmField("Hold Time", ToolTip = "in tenths of a second")]
        public UInt16 HoldTime
        {
            // Bytes 4 and 5, in tenths of a second according to the tooltip, so 25 means 2.5
            // seconds.
            get { return GetUInt16((uint)4); }
            set { SetUInt16((uint)4, value); }
        }

        [RdmField("Level")]
        public byte Level
        {
            // The single byte at offset 6, the last byte of the 7-byte payload.
            get { return this[(uint)6]; }
            set { this[(uint)6] = value; } 
        }
    }

    #endregion

    #region Set

    /// <summary>
    /// Uses the same offsets and 7-byte length as GET_RESPONSE_DMX_FAIL_MODE, but as a separate
    /// class without the tooltips, so any layout change has to be made in both classes.
    /// </summary>
    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET, Constants.RDM_PID.DMX_FAIL_MODE, PageNumber = "7", Min_PDL = 7, Max_PDL = 7, FormalName = "SET_DMX_FAIL_MODE", StandardDocument = StandardDocuments.E137_1)]
    public class SET_DMX_FAIL_MODE : RdmPayload
    {
        public SET_DMX_FAIL_MODE(IBuffer packet) : base(packet) { }

        public SET_DMX_FAIL_MODE() : base() { }

        [RdmField("Scene")]
        public UInt16 Scene
        {
            get { return GetUInt16((uint)0); }
            set { SetUInt16((uint)0, value); }
        }

        [RdmField("Loss Of Signal Delay")]
        public UInt16 LOSDelay
        {
            // Same bytes 2 and 3 as the response, in the same tenths-of-a-second units.
            get { return GetUInt16((uint)2); }
            set { SetUInt16((uint)2, value); }
        }

        [RdmField("Hold Time")]
        public UInt16 HoldTime
        {
            get { return GetUInt16((uint)4); }
            set { SetUInt16((uint)4, value); }
        }

        [RdmField("Level")]
        public byte Level
        {
            get { return this[(uint)6]; }
            // Offset 6, ending at the declared PDL of 7.
            set { this[(uint)6] = value; }
        }
    }

    // This is the SET response MESSAGE - it carries no parameter data
    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET_RESPONSE, Constants.RDM_PID.DMX_FAIL_MODE, PageNumber = "7", Min_PDL = 0, Max_PDL = 0, FormalName = "SET_RESPONSE_DMX_FAIL_MODE", StandardDocument = StandardDocuments.E137_1)]
    public class SET_RESPONSE_DMX_FAIL_MODE : RdmPayload
    {
        /// <summary>
        /// Constructors only, because the SET response has no fields.
        /// </summary>
        public SET_RESPONSE_DMX_FAIL_MODE(IBuffer packet) : base(packet) { }

        public SET_RESPONSE_DMX_FAIL_MODE() : base() { } 
    }

    #endregion

    #endregion

    #region DMX Startup Mode [Page 8]

    #region Get

    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET, Constants.RDM_PID.DMX_STARTUP_MODE, Min_PDL = 0, Max_PDL = 0, PageNumber = "8", FormalName = "GET_DMX_STARTUP_MODE", StandardDocument = StandardDocuments.E137_1)]
    public class GET_DMX_STARTUP_MODE : RdmPayload
    {
        public GET_DMX_STARTUP_MODE(IBuffer packet) : base(packet) { }

        public GET_DMX_STARTUP_MODE() : base() { }
    }

    /// <summary>
    /// Same 7-byte layout as the fail mode response, except that bytes 2 and 3 hold the startup
    /// delay instead of the loss of signal delay.
    /// </summary>
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET_RESPONSE, Constants.RDM_PID.DMX_STARTUP_MODE, PageNumber = "9", Min_PDL = 7, Max_PDL = 7, FormalName = "GET_RESPONSE_DMX_STARTUP_MODE", StandardDocument = StandardDocuments.E137_1)]
    public class GET_RESPONSE_DMX_STARTUP_MODE : RdmPayload
    {
        public GET_RESPONSE_DMX_STARTUP_MODE(IBuffer packet) : base(packet) { }

        public GET_RESPONSE_DMX_STARTUP_MODE() : base() { }

        [RdmField("Scene")]
        public UInt16 Scene
        {
            get { return GetUInt16((uint)0); }
            set { SetUInt16((uint)0, value); }
        }

        [RdmField("Startup Delay", ToolTip = "in tenths of a second / 0xffff for infinite delay")]
        public UInt16 StartupDelay
        {
            // Bytes 2 and 3; according to the tooltip, 30 means 3.0 seconds and 0xffff means an
            // infinite delay.
            get { return GetUInt16((uint)2); }
            set { SetUInt16((uint)2, value); }
        }

        [RdmField("Hold Time", ToolTip = "in tenths of a second")]
        public UInt16 HoldTime
        {
            // Bytes 4 and 5, in tenths of a second.
            get { return GetUInt16((uint)4); }
            set { SetUInt16((uint)4, value); }
        }

        [RdmField("Level")]
        public byte Level
        {
            // Offset 6, the final byte.
            get { return this[(uint)6]; }
            set { this[(uint)6] = value; }
        }
    }

    #endregion

    #region Set

    /// <summary>
    /// Repeats the response layout at the same offsets in its own class, so the two classes must be
    /// kept in step.
    /// </summary>
    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET, Constants.RDM_PID.DMX_STARTUP_MODE, PageNumber = "9", Min_PDL = 7, Max_PDL = 7, FormalName = "SET_DMX_STARTUP_MODE", StandardDocument = StandardDocuments.E137_1)]
    public class SET_DMX_STARTUP_MODE : RdmPayload
    {
        public SET_DMX_STARTUP_MODE(IBuffer packet) : base(packet) { }

        public SET_DMX_STARTUP_MODE() : base() { }

        [RdmField("Scene")]
        public UInt16 Scene
        {
            get { return GetUInt16((uint)0); }
            set { SetUInt16((uint)0, value); }
        }

        [RdmField("Startup Delay")]
        public UInt16 StartupDelay
        {
            // Same offsets as the response's startup delay, bytes 2 and 3.
            get { return GetUInt16((uint)2); }
            set { SetUInt16((uint)2, value); }
        }

        [RdmField("Hold Time")]
        public UInt16 HoldTime
        {
            get { return GetUInt16((uint)4); }
            set { SetUInt16((uint)4, value); }
        }

        [RdmField("Level")]
        public byte Level
        {
            // Offset 6, ending at the declared PDL of 7.
            get { return this[(uint)6]; }
            set { this[(uint)6] = value; }
        }
    }

    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET_RESPONSE, Constants.RDM_PID.DMX_STARTUP_MODE, PageNumber = "9", Min_PDL = 0, Max_PDL = 0, FormalName = "SET_RESPONSE_DMX_STARTUP_MODE", StandardDocument = StandardDocuments.E137_1)]
    public class SET_RESPONSE_DMX_STARTUP_MODE : RdmPayload
    {
        public SET_RESPONSE_DMX_STARTUP_MODE(IBuffer packet) : base(packet) { }

        public SET_RESPONSE_DMX_STARTUP_MODE() : base() { } 
    }

    #endregion

    #endregion

    #region Power On Self Test [Page 11]

    #region Get

    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET, Constants.RDM_PID.POWER_ON_SELF_TEST, Min_PDL = 0, Max_PDL = 0, PageNumber = "11", FormalName = "GET_POWER_ON_SELF_TEST", StandardDocument = StandardDocuments.E137_1)]
    public class GET_POWER_ON_SELF_TEST : RdmPayload
    {
        public GET_POWER_ON_SELF_TEST(IBuffer packet) : base(packet) { }

        public GET_POWER_ON_SELF_TEST() : base() { }
    }

    /// <summary>
    /// One byte, exposed as a bool.
    /// </summary>
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET_RESPONSE, Constants.RDM_PID.POWER_ON_SELF_TEST, PageNumber = "11", Min_PDL = 1, Max_PDL = 1, FormalName = "GET_RESPONSE_POWER_ON_SELF_TEST", StandardDocument = StandardDocuments.E137_1)]
    public class GET_RESPONSE_POWER_ON_SELF_TEST : RdmPayload
    {
        public GET_RESPONSE_POWER_ON_SELF_TEST(IBuffer packet) : base(packet) { }

        public GET_RESPONSE_POWER_ON_SELF_TEST() : base() { }

        [RdmField("Run Self Test at Power on")]
        public bool SelfTest
        {
            // Convert.ToBoolean treats any non-zero byte as true, so a stored 2 reads as true; the
            // setter writes true as 1 and false as 0, so that 2 becomes 1 after a read and write
            // back.
            get { return Convert.ToBoolean(this[(uint)0]); }
            set { this[(uint)0] = Convert.ToByte(value); }
        }
    }

    #endregion

    #region Set

    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET, Constants.RDM_PID.POWER_ON_SELF_TEST, PageNumber = "11", Min_PDL = 1, Max_PDL = 1, FormalName = "SET_POWER_ON_SELF_TEST", StandardDocument = StandardDocuments.E137_1)]
    public class SET_POWER_ON_SELF_TEST : RdmPayload
    {
        public SET_POWER_ON_SELF_TEST(IBuffer packet) : base(packet) { }

        public SET_POWER_ON_SELF_TEST() : base() { }

        [RdmField("Run Self Test at Power on")]
        public bool SelfTest
        {
            // Same conversion as the response: any non-zero byte reads true, and writing stores 1
            // or 0.
            get { return Convert.ToBoolean(this[(uint)0]); }
            set { this[(uint)0] = Convert.ToByte(value); }
        }
    }

    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET_RESPONSE, Constants.RDM_PID.POWER_ON_SELF_TEST, PageNumber = "11", Min_PDL = 0, Max_PDL = 0, FormalName = "SET_RESPONSE_POWER_ON_SELF_TEST", StandardDocument = StandardDocuments.E137_1)]
    public class SET_RESPONSE_POWER_ON_SELF_TEST : RdmPayload
    {
        public SET_RESPONSE_POWER_ON_SELF_TEST(IBuffer packet) : base(packet) { }

        public SET_RESPONSE_POWER_ON_SELF_TEST() : base() { }
    }

    #endregion

    #endregion

    #region Lock State [Page 12]

    #region Get

    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET, Constants.RDM_PID.LOCK_STATE, Min_PDL = 0, Max_PDL = 0, PageNumber = "12", FormalName = "GET_LOCK_STATE", StandardDocument = StandardDocuments.E137_1)]
    public class GET_LOCK_STATE : RdmPayload
    {
        public GET_LOCK_STATE(IBuffer packet) : base(packet) { }

        public GET_LOCK_STATE() : base() { }
    }

    /// <summary>
    /// Two bytes: the current lock state at offset 0 and the lock state count at offset 1.
    /// </summary>
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET_RESPONSE, Constants.RDM_PID.LOCK_STATE, PageNumber = "12", Min_PDL = 2, Max_PDL = 2, FormalName = "GET_RESPONSE_LOCK_STATE", StandardDocument = StandardDocuments.E137_1)]
    public class GET_RESPONSE_LOCK_STATE : RdmPayload
    {
        public GET_RESPONSE_LOCK_STATE(IBuffer packet) : base(packet) { }

        public GET_RESPONSE_LOCK_STATE() : base() { }

        [RdmField("Current Lock State")]
        public byte CurrentLockState
        {
            // Raw byte at offset 0, with no mapping to named states.
            get { return this[(uint)0]; }
            set { this[(uint)0] = value; }
        }

        [RdmField("Lock states")]
        public byte LockStates
        {
            // Raw byte at offset 1, the last byte of the payload.
            get { return this[(uint)1]; }
            set { this[(uint)1] = value; }
        }
    }

    /// <summary>
    /// Fixed length 3: a 16-bit PIN code in bytes 0 and 1, then the requested state at offset 2, so
    /// the lock state sits at a different offset here than in the response.
    /// </summary>
    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET, Constants.RDM_PID.LOCK_STATE, PageNumber = "12", Min_PDL = 3, Max_PDL = 3, FormalName = "SET_LOCK_STATE", StandardDocument = StandardDocuments.E137_1)]
    public class SET_LOCK_STATE : RdmPayload
    {
        public SET_LOCK_STATE(IBuffer packet) : base(packet) { }

        public SET_LOCK_STATE() : base() { }

        [RdmField("Pin Code")]
        public UInt16 PinCode
        {
            // Bytes 0 and 1, read and written as one 16-bit value.
            get { return GetUInt16((uint)0); }
            set { SetUInt16((uint)0, value); }
        }

        [RdmField("Current Lock State")]
        public byte CurrentLockState
        {
            // Offset 2 here, against offset 0 in GET_RESPONSE_LOCK_STATE, because the PIN code
            // comes first.
            get { return this[(uint)2]; }
            set { this[(uint)2] = value; }
        }
    }

    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET_RESPONSE, Constants.RDM_PID.LOCK_STATE, PageNumber = "12", Min_PDL = 0, Max_PDL = 0, FormalName = "SET_RESPONSE_LOCK_STATE", StandardDocument = StandardDocuments.E137_1)]
    public class SET_RESPONSE_LOCK_STATE : RdmPayload
    {
        public SET_RESPONSE_LOCK_STATE(IBuffer packet) : base(packet) { }

        /// <summary>
        /// Constructors only, for a zero-length reply.
        /// </summary>
        public SET_RESPONSE_LOCK_STATE() : base() { }
    }

    #endregion

    #endregion 

    #region Lock State Description [Page 11]

    #region Get

    /// <summary>
    /// A GET carrying one byte: the requested lock state number.
    /// </summary>
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET, Constants.RDM_PID.LOCK_STATE_DESCRIPTION, Min_PDL = 1, Max_PDL = 1, PageNumber = "11", FormalName = "GET_LOCK_STATE_DESCRIPTION", StandardDocument = StandardDocuments.E137_1)]
    public class GET_LOCK_STATE_DESCRIPTION : RdmPayload
    { 
        /// <summary>
        /// The class declares no property for its one byte, so that byte can only be reached
        /// through members of the RdmPayload base.
        /// </summary>
        public GET_LOCK_STATE_DESCRIPTION(IBuffer packet) : base(packet) { }

        public GET_LOCK_STATE_DESCRIPTION() : base() { }
    }

    #endregion

    #endregion
}

#endregion
