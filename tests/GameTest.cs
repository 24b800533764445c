using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the game as the example does, on devices of its own and one online folder.
public abstract class GameTest : IDisposable {
	protected string root = Directory.CreateTempSubdirectory("game").FullName;
	protected StringWriter output = new StringWriter();

	protected GameTest() {
		Console.SetOut(output);
		Directory.CreateDirectory(Online);
		Environment.SetEnvironmentVariable("ONLINE_FOLDER", Online);
		Environment.SetEnvironmentVariable("SHORTENER_URL", "http://127.0.0.1:1/");
	}

	protected string Online {
		get { return Path.Combine(root, "online"); }
	}

	// A new start of the game on that device: a new process would hold no profile yet.
	protected void Start(string platform, string device) {
		Environment.SetEnvironmentVariable("DEVICE_FOLDER", Path.Combine(root, device));
		typeof(StaticDataManager).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		Program.Build(platform);
	}

	protected DataObject.GameProfile Profile {
		get { return StaticDataManager.getInstance().GetGameProfile(); }
	}

	// The popup board's content while it is shown.
	protected string Board {
		get { return Program.board.gameObject.activeSelf ? Program.board.contentText.text : null; }
	}

	protected GameText Texts {
		get { return GameText.getInstance(); }
	}

	public void Dispose() {
		EngineHost.Clear();
		Directory.Delete(root, true);
	}
}
