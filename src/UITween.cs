using UnityEngine;
using System.Collections;

/// <summary>
/// Inspector-set scale tween: from From to the scale the object had at Init, over Duration
/// seconds. It plays when Play is given the trigger it was set up for.
/// </summary>
public class UITween : MonoBehaviour {

	public enum ePlayTrigger
	{
		isCalled
	}

	public ePlayTrigger PlayTrigger = ePlayTrigger.isCalled;
	public Vector3 From = Vector3.zero;
	public float Duration = 0.3f;

	private Vector3 toScale;
	private IEnumerator tweenRoutine;

	public void Init()
	{
		toScale = transform.localScale;
	}

	public void Play( ePlayTrigger trigger )
	{
		if( trigger != PlayTrigger || gameObject.activeInHierarchy == false )
			return;

		if( tweenRoutine != null )
			StopCoroutine( tweenRoutine );

		tweenRoutine = tween();
		StartCoroutine( tweenRoutine );
	}

	private IEnumerator tween()
	{
		for( float t = 0f; t < Duration; t += Time.deltaTime )
		{
			transform.localScale = Vector3.Lerp( From, toScale, t / Duration );
			yield return null;
		}

		transform.localScale = toScale;
		tweenRoutine = null;
	}
}
