using System;
using System.Linq;
using System.Net.NetworkInformation;

namespace QuataNex.Common.Protocols.E120.Payloads
{
    /// <summary>
    /// Interface Descriptor=
    /// 
    /// An Interface Descriptor shall be a Device Descriptor which is a 32 bit value in which the high
    /// 16 bits form the Interface Hardware Type which is a Manufacturer ID and the low 16 bits form the
    /// Manufacturer Allocated’Interface Hardware Type or type of interface used. Where a manufacturer
    /// does not differentiate their Interface Hardware Type, the Interface Hardware type shall be 0 to
    /// indicate undifferentiated.
    /// </summary>
    public struct InterfaceDescriptor
    {
        /// <summary>
        /// Refers to the interface by which we access the device.  Interfaces are arranged in sequence 1, 2, 3,
        /// etc. Interface number zero refers to the currently active port.
        /// </summary>
        public UInt32 InterfaceIdentifier { get; set; }

        /// <summary>
        /// Interface Hardware Type is formatted as a Device Descriptor.  The first 16 bits are the manufacturer code,
        /// and then the following 16 are the manufacturer defined Interface Hardware Type.
        /// 
        /// Assigning a 16 bit zero value defines the interface as Undifferentiated.  This allows the Interface Hardware
        /// Type information in the lower 16 bits of a Device Descriptor to be ignored if no further classification is
        /// required by the Manufacturer.
        /// </summary>
        public UInt16 InterfaceHardwareType { get; set; }
    }



    /// <summary>
    /// PID 0x0400
    /// A list of the devices network interfaces, referred to by the consecutive ports.  There may be further network interfaces not referred to by this table.
    /// </summary>
    [RdmPayloadAttribute(Constants.RDM_COMMAND_CLASS.GET,
        Constants.RDM_PID.LIST_INTERFACES,
        Min_PDL = 0,
        Max_PDL = 0,
        StandardDocument = StandardDocuments.E137_2,
        FormalName = "GET_LIST_INTERFACES",
        HelpfulName = "",
        Description = "",
        PageNumber = "7")]
    public class GET_LIST_INTERFACES : RdmPayload
    {
        public GET_LIST_INTERFACES(IBuffer packet) : base(packet) { }

        public GET_LIST_INTERFACES() { }
    }

    /// <summary>
    /// PID 0x0400
    ///  A list of the devices network interfaces, referred to by the consecutive ports.  There may be further network interfaces not referred to by this table.
    ///  
    ///  The interface descriptors are consecutive, each one corresponding to a port, starting at one (zero is the currently
    ///  active port), and continually increasing by one.
    ///
    ///  Each interface descriptor is 6 bytes long
    /// </summary>
    [RdmPayloadAttribute(Constants.RDM_COMMAND_CLASS.GET_RESPONSE,
        Constants.RDM_PID.LIST_INTERFACES,
        Min_PDL = 0,
        Max_PDL = 230,
        StandardDocument = StandardDocuments.E137_2,
        FormalName = "GET_RESPONSE_LIST_INTERFACES",
        HelpfulName = "",
        Description = "",
        PageNumber = "7")]
    public class GET_RESPONSE_LIST_INTERFACES : RdmPayload
    {
        /// <summary>
        /// Max number of interfaces is 38 because the data size must not
        /// exceed that rule as defined in ANSI E1.20-2019 Section 4.3.4.
        /// </summary>
        public const int MaxInterfaceCount = 38;

        public GET_RESPONSE_LIST_INTERFACES(IBuffer packet) : base(packet) { }

        public GET_RESPONSE_LIST_INTERFACES() { }

