/*
 * Attribute that marks payload classes with E1.20 metadata: the allowed parameter data length
 * range, names, and whether overflow and sub-device delivery are allowed. WillHavePD and
 * VariablePDL are derived from the two length bounds.
 */
namespace QuataNex.Common.Protocols.E120
{
    using System;

    /// <summary>
    /// Defines a generic RDM payload that may not be PID dependent
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class RdmAckPayloadAttribute : StandardDocumentAttribute
    {
        public RdmAckPayloadAttribute()
            : base(StandardDocuments.E120, "")
        {
            StandardDocument = StandardDocuments.E120;
        }

        public byte Min_PDL { get; set; }
        /// <summary>
        /// Max_PDL defaults to the protocol maximum and Min_PDL to 0, so by default VariablePDL is
        /// true and WillHavePD is false.
        /// </summary>
        public byte Max_PDL { get; set; } = Constants.RDM_MAX_PARAMETER_DATA_LENGTH;

        public string Description { get; set; }

        public string FormalName { get; set; }

        public string HelpfulName { get; set; }

        public bool CanOverflow { get; set; }

        public bool CanSendToSubDevices { get; set; } = true;

        public bool WillHavePD
        {
            get
            {
                // Either bound at 0 means no parameter data; for example, Min_PDL 0 with Max_PDL 4
                // still gives false.
                if ((this.Min_PDL == 0) || (this.Max_PDL == 0))
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        public bool VariablePDL => !(this.Min_PDL == this.Max_PDL);
    }
}
