/*
 * PortIndices plus a settable text label; adds no other behaviour.
 */
namespace QuataNex.LPE.Core {
    public class LabelledPortIndices : PortIndices
    {
        public string Label { get; set; }
    }
}
