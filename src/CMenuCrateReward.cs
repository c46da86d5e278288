/*
 * Shows one crate reward on a button and plays its effect when the player takes it. Initialize
 * hides every reward group and then shows the one for the reward's type with its text. For special
 * rewards it calls setSpecialItemIcon, which reads the reward manager's current crate unlock,
 * shows one category icon and caches that unlock in crateUnlock. TakeReward pops the button and
 * calls playFx, which picks a sound and a particle system from the reward type and, for special
 * rewards, from the cached unlock. It then arms a 0.3 second timer that Update polls to hide the
 * panel. Initialize has to run before TakeReward, because playFx reads the reward and the unlock
 * stored during Initialize.
 */
using UnityEngine;
using UnityEngine.UI;

public class CMenuCrateReward : MonoBehaviour
{
    /// <summary>
    /// Initialize turns ButtonPanel on. Update turns it off once the hide timer set by TakeReward
    /// runs out. ButtonPop is popped when the reward is taken and stopped when the panel hides.
    /// </summary>
    [Header("Button")]
    public GameObject           ButtonPanel;
    public UIPopScale           ButtonPop;

    /// <summary>
    /// One particle system per kind of reward. Each TakeReward plays at most one of them through
    /// playFx, and Play(true) also plays their child systems.
    /// </summary>
    [Header("FX")]
    public ParticleSystem       fxCoin;
    public ParticleSystem       fxDrink;
    public ParticleSystem       fxGem;
    public ParticleSystem       fxClothingCommon;
    public ParticleSystem       fxClothingRare;
    public ParticleSystem       fxClothingEpic;
    public ParticleSystem       fxTrickUnlock;
    public ParticleSystem       fxTrickUpgrade;
    public ParticleSystem       fxPerkUpgrade;
    public ParticleSystem       fxCrateCommon;
    public ParticleSystem       fxCrateRare;
    public ParticleSystem       fxCrateEpic;

    /// <summary>
    /// Seven reward groups, of which Initialize leaves at most one active. The value texts get
    /// reward.Value, and the special group gets three strings from the reward. The three class
    /// colours tint SpecialClassBand by the rarity of a CAS item.
    /// </summary>
    [Header("Button Elements")]
    public GameObject           RewardCoinLarge;
    public TMPro.TextMeshProUGUI           CoinLargeText;
    public GameObject           RewardDrink;
    public TMPro.TextMeshProUGUI           DrinkText;
    public GameObject           RewardGem;
    public TMPro.TextMeshProUGUI           GemText;
    public GameObject           RewardSpecial;
    public TMPro.TextMeshProUGUI           SpecialText;
    public TMPro.TextMeshProUGUI           TypeText;
    public TMPro.TextMeshProUGUI           LevelText;
    public Image                SpecialClassBand;
    public Color                SpecialClassCommon;
    public Color                SpecialClassRare;
    public Color                SpecialClassEpic;
    public GameObject           RewardCrateEpic;
    public TMPro.TextMeshProUGUI           CrateEpicText;
    public GameObject           RewardCrateRare;
    public TMPro.TextMeshProUGUI           CrateRareText;
    public GameObject           RewardCrateCommon;
    public TMPro.TextMeshProUGUI           CrateCommonText;

