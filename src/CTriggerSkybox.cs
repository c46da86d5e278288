/*
 * Holds a skybox texture and whether the switch to it is immediate.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class CTriggerSkybox : MonoBehaviour {

	public CSkyboxManager.SkyboxTexture newSkybox;
	public bool immediate;
}
