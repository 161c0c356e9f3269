// Stand-in for UnityEngine's mouse input: a button given by the host (`mouse BUTTON down|up`) is down
// (GetMouseButtonDown, in IMGUI.cs) or up in the next frame and held from down to up; the pointer holds
// the position last given by the host.
using System.Collections.Generic;

namespace UnityEngine
{
	public static partial class Input
	{
		/// <summary>Host hook: where the pointer is from now on.</summary>
		internal static Vector3 pointer;
		internal static readonly HashSet<int> heldButtons = new HashSet<int>();

		public static Vector3 mousePosition { get { return pointer; } }
		public static bool GetMouseButton(int button) { return heldButtons.Contains(button); }
		public static bool GetMouseButtonUp(int button) { return !mouseDown && mouseButton == button; }
	}
}
