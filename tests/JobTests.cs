using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Facebook;
using NUnit.Framework;
using UnityEngine;

/// <summary>One test a job, from scene 0 as the example builds it.</summary>
public class JobTests : Scene
{
	[Test]
	public void LaunchShowsTheSplashThenTheIntroOrTheGame()
	{
		// With neither intro nor tutorial seen, the launch must first show the main menu and then
		// reach the intro by itself.
		Load(retry: false, seenIntro: false, seenTuto: false);
		Assert.That(UI.MainMenu.activeSelf, Is.True);
		Assert.That(Until(() => UI.Intro.activeSelf), Is.True);

		// With the seen flags left to Load's defaults, the menu shows first and the game follows,
		// with neither menu nor intro left up.
		Load(retry: false);
		Assert.That(UI.MainMenu.activeSelf && !UI.InGame.activeSelf, Is.True);
		Assert.That(Until(() => UI.InGame.activeSelf), Is.True);
		Assert.That(UI.MainMenu.activeSelf || UI.Intro.activeSelf, Is.False);
	}

	[Test]
	public void IntroShowsItsImagesInTurnThenRestartsIntoTheTutorial()
	{
		Load(retry: false, seenIntro: false, seenTuto: false);
		Until(() => UI.Intro.activeSelf);
		// The images must appear in the listed order, each hidden until its turn and then shown
		// within three seconds.
		foreach (var image in new[] { UI.IntroImg1, UI.IntroImg2, UI.IntroImg3 })
		{
			Assert.That(image.activeSelf, Is.False);
			Assert.That(Until(() => image.activeSelf, 3), Is.True);
		}
		Assert.That(Until(() => PlayerPrefsManager.HasSeenIntro, 3), Is.True);
		// After the intro is marked seen, a short run must bring the scene back as the tutorial
		// with its first instruction panel.
		Run(0.2f);
		Assert.That(LevelGenerator.IsTutorialScene && UI.LeftInstructions.activeSelf, Is.True);
	}

	[Test]
	public void TutorialIsPlayedWithTheKeysThenTheRealGameStarts()
	{
		Load(seenTuto: false);
		var panels = new[] { UI.LeftInstructions, UI.RightInstructions, UI.SwipeLeftInstructions, UI.SwipeRightInstructions, UI.TutoEndInstructions };
		// Each tuple is a key, the shift flag and the jump count for that phase; the fifth panel
		// has no move and is only waited for. Five plain jumps (2 + 3) and five shifted ones (3 +
		// 2) are made, and the row 0 check below rests on the shifted ones undoing the plain ones.
		var moves = new[] { (KeyCode.LeftArrow, false, 2), (KeyCode.RightArrow, false, 3), (KeyCode.LeftArrow, true, 3), (KeyCode.RightArrow, true, 2) };
		for (int phase = 0; phase < panels.Length; phase++)
		{
			// Each panel must show within a second, and never alongside another of the five.
			Assert.That(Until(() => panels[phase].activeSelf, 1), Is.True, "phase " + phase);
			Assert.That(panels.Count(p => p.activeSelf), Is.EqualTo(1));
			if (phase < moves.Length)
				for (int i = 0; i < moves[phase].Item3; i++) Jump(moves[phase].Item1, moves[phase].Item2);
		}
		Assert.That(At.RowIndex, Is.EqualTo(0));
		Assert.That(Until(() => PlayerPrefsManager.HasSeenTuto, 3), Is.True);
		Run(0.5f);
		// After the tutorial a real level must be built, with more than 20 rows of blocks.
		Assert.That(!LevelGenerator.IsTutorialScene && UI.InGame.activeSelf && Level.Blocks.Count > 20, Is.True);
	}

