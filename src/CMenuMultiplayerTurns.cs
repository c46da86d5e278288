/*
 * Controls the multiplayer turns list as a five-state screen that shares a header and backdrop
 * passed in through Initialize. Opening and closing chain directly into open and closed. Closed
 * then forwards either to another multiplayer state or, when the stored target is MULTIPLAYER_OFF,
 * to a top-level menu on the game's menu manager. Handlers choose the target first and then close,
 * so the routing in closed sees the new value.
 */
using UnityEngine;

public class CMenuMultiplayerTurns : MonoBehaviour
{
    public enum eTurnsState
    {
        TURNS_OPENING,
        TURNS_OPEN,
        TURNS_CLOSING,
        TURNS_CLOSED,
        TURNS_OFF
    }

    private eTurnsState turnsState = eTurnsState.TURNS_OFF;
    private eTurnsState turnsStatePrevious;
    public eTurnsState TurnsState
    {
        get { return turnsState; }
    }
    public eTurnsState TurnsStatePrevious
    {
        get { return turnsStatePrevious; }
    }

    public bool includeBackdrop;

    public string menuTitle;

    public TMPro.TextMeshProUGUI[] LocalizedTexts;

    /// <summary>
    /// MULTIPLAYER_OFF also serves as the marker for leaving the multiplayer menu altogether.
    /// </summary>
    private CMenuMultiplayer.eMultiplayerState nextMultiplayerState;
    /// <summary>
    /// Read only when the multiplayer target is MULTIPLAYER_OFF.
    /// </summary>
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
        this.SetState(CMenuMultiplayerTurns.eTurnsState.TURNS_OFF);
    }

    public void SetState(eTurnsState state)
    {
        turnsStatePrevious = turnsState;
        turnsState = state;

        switch (turnsState)
        {
            case eTurnsState.TURNS_OPENING:
                {
                    backdrop.SetActive(includeBackdrop);
                    menuHeader.Setup(this.menuTitle, false, true);
                    menuHeader.SetState(CMenuHeader.eHeaderState.HEADER_OPENING);

                    // Open is entered within this call, so TurnsStatePrevious reads opening
                    // afterwards.
                    this.SetState(eTurnsState.TURNS_OPEN);
                }
                break;
            case eTurnsState.TURNS_OPEN:
                {
                    this.gameObject.SetActive(true);
                }
                break;
            case eTurnsState.TURNS_CLOSING:
                {
                    menuHeader.SetState(CMenuHeader.eHeaderState.HEADER_CLOSING);

                    this.SetState(eTurnsState.TURNS_CLOSED);
                }
                break;
            case eTurnsState.TURNS_CLOSED:
                {
                    // Example: Back stores MULTIPLAYER_OFF and MENU_FRONTEND, so the manager
                    // switches to the front end. btnViewMatch stores MULTIPLAYER_MATCH, so the
                    // multiplayer menu changes instead.
                    if(this.nextMultiplayerState == CMenuMultiplayer.eMultiplayerState.MULTIPLAYER_OFF)
                    {
                        game.MenuManager.SetState(this.nextMenuState);
                    }
                    else
                    {
                        menuMultiplayer.SetState(this.nextMultiplayerState);
                    }
                }
                break;
            // Off hides the backdrop, the header and this object; closed touches none of them.
            case eTurnsState.TURNS_OFF:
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

    public void btnViewMatch(int index)
    {
        // nextMenuState is left unchanged because it matters only when the target is
        // MULTIPLAYER_OFF.
        this.nextMultiplayerState = CMenuMultiplayer.eMultiplayerState.MULTIPLAYER_MATCH;
        this.SetState(CMenuMultiplayerTurns.eTurnsState.TURNS_CLOSING);
    }

    public void btnNewMatch()
    {

    }

    public void Back()
    {
        this.nextMenuState = CMenuManager.eMenuState.MENU_FRONTEND;
        // Both fields are needed here: the OFF target sends closed down the menu-manager branch,
        // and that branch reads nextMenuState.
        this.nextMultiplayerState = CMenuMultiplayer.eMultiplayerState.MULTIPLAYER_OFF;
        this.SetState(CMenuMultiplayerTurns.eTurnsState.TURNS_CLOSING);
    }
}
