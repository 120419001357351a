using System;
using System.Linq;

namespace QuataNex.Common.UI
{
    /// <summary>
    /// Marks properties or methods for the JSON editor UI; Title becomes the field "title" in the
    /// generated schema.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public class JsonUIAttribute : Attribute
    {
        public string Title { get; set; }
        /// <summary>
        /// Member names are written as the editor format strings, so renaming a member changes the
        /// emitted format.
        /// </summary>
        public enum JsonEditorFormats
        {
            // These can apply to properties that are a type of string
            color,
            date, // draws a date picker
            /// <summary>
            /// A hyphen is not legal in an identifier, so the wire name is kept in the Description.
            /// </summary>
            [System.ComponentModel.Description("datetime-local")]
            datetime_local,// The datetime-local format presents a nice date and time picker (without timezone)
            email, // text input is restricted to match email addresses
            month,
            password, // text box, but hides the input like a password
            number, // text box, but allows you to use the arrow keys to increment or decrement the number
            range, // renders a labeled slider; default range is 0-100 and adds a value indicator next to the slider element showing the current value. min and max need to be specified
            tel, // For telephone numbers, will not be validated as telephone numbers (it's just a text input)
            text, // A single line text box
            textarea, // A multi line text box
            time,
            url, // Format to use for a text element that resembles a url
            week,

            // Other special formats types for properties
            select, // Format to use for a text element which will become a select box with the options defined
            grid, //  properties of type string with format grid will cause numeric columns to be right aligned.

            // used mainly by properities of type array
            table,

            // used by properities of type bool/boolean
            checkbox,

            // Used by Method/Action markings to identify then as a button
            button,

            // JSON editor does not have a file type, so can not use them

        }

        /// <summary>
        /// Descriptions hold the JSON schema type strings that each member stands for.
        /// </summary>
        public enum JsonEditorTypes
        {
            [System.ComponentModel.Description("object")]
            Object,
            [System.ComponentModel.Description("string")]
            String,
            [System.ComponentModel.Description("text/html")]
            Text_HTML,
            [System.ComponentModel.Description("boolean")]
            Boolean,
            [System.ComponentModel.Description("array")]
            Array,
            [System.ComponentModel.Description("integer")]
            Integer,
            [System.ComponentModel.Description("number")]
            Number,
        }



        /// <summary>
        /// Lets subclasses flag a member to be skipped by the schema writer without a separate
        /// attribute check.
        /// </summary>
        public virtual bool Ignore { get => false; }

    }

    [AttributeUsage(AttributeTargets.All)]
    public class JsonUIIgnoreAttribute : JsonUIAttribute
    {
        public override bool Ignore { get => true; }
    }

}
