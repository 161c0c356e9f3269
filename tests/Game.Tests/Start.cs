using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the program as the start command does: a fresh data folder, the levels registered, a level loaded.</summary>
public abstract class GameTest : IDisposable
{
	protected readonly string dataFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		Directory.CreateDirectory(dataFolder);
		Restart("Boot");
	}

	/// <summary>A new run of the program on the same data folder.</summary>
	protected void Restart(string level)
	{
		UnityHost.Reset(dataFolder);
		GoogleMobileAdsUnity.bannerView = null;
		GoogleMobileAdsUnity.interstitial = null;
		GoogleMobileAdsUnity.logValue = string.Empty;
		Program.Register();
		UnityHost.StartLevel(level);
	}

	/// <summary>A saved profile: the Roadster bought and selected, with its blue body and the Mesh rim.</summary>
	protected static void SaveOwnedCustomisedRoadster()
	{
		CodeStage.AntiCheat.PlayerPrefsObscured.SetString("vehicle_1", "true");
		CodeStage.AntiCheat.PlayerPrefsObscured.SetInt("selectedVehicle", 1);
		CodeStage.AntiCheat.PlayerPrefsObscured.SetString("vehicle_1_indexBodyColor_1", "true");
		CodeStage.AntiCheat.PlayerPrefsObscured.SetInt("vehicle_1_selectedBodyColor", 1);
		CodeStage.AntiCheat.PlayerPrefsObscured.SetString("vehicle_1_indexRim_2", "2");
		CodeStage.AntiCheat.PlayerPrefsObscured.SetInt("vehicle_1_selectedRim", 2);
	}

	protected static T Find<T>() where T : UnityEngine.Object
	{
		return (T)UnityEngine.Object.FindObjectOfType(typeof(T));
	}

	public void Dispose()
	{
		Directory.Delete(dataFolder, true);
	}
}
