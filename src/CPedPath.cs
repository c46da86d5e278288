/*
 * Pairs a pedestrian path object with its pedestrian type.
 */
using UnityEngine;

public class CPedPath
{
    public CPedestrianPath PedestrianPath;

    public CCasManager.ePedestrianType PedestrianType;
}
