/*
 * Drives one ambient pedestrian, either a customizable character or a bird, depending on which
 * model component the GameObject has. Initialize caches the components and base speeds. Reset then
 * places the pedestrian on a path, walking back and forth between its first two waypoints, or on a
 * standing node, or hides it. React only stores the skater. Update runs its logic every third
 * frame during gameplay and turns that stored skater into a jump away, a one-second watch facing
 * the skater, and a return to the jump start before walking or standing resumes. SetState starts
 * each state's animation, sound and bookkeeping.
 */
using UnityEngine;

public class CPedestrian : MonoBehaviour
{
	public enum eState
	{
		NONE,
		ROTATING,
		WALKING,
		JUMPING,
		WATCHING,
		STANDING
	}
	
	public float Speed;
	public float RotationSpeed;
	/// <summary>
	/// Current behaviour; written only through SetState, which also starts the matching animation.
	/// </summary>
	[HideInInspector] public CPedestrian.eState State;
	private Transform xForm;
	
	/// <summary>
	/// Standing spot used when waypoints is null; its forward gives the facing to turn back to
	/// after a reaction.
	/// </summary>
	private Transform node;
	private Transform[] waypoints;
	
	/// <summary>
	/// Index of the waypoint currently walked toward; only 0 and 1 are ever used.
	/// </summary>
	private int waypointIndex;
	private int direction;
	
	private Vector3 targetPos;
	private Vector3 targetVector;
	
	/// <summary>
	/// Inspector Speed and RotationSpeed captured at Initialize, so each Reset rescales from them
	/// without compounding.
	/// </summary>
	private float baseSpeed;
	private float baseRotationSpeed;
	
	/// <summary>
	/// Skater that startled this pedestrian; when it is non-null and no reaction is running,
	/// JUMPING starts on the next processed frame.
	/// </summary>
	private CSkater skater;
	private float transitionTime;
	/// <summary>
	/// True from JUMPING until the pedestrian has walked back to jumpPos and finished turning;
	/// returnedFromReacting marks that jumpPos has been reached.
	/// </summary>
	private bool reacting;
	private bool returnedFromReacting;
	
	/// <summary>
	/// Position where the jump began; WATCHING sends the pedestrian back here.
	/// </summary>
	private Vector3 jumpPos = Vector3.zero;
	private Vector3 verticalOffset = Vector3.zero;
	
	private float jumpDistance = 0.75f;
	
	/// <summary>
	/// Squared distance to targetPos after the last step, used to detect passing the target.
	/// </summary>
	private float currentWalkingDistance;
	
	private CGame game;
	private CCasModel casModel;
	private CBirdModel birdModel;
	
	/// <summary>
	/// Frame throttle: logic runs when currentFrame reaches updateFrameDelay, and the counter then
	/// restarts at 0.
	/// </summary>
	private int updateFrameDelay;
	private int currentFrame;
	
	public void Initialize( CGame _game )
	{
		game = _game;
		xForm = gameObject.transform;
		baseSpeed = Speed;
		baseRotationSpeed = RotationSpeed;
		casModel = gameObject.GetComponent<CCasModel>();
		if(casModel != null)
		{
			casModel.Initialize();
		}
		else
		{
			birdModel = gameObject.GetComponent<CBirdModel>();
			if(birdModel != null)
			{
				birdModel.Initialize();
			}
		}
		SetState(eState.NONE);
	}
	
	/// <summary>
	/// Dresses a character pedestrian with random items from the pedestrian item lists; birds
	/// return at once.
	/// </summary>
	public void Randomize()
	{
		if(casModel == null)
		{
			return;
		}
		
		// Clears the previous outfit before the new items are applied.
		casModel.Reset();
		CCasManager casManager = CGame.Instance.CasManager;
		
		casManager.SetItem(casManager.Face[casManager.PedFaceItemIndexes[UnityEngine.Random.Range(0, casManager.PedFaceItemIndexes.Count)]], casModel, false, false);
		
		// Hat with probability about 1/3, otherwise hair.
		float value = UnityEngine.Random.value;
		if(value < 0.333f)
		{
			casManager.SetItem(casManager.Hat[casManager.PedHatItemIndexes[UnityEngine.Random.Range(0, casManager.PedHatItemIndexes.Count)]], casModel, false, false);
		}
		else
		{
			casManager.SetItem(casManager.Hair[casManager.PedHairItemIndexes[UnityEngine.Random.Range(0, casManager.PedHairItemIndexes.Count)]], casModel, false, false);
		}
		
		// Facial hair about 1/3 of the time; otherwise a second independent roll adds an accessory
		// about 1/3 of the remaining time. That is about 2/9 overall, and neither about 4/9 of the
		// time.
		value = UnityEngine.Random.value;
		if(value < 0.333f)
		{
			casManager.SetItem(casManager.FacialHair[casManager.PedFacialHairItemIndexes[UnityEngine.Random.Range(0, casManager.PedFacialHairItemIndexes.Count)]], casModel, false, false);
		}
		else if(UnityEngine.Random.value < 0.333f)
		{
			casManager.SetItem(casManager.FacialAccessory[casManager.PedFacialAccessoryItemIndexes[UnityEngine.Random.Range(0, casManager.PedFacialAccessoryItemIndexes.Count)]], casModel, false, false);
		}
		
		casManager.SetItem(casManager.Torso[casManager.PedTorsoItemIndexes[UnityEngine.Random.Range(0, casManager.PedTorsoItemIndexes.Count)]], casModel, false, false);
		casManager.SetItem(casManager.Pants[casManager.PedPantsItemIndexes[UnityEngine.Random.Range(0, casManager.PedPantsItemIndexes.Count)]], casModel, false, false);
		casManager.SetItem(casManager.Shoes[casManager.PedShoesItemIndexes[UnityEngine.Random.Range(0, casManager.PedShoesItemIndexes.Count)]], casModel, false, false);
	}
	
