/*
 * Drives a records screen with three tabs: overall progress, achievements and found gaps.
 * Initialize must run first: it stores the game and menu references, collects the pips under each
 * achievement progress parent, labels them with step thresholds, builds one gap row per saved gap
 * and hides the screen. SetState is a small state machine. Opening refreshes the overall numbers,
 * selects the overall tab and moves the skateshop camera, then goes straight on to open. Closing
 * goes straight on to closed, which hands control to the front end in the state that Back stored.
 * The pip lists and the two gap collections are kept so UpdateAchievements, UpdateGapItem and
 * SortGaps can refresh the shown values without rebuilding them.
 */
using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using TMPro;

public class CMenuRecords : MonoBehaviour
{
	/// <summary>
	/// RECORDS_OPENING and RECORDS_CLOSING are passed through at once, because SetState calls
	/// itself again with RECORDS_OPEN or RECORDS_CLOSED before returning.
	/// </summary>
	public enum eRecordsState
	{
		RECORDS_OPENING,
		RECORDS_OPEN,
		RECORDS_CLOSING,
		RECORDS_CLOSED,
		RECORDS_OFF
	}

    CGame                       game;
	CMenuFrontEnd				menuFrontEnd;
	CMenuHeader					menuHeader;
	GameObject					backdrop;

	/// <summary>
	/// The screen starts off. recordsStatePrevious receives the old value on every SetState call,
	/// including the nested calls, so after opening it reads RECORDS_OPENING.
	/// </summary>
	private eRecordsState		recordsState			= eRecordsState.RECORDS_OFF;
	private eRecordsState		recordsStatePrevious;
	/// <summary>
	/// Set by Back just before closing and read in the RECORDS_CLOSED case. If closing is reached
	/// any other way, it still holds whatever value it was last given, or the enum default.
	/// </summary>
	private CMenuFrontEnd.eFrontEndState
								nextFrontEndState;

    /// <summary>
    /// Only the opening state uses this flag to show the backdrop; RECORDS_OFF always hides the
    /// backdrop, whatever the flag says.
    /// </summary>
    public bool                 IncludeBackdrop;
    public string               menuTitle;

    public GameObject           panelOverall;
    public GameObject           panelAchievements;
    public GameObject           panelGaps;

    public Image                buttonOverall;
    public Image                buttonAchievements;
    public Image                buttonGaps;

    public Sprite               tabSelected;
    public Sprite               tabUnselected;

    /// <summary>
    /// These two colours are the only states any pip takes, both in the overall tab and in the
    /// achievements tab.
    /// </summary>
    public Color                PipEmpty;
    public Color                PipFull;

    [Header("Career")]
    public TextMeshProUGUI      CareerText;
    /// <summary>
    /// updateRecords indexes entries 0 to 9 of each of these pip arrays, so each array needs at
    /// least ten images, one per 10 percent.
    /// </summary>
    public Image[]              CareerPipImages;
    public TextMeshProUGUI      CareerGoalsText;
    public TextMeshProUGUI      CareerScoreText;
    public TextMeshProUGUI      CareerComboText;

    [Header("Endless")]
    public TextMeshProUGUI      EndlessText;
    public Image[]              EndlessPipImages;
    public TextMeshProUGUI      EndlessGoalsText;
    public TextMeshProUGUI      EndlessScoreText;
    public TextMeshProUGUI      EndlessComboText;
    public TextMeshProUGUI      EndlessDistanceText;

    [Header("Tricks")]
    public TextMeshProUGUI      TricksText;
    public Image[]              TricksPipImages;
    public TextMeshProUGUI      TricksProgressText;

    [Header("Perks")]
    public TextMeshProUGUI      PerksText;
    public Image[]              PerksPipImages;
    public TextMeshProUGUI      PerksProgressText;

    [Header("Gear")]
    public TextMeshProUGUI      GearText;
    public Image[]              GearPipImages;
    public TextMeshProUGUI      GearProgressText;

    [Header("Gaps")]
    public TextMeshProUGUI      GapsText;
    public Image[]              GapsPipImages;
    public TextMeshProUGUI      GapsProgressText;

