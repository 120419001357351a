/*
 * Declares an emulated LED driver with an intensity master and red, green and blue channels. It
 * offers two DMX personalities, one 8-bit and one 16-bit. The constructors call RunSetups after
 * base(uid), and the overrides register the stores, the personalities and the handlers.
 * Personality description, personality and slot info handlers are included so that both layouts
 * can be read and selected.
 */
using QuataNex.Common;
using QuataNex.Common.Protocols.E120;
using static QuataNex.Common.Protocols.E120.DmxPersonality;
using QuataNex.RdmEmulator.PidHandlers;
using QuataNex.RdmEmulator.StorageTypes;

namespace QuataNex.RdmEmulator.StandardResponders
{
    /// <summary>
    /// 3 circuit LED driver
    /// </summary>
    [VirtualRdmResponder("OC - RGB LED Driver", LicenceType.EXPLORER, "3 circuit led driver with intensity master.", true)]
    public class RdmLedDriver : ARdmResponder
    {
        /// <summary>
        /// Static counter shared by all instances. Each call to SetupDefaultSharedStore uses one
        /// value for the label, e.g. the first driver is "LED Driver 1" and leaves C at 2.
        /// </summary>
        private static int C = 1;
        /// <summary>
        /// Default Constructor sets the manufacturer code to 0x4F43 (20291)
        /// </summary>
        public RdmLedDriver()
            : this(new RdmUid(20291, true))
        {
        }

        /// <summary>
        /// Construct using the given manufacturer code
        /// </summary>
        /// <param name="manufacturerCode"></param>
        public RdmLedDriver(ushort manufacturerCode)
            : this(new RdmUid(manufacturerCode, true))
        {
        }

        /// <summary>
        /// Construct using the given responder UID
        /// </summary>
        /// <param name="uid"></param>
        public RdmLedDriver(RdmUid uid)
            : base(uid)
        {
            RunSetups();
        }

        /// <summary>
        /// Registers the address, info and counter stores. The counter store gets null for its last
        /// two arguments where the dimmer packs pass 1. Matching that, no lamp hours or lamp
        /// strikes handlers are registered for this responder.
        /// </summary>
        protected override void SetupDefaultSharedStore()
        {
            /*
             *  Set up the stores that hold all data that can be referenced by handlers
             */
            /*
             * Set up DMX address storage
             */
            SetSharedStorage(new DmxAddressStore(this, 1, 1));

            SetSharedStorage(new DeviceInfoStore(this, 0x51, 0x509, 1, "Emulated V1", "Emulated RGBW LED Dimmer", "QuataNex (Emulated)", "LED Driver " + C++));
            /*
             * Set up Device Counters 
             */
            SetSharedStorage(new DeviceCounterStore(this, 1, 1, null, null));
        }

        protected override void SetupPersonalities()
        {
            // A byte counter assigns slot offsets in order; because of the post-increment, the
            // first slot gets 0.
            byte slot = 0x00;
            // 8-bit layout has four slots: 0 intensity, 1 red, 2 green, 3 blue.
            personalityStorage.AddPersonality("8 bit RGB",
                new DmxPersonality.DmxSlot(slot++, Constants.RDM_SLOT_ID_DEFINITION.SD_INTENSITY),
                new DmxPersonality.DmxSlot(slot++, Constants.RDM_SLOT_ID_DEFINITION.SD_COLOR_ADD_RED),
                new DmxPersonality.DmxSlot(slot++, Constants.RDM_SLOT_ID_DEFINITION.SD_COLOR_ADD_GREEN),
                new DmxPersonality.DmxSlot(slot++, Constants.RDM_SLOT_ID_DEFINITION.SD_COLOR_ADD_BLUE));

            // Reset so that the second personality also numbers its slots from 0 instead of
            // continuing at 4.
            slot = 0x00;
            // 16-bit layout has eight slots, with each coarse slot followed by an ST_SEC_FINE
            // slot. The fine slot's third argument is the offset of the coarse slot before it.
            // Example: red coarse is slot 2 and its fine slot 3 carries 0x02; blue coarse is slot
            // 6 and fine slot 7 carries 0x06.
            personalityStorage.AddPersonality("16 bit RGB",
                new DmxPersonality.DmxSlot(slot++, Constants.RDM_SLOT_ID_DEFINITION.SD_INTENSITY),
                new DmxPersonality.DmxSlot(slot++, Constants.RDM_SLOT_ID_TYPE.ST_SEC_FINE, 0x00, Constants.RDM_SLOT_ID_DEFINITION.SD_INTENSITY),
                new DmxPersonality.DmxSlot(slot++, Constants.RDM_SLOT_ID_DEFINITION.SD_COLOR_ADD_RED),
                new DmxPersonality.DmxSlot(slot++, Constants.RDM_SLOT_ID_TYPE.ST_SEC_FINE, 0x02, Constants.RDM_SLOT_ID_DEFINITION.SD_COLOR_ADD_RED),
                new DmxPersonality.DmxSlot(slot++, Constants.RDM_SLOT_ID_DEFINITION.SD_COLOR_ADD_GREEN),
                new DmxPersonality.DmxSlot(slot++, Constants.RDM_SLOT_ID_TYPE.ST_SEC_FINE, 0x04, Constants.RDM_SLOT_ID_DEFINITION.SD_COLOR_ADD_GREEN),
                new DmxPersonality.DmxSlot(slot++, Constants.RDM_SLOT_ID_DEFINITION.SD_COLOR_ADD_BLUE),
                new DmxPersonality.DmxSlot(slot++, Constants.RDM_SLOT_ID_TYPE.ST_SEC_FINE, 0x06, Constants.RDM_SLOT_ID_DEFINITION.SD_COLOR_ADD_BLUE));
        }

        protected override void SetupDefaultPidHandlers()
        {
            // Unlike the dimmer packs, this list adds personality description, personality and
            // slot info handlers, which expose the two layouts above. Lamp counter handlers are
            // left out.
            PidHandlerStorage.AddPidHandler(
                new DeviceInfoHandler(this),
                new SupportedParametersHandler(this, 100, false),
                new SoftwareVersionHandler(this),
                new GetDmxAddressHandler(this),
                new SetDmxAddressHandler(this),
                new GetDeviceHoursHandler(this),
                new GetPowerCyclesHandler(this),
                new GetDeviceLabelHandler(this),
                new SetDeviceLabelHandler(this),
                new ManufactuerLableHandler(this),
                new DeviceModelDescriptionHandler(this),
                new QueuedMessagesHandler(this),
                new GetIdentifyHandler(this),
                new SetIdentifyHandler(this),
                new GetDmxPersonalityDescriptionHandler(this),
                new GetDmxPersonalityHandler(this),
                new SetDmxPersonalityHandler(this),
                new GetSlotInfoHandler(this),
                new GetSlotInfoDescriptionHandler(this)
                );
        }
    }
}
