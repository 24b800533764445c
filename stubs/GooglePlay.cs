// Stand-in for the Google Play plug-in and Google's saved games. Signed in while the online folder
// exists; snapshots are files in its savedgames/, by name. Calls made while not connected get no answer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public class SA_Singleton<T> where T : class, new() {
	static T _instance;

	static SA_Singleton() {
		EngineHost.cleared += delegate { _instance = null; };
	}

	public static T Instance {
		get { return _instance ?? (_instance = new T()); }
	}

	public static T instance {
		get { return Instance; }
	}
}

public enum GPConnectionState { STATE_UNCONFIGURED, STATE_CONNECTED, STATE_CONNECTING, STATE_DISCONNECTED }

public enum GP_ConnectionResultCode { SUCCESS, NETWORK_ERROR }

public class GooglePlayConnectionResult {
	public GP_ConnectionResultCode code;
}

public class GooglePlayConnection {
	public static GPConnectionState state = GPConnectionState.STATE_DISCONNECTED;
	public static Action ActionPlayerConnected = delegate {};
	public static Action ActionPlayerDisconnected = delegate {};
	public static Action<GPConnectionState> ActionConnectionStateChanged = delegate {};
	public static Action<GooglePlayConnectionResult> ActionConnectionResultReceived = delegate {};

	static GooglePlayConnection() {
		EngineHost.cleared += delegate { state = GPConnectionState.STATE_DISCONNECTED; };
	}

	// Sign-in completes at the next frame.
	public void Connect() {
		EngineHost.Later(delegate {
			bool online = EngineHost.Online("savedgames") != null;
			state = online ? GPConnectionState.STATE_CONNECTED : GPConnectionState.STATE_DISCONNECTED;
			ActionConnectionStateChanged(state);
			ActionConnectionResultReceived(new GooglePlayConnectionResult { code = online ? GP_ConnectionResultCode.SUCCESS : GP_ConnectionResultCode.NETWORK_ERROR });
			if(online) {
				ActionPlayerConnected();
			} else {
				ActionPlayerDisconnected();
			}
		});
	}

	public void connect() {
		Connect();
	}
}

public class GooglePlayResult {
	public bool isSuccess;
	public string message;
}

public class GP_SpanshotLoadResult : GooglePlayResult {
	public GP_Snapshot Snapshot;
}

public class GP_SnapshotMeta {
	public string Title;
	public string Description;
	public string CoverImageUrl = string.Empty;
	public long LastModifiedTimestamp;
}

public class GP_Snapshot {
	public GP_SnapshotMeta meta;
	public byte[] bytes;
}

public class GP_SnapshotConflict {
	public GP_Snapshot Snapshot;
	public GP_Snapshot ConflictingSnapshot;

	public void Resolve(GP_Snapshot snapshot) {
		SA_Singleton<GooglePlaySavedGamesManager>.instance.Write(snapshot);
	}
}

public class GooglePlaySavedGamesManager {
	public static Action ActionNewGameSaveRequest = delegate {};
	public static Action<GP_SpanshotLoadResult> ActionGameSaveLoaded = delegate {};
	public static Action<GP_SpanshotLoadResult> ActionGameSaveResult = delegate {};
	public static Action<GP_SnapshotConflict> ActionConflict = delegate {};
	public static Action<GooglePlayResult> ActionAvailableGameSavesLoaded = delegate {};

	public List<GP_SnapshotMeta> AvailableGameSaves = new List<GP_SnapshotMeta>();
	// The time written of each cloud version that this game loaded or wrote since it started.
	Dictionary<string, long> known = new Dictionary<string, long>();

	static string Folder {
		get { return GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED ? EngineHost.Online("savedgames") : null; }
	}

	public void LoadAvailableSavedGames() {
		string folder = Folder;
		if(folder != null) {
			AvailableGameSaves = Directory.GetFiles(folder).Select(f => Read(f).meta).ToList();
			ActionAvailableGameSavesLoaded(new GooglePlayResult { isSuccess = true, message = "loaded" });
		}
	}

	public void LoadSpanshotByName(string name) {
		string folder = Folder;
		if(folder != null) {
			GP_Snapshot snapshot = Read(Path.Combine(folder, name));
			known[name] = snapshot.meta.LastModifiedTimestamp;
			ActionGameSaveLoaded(new GP_SpanshotLoadResult { isSuccess = true, message = "loaded", Snapshot = snapshot });
		}
	}

	// A write over a cloud version that this game has not seen is a conflict for the game to resolve.
	public void CreateNewSnapshot(string name, string description, Texture2D coverImage, byte[] bytes, long playedTime) {
		string folder = Folder;
		if(folder == null) {
			return;
		}
		GP_Snapshot snapshot = new GP_Snapshot { bytes = bytes, meta = new GP_SnapshotMeta {
			Title = name, Description = description, LastModifiedTimestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() } };
		string path = Path.Combine(folder, name);
		GP_Snapshot cloud = File.Exists(path) ? Read(path) : null;
		long seen;
		if(cloud != null && !(known.TryGetValue(name, out seen) && seen == cloud.meta.LastModifiedTimestamp)) {
			ActionConflict(new GP_SnapshotConflict { Snapshot = snapshot, ConflictingSnapshot = cloud });
		} else {
			Write(snapshot);
		}
	}

	internal void Write(GP_Snapshot snapshot) {
		using(BinaryWriter writer = new BinaryWriter(File.Create(Path.Combine(Folder, snapshot.meta.Title)))) {
			writer.Write(snapshot.meta.Description);
			writer.Write(snapshot.meta.LastModifiedTimestamp);
			writer.Write(snapshot.bytes.Length);
			writer.Write(snapshot.bytes);
		}
		known[snapshot.meta.Title] = snapshot.meta.LastModifiedTimestamp;
		ActionGameSaveResult(new GP_SpanshotLoadResult { isSuccess = true, message = "saved", Snapshot = snapshot });
	}

	static GP_Snapshot Read(string path) {
		using(BinaryReader reader = new BinaryReader(File.OpenRead(path))) {
			GP_SnapshotMeta meta = new GP_SnapshotMeta { Title = Path.GetFileName(path), Description = reader.ReadString(), LastModifiedTimestamp = reader.ReadInt64() };
			return new GP_Snapshot { meta = meta, bytes = reader.ReadBytes(reader.ReadInt32()) };
		}
	}
}

// A native dialog: printed.
public class AndroidMessage {
	public static void Create(string title, string message) {
		Console.WriteLine("[Android dialog] " + title + ": " + message);
	}
}
