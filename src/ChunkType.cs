/// <summary>
/// A chunk's length in steps of 6 units.
/// </summary>
public enum ChunkType {
	CHUNK_DEFAULT = 1,
	CHUNK_SMALL = 2,
	CHUNK_MEDIUM = 3,
	CHUNK_BIG = 4
}
