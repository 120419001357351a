// Stand-in for the commercial TreeksLicensingLibrary2 (not served by any package registry).
// Only the members src/LPE/Licencing.cs calls: the licence read from the store. With the stand-in no licence
// is ever stored, so it is empty: no owner and no features.
using System.Collections.Generic;

namespace TreeksLicensingLibrary2
{
	public class License
	{
		public string OwnerName { get; internal set; } = "";

		public List<string> AllowedFeatures { get; } = new List<string>();
	}
}
