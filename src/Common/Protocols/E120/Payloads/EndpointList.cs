using System;
using System.Collections.Generic;
using System.Linq;

namespace QuataNex.Common.Protocols.E120.Payloads
{
   #region GET_ENDPOINT_LIST

   [E120.RdmPayloadAttribute(Constants.RDM_COMMAND_CLASS.GET, Constants.RDM_PID.ENDPOINT_LIST, Max_PDL = (byte)0, Min_PDL = (byte)0, StandardDocument = StandardDocuments.E137_7, FormalName = "GET_ENDPOINT_LIST", Description = "", HelpfulName = "", PageNumber = "20")]
   public class GET_ENDPOINT_LIST : RdmPayload
   {
      public GET_ENDPOINT_LIST( IBuffer packet ) 
         : base( packet )
      { }

      public GET_ENDPOINT_LIST() 
         : base() { }
   }

   /// <summary>
   /// The first packet holds a four-byte list change number followed by 3-byte entries; overflow
   /// packets hold entries only.
   /// </summary>
   [E120.RdmPayloadAttribute(Constants.RDM_COMMAND_CLASS.GET_RESPONSE, Constants.RDM_PID.ENDPOINT_LIST, Max_PDL = (byte)229, Min_PDL = (byte)3, StandardDocument = StandardDocuments.E137_7, FormalName = "GET_RESPONSE_ENDPOINT_LIST", Description = "", HelpfulName = "", PageNumber = "20")]
   public class GET_RESPONSE_ENDPOINT_LIST : RdmPayload
   {
      /// <summary>
      /// Determines if this is the first packet in a sequence that returns the whole
      /// endpoint list.
      /// </summary>
      public bool IsFirstInSequence { get; set; } = true;

      /// <summary> Gets the number of bytes to skip to the packet data. </summary>
      private uint HeaderOffset => ((this.IsFirstInSequence) ? (uint)4 : (uint)0);

      /// <summary>
      /// The first-in-sequence flag defaults to true, so a packet parsed from an overflow buffer
      /// must have it cleared before its fields are read.
      /// </summary>
      public GET_RESPONSE_ENDPOINT_LIST( IBuffer packet ) 
         : base( packet )
      { }

      public GET_RESPONSE_ENDPOINT_LIST() 
         : base() { }

      /// <summary>Creates a new RdmPayload. </summary>
      /// <param name="isFirst"></param>
      /// <param name="endpointCount"></param>
      public GET_RESPONSE_ENDPOINT_LIST( bool isFirst, byte endpointCount )
         : base( (byte)((isFirst ? 4 : 0) + (endpointCount * 3) ) )
      {
         // The flag is set before the checks because the second check depends on it.
         this.IsFirstInSequence = isFirst;
         // The PDL is a byte cast of 4 + count × 3, computed in the base call before these checks
         // run. A first packet with 76 entries gives 232, which exceeds the 229 maximum.
         if ( endpointCount > 76 ) throw new ArgumentOutOfRangeException( "Endpoint count is too large." );
         // 75 entries with the header make 4 + 225 = 229, exactly Max_PDL. An overflow packet can
         // hold 76 entries, 228 bytes.
         if ( IsFirstInSequence && endpointCount > 75 ) throw new ArgumentOutOfRangeException( "Endpoint count is too large for the first packet in this sequence." );
      }

      /// <summary>
      /// In the case where the size of the ENDPOINT LIST exceeds the work required to handle a request (i.e., creation of the
      /// maximum size packet response) the responder shall continue to send overflow response packets until all the endpoint
      /// IDs have been reported,
      /// </summary>
      /// <remarks>[List Change Number]</remarks>
      [RdmFieldAttribute( "List Change Number", ToolTip = "" )]
      public UInt32 ListChangeNumber
      {
         get
         {
            // Only the first packet carries this number, so reading it from an overflow packet
            // throws instead of returning entry bytes.
            if ( !IsFirstInSequence ) throw new Exception( "Can not get List Change Number from ACK_OVERFLOW." );
            return this.GetUInt32( 0 );
         }
         set
         {
            if ( !IsFirstInSequence ) throw new Exception( "Can not set List Change Number in an ACK_OVERFLOW packet." );
            this.SetUInt32( 0, value );
         }
      }

