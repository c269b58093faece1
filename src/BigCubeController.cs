/*
 * Singleton over the cube's Animator that triggers the start and gets or sets its MoveSpeed
 * parameter.
 */
using UnityEngine;

public class BigCubeController : MonoBehaviour {

	public static BigCubeController instance;

	public Animator animController;

	public void Awake() {
		instance = this;
		animController = GetComponent<Animator> ();
	}

	public void StartMoving() {
		animController.SetTrigger ("GameStart");
	}

	public void SetSpeed(float speed) {
		animController.SetFloat ("MoveSpeed", speed);
	}

	public float GetSpeed() {
		return animController.GetFloat ("MoveSpeed");
	}

	public void PlaySound() {
		// Pitch follows speed but never drops below 0.8: speed 2 gives 0.5, raised to 0.8, while
		// speed 6 gives 1.5.
		SoundsController.instance.PlayAudio (1, Mathf.Max(0.8f,(animController.GetFloat("MoveSpeed") / 4)));
	}
		
}
