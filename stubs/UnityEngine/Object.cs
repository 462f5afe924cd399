// Stand-in for the Unity engine: objects, game objects, components, messages, coroutines and cloning.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool _dead;
		public virtual string name { get; set; }

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = a is null || a._dead, bNull = b is null || b._dead;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => o != null;
		public override bool Equals(object other) => ReferenceEquals(this, other);
		public override int GetHashCode() => base.GetHashCode();

		public static T Instantiate<T>(T original) where T : Object => Clone(original, null);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
			=> Clone(original, t => { t.position = position; t.rotation = rotation; });

		public static void Destroy(Object obj, float t = 0f) => Host.Doomed.Add((obj, Host.Now + t));

		public static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject ?? ((Component)target).gameObject;
			go.transform.Root()._go._keep = true;
		}

		internal virtual void Kill() => _dead = true;

		static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();

		static FieldInfo[] ReferenceFields(Type type)
		{
			if (!_fields.TryGetValue(type, out var found))
			{
				var list = new List<FieldInfo>();
				for (var t = type; t != null; t = t.BaseType)
					list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(f => typeof(Object).IsAssignableFrom(f.FieldType) || (f.FieldType.IsArray && typeof(Object).IsAssignableFrom(f.FieldType.GetElementType()))));
				_fields[type] = found = list.ToArray();
			}
			return found;
		}

		/// <summary>Copies the whole hierarchy; references into it are pointed at the copies.</summary>
		static T Clone<T>(T original, Action<Transform> place) where T : Object
		{
			var source = original as GameObject ?? ((Component)(Object)original).gameObject;
			var map = new Dictionary<Object, Object>();
			var root = CopyTree(source, map);
			foreach (var copy in map.Values)
			{
				foreach (var f in ReferenceFields(copy.GetType()))
				{
					var value = f.GetValue(copy);
					if (value is Object o && map.TryGetValue(o, out var mapped))
						f.SetValue(copy, mapped);
					else if (value is Array array)
					{
						var items = (Array)array.Clone();
						for (int i = 0; i < items.Length; i++)
							if (items.GetValue(i) is Object item && map.TryGetValue(item, out var m))
								items.SetValue(m, i);
						f.SetValue(copy, items);
					}
				}
				(copy as Component)?.Cloned(map);
			}
			root.transform._parent = null;
			// The copy is always made active here, unlike Unity, where an instance of an inactive
			// original stays inactive.
			root._active = true;
			root.name = source.name + "(Clone)";
			place?.Invoke(root.transform);
			foreach (var copy in map.Values)
				if (copy is GameObject go) Host.Objects.Add(go);
				else if (copy is MonoBehaviour mb) Host.Behaviours.Add(mb);
			foreach (var mb in map.Values.OfType<MonoBehaviour>().ToList())
				mb.TryAwake();
			return (T)map[original];
		}

		static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
		{
			var go = (GameObject)source.MemberwiseClone();
			go._components = new List<Component>();
			go._prefab = go._keep = false;
			map[source] = go;
			foreach (var c in source._components)
			{
				var copy = (Component)c.MemberwiseClone();
				map[c] = copy;
				go._components.Add(copy);
			}
			foreach (var child in source.transform._children)
				CopyTree(child._go, map);
			return go;
		}
	}

	public class GameObject : Object
	{
		internal List<Component> _components = new List<Component>();
		internal Transform _transform;
		internal bool _active = true, _keep, _prefab;

		public string tag { get; set; } = "Untagged";
		public Transform transform => _transform;
		public bool activeSelf => _active;
		public bool activeInHierarchy => _active && (_transform._parent is null || _transform._parent._go.activeInHierarchy);

		/// <summary>
		/// Only a Transform, or a RectTransform when that type is listed, is added in this stub;
		/// Unity also adds every other listed component type.
		/// </summary>
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			_transform = (Transform)AddComponent(components.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform));
			Host.Objects.Add(this);
		}

		/// <summary>
		/// Deactivating here only stops coroutines and activating only runs a pending Awake; unlike
		/// Unity, this stub never calls OnEnable or OnDisable.
		/// </summary>
		public void SetActive(bool value)
		{
			if (_active == value) return;
			_active = value;
			if (!Host.Building) Display(value ? "shown" : "hidden");
			foreach (var mb in Hierarchy().SelectMany(g => g._components).OfType<MonoBehaviour>())
				if (value) mb.TryAwake();
				else mb.StopAllCoroutines();
		}

		/// <summary>A UI object's change is printed as the screen's display.</summary>
		internal void Display(string state)
		{
			if (_transform is RectTransform) Console.WriteLine("[" + name + "] " + state);
		}

		internal IEnumerable<GameObject> Hierarchy() => new[] { this }.Concat(_transform._children.ToList().SelectMany(c => c._go.Hierarchy()));

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		internal Component AddComponent(Type type)
		{
			foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(required.Type) == null)
					AddComponent(required.Type);
			var c = (Component)Activator.CreateInstance(type, true);
			c._go = this;
			_components.Add(c);
			if (c is MonoBehaviour mb && !_prefab)
			{
				Host.Behaviours.Add(mb);
				if (!Host.Building) mb.TryAwake();
			}
			return c;
		}

		Component GetComponent(Type type) => _components.FirstOrDefault(type.IsInstanceOfType);
		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

		public T GetComponentInChildren<T>()
		{
			if (!activeInHierarchy) return default;
			var own = GetComponent(typeof(T));
			if (own != null) return (T)(object)own;
			return _transform._children.Select(c => c._go.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);
		}

		public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
		/// <summary>
		/// An undefined tag gives an empty array in this stub, unlike Unity, which throws.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
			=> Host.Objects.Where(g => !g._dead && g.tag == tag && g.activeInHierarchy).ToArray();

		internal override void Kill()
		{
			if (_dead) return;
			_transform._parent?._children.Remove(_transform);
			foreach (var go in Hierarchy().ToList())
			{
				go._dead = true;
				foreach (var c in go._components) c._dead = true;
			}
		}
	}

	public class Component : Object
	{
		internal GameObject _go;
		public override string name { get => _go.name; set => _go.name = value; }
		public GameObject gameObject => _go;
		public Transform transform => _go._transform;
		public T GetComponent<T>() => _go.GetComponent<T>();
		public T GetComponentInChildren<T>() => _go.GetComponentInChildren<T>();

		internal virtual void Cloned(Dictionary<Object, Object> map) { }

		internal override void Kill()
		{
			_dead = true;
			_go._components.Remove(this);
		}
	}

	public class Behaviour : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool _awoken, _started;
		static readonly Dictionary<(Type, string), MethodInfo> _messages = new Dictionary<(Type, string), MethodInfo>();

		internal bool Live => !_dead && enabled && _go.activeInHierarchy;

		internal void TryAwake()
		{
			if (_awoken || _dead || !_go.activeInHierarchy) return;
			_awoken = true;
			Send("Awake");
		}

		/// <summary>Calls a message found on the class or its bases, whatever its access.</summary>
		internal void Send(string message)
		{
			var key = (GetType(), message);
			if (!_messages.TryGetValue(key, out var method))
			{
				for (var t = GetType(); method == null && t != typeof(MonoBehaviour); t = t.BaseType)
					method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				_messages[key] = method;
			}
			try { method?.Invoke(this, null); }
			catch (TargetInvocationException e) { Host.Fail(e.InnerException); }
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var c = new Coroutine(this, routine);
			Host.Coroutines.Add(c);
			c.Step();
			return c;
		}

		public void StopAllCoroutines()
		{
			foreach (var c in Host.Coroutines)
				if (ReferenceEquals(c.Owner, this)) c.Done = true;
		}

		internal override void Cloned(Dictionary<Object, Object> map) => _awoken = _started = false;
	}

	public sealed class Coroutine
	{
		internal readonly MonoBehaviour Owner;
		readonly IEnumerator _routine;
		double _until;
		int _frame;
		internal bool Done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Owner = owner;
			_routine = routine;
		}

		internal bool Due => !Done && Host.FrameCount > _frame && Host.Now >= _until - 1e-6;

		internal void Step()
		{
			if (Owner._dead) { Done = true; return; }
			try
			{
				if (!_routine.MoveNext()) { Done = true; return; }
			}
			catch (Exception e)
			{
				Host.Fail(e);
				Done = true;
				return;
			}
			_frame = Host.FrameCount;
			_until = _routine.Current is WaitForSeconds wait ? Host.Now + wait.Seconds : 0;
		}
	}

	public sealed class WaitForSeconds
	{
		internal readonly float Seconds;
		public WaitForSeconds(float seconds) => Seconds = seconds;
	}
}
