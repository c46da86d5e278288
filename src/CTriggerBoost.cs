/*
 * Holds inspector settings for a boost trigger and has no behaviour of its own.
 * PostTargetBoostFactor is shown as a 0–1 slider.
 */
using UnityEngine;

public class CTriggerBoost : MonoBehaviour 
{
	public bool
		JumpOnly,
		IsLayerBoost;
	public float
		BoostAmount = 60.0f;
	[Range(0.0f, 1.0f)]
	public float
		PostTargetBoostFactor = 1.0f;
	public Transform
		MovingLeftTarget,
		MovingRightTarget;
	public ParticleSystem
		BoostEffect;
}
