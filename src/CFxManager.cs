/*
 * Loads particle and trail prefabs from Resources by the names set in the inspector, hangs them on
 * named bones of the skater and board model, and plays or stops them on game events. Initialize
 * must run first: it fills the enum-indexed arrays and trail fields that PostInitialize then
 * reparents onto bones found by a recursive name search. After both calls, ToggleEffects,
 * SetTrailsForState, SetBoardEffectsForAction and the Do methods drive the instances. Every Do
 * method returns without playing while effectsEnabled is false, and that flag starts false. Enum
 * values are cast to int as array indices, so their NONE value of -1 must never be passed.
 */
using System.Text;
using UnityEngine;

public class CFxManager : MonoBehaviour
{
    [Header( "Environment Particles -placed at skater root when played" )]
    public string OllieConcrete;
    public string OllieWood;
    public string LandConcrete;
    public string LandWood;
    public string LandBigConcrete;
    public string LandBigWood;
    public string CrossCheckpoint;

    [Header( "Skater Particles -attached to skater hips" )]
    public string SpeedUp;
    public string SlowDown;

    [Header( "Skater Particles -attached to skater root" )]
    public string MaxOllie;
    public string LandCombo;
    public string LandBigCombo;
    public string Bail;

    [Header( "Board Particles -cloned and attached to all board bones" )]
    public string Grind;

    [Header( "Skater Trails -attached to specified bones" )]
    public string SkaterRootTrail;
    public string HeadTrail;
    public string HipsTrail;
    public string LeftHandTrail;
    public string RightHandTrail;
    public string LeftFootTrail;
    public string RightFootTrail;

    [Header( "Board Trails -attached to specified bones" )]
    public string BoardRootTrail;
    public string DeckTrail;
    public string FrontTruckTrail;
    public string BackTruckTrail;

    [Header( "Skater Bones" )]
    public string SkaterRootBone;
    public string HeadBone;
    public string HipsBone;
    public string LeftHandBone;
    public string RightHandBone;
    public string LeftFootBone;
    public string RightFootBone;

    [Header( "Board Bones" )]
    public string BoardRootBone;
    public string DeckBone;
    public string FrontTruckBone;
    public string BackTruckBone;

    /// <summary>
    /// Parallel to environmentParticleSystems and indexed by (int)eEnvironmentEffect. The Transform
    /// is kept so DoEnvironmentEffect can move the effect without a component lookup.
    /// </summary>
    private Transform[] environmentParticleTransforms;
    private ParticleSystem[] environmentParticleSystems;

    private ParticleSystem[] skaterParticleSystems;

    private ParticleSystem[] boardParticleSystems;

    private TrailRenderer[] skaterTrailRenderers;
    private TrailRenderer boardRootTrail;
    private TrailRenderer deckTrail;
    private TrailRenderer frontTruckTrail;
    private TrailRenderer backTruckTrail;

    /// <summary>
    /// Bones resolved by linkEffects. The skater root gives the spawn point for environment
    /// effects, and the hips, deck and trucks become parents for particle systems.
    /// </summary>
    private Transform skaterRootXform;
    private Transform hipsXform;
    private Transform boardRootXform;
    private Transform deckXform;
    private Transform frontTruckXform;
    private Transform backTruckXform;

    private CGame game;

    [HideInInspector]
    public bool effectsEnabled;

    private CSkaterActionManager actionManager;

    /// <summary>
    /// Must run before PostInitialize, because linkEffects dereferences the instances that
    /// loadEffects creates here.
    /// </summary>
    public void Initialize( CGame _game )
    {
        game = _game;
        loadEffects();
    }

    /// <summary>
    /// Needs the skater model to exist. It reads game.skater's model transforms and the action
    /// manager that SetBoardEffectsForAction uses.
    /// </summary>
    public void PostInitialize()
    {
        actionManager = game.SkaterActionManager;
        linkEffects();
    }

    /// <summary>
    /// Shows or hides every trail GameObject and sets the gate for later effect calls. Particle
    /// systems that are already playing are not stopped here. Every trail must have loaded, or the
    /// loop throws on a null slot.
    /// </summary>
    public void ToggleEffects( bool on )
    {
        effectsEnabled = on;

        for ( int numTrail = 0; numTrail < (int)eSkaterBone.NUM_BONES; ++numTrail )
        {
            skaterTrailRenderers[numTrail].gameObject.SetActive( on );
        }

        deckTrail.gameObject.SetActive( on );
        frontTruckTrail.gameObject.SetActive( on );
        backTruckTrail.gameObject.SetActive( on );
        boardRootTrail.gameObject.SetActive( on );
    }