    [Header("Achievements")]
    public TextMeshProUGUI      GoalsText;
    /// <summary>
    /// Each progress transform is a pip parent. Its Image components become that achievement's pips
    /// in hierarchy order, and its TextMeshProUGUI children receive the step labels in the same
    /// order.
    /// </summary>
    public Transform            GoalsProgress;
    public TextMeshProUGUI      DailyChallengeText;
    public Transform            DailyChallengeProgress;
	public TextMeshProUGUI      GapsAchievementText;
	public Transform            GapsAchievementProgress;
    public TextMeshProUGUI      RampsSmashedText;
    public Transform            RampsSmashedProgress;
	public TextMeshProUGUI      CamerasSmashedText;
	public Transform            CamerasSmashedProgress;
	public TextMeshProUGUI      DonutsSmashedText;
	public Transform            DonutsSmashedProgress;
	public TextMeshProUGUI      GratesSmashedText;
	public Transform            GratesSmashedProgress;
	public TextMeshProUGUI      PedestriansStokedText;
	public Transform            PedestriansStokedProgress;
	public TextMeshProUGUI      BirdsStartledText;
	public Transform            BirdsStartledProgress;
	public TextMeshProUGUI      OlliesText;
	public Transform            OlliesProgress;
	public TextMeshProUGUI      WallplantsText;
	public Transform            WallplantsProgress;
	public TextMeshProUGUI      VertAirsText;
	public Transform            VertAirsProgress;
	public TextMeshProUGUI      TransfersText;
	public Transform            TransfersProgress;
	public TextMeshProUGUI      SpinsText;
	public Transform            SpinsProgress;
	public TextMeshProUGUI      FlipsText;
	public Transform            FlipsProgress;
	public TextMeshProUGUI      RollsText;
	public Transform            RollsProgress;
	public TextMeshProUGUI      FliptricksText;
	public Transform            FliptricksProgress;
	public TextMeshProUGUI      ManualsText;
	public Transform            ManualsProgress;
	public TextMeshProUGUI      ManualDistanceText;
	public Transform            ManualDistanceProgress;
	public TextMeshProUGUI      NoseManualsText;
	public Transform            NoseManualsProgress;
	public TextMeshProUGUI      NoseManualDistanceText;
	public Transform            NoseManualDistanceProgress;
	public TextMeshProUGUI      GrindsText;
	public Transform            GrindsProgress;
	public TextMeshProUGUI      GrindDistanceText;
	public Transform            GrindDistanceProgress;
	public TextMeshProUGUI      SlidesText;
	public Transform            SlidesProgress;
	public TextMeshProUGUI      SlideDistanceText;
	public Transform            SlideDistanceProgress;
	public TextMeshProUGUI      GrabsText;
	public Transform            GrabsProgress;
	public TextMeshProUGUI      BailsText;
	public Transform            BailsProgress;
	public TextMeshProUGUI      EpicCratesText;
	public Transform            EpicCratesProgress;
	public TextMeshProUGUI      RareCratesText;
	public Transform            RareCratesProgress;
	public TextMeshProUGUI      CommonCratesText;
	public Transform            CommonCratesProgress;
	public TextMeshProUGUI      DrinksText;
	public Transform            DrinksProgress;
	public TextMeshProUGUI      CoinsText;
	public Transform            CoinsProgress;

    [Header("Gaps")]
	public GameObject			pfbRecordsItemGap;
	public RectTransform		GapsContent;

	[Header("Localization")]
	public TextMeshProUGUI[]	LocalizedTexts;

	/// <summary>
	/// Filled once by setAchievementPips. Index s in each list is the pip for step s of the
	/// matching achievement.
	/// </summary>
	private List<Image>			goalPips				= new List<Image>();
	private List<Image>			dailyChallengePips		= new List<Image>();
	private List<Image>			gapAchievementPips 		= new List<Image>();
	private List<Image>			rampSmashPips			= new List<Image>();
	private List<Image>			cameraSmashPips			= new List<Image>();
	private List<Image>			donutSmashPips			= new List<Image>();
	private List<Image>			grateSmashPips			= new List<Image>();
	private List<Image>			pedestrianStokePips		= new List<Image>();
	private List<Image>			birdStartlePips			= new List<Image>();
	private List<Image>			olliePips				= new List<Image>();
	private List<Image>			wallplantPips			= new List<Image>();
	private List<Image>			vertAirPips				= new List<Image>();
	private List<Image>			transferPips			= new List<Image>();
	private List<Image>			spinPips				= new List<Image>();
	private List<Image>			flipPips				= new List<Image>();
	private List<Image>			rollPips				= new List<Image>();
	private List<Image>			fliptrickPips			= new List<Image>();
	private List<Image>			manualPips				= new List<Image>();
	private List<Image>			manualDistancePips		= new List<Image>();
	private List<Image>			noseManualPips			= new List<Image>();
	private List<Image>			noseManualDistancePips	= new List<Image>();
	private List<Image>			grindPips				= new List<Image>();
	private List<Image>			grindDistancePips		= new List<Image>();
	private List<Image>			slidePips				= new List<Image>();
	private List<Image>			slideDistancePips		= new List<Image>();
	private	List<Image>			grabPips				= new List<Image>();
	private List<Image>			bailPips				= new List<Image>();
	private List<Image>			epicCratePips			= new List<Image>();
	private List<Image>			rareCratePips			= new List<Image>();
	private List<Image>			commonCratePips			= new List<Image>();
	private List<Image>			drinkPips				= new List<Image>();
	private List<Image>			coinPips				= new List<Image>();

