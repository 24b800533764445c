/*
 * Backs up and restores the game profile through iCloud. init subscribes to iCloudManager events
 * and starts it, and the init result decides whether uploads are allowed. Upload writes the
 * serialized profile to a fixed document name. Load reads that document back as a polled
 * operation. Both this read and received cloud data go through the same steps: deserialize, show a
 * summary, and ask for confirmation. Confirming replaces the local profile, saves it and quits the
 * app.
 */
using UnityEngine;
using System.Collections;

public class CloudSave_IOS : MonoBehaviour {
	private float v= 1.1f;
	private string saveKey = "MyGameprofile_BillionHunter";

	private Texture2D imageRef;

	/// <summary>
	/// Set only by OnCloundInitAction. Until init reports success, UploadSaveToCloud refuses and
	/// returns false.
	/// </summary>
	bool initSuccess = false;

	public void init (Texture2D img) {
		imageRef = img;

		iCloudManager.OnCloundInitAction += OnCloundInitAction;
		iCloudManager.OnCloudDataReceivedAction += OnCloudDataReceivedAction;
		ISN_Singleton<iCloudManager>.instance.init ();
	}

	public bool UploadSaveToCloud() {

		if(!initSuccess) {
			IOSNativePopUpManager.showMessage("iCloud",  "Login iCloud failed.");
			return false;
		}

		// StartCoroutine runs SaveFile up to its first yield immediately, so the write call is
		// made before this line returns. The popup that follows is shown without checking the
		// write's outcome.
		StartCoroutine(SaveFile());

		IOSNativePopUpManager.showMessage(GameText.getInstance ().CloudSave_Success, GameText.getInstance ().CloudSave_Success);

		return true;
	}

	IEnumerator SaveFile() {
		JCloudDocument.FileWriteAllBytes("MyGameprofile_BillionHunter.txt", StaticDataManager.GameProfileToByteArray());
		yield break;
	}

	// read file
	public void LoadSavedGames() {
		StartCoroutine (LoadFile());
	}

	IEnumerator LoadFile() {
		string results = string.Empty;
		JCloudDocumentOperation operation = JCloudDocument.FileReadAllBytes("MyGameprofile_BillionHunter.txt");
		// Polls once per frame until finished. The progress line stored in results is either
		// replaced by error text or never shown on success.
		while (!operation.finished) {
			results = "Opening text file (" + operation.progress + "%)";
			yield return null;
		}
		
		// On error the player is shown the results text.
		if (operation.error.HasValue == true) {
			// Error values not listed below leave results as the last progress line, or empty if
			// the operation was already finished before the first poll.
			switch (operation.error.Value) {
				case JCloudDocumentError.PluginError:
				case JCloudDocumentError.InvalidArguments:
				case JCloudDocumentError.NativeError:
					results = "An error ocurred while loading text file. please retry.";
					break;
				case JCloudDocumentError.DocumentNotFound:
					results = "There is no text file present on this device. Create a new text file.";
					break;
				case JCloudDocumentError.DownloadTimeout:
					results = "Could not download text file. Please retry.";
					break;
			}
			IOSNativePopUpManager.showMessage("iCloud", results);
		} else {
			// The as cast gives null rather than throwing when the result is not a byte array.
			byte[] textBytes = operation.result as byte[];

			DataObject.GameProfile loadedProfile = StaticDataManager.ByteArrayToGameProfile(textBytes);

			if(loadedProfile == null) {
				IOSNativePopUpManager.showMessage("Load Save", "Load save file.");
			} else {
				// Builds one line each for the saved name, highest mission, coins and diamonds,
				// then adds the download notification text.
				string RestoreGameProfileContent = GameText.getInstance().Common_CharacterName + " : " + loadedProfile.getUserDisplayName();
				RestoreGameProfileContent = RestoreGameProfileContent + "\n" + 
					GameText.getInstance().Common_HighestMission + " : " + loadedProfile.getUserCurrentMissionId();
				RestoreGameProfileContent = RestoreGameProfileContent + "\n" + 
					GameText.getInstance().Common_AccmulativeCoins + " : " + loadedProfile.getUserCoins();    
				RestoreGameProfileContent = RestoreGameProfileContent + "\n" + 
					GameText.getInstance().Diamond_diamond + " : " + loadedProfile.getUserDiamond();
				RestoreGameProfileContent = RestoreGameProfileContent + "\n" + 
					GameText.getInstance().CloudSave_Download_Notification;
				
				
				// Only the yes callback acts: it overwrites the profile, saves it locally and
				// quits. Choosing no leaves the current profile untouched.
				PopUpBoardScript.CallYesNoBox(GameText.getInstance().Notice_notice, RestoreGameProfileContent, delegate() {
					StaticDataManager.getInstance().UpdateGameProfile(loadedProfile);
					AssemblyCSharp.SaveDataManager.SaveGame_Now();
					Application.Quit();
				}, delegate() {} );
			}
		}
	}

	void QuitGame() {
		Application.Quit ();
	}

	
	// iCloud
	void OnCloundInitAction (ISN_Result result) {
		initSuccess = result.IsSucceeded;
		Debug.Log ("iCloud initSuccess = " + result.IsSucceeded);
	}
	
	void OnCloudDataReceivedAction(iCloudData data) {
		// Empty data is ignored without any message.
		if(data.IsEmpty) {
		} else {
			DataObject.GameProfile loadedProfile = StaticDataManager.ByteArrayToGameProfile(data.bytesValue);
			
			if(loadedProfile == null) {
				IOSNativePopUpManager.showMessage("Load Save", "Load save file.");
			} else {

				string RestoreGameProfileContent = GameText.getInstance().Common_CharacterName + " : " + loadedProfile.getUserDisplayName();
				RestoreGameProfileContent = RestoreGameProfileContent + "\n" + 
					GameText.getInstance().Common_HighestMission + " : " + loadedProfile.getUserCurrentMissionId();
				RestoreGameProfileContent = RestoreGameProfileContent + "\n" + 
					GameText.getInstance().Common_AccmulativeCoins + " : " + loadedProfile.getUserCoins();    
				RestoreGameProfileContent = RestoreGameProfileContent + "\n" + 
					GameText.getInstance().Diamond_diamond + " : " + loadedProfile.getUserDiamond();
				RestoreGameProfileContent = RestoreGameProfileContent + "\n" + 
					GameText.getInstance().CloudSave_Download_Notification;

				// Here the profile is saved before a second box is shown, so choosing no in that
				// box skips only the quit, not the restore.
				PopUpBoardScript.CallYesNoBox(GameText.getInstance().Notice_notice, RestoreGameProfileContent, delegate() {
					StaticDataManager.getInstance().UpdateGameProfile(loadedProfile);
					AssemblyCSharp.SaveDataManager.SaveGame_Now();
					
					// Mark: show success
					PopUpBoardScript.CallYesNoBox(GameText.getInstance().Notice_notice, GameText.getInstance().CloudSave_LoadSuccess, delegate() {
						Application.Quit();
					}, delegate() {} );
					
				}, delegate() {} );
			}

		}
	}
	
	void OnCloundDataChangedAction () {
		Debug.Log ("save change");
	}
	
	/// <summary>
	/// Removes the two iCloud handlers added in init.
	/// </summary>
	void OnDestroy() {
		iCloudManager.OnCloundInitAction -= OnCloundInitAction;
		iCloudManager.OnCloudDataReceivedAction -= OnCloudDataReceivedAction;
	}
}
