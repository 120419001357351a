using System;
using System.Collections.Generic;
using QuataNex.Common.Protocols.E120;
using static QuataNex.Common.Protocols.E120.Constants;
using QuataNex.LPE.Core;

namespace QuataNex.RdmEmulator.PidHandlers
{
    /// <summary>
    ///     Represents a Handler for RDM PID requests. The only necessary
    ///     virtual method to implement is the one that will handle the
    ///     message. RDM_COMMAND_CLASS is in the constructor to avoid
    ///     creating lots of handlers for Get requests.
    /// </summary>
    public abstract class AHandler
    {
        /// <summary>
        ///     Set this to an array of types that represent each Store-type
        ///     this Handler will require. If there are multiple in the list
        ///     with the same type, HAL9001 will use different instances of that
        ///     type in the Stores it puts together
        /// </summary>
        protected static Dictionary<Type, Type[]> StorageRequirements { get; } = new Dictionary<Type, Type[]>();

        /// <summary>
        ///     Static storage for the handler, that has an empty array of storage requirements
        /// </summary>
        private static readonly Type[] NoRequirements = new Type[0];

        /// <summary>
        ///     Constructor
        /// </summary>
        public AHandler(RDM_COMMAND_CLASS cc, RDM_PID pid, IEmulatedSubDevice device, bool supportsSubDevices,
            bool supportsSubDeviceAllCall = false)
        {
            // All handler settings are fixed at construction and exposed as read-only properties.
            PID = pid;
            CC = cc;
            Device = device;
            // The root device is cached so that handlers running on a sub-device can still reach
            // the shared stores. A null device throws at this point.
            RootDevice = device.RootDevice;
            SupportsSubDevices = supportsSubDevices;
            SupportsSubDeviceAllCall = supportsSubDeviceAllCall;
        }


        /// <summary>
        ///     This handler's PID
        /// </summary>
        public RDM_PID PID { get; }

        /// <summary>
        ///     This handler's RDM command class (get, set, etc.)
        /// </summary>
        public RDM_COMMAND_CLASS CC { get; }

        /// <summary>
        ///     This handler's sub device
        /// </summary>
        protected IEmulatedSubDevice Device { get; }

        /// <summary>
        ///     This handler's root device
        /// </summary>
        protected IEmulatedRdmDevice RootDevice { get; }

        /// <summary>
        ///     Whether or not this handler supports sub-device numbers
        /// </summary>
        public bool SupportsSubDevices { get; }

        /// <summary>
        ///     Whether or not this handler supports replies to sub-device 0xFFFF
        /// </summary>
        public bool SupportsSubDeviceAllCall { get; }

        /// <summary>
        ///     Method to handle specific responses.
        /// </summary>
        public abstract RdmResponseInfo ProcessMessage(RdmPacket rdmPacket);

        /// <summary>
        ///     Helper to return a NACK on this handler
        /// </summary>
        protected RdmResponseInfo Nack(RdmPacket rxPacket, RDM_NACK_REASONS reason)
        {
            // Goes through the shared factory so that every handler builds its NACK responses the
            // same way.
            return RdmResponseInfo.NACK(rxPacket, reason);
        }

        /// <summary>
        ///     Get the storage requirements for a given handler
        /// </summary>
        public static Type[] GetStorageRequirements(AHandler handler)
        {
            // A null handler resolves to AHandler, which has no entry, so the result is the empty
            // array instead of an exception.
            var t = handler?.GetType() ?? typeof(AHandler);

            // Types without a registered entry share one empty array; callers must not write into
            // it.
            return StorageRequirements.ContainsKey(t) ? StorageRequirements[t] : NoRequirements;
        }
    }
}
