/*
 * Emulates a single-channel white LED driver that registers only six PID handlers. It has no
 * queued-message support: a NullQueuedMessageStack replaces the default before setup. Its one
 * personality has no name and a single intensity slot.
 */
using QuataNex.Common;
using QuataNex.Common.Protocols.E120;
using QuataNex.RdmEmulator.PidHandlers;
using QuataNex.RdmEmulator.QueuedMessages;
using QuataNex.RdmEmulator.StorageTypes;
namespace QuataNex.RdmEmulator.StandardResponders
{
    /// <summary>
    /// RDM Responder class for a single channel led driver supporting only the mandatory PIDs.
    /// </summary>
    [VirtualRdmResponder(name: "OC - Single Led Driver (mandatory PIDs only)", licence: LicenceType.EXPLORER, description: "Single channel LED driver which only supports the mandatory PIDs.", extraNetworking: true)]
    public class RdmWLedDriverNoPIDs : ARdmResponder
    {
        /// <summary>
        /// Default Constructor
        /// </summary>
        public RdmWLedDriverNoPIDs()
            : this(new RdmUid(20291))
        { }

        /// <summary>
        /// Constructor which takes ESTA manufacturer code and builds UID from it.
        /// </summary>
        /// <param name="manufacturerCode">ESTA manufacturer code for this device.</param>
        public RdmWLedDriverNoPIDs(ushort manufacturerCode)
            : this(new RdmUid(manufacturerCode))
        { }

        public RdmWLedDriverNoPIDs(RdmUid uid)
            : base(uid)
        {
            // Assigned before RunSetups, so the setup steps already see the null stack instead of
            // any stack the base constructor may have set.
            queuedMessageStack = new NullQueuedMessageStack(this);
            RunSetups();
        }

        protected override void SetupDefaultSharedStore()
        {
            SetSharedStorage(new DmxAddressStore(this, 1));

            // Labels follow the same "White LED Driver N" pattern as RdmWLedDriver but come from
            // this class's own counter, so the two classes can produce the same label.
            SetSharedStorage(new DeviceInfoStore(
                    this,
                    51,
                    1289,
                    1,
                    "Emulated V1",
                    "Emulated W LED Dimmer",
                    "Brightwell Fixtures (Emulated)",
                    "White LED Driver " + (RdmWLedDriverNoPIDs.deviceCounter++).ToString()
                    ));

            SetSharedStorage(new DeviceCounterStore(
                    this,
                    1,
                    1
                    ));
        }

        protected override void SetupPersonalities()
        {
            // The personality is added with a null name, and its single slot sits at offset 0.
            this.personalityStorage.AddPersonality(
                null,
                new DmxPersonality.DmxSlot[]
                {
                    new DmxPersonality.DmxSlot(0, Constants.RDM_SLOT_ID_DEFINITION.SD_INTENSITY),
                }
            );
            return;
        }

        protected override void SetupDefaultPidHandlers()
        {
            // The list has no SupportedParametersHandler, queued message handler, label handlers
            // or personality handlers. Device info, software version, DMX address and identify are
            // all that get handled.
            PidHandlerStorage.AddPidHandler(
                new AHandler[]
                {
                    new DeviceInfoHandler(this),
                    new SoftwareVersionHandler(this),
                    new GetDmxAddressHandler(this),
                    new SetDmxAddressHandler(this),

                    new GetIdentifyHandler(this),
                    new SetIdentifyHandler(this),
                }
            );

            return;
        }

        private static int deviceCounter = 1;
    }
}
