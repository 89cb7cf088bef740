// Stand-in for the rest of Unity's runtime API that the scripts call (not Unity itself): time, input,
// screen and camera, application, log, PlayerPrefs (a plain text file the host names, or memory),
// and the visual components, kept as plain state that the host can print.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; internal set; } = Host.Step;
		public static float time { get; internal set; }
		public static float timeSinceLevelLoad { get; internal set; }
	}

	public static class Input
	{
		internal static Vector3? pending;
		static bool down;
		public static Vector3 mousePosition { get; private set; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
		internal static void BeginFrame()
		{
			down = pending.HasValue;
			if (down) mousePosition = pending.Value;
			pending = null;
		}
		internal static void EndFrame() { down = false; }
	}

	public static class Screen
	{
		public static int width = 720;
		public static int height = 1280;
	}

	/// <summary>Orthographic camera: the view is 2 × orthographicSize high, centred on its position.</summary>
	public class Camera : Behaviour
	{
		public float orthographicSize = 6.4f;
		public float nearClipPlane = 0.3f;
		public static Camera main { get { return World.Find<Camera>().FirstOrDefault(c => c.enabled); } }
		float halfWidth { get { return orthographicSize * Screen.width / Screen.height; } }
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			var p = transform.position;
			return new Vector3(p.x + (v.x * 2 - 1) * halfWidth, p.y + (v.y * 2 - 1) * orthographicSize, p.z + v.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(new Vector3(s.x / Screen.width, s.y / Screen.height, s.z)); }
		public Vector3 WorldToScreenPoint(Vector3 w)
		{
			var p = transform.position;
			return new Vector3(((w.x - p.x) / halfWidth + 1) / 2 * Screen.width, ((w.y - p.y) / orthographicSize + 1) / 2 * Screen.height, w.z - p.z);
		}
	}

	public static class Application
	{
		public static bool isPlaying { get { return true; } }
		/// <summary>Whether Quit was asked, for the host; an opened URL is printed.</summary>
		public static bool quitRequested { get; private set; }
		public static void OpenURL(string url) { Console.WriteLine("[application] open URL " + url); }
		public static void Quit() { quitRequested = true; Console.WriteLine("[application] quit"); }
		internal static void Reset() { quitRequested = false; }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine("[log] " + message); }
	}

	/// <summary>Kept in memory, and in a plain text file of "key=type:value" lines once the host names one.</summary>
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, string> values = new Dictionary<string, string>();
		static string file;
		static readonly CultureInfo inv = CultureInfo.InvariantCulture;

		internal static void UseFile(string path)
		{
			file = path;
			values.Clear();
			if (path == null || !File.Exists(path)) return;
			foreach (var line in File.ReadAllLines(path))
			{
				int eq = line.IndexOf('=');
				if (eq > 0) values[line.Substring(0, eq)] = line.Substring(eq + 1);
			}
		}
		public static void Save()
		{
			if (file != null) File.WriteAllLines(file, values.OrderBy(p => p.Key, StringComparer.Ordinal).Select(p => p.Key + "=" + p.Value));
		}
		static string Get(string key, string type)
		{
			return values.TryGetValue(key, out var v) && v.StartsWith(type + ":") ? v.Substring(type.Length + 1) : null;
		}
		public static int GetInt(string key, int def = 0) { var v = Get(key, "int"); return v == null ? def : int.Parse(v, inv); }
		public static void SetInt(string key, int v) { values[key] = "int:" + v.ToString(inv); }
		public static float GetFloat(string key, float def = 0) { var v = Get(key, "float"); return v == null ? def : float.Parse(v, inv); }
		public static void SetFloat(string key, float v) { values[key] = "float:" + v.ToString("R", inv); }
		public static string GetString(string key, string def = "") { return Get(key, "string") ?? def; }
		public static void SetString(string key, string v) { values[key] = "string:" + v; }
	}

	public class Sprite : Object
	{
		public Rect rect = new Rect(0, 0, 100, 100);
		public Sprite(string name) { this.name = name; }
	}

	public class Texture2D : Object { public Texture2D(string name) { this.name = name; } }

	/// <summary>Keeps the textures set on it; a shader float has no effect without rendering.</summary>
	public class Material : Object
	{
		readonly Dictionary<string, Texture2D> textures = new Dictionary<string, Texture2D>();
		public Material(string name) { this.name = name; }
		public void SetTexture(string property, Texture2D t) { textures[property] = t; }
		public void SetFloat(string property, float v) { }
		public Texture2D GetTexture(string property) { return textures.TryGetValue(property, out var t) ? t : null; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public int sortingOrder;
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	/// <summary>An effect: with destroyOnStop (Unity's stop action "Destroy") its object goes after duration.</summary>
	public class ParticleSystem : MonoBehaviour
	{
		public Color startColor = Color.white;
		float age;
		// plays for a second, then removes its object (a system whose stop action is Destroy)
		void Update() { age += Time.deltaTime; if (age >= 1f) Destroy(gameObject); }
	}

	public static class LayerMask
	{
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Particles" };
		public static int NameToLayer(string name) { return Array.IndexOf(names, name); }
	}

	public class TextMesh : Component { public string text = ""; }

	public class Canvas : Behaviour { public int sortingOrder; }

	public class CanvasGroup : Component { public float alpha = 1f; }

	public class Animator : Behaviour { }
}
