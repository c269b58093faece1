/*
 * A pushed boulder that knocks over obstacle trees it hits, fades and destroys them, plays crash
 * sounds on hard impacts and removes itself once it falls below y -10.
 */
using UnityEngine;
using System.Collections;

public class BoulderController : MonoBehaviour {

	Rigidbody myrigidbody;
	public Material transGreenLeaf;
	public Material transLeaf;
	public Material transLightWood;
	public Material transWood;
	public Material transFallLeafs;

	public void OnTriggerEnter(Collider collider) {
		if (LayerMask.NameToLayer ("Obstacle") == collider.gameObject.layer) {
			Rigidbody[] rigidbodies = collider.GetComponentsInChildren<Rigidbody> ();
			// Only a still-kinematic first rigidbody is released, so each tree is knocked over and
			// faded once even if the trigger fires again.
			if (rigidbodies.Length > 0 && rigidbodies[0].isKinematic) {
				rigidbodies [0].isKinematic = false;
				rigidbodies [0].useGravity = true;
				rigidbodies [0].AddExplosionForce (1200, transform.position, 5);
				StartCoroutine ("TreeAlphaOut", collider.gameObject);
			}
		}
	}

	IEnumerator TreeAlphaOut(GameObject gameobject) {
		SoundsController.instance.PlayAudio (10);

		float startTime = Time.time;
		Renderer[] renderers = gameobject.GetComponentsInChildren<Renderer>();
		foreach (var render in renderers) {
			var materials = render.materials;
			for (int i = 0; i < materials.Length; i++) {
				// Unity appends " (Instance)" to instanced material names, which these checks
				// match; any other material is kept as it is.
				if (materials[i].name == "Green_leafs (Instance)") {
					materials [i] = transGreenLeaf;
				} else if (materials[i].name == "Leafs (Instance)") {
					materials [i] = transLeaf;
				} else if (materials[i].name == "Wood (Instance)") {
					materials [i] = transWood;
				} else if (materials[i].name == "Light_Wood (Instance)") {
					materials [i] = transLightWood;
				} else if (materials[i].name == "Fall_Leafs (Instance)") {
					materials [i] = transFallLeafs;
				}
			}
			// The array is assigned back because the swap only takes effect on the renderer once
			// it is set again.
			render.materials  = materials;
		}

		while (startTime + 3 > Time.time) {
			foreach (var render in renderers) {
				// A renderer destroyed during the fade is skipped.
				if (render != null) {
					for (int i = 0; i < render.materials.Length; i++) {
						Color c = render.materials [i].color;
						// Dividing by 4 over a 3 second window starts alpha at 0.75 and ends near
						// 0, for example 0.375 after 1.5 s.
						c.a = (startTime + 3 - Time.time) / 4;
						render.materials [i].color = c;
					}
				}
			}
			yield return new WaitForEndOfFrame ();
		}
		Destroy (gameobject);
	}

	// Use this for initialization
	void Awake () {
		myrigidbody = GetComponent<Rigidbody> ();
	}

	void Start(){
		myrigidbody.AddForce (Vector3.right * 500000);
	}
	
	// Update is called once per frame
	void Update () {
		if (transform.position.y < -10) {
			Destroy (gameObject);
		}
	}

	public void OnCollisionEnter(Collision collision) {
		// Only impacts with relative speed above 12 play the crash sounds, and the first sound
		// gets a slightly random pitch.
		if (collision.relativeVelocity.magnitude > 12) {
			SoundsController.instance.PlayAudio (5, Random.Range (0.95f, 1.05f));
			SoundsController.instance.PlayAudio (11);
		}
	}
}
