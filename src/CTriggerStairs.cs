/*
 * Switches a group of objects on and off together, with a sound and particles when turning them
 * on. Start hides the group outside boot, and EnterStairs(true) shows it.
 */
using UnityEngine;

public class CTriggerStairs : MonoBehaviour {
	
	public GameObject[] ToggleObjects;
	public ParticleSystem Particles;
	public CSoundManager.eSoundTrigger Sound;

	private void Start()
	{
		if( (int)CGame.Instance.GameState == (int)CGame.eGameState.GAME_BOOT )
			return;

		EnterStairs( false );
	}

	public void EnterStairs( bool turnPlatformOn )
	{
		if( turnPlatformOn == true )
		{
			// The first object stands for the whole group, so effects play only when showing a
			// hidden group; the array needs at least one element.
			if( ToggleObjects[0].activeSelf == false )
			{
				CGame.Instance.SoundManager.DoSoundTrigger( Sound );
				CGame.Instance.FxManager.PlayParticleSystem( Particles );
				
				for( int i = 0; i < ToggleObjects.Length; ++i )
					ToggleObjects[i].SetActive( true );
			}
		}
		else
		{
			for( int i = 0; i < ToggleObjects.Length; ++i )
				ToggleObjects[i].SetActive( false );
		}
	}
}
