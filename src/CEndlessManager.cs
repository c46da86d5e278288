using UnityEngine;
using UnityEngine.Analytics;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Globalization;
using CodeStage.AntiCheat.ObscuredTypes;

public class CEndlessManager: MonoBehaviour
{
	public enum eLayer
	{
		SPACE,
		CLOUDS,
		ROOFTOPS,
		STREETS,
		SUBWAYS,
		MINES
	}

	public enum ePieceTier
	{
		TIER_01,
		TIER_02,
		TIER_03,
		TIER_04,
		TIER_05,
		TIER_06,
		TIER_07,
		TIER_08,
		TIER_09,
		TIER_10,
		TIER_11,
		TIER_12,
		TIER_13,
		TIER_14,
		TIER_15,
		TIER_16,
		TIER_17,
		TIER_18,
		TIER_19,
		TIER_20
	}

	public enum ePieceType
	{
		SKATESHOP,
		NORMAL,
		LAYER_UP,
		LAYER_DOWN,
		TIER_TRANSITION,
		LAYER
	}

	public class CPiecePrefabLayer
	{
		public List<CPiecePrefabTier> Tiers = new List<CPiecePrefabTier>();

		public CPiecePrefabLayer( int maxTiers )
		{
			for( int i = 0; i < maxTiers; i++ )
				Tiers.Add( new CPiecePrefabTier() );
		}
	}
	
	public class CPiecePrefabTier
	{
		public List<string> skateshop = new List<string>();
		public List<string> normal = new List<string>();
		public List<string> layerUp = new List<string>();
		public List<string> layerDown = new List<string>();
		public List<string> tierTransition = new List<string>();
		public List<List<string>> Types = new List<List<string>>();
		public List<string> LockedPieces = new List<string>();

		public CPiecePrefabTier()
		{												// order must match enum
			Types.Add( skateshop );
			Types.Add( normal );
			Types.Add( layerUp );
			Types.Add( layerDown );
			Types.Add( tierTransition );
		}

		public string GetPiece( ePieceType type )
		{
			if( Types.Count <= (int)type || Types[(int)type] == null || Types[(int)type].Count == 0 )
				return string.Empty;

			return Types[(int)type][Random.Range( 0, Types[(int)type].Count )];
		}
	}

	[HideInInspector] public List<CPiecePrefabLayer> PiecePrefabLayers;


	private CGame game;

	private CEndlessPiece skateshopPiece; // references the skateshop in the currently loaded level based on which layer

	private List<CEndlessPiece> activePieces;

	private int horizontalPieceIndex; // increments when jump into new piece, wraps at "maxTierPieces", saved at each tier transition

	[HideInInspector] public eLayer CurrentLayer;
	[HideInInspector] public ePieceTier CurrentTier;
	[HideInInspector] public int TierNumber;

	[HideInInspector] public string[] LayerNames = new string[]{ "Space", "Clouds", "Rooftops", "Streets", "Subways", "Mines" };
	[HideInInspector] public eLayer StartLayer = eLayer.STREETS;
	public string[] TierNames = new string[]{ "One", "Two", "Three", "Four", "Five", "Six", "Seven", "Eight", "Nine", "Ten", "Eleven", "Twelve", "Thirteen", "Fourteen", "Fifteen", "Sixteen", "Seventeen", "Eighteen", "Nineteen", "Twenty" };

	[HideInInspector] public CEndlessPiece currentPiece; // always the most recently entered piece, used by layer transitions to desgnate the piece that started the transition

	[HideInInspector] public bool PostInitialized;
	[HideInInspector] public bool Initialized;

	
	// settings from .xml

	private ObscuredInt maxGoals;

	private ObscuredInt[] goalCosts;

	private ObscuredInt baseRegenGoalsCost;

	private ObscuredInt maxRegenGoalsCostMultiplier;

	private float[] layerTransitionChances = new float[6];

	private float[] layerTransitionUpChances = new float[6]{ 0.5f, 0.5f, 0.5f, 0.5f, 0.5f, 0.5f };


	private ObscuredInt maxTiers;

	private ObscuredInt maxTierPieces;

	private ObscuredInt maxTierPiecesLow;

	private ObscuredInt maxTierPiecesHigh;

	private Queue<CUnlock> sortedUnlocksUnlockedThisRun;

	private List<CUnlock> unlocksUnlockedThisRun; // recorded during the current run so the player can know what he unlocked (during RETRY it needs to be reset when beginning a new run)

	public CEndlessManager()
	{
	}

	public int LayerIndexForCityIndex( int cityIndex )
	{
		if( cityIndex == 1 )
			return 3;

		if( cityIndex == 2 )
			return 4;

		if( cityIndex == 3 )
			return 2;

		return 3;
	}

	public int GetNumEndlessGoals()
	{
		return maxGoals;
	}

	public int GetGoalCost( int progressTier )
	{
		return goalCosts[progressTier];
	}

	public ObscuredInt BaseRegenGoalsCost { get { return baseRegenGoalsCost; } }

	public ObscuredInt MaxRegenGoalsCostMuliplier { get { return maxRegenGoalsCostMultiplier; } }

	public ObscuredInt MaxTiers { get { return maxTiers; } }

	public CUnlock GetNextUnlockUnlockedThisRun()
	{
		return sortedUnlocksUnlockedThisRun.Count > 0 ? sortedUnlocksUnlockedThisRun.Dequeue() : null;
	}
	
	public bool HasUnlocksUnlockedThisRun()
	{
		return sortedUnlocksUnlockedThisRun.Count > 0;
	}

	public void AddUnlockUnlockedThisRun( CUnlock unlock )
	{
		unlocksUnlockedThisRun.Add( unlock );
	}

	public void ResetUnlocksUnlockedThisRun()
	{
		if( unlocksUnlockedThisRun == null )
			unlocksUnlockedThisRun = new List<CUnlock>();
		else
			unlocksUnlockedThisRun.Clear();
	}

	public void Initialize( CGame _game )
	{
		PostInitialized = false;

		game = _game;

		loadSettings();

		PiecePrefabLayers = new List<CPiecePrefabLayer>();
		PiecePrefabLayers.Add( new CPiecePrefabLayer( maxTiers ) );
		PiecePrefabLayers.Add( new CPiecePrefabLayer( maxTiers ) );
		PiecePrefabLayers.Add( new CPiecePrefabLayer( maxTiers ) );
		PiecePrefabLayers.Add( new CPiecePrefabLayer( maxTiers ) );
		PiecePrefabLayers.Add( new CPiecePrefabLayer( maxTiers ) );
		PiecePrefabLayers.Add( new CPiecePrefabLayer( maxTiers ) );

		activePieces = new List<CEndlessPiece>();

		Initialized = true;
	}
	
