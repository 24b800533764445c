// Stand-in for the iOS native plug-in: iCloud can be reached while the online folder exists; native
// dialogs are printed. iCloud key-value data is never requested by this game, so none is received.
using System;
using UnityEngine;

public class ISN_Singleton<T> : SA_Singleton<T> where T : class, new() {}

public class ISN_Result {
	public bool IsSucceeded;
}

public class iCloudData {
	public bool IsEmpty;
	public byte[] bytesValue;
}

public class iCloudManager {
	public static Action<ISN_Result> OnCloundInitAction = delegate {};
	public static Action<iCloudData> OnCloudDataReceivedAction = delegate {};

	public void init() {
		EngineHost.Later(delegate { OnCloundInitAction(new ISN_Result { IsSucceeded = EngineHost.Online("icloud") != null }); });
	}
}

public class IOSNativePopUpManager {
	public static void showMessage(string title, string message) {
		Console.WriteLine("[iOS dialog] " + title + ": " + message);
	}
}
