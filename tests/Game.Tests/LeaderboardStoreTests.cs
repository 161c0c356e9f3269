/*
 * Checks how CountryDetection chooses the player's country. A saved, known country code wins over
 * the device culture. A saved code it does not know falls back to the culture's region. With no
 * region at all, the code stays empty. LocateOn sets the current culture only while the locate
 * coroutine runs for one frame, then puts the earlier culture back.
 */
using System.Globalization;
using UnityEngine;
using Xunit;

public class LeaderboardStoreTests : GameTest
{
	static CountryDetection LocateOn(string deviceCulture)
	{
		CultureInfo before = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = new CultureInfo(deviceCulture);
		// ClearCachedData drops cached culture and region data so that the new culture is seen.
		// The finally block restores the process culture even when locating throws.
		CultureInfo.CurrentCulture.ClearCachedData();
		try
		{
			CountryDetection detection = new GameObject("CountryDetection").AddComponent<CountryDetection>();
			detection.StartCoroutine(detection.Locate());
			// A single frame is enough for the Locate coroutine to finish, as the done flag shows.
			UnityHost.RunFrames(1);
			return detection;
		}
		finally
		{
			CultureInfo.CurrentCulture = before;
			CultureInfo.CurrentCulture.ClearCachedData();
		}
	}

	[Fact]
	public void TheSavedCountryWinsOverTheDeviceRegion()
	{
		PlayerPrefs.SetString("CountryCode", "FR");
		CountryDetection detection = LocateOn("en-GB");
		Assert.True(detection.done);
		Assert.Equal("FR", detection.countryCode);
		Assert.Equal("France", detection.countryName);
		Assert.Equal("Europe", detection.continentName);
	}

	[Fact]
	public void WithoutASavedCountryTheRegionIsTakenElseNone()
	{
		// "XX" is not accepted as a saved country, so the device region BR is used instead.
		PlayerPrefs.SetString("CountryCode", "XX");
		CountryDetection detection = LocateOn("pt-BR");
		Assert.Equal("BR", detection.countryCode);
		Assert.Equal("Brazil", detection.countryName);
		Assert.Equal("South America", detection.continentName);

		PlayerPrefs.DeleteKey("CountryCode");
		// The empty culture name gives the invariant culture, which has no region, so the code
		// stays empty while done is still set.
		detection = LocateOn("");
		Assert.True(detection.done);
		Assert.Equal(string.Empty, detection.countryCode);
	}
}
