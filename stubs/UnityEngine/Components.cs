// Stand-in for the Unity engine: Camera, audio, Animator, Projector, renderers, colliders, particles and sprites.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>Orthographic; no rendering.</summary>
	public class Camera : Behaviour
	{
		public float orthographicSize = 5;

		public static Camera main => GameObject.FindGameObjectsWithTag("MainCamera")
			.Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

		public Rect pixelRect => new Rect(0, 0, Screen.width, Screen.height);

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			var v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			var pixelsPerUnit = Screen.height / 2f / orthographicSize;
			return new Vector3(Screen.width / 2f + v.x * pixelsPerUnit, Screen.height / 2f + v.y * pixelsPerUnit, v.z);
		}
	}

	public class AudioClip : Object
	{
		public float length { get; private set; }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
			=> new AudioClip { name = name, length = (float)lengthSamples / frequency };
	}

	/// <summary>Plays nothing; isPlaying stays true for the clip's length of scaled time.</summary>
	public class AudioSource : Behaviour
	{
		double _playingUntil;
		public AudioClip clip { get; set; }
		public bool isPlaying => Host.Now < _playingUntil;

		public void Play()
		{
			if (clip != null) _playingUntil = Host.Now + clip.length;
		}

		public void PlayOneShot(AudioClip clip) { }
	}

	public static class AudioListener
	{
		public static float volume { get; set; } = 1;
	}

	/// <summary>Keeps the parameters it is given as state.</summary>
	public class Animator : Behaviour
	{
		Dictionary<string, bool> _parameters = new Dictionary<string, bool>();
		/// <summary>
		/// A trigger stays set here until ResetTrigger clears it. In Unity, a transition that uses
		/// the trigger clears it, and this stub plays no animation.
		/// </summary>
		public void SetTrigger(string name) => _parameters[name] = true;
		public void ResetTrigger(string name) => _parameters[name] = false;
		public void SetBool(string name, bool value) => _parameters[name] = value;
		public bool GetBool(string name) => _parameters.TryGetValue(name, out var value) && value;
		internal override void Cloned(Dictionary<Object, Object> map) => _parameters = new Dictionary<string, bool>(_parameters);
	}

	public class Projector : Behaviour
	{
		public float aspectRatio { get; set; } = 1;
	}

	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class SpriteRenderer : Renderer
	{
		public Color color { get; set; } = new Color(1, 1, 1, 1);
	}

	public class LineRenderer : Renderer
	{
		Vector3[] _positions = new Vector3[2];
		public void SetVertexCount(int count) => System.Array.Resize(ref _positions, count);
		public void SetPosition(int index, Vector3 position) => _positions[index] = position;
		public Vector3 GetPosition(int index) => _positions[index];
		internal override void Cloned(Dictionary<Object, Object> map) => _positions = (Vector3[])_positions.Clone();
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
	}

	/// <summary>An axis-aligned box around the object's position.</summary>
	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		/// <summary>
		/// The box is used in world units as given. Unlike Unity, the object's rotation and scale
		/// don't change it.
		/// </summary>
		public Vector3 size { get; set; } = new Vector3(1, 1, 1);
	}

	public class ParticleSystem : Component { }

	public class Sprite : Object { }
}