        /// <summary>
        /// Each descriptor takes 6 bytes, so the payload is interfaceCount * 6. For example, 38
        /// interfaces give 228, which fits in the byte cast and under Max_PDL 230.
        /// </summary>
        public GET_RESPONSE_LIST_INTERFACES(int interfaceCount) : base((byte)(interfaceCount * 6))
        {
            // The limit is checked only after the base constructor has already sized the payload
            // from the byte cast, so an oversized count throws here rather than producing a
            // truncated payload.
            if (interfaceCount > MaxInterfaceCount)
            {
                throw new ArgumentException("Maximum number of network interfaces for an RDM Responder is 38.");
            }

            // The increment happens inside the initializer, so slot 0 gets identifier 1, slot 1
            // gets identifier 2, and so on. Identifier 0 is never written because it means the
            // active port.
            for (uint i = 0; i < interfaceCount; )
            {
                // Every descriptor is filled with hardware type 1.
                Interfaces[i] = new InterfaceDescriptor
                {
                    InterfaceIdentifier = ++i,
                    InterfaceHardwareType = 1
                };
            }
        }

        [RdmField("Interfaces")]
        [RdmListField(typeof(InterfaceDescriptor))]
        public IProperty<InterfaceDescriptor> Interfaces
        {
            get
            {
                // Layout per entry is a four-byte identifier at index*6 followed by a two-byte
                // hardware type at index*6+4. For example, entry 2 covers bytes 12-17.
                return new IProperty<InterfaceDescriptor>(
                    (index) => { return new InterfaceDescriptor { InterfaceIdentifier = GetUInt32(index * 6), InterfaceHardwareType = GetUInt16(4 + (index * 6)) }; },
                    (index, v) => { SetUInt32(index * 6, v.InterfaceIdentifier); SetUInt16(index*6 + 4, v.InterfaceHardwareType); return; },
                    (index) => { return index < PDL / 6; });
            }
            
        }
    }

    /// <summary>
    /// Requests the label of the network interface with the given identifier.
    /// </summary>
    [RdmPayloadAttribute(Constants.RDM_COMMAND_CLASS.GET,
        Constants.RDM_PID.INTERFACE_LABEL,
        Min_PDL = 4,
        Max_PDL = 4,
        StandardDocument = StandardDocuments.E137_2,
        FormalName = "GET_INTERFACE_LABEL",
        HelpfulName = "",
        Description = "",
        PageNumber = "8")]
    public class GET_INTERFACE_LABEL : RdmPayload
    {
        public GET_INTERFACE_LABEL(IBuffer packet) : base(packet) { }

        public GET_INTERFACE_LABEL() { }

        [RdmField("Interface Identifier", ToolTip = "")]
        public UInt32 InterfaceIdentifier { get { return GetUInt32(0); } set { SetUInt32(0, value); } }
    }

    /// <summary>
    /// Response with the interface identifier followed by a 0 Terminated human
    /// readable string containing the name of the interface.
    /// </summary>
    [RdmPayloadAttribute(Constants.RDM_COMMAND_CLASS.GET_RESPONSE,
        Constants.RDM_PID.INTERFACE_LABEL,
        Min_PDL = 4,
        Max_PDL = 36,
        StandardDocument = StandardDocuments.E137_2,
        FormalName = "GET_RESPONSE_INTERFACE_LABEL",
        HelpfulName = "",
        Description = "",
        PageNumber = "8")]
    public class GET_RESPONSE_INTERFACE_LABEL : GET_INTERFACE_LABEL
    {
        /// <summary>
        /// Inherits the four-byte InterfaceIdentifier at offset 0. The label follows at offset 4.
        /// </summary>
        public GET_RESPONSE_INTERFACE_LABEL(IBuffer packet) : base(packet) { }

        public GET_RESPONSE_INTERFACE_LABEL() { }

        /// <summary>
        /// Label length includes one terminator byte and is capped at 32. An empty string gives no
        /// label bytes, so PDL is 4.
        /// </summary>
        public GET_RESPONSE_INTERFACE_LABEL(uint interfaceIdentifier, string str = "")
        {
            // 32 indicates the max of the InterfaceLabel and also the null terminator as per
            // ANSI E1.20 2.1.3
            byte len = 32;
            // Strings of 31 characters or more all get 32 label bytes, so PDL reaches its 36
            // maximum. The label must fit in those bytes.
            if (str.Length == 0)
                len = 0;
            else if (str.Length < 31)
                len = (byte)(str.Length + 1);

            // The payload must be resized before either field is written, because InterfaceLabel's
            // setter derives its span from PDL.
            ReSetPayload((byte)(len + 4));
            InterfaceIdentifier = interfaceIdentifier;
            InterfaceLabel = str;
        }