    /// <summary>
    /// Both collections hold the same row objects. The dictionary finds a row by gap name for
    /// UpdateGapItem, and the list keeps the display order that SortGaps rearranges.
    /// </summary>
    private Dictionary<string, CMenuRecordsItemGap>
    							gaps					= new Dictionary<string, CMenuRecordsItemGap>();
	private List<CMenuRecordsItemGap>
								gapItems				= new List<CMenuRecordsItemGap>();

	public eRecordsState        RecordsState
	{
		get
		{
			return recordsState;
		}
	}

	public eRecordsState        RecordsStatePrevious
	{
		get
		{
			return recordsStatePrevious;
		}
	}

	/// <summary>
	/// Assigns the references first, because setAchievementPips reads game.RewardManager and the
	/// final SetState uses backdrop and menuFrontEnd. UpdateAchievements runs only after every pip
	/// list is filled, since it indexes those lists by step.
	/// </summary>
	public void Initialize(CGame _game, CMenuFrontEnd _menuFrontEnd, CMenuHeader _menuHeader, GameObject _backdrop)
	{
		game				= _game;
		menuFrontEnd		= _menuFrontEnd;
		menuHeader			= _menuHeader;
		backdrop			= _backdrop;

		setAchievementPips(GoalsProgress, goalPips, CAchievement.eType.GOALS);
		setAchievementPips(DailyChallengeProgress, dailyChallengePips, CAchievement.eType.DAILYCHALLENGES);
		setAchievementPips(GapsAchievementProgress, gapAchievementPips, CAchievement.eType.GAPS);
		setAchievementPips(RampsSmashedProgress, rampSmashPips, CAchievement.eType.RAMPSSMASHED);
		setAchievementPips(CamerasSmashedProgress, cameraSmashPips, CAchievement.eType.CAMERASSMASHED);
		setAchievementPips(DonutsSmashedProgress, donutSmashPips, CAchievement.eType.DONUTSSMASHED);
		setAchievementPips(GratesSmashedProgress, grateSmashPips, CAchievement.eType.GRATESSMASHED);
		setAchievementPips(PedestriansStokedProgress, pedestrianStokePips, CAchievement.eType.PEDESTRIANSSTOKED);
		setAchievementPips(BirdsStartledProgress, birdStartlePips, CAchievement.eType.BIRDSSTARTLED);
		setAchievementPips(OlliesProgress, olliePips, CAchievement.eType.OLLIES);
		setAchievementPips(WallplantsProgress, wallplantPips, CAchievement.eType.WALLPLANTS);
		setAchievementPips(VertAirsProgress, vertAirPips, CAchievement.eType.VERTAIRS);
		setAchievementPips(TransfersProgress, transferPips, CAchievement.eType.TRANSFERS);
		setAchievementPips(SpinsProgress, spinPips, CAchievement.eType.SPINS);
		setAchievementPips(FlipsProgress, flipPips, CAchievement.eType.FLIPS);
		setAchievementPips(RollsProgress, rollPips, CAchievement.eType.ROLLS);
		setAchievementPips(FliptricksProgress, fliptrickPips, CAchievement.eType.FLIPTRICKS);
		setAchievementPips(ManualsProgress, manualPips, CAchievement.eType.MANUALS);
		setAchievementPips(ManualDistanceProgress, manualDistancePips, CAchievement.eType.MANUALDISTANCE);
		setAchievementPips(NoseManualsProgress, noseManualPips, CAchievement.eType.NOSEMANUALS);
		setAchievementPips(NoseManualDistanceProgress, noseManualDistancePips, CAchievement.eType.NOSEMANUALDISTANCE);
		setAchievementPips(GrindsProgress, grindPips, CAchievement.eType.GRINDS);
		setAchievementPips(GrindDistanceProgress, grindDistancePips, CAchievement.eType.GRINDDISTANCE);
		setAchievementPips(SlidesProgress, slidePips, CAchievement.eType.SLIDES);
		setAchievementPips(SlideDistanceProgress, slideDistancePips, CAchievement.eType.SLIDEDISTANCE);
		setAchievementPips(GrabsProgress, grabPips, CAchievement.eType.GRABS);
		setAchievementPips(BailsProgress, bailPips, CAchievement.eType.BAILS);
		setAchievementPips(EpicCratesProgress, epicCratePips, CAchievement.eType.EPICCRATES);
		setAchievementPips(RareCratesProgress, rareCratePips, CAchievement.eType.RARECRATES);
		setAchievementPips(CommonCratesProgress, commonCratePips, CAchievement.eType.COMMONCRATES);
		setAchievementPips(DrinksProgress, drinkPips, CAchievement.eType.DRINKS);
		setAchievementPips(CoinsProgress, coinPips, CAchievement.eType.COINS);

		UpdateAchievements();

        // Fresh collections are made before the save's gaps are turned into rows, so rows are
        // registered only through MakeGapItem.
        gapItems            = new List<CMenuRecordsItemGap>();
        gaps                = new Dictionary<string, CMenuRecordsItemGap>();
        foreach (KeyValuePair<string, int> gap in game.SaveManager.Save.Gaps)
        {
			MakeGapItem(gap.Key, gap.Value);
		}
        // Puts the most visited gaps first, once every saved gap has a row.
        SortGaps(true);

		game.LanguageManager.AddLocTexts(LocalizedTexts);

		// Leaves the screen, its canvas and the backdrop hidden until something sets the opening
		// state.
		SetState(eRecordsState.RECORDS_OFF);
    }

