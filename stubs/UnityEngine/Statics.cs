// Stand-in for UnityEngine's static services: Time, Input and KeyCode, Application, Debug,
// PlayerPrefs (kept in a file in the data folder) and Resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	public static partial class Time
	{
		static double now;
		public static float timeScale = 1f;
		public static float time { get { return (float)now; } }
		/// <summary>
		/// Every frame lasts a fixed 0.02 s of game time here, scaled by timeScale, unlike Unity,
		/// where deltaTime is the measured length of the last frame times timeScale.
		/// </summary>
		public static float deltaTime { get { return 0.02f * timeScale; } }
		public static float fixedDeltaTime { get { return 0.02f; } }
		internal static void Advance() { now += deltaTime; }
		internal static void Reset() { now = 0; timeScale = 1f; }
	}

	public enum KeyCode
	{
		None, Tab, Return, Escape,
		A,
		UpArrow, DownArrow,
		F9, F12,
		RightControl, LeftControl, RightAlt, LeftAlt
	}

	public static partial class Input
	{
		static readonly HashSet<KeyCode> queued = new HashSet<KeyCode>();
		static HashSet<KeyCode> down = new HashSet<KeyCode>();
		static HashSet<KeyCode> up = new HashSet<KeyCode>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

		/// <summary>Host hook: the key goes down in the next frame and up in the one after.</summary>
		internal static void QueueKey(KeyCode key) { queued.Add(key); }
		/// <summary>Host hook: the axis holds this value until another is given.</summary>
		internal static void SetAxis(string name, float value) { axes[name] = value; }

		internal static void BeginFrame()
		{
			up = down;
			down = new HashSet<KeyCode>(queued);
			queued.Clear();
		}
		internal static void Reset()
		{
			queued.Clear();
			down = new HashSet<KeyCode>();
			up = new HashSet<KeyCode>();
			axes.Clear();
			touches = new Touch[0];
			pointer = Vector3.zero;
			heldButtons.Clear();
			mouseButton = -1;
		}

		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		/// <summary>
		/// A key counts as held only in the one frame after it was queued, so this matches
		/// GetKeyDown, unlike Unity, where GetKey stays true in every frame while the key is held.
		/// </summary>
		public static bool GetKey(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
		public static float GetAxis(string axisName)
		{
			float v;
			return axes.TryGetValue(axisName, out v) ? v : 0f;
		}
	}

	public static partial class Application
	{
		internal static string dataFolder = Environment.GetEnvironmentVariable("GAME_DATA") ?? Path.Combine(Directory.GetCurrentDirectory(), "Data");
		public static string dataPath { get { Directory.CreateDirectory(dataFolder); return dataFolder; } }
		public static int loadedLevel { get { return UnityHost.loadedLevel; } }
		public static string loadedLevelName { get { return UnityHost.LevelName(UnityHost.loadedLevel) ?? UnityHost.loadedNamedLevel ?? string.Empty; } }
		public static void LoadLevel(int index) { UnityHost.RequestLoad(index, index.ToString()); }
		public static void LoadLevel(string name) { UnityHost.RequestLoad(UnityHost.LevelIndex(name), name); }
		public static bool CanStreamedLevelBeLoaded(string name) { return UnityHost.LevelIndex(name) >= 0; }
		/// <summary>The start runs as the game's player, not in the editor (Quit ends the run).</summary>
		public static bool isEditor { get { return false; } }
		public static void Quit()
		{
			Debug.Log("Application.Quit");
			// No process ends here: the flag makes RunFrames run no further frame, whereas the
			// Unity player exits on Quit.
			UnityHost.quitRequested = true;
		}
		/// <summary>No browser here: the address is printed.</summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
	}

	public static partial class Debug
	{
		public static void Log(object message)
		{
			string line = message == null ? "Null" : message.ToString();
			UnityHost.log.Add(line);
			Console.WriteLine(line);
		}
		public static void LogWarning(object message) { Log("Warning: " + message); }
		public static void LogError(object message) { Log("Error: " + message); }
		/// <summary>
		/// The context object is ignored here; Unity uses it to link the console entry to that
		/// object.
		/// </summary>
		public static void LogError(object message, Object context) { LogError(message); }
	}

	/// <summary>Typed key/value pairs kept as JSON in a file of the data folder.</summary>
	internal class PrefsStore
	{
		readonly string file;
		readonly Dictionary<string, JsonElement> values = new Dictionary<string, JsonElement>();

		public PrefsStore(string folder, string fileName)
		{
			file = Path.Combine(folder, fileName);
			if (File.Exists(file))
				values = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file));
		}
		public void Set<T>(string key, T value) { values[key] = JsonSerializer.SerializeToElement(value); }
		public T Get<T>(string key, T defaultValue)
		{
			JsonElement e;
			if (!values.TryGetValue(key, out e))
				return defaultValue;
			try { return e.Deserialize<T>(); }
			catch (JsonException) { return defaultValue; }
		}
		public void Delete(string key) { values.Remove(key); }
		public void Save()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllText(file, JsonSerializer.Serialize(values, new JsonSerializerOptions { WriteIndented = true }));
		}
	}

	public static partial class PlayerPrefs
	{
		internal static PrefsStore store = new PrefsStore(Application.dataFolder, "PlayerPrefs.json");
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { return store.Get(key, defaultValue); }
		public static string GetString(string key) { return GetString(key, string.Empty); }
		public static string GetString(string key, string defaultValue) { return store.Get(key, defaultValue); }
		public static void SetInt(string key, int value) { store.Set(key, value); }
		public static void SetString(string key, string value) { store.Set(key, value); }
		public static void DeleteKey(string key) { store.Delete(key); }
		public static void Save() { store.Save(); }
	}

	/// <summary>A fixed 1280 x 720 screen.</summary>
	public static partial class Screen
	{
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
	}

	public static partial class Resources
	{
		/// <summary>A prefab the start registered at path, else null.</summary>
		public static Object Load(string path) { return UnityHost.LoadResource(path, null); }
		/// <summary>A registered prefab, or for missing art a blank placeholder asset named after the path.</summary>
		public static Object Load(string path, Type systemTypeInstance) { return UnityHost.LoadResource(path, systemTypeInstance); }
		public static void UnloadUnusedAssets() { }
	}
}
