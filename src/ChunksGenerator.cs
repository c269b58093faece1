/*
 * Lays Chunk instances end to end along local z and keeps the track at 100 of them. Start places
 * ten default chunks and then random ones, and each RemoveChunkFromGenerated call from a
 * despawning chunk tops the list back up.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChunksGenerator : MonoBehaviour {

	public List<Chunk> chunksPrefabs = new List<Chunk> ();
	public List<Chunk> chunksGenerated = new List<Chunk>();
	public List<GameObject> smallAssets= new List<GameObject>();
	public List<GameObject> obstaclesPrefabs= new List<GameObject>();
	public List<GameObject> followersPrefabs= new List<GameObject>();
	public List<GameObject> totemsPrefabs= new List<GameObject>();
	/// <summary>
	/// The local z where the next chunk starts; each chunk advances it by its chunkType value times
	/// 6.
	/// </summary>
	Vector3 lastChunkLocalPosition = Vector3.zero;
	int maxChunkNumber = 100;

	private static ChunksGenerator _instance = null;
	public static ChunksGenerator Instance {
		get {
			if (_instance == null) {
				// Found lazily by scene search; if none exists it stays null and an error is
				// logged.
				_instance = FindObjectOfType (typeof(ChunksGenerator)) as ChunksGenerator;
				if (_instance == null) {
					Debug.LogError ("NO CHUNK GENERATOR");
				}
			}
			return _instance;
		}
	}


	void Start() {
		// Seeds Unity's random generator from the current millisecond, a value from 0 to 999.
		Random.seed = System.DateTime.Now.Millisecond;
		for (int i = 0; i < 10; i++) {
			Chunk chunk = GetRandomChunk (ChunkType.CHUNK_DEFAULT);
			chunk.transform.parent = transform;
			chunksGenerated.Add (chunk);
			if (chunksGenerated.Count == 1) {
				chunk.transform.localPosition = Vector3.zero;
				lastChunkLocalPosition = new Vector3 (0, 0, (int)chunk.chunkType * 6);
			} else {
				chunk.transform.localPosition = lastChunkLocalPosition;
				lastChunkLocalPosition = new Vector3 (0, 0, lastChunkLocalPosition.z + ((int)chunk.GetComponent<Chunk> ().chunkType * 6));
			}
		}

		GenerateChunks (maxChunkNumber - chunksGenerated.Count);
	}

	void Update() {

	}
		
	/// <summary>
	/// CHUNK_DEFAULT always gives the first prefab, while other types pick uniformly among prefabs
	/// of that type.
	/// </summary>
	public Chunk GetRandomChunk(ChunkType chunkType = ChunkType.CHUNK_DEFAULT) {
		if (chunkType == ChunkType.CHUNK_DEFAULT) {
			return Instantiate (chunksPrefabs [0]);
		}
		List<Chunk> tmp = chunksPrefabs.FindAll (obj => obj.chunkType == chunkType);
		Debug.Log (tmp.Count);
		return Instantiate (tmp [Random.Range (0, tmp.Count)]);
	
	}

	public void GenerateChunks(int number) {
		for (int i = 0; i < number; i++) {
			var type = ChunkType.CHUNK_DEFAULT;

			int typeValue = Random.Range (0, 100);

			// typeValue runs from 0 to 99: 0–60 gives medium (61%), 61–80 small (20%) and 81–99
			// big (19%).
			if (typeValue <= 80) {
				type = (typeValue <= 60) ? ChunkType.CHUNK_MEDIUM : ChunkType.CHUNK_SMALL;
			} else {
				type = ChunkType.CHUNK_BIG;
			}
			Debug.Log (type);
			Chunk chunk = GetRandomChunk (type);
			chunk.transform.parent = transform;
			chunksGenerated.Add (chunk);
			// Only the very first chunk starts at zero; each later one starts where the previous
			// one ended, so a chunk's z is the sum of the earlier chunks' lengths.
			if (chunksGenerated.Count == 1) {
				chunk.transform.localPosition = Vector3.zero;
				lastChunkLocalPosition = new Vector3 (0, 0, (int)chunk.chunkType * 6);
			} else {
				chunk.transform.localPosition = lastChunkLocalPosition;
				lastChunkLocalPosition = new Vector3 (0, 0, lastChunkLocalPosition.z + ((int)chunk.GetComponent<Chunk> ().chunkType * 6));
			}
		}
	}

	public bool RemoveChunkFromGenerated(Chunk chunk) {
		bool result = chunksGenerated.Remove (chunk);
		// Refills only after a successful removal; for example, 99 chunks left generates one new
		// chunk.
		if (result && chunksGenerated.Count < maxChunkNumber) {
			GenerateChunks (maxChunkNumber - chunksGenerated.Count);
		}
		return result;
	}
}
