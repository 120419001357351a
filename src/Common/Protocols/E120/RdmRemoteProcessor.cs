namespace QuataNex.Common.Protocols.E120
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// The remote responders found on the controller side, keyed by UID, and the type the library
    /// is set up to create for them.
    /// </summary>
    public static class RdmRemoteProcessor
    {
        private static readonly object sync = new object();
        private static readonly Dictionary<RdmUid, IRemoteRdmResponder> responders = new Dictionary<RdmUid, IRemoteRdmResponder>();

        /// <summary>
        /// The type of remote responder to make for a UID found on a port.
        /// </summary>
        private static Type responderType = typeof(RemoteRdmResponder);

        public static void SetResponderType(Type responderType)
        {
            if (responderType != null)
            {
                RdmRemoteProcessor.responderType = responderType;
            }
        }

        public static bool HasResponder(RdmUid uid)
        {
            lock (sync)
            {
                return responders.ContainsKey(uid);
            }
        }

        public static void AddResponder(IRemoteRdmResponder responder)
        {
            lock (sync)
            {
                responders[responder.Uid] = responder;
            }
        }

        public static IRemoteRdmResponder GetRdmResponder(RdmUid uid)
        {
            if (uid == null)
            {
                return null;
            }
            lock (sync)
            {
                responders.TryGetValue(uid, out var responder);
                return responder;
            }
        }
    }
}