	[Test]
	public void TutorialCanBeReplayedFromThePauseScreen()
	{
		Load();
		UI.TogglePauseGame();
		UI.GoToTutorial();
		Run(0.5f);
		Assert.That(LevelGenerator.IsTutorialScene && UI.LeftInstructions.activeSelf, Is.True);
		// A replayed tutorial must hold a single target, and one left jump must reach row 1.
		Assert.That(Named("Target(Clone)"), Has.Length.EqualTo(1));
		Jump(KeyCode.LeftArrow);
		Assert.That(At.RowIndex, Is.EqualTo(1));
	}

	[Test]
	public void PlayGeneratesOnePathTileARowAndRemovesOldRows()
	{
		Load(seed: 3);
		var previous = Level.Blocks[0][0];
		// Every row above 0 must hold exactly one path block, each one column left or right of the
		// path block in the row before, starting from block [0][0].
		foreach (var row in Level.Blocks.Where(r => r.Key > 0))
		{
			Assert.That(row.Value.Values.Count(b => b.IsOnPath), Is.EqualTo(1), "row " + row.Key);
			var path = Level.GetPathBlockAtRow(row.Key);
			Assert.That(Math.Abs(path.ColIndex - previous.ColIndex), Is.EqualTo(1));
			previous = path;
		}
		// After 20 steps the lowest row left must be 20 - 14 = 6, and the path must already reach
		// past row 40.
		Walk(20);
		Run(0.2f);
		Assert.That(Level.Blocks.Keys.Min(), Is.EqualTo(20 - 14));
		Assert.That(Level.LastBlockOnPath.RowIndex, Is.GreaterThan(40));

		// Difficulty is raised in the setup callback so that threats appear. None may stand below
		// row 16. A wolf's row is read from its position as z - x, and other threats' rows from
		// their private target row field.
		Load(seed: 3, setup: () => Level.Difficulty = 2);
		Assert.That(All<DeadlyThreat>(), Is.Not.Empty);
		foreach (var threat in All<DeadlyThreat>())
		{
			var p = threat.transform.position;
			var row = threat is DeadlyWolf ? (int)Math.Round(p.z - p.x) : (int)Private(threat, "_targetRowIndex");
			Assert.That(row, Is.GreaterThanOrEqualTo(16));
		}
	}

	[Test]
	public void TouchesMoveThePlayerAndABlockedTileGivesAHopInPlace()
	{
		Load(seenTuto: false);
		// Screen x 100 acts as a left touch and 600 as a right one; a drag from 100 to 300 is a
		// swipe right and from 300 to 100 a swipe left. Traced: left gives (1, -1), the blocked
		// right keeps it, the swipe right returns to (0, 0), and the next four touches end at (2,
		// -2).
		var animator = Player.GetComponent<Animator>();
		Touch(100);
		Assert.That((At.RowIndex, At.ColIndex), Is.EqualTo((1, -1)));
		Assert.That(animator.GetBool("Crouch"), Is.False);
		Touch(600);
		Assert.That((At.RowIndex, At.ColIndex), Is.EqualTo((1, -1)), "the right tile is not walkable");
		Touch(100, endX: 300);
		Assert.That((At.RowIndex, At.ColIndex), Is.EqualTo((0, 0)), "swipe right jumps back right");
		Touch(100);
		Touch(100);
		Touch(600);
		Touch(300, endX: 100);
		Assert.That((At.RowIndex, At.ColIndex), Is.EqualTo((2, -2)), "swipe left jumps back left");

		// A touch at y 1250 must fall in the ignored top area, and a frame with two fingers down
		// must move nothing.
		Touch(600, y: 1250);
		Host.SetTouches(new UnityEngine.Touch { position = new Vector2(100, 500) }, new UnityEngine.Touch { position = new Vector2(600, 500) });
		Host.Frame();
		Assert.That((At.RowIndex, At.ColIndex), Is.EqualTo((2, -2)), "the top tenth and two fingers are ignored");
		// One finger held stationary must make the player crouch instead of moving.
		Host.SetTouches(new UnityEngine.Touch { position = new Vector2(100, 500), phase = TouchPhase.Stationary });
		Host.Frame();
		Assert.That(animator.GetBool("Crouch"), Is.True);
	}

