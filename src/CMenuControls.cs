/*
 * Drives the controls screen, which shows one panel of trick names per category and places a lock
 * overlay over each unpurchased trick. Initialize stores the game and menu manager and starts
 * hidden. PostInitialize fills the names and locks from the skater action manager. SetState runs
 * short chains: OPENING selects the first tab and falls into OPEN, while CLOSING passes through
 * CLOSED to OFF, toggling this object and the controls canvas. btnSelectCategory swaps tab sprites
 * and panels. btnCloseControls restores the menu header before closing.
 */
using UnityEngine;
using UnityEngine.UI;

public class CMenuControls : MonoBehaviour
{
  public enum eControlsState
  {
    CONTROLS_OPENING,
    CONTROLS_OPEN,
    CONTROLS_CLOSING,
    CONTROLS_CLOSED,
    CONTROLS_OFF
  }

  /// <summary>
  /// SetState copies the old value into controlsStatePrevious before each change, chained steps
  /// included. For example, SetState(CONTROLS_CLOSING) leaves the state at OFF and the previous
  /// state at CLOSED.
  /// </summary>
  private CMenuControls.eControlsState controlsState = CMenuControls.eControlsState.CONTROLS_OFF;
  private CMenuControls.eControlsState controlsStatePrevious;

  [Header("Tabs")]
  public Image KicktricksButton;
  public Image GrabsButton;
  public Image GrindsButton;
  public Image SlidesButton;
  public Image FlipsButton;

  [Header("Menus")]
  public GameObject KicktricksPanel;
  public GameObject GrabsPanel;
  public GameObject GrindsPanel;
  public GameObject SlidesPanel;
  public GameObject FlipsPanel;

  [Header("Trick Locks")]
  public GameObject[] KicktrickLocks;
  public GameObject[] GrabsLocks;
  public GameObject[] GrindsLocks;
  public GameObject[] SlidesLocks;
  public GameObject[] FlipsLocks;

  [Header("Trick Texts")]
  public TMPro.TextMeshProUGUI[] KicktrickTexts;
  public TMPro.TextMeshProUGUI[] GrabsTexts;
  public TMPro.TextMeshProUGUI[] GrindsTexts;
  public TMPro.TextMeshProUGUI[] SlidesTexts;
  public TMPro.TextMeshProUGUI[] FlipsTexts;
  /// <summary>
  /// Registered with the language manager in Initialize.
  /// </summary>
  public TMPro.TextMeshProUGUI[] LocalizedTexts;

  private CGame game;
  private CMenuManager menuManager;

  public CMenuControls.eControlsState ControlsState
  {
    get { return this.controlsState; }
  }

  public CMenuControls.eControlsState ControlsStatePrevious
  {
    get { return this.controlsStatePrevious; }
  }

  public void Initialize(CGame _game)
  {
    this.game = _game;
    this.menuManager = this.game.MenuManager;

    this.game.LanguageManager.AddLocTexts(this.LocalizedTexts);

    // Starting in OFF hides this object and the controls canvas until something opens the screen.
    this.SetState(CMenuControls.eControlsState.CONTROLS_OFF);
  }

  /// <summary>
  /// Requires Initialize first, because it reads this.game. Each lock is active exactly while its
  /// trick is not purchased.
  /// </summary>
  public void PostInitialize()
  {
    for (int i = 0; i < this.game.SkaterActionManager.AssignedFlipTricks.Length; ++i)
    {
      // Kicktrick slot i shows the action AssignedFlipTricks[i]. The enum value is cast straight
      // to an index into skaterActions.
      CSkaterAction skaterActionKickflip = this.game.SkaterActionManager.skaterActions[(int)this.game.SkaterActionManager.AssignedFlipTricks[i]];

      this.KicktrickTexts[i].text = skaterActionKickflip.DisplayName;
      this.KicktrickLocks[i].SetActive(!skaterActionKickflip.Purchased);
    }

    for (int i = 0; i < this.game.SkaterActionManager.AssignedGrabTricks.Length; ++i)
    {
      CSkaterAction skaterActionGrab = this.game.SkaterActionManager.skaterActions[(int)this.game.SkaterActionManager.AssignedGrabTricks[i]];

      this.GrabsTexts[i].text = skaterActionGrab.DisplayName;
      this.GrabsLocks[i].SetActive(!skaterActionGrab.Purchased);
    }

    for (int i = 0; i < this.game.SkaterActionManager.AssignedGrindTricks.Length; ++i)
    {
      CSkaterAction skaterActionGrind = this.game.SkaterActionManager.skaterActions[(int)this.game.SkaterActionManager.AssignedGrindTricks[i]];

      this.GrindsTexts[i].text = skaterActionGrind.DisplayName;
      this.GrindsLocks[i].SetActive(!skaterActionGrind.Purchased);
    }

    for (int i = 0; i < this.game.SkaterActionManager.AssignedSlideTricks.Length; ++i)
    {
      CSkaterAction skaterActionSlide = this.game.SkaterActionManager.skaterActions[(int)this.game.SkaterActionManager.AssignedSlideTricks[i]];

      this.SlidesTexts[i].text = skaterActionSlide.DisplayName;
      this.SlidesLocks[i].SetActive(!skaterActionSlide.Purchased);
    }

    // The flips tab has four fixed slots filled in this order: backflip, frontflip, backroll,
    // frontroll. FlipsTexts and FlipsLocks therefore need at least four entries.
    CSkaterAction skaterActionBackFlip = this.game.SkaterActionManager.GetAction(CSkaterActionManager.eSkaterAction.ACTION_BACKFLIP);
    this.FlipsTexts[0].text = skaterActionBackFlip.DisplayName;
    this.FlipsLocks[0].SetActive(!skaterActionBackFlip.Purchased);

    CSkaterAction skaterActionFrontFlip = this.game.SkaterActionManager.GetAction(CSkaterActionManager.eSkaterAction.ACTION_FRONTFLIP);
    this.FlipsTexts[1].text = skaterActionFrontFlip.DisplayName;
    this.FlipsLocks[1].SetActive(!skaterActionFrontFlip.Purchased);

    CSkaterAction skaterActionBackRoll = this.game.SkaterActionManager.GetAction(CSkaterActionManager.eSkaterAction.ACTION_BACKROLL);
    this.FlipsTexts[2].text = skaterActionBackRoll.DisplayName;
    this.FlipsLocks[2].SetActive(!skaterActionBackRoll.Purchased);

    CSkaterAction skaterActionFrontRoll = this.game.SkaterActionManager.GetAction(CSkaterActionManager.eSkaterAction.ACTION_FRONTROLL);
    this.FlipsTexts[3].text = skaterActionFrontRoll.DisplayName;
    this.FlipsLocks[3].SetActive(!skaterActionFrontRoll.Purchased);
  }

