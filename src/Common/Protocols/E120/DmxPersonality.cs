/*
 * Describes a DMX personality: an index, an optional description and an ordered array of slots
 * whose count becomes the footprint. The constructor throws unless slot offsets strictly increase.
 * More than 512 slots only causes an error to be logged, and construction continues. The nested
 * DmxSlot struct holds one slot's offset, type, definition and default value, and can derive a
 * default level from a slot definition.
 */
using static QuataNex.Logging;
using static QuataNex.Common.Protocols.E120.Constants;
using System.Linq;

namespace QuataNex.Common.Protocols.E120
{
    using System;

    public partial class DmxPersonality
    {
        public byte Index { get; }
        public ushort Footprint { get; }

        public string Description { get; }

        public DmxSlot[] Slots { get; }

        public DmxPersonality(byte index, string description = null, params DmxSlot[] slots)
        {
            Index = index;

            // Exceeding 512 slots is only logged; the slots are still stored, and the count fits
            // in the ushort footprint.
            if (slots.Count() > 512)
            {
                MainApplicationLog.Error("Can not have more than 512 slots in a personality.", new ArgumentException("Too many slots"));
            }

            // Compares each slot with the next one, skipping the last. For example, offsets 0,1,3
            // pass, while 0,2,2 throws at the second slot. An empty array passes.
            for (int i = 0; i < slots.Length; i++)
            {
                if (i + 1 == slots.Length)
                    continue;

                if (slots[i].Offset >= slots[i + 1].Offset)
                {
                    throw new Exception("Slot offset must increase.");
                }
            }
            Slots = slots;
            Description = description;
            // Footprint is the number of slots, not the highest offset plus one; slots at offsets
            // 0 and 5 give a footprint of 2.
            Footprint = (ushort)slots.Count();
        }

        public partial struct DmxSlot
        {
            public ushort Offset { get; }

            public byte IdType { get; }
            public ushort IdDefintion { get; }

            /// <summary>
            /// Returns the same stored value as IdDefintion. In E1.20, a secondary slot type
            /// carries the offset of its primary slot in this field.
            /// </summary>
            public ushort SecondaryToSlotOffset => this.IdDefintion;

            public byte DefaultValue { get; }

            public string SlotTypeDescription { get; }

            public string SlotIdDefinitionLabel { get; }

            /// <summary>
            /// Slot with no explicit type; the definition is forwarded as a raw ushort to the other
            /// constructor.
            /// </summary>
            public DmxSlot(ushort offset, RDM_SLOT_ID_DEFINITION definition, byte? defaultValue = null, string description = null)
                : this(offset, (ushort)definition, defaultValue, description)
            {

            }

            public DmxSlot(ushort offset, RDM_SLOT_ID_TYPE type, ushort secondaryToSlotOffset, RDM_SLOT_ID_DEFINITION definition, byte? defaultValue = null, string description = null)
                : this(offset, (byte)type, secondaryToSlotOffset, (ushort)definition, defaultValue, description)
            {

            }

            /// <summary>
            /// Gives full scale (255) for the intensity master and additive colour definitions, and
            /// mid scale (127, by integer division) for pan and tilt. Every other value gets 0,
            /// including numbers that are not members of RDM_SLOT_ID_DEFINITION.
            /// </summary>
            private static byte DefaultValueForDefintion(ushort definition)
            {
                if (Enum.IsDefined(typeof(RDM_SLOT_ID_DEFINITION), definition))
                {
                    switch ((RDM_SLOT_ID_DEFINITION)definition)
                    {
                        case RDM_SLOT_ID_DEFINITION.SD_INTENSITY_MASTER:
                        case RDM_SLOT_ID_DEFINITION.SD_COLOR_ADD_RED:
                        case RDM_SLOT_ID_DEFINITION.SD_COLOR_ADD_GREEN:
                        case RDM_SLOT_ID_DEFINITION.SD_COLOR_ADD_BLUE:
                        case RDM_SLOT_ID_DEFINITION.SD_COLOR_ADD_AMBER:
                        case RDM_SLOT_ID_DEFINITION.SD_COLOR_ADD_WHITE:
                        case RDM_SLOT_ID_DEFINITION.SD_COLOR_ADD_WARM_WHITE:
                        case RDM_SLOT_ID_DEFINITION.SD_COLOR_ADD_COOL_WHITE:
                            return byte.MaxValue;

                        case RDM_SLOT_ID_DEFINITION.SD_PAN:
                        case RDM_SLOT_ID_DEFINITION.SD_TILT:
                            return byte.MaxValue / 2;

                    }
                }

                return 0;
            }
        }
    }
}
