// The example does the host's part. It builds the scene with blank placeholder art, loads it and plays a
// short session, firing what the engine, the scene's buttons and animations would fire.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

// Build only creates objects and sets their fields; no Awake runs until Load, so every static
// instance set in Awake, such as GameController.instance, is ready before any Start.
var scene = Scene.Build ();
scene.Load ();
// The first of these two frames calls Start on every loaded behaviour before any FixedUpdate or
// Update.
Host.Step (2);
var chunks = scene.generator.chunksGenerated;
// TakeWhile counts only the leading run of CHUNK_DEFAULT chunks and stops at the first other type;
// Last throws on an empty list.
Debug.Log ($"track: {chunks.Count} chunks, the first {chunks.TakeWhile (c => c.chunkType == ChunkType.CHUNK_DEFAULT).Count ()} default, laid end to end up to z {chunks.Last ().transform.position.z}");
foreach (var chunk in chunks.Skip (9).Take (5)) {
	// GetComponentsInChildren lists the slot's own Transform first and then its children depth
	// first, so element 1 is the first object placed in the slot; a slot without children prints
	// empty.
	Debug.Log ($"{chunk.chunkType} at z {chunk.transform.position.z} (obstacles {chunk.generateObstacles}, totems {chunk.generateMonolits}, followers {chunk.generateWorshipers}): {chunk.randomArea [0].GetComponentsInChildren<Renderer> ().Length} small assets; slots: {string.Join (", ", chunk.obstacleSlots.Select (slot => slot.GetComponentsInChildren<Transform> ().ElementAtOrDefault (1)?.name ?? "empty"))}");
}

Debug.Log ("-- Play button; three roll events at once: the third finds both sources of sound 1 busy and is dropped");
scene.music.StartIntro ();
scene.bigCube.StartMoving ();
// All three calls happen before any Host.Step, so Time.time does not move and each source started
// stays busy for its whole 0.5 s clip.
foreach (var speed in new[] { 2f, 6f, 8f }) {
	scene.bigCube.SetSpeed (speed);
	scene.bigCube.PlaySound ();
}
Host.Run (1.2f);
Debug.Log ($"-- intro's end; the big cube's GameStart: {scene.bigCube.animController.GetBool ("GameStart")}");
scene.music.StartGameplay ();
Host.Run (1.2f);

Debug.Log ("-- the player runs to the followers ahead");
var player = scene.player.transform;
// Each pass takes the nearest follower not yet acquired ahead of the player in z and fires the
// trigger by hand; the loop ends only when the chain holds five, and First throws if none remains
// before then.
while (scene.player.followers.followers.Count < 5) {
	var follower = scene.generator.GetComponentsInChildren<FollowerController> ().Where (f => !f.followerAquired && f.transform.position.z > player.position.z).OrderBy (f => f.transform.position.z).First ();
	// Walking frame by frame lets PlayerController.Update lay the trail: at 4 × 1/50 = 0.08 units
	// a frame on a straight path, a step is added every 7 frames, as 0.56 first exceeds 0.5.
	scene.MovePlayer (follower.transform.position, 0.5f);
	scene.player.OnTriggerEnter (follower.GetComponent<Collider> ());
}
scene.MovePlayer (player.position + new Vector3 (0, 0, 8), 0.1f);
Host.Run (1);
scene.PrintChain ();
// The HELP text object was never loaded and FindObjectOfType searches only Host.live, so any
// HelpController found here is a copy woken by Host.Clone.
var help = (HelpController)Object.FindObjectOfType (typeof (HelpController));
Debug.Log ($"a follower left behind calls: \"{help.myText.text}\" at {help.transform.position}, alpha {help.myText.color.a:0.00}");

Debug.Log ("-- the last three followers meet a trap, the big cube and a fall");
// ToArray fixes the last three now, so removals from the chain list as they die don't change which
// three are held.
var dying = scene.player.followers.followers.Skip (2).ToArray ();
scene.trap.transform.position = dying [0].transform.position + Vector3.right;
dying [0].OnTriggerEnter (scene.trap);
dying [1].OnTriggerEnter (scene.bigCube.GetComponent<Collider> ());
dying [2].transform.position -= Vector3.up * 3;
var bone = dying [0].modelController.GetComponent<Rigidbody> ();
Vector3 before = bone.transform.position;
scene.MovePlayer (player.position + new Vector3 (0, 0, 4), 0.1f);
// help == null turns true once Kill has marked the object destroyed, through Object's == overload,
// though the reference is still held.
Debug.Log ($"dead: {string.Join (", ", dying.Select (f => f.death))}; the chain holds {scene.player.followers.followers.Count}; the trap's ragdoll went from {before} to {bone.transform.position}; the popup is gone: {help == null}");
scene.PrintChain ();

