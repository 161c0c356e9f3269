// Stand-in for UnityEngine: the AudioSource members the race's sound sources set (3D distances, pitch)
// and the one-shot with a volume scale. Nothing is heard; one-shots are counted.
namespace UnityEngine
{
	public partial class AudioSource
	{
		public float minDistance = 1f;
		public float maxDistance = 500f;
		public float pitch = 1f;

		public void PlayOneShot(AudioClip clip, float volumeScale) { oneShots++; }
	}
}
