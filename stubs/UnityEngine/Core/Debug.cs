// Stand-in for UnityEngine.Debug: logs to the console and raises Application.logMessageReceived;
// drawing calls do nothing.
using System;

namespace UnityEngine
{
	public enum LogType
	{
		Error,
		Assert,
		Warning,
		Log,
		Exception
	}

	public static class Debug
	{
		public static bool isDebugBuild
		{
			get { return false; }
		}

		static void Write(LogType type, string message, string stackTrace)
		{
			if (type == LogType.Log)
			{
				Console.Out.WriteLine(message);
			}
			else
			{
				Console.Error.WriteLine(type + ": " + message);
			}
			Application.RaiseLogMessage(message, stackTrace, type);
		}

		public static void Log(object message)
		{
			// Log and LogWarning hand logMessageReceived an empty stack trace, where Unity by
			// default passes the script stack trace.
			Write(LogType.Log, message?.ToString() ?? "Null", "");
		}

		public static void Log(object message, Object context)
		{
			// The context object is dropped, while Unity uses it to link the message to that
			// object in the Console.
			Log(message);
		}

		public static void LogWarning(object message)
		{
			Write(LogType.Warning, message?.ToString() ?? "Null", "");
		}

		public static void LogWarning(object message, Object context)
		{
			LogWarning(message);
		}

		public static void LogError(object message)
		{
			Write(LogType.Error, message?.ToString() ?? "Null", Environment.StackTrace);
		}

		public static void LogError(object message, Object context)
		{
			LogError(message);
		}

		public static void LogException(Exception exception)
		{
			Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");
			Console.Error.WriteLine(exception.StackTrace);
		}

		public static void LogException(Exception exception, Object context)
		{
			LogException(exception);
		}

		public static void Assert(bool condition)
		{
			if (!condition)
			{
				Write(LogType.Assert, "Assertion failed", Environment.StackTrace);
			}
		}

		public static void Assert(bool condition, object message)
		{
			if (!condition)
			{
				Write(LogType.Assert, message?.ToString() ?? "Assertion failed", Environment.StackTrace);
			}
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f, bool depthTest = true)
		{
		}

		public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0f, bool depthTest = true)
		{
		}
	}
}