	/// <summary>
	/// GetComponentsInChildren also returns a component on the parent itself, and by default it
	/// skips inactive children. An Image on the parent therefore becomes pip 0, and a disabled pip
	/// shifts the indexes of every pip after it.
	/// </summary>
	private void setAchievementPips(Transform pipsParent, List<Image> pipsList, CAchievement.eType achievementType)
	{
		Image[] pipArray = pipsParent.GetComponentsInChildren<Image>();
		for(int i = 0; i < pipArray.Length; i++)
		{
			pipsList.Add(pipArray[i]);
		}

		TextMeshProUGUI[] pipTextArray = pipsParent.GetComponentsInChildren<TextMeshProUGUI>();
		// The achievement is looked up by casting the enum to int, so the order of
		// RewardManager.Achievements must match the order of CAchievement.eType.
		List<int> achievementSteps = game.RewardManager.Achievements[(int)achievementType].Steps;
		for(int s = 0; s < achievementSteps.Count; s++)
		{
			// Thresholds are shortened with integer division, which truncates: 2,500 becomes "2K"
			// and 1,500,000 becomes "1M", while 999 stays "999". pipTextArray needs at least as
			// many texts as there are steps.
			if(achievementSteps[s] >= 1000000)
			{
				pipTextArray[s].text = (achievementSteps[s] / 1000000) + "M";
			}
			else if(achievementSteps[s] >= 1000)
			{
				pipTextArray[s].text = (achievementSteps[s] / 1000) + "K";
			}
			else
			{
				pipTextArray[s].text = achievementSteps[s].ToString();
			}
		}
	}

	public void SetState(eRecordsState state)
	{
		// The old state is saved before the switch, so the nested calls below also record their
		// own previous state.
		recordsStatePrevious = recordsState;
		recordsState = state;

		switch(recordsState)
		{
			case eRecordsState.RECORDS_OPENING:
				// The numbers are refreshed before the screen becomes visible. btnOverall runs
				// while the state is still RECORDS_OPENING, so its accept sound is skipped.
				updateRecords();
				btnOverall();

				backdrop.SetActive(IncludeBackdrop);

				menuHeader.Setup(menuTitle, false, true);
				menuHeader.SetState(CMenuHeader.eHeaderState.HEADER_OPENING);

				game.SetSkateshopState(game.SkateshopRecordsNode, CSkaterActionManager.eSkaterAction.ACTION_FINISHLINEEND, CCameraManager.eCameraState.CAM_SHOPRECORDS, 0f, false);
				// Opening has no timed phase: the screen becomes open within the same call.
				SetState(eRecordsState.RECORDS_OPEN);
				break;
			case eRecordsState.RECORDS_OPEN:
				// The open state is the only one that activates this object and the records
				// canvas.
				gameObject.SetActive(true);
				menuFrontEnd.CanvasRecords.SetActive(true);
				break;
			case eRecordsState.RECORDS_CLOSING:
				// Neither the closing nor the closed state hides this object or its canvas; only
				// RECORDS_OFF does that.
				menuHeader.SetState(CMenuHeader.eHeaderState.HEADER_CLOSING);
				SetState(eRecordsState.RECORDS_CLOSED);
				break;
			case eRecordsState.RECORDS_CLOSED:
				// Front-end control passes in the state stored in nextFrontEndState, which Back
				// sets before starting the close.
				menuFrontEnd.SetState(nextFrontEndState);
				break;
			case eRecordsState.RECORDS_OFF:
				backdrop.SetActive(false);
				gameObject.SetActive(false);
				menuFrontEnd.CanvasRecords.SetActive(false);
				break;
		}
	}

