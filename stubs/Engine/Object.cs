// Stand-in for the Unity engine (not Unity itself): objects, game objects, components and behaviours,
// with Unity's names. Destroyed objects compare equal to null; Instantiate copies serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string h) { } }
	[AttributeUsage(AttributeTargets.Field)] public class SpaceAttribute : Attribute { public SpaceAttribute(float h = 8) { } }
	[AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute(string t) { } }
	[AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute { public Type type; public RequireComponent(Type t) { type = t; } }

	public class Object
	{
		static int nextId;
		internal readonly int id = ++nextId;
		internal bool destroyed;
		string _name = "";
		public virtual string name { get { return _name; } set { _name = value; } }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object a, Object b) { return IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o is Object u ? this == u : o == null && destroyed; }
		public override int GetHashCode() { return id; }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		/// <summary>
		/// Gives only the name, unlike Unity, which also appends the object's type in parentheses.
		/// </summary>
		public override string ToString() { return name; }

		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
		public static Object Instantiate(Object original)
		{
			if (original is GameObject go) return World.Clone(go);
			if (original is Component c) { var copy = World.Clone(c.gameObject); return copy.comps[c.gameObject.comps.IndexOf(c)]; }
			throw new ArgumentException("cannot instantiate " + original);
		}
		public static void Destroy(Object o, float t = 0f) { if (o) World.DestroyLater(o, t); }
		public static void DestroyImmediate(Object o) { if (o) World.DestroyNow(o); }
		/// <summary>
		/// Does nothing in this stub, unlike Unity, which keeps the object alive across scene
		/// loads; here Host.Load clears every object regardless.
		/// </summary>
		public static void DontDestroyOnLoad(Object o) { }
		public static T FindObjectOfType<T>() where T : Object { return World.Find<T>().FirstOrDefault(); }
		public static T[] FindObjectsOfType<T>() where T : Object { return World.Find<T>().ToArray(); }
	}

	public class GameObject : Object
	{
		internal readonly List<Component> comps = new List<Component>();
		internal bool activeSelfValue = true;
		internal bool inScene = true;
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			// The new object gets a RectTransform as its transform in this stub, where Unity gives
			// a plain Transform to an object made with this constructor.
			comps.Add(new RectTransform { gameObject = this });
			World.Register(this);
		}
		internal GameObject(string name, bool bare) { this.name = name; }

		public Transform transform { get { return (Transform)comps[0]; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return activeSelfValue; } }
		public bool activeInHierarchy { get { return inScene && !destroyed && ActiveChain(); } }
		internal bool ActiveChain()
		{
			for (Transform t = transform; t != null; t = t.parent)
				if (!t.gameObject.activeSelfValue) return false;
			return true;
		}

		public void SetActive(bool value)
		{
			if (activeSelfValue == value) return;
			activeSelfValue = value;
			World.Refresh(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.type) == null) AddComponent(r.type);
			if (typeof(Transform).IsAssignableFrom(type)) return transform;
			var c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			comps.Add(c);
			World.Refresh(this);
			return c;
		}

		public Component GetComponent(Type type) { return comps.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed); }
		public T GetComponent<T>() { foreach (var c in comps) if (c is T t && !c.destroyed) return t; return default(T); }
		public T[] GetComponents<T>() { return comps.Where(c => !c.destroyed).OfType<T>().ToArray(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			Collect(transform, includeInactive, list);
			return list.ToArray();
		}
		static void Collect<T>(Transform t, bool inactive, List<T> list)
		{
			if (!inactive && !t.gameObject.ActiveChain()) return;
			list.AddRange(t.gameObject.GetComponents<T>());
			foreach (var ch in t.children.ToArray()) Collect(ch, inactive, list);
		}
		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				var c = t.gameObject.GetComponent<T>();
				if (c != null) return c;
			}
			return default(T);
		}

		public static GameObject Find(string name)
		{
			return World.objects.FirstOrDefault(g => !g.destroyed && g.name == name && g.activeInHierarchy);
		}
	}

	public class Component : Object
	{
		internal GameObject go;
		public GameObject gameObject { get { return go; } internal set { go = value; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go.name; } set { go.name = value; } }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T[] GetComponents<T>() { return go.GetComponents<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return go.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }

		// engine state: messages already sent
		internal bool awoken, started, running;
	}

	public class Behaviour : Component
	{
		[SerializeField] bool m_Enabled = true;
		public bool enabled
		{
			get { return m_Enabled; }
			set { if (m_Enabled == value) return; m_Enabled = value; if (go != null) World.Refresh(go); }
		}
		public bool isActiveAndEnabled { get { return m_Enabled && go.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return World.StartCoroutine(this, routine); }
		public void StopCoroutine(IEnumerator routine) { World.StopCoroutine(this, routine); }
		public void Invoke(string method, float delay) { World.Invoke(this, method, delay); }
	}

	public class ScriptableObject : Object
	{
		/// <summary>
		/// Only constructs the object in this stub; Unity also sends Awake and OnEnable to a newly
		/// created ScriptableObject.
		/// </summary>
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)Activator.CreateInstance(typeof(T), true); }
	}
}
