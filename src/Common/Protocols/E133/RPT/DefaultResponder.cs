/*
 * Builds the RDM responder of an E1.33 component from the component and its virtual network
 * device. Shared stores hold the device's information and settings, and a fixed set of PID
 * handlers answers requests against them. The constructor sets Component and NetworkDevice before
 * RunSetups because the setup overrides read both. Unsolicited messages are built as if they
 * answered a broadcast request, and they reach the broker only while the component is connected.
 */
using System;
using System.Linq;
using QuataNex.Common.Protocols.E120;
using QuataNex.Common.Protocols.E120.Payloads;
using QuataNex.LPE.Core;
using QuataNex.RdmEmulator;
using QuataNex.RdmEmulator.PidHandlers;
using QuataNex.RdmEmulator.StorageTypes;
using static QuataNex.Common.Protocols.E120.Constants;

namespace QuataNex.Common.Protocols.E133.RPT
{
    /// <summary>
    /// The RDM responder of an E1.33 component (its endpoint 0): device information, labels,
    /// identify, the component's RDMnet settings and its network interface. It is part of the
    /// component, so it connects itself and does not count against the licensed responders.
    /// </summary>
    public abstract class DefaultResponder : ARdmResponder, IDefaultResponder
    {
        protected IRptDevice Component { get; }

        protected IVirtualNetworkDevice NetworkDevice { get; }

        protected DefaultResponder(IRptDevice component, RdmUid uid, IVirtualNetworkDevice networkDevice) : base(uid)
        {
            Component = component;
            NetworkDevice = networkDevice;
            // Must follow the two assignments above; a subclass's own fields are still unassigned
            // at this point, because its constructor body has not run yet.
            RunSetups();
            Connect();
        }

        /// <summary>
        /// Taken from the component, so the responder and its component always report the same CID.
        /// </summary>
        public Guid Cid => Component.Cid;

        /// <summary>
        /// Takes the UID the broker gave the component.
        /// </summary>
        public void SetDynamicUid(RdmUid value)
        {
            // Later unsolicited messages use this UID as their source, since they are built from
            // Uid at send time.
            Uid = value;
        }

        /// <summary>
        /// Sends the payload as a GET_RESPONSE from this responder to all controllers.
        /// </summary>
        public void SendUnsolicitedRdmMessage(RdmPayload payload, ushort EndpointId, ushort Subdevice = 0)
        {
            // Builds a broadcast request from this UID so GenerateResponse can turn it into a
            // reply, with the same payload as both request and response data.
            var asIfAsked = new RdmPacket(Uid, RDM_BROADCAST, Subdevice, payload);
            // The ACK carries the responder's current message count, read through its
            // IEmulatedRdmDevice implementation.
            SendUnsolicitedRdmMessage(RdmPacket.GenerateResponse(asIfAsked, payload, RDM_RESPONSE_TYPE.ACK, ((IEmulatedRdmDevice)this).MessageCount), EndpointId);
        }

        /// <summary>
        /// Nothing is sent while the component is not connected.
        /// </summary>
        public void SendUnsolicitedRdmMessage(RdmPacket payload, ushort EndpointId)
        {
            // The message is dropped, not held; nothing here resends it once the component
            // connects.
            if (!Component.IsConnected)
            {
                return;
            }
            Component.SendMessageToBroker(RptResponseFactory.BuildUnsolicitedNotification(Component, EndpointId, payload));
        }

        protected override void SetupDefaultSharedStore()
        {
            // Model ID 0x0000 and the data distribution category are fixed, while the firmware
            // version and names come from the network device.
            SetSharedStorage(new DeviceInfoStore(this, 0x0000, (ushort)RDM_PRODUCT_CATEGORIES.DATA_DISTRIBUTION, (uint)NetworkDevice.FirmwareVersionNumber,
                NetworkDevice.FirmwareVersion, NetworkDevice.ModelName, NetworkDevice.ManufacturerName, NetworkDevice.ModelName));
            SetSharedStorage(new DmxAddressStore(this));
            SetSharedStorage(new DeviceCounterStore(this));
            // Only the first network stack is reported, and First throws if the device has no
            // stacks.
            SetSharedStorage(new NetworkSettingsStore(this, NetworkDevice.NetworkStacks.First()));
            SetSharedStorage(new RdmNetSettingsStore(this, Component));
        }

        /// <summary>
        /// Left empty because the component responder registers no DMX personalities.
        /// </summary>
        protected override void SetupPersonalities()
        {
        }

        protected override void SetupDefaultPidHandlers()
        {
            // Get and Set are separate handlers for each PID, and the network handlers also take
            // NetworkDevice so they act on its interfaces.
            PidHandlerStorage.AddPidHandler(
                new DeviceInfoHandler(this),
                new SupportedParametersHandler(this, 100, false),
                new SoftwareVersionHandler(this),
                new QueuedMessagesHandler(this),
                new ManufactuerLableHandler(this),
                new DeviceModelDescriptionHandler(this),
                new GetDeviceLabelHandler(this),
                new SetDeviceLabelHandler(this),
                new GetIdentifyHandler(this),
                new SetIdentifyHandler(this),
                new GetDeviceHoursHandler(this),
                new GetPowerCyclesHandler(this),
                new GetScopeHandler(this),
                new SetScopeHandler(this),
                new GetSearchDomainHandler(this),
                new SetSearchDomainHandler(this),
                new GetTCPCommsStatusHandler(this),
                new SetTCPCommsStatusHandler(this),
                new GetListInterfacesHandler(this, NetworkDevice),
                new GetCurrentIPAddressHandler(this, NetworkDevice),
                new GetIPv4StaticAddressHandler(this, NetworkDevice),
                new SetIPv4StaticAddressHandler(this, NetworkDevice),
                new GetDHCPModeHandler(this, NetworkDevice),
                new GetDHCPModeHandler.SetDHCPModeHandler(this, NetworkDevice),
                new GetZeroConfHandler(this),
                new SetZeroConfHandler(this),
                new SetRenewDHCPHandler(this, NetworkDevice),
                new SetReleaseDHCPHandler(this, NetworkDevice),
                new GetHardwareAddressHandler(this, NetworkDevice),
                new GetInterfaceLabelHandler(this, NetworkDevice),
                new SetApplyConfigurationHandler(this, NetworkDevice)
                );
        }
    }
}