      /// <summary>
      /// Endpoint Data = (Endpoint ID + Physical Type)
      /// The total number of unique Endpoint IDs
      /// </summary>
      /// <remarks>[Endpoint Data]</remarks>
      [RdmFieldAttribute( "Endpoint Data" ),
      RdmListFieldAttribute( typeof( Tuple<UInt16, byte> ) )]
      public IProperty<Tuple<UInt16, byte>> EndpointData
      {
         get
         {
            return new IProperty<Tuple<UInt16, byte>>(
               ( uint index ) =>
               {
                  // Each entry is a two-byte endpoint ID followed by a one-byte physical type.
                  // Index 1 in a first packet reads the ID at bytes 7 and 8 and the type at byte
                  // 9.
                  return new Tuple<UInt16, byte>(
                     this.GetUInt16( (index * 3) + this.HeaderOffset ),
                     this[(index * 3) + 2 + this.HeaderOffset] );
               },
               ( uint index, Tuple<UInt16, byte> v ) =>
               {
                  this.SetUInt16( (index * 3) + this.HeaderOffset, v.Item1 );
                  this[(index * 3) + 2 + this.HeaderOffset] = v.Item2;
               },
               ( uint index ) =>
               {
                  return ( (this.PDL - this.HeaderOffset) / 3 ) > index;
               } );
         }
      }
   }

   #endregion

   #region GET_ENDPOINT_LIST_CHANGE

   [E120.RdmPayloadAttribute(Constants.RDM_COMMAND_CLASS.GET, Constants.RDM_PID.ENDPOINT_LIST_CHANGE, Max_PDL = (byte)0, Min_PDL = (byte)0, StandardDocument = StandardDocuments.E137_7, FormalName = "GET_ENDPOINT_LIST_CHANGE", Description = "", HelpfulName = "", PageNumber = "14")]
   public class GET_ENDPOINT_LIST_CHANGE : RdmPayload
   {
      public GET_ENDPOINT_LIST_CHANGE( IBuffer packet ) : base( packet )
      { }

      public GET_ENDPOINT_LIST_CHANGE() : base() { }
   }

   [E120.RdmPayloadAttribute(Constants.RDM_COMMAND_CLASS.GET_RESPONSE, Constants.RDM_PID.ENDPOINT_LIST_CHANGE, Max_PDL = (byte)4, Min_PDL = (byte)4, StandardDocument = StandardDocuments.E137_7, FormalName = "GET_RESPONSE_ENDPOINT_LIST_CHANGE", Description = "", HelpfulName = "", PageNumber = "14")]
   public class GET_RESPONSE_ENDPOINT_LIST_CHANGE : RdmPayload
   {
      public GET_RESPONSE_ENDPOINT_LIST_CHANGE( IBuffer packet ) : base( packet )
      { }

      public GET_RESPONSE_ENDPOINT_LIST_CHANGE() : base() { }

      /// <summary>Creates a new RdmPayload. </summary>
      /// <param name="listChangeNumber"></param>
      public GET_RESPONSE_ENDPOINT_LIST_CHANGE( UInt32 listChangeNumber )
      {
         // This calls the base parameterless constructor, so the payload it gives has to be large
         // enough for the four-byte write.
         this.ListChangeNumber = listChangeNumber;
      }

      /// <summary>
      /// This is a 32-bit incrementing count that uniquely numbers each change to Endpoint list of the corresponding
      /// device.
      /// Implementation-wise, it is highly recommended that the value be equal to the count of changes since device
      /// power up.
      /// Should the count reach 2^32-1, the controller expects it to roll over to zero on the next change.
      /// The responder is required to increment the List Change Number even if none of its data changes,
      /// e.g., it has moved from physical location to physical location.
      /// </summary>
      /// <remarks>[List Change Number]</remarks>
      [RdmFieldAttribute( "List Change Number", ToolTip = "" )]
      public UInt32 ListChangeNumber
      {
         get { return this.GetUInt32( 0 ); }
         set { this.SetUInt32( 0, value ); }
      }
   }

   #endregion

   #region IDENTIFY_ENDPOINT

   [E120.RdmPayloadAttribute(Constants.RDM_COMMAND_CLASS.GET, Constants.RDM_PID.IDENTIFY_ENDPOINT, Max_PDL = (byte)2, Min_PDL = (byte)2, StandardDocument = StandardDocuments.E137_7, FormalName = "GET_IDENTIFY_ENDPOINT", Description = "", HelpfulName = "", PageNumber = "22")]
   public class GET_IDENTIFY_ENDPOINT : RdmPayload
   {
      public GET_IDENTIFY_ENDPOINT( IBuffer packet ) : base( packet )
      { }

