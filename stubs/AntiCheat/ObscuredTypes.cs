// Stand-in for CodeStage.AntiCheat (Anti-Cheat Toolkit). The obscured types hold the plain values
// here; PlayerPrefsObscured keeps its values beside PlayerPrefs under keys of its own.
using System;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	[Serializable]
	public struct ObscuredInt : IFormattable
	{
		/// <summary>
		/// The value is kept as given, unlike the toolkit, which keeps obscured values encrypted in
		/// memory.
		/// </summary>
		readonly int value;
		ObscuredInt(int value) { this.value = value; }
		public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }
		public static implicit operator int(ObscuredInt value) { return value.value; }
		public override string ToString() { return value.ToString(); }
		public string ToString(string format, IFormatProvider provider) { return value.ToString(format, provider); }
	}

	[Serializable]
	public struct ObscuredFloat
	{
		readonly float value;
		ObscuredFloat(float value) { this.value = value; }
		public static implicit operator ObscuredFloat(float value) { return new ObscuredFloat(value); }
		public static implicit operator float(ObscuredFloat value) { return value.value; }
	}
}

namespace CodeStage.AntiCheat
{
	public static class PlayerPrefsObscured
	{
		const string Prefix = "obscured:";
		public static int GetInt(string key, int defaultValue) { return PlayerPrefs.store.Get(Prefix + key, defaultValue); }
		public static float GetFloat(string key, float defaultValue) { return PlayerPrefs.store.Get(Prefix + key, defaultValue); }
		public static string GetString(string key, string defaultValue) { return PlayerPrefs.store.Get(Prefix + key, defaultValue); }
		public static void SetInt(string key, int value) { PlayerPrefs.store.Set(Prefix + key, value); }
		public static void SetFloat(string key, float value) { PlayerPrefs.store.Set(Prefix + key, value); }
		public static void SetString(string key, string value) { PlayerPrefs.store.Set(Prefix + key, value); }
		public static void Save() { PlayerPrefs.Save(); }

		/// <summary>Refuses: the values the game hides are not decoded here (see README).</summary>
		public static string DecryptValue(string value)
		{
			throw new NotSupportedException("PlayerPrefsObscured.DecryptValue: hidden values are not decoded in this build.");
		}
	}
}
