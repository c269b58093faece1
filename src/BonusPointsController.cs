/*
 * Shows a reusable "N POINTS" label at a world position, which rises one unit per second and fades
 * over three seconds.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class BonusPointsController : MonoBehaviour {

	public static BonusPointsController instance;

	public Text myText;

	public void Awake() {
		instance = this;
	}

	public void SetBonusPoints(int points, Vector3 position) {
		myText.text = points+" POINTS";
		this.transform.position = position;

		// Stopping the coroutine by name first restarts the fade, so a new bonus shown
		// mid-animation resets both alpha and timer.
		StopCoroutine ("BonusPointsAnim");
		StartCoroutine ("BonusPointsAnim");
	}

	IEnumerator BonusPointsAnim() {
		float startTime = Time.time;
		while (startTime + 3 > Time.time) {
			Color c = myText.color;
			c.a = (startTime + 3 - Time.time) / 3;
			myText.color = c;

			transform.position += Vector3.up * Time.deltaTime;

			yield return new WaitForEndOfFrame();
		}
	}

	void Start () {

	}

	void Update () {

	}
}
