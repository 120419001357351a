using System;

namespace QuataNex.Common.Protocols.E117
{
    /// <summary>
    /// The root layer header: its vector and the CID of the sender.
    /// </summary>
    public class RootLayerPdu
    {
        public RootLayerPdu(RootLayerPduVectors vector)
        {
            Vector = vector;
        }

        public RootLayerPduVectors Vector { get; }

        public Guid SenderCid { get; set; }

        public override string ToString()
        {
            return $"Root {Vector} CID: {SenderCid}";
        }
    }
}
