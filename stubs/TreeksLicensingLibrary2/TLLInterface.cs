// Stand-in for the commercial TreeksLicensingLibrary2 (not served by any package registry).
// Only the members src/LPE/Licencing.cs calls. It stands for a licence server that always refuses: no licence
// is ever valid and registering always fails, so the program runs as the Unlicensed Edition.
using System;

namespace TreeksLicensingLibrary2.EasyIntegration
{
	public class TLLInterface
	{
		public TLLInterface(byte[] initChunk, string initPassword, bool showErrors) { }

		public License MyLicense { get; } = new License();

		public string GetActualHardwareID() => Environment.MachineName;

		public bool IsLicenseValid() => false;

		public object ShowRegistrationForm(object owner, string licenceText, string purchaseUrl, object icon, bool modal)
		{
			throw new NotSupportedException("Registration is refused: no licence server is available.");
		}

		public object Register(string licenceFilePath)
		{
			throw new NotSupportedException("Registration is refused: no licence server is available.");
		}

		public bool DeleteLicenseInRegistry() => false;
	}
}
