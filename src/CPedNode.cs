/*
 * Pairs a pedestrian node transform with its pedestrian type.
 */
using UnityEngine;

public class CPedNode
{
    public Transform PedestrianNode;

    public CCasManager.ePedestrianType PedestrianType;
}
