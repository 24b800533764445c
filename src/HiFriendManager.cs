/*
 * Lets the player add a friend by code using Unity's Network and MasterServer APIs. Each start or
 * restart does four things: counts friends, shows this device's community code, hosts a
 * two-connection server, and registers it under a type built from that code. Searching for a
 * friend's code requests hosts of that type and connects to the first one found. A successful
 * connection adds the host as a friend with a diamond reward. The connect, success and failure
 * callbacks call startHiFriendManager again, which tears down the server and hosts again.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

public class HiFriendManager : MonoBehaviour {
	
	public InputField friendIDField;
	
	public Text myID;
	public Text InvitedPeopleCount;
	
	public Button hiButton;
	
	/// <summary>
	/// Filled by the host-list poll. OnConnectedToServer reads entry 0 again, so this must still
	/// hold the list the connection was made from.
	/// </summary>
	private HostData[] hostDataList;
	
	private int invitedCount = 0;
	
	private const int HI_FRIEND_LIMIT = 10;
	
	void Start () {
		startHiFriendManager();
	}
	
	public void startHiFriendManager() {
		invitedCount = StaticDataManager.getInstance().GetGameProfile().getUserFriendList().Count;
		InvitedPeopleCount.text = GameText.getInstance().HiFriend_InputCount.Replace("<COUNT>", invitedCount.ToString());
		
		myID.text = CommunityManager.getCommunityCode();
		
		// At HI_FRIEND_LIMIT (10) friends, the input field and button are hidden. SearchFriendToHi
		// also refuses at that count.
		if(invitedCount >= HI_FRIEND_LIMIT) {
			friendIDField.gameObject.SetActive(false);
			hiButton.gameObject.SetActive(false);
		}
		
		startManager();
	}
	
	private void startManager() {
		// Drops any current connection and registration before hosting again, so each restart
		// begins with no open connection.
		Network.Disconnect();
		MasterServer.UnregisterHost();
		
		HostRoom();
	}
	
	private void HostRoom() {
		// NAT punchthrough is used only when the machine has no public address.
		bool useNat = !Network.HavePublicAddress();
		Network.InitializeServer(2, CommunityManager.HiFriend_Port, useNat);
	}
	
	void OnServerInitialized()
	{
		// Game name is "Name=Lv.N=Code"; OnConnectedToServer reads the name before the last "=Lv."
		// and the code after the last "=", so a "=" in the name is kept.
		MasterServer.RegisterHost("MC_HiFriend_" + CommunityManager.getCommunityCode(), StaticDataManager.getInstance().GetGameProfile().getUserDisplayName() + "=Lv." + 
		                          StaticDataManager.getInstance().GetGameProfile().getUserLv() + "=" + CommunityManager.getCommunityCode());
	}
	
	public void SearchFriendToHi()
	{
		if(invitedCount >= HI_FRIEND_LIMIT) {
			return;
		}
		
		List<DataObject.MiniUserProfile> invitedList = StaticDataManager.getInstance().GetGameProfile().getUserFriendList();
		foreach(DataObject.MiniUserProfile friend in invitedList) {
			// A code already in the friend list shows a notice and returns before any search.
			if(friend.getUserID() == friendIDField.text) {
				PopUpBoardScript.CallNoticeBox(GameText.getInstance().Notice_notice, GameText.getInstance().HiFriend_Inputed, delegate() {} );
				return;
			}
		}
		
		MasterServer.ClearHostList();
		// The host type is the same prefix plus the typed code, which matches what the friend
		// registered in OnServerInitialized.
		MasterServer.RequestHostList("MC_HiFriend_" + friendIDField.text);
	}
	
	void OnMasterServerEvent(MasterServerEvent msEvent)
	{
		if (msEvent == MasterServerEvent.RegistrationSucceeded)
			Debug.Log("MasterServerEvent.RegistrationSucceeded");
		
		if (msEvent == MasterServerEvent.HostListReceived) 
		{
			hostDataList = MasterServer.PollHostList();
			if(hostDataList.Length > 0) {
				// Connects only to the first listed host.
				Network.Connect(hostDataList[0]);
			} else {
				
				PopUpBoardScript.CallNoticeBox(GameText.getInstance().Notice_notice, GameText.getInstance().HiFriend_FailConnectPlayer, delegate() {
					startHiFriendManager();
				});
			}
		}
	}
	
	
	void OnFailedToConnectToMasterServer()
	{
		PopUpBoardScript.CallNoticeBox(GameText.getInstance().Notice_notice, GameText.getInstance().HiFriend_FailConnectMasterServer, delegate() {
			startHiFriendManager();
		});
	}
	
	/// <summary>
	/// Runs on the hosting side when someone connects using this device's code. The notice callback
	/// restarts the manager, which disconnects that peer.
	/// </summary>
	void OnPlayerConnected(NetworkPlayer player)
	{
		PopUpBoardScript.CallNoticeBox(GameText.getInstance().Notice_notice, GameText.getInstance().HiFriend_IDBeInputed, delegate() {
			startHiFriendManager();
		});
	}
	
	void OnConnectedToServer() {
		// The friend entry and the reward are created only when the player dismisses the success
		// notice.
		PopUpBoardScript.CallNoticeBox(GameText.getInstance().Notice_notice, GameText.getInstance().HiFriend_InputSuccess, delegate() {
			DataObject.MiniUserProfile newFriend = new DataObject.MiniUserProfile();
			// For example, a game name "Bo=b=Lv.7=Xy9" gives the name "Bo=b" and the ID "Xy9".
			newFriend.setUserName(hostDataList[0].gameName.Substring(0, hostDataList[0].gameName.LastIndexOf("=Lv.")));
			newFriend.setUserID(hostDataList[0].gameName.Substring(hostDataList[0].gameName.LastIndexOf('=') + 1));
			StaticDataManager.getInstance().GetGameProfile().getUserFriendList().Add(newFriend);
			
			//Added Reward
			AssemblyCSharp.DiamondEmitterManager2D DiamondEmitter = GameObject.Find("DiamondEmitter2D").GetComponent<AssemblyCSharp.DiamondEmitterManager2D>();
			DiamondEmitter.EmitNoRandom(2, new Vector3(0, 0, 0), 5, false);
			
			startHiFriendManager();
		});
	}
	
	void OnDisconnectedFromServer() {
	}
	
	void OnFailedToConnect() {
		PopUpBoardScript.CallNoticeBox(GameText.getInstance().Notice_notice, GameText.getInstance().HiFriend_FailConnectPlayer, delegate() {
			startHiFriendManager();
		});
	}
	
	void OnPlayerDisconnected(NetworkPlayer player) {
	}
	
	void OnFailedToConnect(NetworkConnectionError error) {
		Debug.Log("OnFailedToConnect : " + error.ToString());
		startHiFriendManager();
	}
	
	void OnFailedToConnectToMasterServer(NetworkConnectionError info) {
		Debug.Log("OnFailedToConnectToMasterServer : " + info.ToString());
		startHiFriendManager();
	}
	
	/// <summary>
	/// Closes the connection and host registration before telling the main UI to center on "None".
	/// </summary>
	public void ExitPage() {
		Network.Disconnect();
		MasterServer.UnregisterHost();
		
		GameObject.Find("BigUI").GetComponent<BigUIScript>().UiCenter("None");
	}
}
