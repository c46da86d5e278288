using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One chain step: an effect and an object to hide, paired by child index.
/// </summary>
public class CTriggerEffectElement
{
	public ParticleSystem EffectsToPlay;
	public GameObject ObjectToHide;
}

/// <summary>
/// Breakable prop. It uses either a single left or right particle effect, or a chain of child
/// elements shattered outward from the one nearest the skater.
/// </summary>
public class CTriggerShatter : MonoBehaviour {
	public enum eTrackedObjectType
	{
		NONE,
		CAMERA,
		DONUT,
		GRATE
	}

	[Header( "Single Effect" )]
	public ParticleSystem particlesLeft;
	public ParticleSystem particlesRight;
	public GameObject ObjectToHide;
	public CContainer containerToLoad;

	[Header( "Used for Both" )]
	public CSoundManager.eSoundTrigger triggerSound;
	public bool AutoReset;

	[Header( "Chain Effects" )]
	public Transform ObjectsToHide;
	public Transform EffectsToPlay;

	[Header( "Tracked Objects" )]
	public eTrackedObjectType TrackedObjectType;

	[HideInInspector]
	public bool HasShattered;

	private IEnumerator resetRoutine;
	private bool hasAdditionalElements;
	private bool hasAdditionalElementsToHide;
	private List<CTriggerEffectElement> orderedElements;
	private IEnumerator[] triggerElementRoutines;

	private float chainDelay = 0.1f;

	private CGame game;

	private void Start()
	{
		game = CGame.Instance;

		resetRoutine = null;

		if( containerToLoad != null )
		{
			containerToLoad.Load( true );
			containerToLoad.gameObject.SetActive( false );
		}

		if( ObjectsToHide != null || EffectsToPlay != null )
		{
			orderedElements = new List<CTriggerEffectElement>();

			if( ObjectsToHide != null )
			{
				// setup object-hide elements
				for( int i = 0; i < ObjectsToHide.childCount; ++i )
				{
					hasAdditionalElementsToHide = true;

					CTriggerEffectElement element = new CTriggerEffectElement();
					element.ObjectToHide = ObjectsToHide.GetChild(i).gameObject;
					orderedElements.Add( element );
				}
			}

			if( EffectsToPlay != null )
			{
				// setup trigger-effect elements
				for( int i = 0; i < EffectsToPlay.childCount; ++i )
				{
					CTriggerEffectElement element;
					// Effects pair with hide objects by child index; effects beyond the hide count
					// become effect-only elements.
					if( orderedElements.Count > i )
						element = orderedElements[i];
					else
						element = new CTriggerEffectElement();

					element.EffectsToPlay = EffectsToPlay.GetChild(i).gameObject.GetComponent<ParticleSystem>();

					if( orderedElements.Count <= i )
						orderedElements.Add( element );
				}
			}
		} // end optional hide objects and trigger effects

		if( orderedElements != null )
		{
			if( orderedElements.Count > 0 )
			{
				hasAdditionalElements = true;
				triggerElementRoutines = new IEnumerator[orderedElements.Count];
			}
		}
	}

