namespace QuataNex.Common.Protocols.E120
{
    using System;

    /// <summary>
    /// Marks a payload property that holds a list of items of the given type. Kept apart from
    /// RdmFieldAttribute, as properties carry both.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class RdmListFieldAttribute : Attribute
    {
        public RdmListFieldAttribute(Type itemType)
        {
            ItemType = itemType;
        }

        public Type ItemType { get; private set; }
    }
}
