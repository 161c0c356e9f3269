// Stand-in for UnityEngine: the small members the menu scripts add to existing types.
namespace UnityEngine
{
	public partial struct Color
	{
		public static Color operator *(Color c, float d) { return new Color(c.r * d, c.g * d, c.b * d, c.a * d); }
	}

	public static partial class Debug
	{
		public static void DrawLine(Vector3 start, Vector3 end) { }
	}
}
