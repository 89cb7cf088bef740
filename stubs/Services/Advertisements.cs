// Stand-in for the rewarded-video service (not the real one): ready once initialized; Show answers
// through the callback with Finished unless a test sets nextResult. It prints one line per call.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		static bool initialized;
		/// <summary>The outcome the next Show reports; only a test's own call sets another one.</summary>
		public static ShowResult nextResult = ShowResult.Finished;
		public static bool isSupported { get { return true; } }
		public static void Initialize(string gameId, bool testMode)
		{
			initialized = true;
			Console.WriteLine("[ads] initialize " + gameId + (testMode ? " (test mode)" : ""));
		}
		public static bool IsReady(string placement) { return initialized; }
		public static void Show(string placement, ShowOptions options)
		{
			var result = nextResult;
			nextResult = ShowResult.Finished;
			Console.WriteLine("[ads] show " + placement + ": " + result);
			if (options != null && options.resultCallback != null) options.resultCallback(result);
		}
	}
}
