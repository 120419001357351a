/*
 * Emulates a moving-head fixture with CMY colour mixing as an RDM responder, so a controller can
 * discover it and read or change its settings. Every constructor chains to the UID constructor,
 * which calls RunSetups once the base class has taken the UID. The overrides then fill in the
 * device: shared storage for the DMX address, device information, counters, and moving, display
 * and lamp settings; the PID handlers that answer GET and SET requests against that storage; two
 * DMX personalities; and one temperature sensor. The static counter is shared by every instance in
 * the process, so each emulated device gets a differently numbered label.
 */
using QuataNex.Common;
using QuataNex.Common.Protocols.E120;
using static QuataNex.Common.Protocols.E120.Constants;
using QuataNex.RdmEmulator.PidHandlers;
using QuataNex.RdmEmulator.Sensors;
using QuataNex.RdmEmulator.StorageTypes;

namespace QuataNex.RdmEmulator.StandardResponders
{
	/// <summary>
	/// A RDM Reponder emulating a moving CMY profile.
	/// </summary>
	[VirtualRdmResponder("OC - Moving CMY Profile", LicenceType.EXPLORER, "", true)]
    public class RdmMovingCMYProfile: ARdmResponder
    {
        /// <summary>
        /// Counter used to give each emulated instance its own device label.
        /// </summary>
        private static int instanceCount = 1;

        /// <summary>
        /// Constructor - uses the default OC UID.
        /// </summary>
        public RdmMovingCMYProfile() : this(new RdmUid(0x4F43, true))
        {
        }

        /// <summary>
        /// Constructor, uses a custom UID.
        /// </summary>
        /// <param name="manufacturerCode">The manufacturer code to use</param>
        /// <seealso cref="RdmUid.RdmUid(ushort, bool)"/>
        public RdmMovingCMYProfile(ushort manufacturerCode) : this(new RdmUid(manufacturerCode, true)) { }

        /// <summary>
        /// Constructor, uses a custom UID.
        /// </summary>
        /// <param name="uid">The uid to use</param>
        public RdmMovingCMYProfile(RdmUid uid): base(uid)
        {
            // RunSetups is called only here, after base(uid) has run, so the base state exists
            // before any storage, handlers, personalities or sensors are added. The parameterless
            // constructor and the manufacturer-code constructor both chain into this one, so every
            // new instance makes exactly one RunSetups call. The parameterless form builds its UID
            // from 0x4F43 and passes true, the same way the manufacturer-code form builds its UID
            // from the given code. The static instanceCount is used with a post-increment in
            // SetupDefaultSharedStore, so the first call labels a device "CMY Profile 1", the next
            // "CMY Profile 2", and so on.
            this.RunSetups();
        }

        #region ARdmResponder Implementations
        /// <summary>
        /// Sets up the default storage components.
        /// </summary>
        protected override void SetupDefaultSharedStore()
        {
            // Set Default DMX Address (Mandatory)
            SetSharedStorage(new DmxAddressStore(this, 1, 1));

            // Setup Device Information settings (Mandatory)
            SetSharedStorage(
                new DeviceInfoStore(
                    this,
                    (ushort)129,
                    (ushort)258,
                    (uint)2,
                    "Emulated V1",
                    "Emulated CMY Moving Profile",
                    "QuataNex (Emulated)",
                    "CMY Profile " + instanceCount++));

           // Setup Device Counters
            SetSharedStorage(new DeviceCounterStore(this, 1U, 1U, 1U, 1U));

            //Setup Moving Settings
            SetSharedStorage(new MovingSettingsStore(this));

            //setup display settings
            SetSharedStorage(new DisplaySettingsStore(this));

            //setup lamp settings
            SetSharedStorage(new LampSettingsStore(this));
        }

        /// <summary>
        /// Sets up the default PID Handlers.
        /// </summary>
        protected override void SetupDefaultPidHandlers()
        {
            //Setup handlers for default PIDs :
            this.PidHandlerStorage.AddPidHandler(
                new DeviceInfoHandler(this),
                new SupportedParametersHandler(this, 100, false),
                new SoftwareVersionHandler(this),
                new GetDmxAddressHandler(this),
                new SetDmxAddressHandler(this),
                new GetDmxPersonalityHandler(this),
                new SetDmxPersonalityHandler(this),
                new GetDmxPersonalityDescriptionHandler(this),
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
                new SetIdentifyHandler(this),
                new GetPanInvertHandler(this),
                new SetPanInvertHandler(this),
                new GetTiltInvertHandler(this),
                new SetTiltInvertHandler(this),
                new GetPanTiltSwapHandler(this),
                new SetPanTiltSwapHandler(this),
                new GetDisplayInvertHandler(this),
                new SetDisplayInvertHandler(this),
                new GetDisplayLevelHandler(this),
                new SetDisplayLevelHandler(this),
                new GetLampStateHandler(this),
                new SetLampStateHandler(this),
                new GetLampOnModeHandler(this),
                new SetLampOnModeHandler(this),
                new GetSensorDefinitionHandler(this),
                new GetSensorValueHandler(this),
                new SetSensorValueHandler(this),
                new SetRecordSensorHandler(this));

        }


