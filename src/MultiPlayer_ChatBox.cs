/*
 * Keeps a small chat log panel for the multiplayer room. Messages are sent as an RPC through the
 * room manager's NetworkView. Incoming chat, skill and system lines are formatted with rich-text
 * colors and appended to one Text, which is trimmed from the top. A toggle slides the panel and
 * collapses the window.
 */
using UnityEngine;
using UnityEngine.UI;

public class MultiPlayer_ChatBox : MonoBehaviour {
	
	public Text chatContent;
	public GameObject chatContentPage;
	public MultiPlayer_OpenOrJoinRoom_Manager mom;
	public InputField chatInputField;
	public GameObject chatWindow;
	public Image hideShowChatRoomButton;
	public SpriteChooser sc;
	
	private bool showingRoom = true;
	
	// Use this for initialization
	void Start () {
		chatContent.text = string.Empty;
		HideOrShow(false);
	}
	
	public void HideOrShow(bool _show) {
		// Pre-sets the opposite state because HideOrShow() flips it, so the panel ends in the
		// state that _show asks for.
		showingRoom = !_show;
		HideOrShow();
	}
	
	public void HideOrShow() {
		showingRoom = !showingRoom;
		
		if(showingRoom) {
			gameObject.GetComponent<RectTransform>().localPosition = new Vector3(-792f, 135f, 0f);
			chatWindow.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
			
			hideShowChatRoomButton.sprite = sc.GetSprite(0);
		} else {
			gameObject.GetComponent<RectTransform>().localPosition = new Vector3(-462f, 135f, 0f);
			// Scale 0 on x and z collapses the window while the panel moves to the right.
			chatWindow.GetComponent<RectTransform>().localScale = new Vector3(0f, 1f, 0f);
			
			hideShowChatRoomButton.sprite = sc.GetSprite(1);
		}
	}
	
	public void sendChatContent() {
		// Sends "name=text" to every peer, including this one, through the manager's NetworkView.
		mom.GetComponent<NetworkView>().RPC("MultiPlayer_Chat", RPCMode.All, StaticDataManager.getInstance().GetGameProfile().getUserDisplayName() + "=" + chatInputField.text);
		chatInputField.text = string.Empty;
	}
	
	public void printMessage(string playerName, string playerChatContent) {
		string msg = "<color=lightblue>" + playerName + "</color> : " + playerChatContent;
		addToText(msg);
	}
	
	public void printMessage(string playerName, string skillName, string damageValue) {
		string msg = "<color=lightblue>" + playerName + "</color> use <color=red>" + skillName + "</color> with damage <color=orange>" + damageValue + "</color>.";
		addToText(msg);
	}
	
	public void printMessage(string systemNoti) {
		string msg = "<color=magenta>" + systemNoti + "</color>";
		addToText(msg);
	}
	
	private void addToText(string newText) {
		// Avoids a leading newline on the first message.
		if(chatContent.text == string.Empty) {
			chatContent.text = newText;
		} else {
			chatContent.text = chatContent.text + '\n' + newText;
		}
		
		checkContentSize();
	}
	
	private void checkContentSize() {
		int splitSize = chatContent.text.Split('\n').Length;
		
		if(splitSize > 6) {
			string newContentText = string.Empty;
			for(int splitIndex = 1;splitIndex < splitSize;splitIndex++) {
				if(newContentText == string.Empty) {
					newContentText = chatContent.text.Split('\n')[splitIndex];
				} else {
					newContentText = newContentText + '\n' + chatContent.text.Split('\n')[splitIndex];
				}
			}
			chatContent.text = newContentText;
		}
	}
}
