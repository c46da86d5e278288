/*
 * Parent of the three crate screens: main, rewards and reveal. Initialize creates each screen from
 * its prefab under its own transform through the menu manager, initializes it with a
 * back-reference to this object, and then starts OFF. SetState chooses the screen that shows. It
 * turns the other two OFF before asking the chosen one to open, and OFF shuts all three.
 * CMenuCrateMain reads CrateType and StatePrevious, and calls SetState to move on.
 */
using UnityEngine;

public class CMenuCrate : MonoBehaviour
{
  public enum eState
  {
    MAIN,
    REWARDS,
    REVEAL,
    OFF
  }

  private CMenuCrate.eState state = CMenuCrate.eState.OFF;
  private CMenuCrate.eState statePrevious;

  [HideInInspector]
  public int CrateTypeOrderCratePackThreshold;
  /// <summary>
  /// CMenuCrateMain sets this to the first crate or pack type the player owns, and btnReveal takes
  /// one of that type from inventory.
  /// </summary>
  [HideInInspector]
  public CRewardManager.eCrateType CrateType = CRewardManager.eCrateType.CRATE_COMMON;

  public GameObject CanvasCrate;

  public RectTransform xFormCrateMain;
  public GameObject pfbCrateMain;

  public RectTransform xFormCrateRewards;
  public GameObject pfbCrateRewards;

  public RectTransform xFormCrateReveal;
  public GameObject pfbCrateReveal;

  [HideInInspector]
  public CMenuCrateMain menuCrateMain;
  [HideInInspector]
  public CMenuCrateRewards menuCrateRewards;
  [HideInInspector]
  public CMenuCrateReveal menuCrateReveal;

  private CGame game;
  private CMenuManager menuManager;
  private CMenuHeader menuHeader;
  private GameObject backdrop;

  public CMenuCrate.eState State
  {
    get { return this.state; }
  }

  public CMenuCrate.eState StatePrevious
  {
    get { return this.statePrevious; }
  }

  public void Initialize(CGame _game, CMenuManager _menuManager, CMenuFrontEnd _menuFrontEnd, CMenuEnd _menuEnd, CMenuHeader _menuHeader, CMenuFooter menuFooter, GameObject _backdrop)
  {
    this.game = _game;
    this.menuManager = _menuManager;
    this.menuHeader = _menuHeader;
    this.backdrop = _backdrop;

    // Reset to 3 on every Initialize; the field is hidden from the inspector.
    this.CrateTypeOrderCratePackThreshold = 3;

    GameObject goCrateMain = this.menuManager.CreateMenu(this.pfbCrateMain, this.xFormCrateMain);
    this.menuCrateMain = goCrateMain.GetComponent<CMenuCrateMain>();
    this.menuCrateMain.Initialize(this.game, this, this.menuHeader, menuFooter, this.backdrop);

    GameObject goCrateRewards = this.menuManager.CreateMenu(this.pfbCrateRewards, this.xFormCrateRewards);
    this.menuCrateRewards = goCrateRewards.GetComponent<CMenuCrateRewards>();
    this.menuCrateRewards.Initialize(this.game, this, this.menuHeader, menuFooter, this.backdrop);

    GameObject goCrateReveal = this.menuManager.CreateMenu(this.pfbCrateReveal, this.xFormCrateReveal);
    this.menuCrateReveal = goCrateReveal.GetComponent<CMenuCrateReveal>();
    // The reveal screen also gets the front-end and end menus, unlike the other two.
    this.menuCrateReveal.Initialize(this.game, this, _menuFrontEnd, _menuEnd, this.menuHeader, menuFooter, this.backdrop);

    this.SetState(CMenuCrate.eState.OFF);
  }

  public void SetState(CMenuCrate.eState _state)
  {
    // StatePrevious tells CMenuCrateMain whether it is returning from rewards or reveal, which
    // decides whether the camera moves.
    this.statePrevious = this.state;
    this.state = _state;
    switch (this.state)
    {
      case CMenuCrate.eState.MAIN:
        // The other screens close first so only one crate screen is active once the chosen one
        // opens.
        this.menuCrateRewards.SetState(CMenuCrateRewards.eState.OFF);
        this.menuCrateReveal.SetState(CMenuCrateReveal.eState.OFF);

        this.menuCrateMain.SetState(CMenuCrateMain.eState.OPENING);
        break;
      case CMenuCrate.eState.REWARDS:
        this.menuCrateMain.SetState(CMenuCrateMain.eState.OFF);
        this.menuCrateReveal.SetState(CMenuCrateReveal.eState.OFF);

        this.menuCrateRewards.SetState(CMenuCrateRewards.eState.OPENING);
        break;
      case CMenuCrate.eState.REVEAL:
        this.menuCrateMain.SetState(CMenuCrateMain.eState.OFF);
        this.menuCrateRewards.SetState(CMenuCrateRewards.eState.OFF);

        this.menuCrateReveal.SetState(CMenuCrateReveal.eState.OPENING);
        break;
      case CMenuCrate.eState.OFF:
        this.menuCrateMain.SetState(CMenuCrateMain.eState.OFF);
        this.menuCrateRewards.SetState(CMenuCrateRewards.eState.OFF);
        this.menuCrateReveal.SetState(CMenuCrateReveal.eState.OFF);
        break;
    }
  }
}
