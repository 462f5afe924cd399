// Stand-in for the Unity engine: Time, Input, Screen, Application, PlayerPrefs, Physics, Debug and the attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		public static float time => (float)Host.Now;
		public static float timeScale { get; set; } = 1;
		/// <summary>
		/// A fixed step of timeScale over the target frame rate, which is 60 when unset, so a frame
		/// at timeScale 1 lasts 1/60 s. Unity measures the real time between frames instead.
		/// </summary>
		public static float deltaTime => timeScale / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60);
	}

	public enum KeyCode { LeftArrow, RightArrow, LeftShift, Escape }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		public static bool GetKeyDown(KeyCode key) => Host.Down.Contains(key);
		public static bool GetKey(KeyCode key) => Host.Held.Contains(key) || Host.Down.Contains(key);
		public static int touchCount => Host.Touches.Length;
		public static Touch[] touches => Host.Touches;
	}

	public static class Screen
	{
		public static int width { get; internal set; } = 720;
		public static int height { get; internal set; } = 1280;
		public static float dpi { get; internal set; }
	}

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		public static int targetFrameRate { get; set; }
		public static NetworkReachability internetReachability { get; internal set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		/// <summary>Done at the end of the frame.</summary>
		public static void LoadLevel(int index) => Host.LevelToLoad = true;

		public static void Quit()
		{
			PlayerPrefs.Save();
			Host.QuitCalled = true;
		}
	}

	/// <summary>Ints by key, read from and written to the file the host names.</summary>
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, int> _values = new Dictionary<string, int>();
		internal static string File;

		internal static void Load(string file)
		{
			File = file;
			_values.Clear();
			if (System.IO.File.Exists(file))
				foreach (var line in System.IO.File.ReadAllLines(file).Select(l => l.Split('=')).Where(p => p.Length == 2))
					_values[line[0]] = int.Parse(line[1]);
		}

		public static bool HasKey(string key) => _values.ContainsKey(key);
		public static int GetInt(string key) => _values.TryGetValue(key, out var value) ? value : 0;
		public static void SetInt(string key, int value) => _values[key] = value;
		public static void DeleteAll() => _values.Clear();

		public static void Save()
		{
			if (File != null)
				System.IO.File.WriteAllLines(File, _values.Select(p => p.Key + "=" + p.Value));
		}
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Vector3 point { get; internal set; }
		public float distance { get; internal set; }
	}

	public static class Physics
	{
		/// <summary>The nearest box within the distance, skipping boxes that hold the origin.</summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity)
		{
			hitInfo = default;
			var d = direction.normalized;
			// Only enabled BoxColliders on active objects are tested, and there is no layer mask,
			// unlike Unity's layer-filtered raycast.
			foreach (var box in Host.Objects.Where(g => !g._dead && g.activeInHierarchy).SelectMany(g => g._components).OfType<BoxCollider>().Where(b => b.enabled))
			{
				var min = box.transform.position + box.center - box.size * 0.5f;
				var max = min + box.size;
				float near = 0, far = float.PositiveInfinity;
				bool inside = true, miss = false;
				for (int i = 0; i < 3 && !miss; i++)
				{
					float o = At(origin, i), lo = At(min, i), hi = At(max, i), step = At(d, i);
					inside &= o >= lo && o <= hi;
					if (Math.Abs(step) < 1e-9) { miss = o < lo || o > hi; continue; }
					float t1 = (lo - o) / step, t2 = (hi - o) / step;
					near = Math.Max(near, Math.Min(t1, t2));
					far = Math.Min(far, Math.Max(t1, t2));
					miss = near > far;
				}
				if (miss || inside || near > maxDistance || (hitInfo.collider != null && near >= hitInfo.distance)) continue;
				hitInfo = new RaycastHit { collider = box, point = origin + d * near, distance = near };
			}
			return hitInfo.collider != null;
		}

		static float At(Vector3 v, int i) => i == 0 ? v.x : i == 1 ? v.y : v.z;
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		internal readonly Type Type;
		public RequireComponent(Type requiredComponent) => Type = requiredComponent;
	}

	public sealed class HeaderAttribute : Attribute
	{
		public HeaderAttribute(string header) { }
	}

	public sealed class HideInInspector : Attribute { }
}
