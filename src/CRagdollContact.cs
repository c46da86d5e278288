/*
 * Plays the limb-impact sound whenever this object collides with anything tagged ground or wall,
 * once the game instance exists.
 */
using UnityEngine;

public class CRagdollContact : MonoBehaviour
{
	private CGame game;
	
	void Awake()
	{
		game = CGame.Instance;
	}
	
	void OnCollisionEnter(Collision collision)
	{
		if(game != null)
		{
			if(collision.gameObject.CompareTag("ground") || collision.gameObject.CompareTag("wall"))
			{
				game.SoundManager.DoSoundTrigger(CSoundManager.eSoundTrigger.LIMBIMPACT);
			}
		}
	}
}
