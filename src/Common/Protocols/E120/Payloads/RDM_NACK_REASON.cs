namespace QuataNex.Common.Protocols.E120.Payloads
{
   /// <summary>
   /// This is a ANSI E1.20 - 2010 Message Handler Class.
   /// This message is documented in section 6.2.6.2 of that document, and tagged as E120 for reference purposes in this code base.
   /// </summary>
   [E120.RdmAckPayloadAttribute( Description = "Responder could not acknowledge a message.", 
      FormalName = "NACK_REASON", HelpfulName = "Negative Acknowledgement", Max_PDL = 2, Min_PDL = 2, PageNumber = "27" )]
   public class RDM_NACK_REASON : RdmPayload
   {
      /// <summary>
      /// Builds the payload over an existing packet buffer, so fields read from that buffer.
      /// </summary>
      public RDM_NACK_REASON( IBuffer packet ) : base( packet )
      { }

      /// <summary>
      /// Allocates the fixed 2-byte payload that holds the reason code.
      /// </summary>
      public RDM_NACK_REASON() : base( 2 ) { }

      /// <summary> Creates a new RdmPayload. </summary>
      public RDM_NACK_REASON( Constants.RDM_COMMAND_CLASS commandClass, Constants.RDM_PID pid, Constants.RDM_NACK_REASONS reason )
         : this( (byte)commandClass, (ushort)pid, reason )
      { }

      /// <summary> Creates a new RdmPayload. </summary>
      public RDM_NACK_REASON( byte commandClass, ushort pid, Constants.RDM_NACK_REASONS reasonCode )
         : this( commandClass, pid, (ushort)reasonCode )
      { }

      /// <summary> Creates a new RdmPayload. </summary>
      public RDM_NACK_REASON( byte commandClass, ushort pid, ushort reasonCode )
         : this()
      {
         // The reason code is the only payload field; the command class and PID are set on the
         // message header.
         this.ReasonCode   = reasonCode;
         this.CommandClass = commandClass;
         this.PID          = pid;
      }

      #region Properties
      /// <summary>Reason for the negative acknowledgement.</summary>
      /// <remarks>[REASON_CODE]</remarks>
      public ushort ReasonCode
      {
         get { return this.GetUInt16( 0 ); }
         set { this.SetUInt16( 0, value ); }
      }

      /// <summary>Reason for the negative acknowledgement.</summary>
      /// <remarks>[REASON_CODE]</remarks>
      [RdmFieldAttribute( "Reason Code", ToolTip = "" )]
      public Constants.RDM_NACK_REASONS Reason
      {
         // The raw ushort is cast directly to the enum, so a code with no named member comes
         // through as a bare number.
         get { return (Constants.RDM_NACK_REASONS)this.ReasonCode; }
         set { this.ReasonCode = (ushort)value; }
      }
      #endregion
   }
}
