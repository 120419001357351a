using QuataNex.Common.Protocols.E120;
using static QuataNex.Common.Protocols.E120.Constants;
using QuataNex.RdmEmulator.StorageTypes;

namespace QuataNex.RdmEmulator.PidHandlers
{
    /// <summary>
    ///     Base class for HandlerInstances that use DeviceInfo
    /// </summary>
    internal abstract class ADeviceInfoHandler : AHandler
    {
        /// <summary>
        ///     Device info storage of this handler's device
        /// </summary>
        protected DeviceInfoStore rootInfo;

        /// <summary>
        ///     Constructor
        /// </summary>
        public ADeviceInfoHandler(RDM_COMMAND_CLASS cc, RDM_PID pid, IEmulatedSubDevice device, bool supportsSubDevices,
            bool supportsSubDeviceAllCall = false)
            : base(cc, pid, device, supportsSubDevices, supportsSubDeviceAllCall)
        {
            // The store is read from the device passed in, not the root device, and only once, so
            // this field is not refreshed if the store is replaced later.
            rootInfo = device.GetShardData<DeviceInfoStore>();
        }
    }
}
