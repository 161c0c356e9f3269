/*
 * Colors a start or finish particle effect for the selected track and plays it. When the track
 * runs in inverse direction it swaps the two colors, so each effect matches where the race really
 * starts and ends.
 */
using UnityEngine;

public class ParticleColorChanger : MonoBehaviour {
	
	private PersistentData persistentData;
	
	public ParticleType particleType;
	
	public enum ParticleType
	{
		StartRace, 
		EndRace
	}
	
	public Color startRaceColor;
	public Color endRaceColor;
	
	void Awake()
	{
		persistentData = FindObjectOfType(typeof(PersistentData)) as PersistentData;
		
		ParticleSystem particleSystem = this.GetComponent<ParticleSystem>();
		
		if(persistentData != null)
		{
			if(persistentData.tracks[persistentData.selectedTrack].inverseDirection)
			{
				if(particleType == ParticleType.StartRace)
				{
					particleSystem.startColor = endRaceColor;
				}else
				{
					particleSystem.startColor = startRaceColor;
				}
			}else
			{
				if(particleType == ParticleType.StartRace)
				{
					particleSystem.startColor = startRaceColor;
				}else
				{
					particleSystem.startColor = endRaceColor;
				}
			}
		}
		
		// Plays even when no PersistentData exists, keeping the system's own color.
		particleSystem.Play();
	}
}
