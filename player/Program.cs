using System;
using UnityEngine;

/// <summary>
/// The start: registers the levels (in build order) and prefabs, loads level 0 or the level named
/// on the command line, runs a frame, then reads typed commands until quit or end of input.
/// </summary>
public static class Program
{
	/// <summary>Registers every level and prefab with the engine stand-in, as the build settings did.</summary>
	public static void Register()
	{
		UnityHost.RegisterLevel("Boot", BootLevel.Build);
		UnityHost.RegisterLevel("Menu", MenuLevel.Build);
		RaceLevel.Register();
		BootLevel.RegisterPrefabs();
		UnityHost.RegisterNamedLevel("Replay", ReplayLevel.Build);
		UnityHost.RegisterNamedLevel("Recorder", RecorderLevel.Build);
		RecorderLevel.RegisterPrefabs();
		UnityHost.RegisterNamedLevel("Mixer", MixerLevel.Build);
	}

	public static int Main(string[] args)
	{
		Register();
		UnityHost.StartLevel(args.Length > 0 ? args[0] : "0");
		UnityHost.RunFrames(1);
		Commands commands = new Commands(Console.Out);
		string line;
		while (!UnityHost.quitRequested && (line = Console.ReadLine()) != null)
		{
			if (!commands.Run(line))
				break;
		}
		UnityHost.Shutdown();
		return 0;
	}
}
