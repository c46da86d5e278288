/*
 * Marks whether this trigger belongs to the pre-load or post-load phase.
 */
using UnityEngine;

public class CTriggerTierUI : MonoBehaviour {

	public enum eLoadingPhase
	{
		PRE_LOAD,
		POST_LOAD
	}

	public eLoadingPhase LoadingPhase;
}
