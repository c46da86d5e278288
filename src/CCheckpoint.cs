/*
 * Marks a crossing point on a track piece and decides, as the skater passes through, whether that
 * crossing counts. Initialize must run first because it stores the game, piece, location and
 * sounds that HitCheckpoint reads. HitCheckpoint is called on entry and on exit: the entry call
 * records the skater's horizontal direction, and the exit call acts only if the direction still
 * matches, so turning back inside does nothing. A counted crossing can set the game's respawn
 * point, update HUD, sound and effects, and hand the piece to EndlessManager or CareerManager
 * depending on type and mode.
 */
using UnityEngine;

public class CCheckpoint : MonoBehaviour
{
    public enum eCheckpointType
    {
        ENDLESS,
        CAREER,
    }

    public enum eLocation
    {
        LEFT,
        RIGHT,
        UP_LEFT,
        UP_RIGHT,
        DOWN_LEFT,
        DOWN_RIGHT,
    }

    public eCheckpointType        Type;
    public eLocation              Location;
    public CSoundManager.eTerrainSound TerrainSound;
    public CSoundManager.eAmbienceSound AmbienceSound;
    public ParticleSystem         Particles;

    /// <summary>
    /// Local Y as it was when Initialize ran; later moves do not update it.
    /// </summary>
    [ HideInInspector ]
    public float OffsetY;
    private CGame game;
    [ HideInInspector ]
    public CEndlessPiece endlessPiece;
    /// <summary>
    /// Integer horizontal direction recorded on a valid entry. Initialize resets it to 0, and an
    /// exit does not clear it.
    /// </summary>
    private int SkaterEnterDirection;
    [ HideInInspector ]
    public int SkaterExitDirection;

    private Transform             xForm;


    public void Initialize( CGame _game, CEndlessPiece _endlessPiece, eLocation _location, CSoundManager.eTerrainSound _terrainSound, CSoundManager.eAmbienceSound _ambienceSound )
    {
        game              = _game;
        endlessPiece      = _endlessPiece;
        Location          = _location;
        TerrainSound      = _terrainSound;
        AmbienceSound     = _ambienceSound;

        OffsetY           = this.gameObject.transform.localPosition.y;

        SkaterEnterDirection = 0;
        SkaterExitDirection = 0;

        xForm                    = this.gameObject.transform;

        // the following is a fail safe, at build, inject static objects
        // it would be long and painful to go through each piece and make sure statics weren't on endless checkpoints used in career
        // hack supreme
        if ( Application.isPlaying )
        {
            // The static child is hidden only in play mode, and only for endless checkpoints
            // during career games; career checkpoints and edit mode leave it as is.
            if ( Type == eCheckpointType.ENDLESS &&
                 game.GameMode == CGame.eGameMode.MODE_CAREER )
            {
                // Transform.Find is case-sensitive, so both spellings of the child are tried,
                // lowercase first.
                Transform staticParent = this.gameObject.transform.Find( "static" );

                if ( staticParent == null )
                {
                    staticParent = this.gameObject.transform.Find( "Static" );
                }

                if ( staticParent != null )
                {
                    staticParent.gameObject.SetActive( false );
                }
            }
        }
    }

    /// <summary>
    /// Keeps the text before the first space, then before the first '('. For example, "Ramp_03
    /// (Clone)" and "Ramp_03(2)" both give "Ramp_03", and an empty name gives an empty string.
    /// </summary>
    private string stripName( string name )
    {
        string[] strings = name.Split( ' ' );
        string[] strings2 = strings[ 0 ].Split( '(' );
        return strings2[ 0 ];
    }

