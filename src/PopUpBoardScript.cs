using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

/// <summary>
/// The popup board: a notice with OK, or a question with Yes and No. A button runs its callback and
/// closes the board; a board called while another is open shows after it.
/// </summary>
public class PopUpBoardScript : MonoBehaviour {
	public Text titleText;
	public Text contentText;
	public GameObject okButton;
	public GameObject yesButton;
	public GameObject noButton;

	private class Box {
		public string title, content;
		public Action ok, yes, no;
	}

	private static PopUpBoardScript board;
	private static Queue<Box> boxes = new Queue<Box>();

	void Awake() {
		board = this;
		boxes.Clear();
		gameObject.SetActive(false);
	}

	public static void CallNoticeBox(string title, string content, Action ok) {
		Call(new Box { title = title, content = content, ok = ok });
	}

	public static void CallYesNoBox(string title, string content, Action yes, Action no) {
		Call(new Box { title = title, content = content, yes = yes, no = no });
	}

	private static void Call(Box box) {
		boxes.Enqueue(box);
		if(boxes.Count == 1) {
			board.Open();
		}
	}

	private void Open() {
		Box box = boxes.Peek();
		titleText.text = box.title;
		contentText.text = box.content;
		okButton.SetActive(box.ok != null);
		yesButton.SetActive(box.yes != null);
		noButton.SetActive(box.no != null);
		gameObject.SetActive(true);
	}

	public void OnOk() {
		Close(boxes.Peek().ok);
	}

	public void OnYes() {
		Close(boxes.Peek().yes);
	}

	public void OnNo() {
		Close(boxes.Peek().no);
	}

	private void Close(Action callback) {
		boxes.Dequeue();
		gameObject.SetActive(false);
		callback();
		if(boxes.Count > 0) {
			Open();
		}
	}
}
