/*
 * Hands out one of its sprites by index; an index outside the array throws.
 */
using UnityEngine;

public class SpriteChooser : MonoBehaviour {
	public Sprite[] sprites;

	public Sprite GetSprite(int index) {
		return sprites[index];
	}
}
