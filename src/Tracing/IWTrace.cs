using System;
using System.Diagnostics;
using System.Reflection;

namespace MinoTia.Tracing
{
	/// <summary>
	/// Entry and exit trace of methods through the TraceSource "IWTrace": its switch in App.config
	/// turns entries (Start) and exits (Stop) on.
	/// </summary>
	public static class IWTrace
	{
		static readonly TraceSource source = new TraceSource("IWTrace");

		public static bool IsEntryEnabled { get { return source.Switch.ShouldTrace(TraceEventType.Start); } }

		public static bool IsExitEnabled { get { return source.Switch.ShouldTrace(TraceEventType.Stop); } }

		public static void Entry(MethodBase method, DateTime start)
		{
			source.TraceEvent(TraceEventType.Start, 0, "Entry " + method.DeclaringType.Name + "." + method.Name);
		}

		public static void Exit(MethodBase method, DateTime end, DateTime start)
		{
			source.TraceEvent(TraceEventType.Stop, 0, "Exit " + method.DeclaringType.Name + "." + method.Name + " after " + (end - start).TotalMilliseconds + " ms");
		}
	}
}
