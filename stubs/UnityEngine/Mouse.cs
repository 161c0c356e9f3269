// Stand-in for UnityEngine's mouse input: the buttons are the keys Mouse0, Mouse1 and Mouse2 (down in
// one frame, up in the next); the pointer holds the position last given by the host.
namespace UnityEngine
{
	public static partial class Input
	{
		/// <summary>Host hook: where the pointer is from now on.</summary>
		internal static Vector3 pointer;

		public static Vector3 mousePosition { get { return pointer; } }
		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
	}
}
