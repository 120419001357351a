/*
 * Read-only TCP segment view: sequence, acknowledgment and length values, plus push, finish and
 * acknowledgment flags.
 */
namespace QuataNex.LPE.Core.NetworkStacks.TCP {
    internal interface ITcpSegment {
        uint SequenceNumber { get; }
        uint SegmentTextLength { get; }
        uint AcknowledgmentNumber { get; }

        bool Push { get; }
        bool Finished { get; }
        bool Acknowledgment { get; }
    }


}
