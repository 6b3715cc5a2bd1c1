// Stand-in for the game engine: not the engine itself, only what the scripts call of it.
using System;

namespace UnityEngine
{
	public enum LogType { Error, Assert, Warning, Log, Exception }

	/// <summary>Writes to standard error and hands each message to Application.logMessageReceived.</summary>
	public static class Debug
	{
		/// <summary>Set by the host: false keeps plain logs (not warnings or errors) off the console.</summary>
		public static bool Echo = true;

		public static void Log(object message) { Write(message, LogType.Log); }
		public static void LogWarning(object message) { Write(message, LogType.Warning); }
		public static void LogError(object message) { Write(message, LogType.Error); }
		public static void LogException(Exception exception)
		{
			Write(exception.GetType().Name + ": " + exception.Message, LogType.Exception, exception.StackTrace ?? "");
		}
		public static void ClearDeveloperConsole() {}

		static void Write(object message, LogType type, string stack = null)
		{
			string text = message == null ? "Null" : message.ToString();
			if (Echo || type != LogType.Log) Console.Error.WriteLine("[" + type + "] " + text + (Echo && stack != null ? "\n" + stack : ""));
			Application.RaiseLog(text, stack ?? Environment.StackTrace, type);
		}
	}
}
