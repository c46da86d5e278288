/*
 * Inspector-set waypoints that a walking pedestrian of the given type moves along.
 */
using UnityEngine;

public class CPedestrianPath : MonoBehaviour
{
	public Transform[] Waypoints;
	public CCasManager.ePedestrianType PedestrianType;
}