Debug.Log ("-- the first follower enters a portal's entrance, the second its exit");
var first = scene.player.followers.followers [0];
scene.exit.transform.position = player.position;
first.OnTriggerEnter (scene.entrance.GetComponent<Collider> ());
scene.player.followers.followers [1].OnTriggerEnter (scene.exit.GetComponent<Collider> ());
Host.Step ();
// GetNextStep indexes the trail directly, so myStepPoint must lie between 0 and steps.Count − 1;
// MoveToNextStep never raises it past the last step.
Debug.Log ($"the first is at the exit {first.transform.position}, heading for step {first.myStepPoint} {scene.player.followers.GetNextStep (first.myStepPoint)}");
scene.MovePlayer (player.position + new Vector3 (0, 0, 4), 0.1f);
scene.PrintChain ();

Debug.Log ("-- the player reaches a totem");
var totem = scene.generator.GetComponentsInChildren<Collider> ().Where (c => c.gameObject.layer == LayerMask.NameToLayer ("Totem") && c.transform.position.z > player.position.z).OrderBy (c => c.transform.position.z).First ();
// The player stops 1 unit short in z; GameController.UseMonolit ignores the trigger while
// followers sent to an earlier totem are still tracked.
scene.MovePlayer (totem.transform.position - new Vector3 (0, 0, 1), 0.1f);
// Copied before the trigger, as UseMonolit copies the chain at that moment, so the log covers
// every follower sent.
var sent = scene.player.followers.followers.ToList ();
scene.player.OnTriggerEnter (totem);
for (int i = 0; i < 500 && scene.bonus.myText.text == null; i++) {
	Host.Step ();
}
Debug.Log ($"at the totem {totem.transform.position}: {string.Join (", ", sent.Select (f => $"{f.transform.position} danced {f.usingMonolit}, to heaven {f.goToHeaven}"))}; \"{scene.bonus.myText.text}\" at {scene.bonus.transform.position}");
Host.Run (1.5f);
Debug.Log ($"the points rose to {scene.bonus.transform.position}, alpha {scene.bonus.myText.color.a:0.00}");

Debug.Log ("-- the boulder meets a tree");
var tree = scene.generator.GetComponentsInChildren<Collider> ().First (c => c.gameObject.layer == LayerMask.NameToLayer ("Obstacle"));
// The stub physics raises no contacts, so both callbacks are fired by hand, the trigger first,
// then a collision at relative speed 15 along x.
scene.boulder.OnTriggerEnter (tree);
scene.boulder.OnCollisionEnter (new Collision { relativeVelocity = new Vector3 (15, 0, 0), collider = tree });
Host.Run (1.5f);
// The materials getter replaces each material this renderer does not own yet with an owned copy
// named with (Instance), so every name printed ends that way.
Debug.Log ($"the boulder rolled to {scene.boulder.transform.position}; the tree's materials: {string.Join (", ", tree.GetComponentsInChildren<Renderer> () [0].materials.Select (m => $"{m.name} alpha {m.color.a:0.00}"))}");
Host.Run (1.6f);
Debug.Log ($"the tree is gone: {tree == null}");

Debug.Log ("-- a drop attack");
// Instantiate copies the unloaded prefab at its own position and calls Awake on the copy at once;
// animator and projector point to the copy's own, but MissileEnemy lies outside the prefab and
// still names the original Missile.
var attack = Object.Instantiate (scene.dropAttack);
Host.Step ();
Debug.Log ($"it lands at {attack.transform.position}, the big cube at {scene.bigCube.transform.position}");
Host.Run (1.1f);
// GameObject.Find searches only live objects and the built Missile was never loaded, so this finds
// a copy, which keeps the name Missile.
Debug.Log ($"GoAway: {attack.animator.GetBool ("GoAway")}, missile at {GameObject.Find ("Missile").transform.position}");
Host.Run (5);
Debug.Log ($"projector gone: {attack.projector == null}");

Debug.Log ("-- the mega arrow's end");
scene.arrow.EndOfMyLive ();
Host.Run (0.5f);
Debug.Log ($"the arrow fades: alpha {scene.arrow.GetComponentsInChildren<Renderer> () [0].material.color.a:0.00}");
Host.Run (0.6f);
Debug.Log ($"the arrow is gone: {scene.arrow == null}");

Debug.Log ("-- the first chunk leaves the view");
var gone = chunks [0];
gone.BecameInvisible ();
Host.Run (0.6f);
Debug.Log ($"chunk gone: {gone == null}; the track holds {chunks.Count} chunks, up to z {chunks.Last ().transform.position.z}");

