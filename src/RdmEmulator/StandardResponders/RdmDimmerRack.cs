/*
 * Emulates a 48-circuit dimmer rack as a virtual RDM responder that tools can discover and query.
 * Every constructor ends in the UID constructor, which calls RunSetups once per instance. The
 * three overrides below fill that run: shared stores for address, device identity and counters,
 * one personality of 48 intensity slots, and the handlers that answer the supported parameters.
 * The handlers take the responder itself, so the data they read or change is whatever these stores
 * and the personality hold.
 */
using QuataNex.Common;
using QuataNex.Common.Protocols.E120;
using static QuataNex.Common.Protocols.E120.DmxPersonality;
using QuataNex.RdmEmulator.PidHandlers;
using QuataNex.RdmEmulator.StorageTypes;

namespace QuataNex.RdmEmulator.StandardResponders
{
    [VirtualRdmResponder("NL - 48 circuit dimmer", LicenceType.EXPLORER, "", true)]
    public class RdmDimmerRack : ARdmResponder
    {
        /// <summary>
        /// Shared by every rack in the process, not per instance. SetupDefaultSharedStore reads it
        /// with a post-increment, so the first rack built is labelled "Dimmer Rack 1" and leaves
        /// the counter at 2, the next gets "Dimmer Rack 2", and so on. The number grows with each
        /// setup run, not with the number of racks still alive.
        /// </summary>
        static int rackCount = 1;

        public RdmDimmerRack() : this(new RdmUid(0x4F43, true)) { }  // the maker's own manufacturer code is the default responder
        /// <summary>
        /// Builds the UID from the given manufacturer code and forwards it, so this path also runs
        /// the setups.
        /// </summary>
        public RdmDimmerRack(ushort manufacturerCode) : this(new RdmUid(manufacturerCode, true)) { }
        /// <summary>
        /// Only this constructor calls RunSetups; the other two chain into it. A new constructor
        /// that skips this chain would leave the stores, personality and handlers empty.
        /// </summary>
        public RdmDimmerRack(RdmUid uid) : base(uid) { RunSetups(); }

        #region Setups
        /// <summary>
        /// Registers the stores the handlers share. The label string consumes a rack number here,
        /// so running this setup twice on one rack would skip a number.
        /// </summary>
        protected override void SetupDefaultSharedStore()
        {
            // Gives the responder its DMX address store; the address get and set handlers below
            // work against this shared state.
            SetSharedStorage(new DmxAddressStore(this, 1, 1));
            // The identity strings here are what the software version, label, manufacturer and
            // model description handlers can report; the label carries the rack number from
            // rackCount.
            SetSharedStorage(new DeviceInfoStore(this, 0x12, 0x501, 1, 
                "Emulated V1", "Emulated Dimmer Rack", 
                "Northlight Labs (Emulated)", "Dimmer Rack " + rackCount++));
            // Backs the device hours and power cycles handlers registered below.
            SetSharedStorage(new DeviceCounterStore(this));
        }