  public void SetState(CMenuControls.eControlsState state)
  {
    this.controlsStatePrevious = this.controlsState;
    this.controlsState = state;
    switch (this.controlsState)
    {
      case CMenuControls.eControlsState.CONTROLS_OPENING:
        // This runs while the state is still OPENING, so btnSelectCategory skips its accept sound
        // when the screen opens.
        this.btnSelectCategory(0);
        this.SetState(CMenuControls.eControlsState.CONTROLS_OPEN);
        break;
      case CMenuControls.eControlsState.CONTROLS_OPEN:
        this.gameObject.SetActive(true);
        this.menuManager.CanvasControls.SetActive(true);

        // The shared menu header stays hidden while controls show; btnCloseControls turns it back
        // on.
        this.menuManager.menuHeader.gameObject.SetActive(false);

        break;
      case CMenuControls.eControlsState.CONTROLS_CLOSING:
        this.SetState(CMenuControls.eControlsState.CONTROLS_CLOSED);
        break;
      case CMenuControls.eControlsState.CONTROLS_CLOSED:
        this.SetState(CMenuControls.eControlsState.CONTROLS_OFF);
        break;
      case CMenuControls.eControlsState.CONTROLS_OFF:
        this.gameObject.SetActive(false);
        this.menuManager.CanvasControls.SetActive(false);
        break;
    }
  }

  public void btnSelectCategory(int category)
  {
    // The click sound plays only when the user switches tabs on an already open screen.
    if (this.controlsState == CMenuControls.eControlsState.CONTROLS_OPEN)
    {
      this.game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);
    }

    // Every tab is reset to the shop's unselected sprite and every panel is hidden, then only the
    // chosen one is restored. A category outside 0 to 4 leaves all panels hidden.
    this.KicktricksButton.sprite = this.game.MenuManager.menuShop.buttonUnselected;
    this.GrabsButton.sprite = this.game.MenuManager.menuShop.buttonUnselected;
    this.GrindsButton.sprite = this.game.MenuManager.menuShop.buttonUnselected;
    this.SlidesButton.sprite = this.game.MenuManager.menuShop.buttonUnselected;
    this.FlipsButton.sprite = this.game.MenuManager.menuShop.buttonUnselected;

    this.KicktricksPanel.SetActive(false);
    this.GrabsPanel.SetActive(false);
    this.GrindsPanel.SetActive(false);
    this.SlidesPanel.SetActive(false);
    this.FlipsPanel.SetActive(false);

    if (category == 0)
    {
      this.KicktricksButton.sprite = this.game.MenuManager.menuShop.buttonSelected;
      this.KicktricksPanel.SetActive(true);
    }
    else if (category == 1)
    {
      this.GrabsButton.sprite = this.game.MenuManager.menuShop.buttonSelected;
      this.GrabsPanel.SetActive(true);
    }
    else if (category == 2)
    {
      this.GrindsButton.sprite = this.game.MenuManager.menuShop.buttonSelected;
      this.GrindsPanel.SetActive(true);
    }
    else if (category == 3)
    {
      this.SlidesButton.sprite = this.game.MenuManager.menuShop.buttonSelected;
      this.SlidesPanel.SetActive(true);
    }
    else if (category == 4)
    {
      this.FlipsButton.sprite = this.game.MenuManager.menuShop.buttonSelected;
      this.FlipsPanel.SetActive(true);
    }
  }

  public void btnCloseControls()
  {
    this.game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_BACK);

    // The header is shown here because the CLOSING to OFF chain never touches it.
    this.menuManager.menuHeader.gameObject.SetActive(true);
    this.SetState(CMenuControls.eControlsState.CONTROLS_CLOSING);
  }
}
