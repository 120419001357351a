/*
 * Keeps one process-wide registry of emulated RDM devices. Each newly registered device gets a
 * number and is stored under it; devices whose UID is not dynamic are also stored by UID. Lookups
 * by gateway port, counter collection and the licence-limited connect path all read the by-number
 * dictionary, while the UID collection serves the duplicate and availability checks. An outside
 * driver calls Tick, which reaches the devices only between Start and Pause or Stop. DisconnectAll
 * empties both registries and restarts numbering at 1.
 */
using Newtonsoft.Json;
using QuataNex.Common;
using QuataNex.Common.Protocols.E120;
using QuataNex.Common.Protocols.E133.RPT;
using static QuataNex.LPE.Licencing;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace QuataNex.RdmEmulator
{
    public static class EmulatedRdmManager
    {
        /// <summary>
        /// Holds only devices with non-dynamic UIDs, so UID checks here do not see dynamic devices.
        /// </summary>
        private static RdmResponderCollection EmulatedRdmDevices = new RdmResponderCollection();
        /// <summary>
        /// Holds every registered device under the number RegisterNewDevice assigned to it.
        /// </summary>
        private static ConcurrentDictionary<int, IEmulatedRdmDevice> EmulatedRdmDevicesByIndex = new ConcurrentDictionary<int, IEmulatedRdmDevice>();

        /// <summary>
        /// Next number to hand out. Numbering starts at 1 because a device index of 0 marks a
        /// device that has not been registered.
        /// </summary>
        private static int IndexCounter = 1;

        public static int RegisterNewDevice(IEmulatedRdmDevice device)
        {
            // A device that already carries a nonzero index is returned unchanged and is not
            // stored again.
            if(device.DeviceIndex != 0)
            {
                return device.DeviceIndex;
            }
            // The number is taken before the duplicate check. On the first call this returns 1 and
            // leaves the counter at 2.
            int index = IndexCounter++;

            if (EmulatedRdmDevices.ContainsUid(device.Uid))
            {
                throw new Exception("Can not register the same UID twice");
            }

            // Some devices call GET_LIST_CHANGE handlers from MDA. 
            // This means that if the device register with a ROOT_MDA index before the responder has connected to the patch it causes ant UID not found error. 
            // The simple solution is to not pass dynamic UIDs to the MDA class. 
            if(!device.Uid.IsDynamic && !device.Uid.IsDynamicRequest)
            {
                EmulatedRdmDevices.Add(device);
            }

            // Dynamic devices skip the UID collection but are still indexed, so port lookups,
            // counters and ticks reach them.
            EmulatedRdmDevicesByIndex.TryAdd(index, device);
            
            return index;
        }


        public static bool IsUidAvailable(RdmUid uid)
        {
            return !EmulatedRdmDevices.ContainsUid(uid);
        }

        public static IEnumerable<IEmulatedRdmDevice> GetDevicesForPort(IRdmGatewayPort port)
        {
            // Ports are compared by reference. The result is sorted by device index, unlike the
            // online-only variant below.
            return EmulatedRdmDevicesByIndex.Values.Where((device) => device.GatewayPort == port).OrderBy(device => device.DeviceIndex);
        }

        public static IEnumerable<IEmulatedRdmDevice> GetOnlineDevicesForPort(IRdmGatewayPort port)
        {
            return EmulatedRdmDevicesByIndex.Values.Where((device) => device.IsOnline && device.GatewayPort == port);
        }

        public static IEmulatedRdmDevice GetDevice(int index)
        {
            // Gives null for an index that was never registered.
            EmulatedRdmDevicesByIndex.TryGetValue(index, out var device);
            return device;
        }

        public static IEnumerable<IEmulatedRdmDevice> GetAll()
        {
            // Returns a copy, so later registrations do not change a list the caller already
            // holds.
            return EmulatedRdmDevicesByIndex.Values.ToList();
        }

        public static IEnumerable<RdmCounters> GetAllCounters()
        {
            List<RdmCounters> list = new List<RdmCounters>();

            foreach (var device in EmulatedRdmDevicesByIndex.Values.ToList())
            {
                list.Add(device.Counters);
            }

            return list;
        }

        public static IEnumerable<RdmCounters> GetOpenCounters()
        {
            List<RdmCounters> list = new List<RdmCounters>();

            foreach (var device in EmulatedRdmDevicesByIndex.Values.ToList())
            {
                // Devices whose ShowCounters is true are skipped, and all other devices are
                // included.
                if (device.ShowCounters)
                    continue;

                list.Add(device.Counters);
            }

            return list;
        }

        public static int CountConnectedResponders()
        {
            // Default responders are online but not counted toward the licence limit.
            return EmulatedRdmDevicesByIndex.Values.Where((n) => n.IsOnline).Where((n) => !(n is IDefaultResponder)).Count(); // Only count responders, not defaults.
        }

        public static bool CanConnect()
        {
            // Strict comparison: with a limit of 4, three connected responders allow one more, and
            // four allow none.
            return CountConnectedResponders() < LicenceDetails.MaxRdmResponders;
        }

        /// <summary>
        /// Connects a responder a user asked for, if the licence allows one more.
        /// </summary>
        public static void Connect(IEmulatedRdmDevice device)
        {
            if (CanConnect())
            {
                device.Connect();
            }
            else
            {
                // Refusal is logged rather than thrown, so callers cannot tell from the call
                // whether the device connected.
                Logging.MainApplicationLog.Warn($"RDM responder {device.DeviceIndex} not connected: the licence allows {LicenceDetails.MaxRdmResponders} connected responders.");
            }
        }



        internal static void DisconnectAll()
        {
            // Resetting the counter means the next new device gets index 1 again. Nothing is
            // called on the removed devices.
            EmulatedRdmDevices.Clear();
            EmulatedRdmDevicesByIndex.Clear();
            IndexCounter = 1;
        }

		/// <summary>
		/// Set only by Stop and cleared only by Start, so it keeps Tick from doing anything until
		/// Start runs again.
		/// </summary>
		private static volatile bool _shouldStop;
		private static volatile bool _runTick;

        public static void Tick(long tick)
        {
            if (!_shouldStop && _runTick)
            {

                // Iterates over a snapshot, so devices registered or removed during a tick do not
                // disturb the loop.
                foreach (var device in EmulatedRdmDevicesByIndex.Values.ToList())
                {
                    device.Tick(tick);
                }
               
            }
        } 



        internal static void Start()
        {
			_shouldStop = false;
			_runTick = true;
        }

        internal static void Pause()
        {
            // Only the run flag is cleared, so a paused manager resumes through Start.
            _runTick = false;
        }

        internal static void Stop()
        {
			_runTick = false;
            _shouldStop = true;
        }

        /// <summary>
        /// False both when paused and when stopped.
        /// </summary>
        internal static bool IsRunning => _runTick; 


    }

    /// <summary>
    /// Maps UIDs to devices for the manager's duplicate checks.
    /// </summary>
    public class RdmResponderCollection : ConcurrentDictionary<RdmUid, IEmulatedRdmDevice>
    {
        public IEmulatedRdmDevice GetResponder(RdmUid uid)
        {
            // The indexer throws KeyNotFoundException for a UID that is not present.
            return this[uid];
        }

        private readonly ICollection<IEmulatedRdmDevice> EmptyCollection = new List<IEmulatedRdmDevice>();

        public ICollection<IEmulatedRdmDevice> GetAllPrt()
        {
            // Returns the live value collection, while GetAll below returns a copy.
            return this.Values;
        }

        public ICollection<IEmulatedRdmDevice> GetAll()
        {
            return Values.ToList();
        }

        public IEmulatedRdmDevice GetDevice(int index)
        {
            // Linear search over the stored devices. Returns null when no device has that index.
            return this.Values.Where((r) => r.DeviceIndex == index).FirstOrDefault();
        }

        internal void Add(IEmulatedRdmDevice device)
        {
            // A dynamic-request UID is ignored silently rather than refused.
            if (device.Uid.IsDynamicRequest) // All responders have changed to be dynamic. 
                return;

            if (!TryAdd(device.Uid, device))
            {
                throw new Exception("Tried to add a UID that was already taken.");
            }
        }

	
		public bool ContainsUid(RdmUid uid)
		{
            // Matches by scanning each device's Uid with ==, not by dictionary key lookup.
            return this.Values.Where((i) => i.Uid == uid).Count() > 0;
		}



	}
}