    /// <summary>
    /// Fills the overall tab from the managers and the save. It runs on each opening, so the
    /// figures are current only as of the last time the screen was opened.
    /// </summary>
    private void updateRecords()
    {
        int careerProgression = game.CareerManager.GetCareerProgression();

        StringBuilder stringBuilder = new StringBuilder();
        stringBuilder.Append("Career: ");
        stringBuilder.Append(careerProgression);
        stringBuilder.Append("%");
        CareerText.text = stringBuilder.ToString();
        // Pip i is full when the percentage reaches (i + 1) * 10. For example, 37% fills pips 0 to
        // 2 (10, 20 and 30) and leaves the other seven empty, while 100% fills all ten.
        for(int i = 0; i < 10; i++)
        {
            if(careerProgression >= ((i + 1) * 10))
            {
				CareerPipImages[i].color = PipFull;
            }
            else
            {
				CareerPipImages[i].color = PipEmpty;
            }
        }

        stringBuilder = new StringBuilder();
        // The count is cast to int before it is printed, so any fractional part is dropped rather
        // than shown.
        stringBuilder.Append((int)game.SaveManager.Save.TotalCareerChecks);
        stringBuilder.Append("/");
        stringBuilder.Append(game.GoalManager.GetNumCareerGoals());
        CareerGoalsText.text = stringBuilder.ToString();

        // The "0,0" format adds group separators and always prints at least two digits: 1234567
        // shows as "1,234,567" with the current culture's separator, 5 shows as "05" and 0 as
        // "00".
        CareerScoreText.text = string.Format("{0:0,0}", game.CareerManager.RecordScore);
        CareerComboText.text = string.Format("{0:0,0}", game.CareerManager.RecordCombo);

        int endlessProgression = game.EndlessManager.GetEndlessProgression();

        stringBuilder = new StringBuilder();
        stringBuilder.Append("Endless: ");
        stringBuilder.Append(endlessProgression);
        stringBuilder.Append("%");
        EndlessText.text = stringBuilder.ToString();
        for (int i = 0; i < 10; i++)
        {
            if (endlessProgression >= ((i + 1) * 10))
            {
                EndlessPipImages[i].color = PipFull;
            }
            else
            {
                EndlessPipImages[i].color = PipEmpty;
            }
        }

        stringBuilder = new StringBuilder();
        stringBuilder.Append((int)game.SaveManager.Save.TotalEndlessChecks);
        stringBuilder.Append("/");
        stringBuilder.Append(game.EndlessManager.GetNumEndlessGoals());
        EndlessGoalsText.text = stringBuilder.ToString();

        EndlessScoreText.text = string.Format("{0:0,0}", game.ScoreManager.RecordScore);
        EndlessComboText.text = string.Format("{0:0,0}", game.ScoreManager.RecordCombo);
        EndlessDistanceText.text = string.Format("{0:0,0}", game.ScoreManager.RecordDistance);

        // Casting to float first avoids integer division, and the int cast then truncates. For
        // example, 7 of 20 upgrades gives 35%, and 2 of 3 gives 66.67, shown as 66% with six pips
        // full.
        int trickUpgradesProgression = (int)(((float)game.SkaterActionManager.TotalUpgradesPurchased / game.SkaterActionManager.TotalUpgradesPurchasable) * 100);

        stringBuilder = new StringBuilder();
        stringBuilder.Append("Trick Upgrades: ");
        stringBuilder.Append(trickUpgradesProgression);
        stringBuilder.Append("%");
        TricksText.text = stringBuilder.ToString();
        for (int i = 0; i < 10; i++)
        {
            if (trickUpgradesProgression >= ((i + 1) * 10))
            {
                TricksPipImages[i].color = PipFull;
            }
            else
            {
                TricksPipImages[i].color = PipEmpty;
            }
        }

        stringBuilder = new StringBuilder();
        stringBuilder.Append((int)game.SkaterActionManager.TotalUpgradesPurchased);
        stringBuilder.Append("/");
        stringBuilder.Append((int)game.SkaterActionManager.TotalUpgradesPurchasable);
        TricksProgressText.text = stringBuilder.ToString();

        int perkUpgradeProgression = (int)(((float)game.PerksManager.TotalUpgradesPurchased / game.PerksManager.TotalUpgradesPurchasable) * 100);

        stringBuilder = new StringBuilder();
        stringBuilder.Append("Perk Upgrades: ");
        stringBuilder.Append(perkUpgradeProgression);
        stringBuilder.Append("%");
        PerksText.text = stringBuilder.ToString();
        for (int i = 0; i < 10; i++)
        {
            if (perkUpgradeProgression >= ((i + 1) * 10))
            {
                PerksPipImages[i].color = PipFull;
            }
            else
            {
                PerksPipImages[i].color = PipEmpty;
            }
        }

        stringBuilder = new StringBuilder();
        stringBuilder.Append((int)game.PerksManager.TotalUpgradesPurchased);
        stringBuilder.Append("/");
        stringBuilder.Append((int)game.PerksManager.TotalUpgradesPurchasable);
        PerksProgressText.text = stringBuilder.ToString();

        int gearProgression = (int)(((float)game.CasManager.TotalPurchased / game.CasManager.TotalPurchasable) * 100);

        stringBuilder = new StringBuilder();
        stringBuilder.Append("Clothes & Gear: ");
        stringBuilder.Append(gearProgression);
        stringBuilder.Append("%");
        GearText.text = stringBuilder.ToString();
        for (int i = 0; i < 10; i++)
        {
            if (gearProgression >= ((i + 1) * 10))
            {
                GearPipImages[i].color = PipFull;
            }
            else
            {
                GearPipImages[i].color = PipEmpty;
            }
        }
        stringBuilder = new StringBuilder();
        stringBuilder.Append((int)game.CasManager.TotalPurchased);
        stringBuilder.Append("/");
        stringBuilder.Append((int)game.CasManager.TotalPurchasable);
        GearProgressText.text = stringBuilder.ToString();

        // Gap progress is measured against a fixed total of 500. For example, 123 gaps gives 24.6,
        // shown as 24% with two pips. More than 500 gaps goes past 100% and leaves all ten pips
        // full.
        int gapFinderProgresion = (int)(((float)game.SaveManager.Save.Gaps.Count / 500) * 100);

        stringBuilder = new StringBuilder();
        stringBuilder.Append("Gaps Found: ");
        stringBuilder.Append(gapFinderProgresion);
        stringBuilder.Append("%");
        GapsText.text = stringBuilder.ToString();
        for (int i = 0; i < 10; i++)
        {
            if (gapFinderProgresion >= ((i + 1) * 10))
            {
                GapsPipImages[i].color = PipFull;
            }
            else
            {
                GapsPipImages[i].color = PipEmpty;
            }
        }

        stringBuilder = new StringBuilder();
        stringBuilder.Append(game.SaveManager.Save.Gaps.Count);
        stringBuilder.Append("/");
        // The shown total repeats the 500 used in the percentage above, so changing one means
        // changing the other.
        stringBuilder.Append(500);
        GapsProgressText.text = stringBuilder.ToString();
    }