    public void HitCheckpoint( bool entering )
    {
        bool validCheckpoint = false;

        if ( game.skater.SkaterState != CSkater.eSkaterState.SKATER_BAIL )
        {
            // In career mode only CAREER checkpoints count, unless the career manager reports
            // testing, which lets endless checkpoints count too.
            if ( game.GameMode == CGame.eGameMode.MODE_CAREER )
            {
                if ( Type == eCheckpointType.CAREER ||
                     game.CareerManager.IsTesting() )
                {
                    validCheckpoint = true;
                }
            }
            else
            {
                // Because && binds tighter than ||, each location pairs with its own layer test.
                // Moving right (direction > 0) accepts a left-side checkpoint; for example,
                // UP_LEFT counts only when the current layer equals GetUpperLayer of the piece's
                // layer. Moving left mirrors this with the right-side locations, and direction 0
                // matches neither branch.
                if ( game.skater.HorizontalDirection > 0 &&
                     ( Location == eLocation.LEFT &&
                       game.EndlessManager.CurrentLayer == endlessPiece.layer ||
                       Location == eLocation.UP_LEFT &&
                       game.EndlessManager.CurrentLayer == game.EndlessManager.GetUpperLayer( endlessPiece.layer ) ||
                       Location == eLocation.DOWN_LEFT &&
                       game.EndlessManager.CurrentLayer == game.EndlessManager.GetLowerLayer( endlessPiece.layer ) ) )
                {
                    validCheckpoint = true;
                }
                else if ( game.skater.HorizontalDirection < 0 &&
                          ( Location == eLocation.RIGHT &&
                            game.EndlessManager.CurrentLayer == endlessPiece.layer ||
                            Location == eLocation.UP_RIGHT &&
                            game.EndlessManager.CurrentLayer == game.EndlessManager.GetUpperLayer( endlessPiece.layer ) ||
                            Location == eLocation.DOWN_RIGHT &&
                            game.EndlessManager.CurrentLayer == game.EndlessManager.GetLowerLayer( endlessPiece.layer ) ) )
                {
                    validCheckpoint = true;
                }
            }
        }

        if ( validCheckpoint )
        {
            if ( entering )
            {
                SkaterEnterDirection = (int)game.skater.HorizontalDirection;
            }
            else
            {
                // does the enter direction match our current direction
                if ( SkaterEnterDirection == (int)game.skater.HorizontalDirection )
                {
                    SkaterExitDirection = (int)game.skater.HorizontalDirection;

                    // While no respawn point is set, a crossing reveals the HUD and header, pulses
                    // goals and starts the ad timer. The branches below set RespawnPoint, so later
                    // crossings skip this.
                    if ( game.RespawnPoint == null )
                    {
                        game.MenuManager.menuHud.gameObject.SetActive( true );
                        game.MenuManager.menuHud.StopPops();
                        game.MenuManager.menuHud.PulseNewGoals();

                        if ( game.MenuManager.menuHud.PlusTimeRemaining.gameObject.activeInHierarchy )
                        {
                            game.MenuManager.menuHud.PlusTimeRemainingPop.Pop();
                            game.MenuManager.menuHud.PlusTimeRemainingFx.Play( true );
                        }

                        game.MenuManager.menuHeader.gameObject.SetActive( !game.ScreenShotMode );

                        game.SetMinimumTimeForAdStart();
                    }

                    if ( game.FxManager.effectsEnabled == true )
                    {
                        // Only an exit direction of exactly 1 uses Vector3.right; -1 or any other
                        // value falls to Vector3.left.
                        if ( SkaterExitDirection == 1 )
                        {
                            game.FxManager.DoEnvironmentEffect( CFxManager.eEnvironmentEffect.CROSS_CHECKPOINT, Vector3.right );
                        }
                        else
                        {
                            game.FxManager.DoEnvironmentEffect( CFxManager.eEnvironmentEffect.CROSS_CHECKPOINT, Vector3.left );
                        }
                    }

                    // ENDLESS checkpoints act in any mode, while CAREER-type ones act only in
                    // career mode. In endless mode a valid CAREER checkpoint changes nothing
                    // beyond the HUD and effect above.
                    if ( Type == eCheckpointType.ENDLESS )
                    {
                        game.RespawnPoint = this;
                        game.SoundManager.TriggeredCheckpoint( TerrainSound, AmbienceSound );

                        // debug to stamp the current prefab
                        string currentText = game.MenuManager.menuHud.DevPiece.text;

                        string strippedPrefabName = string.Empty;

                        // The piece prefab name is read from the checkpoint's grandparent; without
                        // one, the dev label is set to an empty string.
                        if ( xForm.parent != null && xForm.parent.parent != null )
                        {
                            strippedPrefabName  = stripName( xForm.parent.parent.name );
                        }

                        game.MenuManager.menuHud.DevPiece.text = strippedPrefabName;

                        if ( game.GameMode == CGame.eGameMode.MODE_ENDLESS )
                        {
                            // While the skater is continuing, only the current piece is updated,
                            // skipping particles, sound and EnteredPiece.
                            if ( game.skater.SkaterState == CSkater.eSkaterState.SKATER_CONTINUE )
                            {
                                game.EndlessManager.currentPiece = endlessPiece;
                            }
                            else
                            {
                                if ( Particles != null &&
                                     game.FxManager.effectsEnabled == true )
                                {
                                    Particles.Play( true );
                                }

                                game.SoundManager.DoSoundTrigger( CSoundManager.eSoundTrigger.CHECKPOINT );
                                game.EndlessManager.EnteredPiece( endlessPiece );
                            }
                        }
                        else
                        {
                            // In career mode an endless checkpoint calls EnteredPiece only while a
                            // test piece is set.
                            if ( game.CareerManager.TestPiece != null )
                            {
                                game.EndlessManager.EnteredPiece( endlessPiece );
                            }
                        }
                    }
                    else if ( game.GameMode == CGame.eGameMode.MODE_CAREER )
                    {
                        game.RespawnPoint = this;
                        game.SoundManager.TriggeredCheckpoint( TerrainSound, AmbienceSound );

                        if ( Particles != null &&
                             game.FxManager.effectsEnabled == true )
                        {
                            Particles.Play( true );
                        }

                        game.SoundManager.DoSoundTrigger( CSoundManager.eSoundTrigger.CHECKPOINT );
                        game.CareerManager.OnEnterCheckpoint( this );
                    }
                }
            }
        }
    }
}