    /// <summary>
    /// setSpecialItemIcon hides every one of these first. It then turns on at most one category
    /// icon, plus the upgrade badge, the swatch or the class band, depending on the kind of unlock.
    /// </summary>
    [Header("Skater Item Icons")]
    public GameObject           SkaterItemUpgrade;
    public Image                SkaterItemSwatch;
    public GameObject           SkaterItemCasFace;
    public GameObject           SkaterItemCasFacialHair;
    public GameObject           SkaterItemCasFacialAcc;
    public GameObject           SkaterItemCasHatForward;
    public GameObject           SkaterItemCasHatBackward;
    public GameObject           SkaterItemCasHatCrooked;
    public GameObject           SkaterItemCasHatFun;
    public GameObject           SkaterItemCasHair;
    public GameObject           SkaterItemCasShirtLong;
    public GameObject           SkaterItemCasShirtLayered;
    public GameObject           SkaterItemCasShirtShort;
    public GameObject           SkaterItemCasShirtTank;
    public GameObject           SkaterItemCasPantsLong;
    public GameObject           SkaterItemCasPantsMedium;
    public GameObject           SkaterItemCasPantsShort;
    public GameObject           SkaterItemCasShoes;
    public GameObject           SkaterItemCasDeck;
    public GameObject           SkaterItemCasGrip;
    public GameObject           SkaterItemCasTrucks;
    public GameObject           SkaterItemCasWheels;
    public GameObject           SkaterItemPerkScore;
    public GameObject           SkaterItemPerkMultiplier;
    public GameObject           SkaterItemPerkOllie;
    public GameObject           SkaterItemPerkRotation;
    public GameObject           SkaterItemPerkCoin;
    public GameObject           SkaterItemPerkDrink;
    public GameObject           SkaterItemPerkCrate;
    public GameObject           SkaterItemPerkContinue;
    public GameObject           SkaterItemTrickManual;
    public GameObject           SkaterItemTrickGrind;
    public GameObject           SkaterItemTrickSlide;
    public GameObject           SkaterItemTrickFlipTrick;
    public GameObject           SkaterItemTrickGrab;
    public GameObject           SkaterItemTrickFlipOrRoll;
    public GameObject           SkaterItemTrickTransfer;
    public GameObject           SkaterItemTrickWallplant;
    public GameObject           SkaterItemTrickWallpush;

    int                         index;
    /// <summary>
    /// Set by Initialize. Its Type picks the panel shown there and the sound and particles chosen
    /// later by playFx.
    /// </summary>
    CReward                     reward;
    /// <summary>
    /// Assigned only in setSpecialItemIcon, which runs only for REWARD_SPECIAL. playFx reads it
    /// only in that same case, so the effect matches the icon that was shown.
    /// </summary>
    CCrateUnlock                crateUnlock;
    /// <summary>
    /// doHide and hideTime form a one-shot timer: TakeReward arms it and Update fires it once.
    /// </summary>
    bool                        doHide;
    float                       hideTime;

    //============================================================================
    public void Initialize(CReward _reward, int _index)
    {
        // Clearing doHide cancels a hide still pending from an earlier TakeReward. Without it,
        // re-initialising this button within 0.3 seconds of a take would let Update hide the fresh
        // panel.
        doHide = false;
        reward = _reward;

        // All groups go off first, so a reused button never shows two rewards. A reward type with
        // no case below leaves every group off, yet ButtonPanel is still shown.
        RewardCoinLarge.SetActive(false);
        RewardDrink.SetActive(false);
        RewardGem.SetActive(false);
        RewardSpecial.SetActive(false);
        RewardCrateEpic.SetActive(false);
        RewardCrateRare.SetActive(false);
        RewardCrateCommon.SetActive(false);

        index = _index;

        // The count types write reward.Value as text and enable only their own group. For example,
        // REWARD_DRINK with Value 5 shows "5" in DrinkText, and only RewardDrink becomes visible.
        switch (reward.Type)
        {
            case CRewardManager.eRewardType.REWARD_COINLARGE:
                {
                    CoinLargeText.text = reward.Value.ToString();
                    RewardCoinLarge.SetActive(true);
                }
            break;

            case CRewardManager.eRewardType.REWARD_DRINK:
                {
                    DrinkText.text = reward.Value.ToString();
                    RewardDrink.SetActive(true);
                }
            break;

            case CRewardManager.eRewardType.REWARD_GEM:
                {
                    GemText.text = reward.Value.ToString();
                    RewardGem.SetActive(true);
                }
            break;

            // Title, body and level text come from the reward itself. The icon comes from the
            // crate unlock that setSpecialItemIcon fetches.
            case CRewardManager.eRewardType.REWARD_SPECIAL:
                {
                    TypeText.text = reward.SpecialTitle;
                    SpecialText.text = reward.SpecialText;
                    LevelText.text = reward.SpecialLevel;
                    setSpecialItemIcon();
                    RewardSpecial.SetActive(true);
                }
            break;

            case CRewardManager.eRewardType.REWARD_EPICCRATE:
                {
                    CrateEpicText.text = reward.Value.ToString();
                    RewardCrateEpic.SetActive(true);
                }
            break;

            case CRewardManager.eRewardType.REWARD_RARECRATE:
                {
                    CrateRareText.text = reward.Value.ToString();
                    RewardCrateRare.SetActive(true);
                }
            break;

            case CRewardManager.eRewardType.REWARD_COMMONCRATE:
                {
                    CrateCommonText.text = reward.Value.ToString();
                    RewardCrateCommon.SetActive(true);
                }
            break;
        }

        // Shown for every reward type, which undoes the hide that Update did after a previous
        // take.
        ButtonPanel.SetActive(true);
    }

