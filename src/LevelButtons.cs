/*
 * Plays the menu click whenever MyUtils.MultitouchButtonUp reports a release, and passes its
 * result on.
 */
using UnityEngine;

public partial class Level : MonoBehaviour {
	private bool MultitouchButtonUp (Rect rect, Texture texture, Texture texturePressed) {
		if(MyUtils.MultitouchButtonUp(rect, texture, texturePressed)) {
			SoundMan.Play(global.menuClick);
			return true;
		}
		return false;
	}
}
