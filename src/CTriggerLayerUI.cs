/*
 * Tags a trigger with a layer boundary and a pre-load or post-load phase.
 */
using UnityEngine;

public class CTriggerLayerUI : MonoBehaviour 
{
	public enum eLoadingPhase
	{
		PRE_LOAD,
		POST_LOAD
	}

	public eLoadingPhase
		LoadingPhase;

	public CTriggerLayerTransition.eLayerTransition
		LayerDivision;
}
