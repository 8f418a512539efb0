// Stand-in for Unity's UnityEngine.Debug and ILogger (engine absent): logs go to standard error
// (Log and LogWarning only when the environment variable GAME_LOG is set).
using System;

namespace UnityEngine
{
	public interface ILogger
	{
		bool logEnabled { get; set; }
	}

	public sealed class Debug
	{
		sealed class Logger : ILogger { public bool logEnabled { get; set; } = true; }
		static readonly ILogger log = new Logger();
		static readonly bool verbose = Environment.GetEnvironmentVariable("GAME_LOG") != null;

		public static ILogger logger { get { return log; } }
		public static void Log(object message) { if (verbose && log.logEnabled) Console.Error.WriteLine(message); }
		public static void LogWarning(object message) { if (verbose && log.logEnabled) Console.Error.WriteLine("warning: " + message); }
		public static void LogError(object message) { if (log.logEnabled) Console.Error.WriteLine("error: " + message); }
	}
}