	[Test]
	public void ScoreIsTheRowReachedAndAHigherOneIsSavedAtDeath()
	{
		// With a saved best of 1, two left jumps and a shifted right jump leave the score at 2,
		// and dying must save 2 because it beats 1.
		Load(seenTuto: false, highScore: 1);
		Jump(KeyCode.LeftArrow);
		Jump(KeyCode.LeftArrow);
		Jump(KeyCode.RightArrow, shift: true);
		Assert.That(UI.ScoreText.text, Is.EqualTo("Score 2"));
		Player.Die();
		Assert.That(PlayerPrefsManager.GetHighScore(), Is.EqualTo(2));
	}

	[Test]
	public void HighScoreSignStandsOnThePathAtTheBestRowAndReactsOnce()
	{
		Load(highScore: 12);
		var marked = Level.Blocks.Values.SelectMany(r => r.Values).Where(b => b.IsHighScore).ToList();
		// Exactly one block is marked, at row 12 on the path, and the sign stands within one unit
		// of it; walking 12 rows reaches it and clears the mark.
		Assert.That(marked.Select(b => (b.RowIndex, b.IsOnPath)), Is.EqualTo(new[] { (12, true) }));
		Assert.That(Vector3.Distance(Named("HighScoreSign(Clone)").Single().transform.position, marked[0].transform.position), Is.LessThan(1));
		Walk(12);
		Assert.That(marked[0].IsHighScore, Is.False);

		// A best of 9 must give no sign at all.
		Load(highScore: 9);
		Assert.That(Named("HighScoreSign(Clone)"), Is.Empty);
	}

	[Test]
	public void DeathsShowTheirCauseThenTheGameOverTexts()
	{
		Load(seed: 7);
		// Landing on water must give one splash and no blood. Then the game-over texts must show
		// the row reached and announce a new high score.
		var water = JumpOnto(b => b is WaterLevelBlock);
		Assert.That(Until(() => UI.GameOver.activeSelf, 3), Is.True);
		Assert.That((Named("Splash(Clone)").Length, Named("Blood(Clone)").Length), Is.EqualTo((1, 0)));
		Assert.That(UI.GameOverScore.text, Is.EqualTo("You reached " + water.RowIndex));
		Assert.That(UI.GameOverHighScore.text, Is.EqualTo("New high score!"));

		Load(seed: 7);
		// A wolf trap must kill within a second, with blood and no splash.
		JumpOnto(b => b is WolfTrapLevelBlock);
		Assert.That(Until(() => Player._isDead, 1), Is.True);
		Assert.That((Named("Splash(Clone)").Length, Named("Blood(Clone)").Length), Is.EqualTo((0, 1)));

		// After walking 3 rows and waiting, the player must die within 15 seconds. Reaching 3
		// against a best of 3 is a tie and must not be announced as new.
		Load(highScore: 3);
		Walk(3);
		Assert.That(Until(() => Player._isDead, 15), Is.True, "falls below the screen");
		Until(() => UI.GameOver.activeSelf, 3);
		Assert.That(UI.GameOverHighScore.text, Is.EqualTo("High score is 3"), "a tie is not new");
	}

	[Test]
	public void RetryReloadsStraightIntoTheGame()
	{
		Load();
		Walk(2);
		Player.Die();
		Until(() => UI.GameOver.activeSelf, 3);
		// The UI instance is kept so that the reload shows up as UI becoming a different object.
		var before = UI;
		UI.Retry(false);
		Assert.That(Until(() => UI != before, 3), Is.True);
		Run(0.1f);
		Assert.That(UI.InGame.activeSelf && !UI.MainMenu.activeSelf && !UI.GameOver.activeSelf, Is.True);
		// The reloaded game must open straight in play with the score back at 0.
		Assert.That(UI.ScoreText.text, Is.EqualTo("Score 0"));
	}

