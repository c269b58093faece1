/*
 * A rescuable follower that dances and periodically calls for help until AquireFollower registers
 * it with the player's followers. From then on, Update walks it along step points through its
 * myStepPoint index. It can instead walk to a monolith point, be teleported by portals or go to
 * heaven. Contact with the cube or a trap, or falling, kills it, which unregisters it and enables
 * the ragdoll. The death flag stops all further handling.
 */
using UnityEngine;
using System.Collections;

public class FollowerController : MonoBehaviour {

	public bool death;
	public bool followerAquired;

	public Animator animator;

	public int myStepPoint;
	Rigidbody myRigidbody;
	public Vector3 previousPosition;

	public float speed = 3;

	public ModelController modelController;

	public bool goToMonolit;
	public Vector3 monolitPoint = Vector3.zero;
	public bool usingMonolit;

	public bool goToHeaven;

	public void Start() {
		myRigidbody = GetComponent<Rigidbody> ();
		previousPosition = transform.position;
		// Runs for the object's lifetime, but the help text only appears while the follower is
		// idle and alive, every 4 to 10 seconds.
		StartCoroutine ("ShowHelp");
	}

	public void OnTriggerEnter(Collider other) {
		if (death) {
			return;
		}

		if (other.gameObject.layer == LayerMask.NameToLayer ("BigCube")) {
			// The cube kills from a point one unit back along z, while traps kill from the trap's
			// own position.
			Death(transform.position - Vector3.forward);

		}
		if (other.gameObject.layer == LayerMask.NameToLayer ("Trap")) {
			Death(other.transform.position);
		}

		if (other.gameObject.layer == LayerMask.NameToLayer ("Portal")) {
			Portal (other);
		}
	}

	IEnumerator ShowHelp() {
		while (true) {
			yield return new WaitForSeconds (Random.Range (4f, 10f));
			if (!death && !followerAquired) {
				GameObject helpObject = Instantiate (GameController.instance.HelpText);
				helpObject.GetComponent<HelpController> ().ShowHelp ("HELP!!!", transform.position + Vector3.up * 3);
			}
		}
	}

	PortalController lastPortalController;
	bool portaling;

	public void Portal(Collider collider) {
		PortalController portal = collider.GetComponent<PortalController> ();
		// portaling stops a second teleport from starting while one is pending.
		if (portal.entrance && !portaling) {
			lastPortalController = portal;
			StartCoroutine ("PortalExecute");
		}
	}

	public IEnumerator PortalExecute() {
		portaling = true;
		yield return new WaitForEndOfFrame ();
		transform.position = lastPortalController.exit.transform.position;
		portaling = false;
		SoundsController.instance.PlayAudio (12);
		// After teleporting, the step index is advanced until the next step is within 5 units of
		// the exit or no further step exists.
		while (Vector3.Distance (PlayerController.instance.followers.GetNextStep (myStepPoint), transform.position) > 5) {
			if (!PlayerController.instance.followers.MoveToNextStep (this)) {
				break;
			}
		}
	}

	public void OnCollisionEnter(Collision collision) {
		if (collision.collider.gameObject.layer == LayerMask.NameToLayer ("Trap")) {
			Death ();
		}
	}

	public void Death() {
		// Uses a random death point within ±2 units on each axis around the follower.
		Death (transform.position + new Vector3(Random.Range(-2f, 2f), Random.Range(-2f, 2f), Random.Range(-2f, 2f)));
	}

	public void Death(Vector3 deathPoint) {
		death = true;
		followerAquired = false;

		PlayerController.instance.followers.UnregisterFollower (this);
		modelController.EnableRagdoll (deathPoint, 1f);
	}

	public void GoToHeaven() {
		death = true;
		followerAquired = false;

		PlayerController.instance.followers.UnregisterFollower (this);

		modelController.EnableGoToHeaven ();

		goToHeaven = true;
		myRigidbody.isKinematic = true;
		myRigidbody.useGravity = false;
	}

