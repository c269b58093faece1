/*
 * Checks the game's behaviour end to end through the Scene test fixture and the static Host clock,
 * one xunit fact per behaviour. Each test builds followers, totems and trees from the generator's
 * prefabs, calls the same trigger and collision handlers the physics engine would, then advances
 * time with Host.Step or Host.Run and asserts on positions, sounds, colours and destruction.
 * Timings are checked at midpoints and just past their end, so each fade's length and its target
 * value are both fixed. Sounds are checked by index through Playing.
 */
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

// Each test loads the example's scene, fires what the host would and steps frames.
public class GameTests {
	Scene scene = Scene.Build ();
	FollowersChain chain => scene.player.followers;

	/// <summary>
	/// xunit builds a new instance per test, so each test starts from a reset Host, a freshly
	/// loaded scene and three stepped frames.
	/// </summary>
	public GameTests () {
		Host.Reset ();
		scene.Load ();
		Host.Step (3);
	}

	bool Playing (int sound) => scene.sounds.audioPlayers [sound].audios.Any (audio => audio.isPlaying);

	/// <summary>
	/// Places the first follower prefab at x 0 for each given z and steps one frame before
	/// returning them in argument order.
	/// </summary>
	FollowerController[] Followers (params float[] zs) {
		var followers = zs.Select (z => Object.Instantiate (scene.generator.followersPrefabs [0], new Vector3 (0, 0, z), Quaternion.identity).GetComponent<FollowerController> ()).ToArray ();
		Host.Step ();
		return followers;
	}

	/// <summary>
	/// Gathering order follows the argument order; later tests compare chain.followers against this
	/// array directly.
	/// </summary>
	FollowerController[] Gathered (params float[] zs) {
		var followers = Followers (zs);
		foreach (var follower in followers) {
			scene.player.OnTriggerEnter (follower.GetComponent<Collider> ());
		}
		return followers;
	}

	// Gathers every follower on the track, then waits out the popups they called before.
	void GatherTrack () {
		// Followers placed by the track generator are gathered too, so only followers a test adds
		// itself can still call for help.
		foreach (var follower in scene.generator.GetComponentsInChildren<FollowerController> ()) {
			scene.player.OnTriggerEnter (follower.GetComponent<Collider> ());
		}
		Host.Run (3.1f);
	}

	[Fact]
	public void TrackLaysHundredChunksEndToEndDefaultFirst () {
		var chunks = scene.generator.chunksGenerated;
		Assert.Equal (100, chunks.Count);
		Assert.All (chunks.Take (10), chunk => Assert.Equal (ChunkType.CHUNK_DEFAULT, chunk.chunkType));
		for (int i = 1; i < 100; i++) {
			// Each chunk starts where the previous one ends: a chunk at z 30 whose type converts
			// to 2 puts the next one at z 42.
			Assert.Equal (chunks [i - 1].transform.position.z + (int)chunks [i - 1].chunkType * 6, chunks [i].transform.position.z);
		}
	}

	[Fact]
	public void ChunkOutOfViewIsGoneHalfASecondLaterAndTrackRefilled () {
		var chunks = scene.generator.chunksGenerated;
		Chunk first = chunks [0], last = chunks [99];
		first.BecameInvisible ();
		// The 0.4 s and 0.6 s checks bracket a half-second delay before the chunk is destroyed.
		Host.Run (0.4f);
		Assert.True (first != null);
		Host.Run (0.2f);
		Assert.True (first == null);
		Assert.Equal (100, chunks.Count);
		// After one chunk is removed the list is back to 100, and the new last chunk continues
		// from the old last one.
		Assert.Equal (last.transform.position.z + (int)last.chunkType * 6, chunks [99].transform.position.z);
	}

	[Fact]
	public void ChunksHoldTwoToFourAssetsPerAreaAndSlotsFromTheirFlagsPools () {
		foreach (var chunk in scene.generator.chunksGenerated) {
			Assert.InRange (chunk.randomArea [0].GetComponentsInChildren<Renderer> ().Length, 2, 4);
			// Disabled kinds become empty names, so a placed object must match a kind its chunk
			// enables.
			var pool = new[] { chunk.generateObstacles ? "Tree" : "", chunk.generateMonolits ? "Totem" : "", chunk.generateWorshipers ? "Follower" : "" };
			foreach (var slot in chunk.obstacleSlots) {
				// Skip(1) drops the slot's own Transform, and the parent check keeps only its
				// direct children.
				var placed = slot.GetComponentsInChildren<Transform> ().Skip (1).Where (t => t.transform.parent == slot.transform).Select (t => t.name).ToList ();
				Assert.InRange (placed.Count, chunk.generateObstacles || chunk.generateMonolits ? 1 : 0, 1);
				Assert.All (placed, name => Assert.Contains (name, pool));
			}
		}
	}