	[Test]
	public void RetryWithAnAdWhenOneIsDue()
	{
		Load();
		var ads = Tagged<AdManager>("AdManager");
		// Deaths are counted up to one short of MaxDeathsBetweenAds, so Die makes the next one:
		// with a maximum of 3 the loop adds 2. Retrying with the ad must reset the private count
		// to 0.
		for (int i = 1; i < ads.MaxDeathsBetweenAds; i++) ads.IncrementDeathCount();
		Player.Die();
		Until(() => UI.GameOver.activeSelf, 3);
		Assert.That(UI.RetryWithAdButton.gameObject.activeSelf && !UI.RetryButton.gameObject.activeSelf, Is.True);
		var before = UI;
		UI.Retry(true);
		Assert.That(Until(() => UI != before, 3), Is.True);
		Assert.That(Private(ads, "_numberOfDeathsSinceLastAd"), Is.EqualTo(0));
	}

	[Test]
	public void PauseResumeAndTheBackKeyChain()
	{
		Load();
		UI.TogglePauseGame();
		// Pausing must set the time scale to 0 and show the play sprite, and resuming must give 1
		// and the pause sprite.
		Assert.That((Time.timeScale, UI.PausePanel.activeSelf, UI.PauseButtonImg.sprite), Is.EqualTo((0f, true, UI.PlayImg)));
		UI.TogglePauseGame();
		Assert.That((Time.timeScale, UI.PausePanel.activeSelf, UI.PauseButtonImg.sprite), Is.EqualTo((1f, false, UI.PauseImg)));

		// From the running game, the first Escape pauses, the second opens the quit warning, and
		// the third closes it while the game stays paused.
		foreach (var (paused, warning) in new[] { (true, false), (true, true), (true, false) })
		{
			Host.Press(KeyCode.Escape);
			Host.Frame();
			Assert.That((UI.Paused, UI.QuitGameWarningPanel.activeSelf), Is.EqualTo((paused, warning)));
		}
		UI.QuitGameYes();
		Assert.That(Host.QuitCalled, Is.True);
	}

	[Test]
	public void SoundVolumeCyclesThroughFiveLevels()
	{
		Load();
		// Five presses must give volumes 0, 0.25, 0.5, 0.75 and 1 (level / 4), each with its own
		// sprite.
		foreach (var level in new[] { 0, 1, 2, 3, 4 })
		{
			UI.ChangeSoundLevel();
			Assert.That((AudioListener.volume, UI.VolumeButtonImg.sprite), Is.EqualTo((level / 4f, UI.VolumeImages[level])));
		}
	}

	[Test]
	public void CreditsAndMainMenuShowTheirPanelAloneAndStopTheClimb()
	{
		Load();
		// Each of these menus must show alone among the five panels and leave the game paused.
		var panels = new[] { UI.MainMenu, UI.Credits, UI.GameOver, UI.InGame, UI.BlackOverlay };
		UI.GoToCredits();
		Assert.That(panels.Where(p => p.activeSelf), Is.EqualTo(new[] { UI.Credits }));
		Assert.That(UI.Paused, Is.True);
		UI.GoToMainMenu();
		Assert.That(panels.Where(p => p.activeSelf), Is.EqualTo(new[] { UI.MainMenu }));
		Assert.That(UI.Paused, Is.True);
	}

