// Stand-in for UnityEngine's assets and components that only hold state here (no renderer, audio
// device or physics): materials, textures, meshes, renderers, GUI elements, cameras, particles,
// audio and rigid bodies.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public partial class Texture : Object { }
	public partial class Cubemap : Texture { }
	public partial class Mesh : Object { }

	public partial class Material : Object
	{
		internal readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		internal readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		internal readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

		public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }
		public void SetTexture(string propertyName, Texture texture) { textures[propertyName] = texture; }
		public void SetColor(string propertyName, Color color) { colors[propertyName] = color; }
	}

	public partial class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		public Material material
		{
			set { sharedMaterial = value; }
		}
	}
	public partial class MeshRenderer : Renderer { }

	public partial class MeshFilter : Component
	{
		public Mesh mesh;
	}

	public partial class GUITexture : Behaviour
	{
		public Texture texture;
		public Rect pixelInset;
	}

	public partial class GUIText : Behaviour
	{
		public string text = string.Empty;
	}

	public partial class Camera : Behaviour
	{
		/// <summary>The active camera whose object is tagged or named MainCamera.</summary>
		public static Camera main
		{
			get
			{
				return UnityHost.SceneObjects()
					.Where(g => g.activeInHierarchy && (g.tag == "MainCamera" || g.name == "MainCamera"))
					.Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
			}
		}
	}

	public partial class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public float mass = 1f;
		public bool isKinematic;
	}

	public partial class AudioClip : Object
	{
		/// <summary>Seconds; a placeholder clip is silent and one second long unless the start says otherwise.</summary>
		public float length = 1f;
	}

	/// <summary>Plays nothing: isPlaying holds from Play until the clip's length of game time has passed.</summary>
	public partial class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		float playingUntil = -1f;
		internal int oneShots;

		public bool isPlaying { get { return playingUntil >= 0 && (loop || Time.time < playingUntil); } }
		public void Play() { playingUntil = Time.time + (clip != null ? clip.length : 0f); }
		public void Stop() { playingUntil = -1f; }
	}
}
