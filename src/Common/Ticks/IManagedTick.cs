/*
 * Extends ITick with a process name, a stop request and stopped state.
 */
using log4net;

namespace QuataNex.Common.Ticks {
    public interface IManagedTick: ITick {
        string ProcessName { get; }
        bool HasStopped { get; }
        bool StopTask();
    }
}
