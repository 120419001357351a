namespace QuataNex.Common.Protocols.E120
{
    using System;

    /// <summary>
    /// A display field whose value is a member of the given enum.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class RdmEnumFieldAttribute : RdmFieldAttribute
    {
        public RdmEnumFieldAttribute(string displayString, Type enumType) : base(displayString)
        {
            EnumType = enumType;
        }

        public Type EnumType { get; private set; }
    }
}
