namespace QuataNex.Common.Protocols.E120
{
    using System;
    using System.ComponentModel;
    using System.Reflection;

    public static class EnumExtensions
    {
        /// <summary>
        /// The text of the member's [Description], else the member's name. Throws for a value that
        /// is no member of its enum.
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            if (field == null)
            {
                throw new ArgumentException($"{value} is not a member of {value.GetType().Name}");
            }
            return field.GetCustomAttribute<DescriptionAttribute>()?.Description ?? field.Name;
        }
    }
}
