/*
 * Builds a table that maps OEM codes to product listings by parsing a C header file, and answers
 * lookups against that table. The static constructor runs once before first use and reads
 * Protocols/ArtNet/Art-NetOemCodes.h relative to the current directory. If the file is missing,
 * the error is logged and the table stays empty. Lookups of an unknown code return null or a hex
 * string.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace QuataNex.Common.Protocols.ArtNet
{
    public static class OEM
    {
        static Dictionary<ushort, OemListing> OemListings;

        static OEM()
        {
            OemListings = new Dictionary<ushort, OemListing>();

            FileInfo fileinfo = new FileInfo(Path.Combine("Protocols", "ArtNet", "Art-NetOemCodes.h"));
            if (fileinfo.Exists)
                ReadOemCodes(fileinfo);
            else
                Logging.MainApplicationLog.Error($"Failed to find {fileinfo.Name}");
        }

        /// <summary>   Reads the OEM codes. </summary>
        /// <param name="file"> The file. </param>
        static void ReadOemCodes(FileInfo file)
        {
            try
            {
                StreamReader r = file.OpenText();
                int line = 0;
                while (!r.EndOfStream)
                {
                    string input = r.ReadLine();
                    line++;
                    if (input.StartsWith("#define"))
                    {
                        try
                        {
                            // Removing eight characters drops "#define" and the space after it.
                            string temp = input.Remove(0, 8);

                            int indx = temp.IndexOf(' ');
                            string define = temp.Substring(0, indx);
                            temp = temp.Remove(0, indx + 1).Trim();

                            indx = temp.IndexOf(' ');
                            // Replacing 'x' with '0' lets a C hex literal parse, so "0x1A2B"
                            // becomes "001A2B", which is read as hex 0x1A2B.
                            string Hex = temp.Substring(0, indx).Replace('x', '0');
                            ushort code;

                            if (ushort.TryParse(Hex, System.Globalization.NumberStyles.HexNumber, null, out code))
                            {
                                OemListing listing = new OemListing(code);

                                listing.Define = define;
                                temp = temp.Remove(0, 23);
                                // Each GetValue call returns the text before the given marker and
                                // cuts that text and the marker from temp. These calls must
                                // therefore follow the file's field order: the value before "
                                // ProductName: " is the manufacturer, and so on.
                                listing.Manufacturer = GetValue(ref temp, " ProductName: ");
                                listing.ProductName = GetValue(ref temp, " NumDmxIn: ");
                                listing.NumDmxIn = GetValueInt(ref temp, " NumDmxOut: ");
                                listing.NumDmxOut = GetValueInt(ref temp, " DmxPortPhysical: ");
                                // Only a literal "y" gives true.
                                listing.DmxPhysicalPort = GetValue(ref temp, " RdmSupported: ") == "y";
                                listing.RdmSupported = GetValue(ref temp, " SupportEmail: ") == "y";
                                listing.SupportEmail = GetValue(ref temp, " SupportName: ");
                                listing.SupportName = GetValue(ref temp, " CoWeb:");
                                // Whatever remains after " CoWeb:" becomes the website.
                                listing.CompanyWebsite = temp;

                                // A repeated code makes Add throw. The inner catch logs that line,
                                // and the first listing for the code is kept.
                                OemListings.Add(code, listing);
                            }
                            else
                                Logging.MainApplicationLog.Error($"Failed to parsing OEM line {line} {input}");
                        }
                        catch (Exception e) { Logging.MainApplicationLog.Error($"Error parsing OEM line {line} {input}", e); }
                    }
                }
            }
            catch (Exception e) { Logging.MainApplicationLog.Error($"Error whilst reading Art-NetOemCodes.h", e); }
        }
        /// <summary>
        /// For example, src "abc NumDmxIn: 2 ..." with Identifier " NumDmxIn: " returns "abc" and
        /// leaves "2 ...". A marker missing from src makes IndexOf return -1 and Substring throw,
        /// and the caller's per-line catch logs that. If the value plus the marker would run past
        /// the end, src becomes empty.
        /// </summary>
        static string GetValue(ref string src, string Identifier)
        {
            int indx = src.IndexOf(Identifier);
            string val = src.Substring(0, indx);
            if (Identifier.Length + val.Length > src.Length)
                src = string.Empty;
            else
                src = src.Remove(0, Identifier.Length + val.Length);
            return val;
        }
        static int GetValueInt(ref string src, string Identifier)
        {
            int i;
            // A non-numeric value yields 0, but its text is still consumed from src.
            if (int.TryParse(GetValue(ref src, Identifier), out i))
                return i;
            else
                return 0;
        }

        /// <summary>   
        /// Searches a dictionary for the matching OEM Code. 
        /// Can return null if failure.
        /// </summary>
        /// <param name="code"> The code. </param>
        /// <returns>   The OEM listing. </returns>
        public static OemListing GetOemListing(ushort code)
        {
            if (OemListings.ContainsKey(code)) return OemListings[code];
            return null;
        }

        /// <summary>   Gets the product name. </summary>
        /// <param name="code"> The code. </param>
        /// <returns>   String of prudct name. Can return the hex value if product name is unavaliable. </returns>
        public static string GetProductName(ushort code)
        {
            if (OemListings.ContainsKey(code)) return OemListings[code].ProductName;
            // Code 255 gives "0x00FF".
            return $"0x{code:X4}";
        }
        public static string Jsonify()
        {
            // Json.NET writes the public fields of each listing with indentation.
            return JsonConvert.SerializeObject(OemListings.Values, Formatting.Indented);
        }
    }

    public class OemListing
    {
        public readonly ushort OemCode;
        public string Define;
        public string Manufacturer;
        public string ProductName;
        public int NumDmxIn;
        public int NumDmxOut;
        public bool DmxPhysicalPort;
        public bool RdmSupported;
        public string SupportEmail;
        public string SupportName;
        public string CompanyWebsite;

        public OemListing(ushort code)
        {
            OemCode = code;
        }
    }
}