	public void PostInitialize()
	{
		skateshopPiece = game.SkateshopObject.GetComponent<CEndlessPiece>();
		
		// convert checks to crates

		int endlessChecks = game.SaveManager.Save.EndlessChecks;

		while( endlessChecks >= game.RewardManager.TokensToNextEpicCrate )
		{
			endlessChecks -= game.RewardManager.TokensToNextEpicCrate;
			game.SaveManager.Save.EndlessChecks = endlessChecks;
			game.InventoryManager.AddCratesOrPacks( CRewardManager.eCrateType.CRATE_EPIC, 1 );
		}

		game.RewardManager.UpdateTokensToNextEpicCrate(endlessChecks);

		PostInitialized = true;
	}

	public int GetEndlessProgression()
	{
		int totalChecks = game.SaveManager.Save.TotalEndlessChecks;
		int numGoals = GetNumEndlessGoals();
		return (int)(((float)totalChecks / (float)numGoals) * 100f);
	}

	public void OnBeginRun()
	{
		TierNumber = 1;
		StartLayer = eLayer.STREETS;
		game.skater.StartSpeedIndex = 0;
		ResetUnlocksUnlockedThisRun();

		game.CasManager.ClearPedestrians();
		game.CasManager.RandomizePedestrians();
	}

	public void OnEndRun()
	{
		if( game.ContinueContext != CGame.eContinueContext.GETREWARDS
			&& game.ContinueContext != CGame.eContinueContext.DRINK
			&& game.ContinueContext != CGame.eContinueContext.AD )
		{
			game.CasManager.ClearPedestrians();
		}

		if( game.GoalManager.GoalsCompletedThisRun > 0 )
		{
			game.SaveManager.Save.TotalEndlessChecks = game.GoalManager.GoalsCompletedThisRun + game.SaveManager.Save.TotalEndlessChecks;
			int checks = game.SaveManager.Save.EndlessChecks;
			checks += game.GoalManager.GoalsCompletedThisRun;
			string custom = null;

			if( checks >= game.RewardManager.TokensToNextEpicCrate )
			{
				CUnlock unlock = new CUnlock();
				unlock.UnlockType = CUnlock.eUnlockType.UNLOCK_EARNEDEPICCRATE;
				unlock.Text = "Epic!";
				AddUnlockUnlockedThisRun( unlock );

				game.SaveManager.Save.EarnedEpicCrates = 1 + game.SaveManager.Save.EarnedEpicCrates;
			}
			else
			{
				CUnlock unlock = new CUnlock();
				unlock.UnlockType = CUnlock.eUnlockType.UNLOCK_BEATENDLESSGOALS;
				StringBuilder build = new StringBuilder();
				build.Append("+");
				build.Append((int)game.GoalManager.GoalsCompletedThisRun);
				build.Append("!");
				custom = build.ToString();
				unlock.Text = custom;
				AddUnlockUnlockedThisRun( unlock );
			}

			game.SaveManager.Save.EndlessChecks = checks;
			game.RewardManager.UpdateTokensToNextEpicCrate(checks);

			if( game.ContinueContext == CGame.eContinueContext.GETREWARDS )
			{
				CUnlock unlock = new CUnlock();
				unlock.UnlockType = CUnlock.eUnlockType.UNLOCK_GOTNEWGOALS;

				if( custom == null )
				{
					StringBuilder build = new StringBuilder();
					build.Append("+");
					build.Append((int)game.GoalManager.GoalsCompletedThisRun);
					build.Append("!");
					unlock.Text = build.ToString();
				}
				else
					unlock.Text = custom;

				unlock.TierNumber = game.GoalManager.GoalsCompletedThisRun;
				AddUnlockUnlockedThisRun( unlock );
			}
		}


		int l = -1;
		sortedUnlocksUnlockedThisRun = new Queue<CUnlock>();
		while( unlocksUnlockedThisRun.Count != 0 )
		{
			l++;

			if( l == 30 )
			{
				Debug.Log("Endless unlocksUnlockedThisRun has unknown unlock types in it");
				break;
			}

			for( int i = unlocksUnlockedThisRun.Count - 1; i >= 0; i-- )
			{
				if( (int)unlocksUnlockedThisRun[i].UnlockType == l )
				{
					sortedUnlocksUnlockedThisRun.Enqueue( unlocksUnlockedThisRun[i] );
					unlocksUnlockedThisRun.RemoveAt( i );
				}
			}
		}

		game.RewardManager.UpdateGlobalProgression();
	}

	public bool HasPurchasableUnlocks()
	{
		return true;
	}

	public void LoadLevel()
	{
		// analytics to track "first endless run" etc
		if( game.ContinueContext == CGame.eContinueContext.NONE )
		{
			if( game.SaveManager.Save.FirstEndless )
			{
				game.SaveManager.Save.FirstEndless = false;
				Analytics.CustomEvent( "firstEndless" );
			}
			else if( game.SaveManager.Save.SecondEndless )
			{
				game.SaveManager.Save.SecondEndless = false;
				Analytics.CustomEvent( "secondEndless" );
			}
			else if( game.SaveManager.Save.ThirdEndless )
			{
				game.SaveManager.Save.ThirdEndless = false;
				Analytics.CustomEvent( "thirdEndless" );
			}
			else if( game.SaveManager.Save.FourthEndless )
			{
				game.SaveManager.Save.FourthEndless = false;
				Analytics.CustomEvent( "fourthEndless" );
			}
			else if( game.SaveManager.Save.FifthEndless )
			{
				game.SaveManager.Save.FifthEndless = false;
				Analytics.CustomEvent( "fifthEndless" );
			}
		}

		UnloadLevel();

		horizontalPieceIndex = 0;

		CurrentLayer = StartLayer;
		CurrentTier = (ePieceTier)(int)game.skater.StartSpeedIndex;
		TierNumber = game.skater.StartSpeedIndex + 1;

		currentPiece = skateshopPiece;

		if( CurrentLayer != eLayer.STREETS )
		{
			skateshopPiece.gameObject.SetActive( false );
			currentPiece = getPiece( CEndlessManager.ePieceTier.TIER_01, CEndlessManager.ePieceType.SKATESHOP );
			currentPiece.transform.position = new Vector3( -currentPiece.width, 0f, 0f );
		}

		game.AmbienceManager.SetLayer( CurrentLayer );

		streamTier( ePendingStreamType.NEXT_TIER, CCheckpoint.eLocation.RIGHT, CCheckpoint.eLocation.RIGHT );
	}

