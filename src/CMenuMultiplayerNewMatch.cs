/*
 * Runs the multiplayer new-match screen as a five-state machine. SetState records the previous
 * state and then acts on the new one, and the opening and closing states step straight on to open
 * and closed within the same call. Button handlers first store which multiplayer state should
 * follow and then start closing. The closed state passes control to that stored state on the
 * multiplayer menu. Initialize must run before any SetState call, because every state uses the
 * header, backdrop or multiplayer menu it supplies, and it ends by switching to off so the screen
 * starts hidden.
 */
using UnityEngine;

public class CMenuMultiplayerNewMatch : MonoBehaviour
{
    public enum eNewMatchState
    {
        NEWMATCH_OPENING,
        NEWMATCH_OPEN,
        NEWMATCH_CLOSING,
        NEWMATCH_CLOSED,
        NEWMATCH_OFF
    }

    /// <summary>
    /// Starts at off, so the first previous state recorded after Initialize is also off.
    /// </summary>
    private eNewMatchState newMatchState = eNewMatchState.NEWMATCH_OFF;
    private eNewMatchState newMatchStatePrevious;
    public eNewMatchState NewMatchState
    {
        get { return newMatchState; }
    }
    public eNewMatchState NewMatchStatePrevious
    {
        get { return newMatchStatePrevious; }
    }

    public bool includeBackdrop;

    public string menuTitle;

    public TMPro.TextMeshProUGUI[] LocalizedTexts;

    /// <summary>
    /// Target given to the multiplayer menu when this screen reaches closed. The buttons set it
    /// before closing; if none has, it keeps its last or default value.
    /// </summary>
    private CMenuMultiplayer.eMultiplayerState nextMultiplayerState;
    private CMenuManager.eMenuState nextMenuState;

    private CGame game;
    private CMenuMultiplayer menuMultiplayer;
    private CMenuHeader menuHeader;
    private GameObject backdrop;

    public void Initialize(CGame _game, CMenuMultiplayer _menuMultiplayer, CMenuHeader _menuHeader, GameObject _backdrop)
    {
        game = _game;
        menuMultiplayer = _menuMultiplayer;
        menuHeader = _menuHeader;
        backdrop = _backdrop;

        game.LanguageManager.AddLocTexts(LocalizedTexts);

        // Init state
        this.SetState(CMenuMultiplayerNewMatch.eNewMatchState.NEWMATCH_OFF);
    }

    public void SetState(eNewMatchState state)
    {
        newMatchStatePrevious = newMatchState;
        newMatchState = state;

        switch (newMatchState)
        {
            case eNewMatchState.NEWMATCH_OPENING:
                {
                    backdrop.SetActive(includeBackdrop);
                    menuHeader.Setup(this.menuTitle, false, true);
                    menuHeader.SetState(CMenuHeader.eHeaderState.HEADER_OPENING);

                    // Because opening chains to open inside the same call, callers never see the
                    // opening state, and the previous state then reads opening.
                    this.SetState(eNewMatchState.NEWMATCH_OPEN);
                }
                break;
            case eNewMatchState.NEWMATCH_OPEN:
                {
                    this.gameObject.SetActive(true);
                }
                break;
            case eNewMatchState.NEWMATCH_CLOSING:
                {
                    menuHeader.SetState(CMenuHeader.eHeaderState.HEADER_CLOSING);

                    this.SetState(eNewMatchState.NEWMATCH_CLOSED);
                }
                break;
            // Closed does not hide this object; only the off state deactivates it.
            case eNewMatchState.NEWMATCH_CLOSED:
                {
                    menuMultiplayer.SetState(this.nextMultiplayerState);
                }
                break;
            case eNewMatchState.NEWMATCH_OFF:
                {
                    backdrop.SetActive(false);
                    menuHeader.SetState(CMenuHeader.eHeaderState.HEADER_OFF);
                    this.gameObject.SetActive(false);
                }
                break;
        }
    }

    void Update()
    {

    }

    public void btnChangeSkater()
    {
    }

    public void btnSelectFriend(int index)
    {
    }

    public void btnChallengeFriend()
    {
        // Both challenge buttons lead to the match state. The field is written before closing
        // because closing reaches closed, and the hand-off, within this same call.
        this.nextMultiplayerState = CMenuMultiplayer.eMultiplayerState.MULTIPLAYER_MATCH;
        this.SetState(CMenuMultiplayerNewMatch.eNewMatchState.NEWMATCH_CLOSING);
    }

    public void btnChallengeRandom()
    {
        this.nextMultiplayerState = CMenuMultiplayer.eMultiplayerState.MULTIPLAYER_MATCH;
        this.SetState(CMenuMultiplayerNewMatch.eNewMatchState.NEWMATCH_CLOSING);
    }

    public void Back()
    {
        this.nextMultiplayerState = CMenuMultiplayer.eMultiplayerState.MULTIPLAYER_TURNS;
        // Back returns to the turns list through the same closing path.
        this.SetState(CMenuMultiplayerNewMatch.eNewMatchState.NEWMATCH_CLOSING);
    }
}
