/*
 * Keeps one persistent audio source that follows the camera and plays one-shot clips through the
 * static Play; any later copy destroys its own object in Awake.
 */
using UnityEngine;

[System.Serializable]
public class SoundMan : MonoBehaviour {
	[System.NonSerialized]
	public static SoundMan soundMan;
	
public SoundMan() {
}
    public virtual void Awake() {
		if(soundMan != null) GameObject.Destroy(gameObject);
		else soundMan = this;

		DontDestroyOnLoad(transform.gameObject);
	}

    public virtual void Update() {
		transform.position = Camera.main.transform.position;
	}

    public static void Play( AudioClip sound  ) {
		soundMan.GetComponent<AudioSource>().PlayOneShot(sound);
	}

}
