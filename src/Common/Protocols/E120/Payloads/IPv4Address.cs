/*
 * Defines the RDM payload classes for IPv4 interface and DNS settings, one class per pairing of
 * command class and parameter ID. Each class's attribute records that pairing, the allowed payload
 * length range and the standard page, while the class's properties read and write fields at fixed
 * byte offsets through the base buffer helpers. Most SET request classes derive from the
 * GET_RESPONSE class of the same parameter, so a request reuses the response's field layout
 * without redefining it. Every SET_RESPONSE class here derives directly from RdmPayload, adds no
 * fields and declares a zero-length payload.
 */
using System;

namespace QuataNex.Common.Protocols.E120.Payloads
{
   #region IPV4_STATIC_ADDRESS

   /// <summary>
   /// SET carries the same 9-byte data as the GET response, so the class adds nothing and takes all
   /// its fields from GET_RESPONSE_IPV4_STATIC_ADDRESS.
   /// </summary>
   [E120.RdmPayloadAttribute(Constants.RDM_COMMAND_CLASS.SET, Constants.RDM_PID.IPV4_STATIC_ADDRESS, Max_PDL = 9, Min_PDL = 9, StandardDocument = StandardDocuments.E137_2, FormalName = "SET_IPV4_STATIC_ADDRESS", Description = "", HelpfulName = "", PageNumber = "19")]
   public class SET_IPV4_STATIC_ADDRESS : GET_RESPONSE_IPV4_STATIC_ADDRESS
   {
      /// <summary>
      /// Wraps a received packet buffer; field getters then read from that buffer at the offsets
      /// fixed by the base class.
      /// </summary>
      public SET_IPV4_STATIC_ADDRESS( IBuffer packet ) : base( packet )
      { }

      /// <summary>
      /// Builds an empty request to be filled in through the inherited field setters before
      /// sending.
      /// </summary>
      public SET_IPV4_STATIC_ADDRESS() : base() { }
   }

   /// <summary>
   /// Acknowledgement of the static address SET; both length bounds are 0, so the response has no
   /// data to parse.
   /// </summary>
   [E120.RdmPayloadAttribute(Constants.RDM_COMMAND_CLASS.SET_RESPONSE, Constants.RDM_PID.IPV4_STATIC_ADDRESS, Max_PDL = 0, Min_PDL = 0, StandardDocument = StandardDocuments.E137_2, FormalName = "SET_RESPONSE_IPV4_STATIC_ADDRESS", Description = "", HelpfulName = "", PageNumber = "20")]
   public class SET_RESPONSE_IPV4_STATIC_ADDRESS : RdmPayload
   {
      public SET_RESPONSE_IPV4_STATIC_ADDRESS( IBuffer packet ) : base( packet )
      { }

      public SET_RESPONSE_IPV4_STATIC_ADDRESS() : base() { }
   }

   #endregion

   #region INTERFACE_APPLY_CONFIGURATION

   /// <summary>
   /// Request data is 4 bytes, and the class adds no fields of its own, so the whole layout comes
   /// from GET_INTERFACE_LABEL.
   /// </summary>
   [E120.RdmPayloadAttribute(Constants.RDM_COMMAND_CLASS.SET, Constants.RDM_PID.INTERFACE_APPLY_CONFIGURATION, Max_PDL = (byte)4, Min_PDL = (byte)4, StandardDocument = StandardDocuments.E137_2, FormalName = "SET_INTERFACE_APPLY_CONFIGURATION", Description = "", HelpfulName = "", PageNumber = "21")]
   public class SET_INTERFACE_APPLY_CONFIGURATION : GET_INTERFACE_LABEL
   {
      public SET_INTERFACE_APPLY_CONFIGURATION( IBuffer packet ) : base( packet )
      { }

      public SET_INTERFACE_APPLY_CONFIGURATION() : base() { }
   }

   /// <summary>
   /// Empty acknowledgement: the length bounds are both 0, so there is nothing to read or write
   /// beyond the header.
   /// </summary>
   [E120.RdmPayloadAttribute(Constants.RDM_COMMAND_CLASS.SET_RESPONSE, Constants.RDM_PID.INTERFACE_APPLY_CONFIGURATION, Max_PDL = (byte)0, Min_PDL = (byte)0, StandardDocument = StandardDocuments.E137_2, FormalName = "SET_RESPONSE_INTERFACE_APPLY_CONFIGURATION", Description = "", HelpfulName = "", PageNumber = "21")]
   public class SET_RESPONSE_INTERFACE_APPLY_CONFIGURATION : RdmPayload
   {
      public SET_RESPONSE_INTERFACE_APPLY_CONFIGURATION( IBuffer packet ) : base( packet )
      { }

