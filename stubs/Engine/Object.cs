// Stand-in for the Unity engine (UnityEngine): the scene's objects. Only the members that the
// project's scripts and the example host call, with the behaviour the scripts rely on.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;

		public string name { get; set; }
		public HideFlags hideFlags { get; set; }

		static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

		// A destroyed object equals null and is false as a bool, as in Unity.
		public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !IsNull(o);
		public override bool Equals(object other) => ReferenceEquals(this, other);
		public override int GetHashCode() => base.GetHashCode();

		/// <summary>Takes effect at the end of the current (or next) frame.</summary>
		public static void Destroy(Object obj) => EngineLoop.QueueDestroy(obj);

		public static void DestroyImmediate(Object obj) => EngineLoop.DestroyNow(obj);

		/// <summary>
		/// Copies a GameObject and its components member by member, unparented, in the scene.
		/// The copies' Awake runs at once; their Start before their first update.
		/// </summary>
		public static T Instantiate<T>(T original) where T : Object
		{
			var source = original as GameObject;
			var copy = new GameObject(source.name + "(Clone)");
			copy.SetActive(source.activeSelf);
			copy.transform.localPosition = source.transform.position;
			copy.transform.localScale = source.transform.localScale;
			copy.transform.rotation = source.transform.rotation;
			foreach (var component in source.components)
			{
				if (!(component is Transform))
					copy.Add(component.Copy());
			}
			if (copy.activeInHierarchy)
			{
				foreach (var component in copy.components.ToArray())
				{
					if (component is MonoBehaviour behaviour)
						EngineLoop.Awake(behaviour);
				}
			}
			return copy as T;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		bool active = true;

		public GameObject(string name)
		{
			this.name = name;
			transform = AddComponent<Transform>();
			EngineLoop.scene.Add(this);
		}

		public Transform transform { get; }
		public bool activeSelf => active;
		public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value) => active = value;

		public T AddComponent<T>() where T : Component => (T)Add((Component)Activator.CreateInstance(typeof(T), true));

		internal Component Add(Component component)
		{
			component.gameObject = this;
			components.Add(component);
			if (component is MonoBehaviour behaviour)
				EngineLoop.behaviours.Add(behaviour);
			return component;
		}

		public T GetComponent<T>()
		{
			foreach (var component in components)
			{
				if (component is T found && !component.destroyed)
					return found;
			}
			return default(T);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;

		public T GetComponent<T>() => gameObject.GetComponent<T>();

		internal Component Copy()
		{
			var copy = (Component)MemberwiseClone();
			if (copy is MonoBehaviour behaviour)
				behaviour.awoken = behaviour.started = false;
			return copy;
		}
	}

	/// <summary>
	/// position is the parent's position plus localPosition: no rotation or scale composition.
	/// Enumerating a Transform gives its children, as in Unity.
	/// </summary>
	public class Transform : Component, IEnumerable
	{
		Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get; set; }
		public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);
		public Quaternion rotation { get; set; } = Quaternion.identity;

		public Vector3 position
		{
			get => parent == null ? localPosition : parent.position + localPosition;
			set => localPosition = parent == null ? value : value - parent.position;
		}

		public Transform parent
		{
			get => parentTransform;
			set => SetParent(value);
		}

		/// <summary>Keeps the world position.</summary>
		public void SetParent(Transform newParent)
		{
			Vector3 world = position;
			parentTransform?.children.Remove(this);
			parentTransform = newParent;
			newParent?.children.Add(this);
			position = world;
		}

		/// <summary>As in Unity, the translation is along the transform's own axes unless World is given.</summary>
		public void Translate(Vector3 translation, Space relativeTo = Space.Self) =>
			position += relativeTo == Space.World ? translation : rotation * translation;

		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
	}

	public enum Space { World, Self }

	public class Behaviour : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		/// <summary>Runs the routine to its first yield at once.</summary>
		public Coroutine StartCoroutine(IEnumerator routine) => EngineLoop.StartCoroutine(this, routine);
	}

	public sealed class Coroutine
	{
		internal readonly MonoBehaviour owner;
		internal readonly Stack<IEnumerator> routines = new Stack<IEnumerator>();
		internal object wait;
		internal int frame;
		internal double due;
		internal bool done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			routines.Push(routine);
		}
	}

	public sealed class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) => this.seconds = seconds;
	}

	public sealed class WaitForFixedUpdate
	{
	}
}
