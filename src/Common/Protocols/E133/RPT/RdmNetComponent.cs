/*
 * Base class for RDMnet components that sets up identity in the constructor. It first makes the
 * name unique, then derives a persistent CID, and finally opens a logger keyed by that CID. Scope
 * starts at the default scope, and subclasses must implement how it changes.
 */
using QuataNex.Common.Protocols.E117;
using QuataNex.Common.Protocols.E120;
using QuataNex.Common.Protocols.E120.Payloads;
using System;

namespace QuataNex.Common.Protocols.E133.RPT
{
    public abstract class RdmNetComponent : IRdmNetComponent
    {
        /// <summary>
        /// With no name given, the component uses a default name that still passes through the
        /// uniqueness step.
        /// </summary>
        public RdmNetComponent() : this("Unnamed Component") { }
        protected log4net.ILog Log;

        public virtual string Scope { get; protected set; } = E133.Constants.E133_DEFAULT_SCOPE;

        public RdmNetComponent(string componentName) : base()
        {
            ComponentName = AcnHelper.GetUniqueName(componentName, true);
            // Must run before the logger is created, because the log name and key both use the
            // CID.
            Cid = AcnHelper.GetPersistantCid(this);
            Log = Logging.CreateNewEmulatedDeviceLog("RDMNet", Cid.ToString(),
                $@"RDNNet\{ComponentName} - {Cid}");
        }

        public virtual Guid Cid { get; protected set; }
        public virtual string ComponentName { get; protected set; }

        /// <summary>
        /// The flags record whether the change came through LLRP or RPT, and both default to false.
        /// </summary>
        public abstract void SetScope(string scope, bool setByLLRP = false, bool setByRPT = false);
    }
}
