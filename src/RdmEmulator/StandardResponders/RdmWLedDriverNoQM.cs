/*
 * Emulates the same single-channel white LED driver as RdmWLedDriver, with 8-bit and 16-bit
 * personalities, but without queued messages. A NullQueuedMessageStack is set before RunSetups,
 * and QueuedMessagesHandler is left out of the handler list.
 */
using QuataNex.Common.Protocols.E120;
using QuataNex.RdmEmulator.PidHandlers;
using QuataNex.RdmEmulator.QueuedMessages;
using QuataNex.RdmEmulator.StorageTypes;
using QuataNex.Common;

namespace QuataNex.RdmEmulator.StandardResponders
{
    /// <summary>
    /// RDM Responder class for a single channel led driver without queued messages.
    /// </summary>
    [VirtualRdmResponder(name: "OC - Single Led Driver (no QM)", licence: LicenceType.EXPLORER, description: "Single channel LED driver without queued message support.", extraNetworking: true)]
    public class RdmWLedDriverNoQM : ARdmResponder
    {
        /// <summary>
        /// Default Constructor
        /// </summary>
        public RdmWLedDriverNoQM()
            : this(new RdmUid(20291))
        { }

        /// <summary>
        /// Constructor which takes ESTA manufacturer code and builds UID from it.
        /// </summary>
        /// <param name="manufacturerCode">ESTA manufacturer code for this device.</param>
        public RdmWLedDriverNoQM(ushort manufacturerCode)
            : this(new RdmUid(manufacturerCode))
        { }

        public RdmWLedDriverNoQM(RdmUid uid)
            : base(uid)
        {
            // The null stack is set before RunSetups, so setup runs with queued messages already
            // disabled.
            queuedMessageStack = new NullQueuedMessageStack(this);
            RunSetups();
        }

        protected override void SetupDefaultSharedStore()
        {
            SetSharedStorage(new DmxAddressStore(this, 1));

            // This class keeps its own static counter, so its first instance is also labelled
            // "White LED Driver 1", the same as the first RdmWLedDriver.
            SetSharedStorage(new DeviceInfoStore(
                    this,
                    48,
                    1289,
                    1,
                    "Emulated V1",
                    "Emulated W LED Dimmer",
                    "Brightwell Fixtures (Emulated)",
                    "White LED Driver " + (RdmWLedDriverNoQM.deviceCounter++).ToString()
                    ));

            SetSharedStorage(new DeviceCounterStore(
                    this,
                    1,
                    1
                    ));
        }

        protected override void SetupPersonalities()
        {
            byte slotOffset = 0;

            //Setup personalities.
            this.personalityStorage.AddPersonality("8 bit", new DmxPersonality.DmxSlot[]{
                    new DmxPersonality.DmxSlot(slotOffset++, Constants.RDM_SLOT_ID_DEFINITION.SD_INTENSITY),
            });

            //Setup personalities.
            slotOffset = 0;
            // The offset is reset to 0 because slot numbering starts afresh for each personality.
            // Slot 1 refers back to slot 0 as its coarse intensity byte.
            this.personalityStorage.AddPersonality("16 bit", new DmxPersonality.DmxSlot[]{
                    new DmxPersonality.DmxSlot(slotOffset++, Constants.RDM_SLOT_ID_DEFINITION.SD_INTENSITY),
                    new DmxPersonality.DmxSlot(slotOffset++, Constants.RDM_SLOT_ID_TYPE.ST_SEC_FINE, 0, Constants.RDM_SLOT_ID_DEFINITION.SD_INTENSITY),
            });
            return;
        }

        protected override void SetupDefaultPidHandlers()
        {
            // Matches the RdmWLedDriver list except for two differences. QueuedMessagesHandler is
            // missing, and so are GetSlotInfoHandler and GetSlotInfoDescriptionHandler.
            PidHandlerStorage.AddPidHandler(
                new AHandler[]
                {
                    new DeviceInfoHandler(this),
                    new SupportedParametersHandler(this),
                    new SoftwareVersionHandler(this),
                    new GetDmxAddressHandler(this),
                    new SetDmxAddressHandler(this),
                    new GetDeviceHoursHandler(this),
                    new GetPowerCyclesHandler(this),
                    new GetDeviceLabelHandler(this),
                    new SetDeviceLabelHandler(this),
                    new ManufactuerLableHandler(this),
                    new DeviceModelDescriptionHandler(this),

                    new GetIdentifyHandler(this),
                    new SetIdentifyHandler(this),

                    new GetDmxPersonalityDescriptionHandler(this),
                    new GetDmxPersonalityHandler(this),
                    new SetDmxPersonalityHandler(this),
                }
            );

            return;
        }

        /// <summary>
        /// Counts instances of this class only, starting from 1.
        /// </summary>
        private static int deviceCounter = 1;
    }
}