      public SET_RESPONSE_INTERFACE_APPLY_CONFIGURATION() : base() { }
   }

   #endregion

   #region INTERFACE_RENEW_DHCP

   /// <summary>
   /// Same 4-byte layout as the apply-configuration request, reused here by deriving from
   /// GET_INTERFACE_LABEL.
   /// </summary>
   [E120.RdmPayloadAttribute(Constants.RDM_COMMAND_CLASS.SET, Constants.RDM_PID.INTERFACE_RENEW_DHCP, Max_PDL = (byte)4, Min_PDL = (byte)4, StandardDocument = StandardDocuments.E137_2, FormalName = "SET_INTERFACE_RENEW_DHCP", Description = "", HelpfulName = "", PageNumber = "22")]
   public class SET_INTERFACE_RENEW_DHCP : GET_INTERFACE_LABEL
   {
      /// <summary>
      /// Parsing constructor; all field access goes through the inherited GET_INTERFACE_LABEL
      /// properties.
      /// </summary>
      public SET_INTERFACE_RENEW_DHCP( IBuffer packet ) : base( packet )
      {
      }

      public SET_INTERFACE_RENEW_DHCP() : base()
      {
      }
   }

   /// <summary>
   /// Zero-length acknowledgement of the DHCP renew request.
   /// </summary>
   [E120.RdmPayloadAttribute(Constants.RDM_COMMAND_CLASS.SET_RESPONSE, Constants.RDM_PID.INTERFACE_RENEW_DHCP, Max_PDL = (byte)0, Min_PDL = (byte)0, StandardDocument = StandardDocuments.E137_2, FormalName = "SET_RESPONSE_INTERFACE_RENEW_DHCP", Description = "", HelpfulName = "", PageNumber = "22")]
   public class SET_RESPONSE_INTERFACE_RENEW_DHCP : RdmPayload
   {
      public SET_RESPONSE_INTERFACE_RENEW_DHCP( IBuffer packet ) : base( packet )
      {
      }

      public SET_RESPONSE_INTERFACE_RENEW_DHCP() : base()
      {
      }
   }

   #endregion

   #region INTERFACE_RELEASE_DHCP

   /// <summary>
   /// Shares the 4-byte layout of the renew request, and like it derives from GET_INTERFACE_LABEL.
   /// </summary>
   [E120.RdmPayloadAttribute(Constants.RDM_COMMAND_CLASS.SET, Constants.RDM_PID.INTERFACE_RELEASE_DHCP, Max_PDL = (byte)4, Min_PDL = (byte)4, StandardDocument = StandardDocuments.E137_2, FormalName = "SET_INTERFACE_RELEASE_DHCP", Description = "", HelpfulName = "", PageNumber = "22")]
   public class SET_INTERFACE_RELEASE_DHCP : GET_INTERFACE_LABEL
   {
      public SET_INTERFACE_RELEASE_DHCP( IBuffer packet ) : base( packet )
      {
      }

      public SET_INTERFACE_RELEASE_DHCP() : base()
      {
      }
   }

   /// <summary>
   /// Zero-length acknowledgement of the DHCP release request.
   /// </summary>
   [E120.RdmPayloadAttribute(Constants.RDM_COMMAND_CLASS.SET_RESPONSE, Constants.RDM_PID.INTERFACE_RELEASE_DHCP, Max_PDL = (byte)0, Min_PDL = (byte)0, StandardDocument = StandardDocuments.E137_2, FormalName = "SET_RESPONSE_INTERFACE_RELEASE_DHCP", Description = "", HelpfulName = "", PageNumber = "22")]
   public class SET_RESPONSE_INTERFACE_RELEASE_DHCP : RdmPayload
   {
      public SET_RESPONSE_INTERFACE_RELEASE_DHCP( IBuffer packet ) : base( packet )
      {
      }

      public SET_RESPONSE_INTERFACE_RELEASE_DHCP() : base()
      {
      }
   }

   #endregion

   #region IPV4_DEFAULT_ROUTE

