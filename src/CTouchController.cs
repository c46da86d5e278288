/*
 * Turns raw touches, or the two mouse buttons on non-mobile platforms, into presses of named
 * buttons on a Rewired custom controller and into flip and roll calls on the skater. CheckInput
 * does nothing until Initialize has run. After that it sends each tracked finger to touch on first
 * contact, hold while it stays down and release when it ends. Both fingers share a two-slot
 * touchData array, and hold turns movement past the skater's swipe distance into one of eight
 * compass directions. Two per-gesture flags, cleared once both slots are empty, stop a flip or
 * trick from firing twice in one gesture.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class CTouchController : MonoBehaviour
{
    /// <summary>
    /// State for one of the two finger slots. An id of -1 marks the slot as free, which is how
    /// touch finds room for a new finger.
    /// </summary>
    public class CTouchData
    {
        public int id;
        public bool touching;
        public Vector2 initialPosition;
        public Vector2 currentPosition;
        public compassDir swipeDirection;
        public float swipeDistance;
        /// <summary>
        /// Taken as initial minus current, so moving left or down on screen makes these positive.
        /// </summary>
        public float dx, dy;
        /// <summary>
        /// Time.time at first contact. GetBalancePos prefers the finger with the smaller value.
        /// </summary>
        public float touchTime;

        public CTouchData()
        {
            Reset();
        }

        public void Reset()
        {
            id = -1;
            touching = false;
            initialPosition = Vector2.zero;
            currentPosition = Vector2.zero;
            swipeDirection = compassDir.NONE;
            swipeDistance = 0f;
            dx = dy = 0f;
            touchTime = 0f;
        }
    }

    /// <summary>
    /// Indices step 45 degrees counterclockwise on screen, starting from W. They match the index
    /// hold computes, so neighbouring directions differ by one and the count wraps at 8.
    /// </summary>
    public enum compassDir
    {
        NONE = -1,
        W = 0,
        SW = 1,
        S = 2,
        SE = 3,
        E = 4,
        NE = 5,
        N = 6,
        NW = 7
    }

    /// <summary>
    /// Exactly two slots, so at most two fingers are tracked at once. The array is null until
    /// Initialize runs, so every public method except Initialize and CheckInput needs Initialize to
    /// have run first.
    /// </summary>
    private CTouchData[] touchData;
    /// <summary>
    /// Set by hold when a flip or roll fires, so only one fires per gesture. It is reset once both
    /// slots are empty, or by ClearAll.
    /// </summary>
    private bool flipedThisSwipe;
    /// <summary>
    /// Set by release after a directional swipe button is sent, so a later release in the same
    /// gesture only lifts Screen. It is reset the same way as flipedThisSwipe.
    /// </summary>
    private bool trickedThisSwipe;

    private CGame game;
    /// <summary>
    /// Rewired custom controller tagged "Touch" on player 0. All button output goes through its
    /// SetButtonValue, by button name.
    /// </summary>
    private Rewired.CustomController controller;
    private bool initialized = false;
    /// <summary>
    /// Last position accepted by touch or hold. GetBalancePos falls back to it when no finger is
    /// down.
    /// </summary>
    public Vector2 previousPosition = new Vector2(0f, 0f);

    /// <summary>
    /// Reused by isPointerOverUIObject and cleared before each raycast, rather than allocated on
    /// every call.
    /// </summary>
    private System.Collections.Generic.List<RaycastResult> pointerOverUiResults;

    /// <summary>
    /// Looks up the controller and creates both empty slots. CheckInput stays inert until this has
    /// run.
    /// </summary>
    public void Initialize( CGame _game )
    {
        game = _game;
        Rewired.Player player = Rewired.ReInput.players.GetPlayer(0);
        controller = player.controllers.GetControllerWithTag<Rewired.CustomController>("Touch");

        // Initialize touch 1 and 2
        touchData = new CTouchData[2]
        {
            new CTouchData(),
            new CTouchData()
        };

        pointerOverUiResults = new List<RaycastResult>();

        initialized = true;
    }

    // Returns the compass index for movement
    public int GetCompassDirectionIndex()
    {

        // With two differing directions the two indices are averaged around the compass and
        // truncated, e.g. E (4) and N (6) give 5 (NE), while W (0) and NW (7) give 7 (NW).
        if (touchData[0].swipeDirection == compassDir.NONE && touchData[1].swipeDirection == compassDir.NONE)
            return (int)compassDir.NONE;

        else if (touchData[0].swipeDirection != compassDir.NONE && touchData[1].swipeDirection == compassDir.NONE)
            return (int)touchData[0].swipeDirection;

        else if (touchData[1].swipeDirection != compassDir.NONE && touchData[0].swipeDirection == compassDir.NONE)
            return (int)touchData[1].swipeDirection;

        else if (touchData[0].swipeDirection == touchData[1].swipeDirection)
            return (int)touchData[0].swipeDirection;

        else
            return (int)(((int)touchData[0].swipeDirection + (int)touchData[1].swipeDirection +
                (Mathf.Abs((int)touchData[0].swipeDirection - (int)touchData[1].swipeDirection) > 4 ? 8 : 0)) / 2.0f) % 8;
    }

    /// <summary>
    /// Returns a single screen position: the only finger that is down or, with two fingers down,
    /// the one that touched first.
    /// </summary>
    public Vector2 GetBalancePos()
    {
        if (touchData[0].touching == true && touchData[1].touching == false)
        {
            return touchData[0].currentPosition;
        }
        else if (touchData[0].touching == false && touchData[1].touching == true)
        {
            return touchData[1].currentPosition;
        }
        else if (touchData[0].touching == true && touchData[1].touching == true)
        {
            if (touchData[0].touchTime < touchData[1].touchTime)
            {
                return touchData[0].currentPosition;
            }
            else if (touchData[1].touchTime < touchData[0].touchTime)
            {
                return touchData[1].currentPosition;
            }
            else
            {
                // Both fingers have the same Time.time, as when both are accepted in one frame, so
                // a slot is picked at random. Range(0, 2) on ints yields only 0 or 1.
                return touchData[UnityEngine.Random.Range(0, 2)].currentPosition;
            }
        }
        else
        {
            // With no finger down, the last position stored by touch or hold is reused.
            return previousPosition;
        }
    }

    /// <summary>
    /// Releases the Screen button, and DoubleScreen too with both fingers down, and resets every swipe
    /// button to true, then frees both slots and the per-swipe flags.
    /// </summary>
    public void ClearAll()
    {
        // Records whether any slot was marked down, because the swipe buttons are only reset in
        // that case.
        bool buttonsCleared = false;

        if (touchData[0].touching == true && touchData[1].touching == true)
        {
            buttonsCleared = true;
            controller.SetButtonValue("DoubleScreen", false);
            controller.SetButtonValue("Screen", false);
        }
        else if (touchData[0].touching == true || touchData[1].touching == true)
        {
            buttonsCleared = true;
            controller.SetButtonValue("Screen", false);
        }

        if (buttonsCleared == true)
        {
            controller.SetButtonValue("SwipeNorth", true);
            controller.SetButtonValue("SwipeNorthEast", true);
            controller.SetButtonValue("SwipeEast", true);
            controller.SetButtonValue("SwipeSouthEast", true);
            controller.SetButtonValue("SwipeSouth", true);
            controller.SetButtonValue("SwipeSouthWest", true);
            controller.SetButtonValue("SwipeWest", true);
            controller.SetButtonValue("SwipeNorthWest", true);
        }

        touchData[0].Reset();
        touchData[1].Reset();

        flipedThisSwipe = false;
        trickedThisSwipe = false;
    }

    /// <summary>
    /// Clears both directions so GetCompassDirectionIndex returns NONE until hold detects a new
    /// swipe. Positions and touching state are kept.
    /// </summary>
    public void ClearSwipeDirection()
    {
        touchData[0].swipeDirection = compassDir.NONE;
        touchData[1].swipeDirection = compassDir.NONE;
    }

    /// <summary>
    /// Returns true when an EventSystem raycast at touchPos hits any UI element, and touch then
    /// ignores that contact entirely.
    /// </summary>
    private bool isPointerOverUIObject(Vector2 touchPos)
    {
        PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
        eventDataCurrentPosition.position = touchPos;
         
        pointerOverUiResults.Clear();
        EventSystem.current.RaycastAll(eventDataCurrentPosition, pointerOverUiResults);
        if (pointerOverUiResults.Count > 0) {
            return true;
        }
         
        return false;
    }

    /// <summary>
    /// A finger counts as tracked only if its id sits in a slot that is still marked touching.
    /// </summary>
    private bool isTouching( int id )
    {
        if ( touchData[0].id == id && touchData[0].touching == true )
            return true;

        if ( touchData[1].id == id && touchData[1].touching == true )
            return true;
        
        return false;
    }

    /// <summary>
    /// Frees the slot that holds id, checking slot 0 first. An id found in neither slot changes
    /// nothing.
    /// </summary>
    private void clearTouch( int id )
    {
        int index = -1;
        if ( touchData[0].id == id )
            index = 0;
        else if ( touchData[1].id == id )
            index = 1;
            
        if ( index != -1 ) 
        {
            touchData[index].Reset();
        }
    }

    /// <summary>
    /// Returns 0 or 1 for the slot that holds id, with slot 0 winning if both match, or -1 if
    /// neither does. Passing -1 finds a free slot.
    /// </summary>
    private int getTouchDataIndex( int id ) 
    {
        int index = -1;
        if ( touchData[0].id == id ) 
            index = 0;
        else if ( touchData[1].id == id ) 
            index = 1;
        return index;
    }

    /// <summary>
    /// Claims a free slot for a new contact unless the contact lies over UI. A third finger finds
    /// no free slot and is dropped.
    /// </summary>
    private void touch( Vector2 position, int id )
    {
        if ( isPointerOverUIObject( position ) == true )
        {
            return;
        }
            
		// Set direction
		int index = getTouchDataIndex( -1 );
        // Reset slots carry id -1, so searching for -1 finds a free one. With both slots busy, the
        // contact is ignored.
        if (index == -1) 
        {
            return;
        }

        // Placed after both early returns, so contacts over UI or without a slot never move
        // previousPosition.
        previousPosition = position;

		// Set touch data
		touchData[ index ].id = id;
        touchData[ index ].touching = true;

		touchData[ index ].initialPosition = position;
        touchData[ index ].currentPosition = position;

		// Record time for this touch
		touchData[ index ].touchTime = Time.time;

        // Touch Buttons
        if ( touchData[ 1 - index ].touching == true )
        {
            // When the other slot is already down, this press raises DoubleScreen and leaves
            // Screen as the first finger set it.
            controller.SetButtonValue( "DoubleScreen", true );
        }
        else
            controller.SetButtonValue( "Screen", true );

        // Clear any previous trick button
        controller.SetButtonValue( "SwipeNorth", true );	
		controller.SetButtonValue( "SwipeNorthEast", true );	
		controller.SetButtonValue( "SwipeEast", true );	
		controller.SetButtonValue( "SwipeSouthEast", true );
        controller.SetButtonValue( "SwipeSouth", true );	
		controller.SetButtonValue( "SwipeSouthWest", true );	
		controller.SetButtonValue( "SwipeWest", true );	
		controller.SetButtonValue( "SwipeNorthWest", true );
    }

    /// <summary>
    /// A flip needs both slots past the skater's swipe distance in the same direction: both E for a
    /// front flip, both W for a back flip. Each slot's values are the ones its own latest hold
    /// stored.
    /// </summary>
    private bool detectFlip( bool front )
    {
        if ( front == true && touchData[0].swipeDistance > game.skater.SwipeDistance && touchData[0].swipeDirection == compassDir.E && 
            touchData[1].swipeDistance > game.skater.SwipeDistance && touchData[1].swipeDirection == compassDir.E)
            return true;
        else if ( front == false && touchData[0].swipeDistance > game.skater.SwipeDistance && touchData[0].swipeDirection == compassDir.W && 
            touchData[1].swipeDistance > game.skater.SwipeDistance && touchData[1].swipeDirection == compassDir.W)
            return true;

        return false;
    }

    /// <summary>
    /// Applies the same test as detectFlip, but with S for a front roll and N for a back roll.
    /// </summary>
    private bool detectRoll( bool front )
    {
        if ( front == true && touchData[0].swipeDistance > game.skater.SwipeDistance && touchData[0].swipeDirection == compassDir.S && 
            touchData[1].swipeDistance > game.skater.SwipeDistance && touchData[1].swipeDirection == compassDir.S  )
            return true;
        else if ( front == false && touchData[0].swipeDistance > game.skater.SwipeDistance && touchData[0].swipeDirection == compassDir.N && 
            touchData[1].swipeDistance > game.skater.SwipeDistance && touchData[1].swipeDirection == compassDir.N )
            return true;

        return false;
    }

    /// <summary>
    /// Ends a finger's contact. It first sends button values from the finger's swipe state, then
    /// frees the slot. An id with no slot is ignored.
    /// </summary>
    private void release( int id )
    {
		int index = getTouchDataIndex( id );
        if (index == -1) 
        {
            return;
        }

        if ( touchData[ index ].touching == true ) 
        {
            // Check if sent flip button
            if ( flipedThisSwipe == true || trickedThisSwipe == true ) 
            {
                // Once a flip or a directional release has fired in this gesture, lifting a finger
                // only releases Screen, so no second swipe button is sent.
                controller.SetButtonValue( "Screen", false );
            }

            // If not, send appropriate direction values
            else
            {
                // Each direction sets its own swipe button to false along with Screen; for
                // example, NE sets SwipeNorthEast to false. The direction used is the last one
                // hold recorded, not one worked out over the whole stroke.
                switch( touchData[ index ].swipeDirection ) 
                {
                    // Didn't move more than minimun distance
                    case compassDir.NONE:
                        controller.SetButtonValue( "Screen", false );	
                        break;
                    case compassDir.N: 
                        controller.SetButtonValue( "SwipeNorth", false );				
                        controller.SetButtonValue( "Screen", false );
                        break;
                    case compassDir.NE:	
                        controller.SetButtonValue( "SwipeNorthEast", false );	
                        controller.SetButtonValue( "Screen", false );
                        break;
                    case compassDir.E:
                        controller.SetButtonValue( "SwipeEast", false );	
                        controller.SetButtonValue( "Screen", false );
                        break;
                    case compassDir.SE:	
                        controller.SetButtonValue( "SwipeSouthEast", false );	
                        controller.SetButtonValue( "Screen", false );
                        break;
                    case compassDir.S:	
                        controller.SetButtonValue( "SwipeSouth", false );	
                        controller.SetButtonValue( "Screen", false );
                        break;
                    case compassDir.SW:	
                        controller.SetButtonValue( "SwipeSouthWest", false );	
                        controller.SetButtonValue( "Screen", false );
                        break;
                    case compassDir.W:	
                        controller.SetButtonValue( "SwipeWest", false );	
                        controller.SetButtonValue( "Screen", false );
                        break;
                    case compassDir.NW:	
                        controller.SetButtonValue( "SwipeNorthWest", false );	
                        controller.SetButtonValue( "Screen", false );
                        break;
                }

                // Set this to ignore anything else
                if (touchData[index].swipeDirection != compassDir.NONE) {
                    trickedThisSwipe = true;
                }
            }

            // Another finger is still down, so only the two-finger press ends
            if ( touchData[ 1 - index ].touching == true )
            {
                // The switch above set Screen to false, so Screen is raised again for the finger
                // that is still down.
                controller.SetButtonValue( "DoubleScreen", false );
                controller.SetButtonValue( "Screen", true );
            }
        }
        
        // No other fingers on touchpad
		clearTouch( id );

        // The per-gesture flags reset only after the last finger leaves, so a two-finger gesture
        // counts as one swipe.
        if ( touchData[ 0 ].touching == false && touchData[ 1 ].touching == false ) 
        {
            flipedThisSwipe = false;
            trickedThisSwipe = false;
        }
    }

    /// <summary>
    /// Returns early until Rewired is ready and Initialize has run.
    /// </summary>
    public void CheckInput()
    {
        if (!Rewired.ReInput.isReady) {
            return;
        }

        if (initialized == false ) 
        {
            return;
        }

		// On Android and iPhone only the first two touches Rewired reports are read on each call.
		// Other platforms use the mouse instead.
		if ( Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer )
		{
            int touchCount = Rewired.ReInput.touch.touchCount;
            if ( touchCount == 0 )
            {
                // ClearAll runs on every call that sees no touches. It only lifts buttons when a
                // slot was still marked down.
                ClearAll();
            }
            else
            {
                Touch currentTouch = Rewired.ReInput.touch.GetTouch(0);
                // A finger that is not tracked is offered to touch, including one rejected earlier
                // for being over UI or for lacking a slot, so it can be accepted on a later call.
                if( isTouching( currentTouch.fingerId ) == false )
                {
                    touch( currentTouch.position, currentTouch.fingerId );
                }
                else
                {		
                    // The Ended and Canceled phases release the slot. Any other phase, Stationary
                    // included, goes to hold.
                    if( currentTouch.phase == TouchPhase.Ended || currentTouch.phase == TouchPhase.Canceled ) 
                    {
                        release( currentTouch.fingerId );
                    }
                    else 
                    {
                        hold( currentTouch.position, currentTouch.fingerId );
                    }
                }

                if ( touchCount > 1 ) {
                    currentTouch = Rewired.ReInput.touch.GetTouch(1);
                    if( isTouching( currentTouch.fingerId ) == false )
                    {
                        touch( currentTouch.position, currentTouch.fingerId );
                    }
                    else
                    {
                        if( currentTouch.phase == TouchPhase.Ended || currentTouch.phase == TouchPhase.Canceled ) 
                        {
                            release( currentTouch.fingerId );
                        }
                        else 
                        {
                            hold( currentTouch.position, currentTouch.fingerId );
                        }
                    }
                }
            }
		}
		else
		{
			// Mouse buttons 0 and 1 stand in for two fingers, each using its button index as the
			// finger id. Down is checked before up, and up before held, so only one of the three
			// runs per button on each call.
			if ( Rewired.ReInput.controllers.Mouse.GetButtonDown(0)  )
			{
				touch( Rewired.ReInput.controllers.Mouse.screenPosition, 0);
			}
			else if (  Rewired.ReInput.controllers.Mouse.GetButtonUp(0) )
			{
                release( 0 );
			}
			else if ( Rewired.ReInput.controllers.Mouse.GetButton(0) )
			{
				hold( Rewired.ReInput.controllers.Mouse.screenPosition, 0 );
			}

            if (Rewired.ReInput.controllers.Mouse.GetButtonDown(1)) {
                touch(Rewired.ReInput.controllers.Mouse.screenPosition, 1);
            }
            else if (Rewired.ReInput.controllers.Mouse.GetButtonUp(1)) {
                release(1);
            }
            else if (Rewired.ReInput.controllers.Mouse.GetButton(1)) {
                hold(Rewired.ReInput.controllers.Mouse.screenPosition, 1);
            }
        }
	}

    /// <summary>
    /// Updates a tracked finger's position. Once the finger has moved past the skater's swipe
    /// distance from its anchor, it records a direction and checks for flips and rolls.
    /// </summary>
    private void hold( Vector2 position, int id )
    {
        int index = getTouchDataIndex( id );
        if (index == -1) 
        {
            return;
        }

		if( touchData[ index ].touching == true ) 
		{
            previousPosition = position;

            // Set the new position
            touchData[ index ].currentPosition = position;

			// Check the updated dx and dy relative to the initial move
            touchData[ index ].dx = touchData[ index ].initialPosition.x - position.x;
            touchData[ index ].dy = touchData[ index ].initialPosition.y - position.y;

            // Get swipe stats
            touchData[ index ].swipeDistance = Mathf.Sqrt(Mathf.Pow(touchData[ index ].dx, 2) + Mathf.Pow(touchData[ index ].dy, 2));
            
			// Below the threshold, swipeDirection keeps its previous value. Above it, the anchor
			// moves to the current point, so a long drag yields a new direction for each segment.
			// For example, with a threshold of 50, a drag that first reaches 60 pixels left sets W
			// and measures the next segment from there.
			if ( touchData[ index ].swipeDistance > game.skater.SwipeDistance ) 
			{
				// Record new movement
                touchData[ index ].initialPosition = position;

				// Get 8-way direction
				Vector2 norm = new Vector2( touchData[ index ].dx, touchData[ index ].dy );
				norm.Normalize();
			
				// Get angle created by x, y offset (add offset for arc centering)
				float angle = Mathf.Atan2( norm.y, norm.x );
                // Worked values: moving left gives angle 0 and (int)8.5 % 8 = 0 (W). Moving down
                // gives π/2, 10.5 and 10 % 8 = 2 (S). Moving right gives π, 12.5 and 4 (E). Moving
                // up gives -π/2, 6.5 and 6 (N).
                int compassIndex = (int)(8.0f * angle / (2 * Mathf.PI) + 8.5f) % 8;
                touchData[ index ].swipeDirection = (compassDir)( compassIndex );

                // Flip?
                if ( flipedThisSwipe == false && 
                    ( game.skater.SkaterState == CSkater.eSkaterState.SKATER_AIR ||
                      game.skater.SkaterState == CSkater.eSkaterState.SKATER_BOOST ||
                      game.skater.SkaterState == CSkater.eSkaterState.SKATER_TRANSFER ||
                      game.skater.SkaterState == CSkater.eSkaterState.SKATER_WALLDROP ||
                      game.skater.SkaterState == CSkater.eSkaterState.SKATER_VERT ))
                {
                    // Flips are tested before rolls and front before back, and only the first
                    // match fires. The test runs only while the skater is in one of the states
                    // listed above.
                    if ( detectFlip( true ) == true )
                    {
                        flipedThisSwipe = true;
                        game.skater.OnFrontFlip();
                    }
                    else if ( detectFlip( false ) == true )
                    {
                        flipedThisSwipe = true;
                        game.skater.OnBackFlip();
                    }

                    // Roll?
                    else if ( detectRoll( true ) == true )
                    {
                        flipedThisSwipe = true;
                        game.skater.OnFrontRoll();
                    }
                    else if ( detectRoll( false ) == true )
                    {
                        flipedThisSwipe = true;
                        game.skater.OnBackRoll();
                    }
                }
			}
		}
    }
}
