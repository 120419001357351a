namespace QuataNex.Common.Protocols
{
    using System;

    /// <summary>
    /// Attribute to denote the standard document that the attributed class or structure complies with.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class StandardDocumentAttribute : Attribute
    {
        /// <summary>
        /// Gets or sets the Standard Document referred to.
        /// </summary>
        public StandardDocuments StandardDocument { get; set; }

        public string StandardDocumentString
        {
            get
            {
                return GetDocumentName(this.StandardDocument);
            }
        }

        /// <summary>
        /// Gets or sets the page number referred to.
        /// </summary>
        public string PageNumber { get; set; }

        /// <summary>
        /// Maps a known document to its full title. Any other enum value falls back to its enum
        /// name.
        /// </summary>
        private string GetDocumentName(StandardDocuments Code)
        {
            switch (Code)
            {
                case StandardDocuments.E111:
                    return "E1.11 DMX 512A";
                case StandardDocuments.E117:
                    return "E1.17 ACN";
                case StandardDocuments.E120:
                    return "E1.20 RDM";
                case StandardDocuments.E131:
                    return "E1.31 Streaming ACN";
                case StandardDocuments.E133:
                    return "E1.33 - 2010 1032r5";
                case StandardDocuments.ArtNet:
                    return "Art-Net";
                case StandardDocuments.E137_1:
                    return "E1.37 Part 1 Additional PIDs for Dimmer";
                case StandardDocuments.E137_2:
                    return "E1.37 Part 2 IP Addressing";
                case StandardDocuments.E137_3:
                    return "E1.37 Part 3";
                case StandardDocuments.E137_4:
                    return "E1.37 Part 4 File Transfer";
                case StandardDocuments.E137_5:
                    return "E1.37 Part 5 General Purpose";
                case StandardDocuments.E137_6:
                    return "E1.37 Part 6";
                case StandardDocuments.E137_7:
                    return "E1.37 Part 7 Gateway PIDs";
                default:
                    return Code.ToString();
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StandardDocumentAttribute"/> class.
        /// </summary>
        /// <param name="document">The standard document it adheres to.</param>
        /// <param name="pageNumber">The page number it relates to.</param>
        public StandardDocumentAttribute(StandardDocuments document, string pageNumber = "")
        {
            this.StandardDocument = document;
            this.PageNumber = pageNumber;
        }

        public override string ToString()
        {
            string output = "Document: " + this.GetDocumentName(this.StandardDocument);

            // The comparison is reference/value equality with string.Empty. A null PageNumber is
            // not equal to it, so " Page number: " is appended with nothing after it.
            if (this.PageNumber != string.Empty)
            {
                output += " Page number: " + this.PageNumber;
            }

            return output;
        }
    }
}
