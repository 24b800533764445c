using UnityEngine;

/// <summary>
/// The big UI: shows one of its pages at a time; "None" hides them all.
/// </summary>
public class BigUIScript : MonoBehaviour {
	public GameObject[] pages;

	public void UiCenter(string page) {
		foreach(GameObject p in pages) {
			p.SetActive(p.name == page);
		}
	}
}
