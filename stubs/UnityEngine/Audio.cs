// Stand-in for UnityEngine's audio listener and DSP clock, and the AudioSource members the menu
// music uses. Nothing is heard: the listener keeps its volume and pause, a source its mute.
namespace UnityEngine
{
	public partial class AudioListener : Behaviour
	{
		public static float volume = 1f;
		public static bool pause;
	}

	public static partial class AudioSettings
	{
		/// <summary>The audio clock in seconds; here it runs with game time.</summary>
		public static double dspTime { get { return Time.time; } }
	}

	public partial class AudioSource
	{
		public bool playOnAwake = true;
		public bool mute;
		public bool ignoreListenerVolume;
		public int timeSamples;

		/// <summary>Plays from the given audio-clock time; it counts as playing from now, as in Unity.</summary>
		public void PlayScheduled(double time) { playingUntil = (float)time + (clip != null ? clip.length : 0f); }
	}
}
