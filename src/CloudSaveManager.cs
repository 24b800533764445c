using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// The cloud-save page: starts the running platform's cloud save; its notices go to the popup board.
/// </summary>
public class CloudSaveManager : MonoBehaviour {
	public Text loadingText;
	public Texture2D img;

	private static CloudSaveManager instance;

	public static CloudSaveManager GetInstance() {
		return instance;
	}

	void Awake() {
		instance = this;
	}

	void Start() {
		if(Application.platform == RuntimePlatform.Android) {
			GetComponent<CloudSave_An>().init(img);
		} else if(Application.platform == RuntimePlatform.IPhonePlayer) {
			GetComponent<CloudSave_IOS>().init(img);
		}
	}

	public void ShowNotice(string title, string content, Action callback) {
		PopUpBoardScript.CallNoticeBox(title, content, callback);
	}
}
