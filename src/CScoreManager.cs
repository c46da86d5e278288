/*
 * Keeps a skating run's score, combo multiplier, trick chain and distance, and pushes each change
 * straight into HUD and header text through the property setters. The expected order is
 * Initialize, then SetScoreSettings (which builds the trick slots and enables Update), then
 * PostInitialize (which needs the skater and save data), then OnBeginRun and ClearAll. During
 * play, AddTrick, IncrementTrick and AddGap grow baseScore and multiplier. Land banks baseScore
 * times multiplier into Score and resets the combo, and OnEndRun banks any unlanded combo and
 * updates records. A pool of 32 CTrickScore slots tracks repeated tricks so their HealthIndex
 * selects a scoring factor, and Update heals those slots over time.
 */
using System;
using System.Text;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class CScoreManager : MonoBehaviour
{
    ObscuredInt score;

    [HideInInspector]
    public ObscuredInt Score
    {
        get
        {
            return score;
        }

        set
        {
            score = value;
            // The "{0:0,0}" format always writes at least two digits, so zero is written directly
            // to show "0" rather than "00". In a culture that uses commas, 12345 shows as
            // "12,345".
            if (score == 0)
            {
                header.Score.text = "0";
            }
            else
            {
                header.Score.text = string.Format("{0:0,0}", score);
            }
        }
    }

    ObscuredInt distance;

    [HideInInspector]
    public ObscuredInt Distance
    {
        get
        {
            return distance;
        }

        set
        {
            distance = value;
            // This follows the same zero rule as Score, with " m" appended, so 1500 shows as
            // "1,500 m".
            if (distance == 0)
            {
                header.Distance.text = "0 m";
            }
            else
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(string.Format("{0:0,0}", distance));
                sb.Append(" m");
                header.Distance.text = sb.ToString();
            }
        }
    }

    /// <summary>
    /// This is the unrounded distance. Distance holds its truncated integer and is only reassigned
    /// when that integer changes, so the HUD text is not rebuilt on every call.
    /// </summary>
    ObscuredFloat actualDistance;

    ObscuredInt multiplier;

    [HideInInspector]
    public ObscuredInt Multiplier
    {
        get
        {
            return multiplier;
        }

        set
        {
            multiplier = value;
            // A multiplier of 1 or less hides the "x" marker and its number, so a single trick
            // shows no multiplier.
            if (multiplier <= 1)
            {
                hud.MultiplierX.SetActive(false);
                hud.Multiplier.text = string.Empty;
            }
            else
            {
                hud.MultiplierX.SetActive(true);
                hud.Multiplier.text = multiplier.ToString();
            }
        }
    }

    ObscuredInt baseScore;

    [HideInInspector]
    public ObscuredInt BaseScore
    {
        get
        {
            return baseScore;
        }

		set
        {
            baseScore = value;
            // A base score of zero leaves the HUD field blank rather than showing "0".
            if (baseScore == 0)
            {
                hud.BaseScore.text = string.Empty;
            }
            else
            {
                hud.BaseScore.text = string.Format("{0:0,0}", baseScore);
            }
        }
    }

    string activeTrick;

    [HideInInspector]
    string ActiveTrick
    {
        get
        {
            return activeTrick;
        }

        set
        {
            // Before replacing the current trick, the setter prepends it to the log as " + name",
            // so the log reads newest first. For example, with "Kickflip" active and an empty log,
            // setting "Manual" gives " + Kickflip", and then setting "Grind" gives " + Manual +
            // Kickflip". activeTrick must already be a string, which ClearAll ensures through
            // clearActiveTrick.
            if (activeTrick.Length != 0)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(" + ");
                sb.Append(activeTrick);
                sb.Append(trickLog);
                TrickLog = sb.ToString();
            }
            activeTrick = value;
            hud.ActiveTrick.text = activeTrick;
        }
    }

    /// <summary>
    /// This writes the field directly instead of using ActiveTrick, so the cleared trick is not
    /// pushed into the log.
    /// </summary>
    void clearActiveTrick()
    {
        activeTrick = string.Empty;
        hud.ActiveTrick.text = activeTrick;
    }

    string trickLog;

    [HideInInspector]
    public string TrickLog
    {
        get
        {
            return trickLog;
        }

        set
        {
            trickLog = value;
            hud.TrickLog.text = trickLog;
        }
    }

    /// <summary>
    /// This counts manuals in the current combo. ClearBalanceCounters resets it on landing and in
    /// ClearAll.
    /// </summary>
    ObscuredInt numManuals;

    [HideInInspector]
    public ObscuredInt NumManuals
    {
        get
        {
            return numManuals;
        }
    }

    ObscuredInt numGrinds;

    [HideInInspector]
    public ObscuredInt NumGrinds
    {
        get
        {
            return numGrinds;
        }
    }

    ObscuredInt recordScore;

    [HideInInspector]
    public ObscuredInt RecordScore
    {
        get
        {
            return recordScore;
        }
    }

    ObscuredInt recordScorePro = 0;

    [HideInInspector]
    public ObscuredInt RecordScorePro
    {
        get
        {
            return recordScorePro;
        }
    }

    ObscuredInt recordCombo;

    [HideInInspector]
    public ObscuredInt RecordCombo
    {
        get
        {
            return recordCombo;
        }
    }

    ObscuredInt recordComboPro = 0;

    [HideInInspector]
    public ObscuredInt RecordComboPro
    {
        get
        {
            return recordComboPro;
        }
    }

    /// <summary>
    /// This is the best single combo value of the current run. OnBeginRun resets it, and Land and
    /// OnEndRun raise it.
    /// </summary>
    ObscuredInt highRunCombo;

    public ObscuredInt HighRunCombo
    {
        get
        {
            return highRunCombo;
        }
    }

    ObscuredInt recordDistance;

    [HideInInspector]
    public ObscuredInt RecordDistance
    {
        get
        {
            return recordDistance;
        }
    }

    ObscuredInt recordDistancePro = 0;

    [HideInInspector]
    public ObscuredInt RecordDistancePro
    {
        get
        {
            return recordDistancePro;
        }
    }

    /// <summary>
    /// OnBeginRun resets this to 1, so SetScoreBuffMultiplier only lasts for a run if it is called
    /// after OnBeginRun.
    /// </summary>
    ObscuredFloat scoreBuffMultiplier;

    public void SetScoreBuffMultiplier(float val)
    {
        scoreBuffMultiplier = val;
    }

    ObscuredInt startMultiplier;
    /// <summary>
    /// The start multiplier is applied once per run, to the first trick or gap that opens an empty
    /// chain.
    /// </summary>
    ObscuredBool usedStartMultiplier;

    public void SetStartMultiplierBuff(int val)
    {
        startMultiplier = val;
    }

    /// <summary>
    /// A grind, slide or manual earns grindSlideScorePerMeter each time the skater has moved more
    /// than one unit since the last award. A grab earns grabScorePerDelay each time more than
    /// grabScoreDelay seconds have built up.
    /// </summary>
    ObscuredInt grindSlideScorePerMeter;
    ObscuredFloat grabScoreDelay;
    ObscuredInt grabScorePerDelay;
    ObscuredFloat healTime;
    ObscuredFloat[] healthFactors;
    CTrickScore[] healingTrickScores;
    ObscuredFloat previousGrabScoreTime;
    Vector3 previousSkaterPos;

    CGame game;
    CMenuHud hud;
    CMenuHeader header;

    Transform skaterXForm;

    Vector3 careerEndPos;

    /// <summary>
    /// This is set only by SetScoreSettings, so Update does nothing until the trick slots exist.
    /// </summary>
    ObscuredBool initialized = false;

    /// <summary>
    /// Only the game and its menus are cached here. The skater transform and saved records are read
    /// later in PostInitialize.
    /// </summary>
    public void Initialize(CGame _game)
    {
        game = _game;
        hud = _game.MenuManager.menuHud;
        header = _game.MenuManager.menuHeader;
    }

    public void SetScoreSettings(int _grindSlideScorePerMeter, float _grabScoreDelay, int _grabScorePerDelay, float _healTime,
        float _healthFactor0, float _healthFactor1, float _healthFactor2, float _healthFactor3, float _healthFactor4) {
        grindSlideScorePerMeter = _grindSlideScorePerMeter;
        grabScoreDelay = _grabScoreDelay;
        grabScorePerDelay = _grabScorePerDelay;
        healTime = _healTime;

        // The five factors are indexed by a slot's HealthIndex cast to int, in AddTrick and
        // IncrementTrick.
        healthFactors = new ObscuredFloat[5];

        healthFactors[0] = _healthFactor0;
        healthFactors[1] = _healthFactor1;
        healthFactors[2] = _healthFactor2;
        healthFactors[3] = _healthFactor3;
        healthFactors[4] = _healthFactor4;

        // Every slot is given the configured healTime. Calling this again replaces all slots and
        // drops any tricks they were tracking.
        healingTrickScores = new CTrickScore[32];
        for (int i = 0; i < 32; i++)
        {
            healingTrickScores[i] = new CTrickScore(healTime);
        }
        initialized = true;
    }

    public void PostInitialize()
    {
        hud = game.MenuManager.menuHud;
        skaterXForm = game.skater.xForm;
        // Only the plain records are loaded from the save. The Pro records keep their initial zero
        // here.
        recordScore = game.SaveManager.Save.RecordScore;
        recordCombo = game.SaveManager.Save.RecordCombo;
        recordDistance = game.SaveManager.Save.RecordDistance;
    }

    public void OnBeginRun()
    {
        // This resets the buff and start multiplier, so any buffs for the run must be set after
        // this call.
        scoreBuffMultiplier = 1.0f;
        startMultiplier = 1;
        usedStartMultiplier = false;
        highRunCombo = 0;
    }

    public void OnEndRun()
    {
        // In these continue contexts nothing is banked or recorded here, and the combo in progress
        // stays in baseScore and multiplier.
        if (game.ContinueContext == CGame.eContinueContext.GETREWARDS ||
            game.ContinueContext == CGame.eContinueContext.AD ||
            game.ContinueContext == CGame.eContinueContext.DRINK)
        {
            return;
        }

        // An unlanded combo still counts. For example, baseScore 500 at multiplier 3 adds 1500 to
        // score and can become highRunCombo. The field is updated directly, so the header text is
        // not refreshed.
        int freeFormScore = (baseScore * multiplier);
        if (freeFormScore > highRunCombo)
        {
            highRunCombo = freeFormScore;
        }

        score += freeFormScore;

        if (game.GameMode == CGame.eGameMode.MODE_CAREER)
        {
            // In career mode, spot records are handed to CareerManager. Otherwise each new record
            // is saved and queued as an unlock with formatted text.
            game.CareerManager.UpdateSpotRecords(score, highRunCombo);
        }
        else
        {
            if (score > recordScore)
            {
                recordScore = score;
                game.SaveManager.Save.RecordScore = recordScore;
                CUnlock unlock = new CUnlock();
                unlock.UnlockType = CUnlock.eUnlockType.UNLOCK_HIGHSCORE;
                unlock.Text = string.Format("{0:0,0}", recordScore);
                game.EndlessManager.AddUnlockUnlockedThisRun(unlock);
            }

            if (highRunCombo > recordCombo)
            {
                recordCombo = highRunCombo;
                game.SaveManager.Save.RecordCombo = recordCombo;
                CUnlock unlock = new CUnlock();
                unlock.UnlockType = CUnlock.eUnlockType.UNLOCK_HIGHCOMBO;
                unlock.Text = string.Format("{0:0,0}", RecordCombo);
                game.EndlessManager.AddUnlockUnlockedThisRun(unlock);
            }

            // The overall combo record is compared with its saved value on its own, apart from
            // recordCombo. A new best also updates the main menu and the social leaderboard.
            if (highRunCombo > game.SaveManager.Save.RecordOverallCombo)
            {
                game.SaveManager.Save.RecordOverallCombo = highRunCombo;
                game.MenuManager.menuFrontEnd.menuMain.UpdateOverallHighCombo(highRunCombo);
                game.RewardManager.ReportSocialLeaderboard(CRewardManager.eSocialLeaderboard.COMBO, highRunCombo);
            }

            if (distance > recordDistance)
            {
                recordDistance = distance;
                game.SaveManager.Save.RecordDistance = recordDistance;
                CUnlock unlock = new CUnlock();
                unlock.UnlockType = CUnlock.eUnlockType.UNLOCK_HIGHDISTANCE;
                unlock.Text = string.Format("{0:0,0}", recordDistance);
                game.EndlessManager.AddUnlockUnlockedThisRun(unlock);
            }
        }
    }

    void Update()
    {
        // Only slots holding an action are checked. Heal runs only once Time.time has passed the
        // slot's HealTime, and when Heal returns true the slot is freed for reuse.
        if (initialized && game.GameState == CGame.eGameState.GAME_PLAY)
        {
            for (int i = 0; i < healingTrickScores.Length; i++)
            {
                CTrickScore healingTrickScore = healingTrickScores[i];
                if (healingTrickScore.SkaterActionEnum != CSkaterActionManager.eSkaterAction.ACTION_NONE)
                {
                    if (Time.time > healingTrickScore.HealTime && healingTrickScore.Heal())
                    {
                        healingTrickScore.SkaterActionEnum = CSkaterActionManager.eSkaterAction.ACTION_NONE;
                    }
                }
            }
        }
    }

    public void ClearBalanceCounters()
    {
        numManuals = 0;
        numGrinds = 0;
    }

    /// <summary>
    /// This needs PostInitialize, for skaterXForm, and SetScoreSettings, for the trick slots, to
    /// have run first. Using the setters here also refreshes the HUD fields.
    /// </summary>
    public void ClearAll()
    {
        Score = 0;
        Multiplier = 1;
        BaseScore = 0;
        ClearBalanceCounters();

        careerEndPos = Vector3.negativeInfinity;
        previousSkaterPos = skaterXForm.position;
        previousGrabScoreTime = 0;

        // Endless mode counts distance up from zero. A career finish-line level counts down to the
        // last checkpoint, and every other case hides the distance display.
        if (game.GameMode == CGame.eGameMode.MODE_ENDLESS)
        {
            Distance = 0;
            actualDistance = 0;
            game.MenuManager.menuHud.ToggleDistance(true);
        }
        else if (game.CareerManager.currentCLevel != null)
        {
            if (game.CareerManager.CurrentSpot.LevelType == CCareerManager.eLevelType.FINISHLINE)
            {
                // On a finish-line level the distance counts down to the last checkpoint, and it starts
                // as the straight-line distance from the skater to that checkpoint.
                careerEndPos = game.CareerManager.currentCLevel.checkpoints[game.CareerManager.currentCLevel.checkpoints.Count - 1].gameObject.transform.position;
                actualDistance = Vector3.Distance(game.skater.xForm.position, careerEndPos);
                // The value is truncated, so 123.8 shows as 123.
                Distance = (int) (float) actualDistance;
                game.MenuManager.menuHud.ToggleDistance(true);
            }
            else
            {
                game.MenuManager.menuHud.ToggleDistance(false);
            }
        }
        else
        {
            game.MenuManager.menuHud.ToggleDistance(false);
        }

        clearActiveTrick();
        TrickLog = string.Empty;

        // Emptying every slot means repeats from the previous attempt no longer lower trick
        // scores.
        for (int i = 0; i < healingTrickScores.Length; i++)
        {
            healingTrickScores[i].SkaterActionEnum = CSkaterActionManager.eSkaterAction.ACTION_NONE;
        }

        hud.ClearHudActions();
    }

    public void UpdateDistance(float xPos)
    {
        if (game.GameMode == CGame.eGameMode.MODE_ENDLESS)
        {
            // In endless mode the distance is the furthest x reached, so moving back never lowers
            // it. For example, xPos 10.6 and then 9 keeps 10.
            if (xPos > actualDistance)
            {
                actualDistance = xPos;
                if ((int) ((float)actualDistance) != distance)
                {
                    Distance = (int) (float) actualDistance;
                }
            }
        }
        else if (game.GameMode == CGame.eGameMode.MODE_CAREER)
        {
            if (careerEndPos != Vector3.negativeInfinity)
            {
                // Here only the x gap to the end position is used, whereas ClearAll started from
                // the full straight-line distance.
                actualDistance = careerEndPos.x - xPos;
                if ((int) ((float) actualDistance) != distance)
                {
                    Distance = (int) (float) actualDistance;
                }
            }
        }
    }

    public void AddTrick(CSkaterAction skaterAction)
    {
        bool isSpin = game.SkaterActionManager.IsSpin(skaterAction.SkaterActionEnum);
        // A chain is empty when activeTrick is blank. Its first non-spin trick applies the start
        // multiplier once per run, later non-spin tricks add one, and spins never change the
        // multiplier. For example, with a start multiplier of 3 the first trick sets 3 and the
        // next sets 4. If a spin opens the chain, the next trick only increments.
        if (activeTrick.Length == 0)
        {
            if (!usedStartMultiplier && !isSpin)
            {
                Multiplier = startMultiplier;
                usedStartMultiplier = true;
            }
        }
        else if (!isSpin)
        {
            Multiplier++;
        }

        // This is not a rotation. It selects a name prefix: 1 gives "FS ", -1 gives "BS ", and 0
        // gives none. Only grinds and slides set it.
        int spin = 0;

        if (game.SkaterActionManager.IsFlipTrick(skaterAction.SkaterActionEnum))
        {
            if (game.CareerManager.InTraining)
            {
                game.MenuManager.menuHud.menuHudTraining.TrackAction(CMenuHudTraining.eState.KICKFLIP_TRACKING);
            }

            game.RewardManager.IncrementAchievement(CAchievement.eType.FLIPTRICKS);
        }
        else if (game.SkaterActionManager.IsManualTrick(skaterAction.SkaterActionEnum))
        {
            if (game.CareerManager.InTraining)
            {
                game.MenuManager.menuHud.menuHudTraining.TrackAction(CMenuHudTraining.eState.MANUAL_TRACKING);
            }

            numManuals++;
            // The distance marker is reset so that IncrementTrick measures per-unit scoring from
            // the start of this manual.
            previousSkaterPos = skaterXForm.position;

            if (skaterAction.SkaterActionEnum == CSkaterActionManager.eSkaterAction.ACTION_MANUAL)
                game.RewardManager.IncrementAchievement(CAchievement.eType.MANUALS);
            else
                game.RewardManager.IncrementAchievement(CAchievement.eType.NOSEMANUALS);
        }
        else if (skaterAction.SkaterActionEnum >= CSkaterActionManager.eSkaterAction.ACTION_GRIND &&
            skaterAction.SkaterActionEnum <= CSkaterActionManager.eSkaterAction.ACTION_QUICKBWSLIDEEXIT)
        {
            if (game.CareerManager.InTraining)
            {
                game.MenuManager.menuHud.menuHudTraining.TrackAction(CMenuHudTraining.eState.GRIND_TRACKING);
            }

            numGrinds++;
            if (game.skater.IsFrontside())
                spin = 1;
            else
                spin = -1;

            previousSkaterPos = skaterXForm.position;

            if (skaterAction.SkaterActionEnum < CSkaterActionManager.eSkaterAction.ACTION_SLIDE)
                game.RewardManager.IncrementAchievement(CAchievement.eType.GRINDS);
            else
                game.RewardManager.IncrementAchievement(CAchievement.eType.SLIDES);
        }
        else if (game.SkaterActionManager.IsFlip(skaterAction.SkaterActionEnum))
        {
            game.RewardManager.IncrementAchievement(CAchievement.eType.FLIPS);
        }
        else if (game.SkaterActionManager.IsRoll(skaterAction.SkaterActionEnum))
        {
            game.RewardManager.IncrementAchievement(CAchievement.eType.ROLLS);
        }
        else if (game.SkaterActionManager.IsGrabTrick(skaterAction.SkaterActionEnum))
        {
            // The grab timer restarts, so the first timed grab award comes a full grabScoreDelay
            // later.
            previousGrabScoreTime = 0;
            game.RewardManager.IncrementAchievement(CAchievement.eType.GRABS);
        }

        if (spin == 0)
        {
            ActiveTrick = skaterAction.DisplayName;
        }
        else
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(spin > 0 ? "FS " : "BS ");
            sb.Append(skaterAction.DisplayName);
            ActiveTrick = sb.ToString();
        }

        // Air and ground versions of a trick share one slot, so repeating either one counts
        // against both.
        CSkaterActionManager.eSkaterAction key = game.SkaterActionManager.GetNonAirVariant(skaterAction.SkaterActionEnum);

        int index = -1;
        // The first empty slot is remembered, but a slot already holding the same key wins and
        // stops the search. For example, if slot 2 is empty and slot 7 holds the key, slot 7 is
        // used.
        for (int i = 0; i < healingTrickScores.Length; i++)
        {
            if (index == -1 && healingTrickScores[i].SkaterActionEnum == CSkaterActionManager.eSkaterAction.ACTION_NONE)
            {
                index = i;
            }

            if (healingTrickScores[i].SkaterActionEnum == key)
            {
                index = i;
                break;
            }
        }

        if (index == -1) 
        {
            // When all slots hold other tricks, the slot with the lowest HealthIndex value is
            // taken over. Because the test uses <=, ties go to the later slot.
            int highestHealth = (int) CTrickScore.eHealthState.STATE_PROGENY;
            for (int i = 0; i < healingTrickScores.Length; i++)
            {
                if ((int)healingTrickScores[i].HealthIndex <= highestHealth)
                {
                    highestHealth = (int)healingTrickScores[i].HealthIndex;
                    index = i;
                }
            }
        }

        CTrickScore trickScore = healingTrickScores[index];

        // A trick new to the slot starts fresh with Reset, while a repeat calls Degrade. The
        // resulting HealthIndex then selects the factor below.
        if (trickScore.SkaterActionEnum != key)
        {
            trickScore.SkaterActionEnum = key;
            trickScore.Reset();
        }
        else
        {
            trickScore.Degrade();
        }

        // For example, a trick Score of 100 with a buff of 1.5 and a health factor of 0.5 gives
        // 75. Math.Max below guarantees at least one point per trick.
        float totalScore = skaterAction.Score * (float)scoreBuffMultiplier * (float)healthFactors[(int)trickScore.HealthIndex];

        BaseScore += Math.Max(1, (int)totalScore);
        game.GoalManager.OnTrick(skaterAction);
    }

    public void IncrementTrick(CSkaterAction action)
    {
        // Grab time grows by Time.deltaTime, so it only advances on frames where this method is
        // called.
        bool isGrab = game.SkaterActionManager.IsGrabTrick(action.SkaterActionEnum);

        if (isGrab)
        {
            previousGrabScoreTime += Time.deltaTime;
        }

        // A grab scores once its built-up time passes grabScoreDelay. Any other action scores once
        // the skater is more than one unit from the last scored position, since the squared
        // distance exceeds 1. Both markers restart after each award.
        if ((isGrab && previousGrabScoreTime > grabScoreDelay) ||
            (!isGrab && (previousSkaterPos - skaterXForm.position).sqrMagnitude > 1.0f))
        {
            previousGrabScoreTime = 0;
            previousSkaterPos = skaterXForm.position;

            int index = -1;
            float healthFactor = 1.0f;
            CSkaterActionManager.eSkaterAction key = action.SkaterActionEnum;
            // The grab key is mapped through GetGrab before the lookup. This loop only searches
            // and never claims a slot, so an untracked action keeps a health factor of 1.
            if (isGrab)
            {
                key = game.SkaterActionManager.GetGrab(key);
            }
            for (int i = 0; i < healingTrickScores.Length; i++)
            {
                if (healingTrickScores[i].SkaterActionEnum == key)
                {
                    index = i;
                    break;
                }
            }

            if (index != -1)
            {
                healthFactor = (float)healthFactors[(int)healingTrickScores[index].HealthIndex];
            }

            float score = isGrab ? grabScorePerDelay : grindSlideScorePerMeter;

            float upgradeFactor = 1.0f;
            if (action.UpgradePurchasedIndex != -1)
            {
                upgradeFactor = game.SkaterActionManager.GetUpgradeScoreFactor(key, action.UpgradePurchasedIndex);
            }

            // For example, grindSlideScorePerMeter 10 with an upgrade factor of 1.2, a buff of 1
            // and a health factor of 0.5 gives 6 points.
            score = score * upgradeFactor * (float)scoreBuffMultiplier * healthFactor;

            BaseScore += Math.Max(1, (int)score);
        }
    }

    public void AddGap(string gapName, int gapScore, bool isInteraction)
    {
        // Only real gaps, not interactions, are reported to the reward manager.
        if (!isInteraction)
        {
            game.RewardManager.GotGap(gapName);
        }

        // This test happens before the multiplier changes below, and it needs the multiplier to be
        // at its reset value of 1, as ClearAll and Land leave it.
        bool wasAirborne = baseScore == 0 && multiplier <= 1 && (game.skater.SkaterState == CSkater.eSkaterState.SKATER_ROLLING ||
            game.skater.SkaterState == CSkater.eSkaterState.SKATER_CROUCHED);

        // These are the same multiplier rules as AddTrick, except that there is no spin exception.
        if (activeTrick.Length == 0)
        {
            if (!usedStartMultiplier)
            {
                Multiplier = startMultiplier;
                usedStartMultiplier = true;
            }
        }
        else
        {
            Multiplier++;
        }

        // The gap score is scaled by the average trick upgrade and rounded to a multiple of 50.
        // For example, 230 × 1.1 gives 253, which rounds to 250.
        int adjustedGapScore = round((int)(gapScore * game.SkaterActionManager.AverageTrickUpgrade), 50);

        StringBuilder sb = new StringBuilder();
        if (isInteraction)
        {
            sb.Append(game.SkaterActionManager.InteractionTextColor);
        }
        else
        {
            sb.Append(game.SkaterActionManager.GapTextColor);
        }
        // The name sits between the gap or interaction colour prefix and a white colour tag.
        sb.Append(gapName);
        sb.Append("<#FFFFFF>");
        ActiveTrick = sb.ToString();

        // The popup only appears while the gameplay panel is active, but the points below are
        // added either way.
        if (game.MenuManager.menuHud.GameplayPanel.activeInHierarchy)
        {
            CMenuHudAction action = hud.GetHudAction();
            action.GapSmashText.text = activeTrick;
            action.GapSmash.SetActive(true);
            action.Play();
        }

        // Gap points are scaled by the buff but not by any trick slot's health factor.
        BaseScore += (int) (adjustedGapScore * (float) scoreBuffMultiplier);
        // When wasAirborne is true, the gap is banked at once, so a gap scored with no combo open
        // lands on its own.
        if (wasAirborne)
        {
            Land();
        }
    }

    public void Land()
    {
        // The combo value is baseScore times multiplier. For example, 400 at multiplier 5 banks
        // 2000.
        int newScore = baseScore * multiplier;

        if (newScore > 0)
        {
            StringBuilder sb = new StringBuilder();
            CFxManager.eSkaterEffect skaterEffect = CFxManager.eSkaterEffect.NONE;
            CSoundManager.eSoundEvent soundEvent = CSoundManager.eSoundEvent.NONE;

            // Grades depend on the multiplier: 1 shows the trick name, 2 to 13 plain, 14 to 23
            // "Good", 24 to 98 "Great", and 99 or more "Epic". For example, multiplier 20 shows
            // "Good 20x Combo!".
            if (multiplier == 1)
            {
                sb.Append(activeTrick);
                soundEvent = CSoundManager.eSoundEvent.LANDCOMBO01;
            }
            else if (multiplier < 14)
            {
                sb.Append(multiplier);
                sb.Append("x Combo!");
                skaterEffect = CFxManager.eSkaterEffect.LAND_COMBO;
                soundEvent = CSoundManager.eSoundEvent.LANDCOMBO02;
            }
            else if (multiplier < 24)
            {
                sb.Append("Good ");
                sb.Append(multiplier);
                sb.Append("x Combo!");
                skaterEffect = CFxManager.eSkaterEffect.LAND_COMBO;
                soundEvent = CSoundManager.eSoundEvent.LANDCOMBO03;
            }
            else if (multiplier < 99)
            {
                sb.Append("Great ");
                sb.Append(multiplier);
                sb.Append("x Combo!");
                skaterEffect = CFxManager.eSkaterEffect.LAND_BIGCOMBO;
                soundEvent = CSoundManager.eSoundEvent.LANDCOMBO04;
            }
            else
            {
                sb.Append("Epic ");
                sb.Append(multiplier);
                sb.Append("x Combo!");
                skaterEffect = CFxManager.eSkaterEffect.LAND_BIGCOMBO;
                soundEvent = CSoundManager.eSoundEvent.LANDCOMBO05;
            }

            if (game.MenuManager.menuHud.GameplayPanel.activeInHierarchy)
            {
                CMenuHudAction action = hud.GetHudAction();
                action.LandedScoreText.text = string.Format("{0:0,0}", newScore);
                action.LandedGradeText.text = sb.ToString();
                action.Landed.SetActive(true);
                action.Play();
            }

            if (skaterEffect != CFxManager.eSkaterEffect.NONE)
                game.FxManager.DoSkaterEffect(skaterEffect);

            if (soundEvent != CSoundManager.eSoundEvent.NONE)
                game.SoundManager.SoundEvent(soundEvent);

            if (newScore > highRunCombo)
            {
                highRunCombo = newScore;
            }
        }

        // Even a zero combo passes through here, so the reset below always runs. The Score setter
        // refreshes the header.
        Score += newScore;

        Multiplier = 1;
        BaseScore = 0;
        ClearBalanceCounters();
        clearActiveTrick();
        TrickLog = string.Empty;

        // GoalManager receives both the combo just banked and the new total score.
        game.GoalManager.OnEndCombo(newScore, score);

        if (game.GameMode == CGame.eGameMode.MODE_CAREER)
        {
            // Once career time has ended, running out of time is triggered only after a landing,
            // unless the skater reached the finish, so the last combo is banked first.
            if (game.TimeEnded)
            {
                if (game.skater.SkaterState != CSkater.eSkaterState.SKATER_FINISH)
                {
                    game.OutOfTime();
                }
            }
        }
    }

    /// <summary>
    /// This rounds half up to the nearest multiple. Requiring a positive multiple of 10 makes 5 *
    /// nearest / 10 exactly half of nearest. For example, 275 with a step of 50 gives (275 + 25) /
    /// 50 = 6, which returns 300.
    /// </summary>
    int round(int i, int nearest)
    {
        if (nearest <= 0 || nearest % 10 != 0)
        {
            throw new ArgumentOutOfRangeException("nearest", "Must round to a positive multiple of 10");
        }
        return ((i + 5 * nearest / 10) / nearest) * nearest;
    }
}
