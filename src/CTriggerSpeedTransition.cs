/*
 * Pairs a signed travel direction, -1 or 1, with one of three speed levels.
 */
using UnityEngine;

public class CTriggerSpeedTransition : MonoBehaviour {

	public enum eDirection
	{
		LEFT = -1,
		RIGHT = 1
	}

	public enum eSpeed
	{
		SPEED_1,
		SPEED_2,
		SPEED_3
	}

	public eDirection Direction;
	public eSpeed Speed;
}
