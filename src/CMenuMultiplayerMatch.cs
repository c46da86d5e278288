/*
 * Shows the match screen of the multiplayer flow. Opening shows the backdrop if includeBackdrop is
 * set, sets up the header title and then stays OPEN. Buttons store a destination and close the
 * screen. MATCH_CLOSED then asks the parent multiplayer menu to switch screens, or, when the
 * destination is MULTIPLAYER_OFF, tells the menu manager to go to nextMenuState.
 */
using UnityEngine;
using Rewired;
using TMPro;

public class CMenuMultiplayerMatch : MonoBehaviour
{
	public enum eMatchState
	{
		MATCH_OPENING,
		MATCH_OPEN,
		MATCH_CLOSING,
		MATCH_CLOSED,
		MATCH_OFF,
	}
	private eMatchState matchState = eMatchState.MATCH_OFF;
    public eMatchState MatchState
    {
        get { return matchState; }
    }
    private eMatchState matchStatePrevious;
    public eMatchState MatchStatePrevious
    {
        get { return matchStatePrevious; }
    }

    /// <summary>
    /// Whether the shared backdrop is shown on opening; MATCH_OFF always hides it.
    /// </summary>
    public bool includeBackdrop;
    public string menuTitle;
    public TextMeshProUGUI[] LocalizedTexts;

    /// <summary>
    /// Destination chosen by the last button; MULTIPLAYER_OFF means leave multiplayer for
    /// nextMenuState.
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

        SetState(eMatchState.MATCH_OFF);
    }

    /// <summary>
    /// Records the previous state first. OPENING and CLOSING chain directly into OPEN and CLOSED
    /// within this call.
    /// </summary>
    public void SetState(eMatchState state)
    {
        matchStatePrevious = matchState;
        matchState = state;
        switch (matchState)
        {
            case eMatchState.MATCH_OPENING:
                backdrop.SetActive(includeBackdrop);
                menuHeader.Setup(menuTitle, false, true);
                menuHeader.SetState(CMenuHeader.eHeaderState.HEADER_OPENING);
                SetState(eMatchState.MATCH_OPEN);
                break;

            case eMatchState.MATCH_OPEN:
                gameObject.SetActive(true);
                break;

            case eMatchState.MATCH_CLOSING:
                menuHeader.SetState(CMenuHeader.eHeaderState.HEADER_CLOSING);
                SetState(eMatchState.MATCH_CLOSED);
                break;

            // Runs while the parent may be re-entering its own SetState, e.g. resigning reopens
            // this same screen through the parent.
            case eMatchState.MATCH_CLOSED:
                if (nextMultiplayerState == CMenuMultiplayer.eMultiplayerState.MULTIPLAYER_OFF)
                    game.MenuManager.SetState(nextMenuState);
                else
                    menuMultiplayer.SetState(nextMultiplayerState);
                break;

            // Hides the shared backdrop and turns the header off as well as this object; the
            // parent depends on this when switching screens.
            case eMatchState.MATCH_OFF:
                backdrop.SetActive(false);
                menuHeader.SetState(CMenuHeader.eHeaderState.HEADER_OFF);
                gameObject.SetActive(false);
                break;
        }
    }

    void Update()
    {
    }

    public void btnChangeSkater()
    {
    }

    /// <summary>
    /// Routes to MULTIPLAYER_MATCH, so the parent switches the other screens off and opens this one
    /// again.
    /// </summary>
    public void btnResign()
    {
        nextMultiplayerState = CMenuMultiplayer.eMultiplayerState.MULTIPLAYER_MATCH;
        SetState(eMatchState.MATCH_CLOSING);
    }

    /// <summary>
    /// Leaves the multiplayer menus for the entry menu and sets the entry menu to start at
    /// ENTRY_UPSELL.
    /// </summary>
    public void btnPlay()
    {
        nextMenuState = CMenuManager.eMenuState.MENU_ENTRY;
        game.MenuManager.NextEntryState = CMenuEntry.eEntryState.ENTRY_UPSELL;
        nextMultiplayerState = CMenuMultiplayer.eMultiplayerState.MULTIPLAYER_OFF;
        SetState(eMatchState.MATCH_CLOSING);
    }

    /// <summary>
    /// Returns to the turns list through the parent.
    /// </summary>
    public void Back()
    {
        nextMultiplayerState = CMenuMultiplayer.eMultiplayerState.MULTIPLAYER_TURNS;
        SetState(eMatchState.MATCH_CLOSING);
    }

}
