/*
 * A one-shot floating text that shows the given string at a position, rises one unit per second,
 * fades over three seconds and then destroys itself.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class HelpController : MonoBehaviour {

	public Text myText;

	public void Awake() {

	}
		
	public void ShowHelp(string text, Vector3 position) {
		myText.text = text;
		this.transform.position = position;

		StartCoroutine ("HelpAnim");
	}

	IEnumerator HelpAnim() {
		float startTime = Time.time;
		while (startTime + 3 > Time.time) {
			Color c = myText.color;
			c.a = (startTime + 3 - Time.time) / 3;
			myText.color = c;

			transform.position += Vector3.up * Time.deltaTime;

			yield return new WaitForEndOfFrame();
		}
		Destroy (gameObject);
	}
}
