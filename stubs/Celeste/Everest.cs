// Stand-in for Everest's part of the game's Celeste.dll: the module base, the logger and the CustomEntity attribute.
using System;

namespace Celeste.Mod {
    public abstract class EverestModule {
        public abstract void Load();

        public abstract void Unload();
    }

    public enum LogLevel {
        Verbose,
        Debug,
        Info,
        Warn,
        Error
    }

    // Everest logs to standard output.
    public static class Logger {
        public static void Log(LogLevel logLevel, string tag, string str) => Console.WriteLine($"[{logLevel}] [{tag}] {str}");
    }
}

namespace Celeste.Mod.Entities {
    // Names the map ids that Everest creates the entity for.
    [AttributeUsage(AttributeTargets.Class)]
    public class CustomEntityAttribute : Attribute {
        public readonly string[] IDs;

        public CustomEntityAttribute(params string[] ids) {
            IDs = ids;
        }
    }
}
