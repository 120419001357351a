/*
 * Contract for objects that are advanced by calls carrying a long tick count.
 */
using log4net;

namespace QuataNex.Common.Ticks {
    public interface ITick {
        void Tick(long tick);
    }
}
