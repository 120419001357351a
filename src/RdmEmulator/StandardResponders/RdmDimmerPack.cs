/*
 * Declares an emulated six-circuit dimmer pack responder. The constructors build or accept a UID
 * and call RunSetups. The three setup overrides then fill the responder with shared stores, RDM
 * parameter handlers and one DMX personality. Every handler is constructed with this responder, so
 * the stores registered in SetupDefaultSharedStore are the data those handlers serve.
 */
using QuataNex.Common;
using QuataNex.Common.Protocols.E120;
using static QuataNex.Common.Protocols.E120.DmxPersonality;
using QuataNex.RdmEmulator.PidHandlers;
using QuataNex.RdmEmulator.StorageTypes;

namespace QuataNex.RdmEmulator.StandardResponders
{
    /// <summary>
    /// 6 circuit dimmer pack
    /// </summary>
    [VirtualRdmResponder("OC - Dimmer pack", LicenceType.EXPLORER, "6 circuit dimmer pack.", true)]
    public class RdmDimmerPack : ARdmResponder
    {
        /// <summary>
        /// Counter that gives each pack a distinct device label. It is static, so every
        /// RdmDimmerPack instance shares it and it only grows. Example: the first pack built gets
        /// "Pack 1" and leaves C at 2, and the next gets "Pack 2".
        /// </summary>
        private static int C = 1;
        /// <summary>
        /// Default Constructor sets the manufacturer code to 0x4F43 (20291)
        /// </summary>
        public RdmDimmerPack()
            : this(new RdmUid(20291, true))
        {
        }

        /// <summary>
        /// Construct using the given manufacturer code
        /// </summary>
        /// <param name="manufacturerCode"></param>
        public RdmDimmerPack(ushort manufacturerCode)
            : this(new RdmUid(manufacturerCode, true))
        {
        }

        /// <summary>
        /// Construct using the given responder UID
        /// </summary>
        /// <param name="uid"></param>
        public RdmDimmerPack(RdmUid uid)
            : base(uid)
        {
            // Setup is triggered here, after base(uid) has run, so the overrides below can hand
            // this responder to the stores and handlers they create.
            RunSetups();
        }

        /// <summary>
        /// Registers the root's address, info and counter stores. C is read and incremented once
        /// per call, so each run of this method uses up one label number.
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
            /*
             * Set up Info Store
             */
            SetSharedStorage(new DeviceInfoStore(this, 16, 0x501, 1, "Emulated V1", "Emulated 6 Way Dimmer", "QuataNex (Emulated)", "Pack " + C++));
            /*
             * Setup Device Counters
             */
            SetSharedStorage(new DeviceCounterStore(this, 1, 1, 1, 1));
        }

        protected override void SetupDefaultPidHandlers()
        {
            // Each handler is bound to this responder, and Get and Set variants are separate
            // handlers. The list includes lamp hours and lamp strikes handlers, which the counter
            // store's last two arguments of 1 accompany.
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
                new GetLampHoursHandler(this),
                new SetLampHoursHandler(this),
                new GetLampStrikesHandler(this),
                new SetLampStrikesHandler(this),
                new ManufactuerLableHandler(this),
                new DeviceModelDescriptionHandler(this),
                new QueuedMessagesHandler(this),
                new GetIdentifyHandler(this),
                new SetIdentifyHandler(this));
        }

        protected override void SetupPersonalities()
        {
            // Adds one unnamed personality (null name) with six intensity slots at offsets 0 to 5,
            // one slot per circuit.
            personalityStorage.AddPersonality(
                null,
                new DmxPersonality.DmxSlot(0, Constants.RDM_SLOT_ID_DEFINITION.SD_INTENSITY),
                new DmxPersonality.DmxSlot(1, Constants.RDM_SLOT_ID_DEFINITION.SD_INTENSITY),
                new DmxPersonality.DmxSlot(2, Constants.RDM_SLOT_ID_DEFINITION.SD_INTENSITY),
                new DmxPersonality.DmxSlot(3, Constants.RDM_SLOT_ID_DEFINITION.SD_INTENSITY),
                new DmxPersonality.DmxSlot(4, Constants.RDM_SLOT_ID_DEFINITION.SD_INTENSITY),
                new DmxPersonality.DmxSlot(5, Constants.RDM_SLOT_ID_DEFINITION.SD_INTENSITY));
        }
    }
}
