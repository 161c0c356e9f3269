// Stand-in for the vehicle-physics package's drift scoring (PointsManager) and waypoint spline
// (WaypointEditor). No drift is measured: PointsManager holds the figures the scoring would produce,
// given with `set` (e.g. `set coupe(Clone).PointsManager.totalPoints 60000`); WaypointEditor keeps the
// direction its waypoints (its children, in order) are driven in.
using UnityEngine;

public class PointsManager : MonoBehaviour
{
	public float deltaPoints;
	public float totalPoints;
	public int bestCombo;
	public float bestDriftTime;
	public float bestDriftSpeed;
	public float bestDriftAngle;
	public float bestProximity;
	public bool raceEnded;
}

public class WaypointEditor : MonoBehaviour
{
	public bool inverseDirection;

	/// <summary>Builds the spline through the waypoints for the AI and the editor; none is drawn or driven here.</summary>
	public void InitSpline(bool drawSpline) { }
}
