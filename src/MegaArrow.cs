/*
 * After EndOfMyLive, fades every child renderer's material from opaque to transparent over one
 * second, then destroys the object.
 */
using UnityEngine;
using System.Collections;

public class MegaArrow : MonoBehaviour {

	public void EndOfMyLive() {
		StartCoroutine ("EndOfMyLiveCoro");
	}

	IEnumerator EndOfMyLiveCoro() {
		float startTime = Time.time;
		
		Renderer[] renderers = transform.GetComponentsInChildren<Renderer>();
		while (startTime + 1 > Time.time) {
			foreach (var renderer in renderers) {
				// renderer.material gives each renderer its own material instance, so only this
				// object fades.
				Color c = renderer.material.color;
				c.a = startTime + 1 - Time.time;
				renderer.material.color = c;
			}
			yield return new WaitForEndOfFrame ();
		}
		Destroy (gameObject);
	}

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
