// The start: does the host's part. Builds the scene as the game's inspector wires it, runs frames,
// and turns each typed command into the button or field a player uses; then prints the screen.
// dotnet run --project example -- android|ios
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Build fills these four fields and Do and Show reach the scene through them. Each Build replaces
/// them with the objects of the new scene.
/// </summary>
public static class Program {
	public static CloudSaveManager cloudSave;
	public static HiFriendManager hiFriend;
	public static MultiPlayer_ChatBox chatBox;
	public static PopUpBoardScript board;

	public static void Main(string[] args) {
		// With no argument the platform is Android. Build picks iOS only for the exact word "ios",
		// so any other word also gives Android.
		Build(args.Length > 0 ? args[0] : "android");
		Show();
		string line;
		// Reading stops at the end of input, or once the game has asked to quit. Only commands
		// read before that run, and the screen is printed after each one.
		while(!Application.quitRequested && (line = Console.ReadLine()) != null) {
			Do(line);
			Show();
		}
		EngineHost.Clear();
	}

	static GameObject Child(string name, GameObject parent) {
		GameObject go = new GameObject(name);
		// A null parent makes a root object. Whether an object is on screen follows its parent
		// chain, so hiding a page also hides every child built under it.
		go.transform.parent = parent == null ? null : parent.transform;
		return go;
	}

	public static void Build(string platform) {
		// Clearing first lets Build run again and start from an empty scene.
		EngineHost.Clear();
		Application.platform = platform == "ios" ? RuntimePlatform.IPhonePlayer : RuntimePlatform.Android;
		// AddComponent runs Awake at once, before the fields below are wired. Start runs only in
		// the first frame of the closing Run, so every field set here is in place by then. For
		// example, CloudSaveManager.Start passes img to init, and img is already set.
		BigUIScript bigUI = Child("BigUI", null).AddComponent<BigUIScript>();

		cloudSave = Child("CloudSave", bigUI.gameObject).AddComponent<CloudSaveManager>();
		// Only the running platform's component is added, so in Do the other one is null.
		if(Application.platform == RuntimePlatform.IPhonePlayer) {
			cloudSave.gameObject.AddComponent<CloudSave_IOS>();
		} else {
			cloudSave.gameObject.AddComponent<CloudSave_An>();
		}
		cloudSave.img = new Texture2D(256, 256, TextureFormat.RGB24, false);
		cloudSave.loadingText = Child("Loading", cloudSave.gameObject).AddComponent<Text>();
		cloudSave.loadingText.text = "Loading...";
		cloudSave.loadingText.gameObject.SetActive(false);

		hiFriend = Child("HiFriend", bigUI.gameObject).AddComponent<HiFriendManager>();
		hiFriend.myID = Child("MyCode", hiFriend.gameObject).AddComponent<Text>();
		hiFriend.InvitedPeopleCount = Child("InvitedCount", hiFriend.gameObject).AddComponent<Text>();
		hiFriend.friendIDField = Child("FriendCode", hiFriend.gameObject).AddComponent<InputField>();
		hiFriend.hiButton = Child("Hi", hiFriend.gameObject).AddComponent<Button>();
		// UiCenter compares page names, so the names given here, "CloudSave" and "HiFriend", are
		// the ones that switch these pages.
		bigUI.pages = new GameObject[] { cloudSave.gameObject, hiFriend.gameObject };

		board = Child("PopUpBoard", null).AddComponent<PopUpBoardScript>();
		board.titleText = Child("Title", board.gameObject).AddComponent<Text>();
		board.contentText = Child("Content", board.gameObject).AddComponent<Text>();
		board.okButton = Child("OK", board.gameObject).AddComponent<Button>().gameObject;
		board.yesButton = Child("Yes", board.gameObject).AddComponent<Button>().gameObject;
		board.noButton = Child("No", board.gameObject).AddComponent<Button>().gameObject;

		Child("DiamondEmitter2D", null).AddComponent<AssemblyCSharp.DiamondEmitterManager2D>();

		chatBox = Child("ChatBox", null).AddComponent<MultiPlayer_ChatBox>();
		chatBox.chatContentPage = Child("ChatLog", chatBox.gameObject);
		chatBox.chatContent = Child("ChatText", chatBox.chatContentPage).AddComponent<Text>();
		chatBox.chatWindow = Child("ChatWindow", chatBox.gameObject);
		chatBox.chatInputField = Child("ChatInput", chatBox.chatWindow).AddComponent<InputField>();
		chatBox.hideShowChatRoomButton = Child("ChatButton", chatBox.gameObject).AddComponent<Image>();
		// Blank placeholders for the button's two pictures.
		chatBox.sc = chatBox.gameObject.AddComponent<SpriteChooser>();
		chatBox.sc.sprites = new Sprite[] { new Sprite { name = "chat_hide" }, new Sprite { name = "chat_show" } };
		chatBox.mom = Child("Room", null).AddComponent<MultiPlayer_OpenOrJoinRoom_Manager>();
		chatBox.mom.gameObject.AddComponent<NetworkView>();
		chatBox.mom.chatBox = chatBox;
		// Half a second gives five frames of a tenth. The first of them runs Start on every
		// behaviour.
		EngineHost.Run(0.5f);
	}

