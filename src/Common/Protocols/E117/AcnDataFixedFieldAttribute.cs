using System;

namespace QuataNex.Common.Protocols.E117
{
    /// <summary>
    /// Marks a fixed size field of a PDU; AcnPdu.CalculateDataLength sums these sizes.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true)]
    public class AcnDataFixedFieldAttribute : Attribute
    {
        public string Name { get; }
        public int Length { get; }

        public AcnDataFixedFieldAttribute(string name, int length)
        {
            Name = name;
            Length = length;
        }
    }
}