   /// <summary>
   /// The default route GET carries no data, so its length bounds are both 0 and it has no
   /// properties.
   /// </summary>
   [E120.RdmPayloadAttribute(Constants.RDM_COMMAND_CLASS.GET, Constants.RDM_PID.IPV4_DEFAULT_ROUTE, Max_PDL = (byte)0, Min_PDL = (byte)0, StandardDocument = StandardDocuments.E137_2, FormalName = "GET_IPV4_DEFAULT_ROUTE", Description = "", HelpfulName = "", PageNumber = "25")]
   public class GET_IPV4_DEFAULT_ROUTE : RdmPayload
   {
      public GET_IPV4_DEFAULT_ROUTE( IBuffer packet ) : base( packet )
      { }

      public GET_IPV4_DEFAULT_ROUTE() : base() { }
   }

   /// <summary>
   /// The 8-byte response extends the GET_INTERFACE_LABEL layout with a 4-byte route placed after
   /// the first four bytes.
   /// </summary>
   [E120.RdmPayloadAttribute(Constants.RDM_COMMAND_CLASS.GET_RESPONSE, Constants.RDM_PID.IPV4_DEFAULT_ROUTE, Max_PDL = (byte)8, Min_PDL = (byte)8, StandardDocument = StandardDocuments.E137_2, FormalName = "GET_RESPONSE_IPV4_DEFAULT_ROUTE", Description = "", HelpfulName = "", PageNumber = "25")]
   public class GET_RESPONSE_IPV4_DEFAULT_ROUTE : GET_INTERFACE_LABEL
   {
      public GET_RESPONSE_IPV4_DEFAULT_ROUTE( IBuffer packet ) : base( packet )
      { }

      /// <summary>
      /// Builds an empty response; set the inherited fields and IPv4DefaultRoute before sending.
      /// </summary>
      public GET_RESPONSE_IPV4_DEFAULT_ROUTE() : base() { }

      /// <remarks>[IPv4 Default Route]</remarks>
      [RdmFieldAttribute( "IPv4 Default Route", ToolTip = "" )]
      public UInt32 IPv4DefaultRoute
      {
         // Reads bytes 4 to 7 as one 32-bit value. For example, with PDL 8, offsets 0 to 3 hold
         // the inherited data and 4 to 7 hold the route.
         get { return GetUInt32( 4 ); }
         // Writes the route into bytes 4 to 7, leaving the first four bytes untouched.
         set { SetUInt32( 4, value ); }
      }
   }

   /// <summary>
   /// SET sends the same 8 bytes as the GET response, so deriving from it gives the request both
   /// fields with the same offsets.
   /// </summary>
   [E120.RdmPayloadAttribute(Constants.RDM_COMMAND_CLASS.SET, Constants.RDM_PID.IPV4_DEFAULT_ROUTE, Max_PDL = (byte)8, Min_PDL = (byte)8, StandardDocument = StandardDocuments.E137_2, FormalName = "SET_IPV4_DEFAULT_ROUTE", Description = "", HelpfulName = "", PageNumber = "25")]
   public class SET_IPV4_DEFAULT_ROUTE : GET_RESPONSE_IPV4_DEFAULT_ROUTE
   {
      public SET_IPV4_DEFAULT_ROUTE( IBuffer packet ) : base( packet )
      { }

      public SET_IPV4_DEFAULT_ROUTE() : base() { }
   }

   /// <summary>
   /// Zero-length acknowledgement of the default route SET.
   /// </summary>
   [E120.RdmPayloadAttribute(Constants.RDM_COMMAND_CLASS.SET_RESPONSE, Constants.RDM_PID.IPV4_DEFAULT_ROUTE, Max_PDL = (byte)0, Min_PDL = (byte)0, StandardDocument = StandardDocuments.E137_2, FormalName = "SET_RESPONSE_IPV4_DEFAULT_ROUTE", Description = "", HelpfulName = "", PageNumber = "26")]
   public class SET_RESPONSE_IPV4_DEFAULT_ROUTE : RdmPayload
   {
      public SET_RESPONSE_IPV4_DEFAULT_ROUTE( IBuffer packet ) : base( packet )
      { }

      public SET_RESPONSE_IPV4_DEFAULT_ROUTE() : base() { }
   }

   #endregion

   #region DNS_IPV4_NAME_SERVER

