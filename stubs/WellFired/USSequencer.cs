// Stand-in for WellFired's uSequencer (USSequencer): the menu's intro camera/lights sequence.
// Nothing is animated here; the sequencer keeps whether it is playing.
using UnityEngine;

namespace WellFired
{
	public class USSequencer : MonoBehaviour
	{
		bool playing;

		public bool IsPlaying { get { return playing; } }

		public void Play() { playing = true; }
		public void Pause() { playing = false; }
		public void Stop() { playing = false; }
	}
}
