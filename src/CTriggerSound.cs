/*
 * Holds a sound, its endless layer, whether to ignore that layer, and a direction, where 0 means
 * either.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class CTriggerSound : MonoBehaviour {

	public enum eDirection
	{
		LEFT = -1,
		EITHER = 0,
		RIGHT = 1
	}

	public CSoundManager.eSoundTrigger sound;
	public CEndlessManager.eLayer layer;
	public bool IgnoreLayer;
	public eDirection direction;
}
