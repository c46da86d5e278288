/*
 * Runs the crate rewards screen as a small state machine. Initialize stores the crate menu,
 * header, footer and backdrop, registers localized texts and ends in OFF. OPENING picks the header
 * text and crate image, starts the header and footer opening and passes straight into OPEN.
 * CLOSING starts the header closing and passes straight into CLOSED, which hands control to the
 * crate menu with nextCrateState. Back sets that state and begins closing.
 */
using UnityEngine;

public class CMenuCrateRewards : MonoBehaviour
{
    /// <summary>
    /// OPENING and CLOSING are transient: SetState immediately recurses into OPEN or CLOSED, so
    /// callers only ever see OPEN, CLOSED or OFF settle.
    /// </summary>
    public enum eState
    {
        OPENING = 0,
        OPEN,
        CLOSING,
        CLOSED,

        OFF
    }

    public GameObject           CommonCrateImage;
    public GameObject           RareCrateImage;
    public GameObject           EpicCrateImage;

    public bool                 includeBackdrop;
    public TMPro.TextMeshProUGUI[]         LocalizedTexts;

    /// <summary>
    /// Starts as OFF. Each SetState call copies state into statePrevious before changing it.
    /// </summary>
    eState                      state = eState.OFF;
    eState                      statePrevious;
    /// <summary>
    /// CLOSED passes this to menuCrate.SetState. In this class only Back assigns it.
    /// </summary>
    CMenuCrate.eState           nextCrateState;
    CGame                       game;
    CMenuCrate                  menuCrate;
    CMenuHeader                 menuHeader;
    CMenuFooter                 menuFooter;
    GameObject                  backdrop;

    //============================================================================
    public eState State
    {
        get { return state; }
    }

    public eState StatePrevious
    {
        get { return statePrevious; }
    }

    //============================================================================
    public void Initialize(CGame _game, CMenuCrate _menuCrate, CMenuHeader _menuHeader, CMenuFooter _menuFooter, GameObject _backdrop)
    {
        game = _game;
        menuCrate = _menuCrate;
        menuHeader = _menuHeader;
        menuFooter = _menuFooter;
        backdrop = _backdrop;

        game.LanguageManager.AddLocTexts(LocalizedTexts);

        // Leaves the screen OFF, with the backdrop, this object and the crate canvas all hidden.
        SetState(eState.OFF);
    }

    //============================================================================
    public void SetState(eState _state)
    {
        // Nested calls overwrite the previous state. After SetState(OPENING), state is OPEN and
        // StatePrevious is OPENING.
        statePrevious = state;
        state = _state;

        switch(state)
        {
            case eState.OPENING:
                {
                    backdrop.SetActive(includeBackdrop);

                    CommonCrateImage.SetActive(false);
                    RareCrateImage.SetActive(false);
                    EpicCrateImage.SetActive(false);

                    // If the crate type matches none of the three, the header text stays empty and
                    // no crate image is shown.
                    string headerText = string.Empty;
                    if (menuCrate.CrateType == CRewardManager.eCrateType.CRATE_COMMON)
                    {
                        headerText = game.RewardManager.CommonCrateName;
                        CommonCrateImage.SetActive(true);
                    }
                    else if (menuCrate.CrateType == CRewardManager.eCrateType.CRATE_RARE)
                    {
                        headerText = game.RewardManager.RareCrateName;
                        RareCrateImage.SetActive(true);
                    }
                    else if (menuCrate.CrateType == CRewardManager.eCrateType.CRATE_EPIC)
                    {
                        headerText = game.RewardManager.EpicCrateName;
                        EpicCrateImage.SetActive(true);
                    }

                    menuHeader.Setup(headerText, false, true);
                    menuHeader.SetState(CMenuHeader.eHeaderState.HEADER_OPENING);

                    menuFooter.Setup(false, false);
                    menuFooter.SetState(CMenuFooter.eFooterState.FOOTER_OPENING);

                    // Recurses at once, so the screen never rests in OPENING.
                    SetState(eState.OPEN);
                }
            break;

            case eState.OPEN:
            {
                // Only OFF hides this object and the crate canvas again. CLOSED leaves them as
                // they are for menuCrate.SetState to handle.
                gameObject.SetActive(true);
                menuCrate.CanvasCrate.SetActive(true);
            }
            break;

            case eState.CLOSING:
                {
                    menuHeader.SetState(CMenuHeader.eHeaderState.HEADER_CLOSING);
                    SetState(eState.CLOSED);
                }
            break;

            case eState.CLOSED:
                {
                    // Control goes back to the crate menu in whatever state Back chose.
                    menuCrate.SetState(nextCrateState);
                }
            break;

            case eState.OFF:
            {
                backdrop.SetActive(false);
                gameObject.SetActive(false);
                menuCrate.CanvasCrate.SetActive(false);
            }
            break;
        }
    }

    //============================================================================
    public void Back()
    {
        // Back is ignored, with no sound, unless the crate menu is in its REWARDS state.
        if(menuCrate.State == CMenuCrate.eState.REWARDS)
        {
            game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_BACK);

            nextCrateState = CMenuCrate.eState.MAIN;
            SetState(eState.CLOSING);
        }
    }
}
