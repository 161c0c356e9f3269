using System.Collections.Generic;
using System.IO;
using System.Reflection;

/// <summary>
/// The world's ISO 3166 country codes with their names and continents, read from the table
/// Countries.csv that ships inside the game (one "code,name,continent" a line; a name may hold commas).
/// </summary>
public class CountryData
{
	private class Country
	{
		public string name;
		public string continent;
	}
	
	private static Dictionary<string, Country> countries;
	
	private static Dictionary<string, Country> Countries
	{
		get
		{
			if(countries == null)
			{
				countries = new Dictionary<string, Country>();
				using(StreamReader reader = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("Countries.csv")))
				{
					reader.ReadLine();
					for(string line = reader.ReadLine(); line != null; line = reader.ReadLine())
					{
						int first = line.IndexOf(',');
						int last = line.LastIndexOf(',');
						if(first > 0 && last > first)
						{
							countries[line.Substring(0, first)] = new Country { name = line.Substring(first + 1, last - first - 1), continent = line.Substring(last + 1) };
						}
					}
				}
			}
			return countries;
		}
	}
	
	/// <summary>The flag sprite name for a stored country code (flags are named by code), "XX" when unknown.</summary>
	public string ParseCountryCode(string code)
	{
		string key = (code + string.Empty).Trim().ToUpperInvariant();
		return Countries.ContainsKey(key) ? key : "XX";
	}
	
	public string GetCountryName(string code)
	{
		Country country;
		return Countries.TryGetValue(ParseCountryCode(code), out country) ? country.name : string.Empty;
	}
	
	public string GetContinentName(string code)
	{
		Country country;
		return Countries.TryGetValue(ParseCountryCode(code), out country) ? country.continent : string.Empty;
	}
}
