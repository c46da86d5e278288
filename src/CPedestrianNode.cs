/*
 * Marks a spot where a standing pedestrian of the given type can be placed.
 */
using UnityEngine;

public class CPedestrianNode : MonoBehaviour
{
	public CCasManager.ePedestrianType PedestrianType;
}
