// Stand-in for UnityEngine's touches (Touch, TouchPhase, Input.touchCount/GetTouch).
// The start gives the touches with a host hook; they hold until others are given.
namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary }

	public partial struct Touch
	{
		public Vector2 position;
		public Vector2 deltaPosition;
		public TouchPhase phase;
	}

	public static partial class Input
	{
		static Touch[] touches = new Touch[0];

		/// <summary>Host hook: the fingers on the screen from now on.</summary>
		internal static void SetTouches(params Touch[] fingers) { touches = fingers; }

		public static int touchCount { get { return touches.Length; } }
		public static Touch GetTouch(int index) { return touches[index]; }
	}
}
