/*
 * Describes the DMX setup messages as payload classes: personality selection and description,
 * start address, slot info, slot description and default slot values. Fixed fields are single
 * bytes read through the indexer, or two-byte values read through GetUInt16 and SetUInt16 at set
 * offsets. Labels are strings whose length is PDL minus the fixed bytes in front of them. Slot
 * info and default slot values are arrays of fixed-size records of variable count. They are
 * exposed as IProperty objects, built on each access from a getter, a setter and an index check
 * against a count derived from PDL.
 */
using System;

namespace QuataNex.Common.Protocols.E120.Payloads
{
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET, Constants.RDM_PID.DMX_PERSONALITY, Min_PDL = 0x00, Max_PDL = 0x00, FormalName = "GET_DMX_PERSONALITY", HelpfulName = "", Description = "", PageNumber = "70")]
    public class GET_DMX_PERSONALITY : RdmPayload
    {
        public GET_DMX_PERSONALITY(IBuffer packet) : base(packet) { }
        public GET_DMX_PERSONALITY() : base() { }
    }

    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET_RESPONSE, Constants.RDM_PID.DMX_PERSONALITY, Min_PDL = 0x02, Max_PDL = 0x02, FormalName = "GET_RESPONSE_DMX_PERSONALITY", HelpfulName = "", Description = "", PageNumber = "70")]
    public class GET_RESPONSE_DMX_PERSONALITY : RdmPayload
    {
        public GET_RESPONSE_DMX_PERSONALITY(IBuffer packet) : base(packet) { }
        public GET_RESPONSE_DMX_PERSONALITY() : base() { }

        /// <summary>
        /// This constructor does not chain to this(), so the parameterless base constructor runs
        /// implicitly before bytes 0 and 1 are written.
        /// </summary>
        public GET_RESPONSE_DMX_PERSONALITY(byte currentPersonality, byte totalPersonalities)
        {
            CurrentDmxPersonality = currentPersonality;
            DmxPersonalityCount = totalPersonalities;
        }


        [RdmField("Current DMX Personality", ToolTip = "")]
        public byte CurrentDmxPersonality { get { return this[0]; } set { this[0] = value; } }

        [RdmField("DMX Personality Count", ToolTip = "")]
        public byte DmxPersonalityCount { get { return this[1]; } set { this[1] = value; } }
    }

    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET, Constants.RDM_PID.DMX_PERSONALITY, Min_PDL = 0x01, Max_PDL = 0x01, FormalName = "SET_DMX_PERSONALITY", HelpfulName = "", Description = "", PageNumber = "70")]
    public class SET_DMX_PERSONALITY : RdmPayload
    {
        public SET_DMX_PERSONALITY(IBuffer packet) : base(packet) { }
        public SET_DMX_PERSONALITY() : base() { }

        [RdmField("DMX Personality", ToolTip = "")]
        public byte DmxPersonality { get { return this[0]; } set { this[0] = value; } }
    }

    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET_RESPONSE, Constants.RDM_PID.DMX_PERSONALITY, Min_PDL = 0x00, Max_PDL = 0x00, FormalName = "SET_RESPONSE_DMX_PERSONALITY", HelpfulName = "", Description = "", PageNumber = "70")]
    public class SET_RESPONSE_DMX_PERSONALITY : RdmPayload
    {
        public SET_RESPONSE_DMX_PERSONALITY(IBuffer packet) : base(packet) { }
        public SET_RESPONSE_DMX_PERSONALITY() : base() { }
    }

    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET, Constants.RDM_PID.DMX_PERSONALITY_DESCRIPTION, Min_PDL = 0x01, Max_PDL = 0x01, FormalName = "GET_DMX_PERSONALITY_DESCRIPTION", HelpfulName = "", Description = "", PageNumber = "71")]
    public class GET_DMX_PERSONALITY_DESCRIPTION : RdmPayload
    {
        public GET_DMX_PERSONALITY_DESCRIPTION(IBuffer packet) : base(packet) { }
        public GET_DMX_PERSONALITY_DESCRIPTION() : base() { }

        [RdmField("DMX Personality Index", ToolTip = "")]
        public byte DMXPersonalityIndex { get { return this[0]; } set { this[0] = value; } }
    }


    /// <summary>
    /// Layout is byte 0 for the index, bytes 1-2 for slots required, then up to 32 bytes of text.
    /// Min_PDL 3 is an empty description, and Max_PDL 0x23 is 3 + 32.
    /// </summary>
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET_RESPONSE, Constants.RDM_PID.DMX_PERSONALITY_DESCRIPTION, Min_PDL = 0x03, Max_PDL = 0x23, FormalName = "GET_RESPONSE_DMX_PERSONALITY_DESCRIPTION", HelpfulName = "", Description = "", PageNumber = "71")]
    public class GET_RESPONSE_DMX_PERSONALITY_DESCRIPTION : RdmPayload
    {
        public GET_RESPONSE_DMX_PERSONALITY_DESCRIPTION(IBuffer packet) : base(packet) { }
        public GET_RESPONSE_DMX_PERSONALITY_DESCRIPTION() : base() { }

        [RdmField("DMX Personality Index", ToolTip = "")]
        public byte DmxPersonalityIndex {  get { return this[0]; } set { this[0] = value; } }

        [RdmField("Slots Required", ToolTip = "")]
        public ushort SlotsRequired { get { return GetUInt16(1, true); } set { SetUInt16(1, value, true); } }

        [RdmField("Personality Description")]
        public string PersonalityDescription { get { return GetString(3, PDL - 3u); } set { SetString(3, PDL - 3, 32, value); } }
    }


    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET, Constants.RDM_PID.DMX_START_ADDRESS, Min_PDL = 0x00, Max_PDL = 0x00, FormalName = "GET_DMX_START_ADDRESS", HelpfulName = "", Description = "", PageNumber = "72", IsRequired =true)]
    public class GET_DMX_START_ADDRESS : RdmPayload
    {
        public GET_DMX_START_ADDRESS(IBuffer packet) : base(packet) { }
        public GET_DMX_START_ADDRESS() : base() { }
    }

    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET_RESPONSE, Constants.RDM_PID.DMX_START_ADDRESS, Min_PDL = 0x02, Max_PDL = 0x02, FormalName = "GET_RESPONSE_DMX_START_ADDRESS", HelpfulName = "", Description = "", PageNumber = "72", IsRequired = true)]
    public class GET_RESPONSE_DMX_START_ADDRESS : RdmPayload
    {
        public GET_RESPONSE_DMX_START_ADDRESS(IBuffer packet) : base(packet) { }
        public GET_RESPONSE_DMX_START_ADDRESS() : base() { }
        /// <summary>
        /// Does not chain to this(). The implicit parameterless base constructor runs before the
        /// address is written into bytes 0-1.
        /// </summary>
        public GET_RESPONSE_DMX_START_ADDRESS(ushort dmxStartAddress)
        {
            DMX512Address = dmxStartAddress;
        }

        [RdmField("DMX Start Address", ToolTip = "0xFFFF for devices with 0 DMX Slots")]
        public ushort DMX512Address { get { return GetUInt16(0, true); } set { SetUInt16(0, value, true); } }
    }

    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET, Constants.RDM_PID.DMX_START_ADDRESS, Min_PDL = 0x02, Max_PDL = 0x02, FormalName = "SET_DMX_START_ADDRESS", HelpfulName = "", Description = "", PageNumber = "72", IsRequired =true)]
    public class SET_DMX_START_ADDRESS : RdmPayload
    {
        public SET_DMX_START_ADDRESS(IBuffer packet) : base(packet) { }
        public SET_DMX_START_ADDRESS() : base() { }
        /// <summary>
        /// Follows the same pattern as the response constructor: implicit base(), then bytes 0-1
        /// are written.
        /// </summary>
        public SET_DMX_START_ADDRESS(ushort dmxAddress)
        {
            DMX512Address = dmxAddress;
        }

        [RdmField("DMX Start Address", ToolTip = "")]
        public ushort DMX512Address { get { return GetUInt16(0, true); } set { SetUInt16(0, value, true); } }
    }

    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET_RESPONSE, Constants.RDM_PID.DMX_START_ADDRESS, Min_PDL = 0x00, Max_PDL = 0x00, FormalName = "SET_RESPONSE_DMX_START_ADDRESS", HelpfulName = "", Description = "", PageNumber = "72", IsRequired =true)]
    public class SET_RESPONSE_DMX_START_ADDRESS : RdmPayload
    {
        public SET_RESPONSE_DMX_START_ADDRESS(IBuffer packet) : base(packet) { }
        public SET_RESPONSE_DMX_START_ADDRESS() : base() { }
    }


    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET, Constants.RDM_PID.SLOT_INFO, Min_PDL = 0x00, Max_PDL = 0x00, FormalName = "GET_SLOT_INFO", HelpfulName = "", Description = "", PageNumber = "73")]
    public class GET_SLOT_INFO : RdmPayload
    {
        public GET_SLOT_INFO(IBuffer packet) : base(packet) { }
        public GET_SLOT_INFO() : base() { }

    }

    /// <summary>
    /// Each slot is a five-byte record: offset (2 bytes), type (1), label ID (2). Max_PDL 0xE6 is
    /// 230 bytes, which is room for 46 records.
    /// </summary>
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET_RESPONSE, Constants.RDM_PID.SLOT_INFO, Min_PDL = 0x00, Max_PDL = 0xe6, CanOverflow = true, FormalName = "GET_SLOT_INFO", HelpfulName = "", Description = "", PageNumber = "73")]
    public class GET_RESPONSE_SLOT_INFO : RdmPayload
    {
        public GET_RESPONSE_SLOT_INFO(IBuffer packet) : base(packet) { }
        public GET_RESPONSE_SLOT_INFO() : base() { }
        /// <summary>
        /// Passes slots * 5 to the base, cast to byte. For example, 46 slots give 230, while 52
        /// slots give 260, which wraps to 4.
        /// </summary>
        public GET_RESPONSE_SLOT_INFO(ushort slots) : base((byte)(slots * 5)) { }

        [RdmField("Slot Count", ToolTip = "")]
        public byte SlotCount { get { return (byte)(PDL / 5); } }

        [RdmField("Slot Offset", ToolTip = "")]
        public IProperty<ushort> SlotOffset
        {
            get
            {
                // The record index is multiplied by 5 to reach the record's first byte, so index 3
                // reads bytes 15-16. The third delegate is true only while the index is below
                // SlotCount, which it reads from PDL at each call. A new IProperty is built on
                // every access of this property.
                return new IProperty<ushort>((index) => GetUInt16(index * 5, true), (index, value) => { SetUInt16((uint)(index * 5), value, true); }, (index) => index < SlotCount);
            }
        }
        [RdmField("Slot Type", ToolTip = "See Appendix C")]
        public IProperty<byte> SlotType
        {
            get
            {
                // The type byte sits 2 bytes into each record, so index 3 reads byte 17.
                return new IProperty<byte>((index) => ((byte)this[index * 5 + 2]), (index, value) => { this[(uint)(index * 5 + 2)] = value; }, (index) => index < SlotCount);
            }
        }

        [RdmField("Slot Label ID", ToolTip = "")]
        public IProperty<ushort> SlotLabelID
        {
            get
            {
                // The label ID is the last two bytes of each record, at index * 5 + 3. Index 0
                // uses bytes 3-4 and index 1 uses bytes 8-9.
                return new IProperty<ushort>((index) => GetUInt16(index * 5 + 3, true), (index, value) => { SetUInt16((uint)(index * 5 + 3), value, true); }, (index) => index < SlotCount);
            }
        }
    }


    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET, Constants.RDM_PID.SLOT_DESCRIPTION, Min_PDL = 0x02, Max_PDL = 0x02, FormalName = "GET_SLOT_DESCRIPTION", HelpfulName = "", Description = "", PageNumber = "74")]
    public class GET_SLOT_DESCRIPTION : RdmPayload
    {
        public GET_SLOT_DESCRIPTION(IBuffer packet) : base(packet) { }
        public GET_SLOT_DESCRIPTION() : base() { }

        [RdmField("Slot", ToolTip = "")]
        public ushort Slot { get { return GetUInt16(0, true); } set { SetUInt16(0, value, true); } }
    }

    /// <summary>
    /// Bytes 0-1 hold the slot number and the text follows, so Max_PDL 0x22 is 2 + 32.
    /// </summary>
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET_RESPONSE, Constants.RDM_PID.SLOT_DESCRIPTION, Min_PDL = 0x02, Max_PDL = 0x22, FormalName = "GET_RESPONSE_SLOT_DESCRIPTION", HelpfulName = "", Description = "", PageNumber = "74")]
    public class GET_RESPONSE_SLOT_DESCRIPTION : RdmPayload
    {
        public GET_RESPONSE_SLOT_DESCRIPTION(IBuffer packet) : base(packet) { }
        public GET_RESPONSE_SLOT_DESCRIPTION() : base() { }

        [RdmField("Slot", ToolTip = "")]
        public ushort Slot { get { return GetUInt16(0, true); } set { SetUInt16(0, value, true); } }

        [RdmField("Slot Description")]
        public string SlotDescription { get { return GetString(2, PDL - 2u); } set { SetString(2, PDL - 2, 32, value); } }
    }

    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET, Constants.RDM_PID.DEFAULT_SLOT_VALUE, Min_PDL = 0x00, Max_PDL = 0x00, FormalName = "GET_DEFAULT_SLOT_VALUE", HelpfulName = "", Description = "", PageNumber = "75")]
    public class GET_DEFAULT_SLOT_VALUE : RdmPayload
    {
        public GET_DEFAULT_SLOT_VALUE(IBuffer packet) : base(packet) { }
        public GET_DEFAULT_SLOT_VALUE() : base() { }
    }

    /// <summary>
    /// Each record is three bytes: slot offset (2) then default value (1). Max_PDL 0xE7 is 231
    /// bytes, or 77 records.
    /// </summary>
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET_RESPONSE, Constants.RDM_PID.DEFAULT_SLOT_VALUE, Min_PDL = 0x00, Max_PDL = 0xE7, CanOverflow = true, FormalName = "GET_RESPONSE_DEFAULT_SLOT_VALUE", HelpfulName = "", Description = "", PageNumber = "75")]
    public class GET_RESPONSE_DEFAULT_SLOT_VALUE : RdmPayload
    {
        public GET_RESPONSE_DEFAULT_SLOT_VALUE(IBuffer packet) : base(packet) { }
        /// <summary>
        /// slotCount * 3 is computed as an int, then cast to byte. For example, 77 records give
        /// 231, while 86 give 258, which wraps to 2.
        /// </summary>
        public GET_RESPONSE_DEFAULT_SLOT_VALUE(byte slotCount) : base((byte)(slotCount * 3)) { }
        public GET_RESPONSE_DEFAULT_SLOT_VALUE() : base() { }

        [RdmField("Slot Count", ToolTip = "")]
        public byte SlotCount { get { return (byte)(PDL / 3); } }
        [RdmField("Slot Offset", ToolTip = "")]
        public IProperty<ushort> SlotOffset
        {
            get
            {
                // Index 2 reads bytes 6-7. The predicate is true only while the index is below
                // SlotCount.
                return new IProperty<ushort>((index) => GetUInt16(index * 3, true), (index, value) => { SetUInt16((uint)(index * 3), value, true); }, (index) => index < SlotCount);
            }
        }
        [RdmField("Default Slot", ToolTip = "")]
        public IProperty<byte> DefaultSlotValue
        {
            get
            {
                // The value byte follows the two offset bytes in its record, so index 2 reads byte
                // 8.
                return new IProperty<byte>((index) => ((byte)this[index * 3 + 2]), (index, value) => { this[(uint)(index * 3 + 2)] = value; }, (index) => index < SlotCount);
            }
        }

    }
}
