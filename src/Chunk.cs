/*
 * A track segment that, on Start, scatters random decor inside its random areas and fills its
 * obstacle slots from the generator's prefab lists according to its three flags. When told it
 * became invisible, it waits half a second, sends Deactivate to its own components, removes itself
 * from ChunksGenerator (which refills the track) and destroys itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class Chunk : MonoBehaviour {

	public List<BoxCollider> randomArea = new List<BoxCollider>();
	public List<GameObject> obstacleSlots = new List<GameObject>();
	public ChunkType chunkType;
	public bool generateObstacles;
	public bool generateMonolits;
	public bool generateWorshipers;
	/// <summary>
	/// Set once destruction is scheduled and never cleared, so later visibility changes can neither
	/// cancel nor repeat it.
	/// </summary>
	bool inDestroyCoroutine;

	int minRandomStuff = 2;
	int maxRandomStuff = 4;

	void Start() {
		if (randomArea.Count > 0) {
			RandomizeSmallAssets ();
		}
		GenerateObstacles ();
	}

	public void BecameVisible() {
		SendMessage ("Activate", SendMessageOptions.DontRequireReceiver);
	}

	public void BecameInvisible() {
		if (!inDestroyCoroutine) {
			inDestroyCoroutine = true;
			Invoke ("DestroyMe", 0.5f);
		}
	}

	void DestroyMe() {
		SendMessage ("Deactivate", SendMessageOptions.DontRequireReceiver);
		ChunksGenerator.Instance.RemoveChunkFromGenerated (this);
		Destroy (gameObject);
	}

	void RandomizeSmallAssets() {
		if (randomArea.Count == 0) {
			return;
		}

		int assetsCount = ChunksGenerator.Instance.smallAssets.Count;
		for (int i = 0; i < randomArea.Count; i++) {
			
			// Integer Random.Range excludes its upper bound, hence the +1, so each area gets 2, 3
			// or 4 assets.
			int number = Random.Range (minRandomStuff, maxRandomStuff + 1);
			for (int n = 0; n < number; n++) {
				float x = Random.Range (randomArea [i].bounds.min.x, randomArea[i].bounds.max.x);
				// Height is a fixed world y of 0.5, and only x and z are random inside the
				// collider's bounds.
				float y = 0.5f;
				float z = Random.Range (randomArea [i].bounds.min.z, randomArea[i].bounds.max.z);

				GameObject asset = Instantiate (ChunksGenerator.Instance.smallAssets [Random.Range(0, assetsCount)], new Vector3 (x, y, z), Quaternion.Euler(0, Random.Range(0, 360), 0));

				// Parenting to the area ties the assets' lifetime to the chunk.
				asset.transform.parent = randomArea [i].transform;
			}
		}
	}

	void GenerateObstacles() {
		foreach (var obstacleSlot in obstacleSlots) {
			GameObject obstacle = null;

			int obstacleCount = ChunksGenerator.Instance.obstaclesPrefabs.Count;
			int totemsCount = ChunksGenerator.Instance.totemsPrefabs.Count;
			int followersCount = ChunksGenerator.Instance.followersPrefabs.Count;

			// Flag combinations are tested in order. A chunk with generateObstacles and
			// generateMonolits takes the second branch whatever generateWorshipers is, while
			// monoliths alone or no flags at all leave every slot empty.
			if (generateObstacles && !generateMonolits && !generateWorshipers) {
				obstacle = Instantiate (ChunksGenerator.Instance.obstaclesPrefabs [Random.Range (0, obstacleCount)], obstacleSlot.transform.position, Quaternion.identity);
			} else if (generateObstacles && generateMonolits) {
				int number = Random.Range (0, 100);
				// The number runs from 0 to 99, so 76 of 100 outcomes give an obstacle and 24 give
				// a totem.
				if (number <= 75) {
					obstacle = Instantiate (ChunksGenerator.Instance.obstaclesPrefabs [Random.Range (0, obstacleCount)], obstacleSlot.transform.position, Quaternion.identity);
				} else {
					obstacle = Instantiate (ChunksGenerator.Instance.totemsPrefabs [Random.Range (0, totemsCount)], obstacleSlot.transform.position, Quaternion.identity);
				}
			} else if (generateObstacles && !generateMonolits && generateWorshipers) {
				int number = Random.Range (0, 100);
				// 0 to 40 covers 41 outcomes: 41% obstacles and 59% followers.
				if (number <= 40) {
					obstacle = Instantiate (ChunksGenerator.Instance.obstaclesPrefabs [Random.Range (0, obstacleCount)], obstacleSlot.transform.position, Quaternion.identity);
				} else {
					obstacle = Instantiate (ChunksGenerator.Instance.followersPrefabs [Random.Range (0, followersCount)], obstacleSlot.transform.position, Quaternion.identity);
				}
			} else if (!generateObstacles && generateMonolits && generateWorshipers) {
				int number = Random.Range (0, 100);
				// 26% totems, 74% followers.
				if (number <= 25) {
					obstacle = Instantiate (ChunksGenerator.Instance.totemsPrefabs [Random.Range (0, totemsCount)], obstacleSlot.transform.position, Quaternion.identity);
				} else {
					obstacle = Instantiate (ChunksGenerator.Instance.followersPrefabs [Random.Range (0, followersCount)], obstacleSlot.transform.position, Quaternion.identity);
				}
			} else if (!generateObstacles && !generateMonolits && generateWorshipers) {

				// Range 0 to 100 here, so about 85% of slots get a follower and the rest stay
				// empty.
				int number = Random.Range (0, 101);
				if (number <= 85) {
					obstacle = Instantiate (ChunksGenerator.Instance.followersPrefabs [Random.Range (0, followersCount)], obstacleSlot.transform.position, Quaternion.identity);
				}
			}

			// Null when no branch spawned anything, which leaves the slot empty.
			if (obstacle != null) {
				obstacle.transform.parent = obstacleSlot.transform;
			}
		}
	}
}
