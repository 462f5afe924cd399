/*
 * Exercises gameplay rules on a scene built through the Scene base class, stepping time at 60
 * frames per second through Run, Until and Host.Frame. Most tests call Load first, which resets
 * prefs, ad counters and the random seed, so block positions and timings repeat between runs. Each
 * test places prefabs or threats, advances frames, then checks block types, player death or ad
 * decisions. The base class's teardown fails any test that logged an error.
 */
using System.Collections.Generic;
using System.Linq;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>The rules the jobs rest on: traps, threats, the generator's queries, prefs and ads.</summary>
public class RuleTests : Scene
{
	/// <summary>
	/// Spawns a copy at the fixed point (50, 0, 50) with no rotation and keeps the prefab's type,
	/// so block-specific members stay reachable without casts.
	/// </summary>
	static T Place<T>(T prefab) where T : Object => Object.Instantiate(prefab, new Vector3(50, 0, 50), Quaternion.identity);

	[Test]
	public void TrapsTurnDeadlyOnTheirOwnTerms()
	{
		Load();
		var collapsing = Place(Level.CollapsingBlocks[0]);
		Run(0.1f);
		// After this call the block is still walkable 0.9 s (54 frames) later and deadly by 1.1 s
		// (66 frames), so the collapse falls between the two.
		collapsing.WalkOn();
		Run(0.9f);
		Assert.That(collapsing.BlockType, Is.EqualTo(BlockType.Walkable));
		Run(0.2f);
		Assert.That(collapsing.BlockType, Is.EqualTo(BlockType.Deadly));

		var rotating = Place(Level.RotatingBlocks[0]);
		var spikes = (SpikeTrapLevelBlock)Place(Level.DeadlyBlocks.First(b => b is SpikeTrapLevelBlock));
		var turns = new List<BlockType>();
		var spikeStates = new HashSet<BlockType>();
		// 360 frames, which is six seconds of play.
		for (int frame = 0; frame < 6 * 60; frame++)
		{
			Host.Frame();
			// Logs each change of the rotating block's type, treating Walkable as the starting
			// state, so the first entry is its first switch away from walkable.
			if (turns.Count == 0 ? rotating.BlockType != BlockType.Walkable : rotating.BlockType != turns.Last()) turns.Add(rotating.BlockType);
			spikeStates.Add(spikes.BlockType);
			if (spikes.BlockType == BlockType.Walkable)
				Assert.That(spikes.Spikes.position.y, Is.LessThanOrEqualTo(-0.29f), "walkable only while the spikes are down");
		}
		Assert.That(turns.Take(3), Is.EqualTo(new[] { BlockType.Deadly, BlockType.Walkable, BlockType.Deadly }));
		Assert.That(spikeStates, Is.EquivalentTo(new[] { BlockType.Walkable, BlockType.Deadly }));
	}

	[Test]
	public void WolfMakesItsTileDeadlyAndKillsOnContact()
	{
		Load(seed: 5);
		Walk(2);
		DeadlyWolf wolf = null;
		// Tries rows from 4 upward until a wolf accepts a path block. The loop has no upper bound,
		// so it depends on seed 5 yielding such a row.
		for (int row = 4; wolf == null; row++)
		{
			var candidate = Object.Instantiate(Level.Wolf);
			if (candidate.Initialize(Level.GetPathBlockAtRow(row))) wolf = candidate;
		}
		// Maps world position back to grid indices with row = z - x and column = z + x, rounded.
		// For example, x = 0.5 and z = 2.5 give row 2, column 3.
		LevelBlock Under() => Level.GetBlockAtIndex((int)System.Math.Round(wolf.transform.position.z - wolf.transform.position.x), (int)System.Math.Round(wolf.transform.position.z + wolf.transform.position.x));
		Assert.That(Until(() => Under()?.BlockType == BlockType.Deadly, 3), Is.True);
		Player.transform.position = wolf.transform.position;
		Assert.That(Until(() => Player._isDead, 0.1f), Is.True);
	}

	[Test]
	public void ThreatsThatCannotBePlacedRemoveThemselves()
	{
		Load(seenTuto: false);
		var bird = Object.Instantiate(Level.Bird);
		Assert.That(bird.Initialize(Level.GetPathBlockAtRow(1)), Is.False, "the row's ends are 2 columns apart");
		var wolf = Object.Instantiate(Level.Wolf);
		Assert.That(wolf.Initialize(Level.GetPathBlockAtRow(0)), Is.False, "no walkable diamond");
		var lone = Level.GetPathBlockAtRow(0);
		// Leaves only row 0 holding the lone block at column 0, so the hunter has no other tile to
		// use.
		Level.Blocks.Clear();
		Level.Blocks[0] = new Dictionary<int, LevelBlock> { [0] = lone };
		var hunter = Object.Instantiate(Level.Hunter);
		Assert.That(hunter.Initialize(lone), Is.False, "no corner off the path");
		// Objects removed during Initialize compare equal to null only after a frame, so this
		// frame must run before the check.
		Host.Frame();
		Assert.That(bird == null && wolf == null && hunter == null, Is.True);
	}

