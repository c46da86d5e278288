using UnityEngine;
using System.Collections;

/// <summary>
/// Flies this object through Waypoints in order at Speed units per second when a move trigger
/// starts it, then tells that trigger it has stopped.
/// </summary>
public class AirplanePath : MonoBehaviour {

	public Transform[] Waypoints;
	public float Speed = 20.0f;

	public void StartPath( CTriggerMoveObject trigger )
	{
		StartCoroutine( followPath( trigger ) );
	}

	private IEnumerator followPath( CTriggerMoveObject trigger )
	{
		Transform xForm = gameObject.transform;

		for( int i = 0; i < Waypoints.Length; ++i )
		{
			Vector3 target = Waypoints[i].position;
			bool arrived = false;
			while( arrived == false )
			{
				Vector3 step = target - xForm.position;
				float move = Speed * Time.deltaTime;
				arrived = ( step.sqrMagnitude <= move * move );
				xForm.position = arrived ? target : xForm.position + step.normalized * move;
				yield return null;
			}
		}

		trigger.OnAirplanePathStop();
	}
}
