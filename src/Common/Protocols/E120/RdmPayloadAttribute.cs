namespace QuataNex.Common.Protocols.E120
{
    using System;
    using static Constants;

    /// <summary>
    /// Defines a generic RDM payload that could accomodate multiple PID values
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class RdmPayloadAttribute : RdmAckPayloadAttribute
    {

        public byte CommandClass { get; private set; }
        public ushort PID { get; private set; }

        /// <summary>
        /// All devices of a series must respond to either Get or Set of this method
        /// </summary>
        public bool IsRequired { get; set; }

        /// <summary>
        /// Both constructors store the command class and PID as raw numbers, so any value is
        /// accepted, including ones not defined in the enums.
        /// </summary>
        public RdmPayloadAttribute(RDM_COMMAND_CLASS CommandClass, RDM_PID PID)
        {
            this.CommandClass = (byte)CommandClass;
            this.PID = (ushort)PID;
        }

        public RdmPayloadAttribute(byte CommandClass, ushort PID)
        {
            this.CommandClass = CommandClass;
            this.PID = PID;
        }

        /// <summary>
        /// Gives the formal name, document, page and PID in four-digit hex. For example, PID 0x60
        /// shows as "PID:0060".
        /// </summary>
        public override string ToString() => String.Format("{0}; Document: {1}; Page: {2}; PID:{3:x4}.", FormalName, StandardDocumentString, PageNumber, this.PID);
    }

    public class RdmUnknownPayload : RdmPayloadAttribute
    {
        public RdmUnknownPayload(byte CommandClass, ushort PID)
            : base(CommandClass, PID)
        {
        }

        /// <summary>
        /// This override writes the PID in decimal, unlike the hex used by the base class.
        /// </summary>
        public override string ToString() => String.Format("PID:{0}. This payload has not been defined in TORVATIA.", PID);
    }
}
