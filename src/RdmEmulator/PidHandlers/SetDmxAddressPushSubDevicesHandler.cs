/*
 * Handles SET DMX_START_ADDRESS on the root device. It lays out every sub device's start address
 * back to back, offsetting each one from the previous by the footprint of its current personality,
 * and then stores the requested address in the root's own DmxAddressStore. The root store is
 * fetched once in the constructor and reused. Requests aimed at a sub device throw instead of
 * replying.
 */
using System;
using QuataNex.Common.Protocols.E120;
using QuataNex.Common.Protocols.E120.Payloads;
using static QuataNex.Common.Protocols.E120.Constants;
using QuataNex.RdmEmulator.StorageTypes;

namespace QuataNex.RdmEmulator.PidHandlers
{
    class SetDmxAddressPushSubDevicesHandler : AHandler
    {
        /// <summary>
        /// Cached at construction; if the device has no DmxAddressStore, it stays null and every
        /// in-range request gets HARDWARE_FAULT.
        /// </summary>
        private DmxAddressStore rootDmxStore;

        static SetDmxAddressPushSubDevicesHandler()
        {
            StorageRequirements[typeof(SetDmxAddressPushSubDevicesHandler)] = new Type[] { typeof(DmxAddressStore) };
        }

        public SetDmxAddressPushSubDevicesHandler(IEmulatedRdmDevice device)
            : base(RDM_COMMAND_CLASS.SET, RDM_PID.DMX_START_ADDRESS, device, true, true)
        {
            this.rootDmxStore = this.Device.GetShardData<DmxAddressStore>();
        }

        #region AHandler Members

        private readonly SET_RESPONSE_DMX_START_ADDRESS response = new SET_RESPONSE_DMX_START_ADDRESS();
        /// <summary>
        /// Implements the logic of the response
        /// </summary>
        public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket)
        {
            SET_DMX_START_ADDRESS request = rdmPacket.Payload as SET_DMX_START_ADDRESS;
            if (request != null)
            {
                // Zero and anything above 512 are rejected before any store is touched, so a NACK
                // leaves every address unchanged.
                if (request.DMX512Address == 0)
                    return this.Nack(rdmPacket, RDM_NACK_REASONS.DATA_OUT_OF_RANGE);
                if (request.DMX512Address > 512)
                    return this.Nack(rdmPacket, RDM_NACK_REASONS.DATA_OUT_OF_RANGE);

                DmxAddressStore store = null;
                if (rdmPacket.SubDevice == 0)
                {
                    store = rootDmxStore;    
                }
                else
                {
                    throw new Exception("A different handler should be used for sub devices.");
                }


                if (store == null)
                    return this.Nack(rdmPacket, RDM_NACK_REASONS.HARDWARE_FAULT);

                // The lock check comes before the loop, so a write-protected root leaves all sub
                // device addresses untouched.
                if (store.DmxAddress.IsLocked)
                    return this.Nack(rdmPacket, RDM_NACK_REASONS.WRITE_PROTECT);

                ushort dmxAddress = request.DMX512Address;
                // Example: a request of 100 with footprints 10, 20 and 5 gives addresses 100, 110
                // and 130. Starting at 500 with footprints of 10, the second sub device gets 510
                // and a third would see 520, so the loop stops and later sub devices keep their
                // old addresses.
                foreach (IEmulatedSubDevice sd in this.RootDevice.SubDevices)
                {
                    if (dmxAddress > 512)
                        break;
                    ushort footprint = ((IEmulatedSubDevice)sd).GetCurrentPersonality().Footprint;
                    sd.GetShardData<DmxAddressStore>().DmxAddress.Set(dmxAddress, true);
                    dmxAddress = (ushort)(dmxAddress + footprint);
                }

                // The root keeps the requested address, not the running total built up in the
                // loop.
                store.DmxAddress.Set(request.DMX512Address, false);
                return new RdmResponseInfo(rdmPacket, this.response);
            }

            return null; 
        }

        #endregion
    }
}