    /// <summary>
    /// Chooses the icon for a special reward by the kind of the current crate unlock. It also keeps
    /// that unlock in crateUnlock for playFx.
    /// </summary>
    void setSpecialItemIcon()
    {
        // Every icon, the band and the swatch are reset, because the same button can show a
        // different unlock each time. The band and swatch are turned back on only for CAS items.
        SpecialClassBand.gameObject.SetActive(false);
        SkaterItemUpgrade.SetActive(false);
        SkaterItemSwatch.gameObject.SetActive(false);
        SkaterItemCasFace.SetActive(false);
        SkaterItemCasFacialHair.SetActive(false);
        SkaterItemCasFacialAcc.SetActive(false);
        SkaterItemCasHatForward.SetActive(false);
        SkaterItemCasHatBackward.SetActive(false);
        SkaterItemCasHatCrooked.SetActive(false);
        SkaterItemCasHatFun.SetActive(false);
        SkaterItemCasHair.SetActive(false);
        SkaterItemCasShirtLong.SetActive(false);
        SkaterItemCasShirtLayered.SetActive(false);
        SkaterItemCasShirtShort.SetActive(false);
        SkaterItemCasShirtTank.SetActive(false);
        SkaterItemCasPantsLong.SetActive(false);
        SkaterItemCasPantsMedium.SetActive(false);
        SkaterItemCasPantsShort.SetActive(false);
        SkaterItemCasShoes.SetActive(false);
        SkaterItemCasDeck.SetActive(false);
        SkaterItemCasGrip.SetActive(false);
        SkaterItemCasTrucks.SetActive(false);
        SkaterItemCasWheels.SetActive(false);
        SkaterItemPerkScore.SetActive(false);
        SkaterItemPerkMultiplier.SetActive(false);
        SkaterItemPerkOllie.SetActive(false);
        SkaterItemPerkRotation.SetActive(false);
        SkaterItemPerkCoin.SetActive(false);
        SkaterItemPerkDrink.SetActive(false);
        SkaterItemPerkCrate.SetActive(false);
        SkaterItemPerkContinue.SetActive(false);
        SkaterItemTrickManual.SetActive(false);
        SkaterItemTrickGrind.SetActive(false);
        SkaterItemTrickSlide.SetActive(false);
        SkaterItemTrickFlipTrick.SetActive(false);
        SkaterItemTrickGrab.SetActive(false);
        SkaterItemTrickFlipOrRoll.SetActive(false);
        SkaterItemTrickTransfer.SetActive(false);
        SkaterItemTrickWallplant.SetActive(false);
        SkaterItemTrickWallpush.SetActive(false);

        // The unlock comes from the reward manager's current state rather than from the reward.
        // The icon therefore shows whatever the manager reports as current when Initialize runs.
        crateUnlock = CGame.Instance.RewardManager.GetCurrentCrateUnlock();

        switch (crateUnlock.Type)
        {
            case CCrateUnlock.eType.CAS:
                {
                    CCasItem item = crateUnlock.Item;

                    // The CAS part picks the icon. Hats, torsos and pants use their subcategory to
                    // choose a variant, so CAS_HAT with CAS_HAT_CROOKED shows only
                    // SkaterItemCasHatCrooked. A part or subcategory with no case leaves no
                    // category icon active.
                    switch (item.part)
                    {
                        case CCasManager.eCasParts.CAS_FACE:
                            SkaterItemCasFace.SetActive(true);
                            break;

                        case CCasManager.eCasParts.CAS_FACIALHAIR:
                            SkaterItemCasFacialHair.SetActive(true);
                            break;

                        case CCasManager.eCasParts.CAS_FACIALACC:
                            SkaterItemCasFacialAcc.SetActive(true);
                            break;

                        case CCasManager.eCasParts.CAS_HAT:
                        {
                            switch (item.hatSubCategory)
                            {
                                case CCasManager.eCasHatSubCategories.CAS_HAT_FORWARD:
                                    SkaterItemCasHatForward.SetActive(true);
                                    break;

                                case CCasManager.eCasHatSubCategories.CAS_HAT_BACKWARD:
                                    SkaterItemCasHatBackward.SetActive(true);
                                    break;

                                case CCasManager.eCasHatSubCategories.CAS_HAT_CROOKED:
                                    SkaterItemCasHatCrooked.SetActive(true);
                                    break;

                                case CCasManager.eCasHatSubCategories.CAS_HAT_FUN:
                                    SkaterItemCasHatFun.SetActive(true);
                                    break;
                            }
                        }
                        break;

                        case CCasManager.eCasParts.CAS_HAIR:
                            SkaterItemCasHair.SetActive(true);
                            break;

                        case CCasManager.eCasParts.CAS_TORSO:
                        {
                            switch (item.torsoSubCategory)
                            {
                                case CCasManager.eCasTorsoSubCategories.CAS_TORSO_LONG:
                                    SkaterItemCasShirtLong.SetActive(true);
                                    break;

                                case CCasManager.eCasTorsoSubCategories.CAS_TORSO_LAYERED:
                                    SkaterItemCasShirtLayered.SetActive(true);
                                    break;

                                case CCasManager.eCasTorsoSubCategories.CAS_TORSO_SHORT:
                                    SkaterItemCasShirtShort.SetActive(true);
                                    break;

                                case CCasManager.eCasTorsoSubCategories.CAS_TORSO_TANK:
                                    SkaterItemCasShirtTank.SetActive(true);
                                    break;
                            }
                        }
                        break;

                        case CCasManager.eCasParts.CAS_PANTS:
                        {
                            switch (item.pantsSubCategory)
                            {
                                case CCasManager.eCasPantsSubCategories.CAS_PANTS_LONG:
                                    SkaterItemCasPantsLong.SetActive(true);
                                    break;

                                case CCasManager.eCasPantsSubCategories.CAS_PANTS_MEDIUM:
                                    SkaterItemCasPantsMedium.SetActive(true);
                                    break;

                                case CCasManager.eCasPantsSubCategories.CAS_PANTS_SHORT:
                                    SkaterItemCasPantsShort.SetActive(true);
                                    break;
                            }
                        }
                        break;

                        case CCasManager.eCasParts.CAS_SHOES:
                            SkaterItemCasShoes.SetActive(true);
                            break;

                        case CCasManager.eCasParts.CAS_BOARD:
                            SkaterItemCasDeck.SetActive(true);
                            break;

                        case CCasManager.eCasParts.CAS_GRIP:
                            SkaterItemCasGrip.SetActive(true);
                            break;

                        case CCasManager.eCasParts.CAS_TRUCKS:
                            SkaterItemCasTrucks.SetActive(true);
                            break;

                        case CCasManager.eCasParts.CAS_WHEELS:
                            SkaterItemCasWheels.SetActive(true);
                            break;
                    }

                    // The band colour follows the item's class. A class with no case keeps
                    // whatever colour the band already had, and the band is still shown.
                    switch (item.Class)
                    {
                        case CCasManager.eCasClass.CAS_COMMON:
                            SpecialClassBand.color = SpecialClassCommon;
                            break;

                        case CCasManager.eCasClass.CAS_RARE:
                            SpecialClassBand.color = SpecialClassRare;
                            break;

                        case CCasManager.eCasClass.CAS_EPIC:
                            SpecialClassBand.color = SpecialClassEpic;
                            break;
                    }

                    SpecialClassBand.gameObject.SetActive(true);
                    // The swatch is tinted with the item's own colour and is shown only for CAS
                    // unlocks.
                    SkaterItemSwatch.color = item.color;
                    SkaterItemSwatch.gameObject.SetActive(true);
                }
                break;

            // Each perk type maps to its own icon. An unmatched type shows none, though the
            // upgrade badge below still appears.
            case CCrateUnlock.eType.PERKUPGRADE:
                {
                    CPerksManager.ePerkType perkType = crateUnlock.Perk.Type;

                    switch (perkType)
                    {
                        case CPerksManager.ePerkType.PERK_SCORE:
                            SkaterItemPerkScore.SetActive(true);
                            break;

                        case CPerksManager.ePerkType.PERK_MULTIPLIER:
                            SkaterItemPerkMultiplier.SetActive(true);
                            break;

                        case CPerksManager.ePerkType.PERK_OLLIE:
                            SkaterItemPerkOllie.SetActive(true);
                            break;

                        case CPerksManager.ePerkType.PERK_ROTATION:
                            SkaterItemPerkRotation.SetActive(true);
                            break;

                        case CPerksManager.ePerkType.PERK_COIN:
                            SkaterItemPerkCoin.SetActive(true);
                            break;

                        case CPerksManager.ePerkType.PERK_DRINK:
                            SkaterItemPerkDrink.SetActive(true);
                            break;

                        case CPerksManager.ePerkType.PERK_CRATE:
                            SkaterItemPerkCrate.SetActive(true);
                            break;

                        case CPerksManager.ePerkType.PERK_CONTINUE:
                            SkaterItemPerkContinue.SetActive(true);
                            break;
                    }
                }
                break;

            // New tricks and trick upgrades share this lookup, and only the badge below tells them
            // apart. The checks form an else-if chain, so the first predicate that matches wins.
            // Flips and rolls share one icon, while transfer, wallplant and wallpush are matched
            // by exact action value.
            case CCrateUnlock.eType.TRICK:
            case CCrateUnlock.eType.TRICKUPGRADE:
                {
                    CSkaterAction action = crateUnlock.Action;
                    CSkaterActionManager skaterActionManager = CGame.Instance.SkaterActionManager;

                    if (skaterActionManager.IsManualTrick(action.SkaterActionEnum))
                    {
                        SkaterItemTrickManual.SetActive(true);
                    }
                    else if (skaterActionManager.IsGrindTrick(action.SkaterActionEnum))
                    {
                        SkaterItemTrickGrind.SetActive(true);
                    }
                    else if (skaterActionManager.IsSlideTrick(action.SkaterActionEnum))
                    {
                        SkaterItemTrickSlide.SetActive(true);
                    }
                    else if (skaterActionManager.IsFlipTrick(action.SkaterActionEnum))
                    {
                        SkaterItemTrickFlipTrick.SetActive(true);
                    }
                    else if (skaterActionManager.IsGrabTrick(action.SkaterActionEnum))
                    {
                        SkaterItemTrickGrab.SetActive(true);
                    }
                    else if (skaterActionManager.IsFlip(action.SkaterActionEnum) || skaterActionManager.IsRoll(action.SkaterActionEnum))
                    {
                        SkaterItemTrickFlipOrRoll.SetActive(true);
                    }
                    else if (action.SkaterActionEnum == CSkaterActionManager.eSkaterAction.ACTION_TRANSFER)
                    {
                        SkaterItemTrickTransfer.SetActive(true);
                    }
                    else if (action.SkaterActionEnum == CSkaterActionManager.eSkaterAction.ACTION_WALLPLANT)
                    {
                        SkaterItemTrickWallplant.SetActive(true);
                    }
                    else if (action.SkaterActionEnum == CSkaterActionManager.eSkaterAction.ACTION_WALLPUSH)
                    {
                        SkaterItemTrickWallpush.SetActive(true);
                    }
                }
                break;
        }

        // The upgrade badge sits over the category icon only for upgrades, never for new tricks or
        // CAS items.
        if (crateUnlock.Type == CCrateUnlock.eType.TRICKUPGRADE ||
            crateUnlock.Type == CCrateUnlock.eType.PERKUPGRADE)
        {
            SkaterItemUpgrade.SetActive(true);
        }
    }