	[Fact]
	public void BigCubeStartsKeepsItsSpeedAndRollsAtSpeedPitch () {
		scene.bigCube.StartMoving ();
		Assert.True (scene.bigCube.animController.GetBool ("GameStart"));
		scene.bigCube.SetSpeed (2);
		Assert.Equal (2, scene.bigCube.GetSpeed ());
		scene.bigCube.PlaySound ();
		scene.bigCube.SetSpeed (6);
		scene.bigCube.PlaySound ();
		// Speed 2 gives pitch 0.8 and speed 6 gives 1.5, each on the next idle source of player 1.
		Assert.Equal (new[] { 0.8f, 1.5f }, scene.sounds.audioPlayers [1].audios.Select (audio => audio.pitch));
	}

	[Fact]
	public void SoundPlaysOnFirstIdleSourceAndIsDroppedWhenAllAreBusy () {
		scene.sounds.PlayAudio (9, 1.2f);
		scene.sounds.PlayAudio (9);
		scene.sounds.PlayAudio (9, 2);
		// Player 9 has two sources, so the third call finds none idle and pitch 2 never appears.
		Assert.Equal (new[] { 1.2f, 1f }, scene.sounds.audioPlayers [9].audios.Select (audio => audio.pitch));
		Assert.True (Playing (9));
	}

	[Fact]
	public void MusicFadesMenuToIntroToGameplayStoppingEach () {
		var music = scene.music;
		Assert.True (music.menu.isPlaying);
		music.StartIntro ();
		Host.Run (1.1f);
		Assert.False (music.menu.isPlaying);
		// After 1.1 s each fade has finished: the menu track is stopped and the intro sits at a
		// third.
		Assert.Equal (1 / 3f, music.intro.volume, 0.02f);
		music.StartGameplay ();
		Host.Run (1.1f);
		Assert.False (music.intro.isPlaying);
		Assert.Equal (0.2f, music.gameplay.volume, 0.02f);
	}

	[Fact]
	public void BonusPointsRiseAndFadeOverThreeSeconds () {
		scene.bonus.SetBonusPoints (300, new Vector3 (0, 3, 10));
		Assert.Equal ("300 POINTS", scene.bonus.myText.text);
		Host.Run (1.5f);
		Assert.Equal (0.5f, scene.bonus.myText.color.a, 0.05f);
		// Rising from y 3 to 4.5 in 1.5 s while alpha halves means one unit per second over a
		// three-second life.
		Assert.Equal (4.5f, scene.bonus.transform.position.y, 0.1f);
		scene.bonus.SetBonusPoints (200, new Vector3 (0, 3, 10));
		Host.Run (1.5f);
		// Ending at 4.5 again means the second call restarts the rise from y 3 rather than
		// continuing to 6.
		Assert.Equal (4.5f, scene.bonus.transform.position.y, 0.1f);
	}

	[Fact]
	public void FollowerCallsForHelpAboveItWithFadingPopupsUntilGathered () {
		var caller = Followers (5) [0];
		GatherTrack ();
		HelpController help = null;
		// The first call can come at any time, so frames are stepped until a popup appears, for at
		// most 500 frames.
		for (int i = 0; i < 500 && help == null; i++) {
			Host.Step ();
			help = (HelpController)Object.FindObjectOfType (typeof (HelpController));
		}
		Assert.Equal ("HELP!!!", help.myText.text);
		Assert.Equal (caller.transform.position.z, help.transform.position.z);
		Assert.InRange (help.transform.position.y, 3, 3.1f);
		Host.Run (1.5f);
		Assert.Equal (0.5f, help.myText.color.a, 0.05f);
		// The 1.5 s and 3.1 s checks show the popup fading out over three seconds and then being
		// destroyed.
		Host.Run (1.6f);
		Assert.True (help == null);
		scene.player.OnTriggerEnter (caller.GetComponent<Collider> ());
		// Once gathered, the caller must raise no popup over a further 500 frames.
		for (int i = 0; i < 500; i++) {
			Host.Step ();
			Assert.True (Object.FindObjectOfType (typeof (HelpController)) == null);
		}
	}

