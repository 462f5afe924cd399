using System;
using System.Linq;
using System.Reflection;
using NUnit.Framework;
using UnityEngine;

/// <summary>Loads scene 0 from the example's builder and runs its frames; no test may leave an error behind.</summary>
public abstract class Scene
{
	protected static UIManager UI => Tagged<UIManager>("GameController");
	protected static MovePlayer Player => Tagged<MovePlayer>("Player");
	protected static LevelGenerator Level => Tagged<LevelGenerator>("Generator");
	protected static LevelBlock At => Player.CurrentBlock;
	protected static T Tagged<T>(string tag) => GameObject.FindGameObjectWithTag(tag).GetComponent<T>();
	protected static GameObject[] Named(string name) => Host.Objects.Where(g => !g._dead && g.name == name).ToArray();
	protected static T[] All<T>() => Host.Objects.Where(g => !g._dead).Select(g => g.GetComponent<T>()).Where(c => c != null).ToArray();

	/// <summary>A retry goes straight into the game; a launch shows the splash first. Setup runs before the first frame.</summary>
	protected static void Load(bool retry = true, bool seenIntro = true, bool seenTuto = true, int highScore = 0, int seed = 1, Action setup = null)
	{
		PlayerPrefs.DeleteAll();
		PlayerPrefsManager.HasSeenIntro = seenIntro;
		PlayerPrefsManager.HasSeenTuto = seenTuto;
		PlayerPrefsManager.SaveHighScore(highScore);
		SetStatic(typeof(UIManager), "_isRetry", retry);
		SetStatic(typeof(AdManager), "_numberOfDeathsSinceLastAd", 0);
		SetStatic(typeof(AdManager), "_lastAdShowTime", 0f);
		Host.AdsReady = true;
		Host.SetReachability(NetworkReachability.ReachableViaLocalAreaNetwork);
		Host.SetScreen(720, 1280, 0);
		UnityEngine.Random.InitState(seed);
		Host.LoadScene(Scene0.Build);
		setup?.Invoke();
		Run(0.1f);
	}

	protected static object Private(object target, string field)
		=> target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).GetValue(target);
	static void SetStatic(Type type, string field, object value) => type.GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);

	protected static void Run(float seconds)
	{
		for (int i = 0; i < seconds * 60; i++) Host.Frame();
	}

	protected static bool Until(Func<bool> done, float seconds = 10)
	{
		for (int i = 0; i < seconds * 60 && !done(); i++) Host.Frame();
		return done();
	}

	/// <summary>Presses the key and waits until the player stands on a block again.</summary>
	protected static void Jump(KeyCode key, bool shift = false)
	{
		Host.Press(key, shift);
		Land();
	}

	static void Land()
	{
		Host.Frame();
		Until(() => At != null, 2);
		Host.Frame();
	}

	protected static void Step(LevelBlock to) => Jump(to.ColIndex < At.ColIndex ? KeyCode.LeftArrow : KeyCode.RightArrow);

	protected static void Walk(int rows)
	{
		for (int i = 0; i < rows; i++) Step(Level.GetPathBlockAtRow(At.RowIndex + 1));
	}

	/// <summary>Follows the path until a tile beside the next step fits, then jumps onto it.</summary>
	protected static LevelBlock JumpOnto(Func<LevelBlock, bool> fits)
	{
		for (int i = 0; i < 30; i++)
		{
			var next = new[] { -1, 1 }.Select(side => Level.GetBlockAtIndex(At.RowIndex + 1, At.ColIndex + side)).FirstOrDefault(b => b != null && fits(b));
			if (next != null)
			{
				Step(next);
				return next;
			}
			Walk(1);
		}
		return null;
	}

	/// <summary>A finger down, then up where it ends.</summary>
	protected static void Touch(float x, float y = 500, float endX = float.NaN)
	{
		Host.SetTouches(new UnityEngine.Touch { position = new Vector2(x, y), phase = TouchPhase.Began });
		Host.Frame();
		Host.SetTouches(new UnityEngine.Touch { position = new Vector2(float.IsNaN(endX) ? x : endX, y), phase = TouchPhase.Ended });
		Land();
	}

	[TearDown]
	public void NoErrors()
	{
		var errors = Host.Errors.ToList();
		Host.Errors.Clear();
		Assert.That(errors, Is.Empty);
	}
}