	public void UnloadLevel()
	{
		removeActivePieces( null, true );
		activePieces.Clear();

		// all the pieces will be removed by now (remains only the skateshopPiece that the player starts game at with streets, rooftops or subways)
		
		currentPiece = null;
		skateshopPiece.rightNeighbor = null;
	}

	private void removeActivePieces( CEndlessPiece exceptionPiece, bool immediate )
	{
		for( int i=activePieces.Count-1; i > -1; i-- )
		{
			if( activePieces[i] != null && ( exceptionPiece == null || ( exceptionPiece != null && exceptionPiece != activePieces[i] ) ) )
				removePiece( activePieces[i], immediate );
		}

		activePieces.Clear();

		if( exceptionPiece != null )
			activePieces.Add( exceptionPiece );
	}

	#region endlessManager.cs

	private enum ePendingStreamType
	{
		NONE,
		LAYER,
		NEXT_TIER,
		PREVIOUS_TIER
	}

	private CCheckpoint.eLocation firstLeftLocation, firstRightLocation; // used to remember the first Left/Right locations since I call three streaming functions at once and don't want the bottom ones to use location "LEFT" when they should use "UP_LEFT"

	//remove all existing pieces, load new piece in the opposite direction (in the middle of the first bottom layer), stream tier based on current speed
	// there are three different types of tier transitions:  left, right, or layer, controlled by these params - newLocation, newDirection, updateSpeedIndex
	//segments are always in the correct position relative to each other, we don't need to detect where we are entering from, removed the bools for this
	//segments may be instantiated at zero and removed at -2 when respawn, for example
	//only the deactivated segments at +500, +502, etc are viewable when we first level load, therefore we can remove any segments we like, the only 0 at -2 that might be spontaneously added are 300,302,304,... and it doesn't matter when that one is removed, so long as we don't remove any of the active ones, which tapers off when we finish rollint to the right

	private IEnumerator loadRoutine;

	private void streamTier( ePendingStreamType streamType, CCheckpoint.eLocation _firstLeftLocation, CCheckpoint.eLocation _firstRightLocation )
	{
		if( game.GameMode == CGame.eGameMode.MODE_CAREER )
			return;

		firstLeftLocation = _firstLeftLocation;
		firstRightLocation = _firstRightLocation;

		if( loadRoutine != null )
			StopCoroutine( loadRoutine );

		loadRoutine = tierLoad( streamType );
		StartCoroutine( loadRoutine );
	}

	private IEnumerator tierLoad( ePendingStreamType streamType )
	{
		yield return null; // need yield because we immediately force position box colliders in layer transition

		// remove everything except what we're underneath
		removeActivePieces( currentPiece, true );

		// update limitted pieces used counter
		foreach( KeyValuePair<string, int> pair in limitPiecesList )
			limitPiecesUsed[pair.Key] = 0;

		yield return new WaitForSeconds(0.2f);
		game.DoGarbageCollect( true );
		yield return new WaitForSeconds(0.2f);

		// stream next set of pieces, spawn from the current piece which is broken into three tiers (top, middle, bottom) and can either progress up a tier, down a tier, or to the right in the same tier
		switch( streamType )
		{
		case ePendingStreamType.NEXT_TIER:
			streamNextTier();
			break;

		case ePendingStreamType.PREVIOUS_TIER:
			streamPreviousTier();
			break;

		case ePendingStreamType.LAYER:
			streamLayerTier();
			break;
		}

		#if( UNITY_IPHONE || UNITY_IOS || UNITY_ANDROID ) && !UNITY_EDITOR
		yield return new WaitForSeconds(0.2f);
		Resources.UnloadUnusedAssets();
		yield return new WaitForSeconds(0.2f);
		#endif
		game.DoGarbageCollect( true );
		yield return new WaitForSeconds(0.2f);

		// tier loaded
		game.MenuManager.menuHud.TierLoadComplete = true;
	}

	private void streamNextTier()
	{
		maxTierPieces = Random.Range( (int)maxTierPiecesLow, (int)maxTierPiecesHigh + 1 ); // returns int from [low -> high]
		horizontalPieceIndex = 1;
		
		// set currentPiece to the left exit so it doesn't lose alignment as we add pieces right
		CEndlessPiece current = currentPiece;

		for( int i = horizontalPieceIndex; i <= maxTierPieces; i++ )
		{
			if( i == (int)maxTierPieces )
			{
				currentPiece = streamPiece( CurrentTier, CEndlessManager.ePieceType.TIER_TRANSITION, CCheckpoint.eLocation.RIGHT );
			}
			else
			{
				if( Random.value < (float)layerTransitionChances[(int)CurrentLayer] )
					currentPiece = streamPiece( CurrentTier, CEndlessManager.ePieceType.LAYER, CCheckpoint.eLocation.RIGHT );
				else
					currentPiece = streamPiece( CurrentTier, CEndlessManager.ePieceType.NORMAL, CCheckpoint.eLocation.RIGHT );
			}
		}

		// revert to the left exit
		currentPiece = current;
	}

	private void streamPreviousTier()
	{
		maxTierPieces = Random.Range( (int)maxTierPiecesLow, (int)maxTierPiecesHigh + 1 ); // returns int from [low -> high]
		horizontalPieceIndex = (int)maxTierPieces;
		
		// set currentPiece to the right exit so it doesn't lose alignment as we add pieces left
		CEndlessPiece current = currentPiece;
		
		for( int i = (int)maxTierPieces; i > 0; i-- )
		{
			if(i == 1 && (int)CurrentTier == (int)CEndlessManager.ePieceTier.TIER_01 )
			{
				currentPiece = streamPiece( CurrentTier, CEndlessManager.ePieceType.SKATESHOP, CCheckpoint.eLocation.LEFT );
			}
			else if(i == 1 && (int)CurrentTier > (int)CEndlessManager.ePieceTier.TIER_01 )
			{
				currentPiece = streamPiece( CurrentTier - 1, CEndlessManager.ePieceType.TIER_TRANSITION, CCheckpoint.eLocation.LEFT );
			}
			else
			{
				if( Random.value < (float)layerTransitionChances[(int)CurrentLayer] )
					currentPiece = streamPiece( CurrentTier, CEndlessManager.ePieceType.LAYER, CCheckpoint.eLocation.LEFT );
				else
					currentPiece = streamPiece( CurrentTier, CEndlessManager.ePieceType.NORMAL, CCheckpoint.eLocation.LEFT );
			}
		}

		// revert to the right exit
		currentPiece = current;
	}