	/// <summary>
	/// Public so the achievements tab can be refreshed whenever counts change, not only when the
	/// screen opens. It covers all 32 achievement types, each paired with its own text and pip
	/// list.
	/// </summary>
	public void UpdateAchievements()
	{
		updateAchievement(CAchievement.eType.GOALS, GoalsText, goalPips);
		updateAchievement(CAchievement.eType.DAILYCHALLENGES, DailyChallengeText, dailyChallengePips);
		updateAchievement(CAchievement.eType.GAPS, GapsAchievementText, gapAchievementPips);
		updateAchievement(CAchievement.eType.RAMPSSMASHED, RampsSmashedText, rampSmashPips);
		updateAchievement(CAchievement.eType.CAMERASSMASHED, CamerasSmashedText, cameraSmashPips);
		updateAchievement(CAchievement.eType.DONUTSSMASHED, DonutsSmashedText, donutSmashPips);
		updateAchievement(CAchievement.eType.GRATESSMASHED, GratesSmashedText, grateSmashPips);
		updateAchievement(CAchievement.eType.PEDESTRIANSSTOKED, PedestriansStokedText, pedestrianStokePips);
		updateAchievement(CAchievement.eType.BIRDSSTARTLED, BirdsStartledText, birdStartlePips);
		updateAchievement(CAchievement.eType.OLLIES, OlliesText, olliePips);
		updateAchievement(CAchievement.eType.WALLPLANTS, WallplantsText, wallplantPips);
		updateAchievement(CAchievement.eType.VERTAIRS, VertAirsText, vertAirPips);
		updateAchievement(CAchievement.eType.TRANSFERS, TransfersText, transferPips);
		updateAchievement(CAchievement.eType.SPINS, SpinsText, spinPips);
		updateAchievement(CAchievement.eType.FLIPS, FlipsText, flipPips);
		updateAchievement(CAchievement.eType.ROLLS, RollsText, rollPips);
		updateAchievement(CAchievement.eType.FLIPTRICKS, FliptricksText, fliptrickPips);
		updateAchievement(CAchievement.eType.MANUALS, ManualsText, manualPips);
		updateAchievement(CAchievement.eType.MANUALDISTANCE, ManualDistanceText, manualDistancePips);
		updateAchievement(CAchievement.eType.NOSEMANUALS, NoseManualsText, noseManualPips);
		updateAchievement(CAchievement.eType.NOSEMANUALDISTANCE, NoseManualDistanceText, noseManualDistancePips);
		updateAchievement(CAchievement.eType.GRINDS, GrindsText, grindPips);
		updateAchievement(CAchievement.eType.GRINDDISTANCE, GrindDistanceText, grindDistancePips);
		updateAchievement(CAchievement.eType.SLIDES, SlidesText, slidePips);
		updateAchievement(CAchievement.eType.SLIDEDISTANCE, SlideDistanceText, slideDistancePips);
		updateAchievement(CAchievement.eType.GRABS, GrabsText, grabPips);
		updateAchievement(CAchievement.eType.BAILS, BailsText, bailPips);
		updateAchievement(CAchievement.eType.EPICCRATES, EpicCratesText, epicCratePips);
		updateAchievement(CAchievement.eType.RARECRATES, RareCratesText, rareCratePips);
		updateAchievement(CAchievement.eType.COMMONCRATES, CommonCratesText, commonCratePips);
		updateAchievement(CAchievement.eType.DRINKS, DrinksText, drinkPips);
		updateAchievement(CAchievement.eType.COINS, CoinsText, coinPips);
	}

