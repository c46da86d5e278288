/*
 * Holds one terrain sound used as an override.
 */
using UnityEngine;

public class CTriggerTerrainSoundOverride : MonoBehaviour {
	
	public CSoundManager.eTerrainSound terrainSoundOverride;	
}