    /// <summary>
    /// Remembers the last profile SetTrailsForState applied, so the SKATING loop runs only when
    /// leaving another profile.
    /// </summary>
    public enum eSkaterTrailProfile
    {
        MENU,
        SKATING,
    }

    /// <summary>
    /// Defaults to MENU, the enum's zero value, so the first non-menu state always enables the
    /// trails.
    /// </summary>
    private eSkaterTrailProfile trailProfile;

    /// <summary>
    /// Toggles the TrailRenderer components, not their GameObjects, so this works independently of
    /// ToggleEffects. Example: SKATER_MENU sets MENU and disables all seven. Any other state then
    /// sets SKATING and enables them, and further non-menu states skip the loop until a menu state
    /// comes again.
    /// </summary>
    public void SetTrailsForState( CSkater.eSkaterState state )
    {
        if ( state == CSkater.eSkaterState.SKATER_MENU )
        {
            trailProfile = eSkaterTrailProfile.MENU;

            for ( int numTrail = 0; numTrail < (int)eSkaterBone.NUM_BONES; ++numTrail )
            {
                skaterTrailRenderers[numTrail].enabled = false;
            }
        }
        else if ( trailProfile != eSkaterTrailProfile.SKATING )
        {
            trailProfile = eSkaterTrailProfile.SKATING;

            for ( int numTrail = 0; numTrail < (int)eSkaterBone.NUM_BONES; ++numTrail )
            {
                skaterTrailRenderers[numTrail].enabled = true;
            }
        }
    }

    /// <summary>
    /// Every call first stops all three board effects, so switching tricks never leaves the last
    /// trick's sparks running. An action that is neither a grind nor a slide ends with nothing
    /// playing.
    /// </summary>
    public void SetBoardEffectsForAction( CSkaterActionManager.eSkaterAction action )
    {
        StopBoardEffects();

        if ( actionManager.IsGrindTrick( action ) )
        {
            // A 5050 rides on both trucks, so it lights both systems. The listed nose and crooked
            // grinds light only the front truck, and every other grind lights the back truck.
            if ( action == CSkaterActionManager.eSkaterAction.ACTION_5050 )
            {
                DoBoardEffect( eBoardEffect.GRIND_FRONT );
                DoBoardEffect( eBoardEffect.GRIND_BACK );
            }
            else if ( action == CSkaterActionManager.eSkaterAction.ACTION_NOSEGRIND
                || action == CSkaterActionManager.eSkaterAction.ACTION_BSCROOKED
                || action == CSkaterActionManager.eSkaterAction.ACTION_FSCROOKED
                || action == CSkaterActionManager.eSkaterAction.ACTION_BSOVERCROOKED
                || action == CSkaterActionManager.eSkaterAction.ACTION_FSOVERCROOKED )
            {
                DoBoardEffect( eBoardEffect.GRIND_FRONT );
            }
            else
            {
                DoBoardEffect( eBoardEffect.GRIND_BACK );
            }
        }
        else if ( actionManager.IsSlideTrick( action ) )
        {
            // Board, lip and dark slides run on the deck centre. Tail, blunt and casper slides use
            // the back truck, and nose and noseblunt slides use the front. Any other slide falls
            // through with nothing played.
            if ( action == CSkaterActionManager.eSkaterAction.ACTION_BSBOARDSLIDE
                || action == CSkaterActionManager.eSkaterAction.ACTION_FSBOARDSLIDE
                || action == CSkaterActionManager.eSkaterAction.ACTION_BSLIPLIDE
                || action == CSkaterActionManager.eSkaterAction.ACTION_FSLIPLIDE
                || action == CSkaterActionManager.eSkaterAction.ACTION_BSDARKSLIDE
                || action == CSkaterActionManager.eSkaterAction.ACTION_FSDARKSLIDE )
            {
                DoBoardEffect( eBoardEffect.GRIND_CENTER );
            }
            else if ( action == CSkaterActionManager.eSkaterAction.ACTION_BSTAILSLIDE
                || action == CSkaterActionManager.eSkaterAction.ACTION_FSTAILSLIDE
                || action == CSkaterActionManager.eSkaterAction.ACTION_BSBLUNTSLIDE
                || action == CSkaterActionManager.eSkaterAction.ACTION_FSBLUNTSLIDE
                || action == CSkaterActionManager.eSkaterAction.ACTION_BSCASPERSLIDE
                || action == CSkaterActionManager.eSkaterAction.ACTION_FSCASPERSLIDE )
            {
                DoBoardEffect( eBoardEffect.GRIND_BACK );
            }
            else if ( action == CSkaterActionManager.eSkaterAction.ACTION_BSNOSESLIDE
                || action == CSkaterActionManager.eSkaterAction.ACTION_FSNOSESLIDE
                || action == CSkaterActionManager.eSkaterAction.ACTION_BSNOSEBLUNTSLIDE
                || action == CSkaterActionManager.eSkaterAction.ACTION_FSNOSEBLUNTSLIDE )
            {
                DoBoardEffect( eBoardEffect.GRIND_FRONT );
            }
        }
    }

