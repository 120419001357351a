using QuataNex.Common;
using System;

namespace QuataNex.RdmEmulator
{
    internal class VirtualRdmResponderAttribute : Attribute
    {
        public string TemplateName { get; }
        public LicenceType LicenceType { get; }
        public string Description { get; }
        public bool CanBeAdded { get; }
        /// <summary>
        /// Describes an emulated responder template; CanBeAdded defaults to true.
        /// </summary>
        public VirtualRdmResponderAttribute(string templateName, LicenceType licenceType, string description = "", bool canBeAdded = true)
        {
            TemplateName = templateName;
            LicenceType = licenceType;
            Description = description;
            CanBeAdded = canBeAdded;
        }
    }
}
