/*
 * Extends the DMX buffers so that every change in their status makes the owning virtual Art-Net
 * node send an ArtPollReply straight away.
 */
namespace QuataNex.LPE.Core.Protocols.ArtNet
{
    using QuataNex.LPE.Core.Protocols.DMX;


    internal class ArtDMXBuffers : DMXBuffers
    {
        VirtualArtNetNode Node;

        protected override void OnStatusChanged()
        {
            RequestArtPollSend();
        }

        public ArtDMXBuffers(VirtualArtNetNode node)
        {
            Node = node;
        }

        private void RequestArtPollSend()
        {
            Node.RequestSendArtPollReplyNow();
        }
    }
}
