/*
 * Serializable data records for championship progress and vehicle customization. Championship
 * nests an array of Track entries with medal and point fields. Vehicle holds arrays of BodyColor
 * and OwnedRim entries, together with integer selections into them.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Runtime.Serialization.Formatters.Binary;

[System.Serializable]
public class Championship {
	public enum Medal {none, bronze, silver, gold};
	public bool locked;
	public bool onlyInPaidVersion;
	public string name;
	public Medal cup;
	public Medal minCupForPrevChampToUnlock;//the minimum position in the previews championship required to unlock this one
	public Track[] tracks;
	
	[System.Serializable]
	public class Track {
		public int index;
		public Medal medal;
		/// <summary>
		/// Track scores use ObscuredInt from the anti-cheat library, so they are held in an encoded
		/// form in memory rather than as plain ints; maxPoints starts at zero.
		/// </summary>
		public ObscuredInt points;
		public ObscuredInt maxPoints = 0;
		public int minimumPointsForGold;
		public int minimumPointsForSilver;
		public int minimumPointsForBronze;
	}
}


[System.Serializable]
public class Vehicle {
	public bool onlyInPaidVersion;
	public string prefabPath;
	public string name;
	public string id;
	public int cost;
	/// <summary>
	/// A vehicle counts as owned unless serialized data or the inspector sets owned to false.
	/// </summary>
	public bool owned = true;
	public BodyColor[] bodyColors;
	public int selectedBodyColor;
	public OwnedRim[] ownedRims;
	public int selectedRim;//selected index of ownedRims array
	
}

[System.Serializable]
public class OwnedRim {
	public int indexRim;
	public string indexColors;
	public int selectedRimColor;
}

[System.Serializable]
public class BodyColor {
	public string texturePath;
	public Color bodyColor1;
	public Color bodyColor2;
	public string name;
	public bool owned;
	public int cost;
}

[System.Serializable]
public class RimColor {
	public Color rimColor;	
	public string name;
	public int cost;
}

[System.Serializable]
public class Rim {
	public Material rimMaterial;
	public string leftRimMeshPath;
	public string rightRimMeshPath;
	public int indexColor;	
	public string name;
	public int cost;
}
