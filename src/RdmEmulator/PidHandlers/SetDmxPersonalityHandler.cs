/*
 * Handles SET DMX_PERSONALITY for the root, one sub device, or all sub devices at once by writing
 * the chosen index into the target's DmxAddressStore PersonalityIndex. The root's store is fetched
 * in the constructor, while sub device stores are looked up per request. Index zero is refused,
 * and a single target is checked against its own personality count.
 */
using System;
using QuataNex.Common.Protocols.E120;
using QuataNex.Common.Protocols.E120.Payloads;
using static QuataNex.Common.Protocols.E120.Constants;

namespace QuataNex.RdmEmulator.PidHandlers
{
    class SetDmxPersonalityHandler : AHandler
    {
        /// <summary>
        /// The root device's store, read once at construction through the IEmulatedSubDevice view
        /// of RootDevice.
        /// </summary>
        private QuataNex.RdmEmulator.StorageTypes.DmxAddressStore rootData;

        static SetDmxPersonalityHandler()
        {
            StorageRequirements[typeof(SetDmxPersonalityHandler)] = new Type[] { typeof(QuataNex.RdmEmulator.StorageTypes.DmxAddressStore) };
        }

        public SetDmxPersonalityHandler(IEmulatedRdmDevice device)
            : base(RDM_COMMAND_CLASS.SET, RDM_PID.DMX_PERSONALITY, device, true, true)
        {
            this.rootData = ((IEmulatedSubDevice)this.RootDevice).GetShardData<QuataNex.RdmEmulator.StorageTypes.DmxAddressStore>();
        }

        #region AHandler Members

        private readonly SET_RESPONSE_DMX_PERSONALITY response = new SET_RESPONSE_DMX_PERSONALITY();
        /// <summary>
        /// Implements the logic of the response
        /// </summary>
        public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket)
        {
            SET_DMX_PERSONALITY request = rdmPacket.Payload as SET_DMX_PERSONALITY;
            if (request != null)
            {
                if (request.DmxPersonality == 0)
                    return this.Nack(rdmPacket, RDM_NACK_REASONS.DATA_OUT_OF_RANGE);
                                    
                QuataNex.RdmEmulator.StorageTypes.DmxAddressStore store = null;
                // If the messages is sent to all subs, then set all
                if (rdmPacket.SubDevice == RDM_ADDRESSING.SUB_DEVICE_AND_SENSOR.ALL_DEVICES)
                {
                    // The broadcast branch writes the same index to each sub device and replies
                    // straight away, without passing through the store check below.
                    foreach (IEmulatedSubDevice sd in this.RootDevice.SubDevices)
                    {
                        sd.GetShardData<QuataNex.RdmEmulator.StorageTypes.DmxAddressStore>().PersonalityIndex.Set(request.DmxPersonality, true);
                    }
                    return new RdmResponseInfo(rdmPacket, this.response);
                }
                else if (rdmPacket.SubDevice == 0)
                {
                    // Example: a root with 4 personalities accepts 1 to 4 and refuses 5 with
                    // DATA_OUT_OF_RANGE.
                    if (request.DmxPersonality > this.RootDevice.PersonalityCount)
                        return this.Nack(rdmPacket, RDM_NACK_REASONS.DATA_OUT_OF_RANGE);
                    store = this.rootData;
                }
                else
                {
                    // A sub device is checked against its own count, unlike the description
                    // handler, which uses the collection-wide count.
                    if (request.DmxPersonality > this.RootDevice.SubDevices[rdmPacket.SubDevice].PersonalityCount)
                        return this.Nack(rdmPacket, RDM_NACK_REASONS.DATA_OUT_OF_RANGE);
                    store = this.RootDevice.SubDevices[rdmPacket.SubDevice].GetShardData<QuataNex.RdmEmulator.StorageTypes.DmxAddressStore>();
                }

                // Reached when the cached root store or the sub device's store is null.
                if (store == null)
                    return this.Nack(rdmPacket, RDM_NACK_REASONS.HARDWARE_FAULT);

                store.PersonalityIndex.Set(request.DmxPersonality, false);

                return new RdmResponseInfo(rdmPacket, this.response);
            }

            return null; 
        }

        #endregion
    }
}
