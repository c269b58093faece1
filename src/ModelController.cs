/*
 * Switches a model from animation to physics, freeing every rigidbody under it and pushing each
 * away from a point, or fires its GoToHeaven animator trigger.
 */
using UnityEngine;

public class ModelController : MonoBehaviour {

	public void EnableRagdoll(Vector3 point, float force) {
		GetComponent<Animator> ().enabled = false;
		foreach (var body in GetComponentsInChildren<Rigidbody> ()) {
			body.isKinematic = false;
			body.useGravity = true;
			body.AddExplosionForce (force * 500, point, 5);
		}
	}

	public void EnableGoToHeaven() {
		GetComponent<Animator> ().SetTrigger ("GoToHeaven");
	}
}