    /// <summary>
    /// Polls the hide timer each frame. When it fires it stops the pop animation and hides the
    /// panel, and clearing doHide first makes this happen once per take.
    /// </summary>
    void Update()
    {
        if (doHide == true)
        {
            // The comparison is strict. A take at time 10.0 sets hideTime to 10.3; a frame at
            // exactly 10.3 does not hide, and the next frame does.
            if (Time.time > hideTime)
            {
                doHide = false;
                ButtonPop.Stop();
                ButtonPanel.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Plays one menu sound and one particle system, chosen by reward type. A type with no case
    /// plays nothing.
    /// </summary>
    void playFx()
    {
        switch (reward.Type)
        {
            case CRewardManager.eRewardType.REWARD_COINLARGE:
                {
                    CGame.Instance.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.TAKE_COINS);
                    fxCoin.Play(true);
                }
            break;

            case CRewardManager.eRewardType.REWARD_DRINK:
                {
                    CGame.Instance.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.TAKE_DRINKS);
                    fxDrink.Play(true);
                }
            break;

            case CRewardManager.eRewardType.REWARD_GEM:
                {
                    CGame.Instance.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BUY_CAREERSPOTREWARD);
                    fxGem.Play(true);
                }
            break;

            case CRewardManager.eRewardType.REWARD_SPECIAL:
                {
                    // Uses the crateUnlock cached during Initialize rather than asking the manager
                    // again. Trick and trick upgrade share the TAKE_TRICK sound but play different
                    // particles.
                    switch (crateUnlock.Type)
                    {
                        case CCrateUnlock.eType.CAS:
                            {
                                CCasItem item = crateUnlock.Item;

                                // The CAS class picks common, rare or epic sound and particles, in
                                // the same way the class band colour was chosen. An unmatched
                                // class plays nothing.
                                switch (item.Class)
                                {
                                    case CCasManager.eCasClass.CAS_COMMON:
                                        {
                                            CGame.Instance.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.TAKE_GEARCOMMON);
                                            fxClothingCommon.Play(true);
                                        }
                                        break;

                                    case CCasManager.eCasClass.CAS_RARE:
                                        {
                                            CGame.Instance.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.TAKE_GEARRARE);
                                            fxClothingRare.Play(true);
                                        }
                                        break;

                                    case CCasManager.eCasClass.CAS_EPIC:
                                        {
                                            CGame.Instance.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.TAKE_GEAREPIC);
                                            fxClothingEpic.Play(true);
                                        }
                                        break;
                                }
                            }
                            break;

                        case CCrateUnlock.eType.TRICK:
                            {
                                CGame.Instance.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.TAKE_TRICK);
                                fxTrickUnlock.Play(true);
                            }
                            break;

