// Stand-in for UnityEngine's SystemInfo and QualitySettings, the members the options screen uses.
// The device is this machine: its memory is what the runtime may use; there is no graphics card,
// so it has no graphics memory. Nothing is rendered: QualitySettings keeps the texture limit.
namespace UnityEngine
{
	public static partial class SystemInfo
	{
		/// <summary>The machine's memory in megabytes.</summary>
		public static int systemMemorySize { get { return (int)(System.GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }

		/// <summary>The graphics card's memory in megabytes: none here.</summary>
		public static int graphicsMemorySize { get { return 0; } }
	}

	public static partial class QualitySettings
	{
		/// <summary>Mip levels dropped from every texture: 0 full resolution, 1 half.</summary>
		public static int masterTextureLimit;
	}
}
