/*
 * Marks which tier boundary this trigger sits on, valued 0 for T1_T2 through 9 for T10_T10.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class CTriggerTierTransition : MonoBehaviour {
	
	public enum eTierDivision
	{
		T1_T2 = 0,
		T2_T3,
		T3_T4,
		T4_T5,
		T5_T6,
		T6_T7,
		T7_T8,
		T8_T9,
		T9_T10,
		T10_T10
	}

	public eTierDivision tierDivision;
}
