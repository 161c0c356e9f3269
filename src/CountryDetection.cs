using UnityEngine;
using System.Collections;
using System.Globalization;

/// <summary>
/// Knows the player's country: the one picked on a flag (saved as PlayerPrefs "CountryCode"), else the
/// device's region. Lives in the Boot level and is kept across loads; the menu and the races read it.
/// </summary>
public class CountryDetection : MonoBehaviour {
	
	public bool done;
	public string countryCode = string.Empty;
	public string countryName = string.Empty;
	public string continentName = string.Empty;
	public CountryData countryData = new CountryData();
	
	public IEnumerator Locate()
	{
		string code = countryData.ParseCountryCode(PlayerPrefs.GetString("CountryCode"));
		if(code == "XX")
		{
			code = countryData.ParseCountryCode(RegionInfo.CurrentRegion.TwoLetterISORegionName);
		}
		
		// With no country known the code stays empty, and the flags keep their default.
		if(code != "XX")
		{
			countryCode = code;
			countryName = countryData.GetCountryName(code);
			continentName = countryData.GetContinentName(code);
		}
		
		done = true;
		yield break;
	}
}