   /// <summary>
   /// The GET request carries a single byte, the server index, which is why both length bounds are
   /// 1.
   /// </summary>
   [E120.RdmPayloadAttribute(Constants.RDM_COMMAND_CLASS.GET, Constants.RDM_PID.DNS_IPV4_NAME_SERVER, Max_PDL = (byte)1, Min_PDL = (byte)1, StandardDocument = StandardDocuments.E137_2, FormalName = "GET_DNS_IPV4_NAME_SERVER", Description = "", HelpfulName = "", PageNumber = "27")]
   public class GET_DNS_IPV4_NAME_SERVER : RdmPayload
   {
      public GET_DNS_IPV4_NAME_SERVER( IBuffer packet ) : base( packet )
      { }

      /// <summary>
      /// Builds an empty request; NameServerIndex should be set before the request is sent.
      /// </summary>
      public GET_DNS_IPV4_NAME_SERVER() : base() { }

      /// <summary>
      /// The index of the DNS server the get or set  command refers to. If the controller specifies a name re index/or address server that does not exist the responder shall respond with a ACK NACK REASON response
      /// code of NR_DATA_OUT_OF_RANGE.   </summary>
      /// <remarks>[Name Server Index]</remarks>
      [RdmFieldAttribute( "Name Server Index", ToolTip = "" )]
      public byte NameServerIndex
      {
         // The index is the first and only byte of the request payload.
         get { return this[ 0] ; }
         // Writing the index also sets byte 0 in every derived class, since the response and SET
         // reuse this same position.
         set { this[ 0] = value; }
      }
   }

   /// <summary>
   /// The response is the 1-byte index followed by a 4-byte address, giving the fixed length of 5;
   /// deriving from the GET keeps the index at byte 0.
   /// </summary>
   [E120.RdmPayloadAttribute(Constants.RDM_COMMAND_CLASS.GET_RESPONSE, Constants.RDM_PID.DNS_IPV4_NAME_SERVER, Max_PDL = (byte)5, Min_PDL = (byte)5, StandardDocument = StandardDocuments.E137_2, FormalName = "GET_RESPONSE_DNS_IPV4_NAME_SERVER", Description = "", HelpfulName = "", PageNumber = "27")]
   public class GET_RESPONSE_DNS_IPV4_NAME_SERVER : GET_DNS_IPV4_NAME_SERVER
   {
      public GET_RESPONSE_DNS_IPV4_NAME_SERVER( IBuffer packet ) : base( packet )
      { }

      public GET_RESPONSE_DNS_IPV4_NAME_SERVER() : base() { }

      /// <remarks>[Name Server Address]</remarks>
      [RdmFieldAttribute( "Name Server Address", ToolTip = "" )]
      public UInt32 NameServerAddress
      {
         // The address starts at offset 1, directly after the index byte, and spans bytes 1 to 4.
         get { return GetUInt32( 1 ); }
         // Writes bytes 1 to 4 only; the index at byte 0 is set separately through
         // NameServerIndex.
         set { SetUInt32( 1, value ); }
      }
   }

   /// <summary>
   /// SET uses the 5-byte index-plus-address layout of the GET response, so it inherits both
   /// properties unchanged.
   /// </summary>
   [E120.RdmPayloadAttribute(Constants.RDM_COMMAND_CLASS.SET, Constants.RDM_PID.DNS_IPV4_NAME_SERVER, Max_PDL = (byte)5, Min_PDL = (byte)5, StandardDocument = StandardDocuments.E137_2, FormalName = "SET_DNS_IPV4_NAME_SERVER", Description = "", HelpfulName = "", PageNumber = "28")]
   public class SET_DNS_IPV4_NAME_SERVER : GET_RESPONSE_DNS_IPV4_NAME_SERVER
   {
      public SET_DNS_IPV4_NAME_SERVER( IBuffer packet ) : base( packet )
      { }

      public SET_DNS_IPV4_NAME_SERVER() : base() { }
   }

   /// <summary>
   /// Zero-length acknowledgement of the name server SET.
   /// </summary>
   [E120.RdmPayloadAttribute(Constants.RDM_COMMAND_CLASS.SET_RESPONSE, Constants.RDM_PID.DNS_IPV4_NAME_SERVER, Max_PDL = (byte)0, Min_PDL = (byte)0, StandardDocument = StandardDocuments.E137_2, FormalName = "SET_RESPONSE_DNS_IPV4_NAME_SERVER", Description = "", HelpfulName = "", PageNumber = "28")]
   public class SET_RESPONSE_DNS_IPV4_NAME_SERVER : RdmPayload
   {
      public SET_RESPONSE_DNS_IPV4_NAME_SERVER( IBuffer packet ) : base( packet )
      { }

      public SET_RESPONSE_DNS_IPV4_NAME_SERVER() : base() { }
   }

