/*
 * Runs a breakable object that survives three uses. Each collision object is given a
 * CUseLimitCollision that forwards hits to Use. The first two uses update the counter text, play a
 * damage sound and the use effect. The last use awards the ramp-smash achievement and a score gap,
 * plays the break sound and final effect, then hides this object after hideDelay and shows the
 * replacement container.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using CodeStage.AntiCheat.ObscuredTypes;

public class CUseLimit : MonoBehaviour {

	public GameObject[] CollisionObjects;
	public TextMeshPro NumberText;
	public CContainer ContainerToLoad;
	public ParticleSystem UseEffect;
	public ParticleSystem FinalUseEffect;
	public float HideDelay = 1.0f;

	/// <summary>
	/// Copied from HideDelay in Awake, so later inspector changes are not seen.
	/// </summary>
	private ObscuredFloat hideDelay;
	private ObscuredInt numUses;
	private ObscuredInt usesLeft;
	private IEnumerator hideRoutine;
	
	private void Awake()
	{
		// Fixed at 3 to match cases 2, 1 and 0 in Use.
		numUses = 3;
		hideDelay = HideDelay;
	}
	
	private void Start() 
	{
		if( (int)CGame.Instance.GameState == (int)CGame.eGameState.GAME_BOOT )
			return;

		for( int i = 0; i < CollisionObjects.Length; ++i )
		{
			GameObject slamObj = CollisionObjects[i];
			slamObj.AddComponent<CUseLimitCollision>();
			slamObj.GetComponent<CUseLimitCollision>().Initialize( this );
		}

		usesLeft = numUses;

		if( ContainerToLoad != null )
		{
			ContainerToLoad.Load( true );
			ContainerToLoad.gameObject.SetActive( false );
			// The container and the final effect are moved to the parent so they stay visible
			// after this object is deactivated.
			ContainerToLoad.gameObject.transform.SetParent( gameObject.transform.parent );
		}

		if( FinalUseEffect != null )
		{
			FinalUseEffect.gameObject.transform.SetParent( gameObject.transform.parent );
		}

		if( NumberText != null )
			NumberText.text = numUses.ToString();

		gameObject.SetActive( true );
	}

	public void Use()
	{
		// Decremented first, so the first use lands on case 2; uses below zero match no case and
		// do nothing.
		usesLeft--;
		CGame game = CGame.Instance;

		switch( (int)usesLeft )
		{
		case 2:
			if( NumberText != null )
				NumberText.text = "2";

			game.SoundManager.DoSoundTrigger( CSoundManager.eSoundTrigger.RAMPDAMAGE01 );

			if( UseEffect != null 
				&& game.FxManager.effectsEnabled == true )
			{
				UseEffect.Play();
			}
			break;

		case 1:
			if( NumberText != null )
				NumberText.text = "1";

			game.SoundManager.DoSoundTrigger( CSoundManager.eSoundTrigger.RAMPDAMAGE02 );
			
			if( UseEffect != null 
				&& game.FxManager.effectsEnabled == true )
			{
				UseEffect.Play();
			}
			break;

		case 0:
			game.RewardManager.IncrementAchievement( CAchievement.eType.RAMPSSMASHED );
            game.ScoreManager.AddGap((string)game.SkaterActionManager.GetInteractionText(CAchievement.eType.RAMPSSMASHED),
                                      (int)game.SkaterActionManager.InteractionBaseScore, true);
			
			if( NumberText != null )
				NumberText.text = "0";
			
			game.SoundManager.DoSoundTrigger( CSoundManager.eSoundTrigger.RAMPBREAK );
			
			if( FinalUseEffect != null 
				&& game.FxManager.effectsEnabled == true )
			{
				FinalUseEffect.Play();
			}

			// Any earlier hide is restarted, so deactivation happens hideDelay after the latest
			// breaking use.
			if( hideRoutine != null )
				StopCoroutine( hideRoutine );
			hideRoutine = hideAfterDelay();
			StartCoroutine( hideRoutine );
			break;
		}
	}

	private IEnumerator hideAfterDelay()
	{
		yield return new WaitForSeconds( hideDelay );

		gameObject.SetActive( false );

		if( ContainerToLoad != null )
			ContainerToLoad.gameObject.SetActive( true );
	}
}
