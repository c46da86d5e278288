/*
 * Holds a teleport destination node and whether speed is cleared.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class CTriggerTeleport : MonoBehaviour {
	
	public Transform TeleportNode;
	public bool clearSpeed;
}
