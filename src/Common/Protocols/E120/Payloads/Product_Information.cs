/*
 * Defines one RdmPayload subclass for each command class and parameter ID pair, covering
 * sub-device status threshold, supported parameters, parameter description, device info, product
 * detail IDs, model, manufacturer and device labels, factory defaults, languages, software version
 * label and the boot software version request. Each class's attribute records its command class,
 * PID and allowed payload-length range. Its properties map fixed payload byte offsets through the
 * base indexer and the GetUInt16, GetUInt32 and GetString helpers. An IBuffer constructor wraps a
 * packet for decoding, and a parameterless one builds a new payload. List and string builders call
 * ReSetPayload first, because their accessors depend on PDL.
 */
using System;
using System.Linq;
using QuataNex.Common.Protocols.E120;
using Constants = QuataNex.Common.Protocols.E120.Constants;

namespace QuataNex.Common.Protocols.E120.Payloads
{
    #region SUB_DEVICE_STATUS_REPORT_THRESHOLD

    /* get sub device status threshold */
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET_RESPONSE,
                Constants.RDM_PID.SUB_DEVICE_STATUS_REPORT_THRESHOLD,
                Min_PDL = 1, Max_PDL = 1,
                FormalName = "GET_RESPONSE_SUB_DEVICE_STATUS_REPORT_THRESHOLD",
                HelpfulName = "",
                Description = "",
                PageNumber = "53")]
    public class GET_RESPONSE_SUB_DEVICE_STATUS_REPORT_THRESHOLD : RdmPayload
    {
        /// <summary>
        /// Wraps a received packet so that StatusType reads its first payload byte. Min_PDL and
        /// Max_PDL of 1 in the attribute match that single byte. The parameterless overload below
        /// builds a response from scratch.
        /// </summary>
        public GET_RESPONSE_SUB_DEVICE_STATUS_REPORT_THRESHOLD(IBuffer packet) : base(packet) { }
        public GET_RESPONSE_SUB_DEVICE_STATUS_REPORT_THRESHOLD() : base() { }

        /// <summary>
        /// The one field is the byte at payload offset 0. The getter and setter go straight through
        /// the base indexer, with no range check of their own.
        /// </summary>
        [RdmField("Status Type", ToolTip = "See A-4")]
        public byte StatusType
        {
            get { return this[0]; }
            set { this[0] = value; }
        }
    }

    /* set sub device status threshold */
    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET,
                Constants.RDM_PID.SUB_DEVICE_STATUS_REPORT_THRESHOLD,
                Min_PDL = 1, Max_PDL = 1,
                FormalName = "SET_SUB_DEVICE_STATUS_REPORT_THRESHOLD",
                HelpfulName = "",
                Description = "",
                PageNumber = "53")]
    public class SET_SUB_DEVICE_STATUS_REPORT_THRESHOLD : RdmPayload
    {
        /// <summary>
        /// Uses the same one-byte layout as the GET_RESPONSE form, but is tagged with the SET
        /// command class. The byte at offset 0 carries the status type being set.
        /// </summary>
        public SET_SUB_DEVICE_STATUS_REPORT_THRESHOLD(IBuffer packet) : base(packet) { }
        public SET_SUB_DEVICE_STATUS_REPORT_THRESHOLD() : base() { }

        [RdmField("Status Type", ToolTip = "See A-4")]
        public byte StatusType
        {
            get { return this[0]; }
            set { this[0] = value; }
        }
    }

    /* set sub device response */
    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET_RESPONSE,
                Constants.RDM_PID.SUB_DEVICE_STATUS_REPORT_THRESHOLD,
                Min_PDL = 0, Max_PDL = 0,
                FormalName = "SET_RESPONSE_SUB_DEVICE_STATUS_REPORT_THRESHOLD",
                HelpfulName = "",
                Description = "",
                PageNumber = "54")]
    public class SET_RESPONSE_SUB_DEVICE_STATUS_REPORT_THRESHOLD : RdmPayload
    {
        /// <summary>
        /// Carries no fields: both Min_PDL and Max_PDL are 0, so the class only identifies the
        /// command class and PID.
        /// </summary>
        public SET_RESPONSE_SUB_DEVICE_STATUS_REPORT_THRESHOLD(IBuffer packet) : base(packet) { }
        public SET_RESPONSE_SUB_DEVICE_STATUS_REPORT_THRESHOLD() : base() { }
    }

    #endregion

    #region SUPPORTED_PARAMATERS

    /* get supported parameters request (required) */
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET,
                Constants.RDM_PID.SUPPORTED_PARAMETERS,
                Min_PDL = 0, Max_PDL = 0,
                FormalName = "GET_SUPPORTED_PARAMETERS",
                HelpfulName = "Get supported parameters",
                PageNumber = "54",
                Description = "Gets the responders supported PIDs not including required PIDs",
                IsRequired=true)]
    public class GET_SUPPORTED_PARAMETERS : RdmPayload
    {
        /// <summary>
        /// Empty request with PDL 0. It is marked IsRequired in its attribute, as is its response
        /// class.
        /// </summary>
        public GET_SUPPORTED_PARAMETERS(IBuffer packet) : base(packet) { }
        public GET_SUPPORTED_PARAMETERS() : base() { }

    }

    /* get supported parameters response */
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET_RESPONSE,
                Constants.RDM_PID.SUPPORTED_PARAMETERS,
                Min_PDL = 0, Max_PDL = 230,
                FormalName = "GET_RESPONSE_SUPPORTED_PARAMETERS",
                HelpfulName = "Supported parameters",
                PageNumber = "54",
                Description = "Lists the responders supported PIDs not including required PIDs",
                CanOverflow = true,
                IsRequired = true)]
    public class GET_RESPONSE_SUPPORTED_PARAMETERS : RdmPayload
    {
        /// <summary>
        /// Decoding constructor. The number of entries is not stored in the payload; it comes from
        /// the packet's PDL through CountParameters.
        /// </summary>
        public GET_RESPONSE_SUPPORTED_PARAMETERS(IBuffer packet) : base(packet) { }
        public GET_RESPONSE_SUPPORTED_PARAMETERS() : base() { }

        /// <summary>
        /// Builds a response from a list of PIDs at two bytes each. For example, three PIDs give
        /// PDL 6 and are written at offsets 0, 2 and 4. An empty list yields PDL 0 and the loop
        /// writes nothing. A null array makes Count() throw ArgumentNullException before any
        /// payload change.
        /// </summary>
        public GET_RESPONSE_SUPPORTED_PARAMETERS(params ushort[] PIDs)
        {
            // With 115 entries at two bytes each, the payload is 230 bytes, which is the
            // attribute's Max_PDL. The guard keeps count*2 within that, so the byte cast below
            // cannot wrap.
            if (PIDs.Count() > 115)
            {
                throw new ArgumentOutOfRangeException("Too many PIDs for one payload");
            }
            // The length must be set before the loop. The list's index check compares against
            // CountParameters, which is PDL/2, so without this step no index would be in range for
            // the writes.
            ReSetPayload((byte)(PIDs.Count() * 2));

            for (uint i = 0; i < PIDs.Count(); i++)
            {
                SupportedParamaters[i] = PIDs[i];
            }
        }

        /// <summary>
        /// Indexed view over the payload as consecutive 16-bit values. Entry i lives at byte offset
        /// i*2, and an index counts as valid only while it is below CountParameters. A new
        /// IProperty is built on every get, so its bound always follows the current PDL.
        /// </summary>
        [RdmField("Supported Parameters")]
        [RdmListField(typeof(ushort))]
        public IProperty<ushort> SupportedParamaters
        {
            get
            {
                return new IProperty<ushort>((index) => GetUInt16(index * 2),
                                                        (index, value) => SetUInt16(index * 2, value),
                                                        index => index < CountParameters);
            }
        }

        /// <summary>
        /// Derived and read-only: PDL is divided by two with integer division. An odd PDL such as 7
        /// therefore gives 3, and the trailing byte is not counted as an entry.
        /// </summary>
        [RdmField("Supported PIDs in this payload")]
        public byte CountParameters { get { return (byte)(PDL / 2); } }

    }

    #endregion

    #region PARAMETER_DESCRIPTION

    /* get parameter description request (required) */
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET,
                Constants.RDM_PID.PARAMETER_DESCRIPTION,
                Min_PDL = 0, Max_PDL = 2,
                FormalName = "GET_PARAMETER_DESCRIPTION",
                HelpfulName = "",
                PageNumber = "56",
                CanSendToSubDevices = false,
                Description = "",
                IsRequired = true)]
    public class GET_PARAMETER_DESCRIPTION : RdmPayload
    {
        /// <summary>
        /// The attribute allows PDL from 0 to 2 and marks this PID as not sent to sub-devices.
        /// RequestedPid occupies the first two bytes.
        /// </summary>
        public GET_PARAMETER_DESCRIPTION(IBuffer packet) : base(packet) { }
        public GET_PARAMETER_DESCRIPTION() : base() { }
        /// <summary>
        /// Reads and writes the 16-bit value at payload offset 0 through GetUInt16 and SetUInt16.
        /// </summary>
        [RdmField("Manufacturer PID", ToolTip = "Must be in the range 0x8000 - 0xFFDF")]
        public ushort RequestedPid
        {
            get { return GetUInt16(0); }
            set { SetUInt16(0, value); }
        }
    }

    /* get parameter description response */
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET_RESPONSE,
                Constants.RDM_PID.PARAMETER_DESCRIPTION,
                Min_PDL = 20, Max_PDL = 52,
                FormalName = "GET_RESPONSE_PARAMETER_DESCRIPTION",
                HelpfulName = "",
                CanSendToSubDevices = false,
                Description = "",
                PageNumber = "56")]
    public class GET_RESPONSE_PARAMETER_DESCRIPTION : RdmPayload
    {
        /// <summary>
        /// The fixed fields fill offsets 0 to 19 and the description text starts at 20, which is
        /// why Min_PDL is 20. Max_PDL of 52 leaves room for up to 32 bytes of text.
        /// </summary>
        public GET_RESPONSE_PARAMETER_DESCRIPTION(IBuffer packet) : base(packet) { }
        public GET_RESPONSE_PARAMETER_DESCRIPTION() : base() { }

        [RdmField("Requested PID")]
        public ushort DescirbedPID
        {
            get { return GetUInt16(0); }
            set { SetUInt16(0, value); }
        }

        /// <summary>
        /// A stored byte at offset 2, independent of this payload's own PDL. Changing it does not
        /// resize anything.
        /// </summary>
        [RdmField("Parameter Date Length")]
        public byte PDLSize
        {
            get { return this[2]; }
            set { this[2] = value; }
        }

        [RdmField("Data Type", ToolTip = "See table A-15 on page 116")]
        public byte DataType
        {
            get { return this[3]; }
            set { this[3] = value; }
        }

        /// <summary>
        /// Byte 4 is followed by Unit at byte 6. Offset 5 is not mapped by any property in this
        /// class.
        /// </summary>
        [RdmField("Valid Command Classes", ToolTip = "See A-16 on page 116")]
        public byte ValidCommandClasses
        {
            get { return this[4]; }
            set { this[4] = value; }
        }

        [RdmField("Sensor units for this PID", ToolTip = "See A-13 on page 114. 0x00 = no units.")]
        public byte Unit
        {
            get { return this[6]; }
            set { this[6] = value; }
        }

        [RdmField("Multiplier for the sensor data for this PID", ToolTip = "See A-14 on page 115. 0x00 = no multiplication.")]
        public byte Prefix
        {
            get { return this[7]; }
            set { this[7] = value; }
        }

        /// <summary>
        /// Three 32-bit fields sit back to back at offsets 8, 12 and 16, four bytes each, so the
        /// last one ends at offset 19.
        /// </summary>
        [RdmField("Minimum valid value expressed as integer", ToolTip = "")]
        public UInt32 MinValidValue
        {
            get { return GetUInt32(8); }
            set { SetUInt32(8, value); }
        }

        [RdmField("Maximum valid value expressed as integer", ToolTip = "")]
        public UInt32 MaxValidValue
        {
            get { return GetUInt32(12); }
            set { SetUInt32(12, value); }
        }

        [RdmField("Default value", ToolTip = "")]
        public UInt32 DefaultValue
        {
            get { return GetUInt32(16); }
            set { SetUInt32(16, value); }
        }

        /// <summary>
        /// The text span is PDL minus 20. For example, PDL 30 gives a 10-byte span starting at
        /// offset 20, and the Max_PDL of 52 gives 32, matching the 32 passed to SetString. PDL 20
        /// gives an empty span. The setter uses the current PDL, so the payload length must be
        /// settled before assigning.
        /// </summary>
        [RdmField("Description of the PID", ToolTip = "")]
        public String Description
        {
            get { return GetString(20, PDL - 20); }
            set { SetString(20, PDL - 20, 32, value); }
        }
    }

    #endregion

    #region INFORMATION

    /* get device info request (required) */
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET,
                Constants.RDM_PID.DEVICE_INFO,
                Max_PDL = 0,
                FormalName = "GET_DEVICE_INFO",
                HelpfulName = "",
                Description = "",
                PageNumber = "58",
                IsRequired=true)]
    public class GET_DEVICE_INFO : RdmPayload
    {
        /// <summary>
        /// Empty GET request. Its attribute sets Max_PDL to 0 and leaves Min_PDL unset.
        /// </summary>
        public GET_DEVICE_INFO(IBuffer packet) : base(packet) { }
        public GET_DEVICE_INFO() : base() { }
    }

    /* get device info response */
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET_RESPONSE,
                Constants.RDM_PID.DEVICE_INFO,
                Min_PDL = 19, Max_PDL = 19,
                FormalName = "GET_RESPONSE_DEVICE_INFO",
                HelpfulName = "device info response",
                Description = "Response to Get Device Info message",
                PageNumber = "58",
                IsRequired = true)]
    public class GET_RESPONSE_DEVICE_INFO : RdmPayload
    {

        /// <summary>
        /// The field offsets run from 0 to 18 with no gaps. Two version bytes, model 2, category 2,
        /// software version 4, footprint 2, personality and count 1 each, start address 2,
        /// sub-device count 2 and sensor count 1 add up to the fixed 19 bytes in the attribute.
        /// </summary>
        public GET_RESPONSE_DEVICE_INFO(IBuffer packet) : base(packet) { }
        /// <summary>
        /// The building constructor presets protocol version 1.0 and a start address of 0xFFFF.
        /// Every other field keeps whatever value the base constructor leaves in the payload.
        /// </summary>
        public GET_RESPONSE_DEVICE_INFO() : base()
        {
            ProtocolVersionMajor = 1;
            ProtocolVersionMinor = 0;
            DMXStartAddress = 0xFFFF;
        }

        /// <summary>
        /// The setter is private, so outside code cannot assign the version. The only writer shown
        /// is the parameterless constructor; decoded packets keep their own bytes.
        /// </summary>
        [RdmField("Protocol Major Version")]
        public byte ProtocolVersionMajor
        {
            get { return this[0]; }
            private set { this[0] = value; }
        }

        [RdmField("Protocol Minor Version")]
        public byte ProtocolVersionMinor
        {
            get { return this[1]; }
            private set { this[1] = value; }
        }

        /// <summary>
        /// Reads bytes 0 and 1 together, the major and minor version, as one 16-bit value. It has
        /// no setter and no RdmField attribute.
        /// </summary>
        public UInt16 ProtocolVersion
        {
            get { return GetUInt16(0); }
        }


        [RdmField("Device Model")]
        public UInt16 DeviceModel
        {
            get { return GetUInt16(2); }
            set { SetUInt16(2, value); }
        }

        [RdmField("Product Category")]
        public UInt16 ProductCategory
        {
            get { return GetUInt16(4); }
            set { SetUInt16(4, value); }
        }

        /// <summary>
        /// Occupies four bytes at offsets 6 to 9, which is why DMXFootprint starts at 10.
        /// </summary>
        [RdmField("Software Version")]
        public UInt32 SoftwareVersion
        {
            get { return GetUInt32(6); }
            set { SetUInt32(6, value); }
        }

        [RdmField("DMX Footprint")]
        public UInt16 DMXFootprint
        {
            get { return GetUInt16(10); }
            set { SetUInt16(10, value); }
        }

        /// <summary>
        /// A single byte at offset 12, with the personality total right after it at 13.
        /// </summary>
        [RdmField("Current DMX Personality")]
        public byte DMXPersonality
        {
            get { return this[12]; }
            set { this[12] = value; }
        }

        [RdmField("Total Number of DMX Personality")]
        public byte DMXPersonalityCount
        {
            get { return this[13]; }
            set { this[13] = value; }
        }

        /// <summary>
        /// A two-byte value at offset 14. The building constructor starts it at 0xFFFF.
        /// </summary>
        [RdmField("DMX Start Address")]
        public UInt16 DMXStartAddress
        {
            get { return GetUInt16(14); }
            set { SetUInt16(14, value); }
        }

        [RdmField("Sub Device Count")]
        public UInt16 SubDeviceCount
        {
            get { return GetUInt16(16); }
            set { SetUInt16(16, value); }
        }

        /// <summary>
        /// Byte 18 is the last byte of the 19-byte payload.
        /// </summary>
        [RdmField("Sensor Count")]
        public byte SensorCount
        {
            get { return this[18]; }
            set { this[18] = value; }
        }
    }

    #endregion

    #region PRODUCT_DETAIL_ID_LIST

    /* get product detail id list request */
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET,
                Constants.RDM_PID.PRODUCT_DETAIL_ID_LIST,
                Min_PDL = 0, Max_PDL = 0,
                FormalName = "GET_PRODUCT_DETAIL_ID_LIST",
                HelpfulName = "",
                Description = "",
                PageNumber = "61")]
    public class GET_PRODUCT_DETAIL_ID_LIST : RdmPayload
    {
        /// <summary>
        /// Empty request with PDL 0.
        /// </summary>
        public GET_PRODUCT_DETAIL_ID_LIST(IBuffer packet) : base(packet) { }
        public GET_PRODUCT_DETAIL_ID_LIST() : base() { }
    }

    /* get product detail id list response */
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET_RESPONSE,
                Constants.RDM_PID.PRODUCT_DETAIL_ID_LIST,
                Min_PDL = 2, Max_PDL = 12,
                FormalName = "GET_RESPONSE_PRODUCT_DETAIL_ID_LIST",
                HelpfulName = "",
                Description = "",
                PageNumber = "")]
    public class GET_RESPONSE_PRODUCT_DETAIL_ID_LIST : RdmPayload
    {
        /// <summary>
        /// Decoding constructor. Entries are counted as PDL/2, the same way as in the
        /// supported-parameters response.
        /// </summary>
        public GET_RESPONSE_PRODUCT_DETAIL_ID_LIST(IBuffer packet) : base(packet) { }

        public GET_RESPONSE_PRODUCT_DETAIL_ID_LIST() : base() { }

        /// <summary>
        /// Built the same way as the supported-parameters response: two bytes per ID, with PDL set
        /// first so that the bounded indexer accepts each write. For example, two IDs give PDL 4,
        /// written at offsets 0 and 2.
        /// </summary>
        public GET_RESPONSE_PRODUCT_DETAIL_ID_LIST(params ushort[] PoductDescriptionIDs)
        {
            if (PoductDescriptionIDs.Count() > 115)
            {
                throw new ArgumentOutOfRangeException("Too many IDs for one payload");
            }
            ReSetPayload((byte)(PoductDescriptionIDs.Count() * 2));

            for (uint i = 0; i < PoductDescriptionIDs.Count(); i++)
            {
                SupportedParamaters[i] = PoductDescriptionIDs[i];
            }
        }

        /// <summary>
        /// Shares the property name SupportedParamaters with the supported-parameters payload but
        /// holds product detail IDs. Entry i is at offset i*2 and is valid while i is below
        /// CountParameters.
        /// </summary>
        [RdmField("Product Description IDs")]
        [RdmListField(typeof(ushort))]
        public IProperty<ushort> SupportedParamaters
        {
            get
            {
                return new IProperty<ushort>((index) => GetUInt16(index * 2),
                                                        (index, value) => SetUInt16(index * 2, value),
                                                        index => index < CountParameters);
            }
        }

        /// <summary>
        /// Integer PDL/2, rounding down, the same rule as in the other list payloads.
        /// </summary>
        [RdmField("Product Descriptions in this payload")]
        public byte CountParameters { get { return (byte)(PDL / 2); } }

    }
    #endregion

    #region MODEL_DESCRIPTION

    /* get model description request */
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET,
                Constants.RDM_PID.DEVICE_MODEL_DESCRIPTION,
                Min_PDL = 0, Max_PDL = 0,
                FormalName = "GET_DEVICE_MODEL_DESCRIPTION",
                HelpfulName = "",
                Description = "",
                PageNumber = "62")]
    public class GET_DEVICE_MODEL_DESCRIPTION : RdmPayload
    {
        /// <summary>
        /// Empty request; the matching response carries the model text.
        /// </summary>
        public GET_DEVICE_MODEL_DESCRIPTION(IBuffer packet) : base(packet) { }
        public GET_DEVICE_MODEL_DESCRIPTION() : base() { }
    }

    /* get model description response */
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET_RESPONSE,
                Constants.RDM_PID.DEVICE_MODEL_DESCRIPTION,
                Min_PDL = 0, Max_PDL = 32,
                FormalName = "GET_RESPONSE_DEVICE_MODEL_DESCRIPTION",
                HelpfulName = "",
                Description = "",
                PageNumber = "62")]
    public class GET_RESPONSE_DEVICE_MODEL_DESCRIPTION : RdmPayload
    {
        public GET_RESPONSE_DEVICE_MODEL_DESCRIPTION(IBuffer packet) : base(packet) { }
        public GET_RESPONSE_DEVICE_MODEL_DESCRIPTION() : base() { }

        /// <summary>
        /// Sizes the payload from the string: one byte more than its length while it is under 31
        /// characters, otherwise a fixed 32. A 5-character string gives PDL 6, and a string of 31
        /// or more characters gives 32. ReSetPayload runs before Model is assigned because the
        /// setter uses PDL as its span. A null argument throws at .Length.
        /// </summary>
        public GET_RESPONSE_DEVICE_MODEL_DESCRIPTION(string str)
        {
            byte length = 32;
            if (str.Length < 31)
            { length = (byte)(str.Length + 1); }
            ReSetPayload(length);
            Model = str;
        }


        /// <summary>
        /// The getter and setter both cover the payload from offset 0 with the current PDL as the
        /// span. The setter also passes 32 as the size limit.
        /// </summary>
        [RdmField("Model")]
        public string Model
        {
            get { return GetString(0, PDL); }
            set { SetString(0, PDL, 32, value); }
        }
    }

    #endregion

    #region MANUFACTURER_LABEL

    /* get manufacturer label request */
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET,
                Constants.RDM_PID.MANUFACTURER_LABEL,
                Min_PDL = 0, Max_PDL = 0,
                FormalName = "GET_MANUFACTURER_LABEL",
                HelpfulName = "",
                Description = "",
                PageNumber = "62")]
    public class GET_MANUFACTURER_LABEL : RdmPayload
    {
        /// <summary>
        /// Empty request with PDL 0.
        /// </summary>
        public GET_MANUFACTURER_LABEL(IBuffer packet) : base(packet) { }
        public GET_MANUFACTURER_LABEL() : base() { }
    }

    /* get manufacturer label response */
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET_RESPONSE,
                Constants.RDM_PID.MANUFACTURER_LABEL,
                Min_PDL = 0, Max_PDL = 32,
                FormalName = "GET_RESPONSE_MANUFACTURER_LABEL",
                HelpfulName = "",
                Description = "",
                PageNumber = "62")]
    public class GET_RESPONSE_MANUFACTURER_LABEL : RdmPayload
    {
        public GET_RESPONSE_MANUFACTURER_LABEL(IBuffer packet) : base(packet) { }
        public GET_RESPONSE_MANUFACTURER_LABEL() : base() { }

        /// <summary>
        /// Uses the same sizing rule as the model description. For example, 12 characters give PDL
        /// 13, 30 give 31, and 31 or more give 32.
        /// </summary>
        public GET_RESPONSE_MANUFACTURER_LABEL(string label)
        {
            byte length = 32;
            if (label.Length < 31)
            { length = (byte)(label.Length + 1); }
            ReSetPayload(length);
            Manufacturer = label;
        }

        /// <summary>
        /// Read and written from offset 0 over the current PDL, so decoding a packet sees exactly
        /// its payload length as text.
        /// </summary>
        [RdmField("Manufacturer")]
        public string Manufacturer
        {
            get { return GetString(0, PDL); }
            set { SetString(0, PDL, 32, value); }
        }
    }

    #endregion

    #region DEVICE_LABEL

    /* get device label request */
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET,
                Constants.RDM_PID.DEVICE_LABEL,
                Min_PDL = 0, Max_PDL = 0,
                FormalName = "GET_DEVICE_LABEL",
                HelpfulName = "",
                Description = "",
                PageNumber = "63")]
    public class GET_DEVICE_LABEL : RdmPayload
    {
        /// <summary>
        /// Empty request with PDL 0.
        /// </summary>
        public GET_DEVICE_LABEL(IBuffer packet) : base(packet) { }
        public GET_DEVICE_LABEL() : base() { }
    }


    /* get device label response */
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET_RESPONSE,
                Constants.RDM_PID.DEVICE_LABEL,
                Min_PDL = 0, Max_PDL = 32,
                FormalName = "GET_RESPONSE_DEVICE_LABEL",
                HelpfulName = "",
                Description = "",
                PageNumber = "63")]
    public class GET_RESPONSE_DEVICE_LABEL : RdmPayload
    {
        public GET_RESPONSE_DEVICE_LABEL(IBuffer packet) : base(packet) { }
        public GET_RESPONSE_DEVICE_LABEL() : base() { }

        /// <summary>
        /// A 30-character label is the longest that still gets its length plus one (31). Anything
        /// longer is capped at 32. The payload is resized before DeviceLabel is assigned, because
        /// the setter depends on PDL.
        /// </summary>
        public GET_RESPONSE_DEVICE_LABEL(string str)
        {
            byte length = 32;
            if (str.Length < 31)
            { length = (byte)(str.Length + 1); }
            ReSetPayload(length);
            DeviceLabel = str;
        }

        /// <summary>
        /// The text spans the current PDL, starting at offset 0.
        /// </summary>
        [RdmField("Device Label")]
        public string DeviceLabel
        {
            get { return GetString(0, PDL); }
            set { SetString(0, PDL, 32, value); }
        }
    }


    /* set device label request */
    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET,
                Constants.RDM_PID.DEVICE_LABEL,
                Min_PDL = 0, Max_PDL = 32,
                FormalName = "SET_DEVICE_LABEL",
                HelpfulName = "",
                Description = "",
                PageNumber = "63")]
    public class SET_DEVICE_LABEL : RdmPayload
    {
        /// <summary>
        /// This SET request has no string constructor. DeviceLabel's setter spans the current PDL,
        /// so the text written is bounded by whatever length the payload already has.
        /// </summary>
        public SET_DEVICE_LABEL(IBuffer packet) : base(packet) { }
        public SET_DEVICE_LABEL() : base() { }

        [RdmField("Device Label")]
        public string DeviceLabel
        {
            get { return GetString(0, PDL); }
            set { SetString(0, PDL, 32, value); }
        }
    }

    /* set device label response */
    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET_RESPONSE,
                Constants.RDM_PID.DEVICE_LABEL,
                Min_PDL = 0, Max_PDL = 0,
                FormalName = "SET_RESPONSE_DEVICE_LABEL",
                HelpfulName = "",
                Description = "",
                PageNumber = "63")]
    public class SET_RESPONSE_DEVICE_LABEL : RdmPayload
    {
        /// <summary>
        /// Empty acknowledgment payload; both Min_PDL and Max_PDL are 0.
        /// </summary>
        public SET_RESPONSE_DEVICE_LABEL(IBuffer packet) : base(packet) { }
        public SET_RESPONSE_DEVICE_LABEL() : base() { }
    }

    #endregion

    #region FACTORY_DEFAULTS

    /* get factory defaults request */
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET,
                Constants.RDM_PID.FACTORY_DEFAULTS,
                Min_PDL = 0, Max_PDL = 0,
                FormalName = "GET_FACTORY_DEFAULTS",
                HelpfulName = "",
                Description = "",
                PageNumber = "64")]
    public class GET_FACTORY_DEFAULTS : RdmPayload
    {
        /// <summary>
        /// Empty request with PDL 0.
        /// </summary>
        public GET_FACTORY_DEFAULTS(IBuffer packet) : base(packet) { }
        public GET_FACTORY_DEFAULTS() : base() { }
    }

    /* get factory defaults response */
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET_RESPONSE,
                Constants.RDM_PID.FACTORY_DEFAULTS,
                Min_PDL = 0, Max_PDL = 1,
                FormalName = "GET_RESPONSE_DEVICE_LABEL",
                HelpfulName = "",
                Description = "",
                PageNumber = "64")]
    public class GET_RESPONSE_FACTORY_DEFAULTS : RdmPayload
    {
        /// <summary>
        /// Holds a single optional byte: the attribute allows Max_PDL 1 and Min_PDL 0.
        /// </summary>
        public GET_RESPONSE_FACTORY_DEFAULTS(IBuffer packet) : base(packet) { }
        public GET_RESPONSE_FACTORY_DEFAULTS() : base() { }

        /// <summary>
        /// Convert.ToBoolean treats any nonzero byte as true, so both 0x01 and 0xFF read as true.
        /// Writing stores 1 for true and 0 for false.
        /// </summary>
        [RdmField("Device is using factory default settings")]
        public bool FactoryDefaults
        {
            get { return Convert.ToBoolean(this[0]); }
            set { this[0] = Convert.ToByte(value); }
        }
    }

    /* set factory default request */
    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET,
                Constants.RDM_PID.FACTORY_DEFAULTS,
                Min_PDL = 0, Max_PDL = 0,
                FormalName = "SET_FACTORY_DEFAULTS",
                HelpfulName = "",
                Description = "",
                PageNumber = "64")]
    public class SET_FACTORY_DEFAULTS : RdmPayload
    {
        /// <summary>
        /// SET request that carries no fields; the attribute fixes its PDL at 0.
        /// </summary>
        public SET_FACTORY_DEFAULTS(IBuffer packet) : base(packet) { }
        public SET_FACTORY_DEFAULTS() : base() { }
    }

    /* set factory default response */
    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET_RESPONSE,
                Constants.RDM_PID.FACTORY_DEFAULTS,
                Min_PDL = 0, Max_PDL = 0,
                FormalName = "SET_RESPONSE_FACTORY_DEFAULTS",
                HelpfulName = "",
                Description = "",
                PageNumber = "64")]
    public class SET_RESPONSE_FACTORY_DEFAULTS : RdmPayload
    {
        /// <summary>
        /// Empty response with PDL 0.
        /// </summary>
        public SET_RESPONSE_FACTORY_DEFAULTS(IBuffer packet) : base(packet) { }
        public SET_RESPONSE_FACTORY_DEFAULTS() : base() { }
    }

    #endregion

    #region LANGUAGE_CAPABILITIES

    /* get language capabilities request */
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET,
                Constants.RDM_PID.LANGUAGE_CAPABILITIES,
                Min_PDL = 0, Max_PDL = 0,
                FormalName = "GET_LANGUAGE_CAPABILITIES",
                HelpfulName = "Get supported languages",
                PageNumber = "65",
                Description = "")]
    public class GET_LANGUAGE_CAPABILITIES : RdmPayload
    {
        /// <summary>
        /// Empty request with PDL 0.
        /// </summary>
        public GET_LANGUAGE_CAPABILITIES(IBuffer packet) : base(packet) { }
        public GET_LANGUAGE_CAPABILITIES() : base() { }
    }

    /* get language capabilities response */
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET_RESPONSE,
                Constants.RDM_PID.LANGUAGE_CAPABILITIES,
                Min_PDL = 0, Max_PDL = 230,
                FormalName = "GET_RESPONSE_LANGUAGE_CAPABILITIES",
                HelpfulName = "",
                Description = "Lists the responders supported languages",
                CanOverflow = true,
                PageNumber = "65")]
    public class GET_RESPONSE_LANGUAGE_CAPABILITIES : RdmPayload
    {
        /// <summary>
        /// Decoded entries are counted as PDL/2, with each entry being one 16-bit language code.
        /// </summary>
        public GET_RESPONSE_LANGUAGE_CAPABILITIES(IBuffer packet) : base(packet) { }
        public GET_RESPONSE_LANGUAGE_CAPABILITIES() : base() { }

        /// <summary>
        /// Uses the same two-bytes-per-entry build as the other list payloads. For example, two
        /// codes give PDL 4, written at offsets 0 and 2. The length is set before the loop so the
        /// index check against CountLanguages passes.
        /// </summary>
        public GET_RESPONSE_LANGUAGE_CAPABILITIES(params ushort[] Languages)
        {
            // With 115 codes at two bytes each, the payload is 230 bytes, which is the attribute's
            // Max_PDL. The guard also keeps the byte cast below from wrapping.
            if (Languages.Count() > 115)
            {
                throw new ArgumentOutOfRangeException("Too many languages for one payload");
            }
            ReSetPayload((byte)(Languages.Count() * 2));

            for (uint i = 0; i < Languages.Count(); i++)
            {
                SupportedLanguages[i] = Languages[i];
            }
        }

        /// <summary>
        /// Entry i is at byte offset i*2 and is in range while i is below CountLanguages. The view
        /// is rebuilt on every get.
        /// </summary>
        [RdmField("Supported Languages")]
        [RdmListField(typeof(ushort))]
        public IProperty<ushort> SupportedLanguages
        {
            get
            {
                return new IProperty<ushort>((index) => GetUInt16(index * 2),
                                                        (index, value) => SetUInt16(index * 2, value),
                                                        index => index < CountLanguages);
            }
        }

        /// <summary>
        /// PDL/2, rounding down, so an odd trailing byte is ignored.
        /// </summary>
        [RdmField("Supported languages in this payload")]
        public byte CountLanguages { get { return (byte)(PDL / 2); } }
    }

    #endregion

    #region LANGUAGE

    /* get language request */
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET,
                Constants.RDM_PID.LANGUAGE,
                Min_PDL = 0, Max_PDL = 0,
                FormalName = "GET_LANGUAGE",
                HelpfulName = "",
                Description = "",
                PageNumber = "66")]
    public class GET_LANGUAGE : RdmPayload
    {
        /// <summary>
        /// Empty request with PDL 0.
        /// </summary>
        public GET_LANGUAGE(IBuffer packet) : base(packet) { }
        public GET_LANGUAGE() : base() { }
    }

    /* get language response */
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET_RESPONSE,
                Constants.RDM_PID.LANGUAGE,
                Min_PDL = 2, Max_PDL = 2,
                FormalName = "GET_RESPONSE_LANGUAGE",
                HelpfulName = "",
                Description = "",
                PageNumber = "66")]
    public class GET_RESPONSE_LANGUAGE : RdmPayload
    {
        /// <summary>
        /// Fixed 2-byte payload holding a single code.
        /// </summary>
        public GET_RESPONSE_LANGUAGE(IBuffer packet) : base(packet) { }
        public GET_RESPONSE_LANGUAGE() : base() { }

        /// <summary>
        /// The whole two-byte payload is read as one 16-bit value at offset 0.
        /// </summary>
        [RdmField("Language Code", ToolTip = "")]
        public UInt16 LanguageCode
        {
            get { return GetUInt16(0); }
            set { SetUInt16(0, value); }
        }
    }


    /* set language request */
    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET,
                Constants.RDM_PID.LANGUAGE,
                Min_PDL = 2, Max_PDL = 2,
                FormalName = "SET_LANGUAGE",
                HelpfulName = "",
                Description = "",
                PageNumber = "66")]
    public class SET_LANGUAGE : RdmPayload
    {
        /// <summary>
        /// Uses the same 2-byte layout as the response, but under the SET command class.
        /// </summary>
        public SET_LANGUAGE(IBuffer packet) : base(packet) { }
        public SET_LANGUAGE() : base() { }

        [RdmField("Language Code", ToolTip = "")]
        public UInt16 LanguageCode
        {
            get { return GetUInt16(0); }
            set { SetUInt16(0, value); }
        }
    }

    /* set language response */
    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET_RESPONSE,
                Constants.RDM_PID.LANGUAGE,
                Min_PDL = 0, Max_PDL = 0,
                FormalName = "SET_RESPONSE_LANGUAGE",
                HelpfulName = "",
                Description = "",
                PageNumber = "66")]
    public class SET_RESPONSE_LANGUAGE : RdmPayload
    {
        /// <summary>
        /// Empty response with PDL 0.
        /// </summary>
        public SET_RESPONSE_LANGUAGE(IBuffer packet) : base(packet) { }
        public SET_RESPONSE_LANGUAGE() : base() { }
    }


    #endregion

    #region SOFTWARE_VERSION_LABEL

    /* get software version label request (required) */
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET,
                Constants.RDM_PID.SOFTWARE_VERSION_LABEL,
                Min_PDL = 0, Max_PDL = 0,
                PageNumber = "67",
                IsRequired = true,
                FormalName = "GET_SOFTWARE_VERSION_LABEL",
                HelpfulName = "get software version label",
                CanSendToSubDevices = false,
                Description = "Retrieves a responders software version")]
    public class GET_SOFTWARE_VERSION_LABEL : RdmPayload
    {
        /// <summary>
        /// Empty request. Its attribute marks it as required and not sent to sub-devices.
        /// </summary>
        public GET_SOFTWARE_VERSION_LABEL(IBuffer packet) : base(packet) { }
        public GET_SOFTWARE_VERSION_LABEL() : base() { }
    }


    /* get software version label response (required) */
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET_RESPONSE,
                Constants.RDM_PID.SOFTWARE_VERSION_LABEL,
                Min_PDL = 0, Max_PDL = 32,
                FormalName = "GET_RESPONSE_SOFTWARE_VERSION_LABEL",
                HelpfulName = "software version label",
                CanSendToSubDevices = false,
                Description = "text string describing this devices software version.",
                PageNumber = "67",
                IsRequired = true)]
    public class GET_RESPONSE_SOFTWARE_VERSION_LABEL : RdmPayload
    {
        /// <summary>
        /// Decoding constructor; the label is whatever text spans the received PDL.
        /// </summary>
        public GET_RESPONSE_SOFTWARE_VERSION_LABEL(IBuffer packet) : base(packet) { }

        /// <summary>
        /// Leaves the payload as the base constructor creates it. The string overload below is the
        /// one that sizes it.
        /// </summary>
        public GET_RESPONSE_SOFTWARE_VERSION_LABEL() : base()
        {

        }

        /// <summary>
        /// Uses the same sizing rule as the other label builders: under 31 characters gets the
        /// length plus one, otherwise 32. For example, 8 characters give PDL 9. A null argument
        /// throws at .Length before any payload change.
        /// </summary>
        public GET_RESPONSE_SOFTWARE_VERSION_LABEL(string softwareVersionLabel)
        {
            byte length = 32;
            if (softwareVersionLabel.Length < 31)
            { length = (byte)(softwareVersionLabel.Length + 1); }
            ReSetPayload(length);
            SoftwareVersionLabel = softwareVersionLabel;
        }

        /// <summary>
        /// Read and written from offset 0 over the current PDL, with the setter capped by the 32
        /// passed to SetString.
        /// </summary>
        public string SoftwareVersionLabel
        {
            get { return GetString(0, PDL); }
            set { SetString(0, PDL, 32, value); }
        }
    }

    #endregion

    #region BOOT_SOFTWARE_VERSION_ID

    /* get boot software version id request */
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET,
                Constants.RDM_PID.BOOT_SOFTWARE_VERSION_ID,
                Min_PDL = 0, Max_PDL = 0,
                FormalName = "GET_BOOT_SOFTWARE_VERSION_ID",
                HelpfulName = "",
                Description="",
                PageNumber = "68")]
    public class GET_BOOT_SOFTWARE_VERSION_ID : RdmPayload
    {
        /// <summary>
        /// Request with no payload; the attribute fixes both Min_PDL and Max_PDL at 0.
        /// </summary>
        public GET_BOOT_SOFTWARE_VERSION_ID(IBuffer packet) : base(packet) { }
        public GET_BOOT_SOFTWARE_VERSION_ID() : base() { }
    }

    #endregion
}