        /// <summary>
        /// Sets up the personalities for this responder.
        /// </summary>
        protected override void SetupPersonalities()
        {
            // The basic personality has 23 slots, numbered 0 to 22 with no gaps. Slot 0 has a
            // default of 35 and every other slot defaults to 0. Secondary slots name their parent
            // by its slot number. Slot 7 is the rotation for wheel slot 6, slot 8 is the fine part
            // of slot 7 rather than of the wheel, slot 10 is the control slot for slot 9, and
            // slots 18 and 20 are the fine bytes for Pan at 17 and Tilt at 19. Pan and Tilt
            // therefore each take two slots, coarse then fine. If a slot is inserted, every later
            // slot number and every parent number that points past it must be shifted.
            this.personalityStorage.AddPersonality("16 bit basic mode",
                new DmxPersonality.DmxSlot(0, RDM_SLOT_ID_DEFINITION.SD_STROBE, (byte)35, "Shutter, strobe, reset, lamp on/off"),
                new DmxPersonality.DmxSlot(1, RDM_SLOT_ID_DEFINITION.SD_INTENSITY, (byte)0, "Dimmer"),
                new DmxPersonality.DmxSlot(2, RDM_SLOT_ID_DEFINITION.SD_COLOR_SUB_CYAN, (byte)0, "Cyan"),
                new DmxPersonality.DmxSlot(3, RDM_SLOT_ID_DEFINITION.SD_COLOR_SUB_MAGENTA, (byte)0, "Magenta"),
                new DmxPersonality.DmxSlot(4, RDM_SLOT_ID_DEFINITION.SD_COLOR_SUB_YELLOW, (byte)0, "Yellow"),
                new DmxPersonality.DmxSlot(5, RDM_SLOT_ID_DEFINITION.SD_COLOR_WHEEL, (byte)0, "Colour Wheel"),
                new DmxPersonality.DmxSlot(6, RDM_SLOT_ID_DEFINITION.SD_ROTO_GOBO_WHEEL, (byte)0, "Rotating GOBO Wheel 1"),
                new DmxPersonality.DmxSlot(7, RDM_SLOT_ID_TYPE.ST_SEC_ROTATION, 6, RDM_SLOT_ID_DEFINITION.SD_ROTO_GOBO_WHEEL, (byte)0, "GOBO Wheel 1 Rotate"),
                new DmxPersonality.DmxSlot(8, RDM_SLOT_ID_TYPE.ST_SEC_FINE, 7, RDM_SLOT_ID_DEFINITION.SD_ROTO_GOBO_WHEEL, (byte)0, "GOBO Wheel 1 Rotate Fine"),
                new DmxPersonality.DmxSlot(9, RDM_SLOT_ID_DEFINITION.SD_STATIC_GOBO_WHEEL, (byte)0, "Static GOBO Wheel 2"),
                new DmxPersonality.DmxSlot(10, RDM_SLOT_ID_TYPE.ST_SEC_CONTROL, 9, RDM_SLOT_ID_DEFINITION.SD_STATIC_GOBO_WHEEL, (byte)0, "GOBO Wheel 2 Macros"),
                new DmxPersonality.DmxSlot(11, RDM_SLOT_ID_DEFINITION.SD_EFFECTS_WHEEL, (byte)0, "Animation Wheel (position and function)"),
                new DmxPersonality.DmxSlot(12, RDM_SLOT_ID_DEFINITION.SD_EFFECTS_WHEEL, (byte)0, "Animation Wheel (index angled position)"),
                new DmxPersonality.DmxSlot(13, RDM_SLOT_ID_DEFINITION.SD_PRISM_WHEEL, (byte)0, "Prism"),
                new DmxPersonality.DmxSlot(14, RDM_SLOT_ID_DEFINITION.SD_BEAM_SIZE_IRIS, (byte)0, "Iris"),
                new DmxPersonality.DmxSlot(15, RDM_SLOT_ID_DEFINITION.SD_EDGE, (byte)0, "Focus"),
                new DmxPersonality.DmxSlot(16, RDM_SLOT_ID_DEFINITION.SD_ZOOM, (byte)0, "Zoom"),
                new DmxPersonality.DmxSlot(17, RDM_SLOT_ID_DEFINITION.SD_PAN, (byte)0, "Pan"),
                new DmxPersonality.DmxSlot(18, RDM_SLOT_ID_TYPE.ST_SEC_FINE, 17, RDM_SLOT_ID_DEFINITION.SD_PAN, (byte)0, "Pan Fine"),
                new DmxPersonality.DmxSlot(19, RDM_SLOT_ID_DEFINITION.SD_TILT, (byte)0, "Tilt"),
                new DmxPersonality.DmxSlot(20, RDM_SLOT_ID_TYPE.ST_SEC_FINE, 19, RDM_SLOT_ID_DEFINITION.SD_TILT, (byte)0, "Tilt Fine"),
                new DmxPersonality.DmxSlot(21, RDM_SLOT_ID_DEFINITION.SD_FIXTURE_SPEED, (byte)0, "Pan/Tilt Speed"),
                new DmxPersonality.DmxSlot(22, RDM_SLOT_ID_DEFINITION.SD_FIXTURE_SPEED, (byte)0, "Effects Speed")
                );

              // The extended personality is added after the basic one and has 31 slots, numbered 0
              // to 30. It keeps the basic layout but adds a fine slot directly after Dimmer, Cyan,
              // Magenta, Yellow, Colour Wheel, Iris, Focus and Zoom. These eight extra slots move
              // every later slot forward. For example, Pan moves from 17 in basic mode to 25 here,
              // so its fine slot is 26 and points back to 25. Gobo rotation fine, at 13, still
              // points to the rotation slot at 12 and not to the wheel at 11. Both personalities
              // have two SD_FIXTURE_SPEED slots and two SD_EFFECTS_WHEEL slots, which are told
              // apart only by their descriptions.
              this.personalityStorage.AddPersonality("16 bit extended mode",
                new DmxPersonality.DmxSlot(0, RDM_SLOT_ID_DEFINITION.SD_STROBE, (byte)35, "Shutter, strobe, reset, lamp on/off"),
                new DmxPersonality.DmxSlot(1, RDM_SLOT_ID_DEFINITION.SD_INTENSITY, (byte)0, "Dimmer"),
                new DmxPersonality.DmxSlot(2, RDM_SLOT_ID_TYPE.ST_SEC_FINE, 1, RDM_SLOT_ID_DEFINITION.SD_INTENSITY, (byte)0, "Dimmer Fine"),
                new DmxPersonality.DmxSlot(3, RDM_SLOT_ID_DEFINITION.SD_COLOR_SUB_CYAN, (byte)0, "Cyan"),
                new DmxPersonality.DmxSlot(4, RDM_SLOT_ID_TYPE.ST_SEC_FINE,3, RDM_SLOT_ID_DEFINITION.SD_COLOR_SUB_CYAN, (byte)0, "Cyan Fine"),
                new DmxPersonality.DmxSlot(5, RDM_SLOT_ID_DEFINITION.SD_COLOR_SUB_MAGENTA, (byte)0, "Magenta"),
                new DmxPersonality.DmxSlot(6, RDM_SLOT_ID_TYPE.ST_SEC_FINE, 5, RDM_SLOT_ID_DEFINITION.SD_COLOR_SUB_MAGENTA, (byte)0, "Magenta Fine"),
                new DmxPersonality.DmxSlot(7, RDM_SLOT_ID_DEFINITION.SD_COLOR_SUB_YELLOW, (byte)0, "Yellow"),
                new DmxPersonality.DmxSlot(8, RDM_SLOT_ID_TYPE.ST_SEC_FINE, 7, RDM_SLOT_ID_DEFINITION.SD_COLOR_SUB_YELLOW, (byte)0, "Yellow Fine"),
                new DmxPersonality.DmxSlot(9, RDM_SLOT_ID_DEFINITION.SD_COLOR_WHEEL, (byte)0, "Colour Wheel"),
                new DmxPersonality.DmxSlot(10, RDM_SLOT_ID_TYPE.ST_SEC_FINE, 9, RDM_SLOT_ID_DEFINITION.SD_COLOR_WHEEL, (byte)0, "Colour Wheel Fine"),
                new DmxPersonality.DmxSlot(11, RDM_SLOT_ID_DEFINITION.SD_ROTO_GOBO_WHEEL, (byte)0, "Rotating GOBO Wheel 1"),
                new DmxPersonality.DmxSlot(12, RDM_SLOT_ID_TYPE.ST_SEC_ROTATION, 11, RDM_SLOT_ID_DEFINITION.SD_ROTO_GOBO_WHEEL, (byte)0, "GOBO Wheel 1 Rotate"),
                new DmxPersonality.DmxSlot(13, RDM_SLOT_ID_TYPE.ST_SEC_FINE, 12, RDM_SLOT_ID_DEFINITION.SD_ROTO_GOBO_WHEEL, (byte)0, "GOBO Wheel 1 Rotate Fine"),
                new DmxPersonality.DmxSlot(14, RDM_SLOT_ID_DEFINITION.SD_STATIC_GOBO_WHEEL, (byte)0, "Static GOBO Wheel 2"),
                new DmxPersonality.DmxSlot(15, RDM_SLOT_ID_TYPE.ST_SEC_CONTROL, 14, RDM_SLOT_ID_DEFINITION.SD_STATIC_GOBO_WHEEL, (byte)0, "GOBO Wheel 2 Macros"),
                new DmxPersonality.DmxSlot(16, RDM_SLOT_ID_DEFINITION.SD_EFFECTS_WHEEL, (byte)0, "Animation Wheel (position and function)"),
                new DmxPersonality.DmxSlot(17, RDM_SLOT_ID_DEFINITION.SD_EFFECTS_WHEEL, (byte)0, "Animation Wheel (index angled position)"),
                new DmxPersonality.DmxSlot(18, RDM_SLOT_ID_DEFINITION.SD_PRISM_WHEEL, (byte)0, "Prism"),
                new DmxPersonality.DmxSlot(19, RDM_SLOT_ID_DEFINITION.SD_BEAM_SIZE_IRIS, (byte)0, "Iris"),
                new DmxPersonality.DmxSlot(20, RDM_SLOT_ID_TYPE.ST_SEC_FINE, 19, RDM_SLOT_ID_DEFINITION.SD_BEAM_SIZE_IRIS, (byte)0, "Iris Fine"),
                new DmxPersonality.DmxSlot(21, RDM_SLOT_ID_DEFINITION.SD_EDGE, (byte)0, "Focus"),
                new DmxPersonality.DmxSlot(22, RDM_SLOT_ID_TYPE.ST_SEC_FINE,21, RDM_SLOT_ID_DEFINITION.SD_EDGE, (byte)0, "Focus Fine"),
                new DmxPersonality.DmxSlot(23, RDM_SLOT_ID_DEFINITION.SD_ZOOM, (byte)0, "Zoom"),
                new DmxPersonality.DmxSlot(24, RDM_SLOT_ID_TYPE.ST_SEC_FINE,23, RDM_SLOT_ID_DEFINITION.SD_ZOOM, (byte)0, "Zoom Fine"),
                new DmxPersonality.DmxSlot(25, RDM_SLOT_ID_DEFINITION.SD_PAN, (byte)0, "Pan"),
                new DmxPersonality.DmxSlot(26, RDM_SLOT_ID_TYPE.ST_SEC_FINE, 25, RDM_SLOT_ID_DEFINITION.SD_PAN, (byte)0, "Pan Fine"),
                new DmxPersonality.DmxSlot(27, RDM_SLOT_ID_DEFINITION.SD_TILT, (byte)0, "Tilt"),
                new DmxPersonality.DmxSlot(28, RDM_SLOT_ID_TYPE.ST_SEC_FINE, 27, RDM_SLOT_ID_DEFINITION.SD_TILT, (byte)0,"Tilt Fine"),
                new DmxPersonality.DmxSlot(29, RDM_SLOT_ID_DEFINITION.SD_FIXTURE_SPEED, (byte)0, "Pan/Tilt Speed"),
                new DmxPersonality.DmxSlot(30, RDM_SLOT_ID_DEFINITION.SD_FIXTURE_SPEED,(byte)0, "Effects Speed")
                );


        }

        /// <summary>
        /// Sets up any sensors required for this responder
        /// </summary>
        protected override void SetupSensors()
        {
            // Adds a single root sensor with number 0. It is a temperature sensor in centigrade
            // with no prefix, described as "PCB Temperature". The four sensor handlers registered
            // in SetupDefaultPidHandlers (definition, value get, value set, and record) are the
            // PID handlers this responder has for sensor requests, and this is the only sensor
            // defined for them to report. The second argument passed to AddSensor is null. A
            // further sensor would need its own sensor number, distinct from 0.
            this.RootSensorStorage.AddSensor(
                new RdmSensorDefinition(
                    this,
                    0,
                    RDM_SENSOR_TYPES.TEMPERATURE,
                    RDM_SENSOR_UNITS.CENTIGRADE,
                    RDM_SENSOR_PREFIX.NONE,
                    "PCB Temperature",
                    false,
                    0,
                    70,
                    10,
                    50,
                    false,
                    false),
                null);
        }
        #endregion
    }
}