	private void streamLayerTier()
	{
		maxTierPieces = Random.Range( (int)maxTierPiecesLow, (int)maxTierPiecesHigh + 1 ); // returns int from [low -> high]
		horizontalPieceIndex = System.Math.Min(horizontalPieceIndex, (int)maxTierPieces - 1);

		// set currentPiece to the middle exit so it doesn't lose alignment as we add pieces
		CEndlessPiece current = currentPiece;

		// left half
		for( int i = horizontalPieceIndex; i > 0; i-- )
		{
			if(i == 1 && (int)CurrentTier == (int)CEndlessManager.ePieceTier.TIER_01 )
			{
				currentPiece = streamPiece( CurrentTier, CEndlessManager.ePieceType.SKATESHOP, i == (int)horizontalPieceIndex ? firstLeftLocation : CCheckpoint.eLocation.LEFT );
			}
			else if(i == 1 && (int)CurrentTier > (int)CEndlessManager.ePieceTier.TIER_01 )
			{
				currentPiece = streamPiece( CurrentTier - 1, CEndlessManager.ePieceType.TIER_TRANSITION, i == (int)horizontalPieceIndex ? firstLeftLocation : CCheckpoint.eLocation.LEFT );
			}
			else
			{
				if( Random.value < (float)layerTransitionChances[(int)CurrentLayer] )
					currentPiece = streamPiece( CurrentTier, CEndlessManager.ePieceType.LAYER, i == (int)horizontalPieceIndex ? firstLeftLocation : CCheckpoint.eLocation.LEFT );
				else
					currentPiece = streamPiece( CurrentTier, CEndlessManager.ePieceType.NORMAL, i == (int)horizontalPieceIndex ? firstLeftLocation : CCheckpoint.eLocation.LEFT );
			}
		}

		// revert to the middle
		currentPiece = current;

		// right half
		for( int i = horizontalPieceIndex; i <= maxTierPieces; i++ )
		{
			if( i == (int)maxTierPieces )
			{
				currentPiece = streamPiece( CurrentTier, CEndlessManager.ePieceType.TIER_TRANSITION, i == (int)horizontalPieceIndex ? firstRightLocation : CCheckpoint.eLocation.RIGHT );
			}
			else
			{
				if( Random.value < (float)layerTransitionChances[(int)CurrentLayer] )
					currentPiece = streamPiece( CurrentTier, CEndlessManager.ePieceType.LAYER, i == (int)horizontalPieceIndex ? firstRightLocation : CCheckpoint.eLocation.RIGHT );
				else
					currentPiece = streamPiece( CurrentTier, CEndlessManager.ePieceType.NORMAL, i == (int)horizontalPieceIndex ? firstRightLocation : CCheckpoint.eLocation.RIGHT );
			}
		}

		// revert to the right exit
		currentPiece = current;
	}

	#endregion

	#region endlessLayer.cs

	public eLayer GetUpperLayer( eLayer currentLayer )
	{
		switch( currentLayer )
		{
			default:
				return eLayer.STREETS;
			case eLayer.SPACE:
				return eLayer.SPACE;
			case eLayer.CLOUDS:
				return eLayer.SPACE;
			case eLayer.ROOFTOPS:
				return eLayer.CLOUDS;
			case eLayer.STREETS:
				return eLayer.ROOFTOPS;
			case eLayer.SUBWAYS:
				return eLayer.STREETS;
			case eLayer.MINES:
				return eLayer.SUBWAYS;
		}
	}
	
	public eLayer GetLowerLayer( eLayer currentLayer )
	{	
		switch( currentLayer )
		{
			default:
				return eLayer.STREETS;
			case eLayer.SPACE:
				return eLayer.CLOUDS;
			case eLayer.CLOUDS:
				return eLayer.ROOFTOPS;
			case eLayer.ROOFTOPS:
				return eLayer.STREETS;
			case eLayer.STREETS:
				return eLayer.SUBWAYS;
			case eLayer.SUBWAYS:
				return eLayer.MINES;
			case eLayer.MINES:
				return eLayer.MINES;
		}
	}

	#endregion 

	#region called from endlessSection.cs

	public void EnteredPiece( CEndlessPiece _currentPiece )
	{
		currentPiece = _currentPiece;

		if( game.skater.HorizontalDirection == (int)CSkater.eHorizontalDirection.HORZ_RIGHT )
		{
			horizontalPieceIndex++;
		}
		else
		{
			horizontalPieceIndex--;
		}
		
		if( horizontalPieceIndex > maxTierPieces )
		{
			horizontalPieceIndex = 0;
		}
		else if( horizontalPieceIndex < 0 )
		{
			horizontalPieceIndex = maxTierPieces;
		}
		
		// stuff to know when we've been respawned and have entered a new piece
		if( currentPiece.isTierTransition )
		{
			game.skater.tierTransitionRespawnSpeedIndex = game.skater.SpeedIndex;
			
			game.skater.tierTransitionRightSpeedIndex = game.skater.SpeedIndex; // when you transition to the next tier i am going right
			game.skater.tierTransitionLeftSpeedIndex = game.skater.SpeedIndex; // when you transition to the next tier i am going left
			
			if( game.skater.SpeedIndex < 2 && game.skater.HorizontalDirection == (int)CSkater.eHorizontalDirection.HORZ_RIGHT ) // increment speed when transitioning right
			{
				game.skater.tierTransitionRightSpeedIndex = game.skater.SpeedIndex + 1;
			}
			else if( game.skater.SpeedIndex > 0 && game.skater.HorizontalDirection == (int)CSkater.eHorizontalDirection.HORZ_LEFT ) // drop speed when transitioning left
			{
				game.skater.tierTransitionLeftSpeedIndex = game.skater.SpeedIndex - 1;
			}
		}

		currentPiece.OnEnter();
	}

