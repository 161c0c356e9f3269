// Host hooks of the engine stand-in for named levels: tool scenes outside the build order that an
// editor user opens by name (Recorder, Mixer, Replay). They have no index: while one is loaded,
// loadedLevel is -1 and loadedLevelName is its name; LoadLevel and CanStreamedLevelBeLoaded do not see them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static partial class UnityHost
	{
		static readonly Dictionary<string, Action> namedLevels = new Dictionary<string, Action>();
		internal static string loadedNamedLevel;

		public static void RegisterNamedLevel(string name, Action build) { namedLevels[name] = build; }

		/// <summary>Builds the named level as StartLevel does a numbered one; false if no level has that name.</summary>
		static bool StartNamedLevel(string name)
		{
			Action build;
			if (!namedLevels.TryGetValue(name, out build))
				return false;
			foreach (GameObject go in SceneObjects())
				if (go.transform.parent == null && !go.keptAcrossLoads)
					DestroyNow(go);
			destroyQueue.RemoveAll(e => e.Key.destroyed);
			loadedLevel = -1;
			loadedNamedLevel = name;
			deferAwake++;
			try { build(); }
			finally { deferAwake--; }
			FlushAwake();
			Broadcast("OnLevelWasLoaded", false, -1);
			return true;
		}
	}
}
