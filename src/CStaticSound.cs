/*
 * At start, matches this object's active state to the game's sound-effects setting, when that
 * setting is available.
 */
using UnityEngine;

public class CStaticSound : MonoBehaviour 
{
	// Use this for initialization
	void Start() 
	{
		CGame game = CGame.Instance;
		if (game != null && game.SoundManager != null)
			gameObject.SetActive(game.SoundManager.sfxEnabled);
	}
}