	public void Reset( Transform[] _waypoints, Transform _node )
	{
		skater = null;
		reacting = false;
		returnedFromReacting = false;
		
		waypoints = _waypoints;
		node = _node;
		
		updateFrameDelay = 2;
		// Starting at 2 or 1 puts about half the pedestrians on a different processing frame from
		// the rest, spreading the work.
		currentFrame = (UnityEngine.Random.value > 0.5f) ? updateFrameDelay : 1;
		
		if(waypoints != null)
		{
			// Each walker gets its own speed and turn rate, between 70% and 130% of the base
			// values.
			Speed = baseSpeed * UnityEngine.Random.Range(0.7f, 1.3f);
			RotationSpeed = baseRotationSpeed * UnityEngine.Random.Range(0.7f, 1.3f);
			
			// Picks a random end: start at waypoint 1 heading to 0, or at 0 heading to 1.
			if(UnityEngine.Random.value > 0.5f)
			{
				direction = -1;
				waypointIndex = 1;
			}
			else
			{
				direction = 1;
				waypointIndex = 0;
			}
			
			xForm.position = waypoints[waypointIndex].position + verticalOffset;
			targetPos = waypoints[waypointIndex+direction].position + verticalOffset;
			targetVector = Vector3.Normalize(targetPos-xForm.position);
			if(casModel != null)
			{
				xForm.rotation = Quaternion.LookRotation(targetVector);
			}
			else if(birdModel != null)
			{
				// Birds are turned to face against their travel vector; Update applies the same
				// sign flip to targetVector around rotations.
				xForm.rotation = Quaternion.LookRotation(targetVector*-1f);
			}
			
			// waypointIndex now names the waypoint being walked toward.
			waypointIndex += direction;
			
			gameObject.SetActive(true);
			SetState(eState.WALKING);
		}
		else if(node != null)
		{
			xForm.position = node.position + verticalOffset;
			xForm.rotation = node.rotation;
			
			gameObject.SetActive(true);
			SetState(eState.STANDING);
		}
		else
		{
			// With neither a path nor a node, SetState(NONE) deactivates the pedestrian.
			SetState(eState.NONE);
		}
	}
	
	/// <summary>
	/// Ignored while a reaction is running; otherwise records the skater and sets the counter so
	/// the next Update processes at once instead of waiting up to two frames.
	/// </summary>
	public void React( CSkater _skater )
	{
		if(!reacting)
		{
			skater = _skater;
			currentFrame = updateFrameDelay;
		}
	}
	
