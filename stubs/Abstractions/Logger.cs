// Stand-in for the platform's logging library: writes one line a message to the console.
using System;

namespace Braroro.Elvovia.TC.Libs.Abstractions.Logging
{
    public static class Logger
    {
        public static void Debug(string message) => Write("DEBUG", message);

        public static void Info(string message) => Write("INFO", message);

        public static void Warn(string message) => Write("WARN", message);

        private static void Write(string level, string message) => Console.WriteLine($"{DateTime.Now:HH:mm:ss.fff} [{level}] {message}");
    }
}
