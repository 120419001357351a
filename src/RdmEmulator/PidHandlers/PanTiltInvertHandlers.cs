/*
 * Five handlers read or write the pan-invert, tilt-invert and pan/tilt-swap flags in a
 * sub-device's MovingSettingsStore. Each static constructor registers that store type in
 * StorageRequirements under its own handler type. The SET handlers check the raw byte first. They
 * then write either one sub-device's store or, for the all-devices address, every sub-device's
 * store. The GET handlers copy the stored value into a response object that each handler instance
 * reuses.
 */
using QuataNex.Common.Protocols.E120;
using static QuataNex.Common.Protocols.E120.Constants;
using QuataNex.Common.Protocols.E120.Payloads;
using QuataNex.RdmEmulator.StorageTypes;
using System;

namespace QuataNex.RdmEmulator.PidHandlers
{
    class SetPanInvertHandler : AHandler
    {
        static SetPanInvertHandler()
        {
            // This runs once, before the first instance is created. It records in
            // StorageRequirements, keyed by this handler type, that the handler depends on
            // MovingSettingsStore.
            StorageRequirements[typeof(SetPanInvertHandler)] = new Type[] { typeof(MovingSettingsStore) };
        }

        /// <summary>
        /// The same response object goes back for every accepted request, and none of its fields is
        /// set here.
        /// </summary>
        private readonly SET_RESPONSE_PAN_INVERT response = new SET_RESPONSE_PAN_INVERT();

        public SetPanInvertHandler(IEmulatedRdmDevice device)
            : base(RDM_COMMAND_CLASS.SET, RDM_PID.PAN_INVERT, device, true, true)
        {
        }

