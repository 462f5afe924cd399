// Stand-in for the Unity engine: Transform and RectTransform, a parent carrying its children's position and rotation.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum Space { World, Self }

	public class Transform : Component
	{
		internal Transform _parent;
		internal List<Transform> _children = new List<Transform>();
		Quaternion _localRotation = Quaternion.identity;

		public Vector3 localPosition { get; set; }
		public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);

		public Vector3 position
		{
			// World position ignores the parents' localScale in this stub, unlike Unity, where a
			// parent's scale stretches its children's offsets.
			get => _parent is null ? localPosition : _parent.position + _parent.rotation * localPosition;
			set => localPosition = _parent is null ? value : Quaternion.Inverse(_parent.rotation) * (value - _parent.position);
		}

		public Quaternion rotation
		{
			get => _parent is null ? _localRotation : _parent.rotation * _localRotation;
			set => _localRotation = _parent is null ? value : Quaternion.Inverse(_parent.rotation) * value;
		}

		/// <summary>Setting the parent keeps the world position and rotation, as Unity does.</summary>
		public Transform parent
		{
			get => _parent;
			set
			{
				var p = position;
				var r = rotation;
				_parent?._children.Remove(this);
				_parent = value;
				value?._children.Add(this);
				position = p;
				rotation = r;
			}
		}

		public Vector3 forward => rotation * Vector3.forward;

		public void Translate(Vector3 translation, Space relativeTo = Space.Self)
			=> position += relativeTo == Space.World ? translation : rotation * translation;
		public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z));
		public void Rotate(float xAngle, float yAngle, float zAngle) => rotation = rotation * Quaternion.Euler(xAngle, yAngle, zAngle);

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			var q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		public void LookAt(Vector3 worldPosition)
		{
			var direction = worldPosition - position;
			if (direction.sqrMagnitude > 0) rotation = Quaternion.LookRotation(direction);
		}

		internal Transform Root() => _parent is null ? this : _parent.Root();

		internal override void Cloned(Dictionary<Object, Object> map)
		{
			base.Cloned(map);
			_children = _children.Select(c => (Transform)map[c]).ToList();
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 anchoredPosition { get; set; }
	}
}
