/*
 * Added at runtime by CUseLimit to each collision object; after Initialize, Use forwards to that
 * owner.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class CUseLimitCollision : MonoBehaviour {

	private CUseLimit useLimit;

	public void Initialize( CUseLimit _useLimit )
	{
		useLimit = _useLimit;
	}

	public void Use()
	{
		useLimit.Use();
	}
}
