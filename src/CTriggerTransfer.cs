/*
 * Gives left and right landing transforms, each with a landing type, on a layer that defaults to
 * STREETS.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class CTriggerTransfer : MonoBehaviour {

	public enum eLandingType
	{
		NONE,
		VERT,
		BANK
	}

	public Transform LeftLanding;
	public eLandingType LeftLandingType;
	public Transform RightLanding;
	public eLandingType RightLandingType;
	public CEndlessManager.eLayer Layer = CEndlessManager.eLayer.STREETS;
}
