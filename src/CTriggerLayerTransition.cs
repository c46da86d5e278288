/*
 * Marks a trigger with one of five layer boundaries, numbered 0 to 4.
 */
using UnityEngine;

public class CTriggerLayerTransition : MonoBehaviour 
{
	public enum eLayerTransition
	{
		SPACE_CLOUDS,		// 0
		CLOUDS_ROOFTOPS,	// 1
		ROOFTOPS_STREETS,	// 2
		STREETS_SUBWAYS,	// 3
		SUBWAYS_MINES		// 4
	}

	public eLayerTransition
		layerDivision;
}
