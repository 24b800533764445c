using UnityEngine;

/// <summary>
/// The multiplayer room; chat lines reach every peer through the RPC MultiPlayer_Chat on its NetworkView.
/// </summary>
public class MultiPlayer_OpenOrJoinRoom_Manager : MonoBehaviour {
	public MultiPlayer_ChatBox chatBox;

	[RPC]
	void MultiPlayer_Chat(string content) {
		// "name=text": the name ends at the first "=".
		int split = content.IndexOf('=');
		chatBox.printMessage(content.Substring(0, split), content.Substring(split + 1));
	}
}
