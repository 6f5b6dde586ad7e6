// Stand-in for the waypoint path kit that the scripts were written against (an outside package):
// only the members that src/ calls.
using System.Collections.Generic;
using UnityEngine;

public class PathManager : MonoBehaviour
{
	public Transform[] waypoints;
}

public class WaypointGroup : MonoBehaviour
{
	public List<Transform> wayPoints;
}
