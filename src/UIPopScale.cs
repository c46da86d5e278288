using UnityEngine;
using System.Collections;

/// <summary>
/// Scale "pop" on a UI element: grows to PopScale times its rest scale and settles back over
/// Duration seconds. Stop cancels it and restores the rest scale.
/// </summary>
public class UIPopScale : MonoBehaviour {

	public float PopScale = 1.3f;
	public float Duration = 0.25f;

	private Vector3 restScale;
	private IEnumerator popRoutine;

	public void Pop()
	{
		Stop();

		// A hidden element has nothing to show, and a coroutine cannot run on it.
		if( gameObject.activeInHierarchy == false )
			return;

		restScale = transform.localScale;
		popRoutine = pop();
		StartCoroutine( popRoutine );
	}

	public void Stop()
	{
		if( popRoutine == null )
			return;

		StopCoroutine( popRoutine );
		popRoutine = null;
		transform.localScale = restScale;
	}

	private IEnumerator pop()
	{
		for( float t = 0f; t < Duration; t += Time.deltaTime )
		{
			// Up for the first half, back down for the second.
			float f = 1f - Mathf.Abs( t / Duration * 2f - 1f );
			transform.localScale = restScale * Mathf.Lerp( 1f, PopScale, f );
			yield return null;
		}

		transform.localScale = restScale;
		popRoutine = null;
	}
}