   #endregion

   #region DNS_HOSTNAME

   /// <summary>
   /// The host name GET carries no data; the name comes back in GET_RESPONSE_DNS_HOSTNAME.
   /// </summary>
   [E120.RdmPayloadAttribute(Constants.RDM_COMMAND_CLASS.GET, Constants.RDM_PID.DNS_HOSTNAME, Max_PDL = (byte)0, Min_PDL = (byte)0, StandardDocument = StandardDocuments.E137_2, FormalName = "GET_DNS_HOSTNAME", Description = "", HelpfulName = "", PageNumber = "29")]
   public class GET_DNS_HOSTNAME : RdmPayload
   {
      public GET_DNS_HOSTNAME( IBuffer packet ) : base( packet )
      { }

      public GET_DNS_HOSTNAME() : base() { }
   }

   /// <summary>
   /// The length range is 1 to 63, so a response always carries at least one byte of name, and the
   /// name fills the whole payload.
   /// </summary>
   [E120.RdmPayloadAttribute(Constants.RDM_COMMAND_CLASS.GET_RESPONSE, Constants.RDM_PID.DNS_HOSTNAME, Max_PDL = (byte)63, Min_PDL = (byte)1, StandardDocument = StandardDocuments.E137_2, FormalName = "GET_RESPONSE_DNS_HOSTNAME", Description = "", HelpfulName = "", PageNumber = "29")]
   public class GET_RESPONSE_DNS_HOSTNAME : RdmPayload
   {
      public GET_RESPONSE_DNS_HOSTNAME( IBuffer packet ) : base( packet )
      { }

      /// <summary>
      /// Builds an empty response; HostName must be set before sending.
      /// </summary>
      public GET_RESPONSE_DNS_HOSTNAME() : base() { }

      /// <summary>
      /// A string identifier consisting of ASCII characters restricted to the set (A–Z) (a–z), (0–9), hyphen (-), and full
      /// stop(.), where the maximum length is 63 octets.
      /// With the exception of a trailing full stop.
      /// Hyphens and numbers are not allowed as the first or last characters of this Property. Uppercase and lowercase
      /// shall be treated in a case-sensitive manner.
      /// </summary>
      /// <remarks>[Host name]</remarks>
      [RdmFieldAttribute( "Host name", ToolTip = "" )]
      public string HostName
      {
         // Reads from offset 0 for the current PDL, so the string length follows the payload
         // length, not a terminator or length byte.
         get { return GetString( 0, this.PDL ); }
         // Passes 63 as the limit, the same value as Max_PDL in the attribute; the write starts at
         // offset 0 and is given the current PDL.
         set { SetString( 0, this.PDL, 63, value ); }
      }
   }

   /// <summary>
   /// SET carries the host name in the same layout as the GET response, so it inherits HostName
   /// unchanged.
   /// </summary>
   [E120.RdmPayloadAttribute(Constants.RDM_COMMAND_CLASS.SET, Constants.RDM_PID.DNS_HOSTNAME, Max_PDL = (byte)63, Min_PDL = (byte)1, StandardDocument = StandardDocuments.E137_2, FormalName = "SET_DNS_HOSTNAME", Description = "", HelpfulName = "", PageNumber = "30")]
   public class SET_DNS_HOSTNAME : GET_RESPONSE_DNS_HOSTNAME
   {
      public SET_DNS_HOSTNAME( IBuffer packet ) : base( packet )
      { }

      public SET_DNS_HOSTNAME() : base() { }
   }

   /// <summary>
   /// Zero-length acknowledgement of the host name SET.
   /// </summary>
   [E120.RdmPayloadAttribute(Constants.RDM_COMMAND_CLASS.SET_RESPONSE, Constants.RDM_PID.DNS_HOSTNAME, Max_PDL = (byte)0, Min_PDL = (byte)0, StandardDocument = StandardDocuments.E137_2, FormalName = "SET_RESPONSE_DNS_HOSTNAME", Description = "", HelpfulName = "", PageNumber = "30")]
   public class SET_RESPONSE_DNS_HOSTNAME : RdmPayload
   {
      public SET_RESPONSE_DNS_HOSTNAME( IBuffer packet ) : base( packet )
      { }

      public SET_RESPONSE_DNS_HOSTNAME() : base() { }
   }

   #endregion

   #region DNS_DOMAIN_NAME

