/*
 * Answers GET and SET requests for the real-time clock parameter on an emulated device, using an
 * RTCStore kept per sub-device. Each handler's static constructor registers RTCStore as storage
 * its type needs. GET asks the addressed sub-device's store for a reply payload. SET checks the
 * requested date, then writes it to one sub-device or, for the all-devices address, to each one.
 */
using QuataNex.Common.Protocols.E120;
using static QuataNex.Common.Protocols.E120.Constants;
using QuataNex.Common.Protocols.E120.Payloads;
using QuataNex.RdmEmulator.StorageTypes;
using System;

namespace QuataNex.RdmEmulator.PidHandlers
{
    class GetRealTimeClockHandler : AHandler
    {
        static GetRealTimeClockHandler()
        {
            StorageRequirements[typeof(GetRealTimeClockHandler)] = new Type[] { typeof(RTCStore) };
        }

        public GetRealTimeClockHandler(IEmulatedRdmDevice device)
            : base(RDM_COMMAND_CLASS.GET, RDM_PID.REAL_TIME_CLOCK, device, true, false)
        {
        }

        public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket)
        {
            var subDevice = RootDevice.SubDevices[rdmPacket.SubDevice];
            var store = subDevice.GetShardData<RTCStore>();
            var response = store.buildResponsePayload();
            // A null payload from the store yields no reply at all.
            if (response != null)
                return new RdmResponseInfo(rdmPacket, response);
            return null;
        }
    }

    class SetRealTimeClockHandler : AHandler
    {
        static SetRealTimeClockHandler()
        {
            StorageRequirements[typeof(SetRealTimeClockHandler)] = new Type[] { typeof(RTCStore) };
        }

        /// <summary>
        /// One response object is reused for every successful SET reply.
        /// </summary>
        private readonly SET_RESPONSE_REAL_TIME_CLOCK response = new SET_RESPONSE_REAL_TIME_CLOCK();

        public SetRealTimeClockHandler(IEmulatedRdmDevice device)
            : base(RDM_COMMAND_CLASS.SET, RDM_PID.REAL_TIME_CLOCK, device, true, true)
        {
        }

        public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket)
        {
            if (rdmPacket.Payload is SET_REAL_TIME_CLOCK request)
            {
                DateTime setTimeToThis;
                try
                {
                    // Invalid components, such as month 13 or 30 February, make the DateTime
                    // constructor throw. That exception becomes a DATA_OUT_OF_RANGE NACK.
                    setTimeToThis = new DateTime((int)request.Year, (int)request.Month, (int)request.Day, (int)request.Hour, (int)request.Minute, (int)request.Second);
                }
                catch (ArgumentOutOfRangeException)
                {
                    return Nack(rdmPacket, RDM_NACK_REASONS.DATA_OUT_OF_RANGE);
                }
                // Broadcast writes pass true to SetTime. Sub-devices without an RTCStore are
                // skipped by the null-conditional call.
                if (rdmPacket.SubDevice == RDM_ADDRESSING.SUB_DEVICE_AND_SENSOR.ALL_DEVICES) {
                    foreach (var sd in RootDevice.SubDevices) {
                        var store = sd.GetShardData<RTCStore>();
                        store?.SetTime(setTimeToThis, true);
                    }
                }
                else {
                    var subDevice = RootDevice.SubDevices[rdmPacket.SubDevice];
                    var store = subDevice.GetShardData<RTCStore>();
                    store?.SetTime(setTimeToThis, false);
                }
                return new RdmResponseInfo(rdmPacket, response);
            }
            // Payloads of any other type produce no reply.
            return null;
        }
    }
}