/// <summary>
/// The scene, built in code: prefabs and inspector values set here.
/// </summary>
public class Scene {
	public MusicController music;
	public SoundsController sounds;
	public BigCubeController bigCube;
	public PlayerController player;
	public GameController game;
	public BonusPointsController bonus;
	public ChunksGenerator generator;
	public BoulderController boulder;
	public DropAttack dropAttack;
	public MegaArrow arrow;
	public PortalController entrance, exit;
	public Collider trap;

	public static GameObject Make (string name, Vector3 position = default, GameObject parent = null, string layer = "Default") {
		var gameObject = new GameObject (name) { layer = LayerMask.NameToLayer (layer) };
		gameObject.transform.parent = parent?.transform;
		gameObject.transform.position = position;
		return gameObject;
	}

	static Renderer Art (GameObject gameObject, params string[] materials) {
		var renderer = gameObject.AddComponent<Renderer> ();
		renderer.sharedMaterials = materials.Select (name => new Material { name = name }).ToArray ();
		return renderer;
	}

	static AudioSource Audio (GameObject gameObject, string clip, float length) {
		var source = gameObject.AddComponent<AudioSource> ();
		source.clip = new AudioClip { name = clip, length = length };
		return source;
	}

	static Chunk ChunkPrefab (ChunkType type, bool obstacles, bool monolits, bool worshipers) {
		var chunk = Make ("Chunk " + type).AddComponent<Chunk> ();
		chunk.chunkType = type;
		chunk.generateObstacles = obstacles;
		chunk.generateMonolits = monolits;
		chunk.generateWorshipers = worshipers;
		// A chunk is type × 6 units long: CHUNK_MEDIUM gives 18, a random area at x −5 spanning z
		// 0 to 18, and slots at (−2, 0, 3), (2, 0, 9) and (−2, 0, 15), one per 6-unit step on
		// alternating sides.
		int length = (int)type * 6;
		var area = Make ("Random area", new Vector3 (-5, 0, length / 2f), chunk.gameObject).AddComponent<BoxCollider> ();
		area.size = new Vector3 (2, 1, length);
		chunk.randomArea.Add (area);
		for (int i = 0; i < (int)type; i++) {
			chunk.obstacleSlots.Add (Make ("Slot", new Vector3 (i % 2 * 4 - 2, 0, i * 6 + 3), chunk.gameObject));
		}
		return chunk;
	}

