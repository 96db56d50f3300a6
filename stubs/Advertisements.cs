// Stand-in for Unity Ads (UnityEngine.Advertisements): every placement is ready, and a shown ad finishes on the next frame.
using System;

namespace UnityEngine.Advertisements {
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions {
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement {
		static int generation;

		static Advertisement() {
			Engine.WorldReset += () => generation++;
		}

		public static bool IsReady(string placementId) {
			return true;
		}

		/// <summary>The ad "plays" until the next frame, then calls back Finished.</summary>
		public static void Show(string placementId, ShowOptions options) {
			int g = generation;
			Debug.Log("Ads : showing " + placementId);
			Engine.NextFrame(() => {
				if (g != generation) return;
				Debug.Log("Ads : " + placementId + " finished");
				if (options != null && options.resultCallback != null) options.resultCallback(ShowResult.Finished);
			});
		}
	}
}
