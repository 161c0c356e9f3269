using UnityEngine;

/// <summary>
/// Sits on the player's car and tells RaceManager and the checkpoints when the car faces against
/// the track: each frame the car's heading is compared with the way the waypoints under
/// waypointContainer run (in reverse when the container's WaypointEditor says inverseDirection)
/// at the waypoint nearest to the car. Never set in freeride.
/// </summary>
public class WrongDirectionChecker : MonoBehaviour {

	public GameObject waypointContainer;
	public bool freerideMode;
	public bool wrongDirection;

	void Update() {
		wrongDirection = false;
		if (freerideMode || waypointContainer == null || waypointContainer.transform.childCount < 2) {
			return;
		}
		Transform waypoints = waypointContainer.transform;
		int count = waypoints.childCount;
		int nearest = 0;
		for (int index = 1; index < count; index++) {
			if ((waypoints.GetChild(index).position - transform.position).sqrMagnitude < (waypoints.GetChild(nearest).position - transform.position).sqrMagnitude) {
				nearest = index;
			}
		}
		// The track is a circuit: it runs from the waypoint before the nearest to the one after it.
		Vector3 trackDirection = waypoints.GetChild((nearest + 1) % count).position - waypoints.GetChild((nearest + count - 1) % count).position;
		WaypointEditor waypointEditor = waypointContainer.GetComponent<WaypointEditor>();
		if (waypointEditor != null && waypointEditor.inverseDirection) {
			trackDirection = -trackDirection;
		}
		trackDirection.y = 0;
		Vector3 heading = transform.forward;
		heading.y = 0;
		wrongDirection = Vector3.Dot(heading, trackDirection) < 0;
	}
}