	public static Scene Build () {
		var scene = new Scene ();
		scene.music = Make ("Music").AddComponent<MusicController> ();
		scene.music.menu = Audio (Make ("Menu music", parent: scene.music.gameObject), "menu", 120);
		scene.music.intro = Audio (Make ("Intro music", parent: scene.music.gameObject), "intro", 120);
		scene.music.gameplay = Audio (Make ("Gameplay music", parent: scene.music.gameObject), "gameplay", 600);

		scene.sounds = Make ("Sounds").AddComponent<SoundsController> ();
		// Thirteen slots, filled only at the listed indexes; the rest stay null, so only 1, 5, 8,
		// 9, 10, 11 and 12 may be played.
		scene.sounds.audioPlayers = new AudioPlayer[13];
		foreach (var (index, clip) in new[] { (1, "roll"), (5, "boulder hit"), (8, "missile"), (9, "gathered"), (10, "tree falls"), (11, "boulder crash"), (12, "portal") }) {
			var player = Make ("Sound " + index, parent: scene.sounds.gameObject).AddComponent<AudioPlayer> ();
			player.audios = new[] { Audio (player.gameObject, clip, 0.5f), Audio (player.gameObject, clip, 0.5f) };
			scene.sounds.audioPlayers [index] = player;
		}

		var bigCube = Make ("Big cube", new Vector3 (0, 0, -8), layer: "BigCube");
		bigCube.AddComponent<Animator> ();
		bigCube.AddComponent<Collider> ();
		scene.bigCube = bigCube.AddComponent<BigCubeController> ();
		scene.player = Make ("Player").AddComponent<PlayerController> ();

		var help = Make ("HELP text").AddComponent<HelpController> ();
		help.myText = help.gameObject.AddComponent<Text> ();
		scene.game = Make ("Game").AddComponent<GameController> ();
		scene.game.HelpText = help.gameObject;
		scene.bonus = Make ("Bonus points").AddComponent<BonusPointsController> ();
		scene.bonus.myText = scene.bonus.gameObject.AddComponent<Text> ();

		scene.generator = Make ("Track").AddComponent<ChunksGenerator> ();
		scene.generator.chunksPrefabs.AddRange (new[] {
			ChunkPrefab (ChunkType.CHUNK_DEFAULT, false, false, true),
			ChunkPrefab (ChunkType.CHUNK_SMALL, true, false, false),
			ChunkPrefab (ChunkType.CHUNK_MEDIUM, true, false, true),
			ChunkPrefab (ChunkType.CHUNK_BIG, false, true, true),
			ChunkPrefab (ChunkType.CHUNK_BIG, true, true, false)
		});
		scene.generator.smallAssets.Add (Art (Make ("Rock"), "Stone").gameObject);
		var tree = Make ("Tree", layer: "Obstacle");
		tree.AddComponent<Collider> ();
		Art (Make ("Trunk", parent: tree), "Wood", "Green_leafs", "Stone").gameObject.AddComponent<Rigidbody> ().isKinematic = true;
		scene.generator.obstaclesPrefabs.Add (tree);
		scene.generator.totemsPrefabs.Add (Make ("Totem", layer: "Totem").AddComponent<Collider> ().gameObject);
		var follower = Make ("Follower").AddComponent<FollowerController> ();
		follower.gameObject.AddComponent<Collider> ();
		follower.gameObject.AddComponent<Rigidbody> ().isKinematic = true;
		// EnableRagdoll fetches the Animator with GetComponent and the bodies with
		// GetComponentsInChildren, so the Animator must sit on the Model object itself; the root's
		// rigidbody lies outside the model and stays kinematic.
		follower.modelController = Art (Make ("Model", parent: follower.gameObject), "Skin").gameObject.AddComponent<ModelController> ();
		follower.animator = follower.modelController.gameObject.AddComponent<Animator> ();
		follower.modelController.gameObject.AddComponent<Rigidbody> ().isKinematic = true;
		scene.generator.followersPrefabs.Add (follower.gameObject);

		var boulder = Make ("Boulder", new Vector3 (-20, 1, 40));
		boulder.AddComponent<Rigidbody> ().mass = 1000;
		scene.boulder = boulder.AddComponent<BoulderController> ();
		scene.boulder.transWood = new Material { name = "TransWood" };
		scene.boulder.transGreenLeaf = new Material { name = "TransGreenLeaf" };

		scene.dropAttack = Make ("Drop attack").AddComponent<DropAttack> ();
		scene.dropAttack.animator = scene.dropAttack.gameObject.AddComponent<Animator> ();
		scene.dropAttack.projector = Make ("Projector", parent: scene.dropAttack.gameObject);
		scene.dropAttack.MissileEnemy = Make ("Missile");
		scene.arrow = Make ("Mega arrow").AddComponent<MegaArrow> ();
		Art (Make ("Arrow head", parent: scene.arrow.gameObject), "Arrow");

		scene.entrance = Make ("Portal entrance", new Vector3 (2, 0, 30), layer: "Portal").AddComponent<PortalController> ();
		scene.exit = Make ("Portal exit", layer: "Portal").AddComponent<PortalController> ();
		scene.entrance.entrance = true;
		scene.entrance.exit = scene.exit;
		scene.entrance.gameObject.AddComponent<Collider> ();
		scene.exit.gameObject.AddComponent<Collider> ();
		scene.trap = Make ("Trap", layer: "Trap").AddComponent<Collider> ();
		return scene;
	}

	/// <summary>
	/// Only these roots go live: the chunk, asset, tree, totem and follower prefabs, the HELP text
	/// and the drop attack get no Start or Update, and live-only searches see just their copies.
	/// </summary>
	public void Load () => Host.Load (music.gameObject, sounds.gameObject, bigCube.gameObject, player.gameObject, game.gameObject, bonus.gameObject, generator.gameObject, boulder.gameObject, arrow.gameObject, entrance.gameObject, exit.gameObject, trap.gameObject);

	/// <summary>
	/// Steers the player to a point at 4 units a second, as a user would, stopping within reach.
	/// </summary>
	public void MovePlayer (Vector3 target, float reach) {
		// With reach 0.1 the loop still ends on the target, as MoveTowards lands exactly on it
		// once at most 0.08, one frame's move, remains.
		while (Vector3.Distance (player.transform.position, target) > reach) {
			player.transform.position = Vector3.MoveTowards (player.transform.position, target, 4 * Time.deltaTime);
			Host.Step ();
		}
	}

	/// <summary>
	/// DistanceToNext measures the first follower to the player and each later one to the follower
	/// before it.
	/// </summary>
	public void PrintChain () => Debug.Log ($"the chain: player at {player.transform.position}, {string.Join (", ", player.followers.followers.Select (f => $"{f.transform.position} {player.followers.DistanceToNext (f):0.0} behind"))}");
}
