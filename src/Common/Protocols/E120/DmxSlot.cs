using static QuataNex.Common.Protocols.E120.Constants;

namespace QuataNex.Common.Protocols.E120
{
    using System;

    public partial class DmxPersonality
    {
        /// <summary>
        /// One slot of a personality: its offset, its slot type and definition (for a secondary
        /// slot the definition field holds the offset of the slot it belongs to), its default value
        /// and description.
        /// </summary>
        public partial struct DmxSlot
        {
            public DmxSlot(ushort offset, ushort definition = (ushort)RDM_SLOT_ID_DEFINITION.SD_UNDEFINED, byte? defaultValue = null, string description = null)
                : this(offset, (byte)RDM_SLOT_ID_TYPE.ST_PRIMARY, 0, definition, defaultValue, description)
            {
            }

            public DmxSlot(ushort offset, byte type, ushort secondaryToSlotOffset, ushort definition, byte? defaultValue = null, string description = null)
            {
                Offset = offset;
                IdType = type;
                IdDefintion = type == (byte)RDM_SLOT_ID_TYPE.ST_PRIMARY ? definition : secondaryToSlotOffset;
                DefaultValue = defaultValue ?? DefaultValueForDefintion(definition);
                SlotTypeDescription = description;
                SlotIdDefinitionLabel = Enum.IsDefined(typeof(RDM_SLOT_ID_DEFINITION), definition) ? ((RDM_SLOT_ID_DEFINITION)definition).GetDescription() : null;
            }
        }
    }
}
