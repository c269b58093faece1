/*
 * Drops a missile at a random spot ahead of the big cube: it waits startAfter seconds, plays
 * GoAway, spawns MissileEnemy at ground height and plays a sound 1.5 s later.
 */
using UnityEngine;
using System.Collections;

public class DropAttack : MonoBehaviour {

	public Animator animator;
	public GameObject projector;
	public GameObject MissileEnemy;

	float startAfter = 1;

	// Use this for initialization
	void Start () {
		SetRandom ();
	}

	
	public void SetRandom () {
		// Integer ranges exclude the max, giving an x offset of -11 to 3 and a z offset of 35 to
		// 69 from the cube.
		transform.position = new Vector3 (Random.Range(-11, 4), transform.position.y, Random.Range(35, 70)) + BigCubeController.instance.transform.position;                         
		StartCoroutine ("Execute");
	}

	IEnumerator Execute() {

		yield return new WaitForSeconds (startAfter);

		animator.SetTrigger ("GoAway");
		Destroy (projector, 5);
		Vector3 newPosition = transform.position;
		newPosition.y = 0.61f;
		Instantiate (MissileEnemy, newPosition, Quaternion.identity);
	
		yield return new WaitForSeconds (1.5f);
	
		SoundsController.instance.PlayAudio (8);
	}
	
}
