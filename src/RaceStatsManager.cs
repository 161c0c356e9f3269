/*
 * Holds the stats panel's labels and flag sprite, which the race manager fills when a race ends,
 * showing dashes after a failed race.
 */
using UnityEngine;

public class RaceStatsManager : MonoBehaviour {

	public UILabel playerName;
	public UISprite flag;
	public UILabel trackName;
	public UILabel raceTime;
	public UILabel racePoints;
	public UILabel totalPoints;
	public UILabel cashEarned;
	public UILabel longestDrift;
	public UILabel topDriftSpeed;
	public UILabel biggestDriftAngle;
	public UILabel closestDriftToWall;

}