	/// <summary>
	/// Reads the achievement by enum index, in the same way as setAchievementPips.
	/// </summary>
	private void updateAchievement(CAchievement.eType achievementType, TextMeshProUGUI achievementText, List<Image> achievementPips)
	{
		CAchievement achievement = game.RewardManager.Achievements[(int)achievementType];

		// The name and the count are joined with no separator, so any spacing or punctuation has
		// to come from DisplayName.
		achievementText.text = achievement.DisplayName + achievement.Count;

		// Loops over the achievement's steps, not over the pips, so the pip list needs at least
		// Steps.Count entries. For example, with steps 10, 100 and 1000, a count of 150 fills the
		// first two pips and empties the third.
		for(int s = 0; s < achievement.Steps.Count; s++)
		{
			if((int)achievement.Count >= achievement.Steps[s])
			{
				achievementPips[s].color = PipFull;
			}
			else
			{
				achievementPips[s].color = PipEmpty;
			}
		}
	}

	/// <summary>
	/// The descending comparer swaps its arguments, putting the most visited gap first. List.Sort
	/// is not stable, so gaps with equal Times may change places from one sort to the next.
	/// </summary>
	public void SortGaps(bool descending)
    {
		if(descending)
		{
			gapItems.Sort(delegate(CMenuRecordsItemGap gap1, CMenuRecordsItemGap gap2)
			{
				return gap2.Times.CompareTo(gap1.Times);
			});
		}
		else
		{
			gapItems.Sort(delegate(CMenuRecordsItemGap gap1, CMenuRecordsItemGap gap2)
			{
				return gap1.Times.CompareTo(gap2.Times);
			});
		}
        
        // Clear the Parent of the items so that removing items below doesn't continously shift the layout
        for(int i = 0; i < gapItems.Count; i++)
        {
			gapItems[i].gameObject.transform.SetParent(null);
		}

        // Return items in sorted order
        for (int i = 0; i < gapItems.Count; i++)
        {
			// Each row is re-attached as the last child, so the sibling order under GapsContent
			// ends up matching the sorted list.
			gapItems[i].gameObject.transform.SetParent(GapsContent);
			// SetParent keeps world transforms by default, so the local scale is reset after
			// moving between no parent and GapsContent; otherwise rows could be resized.
			gapItems[i].gameObject.transform.localScale = Vector3.one;
		}
    }