        [RdmField("Interface Label", ToolTip = "")]
        public string InterfaceLabel { get { return GetString(4, PDL - 4); } set { SetString(4, PDL - 4, 32, value); } }
    }

    /// <summary>
    /// Address fields contain six bytes which are for Type 1 hardware addresses, these are
    /// normally the MAC address of the device.
    /// </summary>
    [RdmPayloadAttribute(Constants.RDM_COMMAND_CLASS.GET,
        Constants.RDM_PID.INTERFACE_HARDWARE_ADDRESS_TYPE1,
        Min_PDL = 4,
        Max_PDL = 4,
        StandardDocument = StandardDocuments.E137_2,
        FormalName = "GET_INTERFACE_HARDWARE_ADDRESS_TYPE1",
        HelpfulName = "",
        Description = "",
        PageNumber = "10")]
    public class GET_INTERFACE_HARDWARE_ADDRESS_TYPE1 : GET_INTERFACE_LABEL
    {
        public GET_INTERFACE_HARDWARE_ADDRESS_TYPE1(IBuffer packet) : base(packet) { }

        public GET_INTERFACE_HARDWARE_ADDRESS_TYPE1() { }
    }

    /// <summary>
    /// Address fields contain six bytes which are for Type 1 hardware addresses, these are
    /// normally the MAC address of the device.
    /// </summary>
    [RdmPayloadAttribute(Constants.RDM_COMMAND_CLASS.GET_RESPONSE,
        Constants.RDM_PID.INTERFACE_HARDWARE_ADDRESS_TYPE1,
        Min_PDL = 10,
        Max_PDL = 10,
        StandardDocument = StandardDocuments.E137_2,
        FormalName = "GET_RESPONSE_INTERFACE_HARDWARE_ADDRESS_TYPE1",
        HelpfulName = "",
        Description = "",
        PageNumber = "10")]
    public class GET_RESPONSE_INTERFACE_HARDWARE_ADDRESS_TYPE1 : GET_INTERFACE_LABEL
    {
        public GET_RESPONSE_INTERFACE_HARDWARE_ADDRESS_TYPE1(IBuffer packet) : base(packet) { }

        public GET_RESPONSE_INTERFACE_HARDWARE_ADDRESS_TYPE1() { }

        /// <summary>
        /// Bytes 4-9 hold the six-byte address after the four-byte identifier.
        /// </summary>
        [RdmField("Hardware Addresses")]
        public PhysicalAddress HardwareAddresses { get { return new PhysicalAddress(GetArray(4, 6).ToArray()); } set { SetArray(4, value.GetAddressBytes(), 6); } }

    }

    /// <summary>
    /// Request/response containing the current setting of the specified network interface 
    /// to use (or not use) DHCP on that interface.  Any error returned if setting for DHCP is
    /// no appropriate for the interface, i.e. DHCP is not supported.
    /// </summary>
    [RdmPayloadAttribute(Constants.RDM_COMMAND_CLASS.GET,
        Constants.RDM_PID.IPV4_DHCP_MODE,
        Min_PDL = 4,
        Max_PDL = 4,
        StandardDocument = StandardDocuments.E137_2,
        FormalName = "GET_IPV4_DHCP_MODE",
        HelpfulName = "",
        Description = "",
        PageNumber = "11")]
    public class GET_IPV4_DHCP_MODE : GET_INTERFACE_LABEL
    {
        public GET_IPV4_DHCP_MODE(IBuffer packet) : base(packet) { }

        public GET_IPV4_DHCP_MODE() { }
    }


