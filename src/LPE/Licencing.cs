/*
 * Wraps a licensing library behind static state that the rest of the application reads. The static
 * constructor builds the interface, captures the hardware ID and runs SetupLicenceDetails once.
 * Each registration or deregistration path calls it again, so IsLicenceValid and LicenceDetails
 * are recomputed from the interface. When the licence is invalid, the refresh also restarts the
 * node, template and startup-device managers before returning.
 */
using System;
using System.IO;

using QuataNex.Common;

using TreeksLicensingLibrary2;
using TreeksLicensingLibrary2.EasyIntegration;

using Logging = QuataNex.Logging;

namespace QuataNex.LPE {
    static class Licencing {
        private static readonly TLLInterface Interface;

        private static readonly string initPassword = "<LICENCE_INIT_PASSWORD>";

        private static readonly byte[] bytInitChunk = new byte[] { /* LICENCE_INIT_CHUNK */ };

        public static ALicenceDeatils LicenceDetails { get; private set; }

        /// <summary>
        /// Interface must be assigned first, because both HardwareID and SetupLicenceDetails read
        /// it.
        /// </summary>
        static Licencing() {
            Interface = new TLLInterface(bytInitChunk, initPassword, false);
            HardwareID = Interface.GetActualHardwareID();

            SetupLicenceDetails();
        }

        public static bool IsLicenceValid { get; private set; }

        public static License MyLicense => Interface.MyLicense;

        public static string HardwareID { get; }

        public static string Owner => IsLicenceValid ? MyLicense.OwnerName : "Unlicensed";

        /// <summary>
        /// HasFlag is true only when every bit set in type is also set in the current details'
        /// Type.
        /// </summary>
        public static bool IsLicenceTypeAllowed(LicenceType type) => LicenceDetails.Type.HasFlag(type);


        /// <summary>
        /// The catch sets false, but the finally refresh recomputes IsLicenceValid, so the returned
        /// value comes from the interface's check after the dialogue.
        /// </summary>
        public static bool RegisterLicenceDialogue() {
            try {
                Interface.ShowRegistrationForm(Core.Program.MainForm, "", "https://www.vendor.example/TORVATIA/Purchase", null, true);
            } catch (Exception ex) {
                Logging.MainApplicationLog.Info("Registration failed using registration dialogue.", ex);
                IsLicenceValid = false;
            } finally {
                SetupLicenceDetails();
            }

            return IsLicenceValid;
        }

        /// <summary>
        /// A missing file returns false without touching the cached state.
        /// </summary>
        public static bool RegisterLicence(string FilePath) {
            if (!File.Exists(FilePath))
                return false;

            try {
                Interface.Register(FilePath);
            } catch (Exception ex) {
                Logging.MainApplicationLog.Info($"Registration failed for licence file {FilePath}.", ex);
                IsLicenceValid = false;
            } finally {
                SetupLicenceDetails();
            }

            return IsLicenceValid;
        }

        /// <summary>
        /// Returns the registry deletion result, not the new validity, which the refresh updates
        /// separately.
        /// </summary>
        public static bool Deregister() {
            Logging.MainApplicationLog.Info("Application de-registering.");
            var retval = Interface.DeleteLicenseInRegistry();
            SetupLicenceDetails();
            return retval;
        }

        /// <summary>
        /// Details are reset first, so a valid licence whose features match none of the three
        /// checks keeps UnlicencedDetails.
        /// </summary>
        private static void SetupLicenceDetails() {
            LicenceDetails = new UnlicencedDetails();

            Logging.MainApplicationLog.Debug("Refreshing licence cache");

            if (Interface.IsLicenseValid()) {
                IsLicenceValid = true;
                Logging.MainApplicationLog.Info($"Application is registered to {Interface.MyLicense.OwnerName}.");
            } else {
                Logging.MainApplicationLog.Info("Application is unlicensed.");
                IsLicenceValid = false;

                LicenceDetails = new UnlicencedDetails();

                Core.NodeManager.Restart();
                Core.TemplateManager.rebuildTemplateLists();
                Core.Protocols.ArtNet.StartupNodes.BuildStartupDevices();

                return;
            }

            // Check order sets precedence: a licence listing both Developer and Explorer yields
            // DeveloperDetails.
            if (MyLicense.AllowedFeatures.Contains("Developer")) {
                LicenceDetails = new DeveloperDetails();
            } else if (MyLicense.AllowedFeatures.Contains("Educator")) {
                LicenceDetails = new EducatorDetails();
            } else if (MyLicense.AllowedFeatures.Contains("Explorer")) {
                LicenceDetails = new ExplorerDetails();
            }

            // Reached only for a valid licence; this flags details that still report UNLICENSED,
            // as when no feature matched.
            if (LicenceDetails.Type == LicenceType.UNLICENSED) {
                Logging.MainApplicationLog.Error("Licence details could not be correctly processed.");
            }

            Logging.MainApplicationLog.Info($"Licence type: {LicenceDetails.LicenceType}.");
        }
    }
}
