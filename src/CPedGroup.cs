/*
 * Holds the pedestrian paths and nodes that make up one group.
 */
using System.Collections.Generic;

public class CPedGroup
{
    public List<CPedPath> PedestrianPaths;

    public List<CPedNode> PedestrianNodes;
}
