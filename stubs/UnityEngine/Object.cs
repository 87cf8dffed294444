// Stands in for the Unity engine: objects, components and transforms, with only the members the
// game's scripts call. Positions are kept without rotation or scale applied to children.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Destroyed objects read as null through ==, a component also dies with its GameObject, and
	/// GetComponent passes over dead components.
	/// </summary>
	public class Object
	{
		internal bool destroyed;

		internal virtual bool Dead
		{
			get { return destroyed; }
		}

		/// <summary>
		/// Marks the object and a GameObject's children destroyed at once and detaches it, whereas
		/// Unity destroys at the end of the frame.
		/// </summary>
		public static void Destroy(Object obj)
		{
			if (obj == null)
				return;
			obj.destroyed = true;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				foreach (Transform child in new List<Transform>(go.transform.children))
					Destroy(child.gameObject);
				go.transform.SetParent(null);
			}
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = (object)a == null || a.Dead;
			bool bNull = (object)b == null || b.Dead;
			if (aNull || bNull)
				return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}
	}

	public class GameObject : Object
	{
		public string name;
		public int layer;
		bool active = true;
		internal List<Component> components = new List<Component>();

		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform();
			transform.gameObject = this;
			components.Add(transform);
		}

		public Transform transform { get; private set; }

		internal bool activeInHierarchy
		{
			get { return active && !Dead && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			active = value;
		}

		public Renderer renderer
		{
			get { return GetComponent<Renderer>(); }
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T();
			component.gameObject = this;
			components.Add(component);
			PlayerLoop.Added(component);
			return component;
		}

		public T GetComponent<T>() where T : Component
		{
			foreach (Component c in components)
				if (c is T && !c.Dead)
					return (T)c;
			return null;
		}

		public void SendMessage(string methodName, object value)
		{
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour)
					PlayerLoop.Call((MonoBehaviour)c, methodName, value);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		internal override bool Dead
		{
			get { return destroyed || gameObject.Dead; }
		}

		public Transform transform
		{
			get { return gameObject.transform; }
		}

		public T GetComponent<T>() where T : Component
		{
			return gameObject.GetComponent<T>();
		}

		public AudioSource audio
		{
			get { return GetComponent<AudioSource>(); }
		}

		public Camera camera
		{
			get { return GetComponent<Camera>(); }
		}

		public Renderer renderer
		{
			get { return GetComponent<Renderer>(); }
		}
	}

	public class Transform : Component
	{
		Transform parentTransform;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Vector3 eulerAngles;

		public Transform parent
		{
			get { return parentTransform; }
		}

		public Vector3 position
		{
			get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
			set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
		}

		public void SetParent(Transform newParent)
		{
			Vector3 world = position;
			if (parentTransform != null)
				parentTransform.children.Remove(this);
			parentTransform = newParent;
			if (newParent != null)
				newParent.children.Add(this);
			position = world;
		}

		/// <summary>
		/// Matches direct children by name only, unlike Unity, which also takes a slash-separated
		/// path.
		/// </summary>
		public Transform Find(string childName)
		{
			foreach (Transform child in children)
				if (child.gameObject.name == childName)
					return child;
			return null;
		}
	}
}