   /// <summary>
   /// The domain name GET carries no data.
   /// </summary>
   [E120.RdmPayloadAttribute(Constants.RDM_COMMAND_CLASS.GET, Constants.RDM_PID.DNS_DOMAIN_NAME, Max_PDL = (byte)0, Min_PDL = (byte)0, StandardDocument = StandardDocuments.E137_2, FormalName = "GET_DNS_DOMAIN_NAME", Description = "", HelpfulName = "", PageNumber = "31")]
   public class GET_DNS_DOMAIN_NAME : RdmPayload
   {
      public GET_DNS_DOMAIN_NAME( IBuffer packet ) : base( packet )
      { }

      public GET_DNS_DOMAIN_NAME() : base() { }
   }

   /// <summary>
   /// Min_PDL 0 lets an empty domain name be a valid response, unlike the host name, whose minimum
   /// is 1; the maximum is 231.
   /// </summary>
   [E120.RdmPayloadAttribute(Constants.RDM_COMMAND_CLASS.GET_RESPONSE, Constants.RDM_PID.DNS_DOMAIN_NAME, Max_PDL = (byte)231, Min_PDL = (byte)0, StandardDocument = StandardDocuments.E137_2, FormalName = "GET_RESPONSE_DNS_DOMAIN_NAME", Description = "", HelpfulName = "", PageNumber = "31")]
   public class GET_RESPONSE_DNS_DOMAIN_NAME : RdmPayload
   {
      public GET_RESPONSE_DNS_DOMAIN_NAME( IBuffer packet ) : base( packet )
      { }

      /// <summary>
      /// Builds an empty response; leaving DomainName unset gives the empty name that Min_PDL 0
      /// allows.
      /// </summary>
      public GET_RESPONSE_DNS_DOMAIN_NAME() : base() { }

      /// <summary>
      /// A string identifier consisting of ASCII characters restricted to the set (A–Z) (a–z), (0–9), hyphen (-), and full
      /// stop (.), where the maximum length is 231.
      /// Unless the Domain name is an empty string, each full stop shall be preceded by a label of at least two characters
      /// consisting of either (A–Z) (a–z) or (0–9).
      /// With the exception of a trailing full stop.
      /// Hyphens and numbers are not allowed as the first or last characters of this Property.
      /// An empty string is valid for this Property.
      /// </summary>
      /// <remarks>[Domain name]</remarks>
      [RdmFieldAttribute( "Domain name", ToolTip = "" )]
      public string DomainName
      {
         // As with the host name, the whole payload from offset 0 up to PDL is the string, so a
         // PDL of 0 reads as an empty name.
         get { return GetString( 0, this.PDL ); }
         // Uses 231 as the limit, matching Max_PDL in the attribute; keep the two values in step
         // if either changes.
         set { SetString( 0, this.PDL, 231, value ); }
      }
   }

   /// <summary>
   /// SET reuses the response's layout and length range of 0 to 231, so an empty domain name can
   /// also be sent.
   /// </summary>
   [E120.RdmPayloadAttribute(Constants.RDM_COMMAND_CLASS.SET, Constants.RDM_PID.DNS_DOMAIN_NAME, Max_PDL = (byte)231, Min_PDL = (byte)0, StandardDocument = StandardDocuments.E137_2, FormalName = "SET_DNS_DOMAIN_NAME", Description = "", HelpfulName = "", PageNumber = "31")]
   public class SET_DNS_DOMAIN_NAME : GET_RESPONSE_DNS_DOMAIN_NAME
   {
      public SET_DNS_DOMAIN_NAME( IBuffer packet ) : base( packet )
      { }

      public SET_DNS_DOMAIN_NAME() : base() { }
   }

   /// <summary>
   /// Zero-length acknowledgement of the domain name SET.
   /// </summary>
   [E120.RdmPayloadAttribute(Constants.RDM_COMMAND_CLASS.SET_RESPONSE, Constants.RDM_PID.DNS_DOMAIN_NAME, Max_PDL = (byte)0, Min_PDL = (byte)0, StandardDocument = StandardDocuments.E137_2, FormalName = "SET_RESPONSE_DNS_DOMAIN_NAME", Description = "", HelpfulName = "", PageNumber = "32")]
   public class SET_RESPONSE_DNS_DOMAIN_NAME : RdmPayload
   {
      public SET_RESPONSE_DNS_DOMAIN_NAME( IBuffer packet ) : base( packet )
      { }

      public SET_RESPONSE_DNS_DOMAIN_NAME() : base() { }
   }

   #endregion
}