	#endregion

	#region endlessPieceStreaming.cs

	#region core streaming

	// streams new piece relative to the location of the piece we've just entered (left, right, upperLeft, etc)
	private CEndlessPiece streamPiece( ePieceTier pieceTier, ePieceType pieceType, CCheckpoint.eLocation location )
	{
		CEndlessPiece newPiece = getPiece( pieceTier, pieceType );

		if( newPiece == null )
		{
			Debug.Log("streamPiece(), failed to get piece.  pieceType: " + pieceType + ", layer: " + CurrentLayer +", tier: " + CurrentTier + ", location: " + location);
			return currentPiece;
		}

		// move new piece relative to currentPiece via location and currentPiece exit height offset
		Vector3 newPosition = currentPiece.gameObject.transform.position;
		
		switch( location )
		{
			case CCheckpoint.eLocation.UP_LEFT:
				newPosition += Vector3.left * newPiece.width + Vector3.up * currentPiece.upperLeftExit.OffsetY + Vector3.down * newPiece.rightExit.OffsetY; // to keep middle-tier pieces in alignment
				currentPiece.upperLeftNeighbor = newPiece;
				newPiece.rightNeighbor = currentPiece;
				break;
			case CCheckpoint.eLocation.LEFT:
				newPosition += Vector3.left * newPiece.width + Vector3.down * newPiece.rightExit.OffsetY; // to keep middle-tier pieces in alignment
				currentPiece.leftNeighbor = newPiece;
				newPiece.rightNeighbor = currentPiece;
				break;
			case CCheckpoint.eLocation.DOWN_LEFT:
				newPosition += Vector3.left * newPiece.width + Vector3.up * currentPiece.lowerLeftExit.OffsetY + Vector3.down * newPiece.rightExit.OffsetY; // to keep middle-tier pieces in alignment
				currentPiece.lowerLeftNeighbor = newPiece;
				newPiece.rightNeighbor = currentPiece;
				break;
			case CCheckpoint.eLocation.UP_RIGHT:
				newPosition += Vector3.right * currentPiece.width + Vector3.up * currentPiece.upperRightExit.OffsetY;
				currentPiece.upperRightNeighbor = newPiece;
				newPiece.leftNeighbor = currentPiece;
				break;
			case CCheckpoint.eLocation.RIGHT:
				newPosition += Vector3.right * currentPiece.width + Vector3.up * currentPiece.rightExit.OffsetY;
				currentPiece.rightNeighbor = newPiece;
				newPiece.leftNeighbor = currentPiece;
				break;
			case CCheckpoint.eLocation.DOWN_RIGHT:
				newPosition += Vector3.right * currentPiece.width + Vector3.up * currentPiece.lowerRightExit.OffsetY;
				currentPiece.lowerRightNeighbor = newPiece;
				newPiece.leftNeighbor = currentPiece;
				break;
		}
		
		newPiece.gameObject.transform.position = newPosition;
		return newPiece;
	}

	#endregion

	#region piece utilities

	private int cityIndexForLayer( CEndlessManager.eLayer layer )
	{
		if( layer == CEndlessManager.eLayer.STREETS )
			return 1;

		if( layer == CEndlessManager.eLayer.SUBWAYS )
			return 2;

		if( layer == CEndlessManager.eLayer.ROOFTOPS )
			return 3;

		return -1;
	}
	
	private string getRandomPiecePrefab( CEndlessManager.eLayer layer, CEndlessManager.ePieceTier tier, CEndlessManager.ePieceType type )
	{
		// deal with the special layer/upper/lower types first
		if( type == ePieceType.LAYER )
		{
			float randomFloat = Random.value;
			float chance = layerTransitionUpChances[(int)layer];

			if( randomFloat < chance )
				return getPieceFromPiecePrefabLayers( layer, tier, CEndlessManager.ePieceType.LAYER_UP );
			else if( randomFloat >= chance )
				return getPieceFromPiecePrefabLayers( layer, tier, CEndlessManager.ePieceType.LAYER_DOWN );
			else
				type = CEndlessManager.ePieceType.NORMAL; // safety in case I'm generating random floats wrong and should never happen
		}

		// return normal pieces for all other types (nornmal, skateshop, tierTransition, and layer (should never get here but would become normal))
		return getPieceFromPiecePrefabLayers( layer, tier, type );
	}

	private Dictionary<string, int> limitPiecesList; // key is the prefab name, int value is max we're allowed to see
	private Dictionary<string, int> limitPiecesUsed; // key is the prefab name, int is the times we've used it since the last time we've entered a transition and we want to start over with the available usages for that prefab

	private string getPieceFromPiecePrefabLayers( CEndlessManager.eLayer layer, CEndlessManager.ePieceTier tier, CEndlessManager.ePieceType type )
	{	
		if( PiecePrefabLayers.Count <= (int)layer || PiecePrefabLayers[(int)layer] == null )
		{
			Debug.Log("# # # No layer: " + layer + " in Endless piece catalog !!!");
			return string.Empty;
		}
		
		if( PiecePrefabLayers[(int)layer].Tiers.Count <= (int)tier || PiecePrefabLayers[(int)layer].Tiers[(int)tier] == null )
		{
			Debug.Log("# # # No tier: " + tier + " in layer: " + layer + " in Endless piece catalog !!!");
			return string.Empty;
		}

		string prefabName = PiecePrefabLayers[(int)layer].Tiers[(int)tier].GetPiece( type );

		if( prefabName == string.Empty)
		{
			Debug.Log("# # # No type: " + type + " in tier: " + tier + " in layer: " + layer + " in Endless piece catalog !!!");
			return string.Empty;
		}

		// handle piece limits per tier transition
		foreach( KeyValuePair<string, int> pair in limitPiecesList )
		{
			int loopCounter = 0;
			while( loopCounter < 10 && string.Equals( prefabName, pair.Key ) && limitPiecesUsed[prefabName] >= pair.Value ) // reroll until we get something different or return non found string
			{
				loopCounter++; // safety incase user adds bad pieces to master file and we crash
				prefabName = PiecePrefabLayers[(int)layer].Tiers[(int)tier].GetPiece( type );
			}
		}

		if( limitPiecesUsed.ContainsKey( prefabName ) ) // this check fixed some exceptions in prod, where the underlying array was empty meaning the string from GetPiece() will always be string.Empty, and we're trying to update a value with a key we didnt set up with the others (plus same thing applies if we're adding in an incorrect master level prefab copy)
			limitPiecesUsed[prefabName]++;

		addingPieceType = type; // this accomodates the special layer/upper/lower types of streaming right now

		return prefabName;
	}

