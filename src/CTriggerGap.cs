/*
 * Holds inspector data for a named gap trigger: the skater state it requires, its side and travel
 * direction, its linked opposite trigger, a runtime flag and a score stored as an ObscuredInt that
 * defaults to 100.
 */
using CodeStage.AntiCheat.Detectors;
using CodeStage.AntiCheat.Storage;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class CTriggerGap : MonoBehaviour
{
	public enum eRequiredState
	{
		NONE = 0,
		AIR,
		MANUAL,
		GRINDSLIDE
	};

	public enum eSide
	{
		LEFT,
		RIGHT,
	};

	public enum eDirection
	{
		LEFT = -1,
		BOTH,
		RIGHT
	};

	public eRequiredState
		RequiredState;

	public string
		Name;

	public eDirection
		Direction;
	public eSide
		Side;

	public CTriggerGap
		OtherSide;

	[HideInInspector]
	public bool
		GotGapTrick;

    public ObscuredInt
		Score = 100;
}