                        case CCrateUnlock.eType.TRICKUPGRADE:
                            {
                                CGame.Instance.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.TAKE_TRICK);
                                fxTrickUpgrade.Play(true);
                            }
                            break;

                        case CCrateUnlock.eType.PERKUPGRADE:
                            {
                                CGame.Instance.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.TAKE_PERK);
                                fxPerkUpgrade.Play(true);
                            }
                            break;
                    }
                }
                break;

            case CRewardManager.eRewardType.REWARD_EPICCRATE:
                {
                    CGame.Instance.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.CRATE_EPICOPEN);
                    fxCrateEpic.Play(true);
                }
                break;

            case CRewardManager.eRewardType.REWARD_RARECRATE:
                {
                    CGame.Instance.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.CRATE_RAREOPEN);
                    fxCrateRare.Play(true);
                }
                break;

            case CRewardManager.eRewardType.REWARD_COMMONCRATE:
                {
                    CGame.Instance.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.CRATE_COMMONOPEN);
                    fxCrateCommon.Play(true);
                }
                break;
        }
    }

    //============================================================================
    public void TakeReward()
    {
        // The pop, effects and timer run in that order. Calling this again before the panel hides
        // replays the effects and pushes hideTime 0.3 seconds past the new call.
        ButtonPop.Pop();
        playFx();
        hideTime = Time.time + 0.3f;
        doHide = true;
    }
}
