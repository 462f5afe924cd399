// Scene 0 built in code, as the engine would load it: the objects, prefabs, tags and inspector values the scripts look up.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// Build is the action handed to Host.LoadScene, which runs it again on every level load. Each run
/// makes a fresh player, camera, generator, UI and managers, then turns the collected assets into
/// prefabs.
/// </summary>
public static class Scene0
{
	/// <summary>UI objects under their parents; each is named after the UIManager field it fills.</summary>
	static readonly string[] Layout =
	{
		"Canvas: BlackOverlay MainMenu Credits Intro GameOver InGame LeftInstructions RightInstructions SwipeLeftInstructions SwipeRightInstructions TutoEndInstructions PausePanel FBLeaderboardsPanel QuitGameWarningPanel ErrorMsgPanel",
		"MainMenu: MainTitle FBInviteButton FBLeaderboardsButton",
		"Intro: IntroImg1 IntroImg2 IntroImg3",
		"GameOver: GameOverImg GameOverTitle GameOverSubtitle GameOverScore GameOverHighScore RetryButton RetryWithAdButton GameOverFBShareButton GameOverFBLeaderboardButton",
		"InGame: ScoreText HighScoreText PauseButtonImg",
		"SwipeLeftInstructions: SwipeLeftHand",
		"SwipeRightInstructions: SwipeRightHand",
		"PausePanel: VolumeButtonImg QuitButton",
		"FBLeaderboardsPanel: LeaderboardsNames LeaderboardsScores",
	};

	/// <summary>
	/// Holds the assets made during the current Build; it is reset at the start of each Build so a
	/// rebuild registers only its own.
	/// </summary>
	static List<GameObject> _prefabs;