      public GET_IDENTIFY_ENDPOINT() : base() { }

      /// <summary>identifies the endpoint in the responder.</summary>
      /// <remarks>[Endpoint ID]</remarks>
      [RdmFieldAttribute( "Endpoint Id", ToolTip = "" )]
      public UInt16 EndpointId
      {
         // The two-byte endpoint ID at byte 0 is shared by every endpoint payload that derives
         // from this class.
         get { return this.GetUInt16( 0 ); }
         set { this.SetUInt16( 0, value ); }
      }
   }

   [E120.RdmPayloadAttribute(Constants.RDM_COMMAND_CLASS.GET_RESPONSE, Constants.RDM_PID.IDENTIFY_ENDPOINT, Max_PDL = (byte)3, Min_PDL = (byte)3, StandardDocument = StandardDocuments.E137_7, FormalName = "GET_RESPONSE_IDENTIFY_ENDPOINT", Description = "", HelpfulName = "", PageNumber = "22")]
   public class GET_RESPONSE_IDENTIFY_ENDPOINT : GET_IDENTIFY_ENDPOINT
   {
      public GET_RESPONSE_IDENTIFY_ENDPOINT( IBuffer packet ) : base( packet )
      { }

      public GET_RESPONSE_IDENTIFY_ENDPOINT() : base() { }

      /// <summary>A one byte state that corresponds to the Identify properties of the device.</summary>
      /// <remarks>[Identify State]</remarks>
      [RdmFieldAttribute( "Identify State", ToolTip = "" )]
      public byte IndentifyState
      {
         // Byte 2 follows the inherited endpoint ID.
         get { return this[2] ; }
         set { this[2] = value; }
      }
   }

   [E120.RdmPayloadAttribute(Constants.RDM_COMMAND_CLASS.SET, Constants.RDM_PID.IDENTIFY_ENDPOINT, Max_PDL = (byte)3, Min_PDL = (byte)3, StandardDocument = StandardDocuments.E137_7, FormalName = "SET_IDENTIFY_ENDPOINT", Description = "", HelpfulName = "", PageNumber = "22")]
   public class SET_IDENTIFY_ENDPOINT : GET_RESPONSE_IDENTIFY_ENDPOINT
   {
      public SET_IDENTIFY_ENDPOINT( IBuffer packet ) : base( packet )
      { }

      public SET_IDENTIFY_ENDPOINT() : base() { }
   }

   /// <summary>
   /// The acknowledgement echoes only the 2-byte endpoint ID.
   /// </summary>
   [E120.RdmPayloadAttribute(Constants.RDM_COMMAND_CLASS.SET_RESPONSE, Constants.RDM_PID.IDENTIFY_ENDPOINT, Max_PDL = (byte)2, Min_PDL = (byte)2, StandardDocument = StandardDocuments.E137_7, FormalName = "SET_RESPONSE_IDENTIFY_ENDPOINT", Description = "", HelpfulName = "", PageNumber = "22")]
   public class SET_RESPONSE_IDENTIFY_ENDPOINT : GET_IDENTIFY_ENDPOINT
   {
      public SET_RESPONSE_IDENTIFY_ENDPOINT( IBuffer packet ) : base( packet )
      { }

      public SET_RESPONSE_IDENTIFY_ENDPOINT() : base() { }
   }

   #endregion

   #region ENDPOINT_TO_UNIVERSE

   /// <summary>
   /// The request carries only the endpoint ID, the same layout as the identify request.
   /// </summary>
   [E120.RdmPayloadAttribute(Constants.RDM_COMMAND_CLASS.GET, Constants.RDM_PID.ENDPOINT_TO_UNIVERSE, Max_PDL = (byte)2, Min_PDL = (byte)2, StandardDocument = StandardDocuments.E137_7, FormalName = "GET_ENDPOINT_TO_UNIVERSE", Description = "", HelpfulName = "", PageNumber = "23")]
   public class GET_ENDPOINT_TO_UNIVERSE : GET_IDENTIFY_ENDPOINT
   {
      public GET_ENDPOINT_TO_UNIVERSE( IBuffer packet ) : base( packet )
      { }

      public GET_ENDPOINT_TO_UNIVERSE() : base() { }
   }