	private ePieceType addingPieceType;

	private CEndlessPiece getPiece( CEndlessManager.ePieceTier pieceTier, CEndlessManager.ePieceType pieceType )
	{
		if( pieceType == CEndlessManager.ePieceType.SKATESHOP )
		{	
			return addPiece( getRandomPiecePrefab( CurrentLayer, CEndlessManager.ePieceTier.TIER_01, pieceType ) ); // always skateshop in tier 1
		}
		else
		{	
			return addPiece( getRandomPiecePrefab( CurrentLayer, pieceTier, pieceType ) );
		}
		
	}

	private CEndlessPiece addPiece( string prefabName )
	{
		if( prefabName == string.Empty )
		{
			Debug.Log("addPiece() failed, piece pool category is empty");
			return null;
		}
		
		StringBuilder build = new StringBuilder();
		build.Append("Prefabs/Endless/");
		build.Append(prefabName);
		string resourceString = build.ToString();
		GameObject newPieceObj;
		
		// attempt to instantiate piece
		Object resource = Resources.Load( resourceString, typeof( GameObject ) );
		
		if( resource == null )
		{
			Debug.Log("# # # CAN'T LOAD RESOURCE: " + resourceString + " !!!");
			return null;
		}
		
		newPieceObj = Object.Instantiate( resource, game.LevelRoot ) as GameObject;
		
		if( newPieceObj == null )
		{
			Debug.Log("# # # CAN'T INSTANTIATE: " + resourceString + " !!!");
			return null;
		}

		// make sure the prefab is not released since we don't control when it destroys itself
		resource = null;

		// set it inactive while we load the containers
		newPieceObj.SetActive( false );
		
		// set piece type
		CEndlessPiece newPiece = newPieceObj.GetComponent<CEndlessPiece>();
		newPiece.Initialize( game );
		newPiece.pieceType = addingPieceType;

		if( addingPieceType == ePieceType.LAYER_UP || addingPieceType == ePieceType.LAYER_DOWN ) // load neighbor container if our transition will elect to use a neighbor (as an original, separate from our own, instance)
		{
			if( newPiece.UpperLayerContainer != null && newPiece.LowerLayerContainer != null )
			{
				if( addingPieceType == ePieceType.LAYER_UP ) // we're moving up, we'll use the lower, so load a copy for us to use when we get there
				{
					newPiece.LowerLayerContainer.Load( true, newPiece ); // force the load of just the container reference, this will not load the containers of the neighbor since makeSameOrDifferent = false
				}
				else if( addingPieceType == ePieceType.LAYER_DOWN ) // we're moving down, we'll use the upper, so load a copy for us to use when we get there
				{
					newPiece.UpperLayerContainer.Load( true, newPiece ); // force the load of just the container reference, this will not load the containers of the neighbor since makeSameOrDifferent = false
				}
			}
		}

		// load container for the piece (if any), suppressing load of neighbors in its own container (they're for transitions, not endlessPiece containers)
		CContainer container = newPieceObj.GetComponent<CContainer>();
		if( container != null )
			container.Load( true, newPiece );

		// activate the piece last
		newPieceObj.SetActive( true );
		
		activePieces.Add( newPiece );
		
		return newPiece;
	}

	private void removePiece( CEndlessPiece piece, bool immediate )
	{
		activePieces.Remove( piece );

		if( piece.gameObject == game.SkateshopObject ) // never destroy the skateshop, only when the level unloads.  not because we need it in all layers, but because it's needed for initial placement of the 'other' level layer (rooftops or subways, wheras street layer already contains the skateshop)
		{
			if( game.MenuManager.MenuState != CMenuManager.eMenuState.MENU_END ) // don't deactivate while game over is trying to slide in over the skateshop
				piece.gameObject.SetActive( false );
		}
		else if( immediate )
		{
			DestroyImmediate( piece.gameObject );
		}
		else
		{
			piece.gameObject.SetActive( false );
			Destroy( piece.gameObject );
		}
	}

	#endregion

	#endregion

	#region layer/tier transitions

