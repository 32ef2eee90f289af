// Plain stand-in for the mod loader: only the members the module calls.
using System;
using System.Collections.Generic;

namespace Celeste.Mod
{
    public abstract class EverestModule
    {
        public EverestModuleSettings _Settings;
        public EverestModuleSession _Session;

        public virtual Type SettingsType => null;
        public virtual Type SessionType => null;

        public abstract void Load();

        public virtual void LoadContent(bool firstLoad)
        {
        }

        public abstract void Unload();
    }

    public class EverestModuleSettings
    {
    }

    public class EverestModuleSession
    {
    }

    public enum LogLevel
    {
        Info,
        Error
    }

    public static class Logger
    {
        private static readonly Dictionary<string, LogLevel> levels = new Dictionary<string, LogLevel>();

        public static void SetLogLevel(string tag, LogLevel level)
        {
            levels[tag] = level;
        }

        public static void Log(LogLevel level, string tag, string message)
        {
            if (level >= levels.GetValueOrDefault(tag, LogLevel.Info))
            {
                Console.WriteLine(tag + ": " + message);
            }
        }
    }
}
