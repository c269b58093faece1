using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The player's trail of steps, oldest first, and the gathered followers in order.
/// </summary>
public class FollowersChain {

	public Transform leader;
	public List<Vector3> steps = new List<Vector3> ();
	public List<FollowerController> followers = new List<FollowerController> ();

	public void RegisterFollower(FollowerController follower) {
		follower.myStepPoint = steps.Count - 1;
		followers.Add (follower);
	}

	public void UnregisterFollower(FollowerController follower) {
		followers.Remove (follower);
	}

	public Vector3 GetNextStep(int step) {
		return steps [step];
	}

	public bool MoveToNextStep(FollowerController follower) {
		if (follower.myStepPoint >= steps.Count - 1) {
			return false;
		}
		follower.myStepPoint++;
		return true;
	}

	/// <summary>
	/// Distance to the follower ahead, or to the leader for the first.
	/// </summary>
	public float DistanceToNext(FollowerController follower) {
		int index = followers.IndexOf (follower);
		Transform ahead = index > 0 ? followers [index - 1].transform : leader;
		return Vector3.Distance (follower.transform.position, ahead.position);
	}
}
