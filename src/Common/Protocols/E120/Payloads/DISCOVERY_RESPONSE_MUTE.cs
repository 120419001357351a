/*
 * Models the reply to a discovery mute: a 16-bit control field at payload offset 0 and, in the
 * 8-byte form, a six-byte binding UID after it. The packet constructor accepts only the 2-byte and
 * 8-byte lengths. The building constructor picks the length from whether a UID is given. All the
 * flag properties decode the same control field.
 */
namespace QuataNex.Common.Protocols.E120.Payloads
{
    using System;

    [RdmPayload(Constants.RDM_COMMAND_CLASS.DISCOVERY_RESPONSE, Constants.RDM_PID.DISC_MUTE, Min_PDL = 0x02, Max_PDL = 0x08, FormalName = "DISCOVERY_RESPONSE_DISC_MUTE", HelpfulName = "", CanSendToSubDevices = false, Description = "", PageNumber = "36", IsRequired = true)]
    public class DISCOVERY_RESPONSE_MUTE : RdmPayload
    {
        public RdmUid BindingUID { get; private set; }

        public DISCOVERY_RESPONSE_MUTE(IBuffer packet) : base(packet)
        {
            // PDL 2 means there is no binding UID, so BindingUID stays null; any length other than
            // 2 or 8 throws.
            if (this.PDL == 0x02) { return; }
            else if (this.PDL == 0x08)
            {
                this.BindingUID = new RdmUid(packet, 02);
            }
            else
            { throw new ArgumentException("Payload is the wrong size"); }
        }

        /// <summary>
        /// The implicit base constructor first sizes the payload to the attribute's Max_PDL. A null
        /// UID then shrinks it to the 2-byte form; otherwise the six UID bytes fill payload offsets
        /// 2 through 7.
        /// </summary>
        public DISCOVERY_RESPONSE_MUTE(RdmUid BindingUID, Constants.RDM_Mute_Response_Control_Field ControlField)
        {
            if (BindingUID == null)
            {
                ReSetPayload(0x02);
            }
            else
            {
                for (byte i = 0; i < 6; i++)
                {
                    this[0x02u + i] = BindingUID[i];
                }
            }
            this.ControlField = (ushort)ControlField;
        }

        public ushort ControlField
        {
            get { return this.GetUInt16(00); }
            set { this.SetUInt16(00, value); }
        }

        public Constants.RDM_Mute_Response_Control_Field ControlFieldFlags { get { return (Constants.RDM_Mute_Response_Control_Field)this.ControlField; } }

        /// <summary>
        /// Each flag test masks the cast control field and compares the result with the flag, so it
        /// is true only when all of that flag's bits are set.
        /// </summary>
        public bool IsManagedProxy { get { return (this.ControlFieldFlags & Constants.RDM_Mute_Response_Control_Field.ManagedProxy) == Constants.RDM_Mute_Response_Control_Field.ManagedProxy; } }
        public bool IsInBootloader { get { return (this.ControlFieldFlags & Constants.RDM_Mute_Response_Control_Field.BootLoader) == Constants.RDM_Mute_Response_Control_Field.BootLoader; } }
        public bool IsSubDevice { get { return (this.ControlFieldFlags & Constants.RDM_Mute_Response_Control_Field.SubDevice) == Constants.RDM_Mute_Response_Control_Field.SubDevice; } }
        public bool IsProxiedDevice { get { return (this.ControlFieldFlags & Constants.RDM_Mute_Response_Control_Field.ProxiedDevice) == Constants.RDM_Mute_Response_Control_Field.ProxiedDevice; } }
    }
}
