/*
 * Holds one responder's table of GET and SET PID handlers and derives the sorted supported-PID
 * lists that it reports. AddPidHandler refuses other command classes, duplicate PIDs, PIDs that
 * cannot be sent to sub-devices, and handlers whose declared storage the host lacks. Each refusal
 * is logged rather than thrown. BuildSupportedPidsList must run after the handlers are added,
 * because SupportedPids only returns the arrays last built, which are null before the first build.
 * GetHandlers serves dispatch by PID.
 */
using QuataNex.Common.Protocols.E120;
using static QuataNex.Common.Protocols.E120.Constants;
using QuataNex.Common.Protocols.E120.Payloads;
using QuataNex.RdmEmulator.PidHandlers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Policy;

namespace QuataNex.RdmEmulator
{
    public class PidHandlerStorage
    {
        private IEmulatedRdmDevice Host { get; }

        /// <summary>
        /// GET and SET are kept apart so one PID can have a different handler for each class.
        /// </summary>
        private readonly Dictionary<ushort, AHandler> getHandlers = new Dictionary<ushort, AHandler>();
        private readonly Dictionary<ushort, AHandler> setHandlers = new Dictionary<ushort, AHandler>();

        protected ushort[] supportedPids;

        protected ushort[] supportedPidsWithMandatory;

        /// <summary>
        /// True for the table shared by the sub-devices: its host is the root, while its handlers
        /// find their stores on the addressed sub-device.
        /// </summary>
        private readonly bool forSubDevices;

        public PidHandlerStorage(IEmulatedRdmDevice host, bool forSubDevices = false)
        {
            this.Host = host;
            this.forSubDevices = forSubDevices;
        }

        public void AddPidHandler(params AHandler[] handlers)
        {

            foreach (AHandler handler in handlers)
            {
                // Each handler supplies its own command class and PID, which decide the dictionary
                // it goes into.
                this.AddPidHandler(handler.CC, (ushort)handler.PID, handler);
            }
        }


        private void AddPidHandler(RDM_COMMAND_CLASS cc, ushort pid, AHandler handler)
        {
            Dictionary<ushort, AHandler> handlerDic;

            switch (cc)
            {
                case RDM_COMMAND_CLASS.GET: handlerDic = getHandlers; break;
                case RDM_COMMAND_CLASS.SET: handlerDic = setHandlers; break;
                default:
                    this.Host.Log.Error($"emulated devices can not handle any command classes other than GET and SET");
                    return;
            }

            if (handlerDic.ContainsKey(pid))
            {
                this.Host.Log.Error($"Can not add pid {pid} as it has already been added for this responder");
                return;
            }


            // Applies only when the host is a sub-device. A PID with no payload attribute yields
            // null, which is not false, so it is accepted.
            if(this.Host.SubDeviceIndex != 0 && RdmPayload.GetPayloadAttribute((byte)cc, pid)?.CanSendToSubDevices == false)
            {
                this.Host.Log.Error($"Can not add pid {pid} to a sub device");
                return;
            }

            // Every storage type the handler declares must already be attached to the host, so
            // stores have to be set before handlers are added. The sub-devices' table is not
            // checked against the root's stores.
            foreach (var storageRequirement in AHandler.GetStorageRequirements(handler))
            {
                // The sub-devices' shared table skips this check even when the root lacks the
                // store.
                if (!forSubDevices && !Host.HasStorage(storageRequirement))
                {
                    this.Host.Log.Error($"Can not add pid {pid} as this responder is missing storage type {storageRequirement}");
                    return;
                }
            }


            handlerDic.Add(pid, handler);
            return;
        }

        /// <summary>
        /// Returns arrays stored by the last BuildSupportedPidsList call, not a live view of the
        /// handlers.
        /// </summary>
        public virtual ushort[] SupportedPids(bool IncludeRequiredPids = false)
        {
            if (IncludeRequiredPids)
                return supportedPidsWithMandatory;
            return supportedPids;
        }


        /// <summary>
        /// Filtering is decided by this parameter, not by the field of the same name.
        /// </summary>
        internal virtual void BuildSupportedPidsList(bool forSubDevices = false)
        {

            HashSet<ushort> pidCollection = new HashSet<ushort>();
            HashSet<ushort> pidCollectionWithMandatory = new HashSet<ushort>();

            // Loop trough all the get pid handlers 
            foreach (var handler in this.getHandlers)
            {
                // Only PIDs whose attribute says IsRequired == false go into the plain list. A
                // required PID, or one with no attribute (null), goes only into the list with
                // mandatory PIDs.
                if (RdmPayload.GetPayloadAttribute((byte)RDM_COMMAND_CLASS.GET, handler.Key)?.IsRequired == false)
                {
                    pidCollection.Add(handler.Key);
                    pidCollectionWithMandatory.Add(handler.Key);
                }
                else
                {
                    pidCollectionWithMandatory.Add(handler.Key);
                }
            }

            // Loop trough all the set pid handlers
            foreach (var handler in this.setHandlers)
            {
                if (RdmPayload.GetPayloadAttribute((byte)RDM_COMMAND_CLASS.SET, handler.Key)?.IsRequired == false)
                {
                    pidCollection.Add(handler.Key);
                    pidCollectionWithMandatory.Add(handler.Key);
                }
                else
                {
                    pidCollectionWithMandatory.Add(handler.Key);
                }
            }

            // For sub-devices the plain list is rebuilt from the full set, so it also contains the
            // required PIDs, apart from 0x050.
            if (forSubDevices)
            {
                // Sub device pids list do not add this pid. 
                pidCollection.Clear();

                foreach (var pid in pidCollectionWithMandatory)
                {
                    if (pid == 0x050)
                        continue;

                    pidCollection.Add(pid);
                }

            }


            // Sorting makes the order independent of insertion: PIDs added as 0x0082 and then
            // 0x0060 are reported as [0x0060, 0x0082].
            var pidList = pidCollection.ToList();
            pidList.Sort();
            this.supportedPids = pidList.ToArray();

            pidList = pidCollectionWithMandatory.ToList();
            pidList.Sort();
            this.supportedPidsWithMandatory = pidList.ToArray();

        }

        /// <summary>
        /// Either out value is null when no handler of that class exists for the PID.
        /// </summary>
        public void GetHandlers(ushort pid, out AHandler getHandler, out AHandler setHandler)
        {
            _ = this.getHandlers.TryGetValue(pid, out getHandler);
            _ = this.setHandlers.TryGetValue(pid, out setHandler);
        }

    }
}
