// Stands in for Google Mobile Ads' event dispatch: the SDK answers a request later, on the main
// thread, so its events reach the game in a later frame, never inside the call that asked.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api
{
	internal sealed class AdEvents : MonoBehaviour
	{
		private static AdEvents runner = null;
		private static List<Action> pending = new List<Action>();

		/// <summary>
		/// Counts the runs of the game: a new one starts when the engine's objects (the runner
		/// among them) were destroyed, as a new process would start the SDK afresh.
		/// </summary>
		internal static int session = 0;

		internal static void Open()
		{
			if (runner != null)
				return;

			// Answers still owed to the run that ended are dropped with it.
			pending.Clear();
			runner = new GameObject("GoogleMobileAds").AddComponent<AdEvents>();
			session++;
		}

		internal static void Post(Action action)
		{
			Open();
			pending.Add(action);
		}

		private void Update()
		{
			// What these events post runs in the next frame.
			Action[] actions = pending.ToArray();
			pending.Clear();

			foreach (Action action in actions)
				action();
		}
	}
}
