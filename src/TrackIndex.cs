/*
 * Holds a track's position within a championship as an integer set in the editor.
 */
using UnityEngine;

public class TrackIndex : MonoBehaviour {
	public int indexInChampionship;
}