    /// <summary>
    /// Parent of the board root bone, set in linkEffects. Its world yaw decides which way the
    /// centre grind effect faces.
    /// </summary>
    private Transform ES_Board;
    private Transform board_root;

    /// <summary>
    /// Values index boardParticleSystems. NUM_EFFECTS sizes that array.
    /// </summary>
    public enum eBoardEffect
    {
        NONE = -1,
        GRIND_FRONT,
        GRIND_BACK,
        GRIND_CENTER,

        NUM_EFFECTS
    };

    /// <summary>
    /// Front and back effects are re-aimed 90 degrees around Y relative to their truck bone. The
    /// centre effect instead gets a world yaw of 0 or 180, built from three flips.
    /// </summary>
    public void DoBoardEffect( eBoardEffect effect )
    {
        if ( !effectsEnabled ) return;

        if ( effect == eBoardEffect.GRIND_CENTER )
        {
            int rotation = 0;

            // eulerAngles.y lies in [0, 360), so any yaw except exactly 0 starts the rotation at
            // 180.
            if ( ES_Board.rotation.eulerAngles.y > 0.0f )
            {
                rotation = 180;
            }

            // Each flip maps 0 to 180 and 180 to 0. Example: board yaw 90 gives 180; grindZ 0.5
            // makes it 0; a darkslide makes it 180 again.
            if ( game.skater.grindZ > 0.0f )
            {
                rotation = 180 - rotation;
            }

            if ( game.SkaterActionManager.currentSkaterActionEnum == CSkaterActionManager.eSkaterAction.ACTION_BSDARKSLIDE
                || game.SkaterActionManager.currentSkaterActionEnum == CSkaterActionManager.eSkaterAction.ACTION_FSDARKSLIDE )
            {
                rotation = 180 - rotation;
            }

            // Uses a world rotation rather than a local one, so the deck bone's own orientation
            // does not affect the result.
            boardParticleSystems[(int)effect].gameObject.transform.rotation = Quaternion.Euler( new Vector3( 0.0f, rotation, 0.0f ) );
        }
        else
        {
            boardParticleSystems[(int)effect].gameObject.transform.localRotation = Quaternion.Euler( new Vector3( 0.0f, 90.0f, 0.0f ) );
        }

        // StopBoardEffect deactivates the object, so it must be reactivated before Play has any
        // visible effect.
        boardParticleSystems[(int)effect].gameObject.SetActive( true );
        boardParticleSystems[(int)effect].Play();
    }

    public void StopBoardEffects()
    {
        StopBoardEffect( eBoardEffect.GRIND_FRONT );
        StopBoardEffect( eBoardEffect.GRIND_BACK );
        StopBoardEffect( eBoardEffect.GRIND_CENTER );
    }

    /// <summary>
    /// Stop(true) also stops child systems. Deactivating the GameObject then hides any particles
    /// still alive.
    /// </summary>
    public void StopBoardEffect( eBoardEffect effect )
    {
        boardParticleSystems[(int)effect].Stop( true );
        boardParticleSystems[(int)effect].gameObject.SetActive( false );
    }

    public enum eSkaterEffect
    {
        NONE = -1,
        SPEED_UP,
        SLOW_DOWN,
        MAX_OLLIE,
        LAND_COMBO,
        LAND_BIGCOMBO,
        BAIL,

