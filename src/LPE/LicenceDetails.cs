/*
 * Describes the four licence editions as fixed capability tables. A caller holds an
 * ALicenceDeatils reference and reads limits and permissions from it without knowing which edition
 * it has. Live figures such as connected node and responder counts and the owner name are read
 * fresh from shared managers on every access. Each edition differs only in constant values and in
 * which single Is* flag is true.
 */
using System;
using QuataNex.Common;
using QuataNex.LPE.Core;
using QuataNex.RdmEmulator;

namespace QuataNex.LPE
{
    /// <summary>
    /// Three members read live shared state and are common to every edition; all the others are
    /// abstract, so each subclass must supply every flag, limit, name and price.
    /// </summary>
    public abstract class ALicenceDeatils
    {

        /// <summary>
        /// Computed on every read by asking NodeManager, so two reads can differ as nodes connect
        /// and disconnect; nothing here is cached.
        /// </summary>
        public int ConnectedNodes => NodeManager.CountConnectedNodes();

        public int ConnectedResponders => EmulatedRdmManager.CountConnectedResponders();

        /// <summary>
        /// Reads Licencing.Owner at access time rather than storing it, so it follows whatever that
        /// holder currently reports.
        /// </summary>
        public string LicenceOwner => Licencing.Owner;

        public abstract bool IsUnlicenced { get; }

        public abstract bool IsExplorer { get; }

        public abstract bool IsEducator { get; }

        public abstract bool IsDeveloper { get; }

        public abstract int MaxArtNetNodes { get; }

        public abstract int MaxRdmResponders { get; }

        public abstract bool CanSaveSetup { get; }

        public abstract bool CanLoadSetup { get; }

        public abstract bool CanMakeCustomArtNetNode { get; }

        public abstract bool CanMakeCustomRdmResponder { get; }

        public abstract bool IsHardwareLocked { get; }

        /// <summary>
        /// Fully qualified because this class also has a string property named LicenceType, which
        /// would otherwise be bound instead of the enum inside the class.
        /// </summary>
        public abstract QuataNex.Common.LicenceType Type { get; }

        public abstract string LicenceType { get; }

        /// <summary>
        /// Kept as decimal with m-suffixed literals in the subclasses so prices such as 15.00 stay
        /// exact rather than becoming binary fractions.
        /// </summary>
        public abstract decimal CostInGBP { get; }

    }


    /// <summary>
    /// Auto-properties without an initializer return false or 0, so here only IsUnlicenced is true:
    /// one Art-Net node, zero RDM responders, and no saving or loading of setups.
    /// </summary>
    public class UnlicencedDetails : ALicenceDeatils
    {

        public override bool IsUnlicenced { get; } = true;

        public override bool IsExplorer { get; }

        public override bool IsEducator { get; }

        public override bool IsDeveloper { get; }

        public override int MaxArtNetNodes { get; } = 1;

        public override int MaxRdmResponders { get; }

        public override bool CanSaveSetup { get; }

        public override bool CanLoadSetup { get; }

        public override bool CanMakeCustomArtNetNode { get; }

        public override bool CanMakeCustomRdmResponder { get; }

        public override bool IsHardwareLocked { get; }

        public override QuataNex.Common.LicenceType Type => QuataNex.Common.LicenceType.UNLICENSED;

        public override string LicenceType => "Unlicensed Edition";

        public override decimal CostInGBP => 0.0m;

    }


    /// <summary>
    /// Explorer raises the limits to 8 nodes and 16 responders and allows loading a setup, but
    /// CanSaveSetup stays at its default false.
    /// </summary>
    public class ExplorerDetails : ALicenceDeatils
    {

        public override bool IsUnlicenced { get; }

        public override bool IsExplorer { get; } = true;

        public override bool IsEducator { get; }

        public override bool IsDeveloper { get; }

        public override int MaxArtNetNodes { get; } = 8;

        public override int MaxRdmResponders { get; } = 16;

        public override bool CanSaveSetup { get; }

        public override bool CanLoadSetup { get; } = true;

        public override bool CanMakeCustomArtNetNode { get; }

        public override bool CanMakeCustomRdmResponder { get; }

        public override bool IsHardwareLocked { get; }

        public override QuataNex.Common.LicenceType Type => QuataNex.Common.LicenceType.EXPLORER;

        public override string LicenceType => "Explorer Edition";

        public override decimal CostInGBP => 15.00m;

    }


    /// <summary>
    /// Educator doubles Explorer's limits to 16 nodes and 32 responders and is the first edition
    /// here that can both save and load setups.
    /// </summary>
    public class EducatorDetails : ALicenceDeatils
    {

        public override bool IsUnlicenced { get; }

        public override bool IsExplorer { get; }

        public override bool IsEducator { get; } = true;

        public override bool IsDeveloper { get; }

        public override int MaxArtNetNodes { get; } = 16;

        public override int MaxRdmResponders { get; } = 32;

        public override bool CanSaveSetup { get; } = true;

        public override bool CanLoadSetup { get; } = true;

        public override bool CanMakeCustomArtNetNode { get; }

        public override bool CanMakeCustomRdmResponder { get; }

        public override bool IsHardwareLocked { get; }

        public override QuataNex.Common.LicenceType Type => QuataNex.Common.LicenceType.EDUCATOR;

        public override string LicenceType => "Educator Edition";

        public override decimal CostInGBP => 200.00m;

    }


    public class DeveloperDetails : ALicenceDeatils
    {

        public override bool IsUnlicenced { get; }

        public override bool IsExplorer { get; }

        public override bool IsEducator { get; }

        public override bool IsDeveloper { get; } = true;

        /// <summary>
        /// int.MaxValue acts as no practical cap, since no int count can exceed it.
        /// </summary>
        public override int MaxArtNetNodes { get; } = int.MaxValue;

        public override int MaxRdmResponders { get; } = int.MaxValue;

        public override bool CanSaveSetup { get; } = true;

        public override bool CanLoadSetup { get; } = true;

        /// <summary>
        /// In all four editions the custom node, custom responder and hardware-lock flags have no
        /// initializer and so stay false.
        /// </summary>
        public override bool CanMakeCustomArtNetNode { get; }

        public override bool CanMakeCustomRdmResponder { get; }

        public override bool IsHardwareLocked { get; }

        public override QuataNex.Common.LicenceType Type => QuataNex.Common.LicenceType.DEVELOPER;

        public override string LicenceType => "Developer Edition";

        public override decimal CostInGBP => 1000.00m;

    }

}