	// A button can be pressed while it is on screen.
	static void Press(GameObject button, Action click) {
		// A click on a button that is hidden, itself or through a hidden parent such as a closed
		// board or page, does nothing and prints nothing.
		if(button.activeInHierarchy) {
			click();
		}
	}

	public static void Do(string line) {
		// The line splits at the first space only. "chat hello there" gives the command "chat" and
		// the argument "hello there". A blank line gives an empty command, which falls to the help
		// text.
		string[] words = line.Trim().Split(new char[] { ' ' }, 2);
		string arg = words.Length > 1 ? words[1] : string.Empty;
		CloudSave_An android = cloudSave.GetComponent<CloudSave_An>();
		CloudSave_IOS ios = cloudSave.GetComponent<CloudSave_IOS>();
		// Every command is followed by half a second of frames. "wait 2" runs twenty frames
		// instead. An argument that is not a number makes float.Parse throw.
		float seconds = 0.5f;
		switch(words[0]) {
			case "connect":
				// Connecting exists only on Android. On iOS android is null and the press has no
				// effect.
				Press(cloudSave.gameObject, delegate { if(android != null) android.RequestConnect(); });
				break;
			case "upload":
				// Build adds exactly one platform component, so ios is set whenever android is
				// null.
				Press(cloudSave.gameObject, delegate { if(android != null) android.UploadSaveToCloud(); else ios.UploadSaveToCloud(); });
				break;
			case "load":
				Press(cloudSave.gameObject, delegate { if(android != null) android.LoadSavedGames(); else ios.LoadSavedGames(); });
				break;
			case "ok": Press(board.okButton, board.OnOk); break;
			case "yes": Press(board.yesButton, board.OnYes); break;
			case "no": Press(board.noButton, board.OnNo); break;
			case "hi":
				// The code is typed into the field before the press, as a player would type it.
				// The field keeps the text even when the button is hidden and no press happens.
				hiFriend.friendIDField.text = arg;
				Press(hiFriend.hiButton.gameObject, hiFriend.SearchFriendToHi);
				break;
			case "exit": Press(hiFriend.gameObject, hiFriend.ExitPage); break;
			case "chat":
				chatBox.chatInputField.text = arg;
				// Chat and toggle do not go through Press, so they act even while the chat window
				// is hidden.
				chatBox.sendChatContent();
				break;
			case "toggle": chatBox.HideOrShow(); break;
			case "wait": seconds = float.Parse(arg, CultureInfo.InvariantCulture); break;
			default:
				Console.WriteLine("Commands: connect, upload, load, ok, yes, no, hi CODE, exit, chat TEXT, toggle, wait SECONDS");
				break;
		}
		// These frames let Later actions, coroutines and replies run before Show prints the
		// screen.
		EngineHost.Run(seconds);
	}

	// What the screen shows: the texts, fields, buttons and pictures of the active objects, and
	// where an object is moved or scaled.
	static void Show() {
		foreach(GameObject go in EngineHost.objects) {
			if(!go.activeInHierarchy) {
				continue;
			}
			Text text = go.GetComponent<Text>();
			InputField field = go.GetComponent<InputField>();
			Image image = go.GetComponent<Image>();
			// A Text wins over a field, a field over a button, and a button over a picture. An
			// object with none of these shows nothing unless it was moved or scaled.
			string shown = text != null ? text.text : field != null ? "[" + field.text + "]" : go.GetComponent<Button>() != null ? "<button>" : image != null ? "picture " + image.sprite.name : string.Empty;
			// Position and scale are printed only when they differ from the defaults of zero and
			// one.
			if(!go.transform.localPosition.Equals(new Vector3()) || !go.transform.localScale.Equals(new Vector3(1f, 1f, 1f))) {
				shown += " at " + go.transform.localPosition + " scale " + go.transform.localScale;
			}
			if(shown != string.Empty) {
				// A text with several lines is indented four spaces under the object's name.
				Console.WriteLine(go.name + ": " + shown.Trim().Replace("\n", "\n    "));
			}
		}
		// After the game calls Application.Quit this line says so, and Main's loop then ends.
		Console.WriteLine(Application.quitRequested ? "(the game quits)" : "----");
	}
}
