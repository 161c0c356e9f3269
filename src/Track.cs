/*
 * Inspector-editable description of one track as held in PersistentData.tracks: lock state, lap
 * count, bonus time limit, scene index and direction. ParticleColorChanger reads inverseDirection.
 */
using UnityEngine;
using System;
using CodeStage.AntiCheat.ObscuredTypes;

[Serializable()]
public class Track {

	public bool locked;
	public bool onlyInPaidVersion;
	
	[HideInInspector]
	public bool stateChanged;
	
	public string name;
	public string spriteName;
	
	public int numberOfLaps = 2;
	
	public ObscuredInt points = 0;
	
	public int timeLimitForBonus = 100;
	
	public string id;
	
	public string time;
	
	public bool trainingTrack;
	
	public bool freerideMode;
	
	public bool inverseDirection;

	[HideInInspector]
	public bool wrongDirection;

	public int levelIndex;

}
