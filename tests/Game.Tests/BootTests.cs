/*
 * Covers the start-up path and the helpers the Boot level's PersistentData offers. The first frame
 * hands over from Boot to the menu while the same PersistentData object stays alive, and
 * first-start defaults are saved and read back after a simulated relaunch (Shutdown then Restart).
 * The banner and interstitial wrappers must accept calls in any order or repeated. Car
 * customisation swaps body textures, rim meshes and rim material values. Encryption must throw.
 * Results are read through Find, the garage car's components and the static fields of
 * GoogleMobileAdsUnity.
 */
using System;
using System.Linq;
using GoogleMobileAds.Api;
using UnityEngine;
using Xunit;

public class BootTests : GameTest
{
	[Fact]
	public void StartKeepsTheDataAndMovesOnToTheMenu()
	{
		PersistentData data = Find<PersistentData>();
		Assert.Equal("Textures/Splash", data.guiSplashTexture.texture.name);

		// One frame is enough for Boot to load level 1, the menu. Finding the very same
		// PersistentData afterwards shows it is carried across the level load and not rebuilt.
		UnityHost.RunFrames(1);
		Assert.Equal(1, Application.loadedLevel);
		Assert.Same(data, Find<PersistentData>());
		Assert.NotNull(Find<MenuManager>());
		// With no saved prefs a first start gives 500 cash and generates a player name of
		// "Drifter_" followed by digits.
		Assert.Equal(500, (int)data.cash);
		string name = PlayerPrefs.GetString("playerName");
		Assert.Matches("^Drifter_[0-9]+$", name);

		// Shutdown plus Restart("Boot") acts as a second launch, so the name must come back from
		// PlayerPrefs and not be generated again.
		UnityHost.Shutdown();
		Restart("Boot");
		UnityHost.RunFrames(1);
		Assert.Equal(name, PlayerPrefs.GetString("playerName"));
		Assert.Empty(UnityHost.errors);
	}

	[Fact]
	public void BannersAreSafeToRepeatAndComeBackAfterADestroy()
	{
		PersistentData data = Find<PersistentData>();
		// Show, hide and destroy are all called before any banner was requested; none may throw,
		// and no banner is left behind.
		data.ShowBanner();
		data.HideBanner();
		data.DestroyBanner();
		Assert.Null(GoogleMobileAdsUnity.bannerView);

		data.RequestBanner();
		BannerView first = GoogleMobileAdsUnity.bannerView;
		// A second request reuses the existing banner instead of building a new one. The ad load
		// is reported through the failure handler, as its logged message shows.
		data.RequestBanner();
		Assert.Same(first, GoogleMobileAdsUnity.bannerView);
		Assert.StartsWith("HandleFailedToReceiveAd event received with message: ", GoogleMobileAdsUnity.logValue);

		data.ShowBanner();
		Assert.True(first.shown);
		data.HideBanner();
		Assert.False(first.shown);
		data.DestroyBanner();
		// A second destroy is tolerated. A request after a destroy must build a new banner object.
		data.DestroyBanner();
		Assert.True(first.destroyed);
		data.RequestBanner();
		Assert.NotSame(first, GoogleMobileAdsUnity.bannerView);
	}

	[Fact]
	public void InterstitialReportsTheFailedLoadAndIsNotShown()
	{
		GoogleMobileAdsUnity.RequestInterstitial();
		Assert.StartsWith("HandleInterstitialFailedToLoad event received with message: ", GoogleMobileAdsUnity.logValue);
		// After the failed load, showing only logs that the interstitial is not ready.
		GoogleMobileAdsUnity.ShowInterstitial();
		Assert.Equal("Interstitial is not ready yet.", GoogleMobileAdsUnity.logValue);
	}

	[Fact]
	public void CarCustomisationChangesBodyRimsAndRimColour()
	{
		PersistentData data = Find<PersistentData>();
		GameObject car = (GameObject)UnityEngine.Object.Instantiate(Resources.Load(data.vehicles[1].prefabPath + "_Garage"), Vector3.zero, Quaternion.identity);

		// Rim colour 1 is applied before any rim was put on the car, and rim 2's material must get
		// no colour from it.
		data.ChangeRimColor(1);
		Assert.Empty(data.rims[2].rimMaterial.colors);

		data.ChangeBodyColor(car, 1, 1);
		Material body = car.GetComponentInChildren<BodyWithSubstace>().renderer.sharedMaterial;
		Assert.Equal(data.vehicles[1].bodyColors[1].texturePath, body.textures["_MainTex"].name);

		data.ChangeRim(car, 2);
		// The meshes are crossed over: wheels of the left-hand component get the rim's right mesh,
		// and the two right-hand wheels get its left mesh.
		foreach (WheelWithSubstaceLeft wheel in car.GetComponentsInChildren<WheelWithSubstaceLeft>())
		{
			Assert.Same(data.rims[2].rimMaterial, wheel.GetComponentInChildren<MeshRenderer>().sharedMaterial);
			Assert.Equal(data.rims[2].rightRimMeshPath, wheel.GetComponentInChildren<MeshFilter>().mesh.name);
		}
		Assert.Equal(2, car.GetComponentsInChildren<WheelWithSubstaceRight>().Length);
		foreach (WheelWithSubstaceRight wheel in car.GetComponentsInChildren<WheelWithSubstaceRight>())
			Assert.Equal(data.rims[2].leftRimMeshPath, wheel.GetComponentInChildren<MeshFilter>().mesh.name);

		Material rim = data.rims[2].rimMaterial;
		// In garage mode the rim gets full shininess, no Fresnel, the garage cubemap and, for
		// colour 1, a spec colour of (0, 1, 1).
		data.garageMode = true;
		data.ChangeRimColor(1);
		Assert.Equal(1f, rim.floats["_Shininess"]);
		Assert.Equal(0f, rim.floats["_Fresnel"]);
		Assert.Same(data.garageRimCubemap, rim.textures["_SpecCubeIBL"]);
		Assert.Equal(new Color(0, 1, 1), rim.colors["_SpecColor"]);

		data.garageMode = false;
		data.ChangeRimColor(2);
		Assert.Equal(0.5f, rim.floats["_Fresnel"]);
		Assert.Same(data.raceRimCubemap, rim.textures["_SpecCubeIBL"]);
		Color gold = data.rimColors[2].rimColor;
		// In race mode the spec colour is the per-channel complement of the chosen rim colour. For
		// example, a green channel of 0.84 becomes 1 − 0.84 = 0.16.
		Assert.Equal(new Color(1 - gold.r, 1 - gold.g, 1 - gold.b), rim.colors["_SpecColor"]);
	}

	[Fact]
	public void CryptoRefusesBecauseTheKeyIsHidden()
	{
		// Both directions throw NotSupportedException for any input, plain or base64-looking.
		Assert.Throws<NotSupportedException>(() => Crypto.Encrypt("score"));
		Assert.Throws<NotSupportedException>(() => Crypto.Decrypt("c2NvcmU="));
	}
}
