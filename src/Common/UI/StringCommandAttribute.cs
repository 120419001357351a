/*
 * Tags a CommandLineBase subclass with the identifier that ParseStringCommand matches, ignoring
 * case, against a command's first word.
 */
using System;

namespace QuataNex.Common.UI
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class StringCommandAttribute : Attribute
    {
        public StringCommandAttribute(string cmd)
        {
            CommandIdentifier = cmd;
        }

        public string CommandIdentifier { get; }
    }
}
