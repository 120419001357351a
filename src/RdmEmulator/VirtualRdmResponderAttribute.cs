/*
 * Attribute carrying a responder template's name, licence type, description and two flags. The
 * description defaults to empty, adding is allowed by default, and extra networking is off by
 * default.
 */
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
        public bool ExtraNetworking { get; }
        public VirtualRdmResponderAttribute(string name, LicenceType licence, string description = "", bool canBeAdded = true, bool extraNetworking = false)
        {
            TemplateName = name;
            LicenceType = licence;
            Description = description;
            CanBeAdded = canBeAdded;
            ExtraNetworking = extraNetworking;
        }
    }
}
