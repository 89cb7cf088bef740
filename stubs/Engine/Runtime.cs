// Stand-in for Unity's player loop (not Unity itself): the scene's objects, the messages sent by
// reflection, coroutines, Invoke, Destroy, Instantiate's copy, and one frame in Unity's order.
// Host is the small host API that Unity has not: load a scene built in code, keep a prefab out of
// it, run N frames or S seconds, set a tap for the next frame, pause / resume the application and
// name the PlayerPrefs file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class YieldInstruction { }
	public class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float s) { seconds = s; } }
	public class WaitForEndOfFrame : YieldInstruction { }
	public class WaitForFixedUpdate : YieldInstruction { }
	public class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator root;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		internal int kind, frame, fixedCount;
		internal float until;
	}

	public static class Host
	{
		/// <summary>Game time of one frame; one physics step runs per frame.</summary>
		public const float Step = 0.02f;

		/// <summary>Builds a scene in code. Messages wait until it is built, then Awake / OnEnable run.</summary>
		public static void Load(Action build)
		{
			World.Clear();
			World.loading = true;
			try { build(); }
			finally { World.loading = false; }
			foreach (var go in World.objects.ToArray())
				if (go.transform.parent == null) World.Refresh(go);
		}

		/// <summary>Keeps an object (and its children) out of the scene: never found, never updated.</summary>
		public static GameObject MakePrefab(GameObject go)
		{
			foreach (var g in World.Tree(go)) { g.inScene = false; World.objects.Remove(g); }
			return go;
		}

		public static void RunFrames(int n) { for (int i = 0; i < n; i++) World.Frame(); }
		public static void RunSeconds(float s) { if (!World.appPaused) RunFrames(Mathf.CeilToInt(s / Step - 0.001f)); }

		/// <summary>A touch at screen pixel (x, y), seen by Input during the next frame.</summary>
		public static void Tap(float x, float y) { Input.pending = new Vector3(x, y, 0); }

		/// <summary>The application losing (true) or regaining (false) focus.</summary>
		public static void SetApplicationPaused(bool paused)
		{
			World.appPaused = paused;
			foreach (var mb in World.Find<MonoBehaviour>().ToArray()) World.Send(mb, "OnApplicationPause", paused);
		}

		public static void UsePreferencesFile(string path) { PlayerPrefs.UseFile(path); }

		/// <summary>Exceptions thrown by the scripts' messages, coroutines and invokes since the load.</summary>
		public static IReadOnlyList<string> Errors { get { return World.errors; } }
	}

	internal static class World
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<string> errors = new List<string>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<(MonoBehaviour target, MethodInfo method, float time, int frame)> invokes = new List<(MonoBehaviour, MethodInfo, float, int)>();
		static readonly List<(Object o, float time)> toDestroy = new List<(Object, float)>();
		static readonly List<Component> pendingStart = new List<Component>();
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		internal static bool loading, inFrame, appPaused, endOfFrame;
		internal static int frame, fixedCount;

		internal static void Clear()
		{
			foreach (var go in objects.ToArray()) if (go.transform.parent == null) DestroyNow(go);
			objects.Clear(); errors.Clear(); coroutines.Clear(); invokes.Clear(); toDestroy.Clear(); pendingStart.Clear();
			Physics2D.contacts.Clear();
			Input.pending = null;
			Time.time = Time.timeSinceLevelLoad = 0; frame = fixedCount = 0; appPaused = false;
			Application.Reset();
		}

		internal static void Register(GameObject go) { objects.Add(go); }

		internal static IEnumerable<GameObject> Tree(GameObject go)
		{
			yield return go;
			foreach (var ch in go.transform.children.ToArray())
				foreach (var g in Tree(ch.gameObject)) yield return g;
		}

		internal static IEnumerable<T> Find<T>()
		{
			foreach (var go in objects.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				foreach (var c in go.comps.ToArray()) if (c is T t && !c.destroyed) yield return t;
			}
		}

		internal static void Reparented(GameObject go) { if (go.inScene) Refresh(go); }

		/// <summary>Sends Awake / OnEnable / OnDisable to the components whose state changed.</summary>
		internal static void Refresh(GameObject root)
		{
			if (loading || !root.inScene) return;
			foreach (var go in Tree(root).ToArray())
				foreach (var c in go.comps.ToArray()) Sync(c);
		}

		static void Sync(Component c)
		{
			if (c.destroyed || c.go.destroyed) return;
			bool act = c.go.activeInHierarchy;
			var mb = c as MonoBehaviour;
			if (act && !c.awoken) { c.awoken = true; if (mb != null) Send(mb, "Awake"); if (c.destroyed) return; }
			bool on = c.go.activeInHierarchy && (!(c is Behaviour b) || b.enabled);
			if (on != c.running)
			{
				c.running = on;
				if (mb != null)
				{
					if (on && !c.started) pendingStart.Add(c);
					Send(mb, on ? "OnEnable" : "OnDisable");
				}
			}
			if (!c.go.activeInHierarchy && mb != null) StopCoroutines(mb);
		}

		static MethodInfo Method(Type type, string name, int args)
		{
			if (methods.TryGetValue((type, name, args), out var mi)) return mi;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				mi = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args);
				if (mi != null) break;
			}
			return methods[(type, name, args)] = mi;
		}

		internal static void Send(MonoBehaviour mb, string name, params object[] args)
		{
			var mi = Method(mb.GetType(), name, args.Length);
			if (mi == null) return;
			try
			{
				var r = mi.Invoke(mb, args);
				if (r is IEnumerator e && name == "Start") StartCoroutine(mb, e);
			}
			catch (TargetInvocationException ex) { Error(ex.InnerException); }
		}

		internal static void Error(Exception ex)
		{
			errors.Add(ex.ToString());
			Console.WriteLine("Exception: " + ex);
		}

		// ---- coroutines and invokes
		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator e)
		{
			if (e == null) return null;
			if (!mb.go.activeInHierarchy)
			{
				Debug.Log("Coroutine couldn't be started because the game object '" + mb.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { owner = mb, root = e };
			co.stack.Push(e);
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		internal static void StopCoroutine(MonoBehaviour mb, IEnumerator e)
		{
			if (e == null) return;
			foreach (var co in coroutines) if (co.owner == (object)mb && (co.root == e || co.stack.Contains(e))) co.done = true;
		}

		internal static void StopCoroutines(MonoBehaviour mb)
		{
			foreach (var co in coroutines) if (co.owner == (object)mb) co.done = true;
		}

		static void Advance(Coroutine co)
		{
			while (!co.done)
			{
				var top = co.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception ex) { Error(ex); co.done = true; return; }
				if (co.done) return;
				if (!more)
				{
					co.stack.Pop();
					if (co.stack.Count == 0) { co.done = true; return; }
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
				co.frame = frame + 1;
				co.kind = 0;
				if (y is WaitForSeconds w) { co.kind = 1; co.until = Time.time + w.seconds; }
				else if (y is WaitForEndOfFrame) { co.kind = 2; co.frame = inFrame && !endOfFrame ? frame : frame + 1; }
				else if (y is WaitForFixedUpdate) { co.kind = 3; co.fixedCount = fixedCount; }
				return;
			}
		}

		static bool Due(Coroutine co, int kind)
		{
			if (co.done || co.kind != kind) return false;
			switch (kind)
			{
				case 1: return frame >= co.frame && Time.time >= co.until - 1e-5f;
				case 3: return fixedCount > co.fixedCount;
				default: return frame >= co.frame;
			}
		}

		static void RunCoroutines(params int[] kinds)
		{
			foreach (var co in coroutines.ToArray())
			{
				if (!co.done && (co.owner.destroyed || !co.owner.go.activeInHierarchy)) co.done = true;
				if (kinds.Any(k => Due(co, k))) Advance(co);
			}
			coroutines.RemoveAll(c => c.done);
		}

		internal static void Invoke(MonoBehaviour mb, string name, float delay)
		{
			var mi = Method(mb.GetType(), name, 0);
			if (mi == null) { Debug.Log("Trying to Invoke method: " + mb.GetType().Name + "." + name + " couldn't be called."); return; }
			invokes.Add((mb, mi, Time.time + delay, frame));
		}

		static void RunInvokes()
		{
			var due = invokes.Where(i => i.frame < frame && i.time <= Time.time + 1e-5f).OrderBy(i => i.time).ToList();
			foreach (var i in due)
			{
				invokes.Remove(i);
				if (i.target.destroyed) continue;
				try { i.method.Invoke(i.target, null); }
				catch (TargetInvocationException ex) { Error(ex.InnerException); }
			}
		}

		// ---- destroy
		internal static void DestroyLater(Object o, float t) { toDestroy.Add((o, Time.time + t)); }

		/// <summary>
		/// A ScriptableObject or other plain Object is only flagged as destroyed here and gets no
		/// OnDestroy message, which Unity sends to a destroyed ScriptableObject.
		/// </summary>
		internal static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			if (o is GameObject go)
			{
				foreach (var g in Tree(go).ToArray())
				{
					foreach (var c in g.comps.ToArray()) DestroyComponent(c);
					g.destroyed = true;
				}
				if (go.transform.parentT != null) go.transform.parentT.children.Remove(go.transform);
				objects.RemoveAll(g => g.destroyed);
			}
			else if (o is Transform t) DestroyNow(t.gameObject);
			else if (o is Component c) { DestroyComponent(c); c.go.comps.Remove(c); }
			else o.destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c.destroyed) return;
			if (c is MonoBehaviour mb && c.go.inScene)
			{
				if (c.running) Send(mb, "OnDisable");
				if (c.awoken) Send(mb, "OnDestroy");
				StopCoroutines(mb);
			}
			c.running = false;
			c.destroyed = true;
		}

		// ---- the frame
		internal static void Frame()
		{
			frame++;
			inFrame = true; endOfFrame = false;
			// Every frame lasts exactly Host.Step of game time in this stub, unlike Unity, where
			// deltaTime follows the real time the frame took.
			Time.deltaTime = Host.Step;
			Time.time += Host.Step;
			Time.timeSinceLevelLoad += Host.Step;
			Input.BeginFrame();
			try
			{
				var starts = pendingStart.ToArray();
				pendingStart.Clear();
				foreach (var c in starts)
					if (!c.destroyed && c.running && !c.started) { c.started = true; Send((MonoBehaviour)c, "Start"); }

				// Exactly one physics step runs each frame and no FixedUpdate message is sent,
				// unlike Unity, which calls FixedUpdate on behaviours as many times per frame as
				// fixed steps fall due, possibly none.
				Physics2D.Simulate(Host.Step);
				fixedCount++;
				RunCoroutines(3);

				foreach (var mb in Find<MonoBehaviour>().ToArray()) if (mb.running && mb.started && !mb.destroyed) Send(mb, "Update");
				RunInvokes();
				RunCoroutines(0, 1);
				foreach (var mb in Find<MonoBehaviour>().ToArray()) if (mb.running && mb.started && !mb.destroyed) Send(mb, "LateUpdate");
				endOfFrame = true;
				RunCoroutines(2);

				var due = toDestroy.Where(d => d.time <= Time.time + 1e-5f).ToList();
				foreach (var d in due) { toDestroy.Remove(d); DestroyNow(d.o); }
			}
			finally
			{
				inFrame = false;
				Input.EndFrame();
			}
		}

		// ---- Instantiate: copies the hierarchy, its components and their serialized fields
		internal static GameObject Clone(GameObject src)
		{
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var root = CloneTree(src, null, map);
			root.name = src.name + "(Clone)";
			foreach (var pair in map.ToArray())
				if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, map);
			foreach (var g in Tree(root)) { g.inScene = true; objects.Add(g); }
			Refresh(root);
			return root;
		}

		static GameObject CloneTree(GameObject s, Transform parent, Dictionary<object, object> map)
		{
			var g = new GameObject(s.name, true) { layer = s.layer };
			g.activeSelfValue = s.activeSelfValue;
			map[s] = g;
			foreach (var c in s.comps)
			{
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.go = g;
				g.comps.Add(copy);
				map[c] = copy;
			}
			g.transform.parentT = parent;
			if (parent != null) parent.children.Add(g.transform);
			foreach (var ch in s.transform.children) CloneTree(ch.gameObject, g.transform, map);
			return g;
		}

		static readonly object Skip = new object();

		internal static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			for (Type t = src.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || f.IsInitOnly) continue;
					if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					var v = CopyValue(f.GetValue(src), map);
					if (v != Skip) f.SetValue(dst, v);
				}
		}

		static object CopyValue(object v, Dictionary<object, object> map)
		{
			if (v == null) return null;
			if (v is Object o) return map != null && map.TryGetValue(o, out var m) ? m : o;
			var type = v.GetType();
			if (type.IsValueType || v is string) return v;
			if (v is Array a)
			{
				var copy = Array.CreateInstance(type.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) { var e = CopyValue(a.GetValue(i), map); copy.SetValue(e == Skip ? null : e, i); }
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(type);
				foreach (var e in (IList)v) { var c = CopyValue(e, map); list.Add(c == Skip ? null : c); }
				return list;
			}
			if (type.IsSerializable && type.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(type))
			{
				var copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
					? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
				CopyFields(v, copy, map);
				return copy;
			}
			return Skip;
		}
	}
}
