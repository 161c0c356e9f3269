// Stand-in for UnityEngine.ParticleSystem: nothing is emitted or drawn; it keeps its start colour and
// whether it is playing (from Play until Stop).
namespace UnityEngine
{
	public partial class ParticleSystem : Component
	{
		public Color startColor = Color.white;
		bool playing;

		public bool isPlaying { get { return playing; } }
		public void Play() { playing = true; }
		public void Stop() { playing = false; }
	}
}
