using QuataNex.Common.Protocols.E117;

namespace QuataNex.Common.Protocols.E133.RPT
{
    /// <summary>
    /// The PDU inside an RPT PDU: request and notification (4 octet vector) or status (2 octet).
    /// </summary>
    public abstract class RptMessage
        : AcnPdu
    {
        protected RptMessage(uint vector) : base(vector)
        {
        }

        protected RptMessage(ushort vector) : base(vector)
        {
        }
    }
}