    /// <summary>
    /// Request/response containing the current setting of the specified network interface 
    /// to use (or not use) DHCP on that interface.  Any error returned if setting for DHCP is
    /// no appropriate for the interface, i.e. DHCP is not supported.
    /// </summary>
    [RdmPayloadAttribute(Constants.RDM_COMMAND_CLASS.GET_RESPONSE,
        Constants.RDM_PID.IPV4_DHCP_MODE,
        Min_PDL = 5,
        Max_PDL = 5,
        StandardDocument = StandardDocuments.E137_2,
        FormalName = "GET_RESPONSE_IPV4_DHCP_MODE",
        HelpfulName = "",
        Description = "",
        PageNumber = "12")]
    public class GET_RESPONSE_IPV4_DHCP_MODE : GET_INTERFACE_LABEL
    {
        /// <summary>
        /// Extends the request layout: identifier in bytes 0-3, then the flag in byte 4.
        /// </summary>
        public GET_RESPONSE_IPV4_DHCP_MODE(IBuffer packet) : base(packet) { }

        public GET_RESPONSE_IPV4_DHCP_MODE() { }

        [RdmField("DHCP Enable Raw", ToolTip = "")]
        public byte DHCPEnableRaw { get { return this[4]; } set { this[4] = value; } }

        /// <summary>
        /// The raw and boolean views share byte 4. Reading treats any nonzero value as enabled,
        /// while setting writes only 0 or 1.
        /// </summary>
        [RdmField("DHCP Enable", ToolTip = "")]
        public bool DHCPEnable { get { return Convert.ToBoolean(this[4]); } set { this[4] = (byte)(value != false ? 1 : 0); } }
    }

    [RdmPayloadAttribute(Constants.RDM_COMMAND_CLASS.SET,
        Constants.RDM_PID.IPV4_DHCP_MODE,
        Min_PDL = 5,
        Max_PDL = 5,
        StandardDocument = StandardDocuments.E137_2,
        FormalName = "SET_IPV4_DHCP_MODE",
        HelpfulName = "",
        Description = "",
        PageNumber = "12")]
    public class SET_IPV4_DHCP_MODE : GET_RESPONSE_IPV4_DHCP_MODE
    {
        public SET_IPV4_DHCP_MODE(IBuffer packet) : base(packet) { }

        public SET_IPV4_DHCP_MODE() { }
    }

    /// <summary>
    /// Declared with zero PDL, so byte 4 lies outside its declared body, unlike the SET that
    /// inherits the 5-byte layout.
    /// </summary>
    [RdmPayloadAttribute(Constants.RDM_COMMAND_CLASS.SET_RESPONSE,
        Constants.RDM_PID.IPV4_DHCP_MODE,
        Min_PDL = 0,
        Max_PDL = 0,
        StandardDocument = StandardDocuments.E137_2,
        FormalName = "SET_RESPONSE_IPV4_DHCP_MODE",
        HelpfulName = "",
        Description = "",
        PageNumber = "12")]
    public class SET_RESPONSE_IPV4_DHCP_MODE : RdmPayload
    {
        public SET_RESPONSE_IPV4_DHCP_MODE(IBuffer packet) : base(packet) { }

        public SET_RESPONSE_IPV4_DHCP_MODE() { }

        [RdmField("DHCP Enable Raw", ToolTip = "")]
        public byte DHCPEnableRaw { get { return this[4]; } set { this[4] = value; } }

        [RdmField("DHCP Enable", ToolTip = "")]
        public bool DHCPEnable { get { return Convert.ToBoolean(this[4]); } set { this[4] = (byte)(value != false ? 1 : 0); } }
    }

    /// <summary>
    /// Request/response containing the current setting of the specified network interface 
    /// to use (or not use) ZeroConf.  Any error returned if ZeroConf is not supported.
    /// </summary>
    [RdmPayloadAttribute(Constants.RDM_COMMAND_CLASS.GET,
        Constants.RDM_PID.IPV4_ZEROCONF_MODE,
        Min_PDL = 4,
        Max_PDL = 4,
        StandardDocument = StandardDocuments.E137_2,
        FormalName = "GET_IPV4_ZEROCONF_MODE",
        HelpfulName = "",
        Description = "",
        PageNumber = "13")]
    public class GET_IPV4_ZEROCONF_MODE : GET_INTERFACE_LABEL
    {
        public GET_IPV4_ZEROCONF_MODE(IBuffer packet) : base(packet) { }

        public GET_IPV4_ZEROCONF_MODE() { }
    }

