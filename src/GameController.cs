using UnityEngine;
using System.Collections.Generic;

public class GameController : MonoBehaviour {

	public static GameController instance;

	public GameObject HelpText;
	public GameObject currentMonolit;
	public int pointsPerFollower = 100;

	List<FollowerController> monolitFollowers = new List<FollowerController> ();

	public void Awake() {
		instance = this;
	}

	/// <summary>
	/// Sends the chain to stand around the totem, each follower at its own point.
	/// </summary>
	public void UseMonolit(GameObject monolit) {
		if (monolitFollowers.Count > 0) {
			return;
		}
		currentMonolit = monolit;
		monolitFollowers.AddRange (PlayerController.instance.followers.followers);
		for (int i = 0; i < monolitFollowers.Count; i++) {
			monolitFollowers [i].monolitPoint = monolit.transform.position + Quaternion.Euler (0, 360f * i / monolitFollowers.Count, 0) * Vector3.forward * 2;
			monolitFollowers [i].goToMonolit = true;
		}
	}

	// Once every follower sent dances there or has died, the dancers go to heaven for their points.
	void Update() {
		if (monolitFollowers.Count == 0 || !monolitFollowers.TrueForAll (follower => follower.usingMonolit || follower.death)) {
			return;
		}
		int points = 0;
		foreach (var follower in monolitFollowers) {
			if (!follower.death) {
				follower.GoToHeaven ();
				points += pointsPerFollower;
			}
		}
		BonusPointsController.instance.SetBonusPoints (points, currentMonolit.transform.position + Vector3.up * 3);
		monolitFollowers.Clear ();
	}
}
