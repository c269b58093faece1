/*
 * Singleton that plays the menu track on Awake and crossfades from menu to intro and from intro to
 * gameplay over one second each, stopping the outgoing track at the end.
 */
using UnityEngine;
using System.Collections;

public class MusicController : MonoBehaviour {

	public static MusicController instance;

	public AudioSource menu;
	public AudioSource intro;
	public AudioSource gameplay;

	public void Awake() {
		instance = this;
		StartMenu ();
	}

	public void StartMenu() {
		menu.Play ();
	}

	public void StartIntro() {
		StartCoroutine ("MenuToIntro");
	}

	IEnumerator MenuToIntro() {
		intro.volume = 0.0f;
		intro.Play ();

		float startTime = Time.time;
		while (startTime + 1 > Time.time) {
			// Intro rises from 0 to one third while menu falls from 1 to 0; at 0.5 s intro is at
			// 1/6 and menu at 0.5.
			intro.volume = (1 - (startTime + 1 - Time.time)) / 3;
			menu.volume = startTime + 1 - Time.time;
			yield return new WaitForEndOfFrame ();
		}
		menu.Stop ();
	}

	public void StartGameplay() {
		StartCoroutine ("IntroToGameplay");
	}

	IEnumerator IntroToGameplay() {
		gameplay.volume = 0.0f;
		gameplay.Play ();
	
		float startTime = Time.time;
		while (startTime + 1 > Time.time) {
			// Intro falls from one third to 0 and gameplay rises to one fifth over one second.
			intro.volume = (startTime + 1 - Time.time) / 3;
			gameplay.volume = (1 - (startTime + 1 - Time.time)) / 5;
			yield return new WaitForEndOfFrame ();
		}
		intro.Stop ();
	}
}