        /// <summary>
        /// Defines one personality whose slots all carry the intensity slot definition, one per
        /// circuit.
        /// </summary>
        protected override void SetupPersonalities()
        {
            // Slot offset counter. Each slot takes c++ in order, so offsets run 0, 1, 2 … 47 with
            // no gaps across the 48 slots. A slot added or removed must keep using c++ in
            // sequence, or later offsets shift or repeat.
            ushort c = 0;
            // Short alias for the inherited personality storage, used only to keep the long call
            // below readable.
            var p = personalityStorage;
            p.AddPersonality(null, new DmxPersonality.DmxSlot(c++, Constants.RDM_SLOT_ID_DEFINITION.SD_INTENSITY),
                                   new DmxPersonality.DmxSlot(c++, Constants.RDM_SLOT_ID_DEFINITION.SD_INTENSITY),
                                   new DmxPersonality.DmxSlot(c++, Constants.RDM_SLOT_ID_DEFINITION.SD_INTENSITY),
                                   new DmxPersonality.DmxSlot(c++, Constants.RDM_SLOT_ID_DEFINITION.SD_INTENSITY),
                                   new DmxPersonality.DmxSlot(c++, Constants.RDM_SLOT_ID_DEFINITION.SD_INTENSITY),
                                   new DmxPersonality.DmxSlot(c++, Constants.RDM_SLOT_ID_DEFINITION.SD_INTENSITY),
                                   new DmxPersonality.DmxSlot(c++, Constants.RDM_SLOT_ID_DEFINITION.SD_INTENSITY),
                                   new DmxPersonality.DmxSlot(c++, Constants.RDM_SLOT_ID_DEFINITION.SD_INTENSITY),
                                   new DmxPersonality.DmxSlot(c++, Constants.RDM_SLOT_ID_DEFINITION.SD_INTENSITY),
                                   new DmxPersonality.DmxSlot(c++, Constants.RDM_SLOT_ID_DEFINITION.SD_INTENSITY),
                                   new DmxPersonality.DmxSlot(c++, Constants.RDM_SLOT_ID_DEFINITION.SD_INTENSITY),
                                   new DmxPersonality.DmxSlot(c++, Constants.RDM_SLOT_ID_DEFINITION.SD_INTENSITY),
                                   new DmxPersonality.DmxSlot(c++, Constants.RDM_SLOT_ID_DEFINITION.SD_INTENSITY),
                                   new DmxPersonality.DmxSlot(c++, Constants.RDM_SLOT_ID_DEFINITION.SD_INTENSITY),
                                   new DmxPersonality.DmxSlot(c++, Constants.RDM_SLOT_ID_DEFINITION.SD_INTENSITY),
                                   new DmxPersonality.DmxSlot(c++, Constants.RDM_SLOT_ID_DEFINITION.SD_INTENSITY),
                                   new DmxPersonality.DmxSlot(c++, Constants.RDM_SLOT_ID_DEFINITION.SD_INTENSITY),
                                   new DmxPersonality.DmxSlot(c++, Constants.RDM_SLOT_ID_DEFINITION.SD_INTENSITY),
                                   new DmxPersonality.DmxSlot(c++, Constants.RDM_SLOT_ID_DEFINITION.SD_INTENSITY),
                                   new DmxPersonality.DmxSlot(c++, Constants.RDM_SLOT_ID_DEFINITION.SD_INTENSITY),
                                   new DmxPersonality.DmxSlot(c++, Constants.RDM_SLOT_ID_DEFINITION.SD_INTENSITY),
                                   new DmxPersonality.DmxSlot(c++, Constants.RDM_SLOT_ID_DEFINITION.SD_INTENSITY),
                                   new DmxPersonality.DmxSlot(c++, Constants.RDM_SLOT_ID_DEFINITION.SD_INTENSITY),
                                   new DmxPersonality.DmxSlot(c++, Constants.RDM_SLOT_ID_DEFINITION.SD_INTENSITY),
                                   new DmxPersonality.DmxSlot(c++, Constants.RDM_SLOT_ID_DEFINITION.SD_INTENSITY),
                                   new DmxPersonality.DmxSlot(c++, Constants.RDM_SLOT_ID_DEFINITION.SD_INTENSITY),
                                   new DmxPersonality.DmxSlot(c++, Constants.RDM_SLOT_ID_DEFINITION.SD_INTENSITY),
                                   new DmxPersonality.DmxSlot(c++, Constants.RDM_SLOT_ID_DEFINITION.SD_INTENSITY),
                                   new DmxPersonality.DmxSlot(c++, Constants.RDM_SLOT_ID_DEFINITION.SD_INTENSITY),
                                   new DmxPersonality.DmxSlot(c++, Constants.RDM_SLOT_ID_DEFINITION.SD_INTENSITY),
                                   new DmxPersonality.DmxSlot(c++, Constants.RDM_SLOT_ID_DEFINITION.SD_INTENSITY),
                                   new DmxPersonality.DmxSlot(c++, Constants.RDM_SLOT_ID_DEFINITION.SD_INTENSITY),
                                   new DmxPersonality.DmxSlot(c++, Constants.RDM_SLOT_ID_DEFINITION.SD_INTENSITY),
                                   new DmxPersonality.DmxSlot(c++, Constants.RDM_SLOT_ID_DEFINITION.SD_INTENSITY),
                                   new DmxPersonality.DmxSlot(c++, Constants.RDM_SLOT_ID_DEFINITION.SD_INTENSITY),
                                   new DmxPersonality.DmxSlot(c++, Constants.RDM_SLOT_ID_DEFINITION.SD_INTENSITY),
                                   new DmxPersonality.DmxSlot(c++, Constants.RDM_SLOT_ID_DEFINITION.SD_INTENSITY),
                                   new DmxPersonality.DmxSlot(c++, Constants.RDM_SLOT_ID_DEFINITION.SD_INTENSITY),
                                   new DmxPersonality.DmxSlot(c++, Constants.RDM_SLOT_ID_DEFINITION.SD_INTENSITY),
                                   new DmxPersonality.DmxSlot(c++, Constants.RDM_SLOT_ID_DEFINITION.SD_INTENSITY),
                                   new DmxPersonality.DmxSlot(c++, Constants.RDM_SLOT_ID_DEFINITION.SD_INTENSITY),
                                   new DmxPersonality.DmxSlot(c++, Constants.RDM_SLOT_ID_DEFINITION.SD_INTENSITY),
                                   new DmxPersonality.DmxSlot(c++, Constants.RDM_SLOT_ID_DEFINITION.SD_INTENSITY),
                                   new DmxPersonality.DmxSlot(c++, Constants.RDM_SLOT_ID_DEFINITION.SD_INTENSITY),
                                   new DmxPersonality.DmxSlot(c++, Constants.RDM_SLOT_ID_DEFINITION.SD_INTENSITY),
                                   new DmxPersonality.DmxSlot(c++, Constants.RDM_SLOT_ID_DEFINITION.SD_INTENSITY),
                                   new DmxPersonality.DmxSlot(c++, Constants.RDM_SLOT_ID_DEFINITION.SD_INTENSITY),
                                   new DmxPersonality.DmxSlot(c++, Constants.RDM_SLOT_ID_DEFINITION.SD_INTENSITY));
        }

        /// <summary>
        /// Sets which parameters this rack answers. Parameters that can be read and written (DMX
        /// address, device label, identify, DMX personality) get separate get and set handlers, so
        /// removing one side leaves that parameter read-only or write-only.
        /// </summary>
        protected override void SetupDefaultPidHandlers()
        {
            // All handlers are added in a single call and each is bound to this responder. The
            // slot info and slot description handlers sit alongside the personality handlers that
            // share the 48-slot personality set up above.
            PidHandlerStorage.AddPidHandler(new DeviceInfoHandler(this),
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
                                            new QueuedMessagesHandler(this),
                                            new GetIdentifyHandler(this),
                                            new SetIdentifyHandler(this),
                                            new GetDmxPersonalityHandler(this),
                                            new SetDmxPersonalityHandler(this),
                                            new GetSlotInfoHandler(this),
                                            new GetSlotInfoDescriptionHandler(this));
        }
        #endregion //Setups
    }
}
