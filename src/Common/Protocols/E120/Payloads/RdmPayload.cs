/*
 * Wraps one RDM parameter message in a buffer laid out as a 4-byte header (command class,
 * big-endian PID, PDL) followed by the parameter data. Subclasses carry an RdmPayloadAttribute
 * giving command class, PID and PDL limits. The constructors size the buffer from that attribute
 * through ReSetPayload, and the offset-adjusted accessors let subclasses address data from 0. A
 * static registry built by reflection maps each (command class, PID) pair to its type and
 * attribute, and the factory methods, GetAttribute and IsLegalLength all consult it.
 */
namespace QuataNex.Common.Protocols.E120.Payloads
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using QuataNex.Common.Ethernet;

    /// <summary>
    /// Class that represents the Responder Data Message. Can represent a request or response.
    /// 
    /// Holds the PDL (Length of Message), Command Class and PID properties.
    /// 
    /// </summary>
    public class RdmPayload : IBufferINotify
    {
        /// <summary>
        /// Number of header bytes before the parameter data. Every payload-relative accessor adds
        /// this, so payload index 0 is buffer byte 4.
        /// </summary>
        public const uint RDM_PAYLOAD_HEADER_SIZE = 4;

        /// <summary>
        /// Sets up an RDM Payload packet from a byte array.
        /// E.g. Data from the socket
        /// </summary>
        /// <param name="packet">Byte Array of message</param>
        public RdmPayload(IBuffer packet) : base(packet)
        {

        }

        /// <summary>
        /// Create a new blank RDM Payload, with a buffer size of a set payload size
        /// </summary>
        /// <param name="payloadSize">Payload size in bytes</param>
        /// <exception cref="ArgumentException">Thrown if payload size is greater than 231</exception>
        public RdmPayload(byte payloadSize)
        {
            ReSetPayload(payloadSize);
        }

        /// <summary>
        /// Creates a new RDM payload with a specific payload. Sets all the relevant headers.
        /// </summary>
        /// <param name="CommandClass">The Command Class of the message</param>
        /// <param name="PID">The PID of the message</param>
        /// <param name="payload">The payload attached to the end of the message</param>
        public RdmPayload(Constants.RDM_COMMAND_CLASS CommandClass, Constants.RDM_PID PID, params byte[] payload) : this((byte)(payload?.Length ?? 0))
        {
            // For a null array the chained constructor has already run with length 0, so this
            // check throws only afterwards. The header written by ReSetPayload is then overwritten
            // with the given class, PID and length before the bytes are copied.
            if (payload == null)
            {
                throw new ArgumentNullException();
            }
            this.CommandClass = (byte)CommandClass;
            this.PID = (ushort)PID;
            this.PDL = (byte)payload.Length;
            for (uint i = 0; i < payload.Length; i++)
            {
                this[i] = payload[i];
            }
        }

        /// <summary>
        /// Sizes the payload to the attribute's Max_PDL, so fixed-length subclasses get their full
        /// buffer and zero-length ones get only the header.
        /// </summary>
        public RdmPayload()
        {
            RdmPayloadAttribute attribute = GetAttribute;
            ReSetPayload(attribute?.Max_PDL ?? 0);
        }

        /// <summary>
        /// Sets a buffer of header plus PayloadSize bytes and rewrites all three header fields from
        /// the attribute; sizes above the maximum parameter data length throw ArgumentException.
        /// Subclass constructors that resize write their own fields afterwards.
        /// </summary>
        public void ReSetPayload(byte PayloadSize)
        {
            if (PayloadSize > Constants.RDM_MAX_PARAMETER_DATA_LENGTH)
            {
                throw new ArgumentException("Payload over sized");
            }
            this.SetBuffer(RDM_PAYLOAD_HEADER_SIZE + PayloadSize);
            this.CommandClass = GetAttribute.CommandClass;
            this.PID = GetAttribute.PID;
            this.PDL = PayloadSize;
        }

        #region Properties

        public byte CommandClass
        {
            get { return base[0]; }
            protected set { base[0] = value; }
        }

        /// <summary>
        /// Header bytes 1–2 in big-endian order; for example, bytes 00 20 give 0x0020.
        /// </summary>
        public ushort PID
        {
            get { return base.GetUInt16(1, true); }
            protected set { base.SetUInt16(1, value, true); }
        }

        /// <summary>
        /// Header byte 3. The private setter means only ReSetPayload and the byte-array constructor
        /// change it.
        /// </summary>
        public byte PDL
        {
            get { return base[3]; }
            private set { base[3] = value; }
        }

        /// <summary>
        /// Returns PDL bytes starting after the header, so a PDL smaller than the buffer hides any
        /// trailing bytes.
        /// </summary>
        public IBuffer ParameterData
        {
            get { return base.GetArray(RDM_PAYLOAD_HEADER_SIZE, this.PDL); }
        }

        /// <summary>
        /// Resolves in order: the runtime type's own attribute, then the registry entry for the
        /// header's command class and PID, then a new RdmUnknownPayload whose Min and Max PDL both
        /// equal the current PDL. The fallback is rebuilt on every call.
        /// </summary>
        public RdmPayloadAttribute GetAttribute
        {
            get
            {
                var attribute = GetType().GetTypeInfo().GetCustomAttribute<RdmPayloadAttribute>();
                if (attribute == null)
                {
                    attribute = GetPayloadAttribute(this.CommandClass, this.PID);
                    if (attribute == null)
                    {
                        //new RDM Command that hasn't been built yet
                        attribute = new RdmUnknownPayload(this.CommandClass, this.PID);
                        attribute.Min_PDL = this.PDL;
                        attribute.Max_PDL = this.PDL;
                        attribute.FormalName = $"Unrecognised PID {this.PID}";
                    }

                }
                return attribute;
            }
        }

        #endregion

        #region RDM Payloads Inner Data Functions

        /// <summary>
        /// Payload-relative indexer: i is offset past the header, so this[2] is buffer byte 6.
        /// </summary>
        public byte this[uint i]
        {
            get { return base[RDM_PAYLOAD_HEADER_SIZE + i]; }
            set { base[RDM_PAYLOAD_HEADER_SIZE + i] = value; }
        }

        /// <summary>
        /// These members hide the base versions rather than override them, so calls through a
        /// base-typed reference skip the header offset.
        /// </summary>
        public new ushort GetUInt16(uint position, bool BigEndian = true)
        {
            return base.GetUInt16(RDM_PAYLOAD_HEADER_SIZE + position, BigEndian);
        }

        public new void SetUInt16(uint position, ushort value, bool BigEndian = true)
        {
            base.SetUInt16(RDM_PAYLOAD_HEADER_SIZE + position, value, BigEndian);
        }

        public new short GetSInt16(uint position, bool BigEndian = true)
        {
            return base.GetSInt16(RDM_PAYLOAD_HEADER_SIZE + position, BigEndian);
        }

        public new void SetSInt16(uint position, short value, bool BigEndian = true)
        {
            base.SetSInt16(RDM_PAYLOAD_HEADER_SIZE + position, value, BigEndian);
        }

        public new uint GetUInt32(uint position, bool BigEndian = true)
        {
            return base.GetUInt32(RDM_PAYLOAD_HEADER_SIZE + position, BigEndian);
        }

        public new void SetUInt32(uint position, uint value, bool BigEndian = true)
        {
            base.SetUInt32(RDM_PAYLOAD_HEADER_SIZE + position, value, BigEndian);
        }

        public new IBuffer GetArray(uint position, uint length)
        {
            return base.GetArray(RDM_PAYLOAD_HEADER_SIZE + position, length);
        }

        public new void SetArray(uint position, byte[] array, uint length)
        {
            base.SetArray(RDM_PAYLOAD_HEADER_SIZE + position, array, length);
        }

        /// <summary>
        /// Returns null if any byte has bit 7 set or is a nonzero control character below 32. Zero
        /// bytes pass the check.
        /// </summary>
        public string GetString(uint position, uint length)
        {
            var bytes = new IBuffer(this, RDM_PAYLOAD_HEADER_SIZE + position, length).ToArray();
            foreach (var b in bytes)
            {
                if ((b & 0b1000_0000) == 0b1000_0000) //If Bit 7 is 1 then message is illegal
                { return null; }
                else if (b != 0 && b < 32)
                { return null; }
            }

            return Helper.CharArrayToStr(bytes);
        }

        public string GetString(uint position, int length)
        {
            return GetString(position, (uint)length);
        }

        /// <summary>
        /// Only shifts position past the header; the available and maximum lengths go to the base
        /// method unchanged.
        /// </summary>
        public void SetString(uint position, int avilableLength, int MaxLength, string str)
        {
            base.SetString(position + RDM_PAYLOAD_HEADER_SIZE, avilableLength, MaxLength, str);
        }
        #endregion

        #region Static Functions

        /// <summary>
        /// Scans the assembly that defines PayloadFactory for classes in this namespace that carry
        /// RdmPayloadAttribute, and records the type and attribute under the same key. A second
        /// class claiming the same (command class, PID) makes Dictionary.Add throw, which fails
        /// type initialization.
        /// </summary>
        static RdmPayload()
        {
            RdmTypes = new Dictionary<(byte Command_Class, ushort PID), Type>();
            RdmAttributes = new Dictionary<(byte Command_Class, ushort PID), RdmPayloadAttribute>();
            var Asm = typeof(PayloadFactory).GetTypeInfo().Assembly;
            foreach (var item in Asm.DefinedTypes.Where(t => t.IsClass && t.Namespace == "QuataNex.Common.Protocols.E120.Payloads"))
            {
                var att = item.GetCustomAttribute(typeof(RdmPayloadAttribute)) as RdmPayloadAttribute;
                if (att != null)
                {
                    RdmTypes.Add((att.CommandClass, att.PID), item.AsType());
                    RdmAttributes.Add((att.CommandClass, att.PID), att);
                }
            }
        }

        /// <summary>
        /// Filled once by the static constructor; both dictionaries receive the same keys.
        /// </summary>
        internal static Dictionary<(byte CommandClass, ushort PID), Type> RdmTypes { get; }
        internal static Dictionary<(byte Command_Class, ushort PID), RdmPayloadAttribute> RdmAttributes { get; }

        public static Type GetPayloadType(byte commandClass, ushort pid)
        {
            if (RdmTypes.TryGetValue((commandClass, pid), out var t))
            { return t; }
            return null;
        }

        /// <summary>
        /// Builds an empty payload of the registered type through its parameterless constructor, or
        /// returns null for an unregistered pair.
        /// </summary>
        public static RdmPayload GetPayload(byte commandClass, ushort pid)
        {
            var payloadType = GetPayloadType(commandClass, pid);
            if (payloadType != null)
            { return (RdmPayload)Activator.CreateInstance(payloadType); }
            return null;
        }

        /// <summary>
        /// Does the same lookup but constructs through a constructor that takes the received
        /// buffer.
        /// </summary>
        public static RdmPayload GetPayload(byte commandClass, ushort pid, IBuffer message)
        {
            var payloadType = GetPayloadType(commandClass, pid);
            if (payloadType != null)
            { return (RdmPayload)Activator.CreateInstance(payloadType, message); }
            return null;
        }

        public static RdmPayloadAttribute GetPayloadAttribute(byte commandClass, ushort pid)
        {
            if (RdmAttributes.TryGetValue((commandClass, pid), out var t))
            { return t; }
            return null;
        }

        /// <summary>
        /// Has no fallback: for an unregistered pair GetPayloadAttribute returns null, and reading
        /// Description then throws NullReferenceException.
        /// </summary>
        public static string GetPayloadDescription(byte commandClass, ushort pid)
        {
            return GetPayloadAttribute(commandClass, pid).Description;
        }

        /// <summary>
        /// Falls back to a hex label; for example, class 0x21 and PID 0x1000 give "CC:0x21
        /// PID:0x1000".
        /// </summary>
        public static string GetPayloadName(byte commandClass, ushort pid)
        {
            return GetPayloadAttribute(commandClass, pid)?.FormalName ?? $"CC:0x{commandClass:x2} PID:0x{pid:x4}";
        }

        public static string GetPayloadEnum(ushort pid)
        {
            try
            {
                var name = Enum.GetName(typeof(Constants.RDM_PID), pid);
                // Enum.GetName returns null for an undefined value, and throwing sends that case
                // to the range classification. For example, 0x8123 gives "Manufacturer Specific
                // PID: 0x8123".
                if (string.IsNullOrWhiteSpace(name)) { throw new Exception("PID not found"); }
                return name;
            }
            catch (Exception)
            {
                if (pid >= 0x8000 && pid <= 0xFFDF)
                { return $"Manufacturer Specific PID: 0x{pid:X4}"; }
                else if (pid >= 0x7FE0 && pid <= 0x7FFF)
                { return $"Unknown ESTA PID: 0x{pid:X4}"; }
                else if (pid >= 0xFFE0 && pid <= 0xFFFF)
                { return $"Unknown ESTA PID: 0x{pid:X4}"; }
                else
                { return $"Unknown PID: 0x{pid:X4}"; }
            }
        }

        /// <summary>
        /// Returns false with a warning when PDL exceeds the maximum, checks Min_PDL to Max_PDL for
        /// registered pairs, and returns true with a warning for unregistered ones.
        /// </summary>
        public static bool IsLegalLength(RdmPayload payload)
        {
            if (payload.PDL > Constants.RDM_MAX_PARAMETER_DATA_LENGTH)
            {
                Logging.MainApplicationLog.Warn($"PDL is too large: PID: 0x{payload.PID:X4} CC: 0x{payload.CommandClass:X2}.");
            }
            else if (RdmAttributes.TryGetValue((payload.CommandClass, payload.PID), out var att))
            {
                return payload.PDL >= att.Min_PDL && payload.PDL <= att.Max_PDL;
            }
            else
            {
                Logging.MainApplicationLog.Warn($"Unknown RDM Payload revived PID: 0x{ payload.PID.ToString("X4")} CC: 0x{payload.CommandClass.ToString("X2")}.");
                return true;
            }
            // Reached only from the oversize branch.
            return false;
        }

        #endregion

        #region ToString and its supporting functions
        /// <summary>
        /// Starts from the attribute and the raw buffer text, then appends one tab-indented line
        /// per property marked RdmFieldAttribute (showing its DisplayString) or
        /// RdmListFieldAttribute (showing the property name). Type.GetProperties returns properties
        /// in no guaranteed order.
        /// </summary>
        public override string ToString()
        {
            var str = $"{GetAttribute}";
            str += $" Data: {base.ToString()}";

            #region Building Description from Properties
            foreach (var p in GetType().GetProperties())
            {
                var atts = p.GetCustomAttribute<RdmFieldAttribute>();
                if(atts != null)
                {
                    str += Environment.NewLine;
                    str += "\t";
                    str += $"{atts.DisplayString} = {p.GetValue(this)}";
                }
                else
                {
                    var fieldList = p.GetCustomAttribute<RdmListFieldAttribute>();
                    if (fieldList != null)
                    {
                        str += Environment.NewLine;
                        str += "\t";
                        str += $"{p.Name} = {p.GetValue(this)}";
                    }
                }
            }
            #endregion
            return str;
        }
        #endregion
    }
}