    /// <summary>
    /// Request/response containing the current setting of the specified network interface 
    /// to use (or not use) ZeroConf.  Any error returned if ZeroConf is not supported.
    /// </summary>
    [RdmPayloadAttribute(Constants.RDM_COMMAND_CLASS.GET_RESPONSE,
        Constants.RDM_PID.IPV4_ZEROCONF_MODE,
        Min_PDL = 5,
        Max_PDL = 5,
        StandardDocument = StandardDocuments.E137_2,
        FormalName = "GET_RESPONSE_IPV4_ZEROCONF_MODE",
        HelpfulName = "",
        Description = "",
        PageNumber = "14")]
    public class GET_RESPONSE_IPV4_ZEROCONF_MODE : GET_IPV4_ZEROCONF_MODE
    {
        /// <summary>
        /// Inherits from the ZeroConf GET, so the identifier stays in bytes 0-3 and the flag goes
        /// in byte 4.
        /// </summary>
        public GET_RESPONSE_IPV4_ZEROCONF_MODE(IBuffer packet) : base(packet) { }

        public GET_RESPONSE_IPV4_ZEROCONF_MODE() { }

        [RdmField("ZeroConf Enable Raw", ToolTip = "")]
        public byte ZeroConfEnableRaw { get { return this[4]; } set { this[4] = value; } }

        [RdmField("ZeroConf Enable", ToolTip = "")]
        public bool ZeroConfEnable { get { return Convert.ToBoolean(this[4]); } set { this[4] = (byte)(value != false ? 1 : 0); } }
    }

    [RdmPayloadAttribute(Constants.RDM_COMMAND_CLASS.SET,
        Constants.RDM_PID.IPV4_ZEROCONF_MODE,
        Min_PDL = 5,
        Max_PDL = 5,
        StandardDocument = StandardDocuments.E137_2,
        FormalName = "SET_IPV4_ZEROCONF_MODE",
        HelpfulName = "",
        Description = "",
        PageNumber = "15")]
    public class SET_IPV4_ZEROCONF_MODE : GET_RESPONSE_IPV4_ZEROCONF_MODE
    {
        public SET_IPV4_ZEROCONF_MODE(IBuffer packet) : base(packet) { }

        public SET_IPV4_ZEROCONF_MODE() { }
    }

    /// <summary>
    /// Declared to accept up to 4 bytes. The class itself defines no fields.
    /// </summary>
    [RdmPayloadAttribute(Constants.RDM_COMMAND_CLASS.SET_RESPONSE,
        Constants.RDM_PID.IPV4_ZEROCONF_MODE,
        Min_PDL = 0,
        Max_PDL = 4,
        StandardDocument = StandardDocuments.E137_2,
        FormalName = "SET_RESPONSE_IPV4_ZEROCONF_MODE",
        HelpfulName = "",
        Description = "",
        PageNumber = "15")]
    public class SET_RESPONSE_IPV4_ZEROCONF_MODE : RdmPayload
    {
        public SET_RESPONSE_IPV4_ZEROCONF_MODE(IBuffer packet) : base(packet) { }

        public SET_RESPONSE_IPV4_ZEROCONF_MODE() { }
    }

    /// <summary>
    /// Returns the currently active IPv4 address.
    /// </summary>
    [RdmPayloadAttribute(Constants.RDM_COMMAND_CLASS.GET,
        Constants.RDM_PID.IPV4_CURRENT_ADDRESS,
        Min_PDL = 4,
        Max_PDL = 4,
        StandardDocument = StandardDocuments.E137_2,
        FormalName = "GET_IPV4_CURRENT_ADDRESS",
        HelpfulName = "",
        Description = "",
        PageNumber = "16")]
    public class GET_IPV4_CURRENT_ADDRESS : GET_INTERFACE_LABEL
    {
        public GET_IPV4_CURRENT_ADDRESS(IBuffer packet) : base(packet) { }

        public GET_IPV4_CURRENT_ADDRESS() { }
    }