	public void Update() {
		if (death) {
			return;
		}
		if (transform.position.y < -2) {
			Death (transform.position + Vector3.up);
		}

		if (goToHeaven) {
			return;
		}

		if (goToMonolit) {
			
			// Moves at speed units per second until within 0.2 of monolitPoint, then sets
			// usingMonolit, turns toward the current monolith and dances.
			if (Vector3.Distance (transform.position, monolitPoint) > 0.2f) {
				Vector3 newPosition = Vector3.MoveTowards (transform.position, monolitPoint, speed * Time.deltaTime);

				// RotateTowards limits turning to 10 degrees per frame.
				transform.rotation = Quaternion.RotateTowards (transform.rotation, Quaternion.LookRotation (newPosition - transform.position, Vector3.up), 10f);
				myRigidbody.MovePosition (newPosition);

				// The animator speed is divided by 5, so speed 3 gives 0.6.
				animator.SetFloat ("MovementSpeed", speed / 5);
			} else {
				usingMonolit = true;
				transform.rotation = Quaternion.RotateTowards (transform.rotation, Quaternion.LookRotation (GameController.instance.currentMonolit.transform.position - transform.position, Vector3.up), 10f);
				animator.SetFloat ("MovementSpeed", 0);

				if (animator != null) {
					animator.SetBool ("dance", true);
				}
			}
		} else if (followerAquired) {
			
			// Moves only while more than 2 units from its next step.
			if (PlayerController.instance.followers.DistanceToNext (this) > 2) {
				GoToNextPoint ();
			}
		} else {
			if (animator != null) {
				animator.SetBool ("dance", true);
			}
		}
		
	}
		
	public void FixedUpdate() {
		if (followerAquired) {
			// Movement of more than 0.01 units since the last physics step shows as walking;
			// anything less shows as idle.
			if (Vector3.Distance (transform.position, previousPosition) > 0.01f) {
				animator.SetFloat ("MovementSpeed", speed / 5);
			} else {
				animator.SetFloat ("MovementSpeed", 0);
			}
			previousPosition = transform.position;
		}
	}

	public void GoToNextPoint () {

		float distanceToNext = PlayerController.instance.followers.DistanceToNext(this);
		// The distance budget for this frame: speed 3 at 0.02 s gives 0.06 units, or about 0.1
		// when more than 3 units behind.
		float movingSpeed = speed * Time.deltaTime;
		if (distanceToNext > 3) {
			movingSpeed *= 1.66f;
		}
		Vector3 newPosition = transform.position;
		bool next = true;
		// Can pass several step points in one frame. Each point reached within 0.1 advances the
		// index, and the leftover budget carries on toward the next point. The loop stops when the
		// budget is spent, a target is not reached or MoveToNextStep returns false. distanceToNext
		// is not recomputed inside the loop.
		while (movingSpeed > 0 && distanceToNext > 2 && next) {
			Vector3 targetPoint = PlayerController.instance.followers.GetNextStep (myStepPoint);
			Vector3 tmp = Vector3.MoveTowards (newPosition, targetPoint, movingSpeed);
			movingSpeed -= (Vector3.Distance (newPosition, tmp));
			newPosition = tmp;
			if (Vector3.Distance (newPosition, targetPoint) < 0.1f) {  
				next = PlayerController.instance.followers.MoveToNextStep (this);
			} else {
				next = false;
			};
		}
		transform.rotation = Quaternion.RotateTowards (transform.rotation, Quaternion.LookRotation (newPosition - transform.position, Vector3.up), 10f);
		myRigidbody.MovePosition (newPosition);
	}

	public void AquireFollower() {
		// Repeated calls, or calls after death, do nothing.
		if (followerAquired || death) {
			return;
		}
		animator.SetBool ("dance", false);
		// Detached from its parent so it moves independently in world space.
		transform.parent = null;
		followerAquired = true;

		PlayerController.instance.followers.RegisterFollower (this);
		SoundsController.instance.PlayAudio (9);
	}
}
