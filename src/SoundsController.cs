/*
 * Registers itself as the shared instance and plays sounds by index through the AudioPlayer in
 * that array slot, with or without a pitch.
 */
using UnityEngine;

/// <summary>
/// One AudioPlayer per sound index.
/// </summary>
public class SoundsController : MonoBehaviour {

	public static SoundsController instance;

	public AudioPlayer[] audioPlayers;

	public void Awake() {
		instance = this;
	}

	public void PlayAudio(int index) {
		audioPlayers [index].Play ();
	}

	public void PlayAudio(int index, float pitch) {
		audioPlayers [index].Play (pitch);
	}
}
