/*
 * Holds left and right terrain sounds for one endless layer.
 */
using UnityEngine;

public class CTriggerTerrainSound : MonoBehaviour {
	
	public CSoundManager.eTerrainSound terrainSoundLeft;
	public CSoundManager.eTerrainSound terrainSoundRight;
	public CEndlessManager.eLayer layer;
}
