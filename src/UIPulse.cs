using UnityEngine;
using System.Collections;

/// <summary>
/// Looping scale pulse between the rest scale and PulseScale times it, one cycle every Period
/// seconds, until StopPulse restores the rest scale.
/// </summary>
public class UIPulse : MonoBehaviour {

	public float PulseScale = 1.1f;
	public float Period = 1.0f;

	private Vector3 restScale;
	private IEnumerator pulseRoutine;

	public void Pulse()
	{
		StopPulse();

		if( gameObject.activeInHierarchy == false )
			return;

		restScale = transform.localScale;
		pulseRoutine = pulse();
		StartCoroutine( pulseRoutine );
	}

	public void StopPulse()
	{
		if( pulseRoutine == null )
			return;

		StopCoroutine( pulseRoutine );
		pulseRoutine = null;
		transform.localScale = restScale;
	}

	private IEnumerator pulse()
	{
		float t = 0f;
		while( true )
		{
			t += Time.deltaTime;
			float f = ( 1f - Mathf.Cos( t / Period * 2f * Mathf.PI ) ) * 0.5f;
			transform.localScale = restScale * Mathf.Lerp( 1f, PulseScale, f );
			yield return null;
		}
	}
}