	/// <summary>
	/// A new row is appended at the end of the list and the layout, and is not sorted into place;
	/// SortGaps must be called to reposition it. Names act as dictionary keys, so a duplicate name
	/// makes Dictionary.Add throw.
	/// </summary>
	public void MakeGapItem(string name, int times)
	{
		GameObject gapItem = game.MenuManager.CreateMenu(pfbRecordsItemGap, GapsContent);
		CMenuRecordsItemGap gapItemInfo = gapItem.GetComponent<CMenuRecordsItemGap>();
		gapItemInfo.GapText.text = name;
		gapItemInfo.Times = times;
		// Counts below 10 skip the "0,0" format because it would pad them to two digits, showing 7
		// as "07".
		if(times < 10)
		{
			gapItemInfo.TimesText.text = times.ToString();
		}
		else
		{
			gapItemInfo.TimesText.text = string.Format("{0:0,0}", times);
		}
		gaps.Add(name, gapItemInfo);
		gapItems.Add(gapItemInfo);
	}

	/// <summary>
	/// The name must already have a row; otherwise the dictionary indexer throws
	/// KeyNotFoundException. The row's text and Times change, but its position is left alone until
	/// SortGaps runs.
	/// </summary>
	public void UpdateGapItem(string name, int times)
	{
		gaps[name].Times = times;
		// Uses the same split between plain text and the "0,0" format as MakeGapItem, so updated
		// rows look like newly made ones.
		if(times < 10)
		{
			gaps[name].TimesText.text = times.ToString();
		}
		else
		{
			gaps[name].TimesText.text = string.Format("{0:0,0}", times);
		}
	}

	/// <summary>
	/// Plays the accept sound only when the screen is open, so the call made during opening stays
	/// silent. The three tab handlers each set all three tab sprites and panels, so exactly one tab
	/// shows as selected.
	/// </summary>
	public void btnOverall()
    {
		if(recordsState == eRecordsState.RECORDS_OPEN)
		{
			game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);
		}
        buttonOverall.sprite = tabSelected;
        panelOverall.SetActive(true);
        buttonAchievements.sprite = tabUnselected;
        panelAchievements.SetActive(false);
        buttonGaps.sprite = tabUnselected;
        panelGaps.SetActive(false);
    }

    public void btnAchievements()
    {
		game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);
		
		buttonOverall.sprite = tabUnselected;
        panelOverall.SetActive(false);
        buttonAchievements.sprite = tabSelected;
        panelAchievements.SetActive(true);
        buttonGaps.sprite = tabUnselected;
        panelGaps.SetActive(false);
    }

    public void btnGaps()
    {
		game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);
		
		buttonOverall.sprite = tabUnselected;
        panelOverall.SetActive(false);
        buttonAchievements.sprite = tabUnselected;
        panelAchievements.SetActive(false);
        buttonGaps.sprite = tabSelected;
        panelGaps.SetActive(true);
    }

	/// <summary>
	/// Unlike the other button handlers, this one plays no sound before sorting.
	/// </summary>
	public void btnSortGaps(bool descending)
	{
		SortGaps(descending);
	}

	public void btnSocialLeaderboards()
	{
		game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);
		// Opens the leaderboard view of whatever platform Unity's Social API is using.
		Social.ShowLeaderboardUI();
	}

	public void btnSocialAchievements()
	{
		game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_ACCEPT);
		Social.ShowAchievementsUI();
	}

	/// <summary>
	/// The target state is stored before closing begins, because the closing state passes straight
	/// through to the closed state, which reads that target within this same call.
	/// </summary>
	public void Back()
	{
		game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.BTN_BACK);
		nextFrontEndState = CMenuFrontEnd.eFrontEndState.FRONTEND_MAIN;
		SetState(eRecordsState.RECORDS_CLOSING);
	}
}