	[Test]
	public void FacebookLeaderboardShareAndInvite()
	{
		for (int i = 0; i < 11; i++)
		{
			Host.FacebookName = "Friend" + i;
			FB.Login("", r => { });
			FB.API("/me/scores", HttpMethod.POST, r => { }, new Dictionary<string, string> { ["score"] = (100 + i).ToString() });
		}
		FB.Logout();
		Host.FacebookName = "Me";
		Load(highScore: 30);
		UI.SeeFacebookLeaderBoards();
		Assert.That(FB.IsLoggedIn && UI.FBLeaderboardsPanel.gameObject.activeSelf, Is.True);
		// The board must list ten of the twelve scores, best first, so Friend10 with 110 leads,
		// and the player's posted score must be 30.
		var names = UI.LeaderboardsNames.text.Split('\n', StringSplitOptions.RemoveEmptyEntries);
		Assert.That((names.Length, names[0], UI.LeaderboardsScores.text.Split('\n')[0]), Is.EqualTo((10, "1. Friend10", "110")));
		Assert.That(MyScore(), Is.EqualTo("30"));
		UI.LeaveLeaderboards();
		Assert.That(UI.FBLeaderboardsPanel.gameObject.activeSelf, Is.False);

		FB.Logout();
		// Logging in again with a local best of 20 must leave the posted 30 unchanged.
		Load(highScore: 20);
		UI.SeeFacebookLeaderBoards();
		Assert.That(MyScore(), Is.EqualTo("30"), "a lower local best is not posted");

		// With no network, each of the three Facebook buttons must show the error panel instead of
		// the board, and the panel must close again.
		Host.SetReachability(NetworkReachability.NotReachable);
		foreach (var button in new Action[] { UI.SeeFacebookLeaderBoards, UI.ShareFacebook, UI.InviteFacebookFriends })
		{
			UI.LeaveLeaderboards();
			button();
			Assert.That(UI.ErrorMsgPanel.activeSelf && !UI.FBLeaderboardsPanel.gameObject.activeSelf, Is.True);
			UI.ShowErrorNoConnection(false);
			Assert.That(UI.ErrorMsgPanel.activeSelf, Is.False);
		}
	}

	/// <summary>
	/// Reads the logged-in account's score with a GET and takes the digits after "score": in the
	/// reply. The callback must run before FB.API returns, since text is read right after.
	/// </summary>
	static string MyScore()
	{
		string text = null;
		FB.API("/me/scores", HttpMethod.GET, r => text = r.Text);
		return System.Text.RegularExpressions.Regex.Match(text, "\"score\":(\\d+)").Groups[1].Value;
	}

	[Test]
	public void OneMusicPlayerPlaysAcrossReloads()
	{
		Load();
		// The music must keep playing through a reload into the tutorial, with only one
		// MusicManager-tagged object left.
		Assert.That(Tagged<AudioSource>("MusicManager").isPlaying, Is.True);
		var before = UI;
		UI.GoToTutorial();
		Until(() => UI != before, 1);
		Run(0.2f);
		Assert.That(GameObject.FindGameObjectsWithTag("MusicManager"), Has.Length.EqualTo(1));
		Assert.That(Tagged<AudioSource>("MusicManager").isPlaying, Is.True);
	}

	[Test]
	public void AmbientCloudsTargetEffectsAndItems()
	{
		Load(seenTuto: false);
		// Over 0.9 seconds the target must shrink below 0.9 in x scale, and the first object named
		// Cloud must move and change its alpha.
		var cloud = Named("Cloud")[0];
		var (place, alpha) = (cloud.transform.position, cloud.GetComponent<SpriteRenderer>().color.a);
		var target = Named("Target(Clone)").Single().transform;
		Run(0.9f);
		Assert.That(target.localScale.x, Is.LessThan(0.9f));
		Assert.That(Vector3.Distance(cloud.transform.position, place), Is.GreaterThan(0));
		Assert.That(cloud.GetComponent<SpriteRenderer>().color.a, Is.Not.EqualTo(alpha));

		// A jump must leave exactly one dust effect, gone 0.6 seconds later.
		Jump(KeyCode.LeftArrow);
		Assert.That(Named("JumpDust(Clone)"), Has.Length.EqualTo(1));
		Run(0.6f);
		Assert.That(Named("JumpDust(Clone)"), Is.Empty);

		// Across all randomized item groups, at least one item must be hidden and at least one
		// shown.
		var items = All<RandomizeVisibilityOfItems>().SelectMany(r => r.Items).ToList();
		Assert.That(items.Count(i => !i.gameObject.activeSelf), Is.InRange(1, items.Count - 1));
	}
}
