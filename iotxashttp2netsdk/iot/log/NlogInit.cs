/*
 * Builds a logging configuration in code and installs it globally: Info and above goes to the
 * console, and Debug and above goes to file.txt. Each construction replaces the whole NLog
 * configuration.
 */
using NLog;
using NLog.Config;
using NLog.Targets;

namespace iotxashttp2netsdk.iot.log
{

    /// <summary>
    /// NLog日志
    /// </summary>
    public class NlogInit
    {
        /// <summary>
        /// nlog初始化配置
        /// </summary>
        public NlogInit()
        {
            var config = new LoggingConfiguration();

            var logfile = new FileTarget("logfile") { FileName = "file.txt" };
            var logconsole = new ConsoleTarget("logconsole");
            config.AddRule(LogLevel.Info, LogLevel.Fatal, logconsole);
            config.AddRule(LogLevel.Debug, LogLevel.Fatal, logfile);
            LogManager.Configuration = config;
        }
    }
}