	[Fact]
	public void GatheredFollowersWalkThePlayersTrailTwoApartCatchingUp () {
		var followers = Gathered (1, 2);
		Assert.True (Playing (9));
		Assert.Equal (followers, chain.followers);
		scene.MovePlayer (new Vector3 (0, 0, 20), 0.1f);
		// Moving 20 units in 0.1 s opens the gap to 2 to 3.3; after two seconds every gap closes
		// back to about 2.
		Assert.InRange (chain.DistanceToNext (followers [0]), 2, 3.3f);
		Host.Run (2);
		Assert.All (followers, follower => Assert.InRange (chain.DistanceToNext (follower), 1.8f, 2.1f));
	}

	[Fact]
	public void DeadOrGatheredFollowerIsNotGatheredAgain () {
		var followers = Gathered (1);
		var dead = Followers (2) [0];
		dead.Death ();
		Host.Run (0.6f);
		scene.player.OnTriggerEnter (followers [0].GetComponent<Collider> ());
		scene.player.OnTriggerEnter (dead.GetComponent<Collider> ());
		Assert.Equal (followers, chain.followers);
		Assert.False (Playing (9));
	}

	[Fact]
	public void TrapKillsFollowerIntoRagdollPushedAwayAndChainClosesUp () {
		var followers = Gathered (1, 2, 3);
		scene.MovePlayer (new Vector3 (0, 0, 12), 0.1f);
		Host.Run (2);
		var victim = followers [1];
		var bone = victim.modelController.GetComponent<Rigidbody> ();
		// The trap sits one unit to the right, so the x check below expects the ragdoll pushed
		// left by more than a unit.
		scene.trap.transform.position = victim.transform.position + Vector3.right;
		victim.OnTriggerEnter (scene.trap);
		Assert.Equal (new[] { followers [0], followers [2] }, chain.followers);
		Assert.False (victim.animator.enabled);
		Assert.False (bone.isKinematic);
		float x = bone.transform.position.x;
		Host.Run (2);
		Assert.True (bone.transform.position.x < x - 1);
		Assert.InRange (chain.DistanceToNext (followers [2]), 1.8f, 2.1f);
	}

	[Fact]
	public void BigCubeTrapCollisionAndFallKillToo () {
		var followers = Gathered (1, 2, 3);
		followers [0].OnTriggerEnter (scene.bigCube.GetComponent<Collider> ());
		followers [1].OnCollisionEnter (new Collision { collider = scene.trap });
		// Dropping below y 0 is the third cause of death, checked after one step.
		followers [2].transform.position = new Vector3 (0, -3, 3);
		Host.Step ();
		Assert.All (followers, follower => Assert.True (follower.death));
		Assert.Empty (chain.followers);
	}

	[Fact]
	public void PortalEntranceTakesFollowerToExitAndExitTakesNobody () {
		var followers = Gathered (1, 2);
		scene.MovePlayer (new Vector3 (0, 0, 20), 0.1f);
		scene.exit.transform.position = new Vector3 (0, 0, 15);
		followers [0].OnTriggerEnter (scene.entrance.GetComponent<Collider> ());
		followers [1].OnTriggerEnter (scene.exit.GetComponent<Collider> ());
		Host.Step ();
		Assert.Equal (15, followers [0].transform.position.z);
		Assert.True (Playing (12));
		// The teleported follower's next step is within 5 units of the exit, so it keeps walking
		// from there.
		Assert.InRange (Vector3.Distance (chain.GetNextStep (followers [0].myStepPoint), scene.exit.transform.position), 0, 5);
		// Touching the exit moves nobody, so the second follower stays well short of z 15.
		Assert.True (followers [1].transform.position.z < 14);
	}

	void ReachTotem (FollowerController[] followers, FollowerController diesOnTheWay, string points) {
		var totem = Object.Instantiate (scene.generator.totemsPrefabs [0], new Vector3 (0, 0, 6), Quaternion.identity);
		scene.player.OnTriggerEnter (totem.GetComponent<Collider> ());
		Assert.Same (totem, GameController.instance.currentMonolit);
		Assert.All (followers, follower => Assert.True (follower.goToMonolit));
		diesOnTheWay?.Death ();
		Host.Run (4);
		// Followers still alive after four seconds must be dancing at the totem and sent to
		// heaven.
		Assert.All (followers.Where (follower => follower != diesOnTheWay), follower => Assert.True (follower.usingMonolit && follower.goToHeaven));
		// Each arriving follower earns 100 points: two give 200, and one dying on the way leaves
		// 100.
		Assert.Equal (points, scene.bonus.myText.text);
		Assert.Equal (6, scene.bonus.transform.position.z);
	}

