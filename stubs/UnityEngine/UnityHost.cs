// Host hooks of the engine stand-in (not Unity API): the work the Unity player did. Registers levels
// and prefabs, loads levels, runs frames (messages, coroutines, destroys) and resets for tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static partial class UnityHost
	{
		class Level
		{
			public string name;
			public Action build;
		}
		class Routine
		{
			public MonoBehaviour owner;
			public IEnumerator body;
			public Coroutine handle = new Coroutine();
			public Func<bool> waiting;
			public int steppedFrame;
		}

		static readonly List<Level> levels = new List<Level>();
		static readonly Dictionary<string, Func<GameObject>> prefabBuilders = new Dictionary<string, Func<GameObject>>();
		static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		static readonly Dictionary<string, Object> placeholders = new Dictionary<string, Object>();
		static List<GameObject> objects = new List<GameObject>();
		static List<Routine> routines = new List<Routine>();
		static readonly List<KeyValuePair<Object, double>> destroyQueue = new List<KeyValuePair<Object, double>>();
		static readonly List<Component> awakeQueue = new List<Component>();
		static readonly HashSet<Component> awoken = new HashSet<Component>();
		static readonly HashSet<Component> started = new HashSet<Component>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static int deferAwake;
		static int? pendingLevel;
		internal static int buildingAsset;
		internal static int frameCount;
		internal static int loadedLevel = -1;
		/// <summary>Every line Debug printed, and every exception a message threw.</summary>
		public static readonly List<string> log = new List<string>();
		public static readonly List<string> errors = new List<string>();
		public static bool quitRequested;

		// ---- host hooks: setup ----

		public static void RegisterLevel(string name, Action build) { levels.Add(new Level { name = name, build = build }); }
		public static void RegisterPrefab(string path, Func<GameObject> build) { prefabBuilders[path] = build; }

		/// <summary>Builds objects that stay assets (prefabs): they are not in the level and get no messages.</summary>
		public static GameObject BuildAsset(Func<GameObject> build)
		{
			buildingAsset++;
			try { return build(); }
			finally { buildingAsset--; }
		}

		/// <summary>Forgets everything (levels, prefabs, objects, input, time) and uses dataFolder for data.</summary>
		public static void Reset(string dataFolder)
		{
			levels.Clear();
			prefabBuilders.Clear();
			prefabs.Clear();
			placeholders.Clear();
			// The objects of the run before are gone (a static reference to one reads as null).
			foreach (GameObject go in objects)
				foreach (Object o in go.components.Cast<Object>().Append(go))
					o.destroyed = true;
			objects = new List<GameObject>();
			routines = new List<Routine>();
			destroyQueue.Clear();
			awakeQueue.Clear();
			awoken.Clear();
			started.Clear();
			log.Clear();
			errors.Clear();
			deferAwake = 0;
			pendingLevel = null;
			frameCount = 0;
			loadedLevel = -1;
			loadedNamedLevel = null;
			quitRequested = false;
			Time.Reset();
			Input.Reset();
			AudioListener.volume = 1f;
			AudioListener.pause = false;
			Application.dataFolder = dataFolder;
			PlayerPrefs.store = new PrefsStore(dataFolder, "PlayerPrefs.json");
		}

		/// <summary>Loads a level by index or name now, as pressing Play in that scene would.</summary>
		public static void StartLevel(string nameOrIndex)
		{
			int index;
			if (!int.TryParse(nameOrIndex, out index))
				index = levels.FindIndex(l => l.name == nameOrIndex);
			if (index < 0 && StartNamedLevel(nameOrIndex))
				return;
			LoadNow(index, nameOrIndex);
		}

		/// <summary>Ends the run as the player does on quit: PlayerPrefs are written.</summary>
		public static void Shutdown() { PlayerPrefs.Save(); }

		// ---- host hooks: running ----

		public static void RunFrames(int count)
		{
			for (int i = 0; i < count && !quitRequested; i++)
				RunFrame();
		}

		static void RunFrame()
		{
			frameCount++;
			Input.BeginFrame();
			Time.Advance();
			foreach (MonoBehaviour b in Behaviours())
			{
				if (!started.Contains(b) && awoken.Contains(b) && Live(b))
				{
					started.Add(b);
					Call(b, "Start");
				}
			}
			// FixedUpdate runs exactly once per frame while timeScale is above zero, even at
			// timeScale 0.5, when only half a fixed step of game time passes; Unity runs it once
			// per full fixed step of scaled time, which can be zero or several times a frame.
			if (Time.timeScale > 0)
				Broadcast("FixedUpdate", true);
			Broadcast("Update", true);
			ResumeCoroutines();
			Broadcast("LateUpdate", true);
			// The IMGUI pass runs once per frame here, after LateUpdate and before delayed
			// destroys and level loads; Unity calls OnGUI once for each GUI event, so at least
			// twice a frame (layout and repaint).
			if (guiPass != null)
				guiPass();
			foreach (var entry in destroyQueue.ToArray())
			{
				if (entry.Value <= Time.time + 1e-4)
				{
					destroyQueue.Remove(entry);
					DestroyNow(entry.Key);
				}
			}
			if (pendingLevel.HasValue)
			{
				int index = pendingLevel.Value;
				pendingLevel = null;
				LoadNow(index, index.ToString());
			}
		}

		/// <summary>The IMGUI pass, run after LateUpdate each frame.</summary>
		internal static Action guiPass = GuiPass;

		// ---- objects ----

		internal static void Register(GameObject go)
		{
			if (!go.isAsset)
				objects.Add(go);
		}

		/// <summary>The live objects of the current level and the kept ones, in creation order.</summary>
		public static GameObject[] SceneObjects() { return objects.Where(g => !g.destroyed).ToArray(); }

		static bool Live(Behaviour b) { return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy; }

		static IEnumerable<MonoBehaviour> Behaviours()
		{
			return SceneObjects().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToArray();
		}

		internal static void Broadcast(string message, bool enabledOnly, params object[] args)
		{
			foreach (MonoBehaviour b in Behaviours())
				if (enabledOnly ? Live(b) : (!b.destroyed && b.gameObject.activeInHierarchy))
					Call(b, message, args);
		}

		internal static void ComponentAdded(Component c)
		{
			if (c.gameObject.isAsset || !(c is MonoBehaviour))
				return;
			if (deferAwake > 0)
				awakeQueue.Add(c);
			else if (c.gameObject.activeInHierarchy)
				Wake(c);
		}

		static void Wake(Component c)
		{
			if (awoken.Contains(c) || c.destroyed)
				return;
			awoken.Add(c);
			Call(c, "Awake");
			if (c is Behaviour && ((Behaviour)c).enabled && !c.destroyed)
				Call(c, "OnEnable");
		}

		static void FlushAwake()
		{
			Component[] queued = awakeQueue.ToArray();
			awakeQueue.Clear();
			foreach (Component c in queued)
				if (!c.destroyed && c.gameObject.activeInHierarchy)
					Wake(c);
		}

		static IEnumerable<GameObject> ActiveSubtree(GameObject go)
		{
			yield return go;
			foreach (Transform child in go.transform.children.ToArray())
				if (child.gameObject.activeSelf)
					foreach (GameObject g in ActiveSubtree(child.gameObject))
						yield return g;
		}

		internal static void ActivationChanged(GameObject go, bool nowActive)
		{
			if (go.isAsset)
				return;
			foreach (GameObject g in ActiveSubtree(go).ToArray())
			{
				foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToArray())
				{
					if (nowActive)
					{
						if (deferAwake > 0 && !awoken.Contains(b))
							awakeQueue.Add(b);
						else if (!awoken.Contains(b))
							Wake(b);
						else if (b.enabled)
							Call(b, "OnEnable");
					}
					else
					{
						if (awoken.Contains(b) && b.enabled)
							Call(b, "OnDisable");
						StopCoroutines(b);
					}
				}
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (b.gameObject.isAsset || !awoken.Contains(b) || !b.gameObject.activeInHierarchy)
				return;
			Call(b, b.enabled ? "OnEnable" : "OnDisable");
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			destroyQueue.Add(new KeyValuePair<Object, double>(obj, Time.time + delay));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed)
				return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				foreach (Transform child in go.transform.children.ToArray())
					DestroyNow(child.gameObject);
				foreach (Component c in go.components.ToArray())
					DestroyComponent(c);
				if (go.transform.parent != null)
					go.transform.parent.children.Remove(go.transform);
				go.destroyed = true;
				objects.Remove(go);
				return;
			}
			Component comp = obj as Component;
			if (comp != null)
			{
				DestroyComponent(comp);
				comp.gameObject.components.Remove(comp);
				return;
			}
			obj.destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c.destroyed)
				return;
			Behaviour b = c as Behaviour;
			if (b != null && awoken.Contains(b))
			{
				if (b.enabled && b.gameObject.activeInHierarchy)
					Call(b, "OnDisable");
				Call(b, "OnDestroy");
			}
			if (c is MonoBehaviour)
				StopCoroutines((MonoBehaviour)c);
			c.destroyed = true;
			awoken.Remove(c);
			started.Remove(c);
		}

		// ---- levels ----

		internal static string LevelName(int index) { return index >= 0 && index < levels.Count ? levels[index].name : null; }
		internal static int LevelIndex(string name) { return levels.FindIndex(l => l.name == name); }

		internal static void RequestLoad(int index, string asked)
		{
			if (index < 0 || index >= levels.Count)
			{
				Debug.LogError("Level '" + asked + "' couldn't be loaded: it is not built yet (no level of that index or name is registered).");
				return;
			}
			pendingLevel = index;
		}

		static void LoadNow(int index, string asked)
		{
			if (index < 0 || index >= levels.Count)
			{
				RequestLoad(index, asked);
				return;
			}
			foreach (GameObject go in SceneObjects())
				if (go.transform.parent == null && !go.keptAcrossLoads)
					DestroyNow(go);
			destroyQueue.RemoveAll(e => e.Key.destroyed);
			loadedLevel = index;
			loadedNamedLevel = null;
			deferAwake++;
			try { levels[index].build(); }
			finally { deferAwake--; }
			FlushAwake();
			Broadcast("OnLevelWasLoaded", false, index);
		}

		// ---- Resources ----

		internal static Object LoadResource(string path, Type type)
		{
			Func<GameObject> build;
			if ((type == null || type.IsAssignableFrom(typeof(GameObject))) && prefabBuilders.TryGetValue(path, out build))
			{
				GameObject prefab;
				if (!prefabs.TryGetValue(path, out prefab) || prefab.destroyed)
					prefabs[path] = prefab = BuildAsset(build);
				return prefab;
			}
			if (type == null || type == typeof(Object) || type == typeof(GameObject) || !typeof(Object).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type))
				return null;
			string key = type.FullName + ":" + path;
			Object asset;
			if (!placeholders.TryGetValue(key, out asset) || asset.destroyed)
			{
				asset = (Object)Activator.CreateInstance(type, true);
				asset.name = path;
				placeholders[key] = asset;
			}
			return asset;
		}

		// ---- Instantiate ----

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null)
				throw new ArgumentException("The Object you want to instantiate is null.");
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			deferAwake++;
			GameObject copy;
			try
			{
				copy = CloneTree(source, null, map);
				copy.name = source.name + "(Clone)";
				copy.transform.position = position ?? source.transform.position;
				copy.transform.rotation = rotation ?? source.transform.rotation;
				foreach (var pair in map.ToArray())
					if (pair.Key is Component && !(pair.Key is Transform))
						CopyFields(pair.Key, pair.Value, map);
			}
			finally { deferAwake--; }
			FlushAwake();
			return original is Component ? map[original] : copy;
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name);
			copy.active = source.active;
			copy.tag = source.tag;
			copy.layer = source.layer;
			map[source] = copy;
			map[source.transform] = copy.transform;
			if (parent != null)
				copy.transform.SetParent(parent, false);
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localRotation = source.transform.localRotation;
			copy.transform.localScale = source.transform.localScale;
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed)
					continue;
				Component componentCopy = (Component)Activator.CreateInstance(c.GetType(), true);
				componentCopy.gameObject = copy;
				copy.components.Add(componentCopy);
				map[c] = componentCopy;
			}
			foreach (Transform child in source.transform.children)
				CloneTree(child.gameObject, copy.transform, map);
			foreach (Component componentCopy in copy.components)
				ComponentAdded(componentCopy);
			return copy;
		}

		static IEnumerable<FieldInfo> CopiedFields(Type type)
		{
			bool standIn = type.Assembly == typeof(UnityHost).Assembly;
			for (Type t = type; t != null && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || f.IsInitOnly && !standIn)
						continue;
					if (standIn || f.IsPublic || f.IsDefined(typeof(SerializeField), false))
						yield return f;
				}
			}
		}

		static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in CopiedFields(from.GetType()))
				f.SetValue(to, CloneValue(f.GetValue(from), map));
			if (from is Behaviour)
				((Behaviour)to).enabled = ((Behaviour)from).enabled;
		}

		static object CloneValue(object value, Dictionary<Object, Object> map)
		{
			if (value == null || value is string || value.GetType().IsValueType || value is Delegate)
				return value;
			Object obj = value as Object;
			if (obj != null)
			{
				Object mapped;
				return map.TryGetValue(obj, out mapped) ? mapped : obj;
			}
			Array array = value as Array;
			if (array != null)
			{
				Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
					copy.SetValue(CloneValue(array.GetValue(i), map), i);
				return copy;
			}
			Type type = value.GetType();
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value)
					copy.Add(CloneValue(item, map));
				return copy;
			}
			if (type.IsSerializable && type.IsClass)
			{
				object copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
				foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					f.SetValue(copy, CloneValue(f.GetValue(value), map));
				return copy;
			}
			// Any other reference type, such as a Dictionary or a class not marked serializable,
			// is shared, so the clone's field points to the source's own instance; Unity does not
			// serialize such fields, so its clone keeps what its own field initializer made.
			return value;
		}

		// ---- messages ----

		internal static MethodInfo FindMethod(Type type, string name, int argCount)
		{
			string key = type.FullName + "." + name + "/" + argCount;
			MethodInfo found;
			if (methods.TryGetValue(key, out found))
				return found;
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argCount);
			methods[key] = found;
			return found;
		}

		/// <summary>Calls a message by name whatever its access; one returning IEnumerator starts as a coroutine.</summary>
		internal static bool Call(Component target, string name, params object[] args)
		{
			MethodInfo m = FindMethod(target.GetType(), name, args.Length);
			if (m == null && args.Length == 1)
			{
				m = FindMethod(target.GetType(), name, 0);
				args = new object[0];
			}
			if (m == null)
				return false;
			try
			{
				object[] converted = args.Select((a, i) => Convert(a, m.GetParameters()[i].ParameterType)).ToArray();
				object result = m.Invoke(target, converted);
				// Any message that returns IEnumerator starts a coroutine here, Update and the
				// other per-frame messages included, whereas Unity rejects those as coroutines
				// with a script error.
				if (result is IEnumerator)
					StartCoroutine((MonoBehaviour)target, (IEnumerator)result);
			}
			catch (TargetInvocationException e)
			{
				ReportException(e.InnerException);
			}
			return true;
		}

		static object Convert(object value, Type type)
		{
			if (value == null || type.IsInstanceOfType(value))
				return value;
			if (type.IsEnum)
				return Enum.Parse(type, value.ToString(), true);
			return System.Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
		}

		internal static void ReportException(Exception e)
		{
			string text = e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace;
			errors.Add(text);
			Debug.Log(text);
		}

		internal static bool SendMessage(GameObject go, string name, object value)
		{
			bool received = false;
			foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToArray())
				if (!b.destroyed)
					received |= value == null ? Call(b, name) : Call(b, name, value);
			return received;
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator body)
		{
			Routine r = new Routine { owner = owner, body = body };
			routines.Add(r);
			Step(r);
			return r.handle;
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Routine r in routines.Where(r => r.owner == (object)owner).ToArray())
			{
				routines.Remove(r);
				r.handle.done = true;
			}
		}

		static void Step(Routine r)
		{
			r.steppedFrame = frameCount;
			bool more;
			try { more = r.body.MoveNext(); }
			catch (Exception e)
			{
				ReportException(e);
				more = false;
			}
			if (!more)
			{
				routines.Remove(r);
				r.handle.done = true;
				return;
			}
			object current = r.body.Current;
			// Any yield value not tested below, such as null, WaitForEndOfFrame or
			// WaitForFixedUpdate, sets no wait and resumes in the next frame's coroutine pass
			// after Update; Unity resumes WaitForEndOfFrame at the end of the same frame and
			// WaitForFixedUpdate after the physics step.
			if (current is WaitForSeconds)
			{
				double until = Time.time + ((WaitForSeconds)current).seconds;
				r.waiting = () => Time.time + 1e-4 < until;
			}
			else if (current is Coroutine)
			{
				Coroutine inner = (Coroutine)current;
				r.waiting = () => !inner.done;
			}
			else if (current is IEnumerator)
			{
				Coroutine inner = StartCoroutine(r.owner, (IEnumerator)current);
				r.waiting = () => !inner.done;
			}
			else if (current is IWaitable)
			{
				IWaitable w = (IWaitable)current;
				r.waiting = () => w.keepWaiting;
			}
			else
				r.waiting = null;
		}

		static void ResumeCoroutines()
		{
			foreach (Routine r in routines.ToArray())
			{
				if (!routines.Contains(r) || r.steppedFrame == frameCount)
					continue;
				if (r.owner.destroyed || !r.owner.gameObject.activeInHierarchy)
				{
					routines.Remove(r);
					r.handle.done = true;
					continue;
				}
				if (r.waiting == null || !r.waiting())
					Step(r);
			}
		}
	}

	/// <summary>A yield value that holds a coroutine while keepWaiting is true (WWW).</summary>
	internal interface IWaitable
	{
		bool keepWaiting { get; }
	}
}