	public void SwitchLayer( CTriggerLayerTransition layerTransitionTrigger )
	{
		if( game.skater.SkaterState == CSkater.eSkaterState.SKATER_BAIL )
		{
			Debug.Log("SwitchLayer(), invalid state: " + game.skater.SkaterState + ", exiting");
			return;
		}

		// below copied from CCareerManager
		if( game.GameMode == CGame.eGameMode.MODE_CAREER ) // should never get here because we don't do the layer switches in career mode anymore
		{
			game.CareerManager.SwitchLayer( layerTransitionTrigger );
			return;
		}

		game.MenuManager.menuHud.SetState( CMenuHud.eHudState.HUD_TIERLOADING_LOADING );

		// reset goal time-limits
		game.GoalManager.OnTransition();

		if( game.skater.VerticalDirection == (int)CSkater.eVerticalDirection.VERT_UP )
		{
			// copied from CCity
			game.SoundManager.DoSoundTrigger( CSoundManager.eSoundTrigger.CROSS_LAYERUP );

			// deactivate the lower-placeholder
			if( currentPiece.UpperLayerContainer != null && currentPiece.LowerLayerContainer != null )
			{
				currentPiece.LowerLayerContainer.gameObject.SetActive( false ); // can never be more than one transition away from the first container switch

				if( currentPiece.UpperLayerContainer.IsLoaded() )
					currentPiece.UpperLayerContainer.gameObject.SetActive( true );
				else
					currentPiece.UpperLayerContainer.Load( true, currentPiece ); // if we havent been to the upper from this piece
			}

			if( currentPiece.layer == CurrentLayer ) // set up exit parameters for the tier load after the current segment
			{
				firstLeftLocation = CCheckpoint.eLocation.UP_LEFT;
				firstRightLocation = CCheckpoint.eLocation.UP_RIGHT;

				if( game.skater.HorizontalDirection == (int)CSkater.eHorizontalDirection.HORZ_RIGHT ) // set up respawn params based on the next layer
					game.RespawnPoint = currentPiece.upperRightExit;
				else
					game.RespawnPoint = currentPiece.upperLeftExit;
			}
			else
			{
				firstLeftLocation = CCheckpoint.eLocation.LEFT;
				firstRightLocation = CCheckpoint.eLocation.RIGHT;

				if( game.skater.HorizontalDirection == (int)CSkater.eHorizontalDirection.HORZ_RIGHT ) // set up respawn params based on the next layer
					game.RespawnPoint = currentPiece.rightExit;
				else
					game.RespawnPoint = currentPiece.leftExit;
			}
		}
		else // copied from CCity
		{
			// copied from CCity
			game.SoundManager.DoSoundTrigger( CSoundManager.eSoundTrigger.CROSS_LAYERDOWN );

			// deactivate the upper-placeholder
			if( currentPiece.UpperLayerContainer != null && currentPiece.LowerLayerContainer != null )
			{
				currentPiece.UpperLayerContainer.gameObject.SetActive( false ); // can never be more than one transition away from the first container switch

				if( currentPiece.LowerLayerContainer.IsLoaded() )
					currentPiece.LowerLayerContainer.gameObject.SetActive( true );
				else
					currentPiece.LowerLayerContainer.Load( true, currentPiece ); // if we havent been to the lower from this piece
			}

			if( currentPiece.layer == CurrentLayer )
			{
				firstLeftLocation = CCheckpoint.eLocation.DOWN_LEFT;
				firstRightLocation = CCheckpoint.eLocation.DOWN_RIGHT;

				if( game.skater.HorizontalDirection == (int)CSkater.eHorizontalDirection.HORZ_RIGHT ) // set up respawn params based on the next layer
					game.RespawnPoint = currentPiece.lowerRightExit;
				else
					game.RespawnPoint = currentPiece.lowerLeftExit;
			}
			else
			{
				firstLeftLocation = CCheckpoint.eLocation.LEFT;
				firstRightLocation = CCheckpoint.eLocation.RIGHT;

				if( game.skater.HorizontalDirection == (int)CSkater.eHorizontalDirection.HORZ_RIGHT ) // set up respawn params based on the next layer
					game.RespawnPoint = currentPiece.rightExit;
				else
					game.RespawnPoint = currentPiece.leftExit;
			}
		}
		
		switch( layerTransitionTrigger.layerDivision )
		{
			case CTriggerLayerTransition.eLayerTransition.SPACE_CLOUDS:
				if( CurrentLayer == eLayer.SPACE && game.skater.VerticalDirection == (int)CSkater.eVerticalDirection.VERT_DOWN)
					CurrentLayer = eLayer.CLOUDS;
				else if( CurrentLayer == eLayer.CLOUDS && game.skater.VerticalDirection == (int)CSkater.eVerticalDirection.VERT_UP)
					CurrentLayer = eLayer.SPACE;
				break;
			case CTriggerLayerTransition.eLayerTransition.CLOUDS_ROOFTOPS:
				if( CurrentLayer == eLayer.CLOUDS && game.skater.VerticalDirection == (int)CSkater.eVerticalDirection.VERT_DOWN)
					CurrentLayer = eLayer.ROOFTOPS;
				else if( CurrentLayer == eLayer.ROOFTOPS && game.skater.VerticalDirection == (int)CSkater.eVerticalDirection.VERT_UP)
					CurrentLayer = eLayer.CLOUDS;
				break;
			case CTriggerLayerTransition.eLayerTransition.ROOFTOPS_STREETS:
				if( CurrentLayer == eLayer.ROOFTOPS && game.skater.VerticalDirection == (int)CSkater.eVerticalDirection.VERT_DOWN)
					CurrentLayer = eLayer.STREETS;
				else if( CurrentLayer == eLayer.STREETS && game.skater.VerticalDirection == (int)CSkater.eVerticalDirection.VERT_UP)
					CurrentLayer = eLayer.ROOFTOPS;
				break;
			case CTriggerLayerTransition.eLayerTransition.STREETS_SUBWAYS:
				if( CurrentLayer == eLayer.STREETS && game.skater.VerticalDirection == (int)CSkater.eVerticalDirection.VERT_DOWN)
					CurrentLayer = eLayer.SUBWAYS;
				else if( CurrentLayer == eLayer.SUBWAYS && game.skater.VerticalDirection == (int)CSkater.eVerticalDirection.VERT_UP)
					CurrentLayer = eLayer.STREETS;
				break;
			case CTriggerLayerTransition.eLayerTransition.SUBWAYS_MINES:
				if( CurrentLayer == eLayer.SUBWAYS && game.skater.VerticalDirection == (int)CSkater.eVerticalDirection.VERT_DOWN)
					CurrentLayer = eLayer.MINES;
				else if( CurrentLayer == eLayer.MINES && game.skater.VerticalDirection == (int)CSkater.eVerticalDirection.VERT_UP)
					CurrentLayer = eLayer.SUBWAYS;
				break;
		}

		game.AmbienceManager.SetLayer( CurrentLayer );

		game.MenuManager.menuHeader.UpdateLocation();
		game.MenuManager.menuHud.UpdateEndlessLocation();

		streamTier( ePendingStreamType.LAYER, firstLeftLocation, firstRightLocation );
	}

