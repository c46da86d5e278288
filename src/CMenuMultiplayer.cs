/*
 * Coordinates the three multiplayer screens (turns list, new match and match) under one state.
 * Initialize creates each screen from its prefab through the menu manager, gives each one this
 * coordinator plus the shared header and backdrop, and starts with all of them off. SetState then
 * opens one screen while switching the other two off, or switches all three off.
 */
using UnityEngine;
using Rewired;

public class CMenuMultiplayer : MonoBehaviour
{
	public enum eMultiplayerState
	{
		MULTIPLAYER_TURNS,
		MULTIPLAYER_NEWMATCH,
		MULTIPLAYER_MATCH,
		MULTIPLAYER_OFF,
	}
	private eMultiplayerState multiplayerState = eMultiplayerState.MULTIPLAYER_OFF;
    public eMultiplayerState MultiplayerState
    {
        get { return multiplayerState; }
    }
    private eMultiplayerState multiplayerStatePrevious;
    public eMultiplayerState MultiplayerStatePrevious
    {
        get { return multiplayerStatePrevious; }
    }


    /// <summary>
    /// Prefab and parent transform pairs used by Initialize to create each screen.
    /// </summary>
    public RectTransform xFormTurns;
	public GameObject pfbTurns;
	public RectTransform xFormNewMatch;
	public GameObject pfbNewMatch;
	public RectTransform xFormMatch;
	public GameObject pfbMatch;

	[HideInInspector]
	public CMenuMultiplayerTurns menuTurns;
    [HideInInspector]
    public CMenuMultiplayerNewMatch menuNewMatch;
    [HideInInspector]
    public CMenuMultiplayerMatch menuMatch;

    private CMenuHeader menuHeader;
	private CGame game;
	private CMenuManager menuManager;
	private GameObject backdrop;

    /// <summary>
    /// Must run before any SetState call, since every state touches all three screens.
    /// </summary>
    public void Initialize(CGame _game, CMenuManager _menuManager, CMenuHeader _menuHeader, GameObject _backdrop)
	{
		game = _game;
		menuManager = _menuManager;
		menuHeader = _menuHeader;
		backdrop = _backdrop;

        GameObject menu = menuManager.CreateMenu(pfbTurns, xFormTurns);
        menuTurns = menu.GetComponent<CMenuMultiplayerTurns>();
        menuTurns.Initialize(game, this, menuHeader, backdrop);

		menu = menuManager.CreateMenu(pfbNewMatch, xFormNewMatch);
		menuNewMatch = menu.GetComponent<CMenuMultiplayerNewMatch>();
		menuNewMatch.Initialize(game, this, menuHeader, backdrop);

		menu = menuManager.CreateMenu(pfbMatch, xFormMatch);
		menuMatch = menu.GetComponent<CMenuMultiplayerMatch>();
		menuMatch.Initialize(game, this, menuHeader, backdrop);

        SetState(eMultiplayerState.MULTIPLAYER_OFF);
    }

	/// <summary>
	/// The other screens are switched off before the target opens because an OFF screen hides the
	/// shared backdrop and header (as CMenuMultiplayerMatch does). Doing it after the opening would
	/// undo the new screen's setup.
	/// </summary>
	public void SetState(eMultiplayerState state)
	{
		multiplayerStatePrevious = multiplayerState;
		multiplayerState = state;

		switch (multiplayerState)
		{
		case eMultiplayerState.MULTIPLAYER_TURNS:
			menuNewMatch.SetState(CMenuMultiplayerNewMatch.eNewMatchState.NEWMATCH_OFF);
			menuMatch.SetState(CMenuMultiplayerMatch.eMatchState.MATCH_OFF);
			menuTurns.SetState(CMenuMultiplayerTurns.eTurnsState.TURNS_OPENING);
			break;

		case eMultiplayerState.MULTIPLAYER_NEWMATCH:
			menuTurns.SetState(CMenuMultiplayerTurns.eTurnsState.TURNS_OFF);
			menuMatch.SetState(CMenuMultiplayerMatch.eMatchState.MATCH_OFF);
			menuNewMatch.SetState(CMenuMultiplayerNewMatch.eNewMatchState.NEWMATCH_OPENING);
			break;

		case eMultiplayerState.MULTIPLAYER_MATCH:
			menuTurns.SetState(CMenuMultiplayerTurns.eTurnsState.TURNS_OFF);
			menuNewMatch.SetState(CMenuMultiplayerNewMatch.eNewMatchState.NEWMATCH_OFF);
			menuMatch.SetState(CMenuMultiplayerMatch.eMatchState.MATCH_OPENING);
			break;

		// Switches all three screens off, leaving no multiplayer screen shown.
		case eMultiplayerState.MULTIPLAYER_OFF:
			menuTurns.SetState(CMenuMultiplayerTurns.eTurnsState.TURNS_OFF);
			menuNewMatch.SetState(CMenuMultiplayerNewMatch.eNewMatchState.NEWMATCH_OFF);
			menuMatch.SetState(CMenuMultiplayerMatch.eMatchState.MATCH_OFF);
			break;
		}
	}
}
