/*
 * Main crate screen: it shows the first crate type the player owns as a 3D object, with buttons to
 * view rewards or open it. In the end menu or the get-rewards context, OPENING hides those buttons
 * and OPEN reveals automatically. Otherwise it searches inventory and backs out when nothing is
 * owned. Update moves OPENING to OPEN once OpenTweenDuration has elapsed. Back, btnRewards and
 * btnReveal store the next parent state in nextCrateState, then pass through CLOSING to CLOSED.
 * CLOSED either returns to the front end or hands over to CMenuCrate.SetState.
 */
using UnityEngine;

public class CMenuCrateMain : MonoBehaviour
{
  public enum eState
  {
    OPENING,
    OPEN,
    CLOSING,
    CLOSED,
    OFF
  }

  private CMenuCrateMain.eState state = CMenuCrateMain.eState.OFF;
  private CMenuCrateMain.eState statePrevious;
  private CMenuCrate.eState nextCrateState;

  [HideInInspector]
  public string[] crateTypeNames;
  public GameObject[] CrateTypeIcons;
  public TMPro.TextMeshProUGUI[] CrateTypeAmountTexts;

  private CGame game;
  private CMenuCrate menuCrate;
  private CMenuHeader menuHeader;
  private CMenuFooter menuFooter;
  private GameObject backdrop;

  public GameObject CrateRewardsButton;
  public GameObject CrateTypePanel;
  public TMPro.TextMeshProUGUI CrateTypeText;
  public TMPro.TextMeshProUGUI[] LocalizedTexts;

  public float OpenTweenDuration;
  private float transitionTime;
  private CMenuCrateObject currentCrateObject;

  public CMenuCrateMain.eState State
  {
    get { return this.state; }
  }

  public CMenuCrateMain.eState StatePrevious
  {
    get { return this.statePrevious; }
  }

  public void Initialize(CGame _game, CMenuCrate _menuCrate, CMenuHeader _menuHeader, CMenuFooter _menuFooter, GameObject _backdrop)
  {
    this.game = _game;
    this.menuCrate = _menuCrate;
    this.menuHeader = _menuHeader;
    this.menuFooter = _menuFooter;
    this.backdrop = _backdrop;

    // SetState indexes this array and CrateMenuObjects by the numeric eCrateType value, so the
    // order here must match the enum's order.
    this.crateTypeNames = new string[6];
    this.crateTypeNames[0] = this.game.ShopManager.GetCratePackItem(CRewardManager.eCrateType.CRATEPACK_EPIC).DisplayName;
    this.crateTypeNames[1] = this.game.ShopManager.GetCratePackItem(CRewardManager.eCrateType.CRATEPACK_RARE).DisplayName;
    this.crateTypeNames[2] = this.game.ShopManager.GetCratePackItem(CRewardManager.eCrateType.CRATEPACK_COMMON).DisplayName;
    this.crateTypeNames[3] = this.game.RewardManager.EpicCrateName;
    this.crateTypeNames[4] = this.game.RewardManager.RareCrateName;
    this.crateTypeNames[5] = this.game.RewardManager.CommonCrateName;

    this.game.LanguageManager.AddLocTexts(this.LocalizedTexts);

    this.SetState(CMenuCrateMain.eState.OFF);
  }

  /// <summary>
  /// Picks the lowest-numbered type whose count is above zero. If none is owned, CrateType is left
  /// unchanged.
  /// </summary>
  private void setCrateType()
  {
    int count = 6;

    for (int i = 0; i < count; ++i)
    {
      if (this.game.InventoryManager.GetNumCratesOrPacks(i) > 0)
      {
        this.menuCrate.CrateType = (CRewardManager.eCrateType)i;
        break;
      }
    }
  }

  private void Update()
  {
    if (this.state == CMenuCrateMain.eState.OPENING)
    {
      // OPENING lasts OpenTweenDuration seconds from when it was entered, measured in game time.
      if (Time.time > this.transitionTime)
      {
        this.SetState(CMenuCrateMain.eState.OPEN);
      }
    }
  }

