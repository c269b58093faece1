/*
 * Plays on the first idle source at the given pitch, or does nothing if all are busy.
 */
using UnityEngine;

public class AudioPlayer : MonoBehaviour {

	public AudioSource[] audios;

	public void Play() {
		Play (1);
	}

	public void Play(float pitch) {
		foreach (var audio in audios) {
			if (!audio.isPlaying) {
				audio.pitch = pitch;
				audio.Play ();
				return;
			}
		}
	}
}