    /// <summary>
    /// Returns the currently active IPv4 address.
    /// </summary>
    [RdmPayloadAttribute(Constants.RDM_COMMAND_CLASS.GET_RESPONSE,
        Constants.RDM_PID.IPV4_CURRENT_ADDRESS,
        Min_PDL = 10,
        Max_PDL = 10,
        StandardDocument = StandardDocuments.E137_2,
        FormalName = "GET_RESPONSE_IPV4_CURRENT_ADDRESS",
        HelpfulName = "",
        Description = "",
        PageNumber = "16")]
    public class GET_RESPONSE_IPV4_CURRENT_ADDRESS : GET_IPV4_CURRENT_ADDRESS
    {
        /// <summary>
        /// Ten bytes: identifier (0-3), address (4-7), netmask (8), then DHCP status (9).
        /// </summary>
        public GET_RESPONSE_IPV4_CURRENT_ADDRESS(IBuffer packet) : base(packet) { }

        public GET_RESPONSE_IPV4_CURRENT_ADDRESS() { }

        [RdmField("IPv4", ToolTip = "")]
        public UInt32 IPv4 { get { return GetUInt32(4, true); } set { SetUInt32(4, value, true); } }

        /// <summary>
        /// Netmask is a single byte rather than a four-byte mask.
        /// </summary>
        [RdmField("Netmask", ToolTip = "")]
        public byte Netmask { get { return this[8]; } set { this[8] = value; } }

        [RdmField("DHCP Status", ToolTip = "")]
        public byte DHCPStatus { get { return this[9]; } set { this[9] = value; } }
    }

    /// <summary>
    /// returns the current static IPv4 address, which will be used if DHCP and ZeroConf mode (as below) are 
    /// set either to 0, or zero valued parameters are used.
    /// 
    /// If the device supports only one network interface, and hence only one IP address, 
    /// then calls to this PID will ignore the port number (as maintained by PID_COUNTS) 
    /// and refer always to the current active interface and hence current addresses.
    /// </summary>
    [RdmPayloadAttribute(Constants.RDM_COMMAND_CLASS.GET,
        Constants.RDM_PID.IPV4_STATIC_ADDRESS,
        Min_PDL = 4,
        Max_PDL = 4,
        StandardDocument = StandardDocuments.E137_2,
        FormalName = "GET_IPV4_STATIC_ADDRESS",
        HelpfulName = "",
        Description = "",
        PageNumber = "18")]
    public class GET_IPV4_STATIC_ADDRESS : GET_INTERFACE_LABEL
    {
        public GET_IPV4_STATIC_ADDRESS(IBuffer packet) : base(packet) { }

        public GET_IPV4_STATIC_ADDRESS() { }
    }

    /// <summary>
    /// returns the current static IPv4 address, which will be used if DHCP and ZeroConf mode (as below) are 
    /// set either to 0, or zero valued parameters are used.
    /// 
    /// If the device supports only one network interface, and hence only one IP address, 
    /// then calls to this PID will ignore the port number (as maintained by PID_COUNTS) 
    /// and refer always to the current active interface and hence current addresses.
    /// </summary>
    [RdmPayloadAttribute(Constants.RDM_COMMAND_CLASS.GET_RESPONSE,
        Constants.RDM_PID.IPV4_STATIC_ADDRESS,
        Min_PDL = 9,
        Max_PDL = 9,
        StandardDocument = StandardDocuments.E137_2,
        FormalName = "GET_RESPONSE_IPV4_STATIC_ADDRESS",
        HelpfulName = "",
        Description = "",
        PageNumber = "19")]
    public class GET_RESPONSE_IPV4_STATIC_ADDRESS : GET_INTERFACE_LABEL
    {
        /// <summary>
        /// Same layout as the current-address response without the DHCP status byte, hence PDL 9.
        /// </summary>
        public GET_RESPONSE_IPV4_STATIC_ADDRESS(IBuffer packet) : base(packet) { }

        public GET_RESPONSE_IPV4_STATIC_ADDRESS() { }

        [RdmField("IPv4", ToolTip = "")]
        public UInt32 IPv4 { get { return GetUInt32(4, true); } set { SetUInt32(4, value, true); } }

        [RdmField("Netmask", ToolTip = "")]
        public byte Netmask { get { return this[8]; } set { this[8] = value; } }
    }
}
