using UnityEngine;
using System;

namespace AssemblyCSharp {
	/// <summary>
	/// Keeps the current profile on the device.
	/// </summary>
	public class SaveDataManager {
		public const string GameProfileKey = "GAME_PROFILE";

		public static void SaveGame_Now() {
			PlayerPrefs.SetString(GameProfileKey, Convert.ToBase64String(StaticDataManager.GameProfileToByteArray()));
			PlayerPrefs.Save();
		}
	}
}