	public static void Build()
	{
		_prefabs = new List<GameObject>();

		var player = new GameObject("Player") { tag = "Player" };
		var move = player.AddComponent<MovePlayer>();
		// Block tiles have their top at their position, so this offset stands the player 0.1 above
		// a tile.
		move._positionOffset = new Vector3(0, 0.1f, 0);
		move.JumpSpeed = 8;
		Child(player, "Model").AddComponent<Renderer>();
		Child(player, "Shadow").AddComponent<Projector>();
		Box(player, new Vector3(0, 0.25f, 0), new Vector3(0.5f, 0.5f, 0.5f));
		move.BloodPrefab = Effect("Blood", 2);
		move.WaterPrefab = Effect("Splash", 2);
		move.JumpParticlePrefab = Effect("JumpDust", 0.5f);
		move.Jump = Clip("Jump", 0.3f);
		move.Splash = Clip("Splash", 1);
		move.Death = Clip("Death", 1);
		player.transform.position = move._positionOffset;

		// Turned 30 degrees down and -45 around y: a row forward goes up the screen, a left step left.
		var camera = new GameObject("Main Camera") { tag = "MainCamera" };
		camera.AddComponent<Camera>().orthographicSize = 5;
		camera.transform.rotation = Quaternion.Euler(30, -45, 0);
		// Backs the camera 30 units along its view and 2 along its own up, so the player shows 2
		// units below the screen centre. With orthographicSize 5 on a 1280-pixel-high screen that
		// is 128 pixels a unit, or 256 pixels down.
		camera.transform.position = player.transform.position - camera.transform.forward * 30 + camera.transform.rotation * Vector3.up * 2;
		camera.AddComponent<BlurOptimized>();
		var climb = camera.AddComponent<MoveUpwards>();
		climb.Speed = 0.8f;
		climb.SpeedStep = 0.05f;
		climb.MaxSpeed = 1.2f;
		climb.ObjectToFollowOnX = player.transform;
		climb.RedOverlay = Child(camera, "RedOverlay").AddComponent<SpriteRenderer>();
		climb.RedOverlay.color = new Color(1, 0, 0, 0);
		// Opacity is 1 at time 0 and falls to 0 at 0.5, where it holds.
		climb.OverlayOpacity = new AnimationCurve(new Keyframe(0, 1), new Keyframe(0.5f, 0));

		var level = new GameObject("Generator") { tag = "Generator" }.AddComponent<LevelGenerator>();
		var highScoreSound = Clip("HighScoreBeaten", 1);
		var grass = Block<LevelBlock>("Grass", highScoreSound);
		// Tree, Rock and Bush are made as children of the grass tile, so Host.Prefab at the end
		// marks them along with it.
		grass.gameObject.AddComponent<RandomizeVisibilityOfItems>().Items = new[] { "Tree", "Rock", "Bush" }.Select(n => Child(grass.gameObject, n).transform).ToArray();
		level.WalkableBlocks = new[] { grass };
		var rotating = Block<RotatingLevelBlock>("Rotating", highScoreSound);
		rotating.smooth = 6;
		level.RotatingBlocks = new LevelBlock[] { rotating };
		var collapsing = Block<CollapsingLevelBlock>("Collapsing", highScoreSound);
		collapsing.dustPrefab = Effect("Dust", 1).gameObject.AddComponent<ParticleSystem>();
		level.CollapsingBlocks = new LevelBlock[] { collapsing };
		level.NonWalkableBlocks = new[] { Block<LevelBlock>("Stone", highScoreSound) };
		var spikes = Block<SpikeTrapLevelBlock>("SpikeTrap", highScoreSound);
		spikes.Spikes = Child(spikes.gameObject, "Spikes").transform;
		spikes.spikeMoveSpeed = 1;
		var wolfTrap = Block<WolfTrapLevelBlock>("WolfTrap", highScoreSound);
		Child(wolfTrap.gameObject, "Jaws").AddComponent<Animator>();
		level.DeadlyBlocks = new LevelBlock[] { Block<WaterLevelBlock>("Water", highScoreSound), spikes, wolfTrap };

		// Bird, wolf and hunter are assets too, so they become prefabs at the end and get no
		// messages of their own.
		var bird = Asset("Bird").AddComponent<DeadlyBird>();
		bird.Speed = 3;
		bird.gameObject.AddComponent<AudioSource>();
		Child(bird.gameObject, "Wings").AddComponent<Animator>();
		Child(bird.gameObject, "Shadow").AddComponent<Projector>();
		level.Bird = bird;
		level.Wolf = Asset("Wolf").AddComponent<DeadlyWolf>();
		level.Wolf.gameObject.AddComponent<Animator>();
		level.Wolf.gameObject.AddComponent<AudioSource>();
		level.Hunter = Asset("Hunter").AddComponent<DeadlyHunter>();
		level.Hunter.Speed = 2;
		level.Hunter.gameObject.AddComponent<AudioSource>();
		level.CascadePrefab = Asset("Cascade").transform;
		level.HighScoreSignPrefab = Asset("HighScoreSign").transform;

		var ui = new GameObject("GameController") { tag = "GameController" }.AddComponent<UIManager>();
		// Canvas is made first because each Layout line hangs its names under a parent that
		// already exists: the Canvas line makes MainMenu before the MainMenu line uses it. A line
		// placed ahead of its parent's line would fail the lookup.
		var made = new Dictionary<string, GameObject> { ["Canvas"] = new GameObject("Canvas", typeof(RectTransform)) };
		foreach (var line in Layout.Select(l => l.Split(':')))
			foreach (var name in line[1].Split(' ', System.StringSplitOptions.RemoveEmptyEntries))
			{
				made[name] = new GameObject(name, typeof(RectTransform));
				made[name].transform.parent = made[line[0]].transform;
			}
		// Each public UIManager field named like a made object is filled according to its type. A
		// GameObject field gets the object, Text and Image fields get a new component of that
		// type, and any other field gets the transform. Fields with no matching name are left as
		// they are.
		foreach (var field in typeof(UIManager).GetFields().Where(f => made.ContainsKey(f.Name)))
		{
			var go = made[field.Name];
			field.SetValue(ui, field.FieldType == typeof(GameObject) ? go
				: field.FieldType == typeof(Text) ? go.AddComponent<Text>()
				: field.FieldType == typeof(Image) ? go.AddComponent<Image>()
				: (object)go.transform);
		}
		// The black overlay starts fully opaque and stays active, unlike the panels hidden below.
		made["BlackOverlay"].AddComponent<Image>().color = new Color(0, 0, 0, 1);
		// Splitting the Canvas line gives "Canvas:", "BlackOverlay", "MainMenu" and so on. Skip(2)
		// passes over the first two, so every panel from MainMenu on starts hidden.
		foreach (var name in Layout[0].Split(' ').Skip(2))
			made[name].SetActive(false);
		ui.TargetPrefab = Asset("Target");
		ui.TargetPrefab.AddComponent<TargetBlock>();
		ui.PauseImg = new Sprite { name = "Pause" };
		ui.PlayImg = new Sprite { name = "Play" };
		ui.VolumeImages = Enumerable.Range(0, 5).Select(i => new Sprite { name = "Volume" + i }).ToArray();

		new GameObject("AdManager") { tag = "AdManager" }.AddComponent<AdManager>();
		new GameObject("FacebookManager") { tag = "FacebookManager" }.AddComponent<FacebookManager>();
		var music = new GameObject("MusicManager") { tag = "MusicManager" }.AddComponent<MusicManager>();
		music.Musics = new[] { Clip("Meadow", 95), Clip("Chase", 120), Clip("Dusk", 140) };

		for (int i = 0; i < 3; i++)
		{
			var cloud = new GameObject("Cloud");
			// The three clouds, for i = 0, 1 and 2, sit at (-4, 6, 0), (0, 7, 3) and (4, 8, 6).
			cloud.transform.position = new Vector3(i * 4 - 4, 6 + i, i * 3);
			cloud.AddComponent<SpriteRenderer>();
			var drift = cloud.AddComponent<CloudsVariation>();
			drift.changeAlphaSpeed = 0.05f;
			drift.changePositionSpeed = 0.02f;
		}

		// Done last, once every asset has been wired. Host.Prefab takes each asset and its
		// children out of the scene lists, so the assets get no messages while the player, camera
		// and UI run.
		foreach (var prefab in _prefabs)
			Host.Prefab(prefab);
	}

