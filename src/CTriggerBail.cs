/*
 * Holds a bail trigger's left and right target transforms and its ragdoll duration, which defaults
 * to three seconds.
 */
using UnityEngine;

public class CTriggerBail : MonoBehaviour 
{
	[Header ("Opposite for Wall Explosives")]
	public Transform
		BailTargetLeft,
		BailTargetRight;

	[Header ("Set lower for kill triggers with nothing beneath them")]
	public float
		RagdollTime = 3.0f;
}
