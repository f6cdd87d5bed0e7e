using System;
using System.Diagnostics;

namespace PtxUtils
{
	/// <summary>
	/// Helpers to log exceptions and to ignore those that are not critical.
	/// </summary>
	public static class ErrorUtils
	{
		private const string savedStackTraceKey = "SavedStackTrace";

		/// <summary>
		/// Runs the action; an exception it throws is written to Trace with the reason and swallowed.
		/// </summary>
		public static void IgnoreErrors(string reason, Action action)
		{
			try
			{
				action();
			}
			catch (Exception e)
			{
				Trace.TraceWarning("Ignored error ({0}): {1}", reason, e);
			}
		}

		/// <summary>
		/// Returns the result of func, or default(T) when it throws (the exception is written to Trace
		/// with the reason when logError is true).
		/// </summary>
		public static T IgnoreErrors<T>(string reason, Func<T> func, bool logError)
		{
			try
			{
				return func();
			}
			catch (Exception e)
			{
				if (logError)
					Trace.TraceWarning("Ignored error ({0}): {1}", reason, e);
				return default(T);
			}
		}

		public static void LogException(Exception e)
		{
			Trace.TraceError(e.ToString());
		}

		public static void LogStackTrace(string message)
		{
			Trace.TraceInformation("{0}{1}{2}", message, Environment.NewLine, Environment.StackTrace);
		}

		/// <summary>
		/// Keeps the exception's stack trace in its Data, so that it is not lost when the exception is
		/// thrown again.
		/// </summary>
		public static void SaveStackTrace(Exception e)
		{
			if (e.StackTrace != null && !e.Data.Contains(savedStackTraceKey))
				e.Data[savedStackTraceKey] = e.StackTrace;
		}
	}
}