	[Test]
	public void BirdAndHunterRaysKillThePlayerTheyHit()
	{
		Load();
		Camera.main.GetComponent<MoveUpwards>().enabled = false;
		// Walks at most 20 rows, until the current row's ends are at least 3 columns apart.
		for (int i = 0; i < 20 && Level.GetLastBlockAtRow(At.RowIndex).ColIndex - Level.GetFirstBlockAtRow(At.RowIndex).ColIndex < 3; i++) Walk(1);
		Assert.That(Object.Instantiate(Level.Bird).Initialize(At), Is.True);
		Assert.That(Until(() => Player._isDead, 10), Is.True);

		Load();
		Camera.main.GetComponent<MoveUpwards>().enabled = false;
		Walk(4);
		var hunter = Object.Instantiate(Level.Hunter);
		Assert.That(hunter.Initialize(At), Is.True);
		// Puts the player 0.2 below the far end of the hunter's drawn ray.
		Player.transform.position = hunter.GetComponent<LineRenderer>().GetPosition(1) + Vector3.down * 0.2f;
		Assert.That(Until(() => Player._isDead, 0.1f), Is.True);
	}

	[Test]
	public void GeneratorQueriesOnTheTutorialLayout()
	{
		Load(seenTuto: false);
		Assert.That((Level.GetFirstBlockAtRow(1).ColIndex, Level.GetLastBlockAtRow(1).ColIndex), Is.EqualTo((-1, 1)));
		Assert.That(Level.GetFirstBlockAtRow(99) == null && Level.GetLastBlockAtRow(99) == null, Is.True);
		// Radius 1 around (2, -2) yields the block itself and three neighbours.
		var around = Level.GetBlocksInRadius(Level.GetBlockAtIndex(2, -2), 1).Select(b => (b.RowIndex, b.ColIndex));
		Assert.That(around, Is.EquivalentTo(new[] { (1, -1), (2, -2), (3, -1), (3, -3) }));
	}

	[Test]
	public void PlayerPrefsDefaultsHighScoreAndVolume()
	{
		PlayerPrefs.DeleteAll();
		Assert.That((PlayerPrefsManager.GetHighScore(), PlayerPrefsManager.HasSeenIntro, PlayerPrefsManager.HasSeenTuto, PlayerPrefsManager.GetSoundVolume()), Is.EqualTo((0, false, false, 4)));
		PlayerPrefsManager.SaveHighScore(5);
		// A lower score does not replace the stored 5.
		PlayerPrefsManager.SaveHighScore(3);
		Assert.That(PlayerPrefsManager.GetHighScore(), Is.EqualTo(5));
		// Toggling from the default of 4 gives 0.
		PlayerPrefsManager.ToggleSoundVolume();
		Assert.That(PlayerPrefsManager.GetSoundVolume(), Is.EqualTo(0));
	}

	[Test]
	public void AdsNeedEnoughDeathsTheIntervalAndAReadyService()
	{
		Load();
		var ads = Tagged<AdManager>("AdManager");
		ads.MinIntervalBetweenAds = 1;
		// After Load's 0.1 s and this 1 s, about 1.1 s have passed since the reset ad time of 0,
		// which is more than the 1 s interval.
		Run(1);
		ads.IncrementDeathCount();
		ads.IncrementDeathCount();
		Assert.That(ads.ShouldShowAd(), Is.False, "under the minimum deaths");
		// The third death is the first one that allows an ad.
		ads.IncrementDeathCount();
		Assert.That(ads.ShouldShowAd(), Is.True);
		Host.AdsReady = false;
		// The call short-circuits, so ShowFullScreenAd runs only if ShouldShowAd already returned
		// false.
		Assert.That(ads.ShouldShowAd() || ads.ShowFullScreenAd(r => { }), Is.False, "not ready");
		Host.AdsReady = true;
		var result = ShowResult.Failed;
		Assert.That(ads.ShowFullScreenAd(r => result = r), Is.True);
		Assert.That(result, Is.EqualTo(ShowResult.Finished));
		for (int i = 0; i < 3; i++) ads.IncrementDeathCount();
		Assert.That(ads.ShouldShowAd(), Is.False, "before the interval since the last ad");
		// 1.1 s more clears the 1 s interval since the ad just shown.
		Run(1.1f);
		Assert.That(ads.ShouldShowAd(), Is.True);
	}
}