        NUM_EFFECTS
    };

    /// <summary>
    /// Play(true) starts child systems too. The instance follows the hips or skater root bone
    /// chosen in linkEffects.
    /// </summary>
    public void DoSkaterEffect( eSkaterEffect effect )
    {
        if ( !effectsEnabled ) return;

        skaterParticleSystems[(int)effect].Play( true );
    }

    /// <summary>
    /// Values index skaterTrailRenderers. NUM_BONES is the loop bound in ToggleEffects and
    /// SetTrailsForState.
    /// </summary>
    public enum eSkaterBone
    {
        NONE = -1,
        ROOT,
        HEAD,
        HIPS,
        LEFT_HAND,
        RIGHT_HAND,
        LEFT_FOOT,
        RIGHT_FOOT,

        NUM_BONES
    };

    /// <summary>
    /// Values index both environment arrays. NUM_EFFECTS sizes them.
    /// </summary>
    public enum eEnvironmentEffect
    {
        NONE = -1,
        OLLIE_CONCRETE,
        OLLIE_WOOD,
        LAND_CONCRETE,
        LAND_WOOD,
        LANDBIG_CONCRETE,
        LANDBIG_WOOD,
        CROSS_CHECKPOINT,

        NUM_EFFECTS
    };

    /// <summary>
    /// The effect is moved to the skater root, not parented. FromToRotation turns its current up
    /// vector onto groundNormal and is multiplied in front of the existing rotation. That applies
    /// the tilt in world space and keeps the rest of the last orientation, so each call corrects
    /// from wherever the previous one left it.
    /// </summary>
    public void DoEnvironmentEffect( eEnvironmentEffect effect, Vector3 groundNormal )
    {
        if ( !effectsEnabled ) return;

        Transform particleXform = environmentParticleTransforms[(int)effect];

        particleXform.position = skaterRootXform.position;
        particleXform.rotation = Quaternion.FromToRotation( particleXform.up, groundNormal ) * particleXform.rotation;

        environmentParticleSystems[(int)effect].Play( true );
    }

    /// <summary>
    /// Applies the same effectsEnabled gate to particle systems owned by other objects.
    /// </summary>
    public void PlayParticleSystem( ParticleSystem particleSystem )
    {
        if ( effectsEnabled )
        {
            particleSystem.Play();
        }
    }

    /// <summary>
    /// Each findTrailTransform call both returns the bone and parents the given trail to it. Head,
    /// hand and foot results are not stored, because only their trails need those bones.
    /// </summary>
    private void linkEffects()
    {
        // Transform.Find looks for this name among the direct children of SkaterTransform, or
        // follows it as a path. It does not search deeper, so the bone search starts below this
        // node.
        Transform skaterRoot = game.skater.CasModel.SkaterTransform.Find( "Skater_Reference" );

        skaterRootXform = findTrailTransform( skaterRoot, SkaterRootBone, skaterTrailRenderers[(int)eSkaterBone.ROOT].gameObject.transform );
        findTrailTransform( skaterRoot, HeadBone, skaterTrailRenderers[(int)eSkaterBone.HEAD].gameObject.transform );
        hipsXform = findTrailTransform( skaterRoot, HipsBone, skaterTrailRenderers[(int)eSkaterBone.HIPS].gameObject.transform );
        findTrailTransform( skaterRoot, LeftHandBone, skaterTrailRenderers[(int)eSkaterBone.LEFT_HAND].gameObject.transform );
        findTrailTransform( skaterRoot, RightHandBone, skaterTrailRenderers[(int)eSkaterBone.RIGHT_HAND].gameObject.transform );
        findTrailTransform( skaterRoot, LeftFootBone, skaterTrailRenderers[(int)eSkaterBone.LEFT_FOOT].gameObject.transform );
        findTrailTransform( skaterRoot, RightFootBone, skaterTrailRenderers[(int)eSkaterBone.RIGHT_FOOT].gameObject.transform );

        Transform boardRoot = game.skater.CasModel.BoardTransform;

        boardRootXform = findTrailTransform( boardRoot, BoardRootBone, boardRootTrail.gameObject.transform );
        deckXform = findTrailTransform( boardRoot, DeckBone, deckTrail.gameObject.transform );
        frontTruckXform = findTrailTransform( boardRoot, FrontTruckBone, frontTruckTrail.gameObject.transform );
        backTruckXform = findTrailTransform( boardRoot, BackTruckBone, backTruckTrail.gameObject.transform );

        // Depends on the board root bone having been found; a null boardRootXform throws here.
        ES_Board = boardRootXform.parent;
        
        // setEffectParent logs and skips an effect whose bone was not found, leaving that instance
        // where loadEffects created it.
        setEffectParent( skaterParticleSystems[(int)eSkaterEffect.SPEED_UP].gameObject.transform, hipsXform );
        setEffectParent( skaterParticleSystems[(int)eSkaterEffect.SLOW_DOWN].gameObject.transform, hipsXform );
        setEffectParent( skaterParticleSystems[(int)eSkaterEffect.MAX_OLLIE].gameObject.transform, skaterRootXform );
        setEffectParent( skaterParticleSystems[(int)eSkaterEffect.LAND_COMBO].gameObject.transform, skaterRootXform );
        setEffectParent( skaterParticleSystems[(int)eSkaterEffect.LAND_BIGCOMBO].gameObject.transform, skaterRootXform );
        setEffectParent( skaterParticleSystems[(int)eSkaterEffect.BAIL].gameObject.transform, skaterRootXform );
        setEffectParent( boardParticleSystems[(int)eBoardEffect.GRIND_FRONT].gameObject.transform, frontTruckXform);
        setEffectParent( boardParticleSystems[(int)eBoardEffect.GRIND_BACK].gameObject.transform, backTruckXform );
        setEffectParent( boardParticleSystems[(int)eBoardEffect.GRIND_CENTER].gameObject.transform, deckXform );
    }