	public void AdvanceTier( CTriggerTierTransition.eTierDivision tierDivision )
	{
		if( game.skater.SkaterState == CSkater.eSkaterState.SKATER_BAIL )
		{
			Debug.Log("AdvanceTier(), invalid state: " + game.skater.SkaterState + ", exiting");
			return;
		}

		game.MenuManager.menuHud.SetState( CMenuHud.eHudState.HUD_TIERLOADING_LOADING );

		// reset goal time-limits
		game.GoalManager.OnTransition();

		if( game.skater.HorizontalDirection == (int)CSkater.eHorizontalDirection.HORZ_RIGHT )
		{
			game.SoundManager.DoSoundTrigger( CSoundManager.eSoundTrigger.CROSS_TIERUP );

			//set respawnpoint based on which section we are crossing into
			game.RespawnPoint = currentPiece.rightExit;

			TierNumber += 1;

			TierNumber = System.Math.Min(TierNumber, TierNames.Length);

			if( (int)tierDivision < maxTiers - 1 ) // dont stream pieces if we went into game over state
			{
				if( game.SaveManager.Save.RecordTier < TierNumber )
				{
					CUnlock unlock = new CUnlock();
					unlock.UnlockType = CUnlock.eUnlockType.UNLOCK_ENDLESSTIERREACHED;
					unlock.Text = TierNumber.ToString();
					unlock.TierNumber = TierNumber;

					for( int i=0; i<unlocksUnlockedThisRun.Count; i++ )
					{
						if( unlocksUnlockedThisRun[i].UnlockType == CUnlock.eUnlockType.UNLOCK_ENDLESSTIERREACHED )
						{
							unlocksUnlockedThisRun.RemoveAt( i );
							break;
						}
					}

					AddUnlockUnlockedThisRun( unlock );
				}

				game.skater.tierTransitionRespawnSpeedIndex = game.skater.tierTransitionRightSpeedIndex; // where I am going (my skater will still be at the old speed, but respawn will tell us which key-speed to restart from)
				
				if ((int)tierDivision < maxTiers - 1) // end game will not exceed MaxEndlessTier xml param
					CurrentTier += 1;

				if ((int)CurrentTier >= maxTiers)
					CurrentTier = (ePieceTier)(maxTiers - 1);
			}

			streamTier( ePendingStreamType.NEXT_TIER, CCheckpoint.eLocation.RIGHT, CCheckpoint.eLocation.RIGHT );
		}
		else
		{
			game.SoundManager.DoSoundTrigger( CSoundManager.eSoundTrigger.CROSS_TIERDOWN );

			TierNumber -= 1;

			//set respawnpoint based on which section we are crossing into
			game.RespawnPoint = currentPiece.leftExit;

			game.skater.tierTransitionRespawnSpeedIndex = game.skater.tierTransitionLeftSpeedIndex; // where I am going (my skater will still be at the old speed, but respawn will tell us which key-speed to restart from)

			if (TierNumber < maxTiers)
				CurrentTier -= 1;

			streamTier( ePendingStreamType.PREVIOUS_TIER, CCheckpoint.eLocation.LEFT, CCheckpoint.eLocation.LEFT );
		}

		game.MenuManager.menuHud.UpdateEndlessLocation();
	}

	#endregion
	
	#region settings from .xml

	private void loadSettings()
	{
		limitPiecesList = new Dictionary<string, int>();

		limitPiecesUsed = new Dictionary<string, int>();
		
		
		
		XmlReader reader = game.XmlManager.GetXmlReader( CXmlManager.eFile.Endless );
		while( reader.Read() )
		{
			if( reader.IsStartElement() )
			{
				switch( reader.Name )
				{
					case "streaming":
						maxGoals = System.Convert.ToInt32( reader[	"MaxGoals"	] );
						maxTiers = System.Convert.ToInt32( reader[	"MaxTiers"	] );
						
						baseRegenGoalsCost = System.Convert.ToInt32( reader[	"BaseRegenGoalsCost"	] );
						maxRegenGoalsCostMultiplier = System.Convert.ToInt32( reader[	"MaxRegenGoalsMultiplier"	] );
				
						goalCosts = new ObscuredInt[10];
						goalCosts[0] = System.Convert.ToInt32( reader[	"goalSkipCost01"	] );
						goalCosts[1] = System.Convert.ToInt32( reader[	"goalSkipCost02"	] );
						goalCosts[2] = System.Convert.ToInt32( reader[	"goalSkipCost03"	] );
						goalCosts[3] = System.Convert.ToInt32( reader[	"goalSkipCost04"	] );
						goalCosts[4] = System.Convert.ToInt32( reader[	"goalSkipCost05"	] );
						goalCosts[5] = System.Convert.ToInt32( reader[	"goalSkipCost06"	] );
						goalCosts[6] = System.Convert.ToInt32( reader[	"goalSkipCost07"	] );
						goalCosts[7] = System.Convert.ToInt32( reader[	"goalSkipCost08"	] );
						goalCosts[8] = System.Convert.ToInt32( reader[	"goalSkipCost09"	] );
						goalCosts[9] = System.Convert.ToInt32( reader[	"goalSkipCost10"	] );
				
						maxTierPiecesLow = System.Convert.ToInt32( reader[	"MaxPiecesPerTierLow"	] );
						maxTierPiecesHigh = System.Convert.ToInt32( reader[	"MaxPiecesPerTierHigh"	] );

						layerTransitionChances[0] = (float)System.Convert.ToDouble(	reader[	"SpaceTransitionChance"	], CultureInfo.InvariantCulture );
						layerTransitionUpChances[0] = 0f;
						layerTransitionChances[1] = (float)System.Convert.ToDouble(	reader[	"CloudsTransitionChance"	], CultureInfo.InvariantCulture );
						layerTransitionUpChances[1] = (float)System.Convert.ToDouble(	reader[	"CloudsTransitionUpChance"	], CultureInfo.InvariantCulture );
						layerTransitionChances[2] = (float)System.Convert.ToDouble(	reader[	"RooftopsTransitionChance"	], CultureInfo.InvariantCulture );
						layerTransitionUpChances[2] = (float)System.Convert.ToDouble(	reader[	"RooftopsTransitionUpChance"	], CultureInfo.InvariantCulture );
						layerTransitionChances[3] = (float)System.Convert.ToDouble(	reader[	"StreetsTransitionChance"	], CultureInfo.InvariantCulture );
						layerTransitionUpChances[3] = (float)System.Convert.ToDouble(	reader[	"StreetsTransitionUpChance"	], CultureInfo.InvariantCulture );
						layerTransitionChances[4] = (float)System.Convert.ToDouble(	reader[	"SubwaysTransitionChance"	], CultureInfo.InvariantCulture );
						layerTransitionUpChances[4] = (float)System.Convert.ToDouble(	reader[	"SubwaysTransitionUpChance"	], CultureInfo.InvariantCulture );
						layerTransitionChances[5] = (float)System.Convert.ToDouble(	reader[	"MinesTransitionChance"	], CultureInfo.InvariantCulture );
						layerTransitionUpChances[5] = 1f;
						break;
					case "piece":
						string prefab = reader["name"];
						limitPiecesList.Add(prefab, System.Convert.ToInt32(reader["max"]));
						limitPiecesUsed.Add(prefab, 0);
						break;
				}
			}
		}
		
		reader.Close();
		game.XmlManager.DisposeTempDoc();
	}
	
	#endregion
}
