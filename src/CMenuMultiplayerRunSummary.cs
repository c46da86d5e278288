/*
 * Runs the post-run multiplayer summary screen as a five-state machine that opens and closes a
 * shared header and footer along with itself. Opening and closing each chain straight into open
 * and closed within one SetState call. When it reaches closed, the screen moves on using two
 * stored targets: an end-menu state, or, if that target is END_OFF, a top-level menu state on the
 * game's menu manager. The OK button sets both targets and the manager's next multiplayer state
 * before closing.
 */
using UnityEngine;

public class CMenuMultiplayerRunSummary : MonoBehaviour
{
    public enum eSummaryState
    {
        SUMMARY_OPENING,
        SUMMARY_OPEN,
        SUMMARY_CLOSING,
        SUMMARY_CLOSED,
        SUMMARY_OFF
    }

    private eSummaryState summaryState = eSummaryState.SUMMARY_OFF;
    private eSummaryState summaryStatePrevious;
    public eSummaryState SummaryState
    {
        get { return summaryState; }
    }
    public eSummaryState SummaryStatePrevious
    {
        get { return summaryStatePrevious; }
    }

    public bool IncludeBackdrop;

    public string menuTitle;

    public TMPro.TextMeshProUGUI[] LocalizedTexts;

    /// <summary>
    /// END_OFF here marks that the next step leaves the end menu and switches the whole menu
    /// manager instead.
    /// </summary>
    private CMenuEnd.eEndState nextEndState;
    /// <summary>
    /// Read only when the end target is END_OFF.
    /// </summary>
    private CMenuManager.eMenuState nextMenuState;

    private CGame game;
    private CMenuEnd menuEnd;
    private CMenuHeader menuHeader;
    private CMenuFooter menuFooter;
    private GameObject backdrop;

    public void Initialize(CGame _game, CMenuEnd _menuEnd, CMenuHeader _menuHeader, CMenuFooter _menuFooter, GameObject _backdrop)
    {
        game = _game;
        menuEnd = _menuEnd;
        menuHeader = _menuHeader;
        menuFooter = _menuFooter;
        backdrop = _backdrop;

        game.LanguageManager.AddLocTexts(LocalizedTexts);

        // Init state
        this.SetState(CMenuMultiplayerRunSummary.eSummaryState.SUMMARY_OFF);
    }

    public void SetState(eSummaryState state)
    {
        // The previous state is captured before the switch so the chained open or closed call
        // records opening or closing as previous.
        summaryStatePrevious = summaryState;
        summaryState = state;

        switch (summaryState)
        {
            case eSummaryState.SUMMARY_OPENING:
                {
                    backdrop.SetActive(this.IncludeBackdrop);
                    menuHeader.Setup(this.menuTitle, false, false);
                    menuHeader.SetState(CMenuHeader.eHeaderState.HEADER_OPENING);
                    menuFooter.Setup(false, true);
                    menuFooter.SetState(CMenuFooter.eFooterState.FOOTER_OPENING);

                    this.SetState(eSummaryState.SUMMARY_OPEN);
                }
                break;
            case eSummaryState.SUMMARY_OPEN:
                {
                    this.gameObject.SetActive(true);
                }
                break;
            case eSummaryState.SUMMARY_CLOSING:
                {
                    menuHeader.SetState(CMenuHeader.eHeaderState.HEADER_CLOSING);
                    menuFooter.SetState(CMenuFooter.eFooterState.FOOTER_CLOSING);

                    this.SetState(eSummaryState.SUMMARY_CLOSED);
                }
                break;
            case eSummaryState.SUMMARY_CLOSED:
                {
                    // Example: after btnOk, nextEndState is END_OFF, so this branch sends the
                    // manager to MENU_MULTIPLAYER instead of calling the end menu.
                    if(nextEndState == CMenuEnd.eEndState.END_OFF)
                    {
                        game.MenuManager.SetState(this.nextMenuState);
                    }
                    else
                    {
                        menuEnd.SetState(this.nextEndState);
                    }
                }
                break;
            // Off is the only state that deactivates this object and turns the footer off; closed
            // leaves both as they are.
            case eSummaryState.SUMMARY_OFF:
                {
                    backdrop.SetActive(false);
                    menuHeader.SetState(CMenuHeader.eHeaderState.HEADER_OFF);
                    menuFooter.SetState(CMenuFooter.eFooterState.FOOTER_OFF);
                    this.gameObject.SetActive(false);
                }
                break;
        }
    }

    void Update()
    {

    }

    public void btnOk()
    {
        nextMenuState = CMenuManager.eMenuState.MENU_MULTIPLAYER;
        // This is stored on the menu manager before the switch, so it is already set when the
        // manager changes to the multiplayer menu later in this call chain.
        game.MenuManager.NextMultiplayerMenuState = CMenuMultiplayer.eMultiplayerState.MULTIPLAYER_MATCH;
        nextEndState = CMenuEnd.eEndState.END_OFF;

        // All three targets are written first because closing runs straight through to the routing
        // in closed.
        this.SetState(eSummaryState.SUMMARY_CLOSING);
    }
}