    /// <summary>
    /// Pre-order depth-first search that returns the first Transform named searchName, or null if
    /// the subtree has none. The trail is attached only at a match, so on failure it stays
    /// unparented and untouched.
    /// </summary>
    private Transform findTrailTransform( Transform currentTransform, string searchName, Transform trailToAttach )
    {
        if ( string.Equals( currentTransform.name, searchName ) )
        {
            // Setting the world pose, reparenting, then zeroing the local pose leaves the trail
            // exactly on the bone's origin and orientation, whatever pose it had before.
            trailToAttach.position = currentTransform.position;
            trailToAttach.rotation = currentTransform.rotation;
            trailToAttach.SetParent( currentTransform );
            trailToAttach.localPosition = Vector3.zero;
            trailToAttach.localRotation = Quaternion.identity;
            return currentTransform;
        }
        else
        {
            for ( int i = 0; i < currentTransform.childCount; ++i )
            {
                Transform childTransform = currentTransform.GetChild( i );
                Transform tempTransform = findTrailTransform( childTransform, searchName, trailToAttach );

                // Stops at the first child subtree that matched, so later siblings are never
                // searched or attached.
                if ( tempTransform != null )
                {
                    return tempTransform;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Uses the same snap-to-parent steps as findTrailTransform, but with a known parent. A null
    /// parent is logged and skipped instead of throwing.
    /// </summary>
    private void setEffectParent( Transform effect, Transform parent )
    {
        if ( parent == null )
        {
            Debug.Log( "NO PARENT SET FOR: " + effect.name );
            return;
        }

        effect.position = parent.position;
        effect.rotation = parent.rotation;
        effect.SetParent( parent );
        effect.localPosition = Vector3.zero;
        effect.localRotation = Quaternion.identity;
    }

    /// <summary>
    /// Arrays are sized by their enum's count before filling. A prefab that fails to load leaves a
    /// null slot, or a null board trail field. Environment effects are parented to this GameObject;
    /// all others start at the scene root until linkEffects moves them.
    /// </summary>
    private void loadEffects()
    {
        environmentParticleTransforms = new Transform[(int)eEnvironmentEffect.NUM_EFFECTS];
        environmentParticleSystems = new ParticleSystem[(int)eEnvironmentEffect.NUM_EFFECTS];

        GameObject loadedEffect = loadEffect( OllieConcrete, gameObject.transform );
        if ( loadedEffect != null )
        {
            environmentParticleTransforms[(int)eEnvironmentEffect.OLLIE_CONCRETE] = loadedEffect.transform;
            environmentParticleSystems[(int)eEnvironmentEffect.OLLIE_CONCRETE] = loadedEffect.GetComponent<ParticleSystem>();
        }

        loadedEffect = loadEffect( OllieWood, gameObject.transform );
        if ( loadedEffect != null )
        {
            environmentParticleTransforms[(int)eEnvironmentEffect.OLLIE_WOOD] = loadedEffect.transform;
            environmentParticleSystems[(int)eEnvironmentEffect.OLLIE_WOOD] = loadedEffect.GetComponent<ParticleSystem>();
        }

        loadedEffect = loadEffect( LandConcrete, gameObject.transform );
        if ( loadedEffect != null )
        {
            environmentParticleTransforms[(int)eEnvironmentEffect.LAND_CONCRETE] = loadedEffect.transform;
            environmentParticleSystems[(int)eEnvironmentEffect.LAND_CONCRETE] = loadedEffect.GetComponent<ParticleSystem>();
        }

        loadedEffect = loadEffect( LandWood, gameObject.transform );
        if ( loadedEffect != null )
        {
            environmentParticleTransforms[(int)eEnvironmentEffect.LAND_WOOD] = loadedEffect.transform;
            environmentParticleSystems[(int)eEnvironmentEffect.LAND_WOOD] = loadedEffect.GetComponent<ParticleSystem>();
        }

        loadedEffect = loadEffect( LandBigConcrete, gameObject.transform );
        if ( loadedEffect != null )
        {
            environmentParticleTransforms[(int)eEnvironmentEffect.LANDBIG_CONCRETE] = loadedEffect.transform;
            environmentParticleSystems[(int)eEnvironmentEffect.LANDBIG_CONCRETE] = loadedEffect.GetComponent<ParticleSystem>();
        }

        loadedEffect = loadEffect( LandBigWood, gameObject.transform );
        if ( loadedEffect != null )
        {
            environmentParticleTransforms[(int)eEnvironmentEffect.LANDBIG_WOOD] = loadedEffect.transform;
            environmentParticleSystems[(int)eEnvironmentEffect.LANDBIG_WOOD] = loadedEffect.GetComponent<ParticleSystem>();
        }

        loadedEffect = loadEffect( CrossCheckpoint, gameObject.transform );
        if ( loadedEffect != null )
        {
            environmentParticleTransforms[(int)eEnvironmentEffect.CROSS_CHECKPOINT] = loadedEffect.transform;
            environmentParticleSystems[(int)eEnvironmentEffect.CROSS_CHECKPOINT] = loadedEffect.GetComponent<ParticleSystem>();
        }

        skaterParticleSystems = new ParticleSystem[(int)eSkaterEffect.NUM_EFFECTS];

        loadedEffect = loadEffect( SpeedUp, null );
        if ( loadedEffect != null ) skaterParticleSystems[(int)eSkaterEffect.SPEED_UP] = loadedEffect.GetComponent<ParticleSystem>();

        loadedEffect = loadEffect( SlowDown, null );
        if ( loadedEffect != null ) skaterParticleSystems[(int)eSkaterEffect.SLOW_DOWN] = loadedEffect.GetComponent<ParticleSystem>();

        loadedEffect = loadEffect( MaxOllie, null );
        if ( loadedEffect != null ) skaterParticleSystems[(int)eSkaterEffect.MAX_OLLIE] = loadedEffect.GetComponent<ParticleSystem>();

        loadedEffect = loadEffect( LandCombo, null );
        if ( loadedEffect != null ) skaterParticleSystems[(int)eSkaterEffect.LAND_COMBO] = loadedEffect.GetComponent<ParticleSystem>();

        loadedEffect = loadEffect( LandBigCombo, null );
        if ( loadedEffect != null ) skaterParticleSystems[(int)eSkaterEffect.LAND_BIGCOMBO] = loadedEffect.GetComponent<ParticleSystem>();

        loadedEffect = loadEffect( Bail, null );
        if ( loadedEffect != null ) skaterParticleSystems[(int)eSkaterEffect.BAIL] = loadedEffect.GetComponent<ParticleSystem>();

        boardParticleSystems = new ParticleSystem[(int)eBoardEffect.NUM_EFFECTS];

        // Loading the same name three times yields three independent instances, so front, back and
        // centre grinds can play and stop separately.
        loadedEffect = loadEffect( Grind, null );
        if ( loadedEffect != null ) boardParticleSystems[(int)eBoardEffect.GRIND_FRONT] = loadedEffect.GetComponent<ParticleSystem>();

        loadedEffect = loadEffect( Grind, null );
        if ( loadedEffect != null ) boardParticleSystems[(int)eBoardEffect.GRIND_BACK] = loadedEffect.GetComponent<ParticleSystem>();

        loadedEffect = loadEffect( Grind, null );
        if ( loadedEffect != null ) boardParticleSystems[(int)eBoardEffect.GRIND_CENTER] = loadedEffect.GetComponent<ParticleSystem>();

        skaterTrailRenderers = new TrailRenderer[(int)eSkaterBone.NUM_BONES];

        loadedEffect = loadEffect( SkaterRootTrail, null );
        if ( loadedEffect != null ) skaterTrailRenderers[(int)eSkaterBone.ROOT] = loadedEffect.GetComponent<TrailRenderer>();

        loadedEffect = loadEffect( HeadTrail, null );
        if ( loadedEffect != null ) skaterTrailRenderers[(int)eSkaterBone.HEAD] = loadedEffect.GetComponent<TrailRenderer>();

        loadedEffect = loadEffect( HipsTrail, null );
        if ( loadedEffect != null ) skaterTrailRenderers[(int)eSkaterBone.HIPS] = loadedEffect.GetComponent<TrailRenderer>();

        loadedEffect = loadEffect( LeftHandTrail, null );
        if ( loadedEffect != null ) skaterTrailRenderers[(int)eSkaterBone.LEFT_HAND] = loadedEffect.GetComponent<TrailRenderer>();

        loadedEffect = loadEffect( RightHandTrail, null );
        if ( loadedEffect != null ) skaterTrailRenderers[(int)eSkaterBone.RIGHT_HAND] = loadedEffect.GetComponent<TrailRenderer>();

        loadedEffect = loadEffect( LeftFootTrail, null );
        if ( loadedEffect != null ) skaterTrailRenderers[(int)eSkaterBone.LEFT_FOOT] = loadedEffect.GetComponent<TrailRenderer>();

        loadedEffect = loadEffect( RightFootTrail, null );
        if ( loadedEffect != null ) skaterTrailRenderers[(int)eSkaterBone.RIGHT_FOOT] = loadedEffect.GetComponent<TrailRenderer>();

        loadedEffect = loadEffect( DeckTrail, null );
        if ( loadedEffect != null ) deckTrail = loadedEffect.GetComponent<TrailRenderer>();

        loadedEffect = loadEffect( FrontTruckTrail, null );
        if ( loadedEffect != null ) frontTruckTrail = loadedEffect.GetComponent<TrailRenderer>();

        loadedEffect = loadEffect( BackTruckTrail, null );
        if ( loadedEffect != null ) backTruckTrail = loadedEffect.GetComponent<TrailRenderer>();

        loadedEffect = loadEffect( BoardRootTrail, null );
        if ( loadedEffect != null ) boardRootTrail = loadedEffect.GetComponent<TrailRenderer>();
    }

    /// <summary>
    /// Builds the path "Prefabs/Effects/" + name and loads it as a GameObject with Resources.Load.
    /// A missing asset is logged and returns null. A non-null parent makes Instantiate create the
    /// clone as its child, keeping the prefab's local pose.
    /// </summary>
    private GameObject loadEffect( string name, Transform parent )
    {
        GameObject loadedEffect = null;
        StringBuilder builder = new StringBuilder();
        builder.Append( "Prefabs/Effects/" );
        builder.Append( name );
        string loadPath = builder.ToString();
        Object loadedEffectObject = Resources.Load( loadPath, typeof( GameObject ) );
        if ( loadedEffectObject == null )
        {
            Debug.Log( "# # # CAN'T FIND: Resources/" + loadPath + " !!!" );
            return loadedEffect;
        }
        if ( parent == null )
        {
            loadedEffect = Instantiate( loadedEffectObject ) as GameObject;
        }
        else
        {
            loadedEffect = Instantiate( loadedEffectObject, parent ) as GameObject;
        }
        // Logs a failed clone; the null is still returned, and callers test for it before storing
        // components.
        if ( loadedEffect == null )
        {
            Debug.Log( "# # # CAN'T INSTANTIATE: Resources/" + loadPath + " !!!" );
        }

        loadedEffectObject = null;

        return loadedEffect;
    }
}