	public void SetState( CPedestrian.eState state )
	{
		State = state;
		
		switch(State)
		{
		case eState.NONE: //----------------------------------------------------------------
		{
			if(casModel != null)
			{
				casModel.SkaterAnimator.StopPlayback();
			}
			else if(birdModel != null)
			{
				birdModel.BirdAnimator.LegacyAnimation.Stop();
			}
			// Deactivating the GameObject also stops Unity from calling Update.
			gameObject.SetActive(false);
			break;
		}
		case eState.WALKING: //-------------------------------------------------------------
		{
			if(casModel != null)
			{
				casModel.SkaterAnimator.Play("Walking");
			}
			else if(birdModel != null)
			{
				birdModel.BirdAnimator.LegacyAnimation.Play(birdModel.BirdAnimator.FlapAnimName);
			}
			// Seeds the overshoot check with the current squared distance to the target.
			currentWalkingDistance = Vector3.SqrMagnitude(targetPos-xForm.position);
			break;
		}
		case eState.ROTATING: //------------------------------------------------------------
		{
			if(casModel != null)
			{
				casModel.SkaterAnimator.Play("Rotating");
			}
			else if(birdModel != null)
			{
				birdModel.BirdAnimator.LegacyAnimation.Play(birdModel.BirdAnimator.FlapAnimName);
			}
			break;
		}
		case eState.JUMPING: //-------------------------------------------------------------
		{
			// Set here so further reactions cannot start until the return trip finishes.
			reacting = true;
			
			jumpPos = xForm.position;
			
			// Jump direction runs along world z, away from the skater: +1 when the skater's z is
			// lower, else -1.
			float directionMod = (skater.xForm.position.z < xForm.position.z) ? 1 : -1;
			if(casModel != null)
			{
				game.SoundManager.DoSoundTrigger(CSoundManager.eSoundTrigger.PED_STARTLE);
				casModel.SkaterAnimator.Play("Jumping");
				// Characters hop 0.75 units along z.
				targetPos = xForm.position + (Vector3.forward * (jumpDistance * directionMod));
			}
			else if(birdModel != null)
			{
				game.RewardManager.IncrementAchievement(CAchievement.eType.BIRDSSTARTLED);
				game.SoundManager.DoSoundTrigger(birdModel.BirdAnimator.BirdSound);
				if(game.FxManager.effectsEnabled)
				{
					birdModel.BirdAnimator.FeatherParticles.Play();
				}
				// Speeds the flap animation up threefold for the startled flight.
				birdModel.BirdAnimator.LegacyAnimation[birdModel.BirdAnimator.FlapAnimName].speed = 3f;
				birdModel.BirdAnimator.LegacyAnimation.Play(birdModel.BirdAnimator.FlapAnimName);
				// Birds fly 0.75 to 1.5 units along z and 1.875 to 4.5 units upward.
				targetPos = xForm.position + (Vector3.forward * (jumpDistance * UnityEngine.Random.Range(1f, 2f) * directionMod)) + (Vector3.up * jumpDistance * UnityEngine.Random.Range(2.5f, 6f));
			}
			
			targetVector = Vector3.Normalize(targetPos - xForm.position);
			
			break;
		}
		case eState.WATCHING: //------------------------------------------------------------
		{
			if(casModel != null)
			{
				game.RewardManager.IncrementAchievement(CAchievement.eType.PEDESTRIANSSTOKED);
				game.SoundManager.DoSoundTrigger(CSoundManager.eSoundTrigger.PED_CHEER);
				casModel.SkaterAnimator.Play("Watching");
			}
			else if(birdModel != null)
			{
				birdModel.BirdAnimator.LegacyAnimation.Play(birdModel.BirdAnimator.FlapAnimName);
			}
			// Watching lasts one second of game time before the return starts.
			transitionTime = Time.time + 1f;
			
			break;
		}
		case eState.STANDING: //------------------------------------------------------------
		{
			if(casModel != null)
			{
				casModel.SkaterAnimator.Play("Rotating");
			}
			else if(birdModel != null)
			{
				birdModel.BirdAnimator.LegacyAnimation.Play(birdModel.BirdAnimator.IdleAnimName);
			}
			break;
		}
		}
	}
	
