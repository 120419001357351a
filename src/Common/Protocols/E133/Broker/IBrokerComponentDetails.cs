/*
 * Declares read-only string details that a broker component reports: search domain, TXT and E133
 * version strings, scope, CID and UID as text, model and manufacturer. Nothing shown here sets,
 * parses or validates these values.
 */
using log4net;
using Makaretu.Dns;
using Newtonsoft.Json;
using QuataNex.Common;
using QuataNex.Common.Protocols.E117;
using QuataNex.Common.Protocols.E120;
using static QuataNex.Common.Protocols.E120.Constants;
using QuataNex.Common.Protocols.E120.Payloads;
using QuataNex.Common.Protocols.E133.EPT;
using QuataNex.Common.Protocols.E133.LLRP;
using QuataNex.Common.Protocols.E133.RPT;
using QuataNex.RdmEmulator;
using QuataNex.RdmEmulator.StorageTypes;

namespace QuataNex.Common.Protocols.E133.Broker {
    internal interface IBrokerComponentDetails {
        string SearchDomain { get; }
        string TxtVers { get; }
        string E133Scope { get; }
        string E133Vers { get; }
        string CidString { get; }

        string UidString { get; }

        string Model { get; }
        string Manuf { get; }

    }
}