	[Fact]
	public void TotemGathersTheChainToDanceThenSendsItToHeavenForPoints () {
		var followers = Gathered (1, 2);
		ReachTotem (followers, null, "200 POINTS");
		Assert.True (followers [0].modelController.GetComponent<Animator> ().GetBool ("GoToHeaven"));
	}

	[Fact]
	public void FollowerDyingOnTheWayToTheTotemIsNotWaitedForAndEarnsNothing () {
		var followers = Gathered (1, 2);
		ReachTotem (followers, followers [1], "100 POINTS");
	}

	[Fact]
	public void BoulderRollsAndKnocksTreeOverOnceFadingAndDestroyingIt () {
		float x = scene.boulder.transform.position.x;
		var tree = Object.Instantiate (scene.generator.obstaclesPrefabs [0], new Vector3 (0, 0, 5), Quaternion.identity);
		var trunk = tree.GetComponentsInChildren<Rigidbody> () [0];
		scene.boulder.OnTriggerEnter (tree.GetComponent<Collider> ());
		Assert.False (trunk.isKinematic);
		Assert.True (Playing (10));
		Host.Run (0.6f);
		// A second hit 0.6 s later must not start sound 10 again, so the tree falls only once.
		scene.boulder.OnTriggerEnter (tree.GetComponent<Collider> ());
		Assert.False (Playing (10));
		Host.Run (0.9f);
		Assert.Equal (new[] { "TransWood (Instance)", "TransGreenLeaf (Instance)", "Stone (Instance)" }, trunk.GetComponent<Renderer> ().materials.Select (material => material.name));
		// At 1.5 s after the hit the trunk uses transparent materials at alpha 0.375; it is gone
		// by 3.1 s.
		Assert.Equal (0.375f, trunk.GetComponent<Renderer> ().material.color.a, 0.02f);
		Host.Run (1.6f);
		Assert.True (tree == null);
		Assert.True (scene.boulder.transform.position.x > x);
		// Dropping the boulder to y -11 must destroy it after one frame.
		scene.boulder.transform.position = new Vector3 (0, -11, 0);
		Host.Step ();
		Assert.True (scene.boulder == null);
	}

	[Fact]
	public void BoulderSoundsOnlyOnHardHitsAndLeavesNonObstaclesAlone () {
		var followers = Followers (5);
		scene.boulder.OnTriggerEnter (followers [0].GetComponent<Collider> ());
		// Magnitudes 12 and about 12.7 are close, and only the second, with an upward part, counts
		// as a hard hit.
		scene.boulder.OnCollisionEnter (new Collision { relativeVelocity = new Vector3 (0, 0, 12) });
		Assert.True (followers [0].GetComponentsInChildren<Rigidbody> ().All (body => body.isKinematic));
		Assert.False (Playing (10) || Playing (5) || Playing (11));
		scene.boulder.OnCollisionEnter (new Collision { relativeVelocity = new Vector3 (0, 9, 9) });
		Assert.True (Playing (5) && Playing (11));
	}

	[Fact]
	public void DropAttackLandsAheadOfTheBigCubeDropsItsMissileThenSounds () {
		var attack = Object.Instantiate (scene.dropAttack);
		Host.Step ();
		Vector3 offset = attack.transform.position - scene.bigCube.transform.position;
		// The attack lands 35 to 70 units ahead of the big cube and between 11 left and 3 right of
		// it.
		Assert.InRange (offset.x, -11, 3);
		Assert.InRange (offset.z, 35, 70);
		Host.Run (1.05f);
		Assert.True (attack.animator.GetBool ("GoAway"));
		// The missile is down at y 0.61 just after 1 s, but its sound waits about another 1.5 s.
		Assert.Equal (0.61f, GameObject.Find ("Missile").transform.position.y);
		Assert.False (Playing (8));
		Host.Run (1.5f);
		Assert.True (Playing (8));
		Assert.True (attack.projector != null);
		Host.Run (3.5f);
		Assert.True (attack.projector == null);
	}

	[Fact]
	public void MegaArrowFadesOutOverASecondThenIsGone () {
		var renderer = scene.arrow.GetComponentsInChildren<Renderer> () [0];
		scene.arrow.EndOfMyLive ();
		Host.Run (0.5f);
		// Half the alpha at 0.5 s and gone by 1.05 s means a one-second fade before destruction.
		Assert.Equal (0.5f, renderer.material.color.a, 0.05f);
		Host.Run (0.55f);
		Assert.True (scene.arrow == null);
	}
}
