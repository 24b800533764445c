using UnityEngine;
using System;
using System.Collections;

public class StaticHelper {
	/// <summary>
	/// Runs the callback after that much game time, on a coroutine of the behaviour.
	/// </summary>
	public static void DispatchAfter(MonoBehaviour behaviour, Action callback, float seconds) {
		behaviour.StartCoroutine(After(callback, seconds));
	}

	private static IEnumerator After(Action callback, float seconds) {
		yield return new WaitForSeconds(seconds);
		callback();
	}
}
