using log4net;

namespace QuataNex {
    /// <summary>
    /// The application's loggers; they live in the "main" log4net repository.
    /// </summary>
    public static class Logging
    {
        public static ILog MainApplicationLog { get; } = LogManager.GetLogger("main", "Main Application");

        public static ILog CreateNewEmulatedDeviceLog(string deviceType, string deviceId, string logName)
        {
            return LogManager.GetLogger("main", $"{deviceType} {deviceId}");
        }
    }
}