	/// <summary>
	/// Registers the new object to become a prefab at the end of Build; it works only inside Build,
	/// where _prefabs is set.
	/// </summary>
	static GameObject Asset(string name)
	{
		var go = new GameObject(name);
		_prefabs.Add(go);
		return go;
	}

	static GameObject Child(GameObject parent, string name)
	{
		var go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	static void Box(GameObject go, Vector3 center, Vector3 size)
	{
		var box = go.AddComponent<BoxCollider>();
		box.center = center;
		box.size = size;
	}

	/// <summary>A tile whose top is at its position.</summary>
	static T Block<T>(string name, AudioClip highScoreSound) where T : LevelBlock
	{
		var go = Asset(name);
		var block = go.AddComponent<T>();
		block.HighScoreBeatenSound = highScoreSound;
		go.AddComponent<AudioSource>();
		// A centre of -0.25 and a height of 0.5 make the box span y -0.5 to 0, which puts the
		// tile's top at its position.
		Box(go, new Vector3(0, -0.25f, 0), new Vector3(1, 0.5f, 1));
		return block;
	}

	static Transform Effect(string name, float lifeTime)
	{
		var go = Asset(name);
		go.AddComponent<LifeTime>().lifeTime = lifeTime;
		return go.transform;
	}

	/// <summary>
	/// Mono at 44100 samples a second, with the sample count truncated: 0.3 s gives 13230 samples,
	/// which AudioClip.Create turns back into a length of 0.3 s.
	/// </summary>
	static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
}
