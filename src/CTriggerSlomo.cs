/*
 * Holds a slow-motion Time value and the direction it applies to: left, right or both.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class CTriggerSlomo : MonoBehaviour {

	public enum eDirection
	{
		LEFT = -1,
		RIGHT = 1,
		BOTH = 2
	}

	public ObscuredFloat Time = 0f;
	public eDirection Direction = eDirection.BOTH;
}