  public void SetState(CMenuCrateMain.eState _state)
  {
    this.statePrevious = this.state;
    this.state = _state;
    switch (this.state)
    {
      case CMenuCrateMain.eState.OPENING:
        int count = 6;
        // In this path no inventory search happens, so the crate shown is whatever CrateType
        // already holds.
        if (this.game.MenuManager.MenuState == CMenuManager.eMenuState.MENU_END
        || this.game.ContinueContext == CGame.eContinueContext.GETREWARDS)
        {
          this.CrateRewardsButton.SetActive(false);
          this.CrateTypePanel.SetActive(false);

          // Return to Skateshop
          this.game.ReturnToSkateshop(true);

          // Got here from the title screen
          if (this.game.ContinueContext == CGame.eContinueContext.GETREWARDS
          && (this.menuCrate.StatePrevious != CMenuCrate.eState.REWARDS
          && this.menuCrate.StatePrevious != CMenuCrate.eState.REVEAL))
          {
            this.game.CameraManager.OnGoToCrate();
          }
        }
        else
        {
          bool hasCrate = false;
          // The lowest index with stock wins. For example, counts of 0, 2 and 5 for types 0 to 2
          // choose type 1.
          for (int i = 0; i < count; ++i)
          {
            if (this.game.InventoryManager.GetNumCratesOrPacks(i) > 0)
            {
              this.menuCrate.CrateType = (CRewardManager.eCrateType)i;
              hasCrate = true;
              break;
            }
          }

          if (hasCrate)
          {
            this.CrateRewardsButton.SetActive(true);
            this.CrateTypePanel.SetActive(true);
          }
          else
          {
            // Back chains through CLOSING and CLOSED to the front end and OFF. The return skips
            // the camera and crate setup below.
            this.Back();

            // SERIOUS GARBAGE DON T TOUCH
            this.game.DoGarbageCollect(true);
            return;
          }
        }

        this.transitionTime = Time.time + this.OpenTweenDuration;
        this.game.CameraManager.MenuCamera(CCameraManager.eCameraState.CAM_SHOPCRATE, 0.0f);
        this.backdrop.SetActive(false);
        this.game.CratesParent.SetActive(true);

        // Only the selected object is forced OFF and then into ENTERING, which restarts it from
        // rest. Every other crate object is hidden.
        for (int i = 0; i < count; ++i)
        {
          if ((int)this.menuCrate.CrateType == i)
          {
            this.CrateTypeText.text = this.crateTypeNames[i];
            this.currentCrateObject = this.game.CrateMenuObjects[i];
            this.currentCrateObject.SetState(CMenuCrateObject.eState.OFF);
            this.currentCrateObject.SetState(CMenuCrateObject.eState.ENTERING);
            continue;
          }
          this.game.CrateMenuObjects[i].SetState(CMenuCrateObject.eState.OFF);
        }
        // The two paths differ only in the third argument to the header's Setup.
        if (this.game.MenuManager.MenuState == CMenuManager.eMenuState.MENU_END
        || this.game.ContinueContext == CGame.eContinueContext.GETREWARDS)
        {
          this.menuHeader.Setup(this.CrateTypeText.text, false, false);
        }
        else
        {
          this.menuHeader.Setup(this.CrateTypeText.text, false, true);
        }
        this.menuHeader.SetState(CMenuHeader.eHeaderState.HEADER_OPENING);
        this.menuFooter.Setup(false, false);
        this.menuFooter.SetState(CMenuFooter.eFooterState.FOOTER_OPENING);
        this.gameObject.SetActive(true);
        this.menuCrate.CanvasCrate.SetActive(true);
        break;
      case CMenuCrateMain.eState.OPEN:
        this.currentCrateObject.SetState(CMenuCrateObject.eState.IDLE);

        if (this.game.MenuManager.MenuState == CMenuManager.eMenuState.MENU_END
        || this.game.ContinueContext == CGame.eContinueContext.GETREWARDS)
        {
          // In the automatic path, opening leads straight into btnReveal, which takes a crate from
          // inventory.
          this.btnReveal();
        }
        break;
      case CMenuCrateMain.eState.CLOSING:
        this.menuHeader.SetState(CMenuHeader.eHeaderState.HEADER_CLOSING);
        // CLOSED follows in the same call, so the header's closing animation is started but not
        // waited for.
        this.SetState(CMenuCrateMain.eState.CLOSED);
        break;
      case CMenuCrateMain.eState.CLOSED:
        // With OFF as the target, the front end returns to its main state and this screen hides.
        // Any other target goes to the parent, whose REWARDS and REVEAL cases set this screen OFF.
        if (this.nextCrateState == CMenuCrate.eState.OFF)
        {
          this.game.MenuManager.menuFrontEnd.SetState(CMenuFrontEnd.eFrontEndState.FRONTEND_MAIN);
          this.SetState(CMenuCrateMain.eState.OFF);
          return;
        }
        this.menuCrate.SetState(this.nextCrateState);
        break;
      case CMenuCrateMain.eState.OFF:
        this.backdrop.SetActive(false);
        this.gameObject.SetActive(false);
        this.menuCrate.CanvasCrate.SetActive(false);
        break;
    }
  }

  public void Back()
  {
    this.game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.CRATES_CLOSE);
    this.game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_BACK);
    this.nextCrateState = CMenuCrate.eState.OFF;
    this.SetState(CMenuCrateMain.eState.CLOSING);
  }

  public void btnRewards()
  {
    this.game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.CRATES_CLOSE);
    this.game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);
    this.nextCrateState = CMenuCrate.eState.REWARDS;
    this.SetState(CMenuCrateMain.eState.CLOSING);
  }

  public void btnReveal()
  {
    this.game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);
    // The crate is removed from inventory before the reveal screen opens, once per press.
    this.game.InventoryManager.TakeCrateOrPack(this.menuCrate.CrateType);
    this.nextCrateState = CMenuCrate.eState.REVEAL;
    this.SetState(CMenuCrateMain.eState.CLOSING);
  }
}
