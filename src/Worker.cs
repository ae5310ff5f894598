using System;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using MinoTia.Tracing;

namespace MinoTia.EVS.CTSService
{
	/// <summary>Runs a service's helper method by name on a thread of its own, within a time limit.</summary>
	public static class Worker
	{
		public static object DoWork(object target, Type type, string methodName, object[] args)
		{
			return DoWork(0, target, type, methodName, args);
		}

		/// <summary>
		/// Returns what the public method methodName of target returns, or throws what it throws;
		/// throws TimeoutException when it has not finished within timeout seconds (0 for no limit).
		/// </summary>
		public static object DoWork(int timeout, object target, Type type, string methodName, object[] args)
		{
			DateTime startTime = DateTime.UtcNow;
			if (IWTrace.IsEntryEnabled) IWTrace.Entry(MethodInfo.GetCurrentMethod(), startTime);
			try
			{
				MethodInfo method = type.GetMethod(methodName);
				object result = null;
				Exception error = null;
				Thread thread = new Thread(() =>
				{
					try { result = method.Invoke(target, args); }
					catch (TargetInvocationException ex) { error = ex.InnerException; }
				});
				thread.IsBackground = true;
				thread.Start();
				if (!thread.Join(timeout > 0 ? timeout * 1000 : Timeout.Infinite))
					throw new TimeoutException(methodName + " did not finish within " + timeout + " s");
				if (error != null)
					ExceptionDispatchInfo.Capture(error).Throw();
				return result;
			}
			finally
			{
				if (IWTrace.IsExitEnabled) IWTrace.Exit(MethodInfo.GetCurrentMethod(), DateTime.UtcNow, startTime);
			}
		}
	}
}
