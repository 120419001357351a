namespace QuataNex.Common.Protocols.E120
{
    using System;

    /// <summary>
    /// Names a payload property for display; RdmPayload.ToString lists the properties that carry it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class RdmFieldAttribute : Attribute
    {
        public RdmFieldAttribute(string displayString)
        {
            DisplayString = displayString;
        }

        public string DisplayString { get; private set; }

        public string ToolTip { get; set; }
    }
}