   /// <summary>
   /// Extends the two-byte endpoint ID with a two-byte universe, 4 bytes in all; zero means the
   /// endpoint is not mapped to a universe.
   /// </summary>
   [E120.RdmPayloadAttribute(Constants.RDM_COMMAND_CLASS.GET_RESPONSE, Constants.RDM_PID.ENDPOINT_TO_UNIVERSE, Max_PDL = (byte)4, Min_PDL = (byte)4, StandardDocument = StandardDocuments.E137_7, FormalName = "GET_RESPONSE_ENDPOINT_TO_UNIVERSE", Description = "", HelpfulName = "", PageNumber = "24")]
   public class GET_RESPONSE_ENDPOINT_TO_UNIVERSE : GET_IDENTIFY_ENDPOINT
   {
      public GET_RESPONSE_ENDPOINT_TO_UNIVERSE( IBuffer packet ) : base( packet )
      { }

      public GET_RESPONSE_ENDPOINT_TO_UNIVERSE() : base() { }

      /// <summary>
      /// This an ANSI E1.11 compliant DMX Universe number assigned to the endpoint.
      /// When the receiver is physically power cycled or logically reset to factory defaults, the Responder must return the
      /// Endpoint to DMX Universe Mapping to factory default mapping.
      /// - When a non-zero, valid DMX Universe is returned for the Endpoint number, the Responder is mapping that
      /// Endpoint to a DMX Universe.
      /// - When a zero is returned for the Universe number, the Responder is not mapping that Endpoint number to a
      /// DMX Universe.
      /// </summary>
      /// <remarks>[Universe]</remarks>
      [RdmFieldAttribute( "Universe", ToolTip = "" )]
      public UInt16 Universe
      {
         // The offset of 2 follows the inherited endpoint ID.
         get { return this.GetUInt16( 2 ); }
         set { this.SetUInt16( 2, value ); }
      }
   }

   [E120.RdmPayloadAttribute(Constants.RDM_COMMAND_CLASS.SET, Constants.RDM_PID.ENDPOINT_TO_UNIVERSE, Max_PDL = (byte)4, Min_PDL = (byte)4, StandardDocument = StandardDocuments.E137_7, FormalName = "SET_ENDPOINT_TO_UNIVERSE", Description = "", HelpfulName = "", PageNumber = "24")]
   public class SET_ENDPOINT_TO_UNIVERSE : GET_RESPONSE_ENDPOINT_TO_UNIVERSE
   {
      public SET_ENDPOINT_TO_UNIVERSE( IBuffer packet ) : base( packet )
      { }

      public SET_ENDPOINT_TO_UNIVERSE() : base() { }
   }

   /// <summary>
   /// The acknowledgement echoes only the endpoint ID.
   /// </summary>
   [E120.RdmPayloadAttribute(Constants.RDM_COMMAND_CLASS.SET_RESPONSE, Constants.RDM_PID.ENDPOINT_TO_UNIVERSE, Max_PDL = (byte)2, Min_PDL = (byte)2, StandardDocument = StandardDocuments.E137_7, FormalName = "SET_RESPONSE_ENDPOINT_TO_UNIVERSE", Description = "", HelpfulName = "", PageNumber = "24")]
   public class SET_RESPONSE_ENDPOINT_TO_UNIVERSE : GET_IDENTIFY_ENDPOINT
   {
      public SET_RESPONSE_ENDPOINT_TO_UNIVERSE( IBuffer packet ) : base( packet )
      { }

      public SET_RESPONSE_ENDPOINT_TO_UNIVERSE() : base() { }
   }

   #endregion

   #region ENDPOINT_MODE

   /// <summary>
   /// The mode request reuses the two-byte endpoint ID layout.
   /// </summary>
   [E120.RdmPayloadAttribute(Constants.RDM_COMMAND_CLASS.GET, Constants.RDM_PID.ENDPOINT_MODE, Max_PDL = (byte)2, Min_PDL = (byte)2, StandardDocument = StandardDocuments.E137_7, FormalName = "GET_ENDPOINT_MODE", Description = "", HelpfulName = "", PageNumber = "19")]
   public class GET_ENDPOINT_MODE : GET_IDENTIFY_ENDPOINT
   {
      public GET_ENDPOINT_MODE( IBuffer packet ) : base( packet )
      { }

      public GET_ENDPOINT_MODE() : base() { }
   }

   #endregion
}