	private void Update()
	{
		// Nothing moves outside gameplay or while the pedestrian is hidden.
		if(game.GameState != CGame.eGameState.GAME_PLAY || State == eState.NONE)
		{
			return;
		}
		
		// With updateFrameDelay at 2, skipped frames count 0, 1, 2 and the third frame runs the
		// logic.
		if(currentFrame < updateFrameDelay)
		{
			currentFrame = currentFrame + 1;
			return;
		}
		
		currentFrame = 0;
		switch(State)
		{
			//--------------------------------------------------------------
			case eState.WALKING: //-----------------------------------------
			//--------------------------------------------------------------
			{
				if(skater != null && !reacting)
				{
					SetState(eState.JUMPING);
					break;
				}
				
				Vector3 newPos = xForm.position + (targetVector * Speed * Time.deltaTime);
				
				// Arrival is detected once a step leaves the pedestrian farther from the target
				// than the previous step did, which means it has passed the target; the position
				// then snaps onto targetPos. E.g. 0.2 away, a step of 0.3 lands 0.1 past (0.01 <
				// 0.04, so walking continues); the next step reaches 0.4 past (0.16 > 0.01) and
				// snaps back.
				if(Vector3.SqrMagnitude(targetPos-newPos) > currentWalkingDistance)
				{
					xForm.position = targetPos;
					
					// On reaching jumpPos during a reaction the index is kept, so the pedestrian
					// heads back to the waypoint it was walking toward.
					if(reacting)
					{
						returnedFromReacting = true;
					}
					else if(waypoints != null)
					{
						// Alternates between waypoints 0 and 1.
						if(waypointIndex == 0)
						{
							direction = 1;
						}
						else if(waypointIndex == 1)
						{
							direction = -1;
						}
						waypointIndex += direction;
					}
					
					if(waypoints != null)
					{
						// After a reaction targetPos is jumpPos; if that equals the current
						// waypoint, the index flips again so the next target is the other end.
						if(targetPos == waypoints[waypointIndex].position)
						{
							if(waypointIndex == 0)
							{
								direction = 1;
							}
							else if(waypointIndex == 1)
							{
								direction = -1;
							}
							waypointIndex += direction;
						}
						
						targetPos = waypoints[waypointIndex].position + verticalOffset;
						targetVector = Vector3.Normalize(targetPos-xForm.position);
						// Birds rotate against the travel direction; the sign is restored before
						// walking, except after a reaction.
						if(birdModel != null && !reacting)
						{
							targetVector *= -1f;
						}
					}
					else
					{
						// At a standing node the pedestrian turns back to the node's facing.
						targetVector = node.forward;
					}
					SetState(eState.ROTATING);
				}
				else
				{
					currentWalkingDistance = Vector3.SqrMagnitude(targetPos-newPos);
					xForm.position = newPos;
				}
				
				break;
			}
			//--------------------------------------------------------------
			case eState.ROTATING: //----------------------------------------
			//--------------------------------------------------------------
			{
				if(skater != null && !reacting)
				{
					SetState(eState.JUMPING);
					break;
				}
				
				Quaternion lookRot = Quaternion.LookRotation(targetVector);
				xForm.rotation = Quaternion.Slerp(xForm.rotation, lookRot, Time.deltaTime * RotationSpeed);
				
				// Within 5 degrees the turn snaps to exact and the next state is chosen.
				if(Quaternion.Angle(xForm.rotation, lookRot) < 5f)
				{
					xForm.rotation = lookRot;
					
					// Finishing the turn after reaching jumpPos ends the reaction.
					if(returnedFromReacting)
					{
						reacting = false;
						returnedFromReacting = false;
						if(waypoints != null)
						{
							SetState(eState.WALKING);
						}
						else
						{
							SetState(eState.STANDING);
						}
					}
					else //back to walking
					{
						if(birdModel != null)
						{
							targetVector *= -1f;
						}
						SetState(eState.WALKING);
					}
				}
				
				break;
			}
			//--------------------------------------------------------------
			case eState.JUMPING: //-----------------------------------------
			//--------------------------------------------------------------
			{
				if(casModel != null)
				{
					// Characters turn toward the skater only about the vertical axis, while birds
					// look straight at it.
					xForm.LookAt(new Vector3(skater.xForm.position.x, xForm.position.y, skater.xForm.position.z));
				}
				else if(birdModel != null)
				{
					xForm.LookAt(skater.xForm.position);
				}
				
				// Moves at twice walking speed; arrival is when this step is longer than the
				// remaining distance, e.g. a step of 0.04 with 0.03 left snaps to targetPos.
				Vector3 newPos = xForm.position + (targetVector * Speed * 2f) * Time.deltaTime;
				if(Vector3.SqrMagnitude(newPos - xForm.position) > Vector3.SqrMagnitude(targetPos - xForm.position))
				{
					xForm.position = targetPos;
					SetState(eState.WATCHING);
				}
				else
				{
					xForm.position = newPos;
				}
				
				break;
			}
			//--------------------------------------------------------------
			case eState.WATCHING: //----------------------------------------
			//--------------------------------------------------------------
			{
				if(casModel != null)
				{
					xForm.LookAt(new Vector3(skater.xForm.position.x, xForm.position.y, skater.xForm.position.z));
				}
				else if(birdModel != null)
				{
					xForm.LookAt(skater.xForm.position);
				}
				
				if(Time.time > transitionTime)
				{
					// Clearing skater lets a later React start a new reaction once reacting is
					// reset.
					skater = null;
					targetPos = jumpPos;
					targetVector = Vector3.Normalize(targetPos - xForm.position);
					
					if(birdModel != null)
					{
						targetVector *= -1f;
					}
					
					SetState(eState.ROTATING);
				}
				
				break;
			}
			//--------------------------------------------------------------
			case eState.STANDING: //----------------------------------------
			//--------------------------------------------------------------
			{
				if(skater != null && !reacting)
				{
					SetState(eState.JUMPING);
					break;
				}
				
				break;
			}
		}
	}
}
