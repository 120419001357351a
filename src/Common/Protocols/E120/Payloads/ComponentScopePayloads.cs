/*
 * Defines the RDM payloads for reading and writing a device's DNS search domain and for requesting
 * a component scope. Each payload's attribute ties it to a command class, a parameter ID and the
 * allowed range of parameter-data length. One constructor wraps a received buffer and the other
 * starts an empty payload for sending. Properties read and write the data through base-class
 * accessors at fixed offsets. Two plain classes hold static configuration entries, and only the
 * IPv4 one parses raw bytes.
 */
using System;
using QuataNex.Common.Ethernet;



namespace QuataNex.Common.Protocols.E120.Payloads
{
    /// <summary>
    /// A GET for the search domain carries no parameter data, so both PDL bounds are zero and the
    /// class declares no fields.
    /// </summary>
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET, Constants.RDM_PID.SEARCH_DOMAIN, Min_PDL = 0, Max_PDL = 0,
        FormalName = "GET_SEARCH_DOMAIN", HelpfulName = "", Description = "", PageNumber = "119")]
    public class RDM_GET_SEARCH_DOMAIN : RdmPayload
    {
        public RDM_GET_SEARCH_DOMAIN(IBuffer packet)
            : base(packet)
        {

        }
        public RDM_GET_SEARCH_DOMAIN():base()
        {

        }


    }



    /// <summary>
    /// The domain getter reads from offset 0 across the whole PDL, so the string's length follows
    /// the received data, which may be 1 to 231 bytes.
    /// </summary>
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET_RESPONSE, Constants.RDM_PID.SEARCH_DOMAIN, Min_PDL = 1, Max_PDL = 231,
        FormalName = "GET_RESPONSE_SEARCH_DOMAIN", HelpfulName = "", Description = "", PageNumber = "120")]
    public class GET_RESPONSE_SEARCH_DOMAIN : RdmPayload
    {
        public GET_RESPONSE_SEARCH_DOMAIN(IBuffer packet)
            : base(packet)
        {

        }

        public GET_RESPONSE_SEARCH_DOMAIN() : base()
        {

        }

        /// <summary>
        /// UTF-8 NULL terminated, pad to an odd length 
        /// </summary>
        [RdmField("DNS Domain Name", ToolTip = "")]
        public string DNSDomainName { get => GetString(0, PDL); set => SetString(0,PDL,231, value); }  
    }




    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET, Constants.RDM_PID.SEARCH_DOMAIN, Min_PDL = 1, Max_PDL = 231,
        FormalName = "SET_SEARCH_DOMAIN", HelpfulName = "", Description = "", PageNumber = "120")]
    public class SET_SEARCH_DOMAIN : RdmPayload
    {
        public SET_SEARCH_DOMAIN(IBuffer packet)
            : base(packet)
        {

        }
        public SET_SEARCH_DOMAIN() : base()
        {

        }

        /// <summary>
        /// UTF-8 NULL terminated, pad to an odd length.
        /// </summary>
        [RdmField("DNS Domain Name", ToolTip = "")]
        public string DNSDomainName { get => GetString(0, PDL); set => SetString(0, PDL,230, value); }

        
    }


    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET_RESPONSE, Constants.RDM_PID.SEARCH_DOMAIN, Min_PDL = 0, Max_PDL = 0,
        FormalName = "SET_RESPONSE_SEARCH_DOMAIN", HelpfulName = "", Description = "", PageNumber = "120")]
    public class SET_RESPONSE_SEARCH_DOMAIN : RdmPayload
    {
        public SET_RESPONSE_SEARCH_DOMAIN(IBuffer packet)
            : base(packet)
        {

        }

        public SET_RESPONSE_SEARCH_DOMAIN() : base()
        {

        }
    }



    /// <summary>
    /// This GET may carry up to two bytes of data, which are read and written as one 16-bit scope
    /// slot at offset 0.
    /// </summary>
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET, Constants.RDM_PID.COMPONENT_SCOPE, Min_PDL = 0, Max_PDL = 2,
        FormalName = "GET_COMPONENT_SCOPE", HelpfulName = "", Description = "", PageNumber = "106")]
    public class GET_COMPONENT_SCOPE : RdmPayload
    {
        public GET_COMPONENT_SCOPE(IBuffer packet)
            : base(packet)
        {

        }

        public GET_COMPONENT_SCOPE() : base()
        {

        }

        [RdmField("Scope Slot", ToolTip = "")]
        public ushort ScopeSlot { get => GetUInt16(0, true); set => SetUInt16(0,value, true); }
    }

    /// <summary>
    /// Fixed 70-byte record made of four address bytes, then two port bytes, then 64 bytes of scope
    /// text.
    /// </summary>
    public class StaticConfigurationEntryIpV4
    {
        public StaticConfigurationEntryIpV4(params byte[] buffer)
        {
            if (buffer == null)
                throw new System.ArgumentNullException();

            // A null buffer and a buffer of any length other than 70 both throw the same
            // ArgumentNullException.
            if (buffer.Length != 70)
                throw new System.ArgumentNullException();

            IpAddress = new IPv4Address(buffer[0], buffer[1], buffer[2], buffer[3]);

            // The high byte comes first: bytes 0x1F and 0x90 give 0x1F00 + 0x90 = 8080.
            Port = Convert.ToUInt16(buffer[4] << 8);
            Port += buffer[5];

            // Only trailing NUL padding is trimmed, so "A" followed by 63 zero bytes becomes "A",
            // while NULs inside the text are kept.
            ScopeString = System.Text.Encoding.UTF8.GetString(buffer, 6, 64).TrimEnd((char)0);
        }

        public IPv4Address IpAddress { get; set; }
        public UInt16 Port { get; set; }
        public string ScopeString { get; set; }

    }

    /// <summary>
    /// Holds the same three fields for IPv6 but parses nothing, so callers must set each property.
    /// </summary>
    public class StaticConfigurationEntryIpV6
    {

        public IPv6Address IpAddress { get; set; }
        public UInt16 Port { get; set; }
        public string ScopeString { get; set; }

        public StaticConfigurationEntryIpV6()
        {

        }


    }
}
