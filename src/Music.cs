/*
 * Plays random background music that persists across scene loads. Awake keeps a single surviving
 * player, and Update picks a new random song whenever playback stops. OnAudioFilterRead reshapes
 * every audio buffer with a mix that rN, re-rolled per track, controls.
 */
using System;
using UnityEngine;

[Serializable]
public class Music : MonoBehaviour
{
	public bool first;
	public AudioClip[] songs;
	private int old_played;
	private AudioSource source;
	private int rN;

	public Music()
	{
		old_played = -1;
		rN = 1;
	}

	public virtual void Awake()
	{
		GameObject[] objs = GameObject.FindGameObjectsWithTag("Music");
		if (objs.Length > 1)
		{
			for (int i = 0; i < objs.Length; i++)
			{
				GameObject o = objs[i];
				// Only the object that found itself alone and set first survives; a copy arriving
				// with a later scene keeps first false and is destroyed.
				if (!((Music) o.GetComponent(typeof(Music))).first)
				{
					UnityEngine.Object.Destroy(o);
				}
			}
		}
		else
		{
			first = true;
		}
		UnityEngine.Object.DontDestroyOnLoad(transform.gameObject);
		source = ((AudioSource) GetComponent(typeof(AudioSource)));
	}

	public virtual void Update()
	{
		if (!source.isPlaying)
		{
			// Any index of songs can be chosen, including the one just played.
			int rS = UnityEngine.Random.Range(0, songs.Length);
			source.clip = songs[rS];
			source.Play();
			old_played = rS;
			// rN, from 1 to 99, sets the strength and shape of the audio effect for the whole
			// track; it divides in OnAudioFilterRead, so it is never 0.
			rN = UnityEngine.Random.Range(1, 100);
		}
	}

	public virtual void OnAudioFilterRead(float[] data, int channels)
	{
		for (int i = 0; i < data.Length; i++)
		{
			// Each sample becomes 80% itself, plus 20% of the first sample in its rN-wide block,
			// plus data[j] weighted by (100-rN)/500. Odd rN uses j = i/2, an already rewritten
			// earlier sample; even rN uses j = 2i wrapped around the buffer. Example: rN 10 and i
			// 23 give block start 20, j 46 and weight 0.18.
			int j = i / 2;
			if (rN % 2 == 0)
			{
				j = i * 2 % data.Length;
			}
			data[i] = data[i - i % rN] * 0.2f + data[i] * 0.8f + data[j] * (100 - rN) / 500;
		}
	}

	public virtual void Main()
	{
	}
}