	public void DoShatter()
	{
		// Repeat shatters are blocked only when something gets hidden, so effect-only triggers can
		// fire every time.
		if( HasShattered == true && ( ObjectToHide != null || hasAdditionalElementsToHide == true ) )
			return;

		// NUM_ACHIEVEMENTS stands for no tracked type, so nothing is counted or scored.
		CAchievement.eType eventType = CAchievement.eType.NUM_ACHIEVEMENTS;

		if( TrackedObjectType == eTrackedObjectType.CAMERA )
			eventType = CAchievement.eType.CAMERASSMASHED;
		else if( TrackedObjectType == eTrackedObjectType.DONUT )
			eventType = CAchievement.eType.DONUTSSMASHED;
		else if( TrackedObjectType == eTrackedObjectType.GRATE )
			eventType = CAchievement.eType.GRATESSMASHED;

		if( eventType != CAchievement.eType.NUM_ACHIEVEMENTS )
		{
			game.RewardManager.IncrementAchievement( eventType );
			game.ScoreManager.AddGap( (string)game.SkaterActionManager.GetInteractionText( eventType ), 
                                      (int)game.SkaterActionManager.InteractionBaseScore,
                                      true);
		}

		ParticleSystem selectedEffect = null;

		// The single effect follows the skater's direction; a zero direction, or no effect on that
		// side, plays none.
		if( (int)game.skater.HorizontalDirection > 0 && particlesRight != null )
			selectedEffect = particlesRight;
		else if( (int)game.skater.HorizontalDirection < 0 && particlesLeft != null )
			selectedEffect = particlesLeft;

		// if the trigger has a simple long-range particle effect, that can be played
		if( selectedEffect != null || hasAdditionalElements == true )
		{
			SetShattered();


			// In a chain, each element plays the sound itself in shatterElement.
			if( hasAdditionalElements == false )
				game.SoundManager.DoSoundTrigger( triggerSound );

			// if we have one the single effect particle system is not null, play it
			if( selectedEffect != null 
				&& game.FxManager.effectsEnabled == true )
			{
				selectedEffect.gameObject.SetActive( true );
				selectedEffect.Play( true );
			}

			if( ObjectToHide != null )
				ObjectToHide.SetActive( false );

			if( containerToLoad != null )
				containerToLoad.gameObject.SetActive( true );
			
			if( hasAdditionalElements == true )
			{
				// we want to chain-trigger effects
				float minDist = 999999999.0f;
				int minIndex = -1;

				for( int i = 0; i < orderedElements.Count; ++i )
				{
					// Effect-only elements have no ObjectToHide, so their effect's position is used.
					Transform elementXForm = orderedElements[i].ObjectToHide != null ? orderedElements[i].ObjectToHide.transform : orderedElements[i].EffectsToPlay.transform;
					float currentDist = Vector3.Distance( elementXForm.position, game.skater.xForm.position );
					if( currentDist < minDist )
					{
						minDist = currentDist;
						minIndex = i;
					}
				}

				int distanceAwayFromStart = 0;

				// Stopping a running step before restarting it keeps one element from playing
				// twice.
				if( triggerElementRoutines[ minIndex ] != null )
					StopCoroutine( triggerElementRoutines[ minIndex ] );

				// Delay grows with index distance from the nearest element: with chainDelay 0.1,
				// an element two away waits 0.2 times timeScale.
				triggerElementRoutines[ minIndex ] = shatterElement( distanceAwayFromStart * this.chainDelay * Time.timeScale, orderedElements[minIndex] );
				StartCoroutine( triggerElementRoutines[ minIndex ] );

				// now we go recursive check in two directions so that we start at the element nearest and move away from there

				int indexForLowerValues = minIndex;
				int indexForHigherValues = minIndex;
				
				// Each pass steps one index further out on both sides; the loop ends once both
				// indices are outside the list.
				while( 1 == 1 )
				{
					distanceAwayFromStart += 1;
					bool shatteredNewObject = false;

					// initial check to prevent overall index(es) from going too big or too small
					if( --indexForLowerValues > -1 )
					{
						shatteredNewObject = true; // we did shatter a new object
						if( triggerElementRoutines[ indexForLowerValues ] != null )
							StopCoroutine( triggerElementRoutines[ indexForLowerValues ] );
						
						triggerElementRoutines[ indexForLowerValues ] = shatterElement( distanceAwayFromStart * this.chainDelay * Time.timeScale, orderedElements[indexForLowerValues] );
						StartCoroutine( triggerElementRoutines[ indexForLowerValues ] );
					}

					if( ++indexForHigherValues < orderedElements.Count )
					{
						shatteredNewObject = true; // we did shatter a new object
						if( triggerElementRoutines[ indexForHigherValues ] != null )
							StopCoroutine( triggerElementRoutines[ indexForHigherValues ] );
						
						triggerElementRoutines[ indexForHigherValues ] = shatterElement( distanceAwayFromStart * this.chainDelay * Time.timeScale, orderedElements[indexForHigherValues] );
						StartCoroutine( triggerElementRoutines[ indexForHigherValues ] );
					}

					// if this time neither if statement had a chance of evaluating true, it means neither lower or higher index
					// (which is clamped) can possibly shatter an object
					// thus, all objects have been shattered (if this were not true at least one of above would have evaluated true)
					if( shatteredNewObject == false )
						break; // break recursive while loop
				}
			}
		}
	}

	private IEnumerator shatterElement( float delay, CTriggerEffectElement element )
	{
		yield return new WaitForSeconds( delay );

		game.SoundManager.DoSoundTrigger( triggerSound );

		if( game.FxManager.effectsEnabled == true && element.EffectsToPlay != null )
		{
			element.EffectsToPlay.gameObject.SetActive( true );
			element.EffectsToPlay.Play( true );
		}

		if( element.ObjectToHide != null )
			element.ObjectToHide.SetActive( false );
	}

	public void SetShattered()
	{
		if( AutoReset == true )
		{
			if( resetRoutine != null )
				StopCoroutine( resetRoutine );
			
			// WaitForSeconds runs in scaled time, so multiplying by timeScale keeps the reset at
			// about 3 real seconds under slow motion. The timeScale used is the one at the moment
			// of the call.
			resetRoutine = autoResetAfterDelay( 3.0f * Time.timeScale );
			StartCoroutine( resetRoutine );
		}
		
		HasShattered = true;
	}

	private IEnumerator autoResetAfterDelay( float delay )
	{
		yield return new WaitForSeconds( delay );
		
		HasShattered = false;

		// Stops pending chain steps so none can hide an element again after it has been restored.
		if( hasAdditionalElements == true )
		{
			for( int i = 0; i < orderedElements.Count; ++i )
			{
				if( triggerElementRoutines[i] != null )
					StopCoroutine( triggerElementRoutines[i] );

				CTriggerEffectElement element = orderedElements[i];
				if( element.ObjectToHide != null )
					element.ObjectToHide.SetActive( true );
			}
		}

		if( ObjectToHide != null )
			ObjectToHide.SetActive( true );

		if( containerToLoad != null )
			containerToLoad.gameObject.SetActive( false );
	}
}
