/*
 * Backs up and restores the game profile through Google Play saved games. init subscribes to the
 * connection and snapshot events. An upload sends the serialized profile with a screenshot as a
 * named snapshot, and a load fetches the snapshot list and restores the first entry. Each request
 * sets a flag that its result handler clears, and a check 8 seconds later reports failure only if
 * the flag is still set. A restored profile replaces the local one, is saved, and the app quits
 * after the player closes the notice.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class CloudSave_An : MonoBehaviour {

	/// <summary>
	/// Set when an upload starts and cleared by ActionGameSaveResult. If it is still true after the
	/// coroutine's 8-second wait, the upload is reported as failed.
	/// </summary>
	bool ifTimeOutCheck = false;
	/// <summary>
	/// The load counterpart of ifTimeOutCheck: LoadSavedGames sets it, and either
	/// ActionAvailableGameSavesLoaded or the delayed failure check clears it.
	/// </summary>
	bool ifCheckLoadTimeout = false;

	/// <summary>
	/// Call this before the other public methods, because their results arrive only through the
	/// static events subscribed here. Calling it twice subscribes each handler twice.
	/// </summary>
	public void init (Texture2D img) {
		GooglePlayConnection.ActionPlayerConnected += OnPlayerConnected;
		GooglePlayConnection.ActionPlayerDisconnected += OnPlayerDisconnected;
		GooglePlayConnection.ActionConnectionStateChanged += OnChangeState;
		GooglePlayConnection.ActionConnectionResultReceived += OnConnectionResult;
		
		//Saved games
		GooglePlaySavedGamesManager.ActionNewGameSaveRequest += ActionNewGameSaveRequest;
		GooglePlaySavedGamesManager.ActionGameSaveLoaded += ActionGameSaveLoaded;
		GooglePlaySavedGamesManager.ActionGameSaveResult += ActionGameSaveResult;
		GooglePlaySavedGamesManager.ActionConflict += ActionConflict;
	}

	public void RequestConnect() {
		// When already connected, this skips the connect call and runs the handler that a finished
		// connection would run.
		if(GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED) {
			OnPlayerConnected();
		} else {
			SA_Singleton<GooglePlayConnection>.Instance.Connect();
		}
	}


	/// <summary>
	/// Removes the same handlers that init added. Without this, the static events would keep
	/// references to this component and call into it after it is destroyed.
	/// </summary>
	void OnDestroy() {
		GooglePlayConnection.ActionPlayerConnected -= OnPlayerConnected;
		GooglePlayConnection.ActionPlayerDisconnected -= OnPlayerDisconnected;
		GooglePlayConnection.ActionConnectionStateChanged -= OnChangeState;
		GooglePlayConnection.ActionConnectionResultReceived -= OnConnectionResult;
		
		//Saved games
		GooglePlaySavedGamesManager.ActionNewGameSaveRequest -= ActionNewGameSaveRequest;
		GooglePlaySavedGamesManager.ActionGameSaveLoaded -= ActionGameSaveLoaded;
		GooglePlaySavedGamesManager.ActionGameSaveResult -= ActionGameSaveResult;
		GooglePlaySavedGamesManager.ActionConflict -= ActionConflict;
	}

	public void LoadSavedGames() {
		CloudSaveManager.GetInstance().loadingText.gameObject.SetActive(true);
		ifCheckLoadTimeout = true;

		if(GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED) {
			// Subscribed just before the request, and the handler removes itself, so it stays
			// attached only while a list request is pending.
			GooglePlaySavedGamesManager.ActionAvailableGameSavesLoaded += ActionAvailableGameSavesLoaded;
			SA_Singleton<GooglePlaySavedGamesManager>.instance.LoadAvailableSavedGames();
		} else {
			// When not connected, only a connection is requested and no list is asked for, so on
			// this path only the delayed check below clears the flag.
			SA_Singleton<GooglePlayConnection>.instance.connect();
		}

		// check more than 8 sec
		StaticHelper.DispatchAfter(this, delegate() {
			if(ifCheckLoadTimeout) {
				ifCheckLoadTimeout = false;
				CloudSaveManager.GetInstance().loadingText.gameObject.SetActive(false);
				AndroidMessage.Create("Fail", "Available Game Saves Load failed");
			}
		}, 8f);
	}

	private void ActionAvailableGameSavesLoaded(GooglePlayResult res) {
		// Cleared first so the pending delayed check stays silent once any result, success or
		// failure, has arrived.
		ifCheckLoadTimeout = false;
		CloudSaveManager.GetInstance().loadingText.gameObject.SetActive(false);
		GooglePlaySavedGamesManager.ActionAvailableGameSavesLoaded -= ActionAvailableGameSavesLoaded;
		if(res.isSuccess) {
			foreach(GP_SnapshotMeta meta in SA_Singleton<GooglePlaySavedGamesManager>.instance.AvailableGameSaves) {
				Debug.Log("Meta.Title: " + meta.Title);
				Debug.Log("Meta.Description: " + meta.Description );
				Debug.Log("Meta.CoverImageUrl): " + meta.CoverImageUrl );
				Debug.Log("Meta.LastModifiedTimestamp: " + meta.LastModifiedTimestamp );
			}
			// Only the entry at index 0 is loaded, by its title. With an empty list nothing is
			// loaded and no message appears, though the loading text is already hidden.
			if(SA_Singleton<GooglePlaySavedGamesManager>.instance.AvailableGameSaves.Count > 0) {
				GP_SnapshotMeta meta = SA_Singleton<GooglePlaySavedGamesManager>.instance.AvailableGameSaves[0];
				SA_Singleton<GooglePlaySavedGamesManager>.instance.LoadSpanshotByName(meta.Title);
			}
		} else {
			AndroidMessage.Create("Fail", "Available Game Saves Load failed");
		}
	}

	private void ActionGameSaveLoaded(GP_SpanshotLoadResult result) {
		Debug.Log("ActionGameSaveLoaded: " + result.message);
		if(result.isSuccess) {
			DataObject.GameProfile loadedProfile = StaticDataManager.ByteArrayToGameProfile(result.Snapshot.bytes);

			if(loadedProfile == null) {
				AndroidMessage.Create("Notification", "Load save fail.");
			} else {
				// The profile replacement, local save and quit run only inside the notice
				// callback, so nothing changes until the player dismisses it. A failed load only
				// writes the log line above.
				CloudSaveManager.GetInstance().ShowNotice(GameText.getInstance().Notice_notice, GameText.getInstance().CloudSave_LoadSuccess, delegate() {
					StaticDataManager.getInstance().UpdateGameProfile(loadedProfile);
					AssemblyCSharp.SaveDataManager.SaveGame_Now();
					Application.Quit();
				});
			}

		}
	}

	//Upload to cloud
	public void UploadSaveToCloud() {
		// Both branches start the upload coroutine. When disconnected, a connect is requested
		// first, and the coroutine starts without waiting for it.
		if(GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED) {
			
			StartCoroutine(MakeScreenshotAndSaveGameData());
		} else {
			SA_Singleton<GooglePlayConnection>.instance.connect();
			StartCoroutine(MakeScreenshotAndSaveGameData());
		}
		CloudSaveManager.GetInstance().loadingText.gameObject.SetActive(true);
	}

	IEnumerator MakeScreenshotAndSaveGameData() {
		// ReadPixels copies from the current render target, so the capture waits until the frame
		// has finished rendering.
		yield return new WaitForEndOfFrame();
		ifTimeOutCheck = true;
		long TotalPlayedTime = 0;	
		string currentSaveName = "MyGameprofile_BillionHunter";
		string description = "Modified data at: " + DateTime.Now.ToString("MM/dd/yyyy H:mm:ss");
		byte[] gameProfilebyte = StaticDataManager.GameProfileToByteArray();
		Debug.Log("gameProfile byte : " + gameProfilebyte.Length);
		
		// The rectangle is half of each screen dimension read from origin (0,0), the bottom-left
		// in Unity screen space. The image is therefore the bottom-left quarter at full
		// resolution, e.g. 960x540 on a 1920x1080 screen.
		int width = Screen.width / 2;
		int height = Screen.height / 2;
		Texture2D Screenshot =  new Texture2D(width, height, TextureFormat.RGB24, false);
		Screenshot.ReadPixels( new Rect(0, 0, width, height), 0, 0);
		Screenshot.Apply();
		
		SA_Singleton<GooglePlaySavedGamesManager>.instance.CreateNewSnapshot(currentSaveName, 
		                                                                     description, 
		                                                                     Screenshot, 
		                                                                     gameProfilebyte, 
		                                                                     TotalPlayedTime);
		Destroy(Screenshot);
		// Gives the save result 8 seconds to clear the flag. After that, failure is shown even if
		// a result arrives later.
		yield return new WaitForSeconds(8);
		if(ifTimeOutCheck) {
			ifTimeOutCheck = false;
			CloudSaveManager.GetInstance().loadingText.gameObject.SetActive(false);
			CloudSaveManager.GetInstance().ShowNotice(GameText.getInstance().Notice_notice, GameText.getInstance().CloudSave_Fail, delegate() {} );
		}
	}
	
	private void ActionGameSaveResult(GP_SpanshotLoadResult  result) {
		Debug.Log("ActionGameSaveResult: " + result.message);
		// Cleared before anything else so the coroutine's 8-second check does not also report
		// failure.
		ifTimeOutCheck = false;

		if(result.isSuccess) {
			Debug.Log("Games Saved: " + result.Snapshot.meta.Title);
			// Popup board


			CloudSaveManager.GetInstance().ShowNotice(GameText.getInstance().Notice_notice, GameText.getInstance().CloudSave_Success, delegate() {} );
			AndroidMessage.Create("Game Save Result", GameText.getInstance().CloudSave_Success);
		} else {
			Debug.Log("Games Save Failed");
			CloudSaveManager.GetInstance().ShowNotice(GameText.getInstance().Notice_notice, GameText.getInstance().CloudSave_Fail, delegate() {} );
			AndroidMessage.Create("Game Save Result", GameText.getInstance().CloudSave_Fail);
		}
		CloudSaveManager.GetInstance().loadingText.gameObject.SetActive(false);
	}

	private void ActionConflict(GP_SnapshotConflict result) {
		Debug.Log("Conflict Detected: ");
		GP_Snapshot mySnapshot = result.Snapshot;
		GP_Snapshot conflictingSnapshot = result.ConflictingSnapshot;
		
		//resolving conflict using snapshot had been modifed last
		//this resolution policy is good if only one user provides data to cloud save
		GP_Snapshot selectedSnapshot = mySnapshot; 
		// Keeps the snapshot with the larger LastModifiedTimestamp, and a tie keeps the local one.
		// For example, 100 vs 200 picks the conflicting snapshot, while 200 vs 200 keeps
		// mySnapshot.
		if(mySnapshot.meta.LastModifiedTimestamp < conflictingSnapshot.meta.LastModifiedTimestamp) {
			selectedSnapshot = conflictingSnapshot;
		}

		CloudSaveManager.GetInstance().ShowNotice(GameText.getInstance().Notice_notice, 
		                                          "Game Save Conflict", 
		                                          delegate() {} );

		// The notice above only informs: the chosen snapshot is resolved right away, without
		// waiting for the player.
		result.Resolve(selectedSnapshot);
	}

	private void OnPlayerDisconnected () { 
		CloudSaveManager.GetInstance().ShowNotice(GameText.getInstance().Notice_notice, 
		                                          GameText.getInstance().CloudSave_ConnectToGooglePlayService, 
		                                          delegate() {} );
	}
	
	private void OnPlayerConnected() {
		Debug.Log("Player Connected");
	}

	private void OnConnectionResult(GooglePlayConnectionResult result) {
		Debug.Log(result.code.ToString());
	}

	private void OnChangeState(GPConnectionState connectionState) {
		Debug.Log(connectionState.ToString());
	}

	private void ActionNewGameSaveRequest() { }
}
