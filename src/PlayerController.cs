/*
 * Registers itself as the shared instance, adds its position to the chain's trail whenever it gets
 * more than stepDistance from the last step, and on trigger contact acquires a follower or hands a
 * totem to GameController.
 */
using UnityEngine;

public class PlayerController : MonoBehaviour {

	public static PlayerController instance;

	public FollowersChain followers = new FollowersChain ();
	public float stepDistance = 0.5f;

	public void Awake() {
		instance = this;
		followers.leader = transform;
		followers.steps.Add (transform.position);
	}

	// Records the trail as the player moves.
	void Update() {
		if (Vector3.Distance (transform.position, followers.steps [followers.steps.Count - 1]) > stepDistance) {
			followers.steps.Add (transform.position);
		}
	}

	public void OnTriggerEnter(Collider other) {
		FollowerController follower = other.GetComponent<FollowerController> ();
		if (follower != null) {
			follower.AquireFollower ();
		}
		if (other.gameObject.layer == LayerMask.NameToLayer ("Totem")) {
			GameController.instance.UseMonolit (other.gameObject);
		}
	}
}
