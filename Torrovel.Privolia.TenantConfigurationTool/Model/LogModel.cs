/*
 * Holds logging settings: the SeriLogActivated flag, the current level and a log path. Two static
 * tables map each level to a display name, one upper case and one mixed case.
 */
using System.Collections.Generic;

namespace Torrovel.Privolia.TenantConfigurationTool.Model
{
    public class LogModel
    {
        #region LogLevel

        public enum Loglevel
        {
            OFF,
            DEBUG,
            INFO,
            WARN,
            ERROR,
            FATAL
        }

        public static Dictionary<Loglevel, string> LogLevelUpperCase = new Dictionary<Loglevel, string>
        {
            { LogModel.Loglevel.OFF, "OFF" },
            { LogModel.Loglevel.DEBUG, "DEBUG" },
            { LogModel.Loglevel.INFO, "INFO" },
            { LogModel.Loglevel.WARN, "WARN" },
            { LogModel.Loglevel.ERROR, "ERROR" },
            { LogModel.Loglevel.FATAL, "FATAL" }
        };

        /// <summary>
        /// Maps the same six levels to mixed-case names, except that OFF maps to "Verbose".
        /// </summary>
        public static Dictionary<Loglevel, string> LogLevelLowerCase = new Dictionary<Loglevel, string>
        {
            { LogModel.Loglevel.OFF, "Verbose" },
            { LogModel.Loglevel.INFO, "Information" },
            { LogModel.Loglevel.DEBUG, "Debug" },
            { LogModel.Loglevel.WARN, "Warning" },
            { LogModel.Loglevel.ERROR, "Error" },
            { LogModel.Loglevel.FATAL, "Fatal" }
        };

        #endregion LogLevel

        public string LogPath { get; set; } = string.Empty;
        /// <summary>
        /// Defaults to the shared static LogLevelUpperCase instance, so a change made through one
        /// model's dictionary shows in every model that kept the default and in the static field.
        /// </summary>
        public Dictionary<Loglevel, string> LogLevels { get; set; } = LogLevelUpperCase;

        public LogModel()
        {
        }

        /// <summary>
        /// Copies only SeriLogActivated, CurrentLogLevel and LogPath. The copy's LogLevels keeps
        /// its default, the shared upper-case table, even if the source had another.
        /// </summary>
        public LogModel(LogModel logModel)
        {
            SeriLogActivated = logModel.SeriLogActivated;
            CurrentLogLevel = logModel.CurrentLogLevel;
            LogPath = logModel.LogPath;
        }

        public bool SeriLogActivated { get; set; }
        /// <summary>
        /// Defaults to OFF, the enum's first value.
        /// </summary>
        public Loglevel CurrentLogLevel { get; set; }
    }
}
