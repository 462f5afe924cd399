// Stand-in for the Unity engine: the host's controls (scene 0, frames, input, screen, prefs), which the real engine does itself.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Host
	{
		static Action _scene0;
		internal static bool Building, LevelToLoad;
		internal static int FrameCount;
		internal static double Now;
		internal static readonly List<GameObject> Objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
		internal static readonly List<(Object target, double due)> Doomed = new List<(Object, double)>();
		internal static HashSet<KeyCode> Down = new HashSet<KeyCode>(), Held = new HashSet<KeyCode>();
		static HashSet<KeyCode> _nextDown = new HashSet<KeyCode>(), _nextHeld = new HashSet<KeyCode>();
		internal static Touch[] Touches = new Touch[0];
		static Touch[] _nextTouches = new Touch[0];

		/// <summary>Exceptions thrown by messages and coroutines, printed and kept; the frame goes on.</summary>
		public static readonly List<Exception> Errors = new List<Exception>();
		public static bool QuitCalled { get; internal set; }
		public static bool AdsReady { get; set; } = true;
		public static string FacebookName { get; set; } = "Player";

		/// <summary>Starts afresh: everything is destroyed, time is 0, and the builder makes scene 0 (again on each LoadLevel).</summary>
		public static void LoadScene(Action scene0)
		{
			foreach (var go in Objects.ToList()) go.Kill();
			Coroutines.Clear();
			Doomed.Clear();
			Errors.Clear();
			QuitCalled = LevelToLoad = false;
			Now = FrameCount = 0;
			Time.timeScale = 1;
			_scene0 = scene0;
			Build();
		}

		static void Build()
		{
			Objects.RemoveAll(g => g._dead);
			Behaviours.RemoveAll(b => b._dead);
			Building = true;
			try { _scene0(); }
			finally { Building = false; }
			foreach (var mb in Behaviours.ToList()) mb.TryAwake();
		}

		public static void Frame()
		{
			(Down, _nextDown, Held, _nextHeld) = (_nextDown, new HashSet<KeyCode>(), _nextHeld, new HashSet<KeyCode>());
			(Touches, _nextTouches) = (_nextTouches, new Touch[0]);
			FrameCount++;
			Now += Time.deltaTime;

			foreach (var mb in Behaviours.ToList())
				if (mb._awoken && !mb._started && mb.Live)
				{
					mb._started = true;
					mb.Send("Start");
				}
			var started = Behaviours.Where(mb => mb._started).ToList();
			foreach (var mb in started)
				if (mb.Live) mb.Send("Update");
			foreach (var c in Coroutines.ToList())
				if (c.Due) c.Step();
			foreach (var mb in started)
				if (mb.Live) mb.Send("LateUpdate");

			foreach (var doomed in Doomed.Where(d => d.due <= Now + 1e-6).ToList())
			{
				Doomed.Remove(doomed);
				doomed.target.Kill();
			}
			Coroutines.RemoveAll(c => c.Done || c.Owner._dead);
			if (LevelToLoad)
			{
				LevelToLoad = false;
				foreach (var go in Objects.Where(g => g.transform._parent is null && !g._keep).ToList()) go.Kill();
				Build();
			}
			Objects.RemoveAll(g => g._dead);
			Behaviours.RemoveAll(b => b._dead);
		}

		/// <summary>Makes the object an asset: out of the scene, no messages, only cloned.</summary>
		public static GameObject Prefab(GameObject go)
		{
			foreach (var g in go.Hierarchy())
			{
				g._prefab = true;
				Objects.Remove(g);
				Behaviours.RemoveAll(b => b.gameObject == g);
			}
			return go;
		}

		/// <summary>A key pressed in the next frame; with shift, Left Shift is held with it.</summary>
		public static void Press(KeyCode key, bool shift = false)
		{
			_nextDown.Add(key);
			if (shift) _nextHeld.Add(KeyCode.LeftShift);
		}

		public static void SetTouches(params Touch[] touches) => _nextTouches = touches;

		public static void SetScreen(int width, int height, float dpi)
		{
			Screen.width = width;
			Screen.height = height;
			Screen.dpi = dpi;
		}

		public static void PrefsFile(string path) => PlayerPrefs.Load(path);
		public static void SetReachability(NetworkReachability reachability) => Application.internetReachability = reachability;

		internal static void Fail(Exception e)
		{
			Console.WriteLine(e);
			Errors.Add(e);
		}
	}
}
