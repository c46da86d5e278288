/*
 * At start, matches this object's active state to the game's effects setting, when that setting is
 * available.
 */
using UnityEngine;

public class CStaticEffect : MonoBehaviour 
{
	// Use this for initialization
	void Start() 
	{
		CGame game = CGame.Instance;
		if (game != null && game.FxManager != null)
			gameObject.SetActive(game.FxManager.effectsEnabled);
	}
}
