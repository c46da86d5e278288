/*
 * Moves an object from StartNode to EndNode at a constant Speed, but only while the game is in
 * play or the career-cameras menu entry is shown. Movement starts either in Start, or when a
 * skater board collider enters this trigger. In SUBOBJECT_LOOP mode each child of MoveObject
 * travels on its own, and the children are released one at a time. When AirplanePathScript is set,
 * this script does no movement itself. It hands off to the path script and waits for
 * OnAirplanePathStop.
 */
using UnityEngine;
using System.Collections.Generic;

public class CTriggerMoveObject : MonoBehaviour {

	public enum eMoveType
	{
		ONCE,
		ONCERESET,
		LOOP,
		PINGPONG,
		SUBOBJECT_LOOP
	};

	[Header( "Optional Airplane Path Script" )]
	public AirplanePath AirplanePathScript;
	[Header( "Otherwise Mandatory Variables" )]
	public Transform MoveObject;
	public Transform StartNode;
	public Transform EndNode;

	public eMoveType MoveType;
	public float Speed;
	public bool MoveOnStart;
	public bool CreateOnEnter;
	public bool DestroyOnEnd;

	public float SubObjectSpawnDelay = 0.4f;

	private bool isMoving;
	private Vector3 direction;
	private Vector3 startPos;
	private Vector3 endPos;

	private List<Transform> movingSubObjects;
	private float subObjectSpawnTime;

	private CGame game;

	private void Start()
	{
		game = CGame.Instance;

		if( (int)game.GameState == (int)CGame.eGameState.GAME_BOOT )
			return;

		// With a path script assigned, the node fields are never read, and Update skips movement
		// too.
		if( AirplanePathScript != null )
			return;

		isMoving = MoveOnStart;

		// The object stays hidden until OnTriggerEnter shows it, which only happens for ONCE and
		// ONCERESET.
		if( MoveOnStart == false && CreateOnEnter == true )
			MoveObject.gameObject.SetActive( false );

		if( MoveType == eMoveType.SUBOBJECT_LOOP )
		{
			movingSubObjects = new List<Transform>();
			subObjectSpawnTime = 0.0f;
		}
		else
			MoveObject.position = StartNode.position;
		
		startPos = StartNode.position;
		endPos = EndNode.position;
		// Unit vector shared by every moving object; PINGPONG swaps it, and Normalize gives a zero
		// vector if both nodes coincide.
		direction = Vector3.Normalize( endPos - startPos );
	}

	private void Update()
	{
		if( game.GameState == CGame.eGameState.GAME_PLAY ||
			( game.MenuManager.MenuState == CMenuManager.eMenuState.MENU_ENTRY && 
			  game.MenuManager.menuEntry.EntryState == CMenuEntry.eEntryState.ENTRY_CAREERCAMERAS ) )
		{
			if( ( MoveType == eMoveType.SUBOBJECT_LOOP ) && ( AirplanePathScript == null ) )
			{
				// Children are collected lazily on the first playing frame, parked at startPos and
				// hidden.
				if( movingSubObjects.Count == 0 )
				{
					int numSubObjects = MoveObject.childCount;
					for( int i = 0; i < numSubObjects; ++i )
					{
						Transform movingObject = MoveObject.GetChild(i);
						movingObject.position = startPos;
						movingObject.gameObject.SetActive( false );
						movingSubObjects.Add( movingObject );
					}
				}

				if( isMoving == true )
				{
					// Only one hidden child is released per frame; the next gap is
					// SubObjectSpawnDelay*(1+r), r in [-0.1,0.2), so 0.4 gives 0.36 to 0.48 s.
					bool spawnSubObject = ( Time.time > subObjectSpawnTime );
		
					for( int i = 0; i < movingSubObjects.Count; ++i )
					{
						Transform movingObject = movingSubObjects[i];

						if( movingObject.gameObject.activeSelf == true )
							updateObjectMovement( movingObject );
						else if( spawnSubObject == true )
						{
							spawnSubObject = false;
							movingObject.gameObject.SetActive( true );
							subObjectSpawnTime = Time.time + SubObjectSpawnDelay + ( SubObjectSpawnDelay * Random.Range(-0.1f, 0.2f) );
						}
					}
				}
			}
			else if( isMoving == true && AirplanePathScript == null )
				updateObjectMovement( MoveObject );
		}
	}

	private void updateObjectMovement( Transform movingObject )
	{
		Vector3 nextPos = movingObject.position + ( direction * Speed * Time.deltaTime );

		// Overshoot test: for example, Speed 10 and deltaTime 0.1 give a step of 1, so with 0.5
		// left the object snaps to endPos.
		if( Vector3.SqrMagnitude( nextPos - movingObject.position ) > Vector3.SqrMagnitude( endPos - movingObject.position ) )
		{
			movingObject.position = endPos;

			if( MoveType == eMoveType.ONCE ||
				MoveType == eMoveType.ONCERESET )
			{
				// A re-entered ONCE trigger stays at the end, since the next step overshoots at
				// once; ONCERESET moves back to StartNode first.
				isMoving = false;

				if( DestroyOnEnd == true )
					movingObject.gameObject.SetActive( false );
			}
			else if( MoveType == eMoveType.LOOP )
				movingObject.position = startPos;
			else if( MoveType == eMoveType.PINGPONG )
			{
				// The object is already at the old end, which becomes the new start, so the next
				// frame heads back.
				Vector3 temp = startPos;
				startPos = endPos;
				endPos = temp;
				direction = Vector3.Normalize( endPos - startPos );
			}
			else if( MoveType == eMoveType.SUBOBJECT_LOOP )
			{
				// The child is parked and hidden, so Update can release it again later.
				movingObject.position = startPos;
				movingObject.gameObject.SetActive( false );
			}
		}
		else
			movingObject.position = nextPos;
	}

	private void OnTriggerEnter( Collider other )
	{
		// Entries are ignored while moving, and ignored for anything without a
		// CSkaterColliderBoard component.
		if( isMoving == true )
			return;
		if( ! other.gameObject.GetComponent<CSkaterColliderBoard>() )
			return;

		if( AirplanePathScript != null )
		{
			isMoving = true;
			// isMoving blocks further entries until the path script calls OnAirplanePathStop.
			AirplanePathScript.StartPath( this );
		}
		else
		{
            if (MoveType == eMoveType.ONCERESET)
            {
                // reset move object's position on enter if reset enabled
                MoveObject.position = StartNode.position;
            }

			if( MoveType == eMoveType.ONCE || MoveType == eMoveType.ONCERESET )
			{
				if( CreateOnEnter == true )
					MoveObject.gameObject.SetActive( true );
			}

			// For LOOP, PINGPONG and SUBOBJECT_LOOP, entering only starts movement from wherever
			// the objects are.
			isMoving = true;
		}
	}

	public void OnAirplanePathStop()
	{
		isMoving = false;
	}
}