        public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket)
        {
            if (rdmPacket.Payload is SET_PAN_INVERT request)
            {
                var newPIP = request.PanInversion;
                // The check uses the raw byte, not the converted value. Only 0 and 1 pass, and 2
                // through 255 are refused before any store is touched, so a rejected broadcast
                // changes nothing.
                if (request.PanInversionRaw > 0x01)
                    return Nack(rdmPacket, RDM_NACK_REASONS.DATA_OUT_OF_RANGE);

                // For the all-devices address, every entry in RootDevice.SubDevices is visited. A
                // sub-device without a MovingSettingsStore is skipped by the null-conditional
                // call, and the request still succeeds.
                if (rdmPacket.SubDevice == RDM_ADDRESSING.SUB_DEVICE_AND_SENSOR.ALL_DEVICES) {
                    foreach (var sd in RootDevice.SubDevices) {
                        var store = sd.GetShardData<MovingSettingsStore>();
                        store?.PanInvert.Set(newPIP, true);
                    }
                }
                else {
                    // When a single sub-device is addressed, Set receives false, while the
                    // broadcast branch passes true.
                    var subDevice = RootDevice.SubDevices[rdmPacket.SubDevice];
                    var store = subDevice.GetShardData<MovingSettingsStore>();
                    store.PanInvert.Set(newPIP, false);
                }

                return new RdmResponseInfo(rdmPacket, response);
            }
            // A payload of any other type returns null rather than a NACK.
            return null;
        }
    }

    class GetTiltInvertHandler : AHandler
    {
        static GetTiltInvertHandler()
        {
            StorageRequirements[typeof(GetTiltInvertHandler)] = new Type[] { typeof(MovingSettingsStore) };
        }

        private readonly GET_RESPONSE_TILT_INVERT response = new GET_RESPONSE_TILT_INVERT();

        public GetTiltInvertHandler(IEmulatedRdmDevice device)
            : base(RDM_COMMAND_CLASS.GET, RDM_PID.TILT_INVERT, device, true, false)
        {
        }

        public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket)
        {
            // The payload is not inspected here. The addressed sub-device's stored tilt-inversion
            // value is read directly.
            var subDevice = RootDevice.SubDevices[rdmPacket.SubDevice];
            var store = subDevice.GetShardData<MovingSettingsStore>();
            // The shared response object is overwritten on each call before it is wrapped.
            response.TiltInversion = store.TiltInvert.Get();
            return new RdmResponseInfo(rdmPacket, response);
        }
    }

    class SetTiltInvertHandler : AHandler
    {
        static SetTiltInvertHandler()
        {
            StorageRequirements[typeof(SetTiltInvertHandler)] = new Type[] { typeof(MovingSettingsStore) };
        }

        private readonly SET_RESPONSE_TILT_INVERT response = new SET_RESPONSE_TILT_INVERT();

        public SetTiltInvertHandler(IEmulatedRdmDevice device)
            : base(RDM_COMMAND_CLASS.SET, RDM_PID.TILT_INVERT, device, true, true)
        {
        }

        public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket)
        {
            if (rdmPacket.Payload is SET_TILT_INVERT request)
            {
                var newTIP = request.TiltInversion;
                // This is the same raw-byte check as in the pan handler, so only 0 or 1 reach a
                // store.
                if (request.TiltInversionRaw > 0x01)
                    return Nack(rdmPacket, RDM_NACK_REASONS.DATA_OUT_OF_RANGE);

                // As with pan invert, a broadcast updates each sub-device that has the store and
                // passes true to Set, and sub-devices lacking the store are skipped.
                if (rdmPacket.SubDevice == RDM_ADDRESSING.SUB_DEVICE_AND_SENSOR.ALL_DEVICES) {
                    foreach (var sd in RootDevice.SubDevices) {
                        var store = sd.GetShardData<MovingSettingsStore>();
                        store?.TiltInvert.Set(newTIP, true);
                    }
                }
                else {
                    var subDevice = RootDevice.SubDevices[rdmPacket.SubDevice];
                    var store = subDevice.GetShardData<MovingSettingsStore>();
                    // When only one sub-device is addressed, false is passed to Set.
                    store.TiltInvert.Set(newTIP, false);
                }
                return new RdmResponseInfo(rdmPacket, response);
            }
            // A payload of another type returns null.
            return null;
        }
    }

    class GetPanTiltSwapHandler : AHandler
    {
        static GetPanTiltSwapHandler()
        {
            StorageRequirements[typeof(GetPanTiltSwapHandler)] = new Type[] { typeof(MovingSettingsStore) };
        }

        private readonly GET_RESPONSE_PAN_TILT_SWAP response = new GET_RESPONSE_PAN_TILT_SWAP();

        public GetPanTiltSwapHandler(IEmulatedRdmDevice device)
            : base(RDM_COMMAND_CLASS.GET, RDM_PID.PAN_TILT_SWAP, device, true, false)
        {
        }

        public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket)
        {
            // Like the tilt GET handler, this reads the addressed sub-device's flag without
            // inspecting the payload.
            var subDevice = RootDevice.SubDevices[rdmPacket.SubDevice];
            var store = subDevice.GetShardData<MovingSettingsStore>();
            response.PanTiltSwap = store.PanTiltSwap.Get();
            return new RdmResponseInfo(rdmPacket, response);
        }
    }

    class SetPanTiltSwapHandler : AHandler
    {
        static SetPanTiltSwapHandler()
        {
            StorageRequirements[typeof(SetPanTiltSwapHandler)] = new Type[] { typeof(MovingSettingsStore) };
        }

        private readonly SET_RESPONSE_PAN_TILT_SWAP response = new SET_RESPONSE_PAN_TILT_SWAP();

        public SetPanTiltSwapHandler(IEmulatedRdmDevice device)
            : base(RDM_COMMAND_CLASS.SET, RDM_PID.PAN_TILT_SWAP, device, true, true)
        {
        }

        public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket)
        {
            if (rdmPacket.Payload is SET_PAN_TILT_SWAP request)
            {
                var newPanTiltSwap = request.PanTiltSwap;
                // Raw values above 1 are refused before any write.
                if (request.PanTiltSwapRaw > 0x01)
                    return Nack(rdmPacket, RDM_NACK_REASONS.DATA_OUT_OF_RANGE);

                // The broadcast walks every sub-device, and sub-devices without a
                // MovingSettingsStore are skipped by the null-conditional call.
                if (rdmPacket.SubDevice == RDM_ADDRESSING.SUB_DEVICE_AND_SENSOR.ALL_DEVICES) {
                    foreach (var sd in RootDevice.SubDevices) {
                        var store = sd.GetShardData<MovingSettingsStore>();
                        store?.PanTiltSwap.Set(newPanTiltSwap, true);
                    }
                }
                else {
                    var subDevice = RootDevice.SubDevices[rdmPacket.SubDevice];
                    var store = subDevice.GetShardData<MovingSettingsStore>();
                    // A directly addressed sub-device receives the value with false as the second
                    // argument.
                    store.PanTiltSwap.Set(newPanTiltSwap, false);
                }
                return new RdmResponseInfo(rdmPacket, response);
            }
            return null;
        }
    }
}
