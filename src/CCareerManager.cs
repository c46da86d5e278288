/*
 * Loads the career structure of cities and spots from the career XML, merges it with the save
 * file, and then drives the career state of each run: unlocking by checks, goal tiers, crate
 * rewards, record scores and loading the current spot's level. Initialize must run first to create
 * the lists. PostInitialize then reads the XML through loadProgression and replays
 * UpdateProgression without logging. Each run calls OnBeginRun, which clears the unlock log, and
 * OnEndRun, which saves completed goals, reruns UpdateProgression with logging on and sorts the
 * logged unlocks into a queue that GetNextUnlockUnlockedThisRun hands out. Cities and the
 * GoalManager's CareerGoals share the same city and spot indexes, and UpdateProgression relies on
 * that.
 */
using UnityEngine;
using System.Collections.Generic;
using System; // convert
using System.Xml; // For Xml.File
using System.Xml.Linq; // XML Linq
using System.Globalization;
using CodeStage.AntiCheat.ObscuredTypes;

#region CCareerManager
public class CCareerManager : MonoBehaviour
{
  #region Testing
  [HideInInspector]
  public CEndlessPiece TestPiece;
  [HideInInspector]
  public CLevel TestLevel;

  /// <summary>
  /// The test hooks only count inside the editor; in a player build this returns false even when
  /// TestPiece or TestLevel is assigned.
  /// </summary>
  public bool IsTesting()
  {
    if (Application.isEditor)
    {
      return (TestPiece != null || TestLevel != null);
    }

    return false;
  }
  #endregion

  [HideInInspector]
  public List<CCity> Cities;
  [HideInInspector]
  public ObscuredInt CurrentCityIndex;
  [HideInInspector]
  public ObscuredInt CurrentSpotIndex;
  /// <summary>
  /// Indexes Cities with no bounds check, so CurrentCityIndex and CurrentSpotIndex must point at a
  /// loaded city and spot. Placeholder spots skipped during loading take no index.
  /// </summary>
  public CSpot CurrentSpot { get { return Cities[(int)CurrentCityIndex].Spots[(int)CurrentSpotIndex]; } }
  public CCity CurrentCity { get { return Cities[(int)CurrentCityIndex]; } }
  /// <summary>
  /// Training is career mode at city 0, spot 0. Advanced training is city 0, spot 1, but only while
  /// that spot's goal tier is still 0, meaning fewer than 3 of its goals are completed.
  /// </summary>
  public ObscuredBool InTraining { get { return game.GameMode == CGame.eGameMode.MODE_CAREER && CurrentCityIndex == 0 && CurrentSpotIndex == 0; } }
  public ObscuredBool InAdvancedTraining { get { return game.GameMode == CGame.eGameMode.MODE_CAREER && CurrentCityIndex == 0 && CurrentSpotIndex == 1 && CurrentSpot.GoalTier == 0; } }
  /// <summary>
  /// Best score and combo across all loaded spots. PostInitialize sets them to -1 so that loading
  /// raises them to the highest saved spot record, and UpdateSpotRecords raises them further.
  /// </summary>
  ObscuredInt recordScore;
  ObscuredInt recordCombo;
  public ObscuredInt RecordScore { get { return recordScore; } }
  public ObscuredInt RecordCombo { get { return recordCombo; } }
  ObscuredInt finalTrainingSpotIndex = 0;
  public ObscuredInt FinalTrainingSpotIndex { get { return finalTrainingSpotIndex; } }
  /// <summary>
  /// Set by UpdateProgression to the first locked spot that the remaining checks cannot pay for.
  /// Left unchanged when every spot is already unlocked or affordable.
  /// </summary>
  public ObscuredInt NextSpotCityIndex = 0;
  public ObscuredInt NextSpotIndex = 0;
  public ObscuredInt NumCities { get { return numCities; } }
  public ObscuredBool HitFinishLine { get { return hitFinishLine; } }

  CGame game;
  GameObject currentLevel;
  [HideInInspector]
  public CLevel currentCLevel;
  /// <summary>
  /// Time added back to the run's clock by OnContinue, read from the career settings.
  /// </summary>
  ObscuredFloat drinkRestoreTime;
  ObscuredInt numCities;
  ObscuredBool hitFinishLine;
  /// <summary>
  /// The unlock log has two stages. AddUnlockUnlockedThisRun appends to the list during a run, and
  /// OnEndRun moves everything into the queue ordered by unlock type.
  /// </summary>
  Queue<CUnlock> sortedUnlocksUnlockedThisRun;
  List<CUnlock> unlocksUnlockedThisRun;
  public List<CTriggerPickup> LevelStokens;

  /// <summary>
  /// Number of epic crates given per goal-tier milestone: the streets amount for cities 0 and 1,
  /// subways for city 2 and rooftops for city 3.
  /// </summary>
  ObscuredInt streetsCrateReward;
  ObscuredInt subwaysCrateReward;
  ObscuredInt rooftopsCrateReward;

  /// <summary>
  /// Returns null once the queue is empty. The queue is only created in OnEndRun, so this method
  /// and HasUnlocksUnlockedThisRun need OnEndRun to have run at least once.
  /// </summary>
  public CUnlock GetNextUnlockUnlockedThisRun()
  {
    return (sortedUnlocksUnlockedThisRun.Count > 0) ? sortedUnlocksUnlockedThisRun.Dequeue() : null;
  }

  public bool HasUnlocksUnlockedThisRun()
  {
    return sortedUnlocksUnlockedThisRun.Count > 0;
  }

  /// <summary>
  /// A crate for a beaten goal tier displaces at most one UNLOCK_BEATCAREERGOALS entry that is
  /// already logged. Every other unlock is appended with no duplicate check. For example, a log
  /// holding a BEATCAREERGOALS unlock and a high score that then receives a tier crate ends up with
  /// the high score and the crate.
  /// </summary>
  public void AddUnlockUnlockedThisRun(CUnlock unlock)
  {
    // SHOULD THIS ACTUALLY BE A UNIQUE TYPE (ALWAYS JUST REPLACE WITH FORCE OR IF PURCHASED)
    if (unlock.UnlockType == CUnlock.eUnlockType.UNLOCK_BEATCAREERGOALTIER)
    {
      // DON'T ADD BEAT-CAREER CRATE IF BEAT CARREER UNLOCK CRATE IS IN THERE
      for(int i = 0; i < unlocksUnlockedThisRun.Count; ++i)
      {
        if (unlocksUnlockedThisRun[i].UnlockType == CUnlock.eUnlockType.UNLOCK_BEATCAREERGOALS)
        {
          // Breaking right after RemoveAt keeps the loop index valid and removes only the first
          // match.
          unlocksUnlockedThisRun.RemoveAt(i);
          break;
        }
      }
    }

    unlocksUnlockedThisRun.Add(unlock);
  }

  /// <summary>
  /// Reuses the list when it exists and creates it on first use. OnBeginRun relies on this before
  /// any unlock is added.
  /// </summary>
  public void ResetUnlocksUnlockedThisRun()
  {
    if (unlocksUnlockedThisRun == null)
      unlocksUnlockedThisRun = new List<CUnlock>();
    else
      unlocksUnlockedThisRun.Clear();
  }

  /// <summary>
  /// Resets only references and indexes. The career data is not read until PostInitialize, so
  /// Cities stays empty between the two calls.
  /// </summary>
  public void Initialize(CGame _game)
  {
    PostInitialized = false;
    game = _game;
    currentLevel = null;
    currentCLevel = null;
    Cities = new List<CCity>();
    CurrentCityIndex = 0;
    CurrentSpotIndex = 0;
    LevelStokens = new List<CTriggerPickup>();
  }

  /// <summary>
  /// Editor context menu entry that reads the career XML and progression again without restarting.
  /// </summary>
  [ContextMenu("Reload Career")]
  private void ReloadCareer()
  {
    PostInitialize();
  }

  /// <summary>
  /// Records start at -1 so that any saved spot record, even 0, replaces them during
  /// loadProgression. UpdateProgression runs with logging off, so unlocks the save has already
  /// earned are applied to spots without being announced.
  /// </summary>
  public void PostInitialize()
  {
    recordScore = -1;
    recordCombo = -1;
    loadProgression();
    UpdateProgression(false);
    PostInitialized = true;
  }

  [HideInInspector]
  public bool PostInitialized;
  /// <summary>
  /// Pedestrians are cleared before being randomized so each run starts with a new set, and the
  /// LevelStokens list is emptied for the new level.
  /// </summary>
  public void OnBeginRun()
  {
    hitFinishLine = false;
    ResetUnlocksUnlockedThisRun();
    game.CasManager.ClearPedestrians();
    game.CasManager.RandomizePedestrians();
    LevelStokens.Clear();
  }

  /// <summary>
  /// Percentage of career goals checked, truncated toward zero. For example, 14 checks out of 45
  /// goals gives 14 / 45 * 100 = 31.1, returned as 31. Dividing as floats keeps the quotient from
  /// being truncated to 0 before it is scaled.
  /// </summary>
  public int GetCareerProgression()
  {
    float checks = game.SaveManager.Save.TotalCareerChecks;
    float checksNeeded = game.GoalManager.GetNumCareerGoals();
    return (int)(checks / checksNeeded * 100);
  }

  /// <summary>
  /// Uses the same spot test as InAdvancedTraining but skips the career-mode check. While the
  /// spot's tier is still 0, it marks nosegrind as both unlocked and purchased.
  /// </summary>
  public void CheckTrainingUnlock()
  {
    // gives you nosegrind after doing advanced training
    if (CurrentCityIndex == 0 && CurrentSpotIndex == 1 && CurrentSpot.GoalTier == 0)
    {
      CSkaterAction action = game.SkaterActionManager.GetAction(CSkaterActionManager.eSkaterAction.ACTION_NOSEGRIND);
      action.SetUnlocked(true);
      action.SetPurchased(true);
    }
  }

  /// <summary>
  /// Only finish-line spots end at a checkpoint. When the level's final checkpoint is reached
  /// there, hitFinishLine is set and the skater enters the finish state, and the checkpoint is not
  /// passed to the level. Session spots and all other checkpoints go to the level. Nothing happens
  /// when no level is loaded.
  /// </summary>
  public void OnEnterCheckpoint(CCheckpoint checkpoint)
  {
    if (currentCLevel != null)
    {
      if (CurrentSpot.LevelType == CCareerManager.eLevelType.FINISHLINE && currentCLevel.IsFinalCheckpoint(checkpoint))
      {
        hitFinishLine = true;
        game.skater.SetState(CSkater.eSkaterState.SKATER_FINISH);
      }
      else
        currentCLevel.OnEnterCheckpoint(checkpoint);
    }
  }

  /// <summary>
  /// Each trigger divides two vertically adjacent layers, and the skater's vertical direction
  /// decides the crossing. Moving down (negative) from the upper layer enters the lower one, and
  /// moving up (positive) from the lower layer enters the upper one. Any other case, such as being
  /// on a layer the trigger does not border, keeps the current layer. Ambience and the header
  /// location are refreshed even when the layer is unchanged.
  /// </summary>
  public void SwitchLayer(CTriggerLayerTransition layerTransitionTrigger)
  {
    CEndlessManager.eLayer newLayer = game.EndlessManager.CurrentLayer;
    switch (layerTransitionTrigger.layerDivision)
    {
      case CTriggerLayerTransition.eLayerTransition.SPACE_CLOUDS:
        if (newLayer == CEndlessManager.eLayer.SPACE && game.skater.VerticalDirection < 0)
          newLayer = CEndlessManager.eLayer.CLOUDS;
        else if (newLayer == CEndlessManager.eLayer.CLOUDS && game.skater.VerticalDirection > 0)
          newLayer = CEndlessManager.eLayer.SPACE;
        break;
      case CTriggerLayerTransition.eLayerTransition.CLOUDS_ROOFTOPS:
        if (newLayer == CEndlessManager.eLayer.CLOUDS && game.skater.VerticalDirection < 0)
          newLayer = CEndlessManager.eLayer.ROOFTOPS;
        else if (newLayer == CEndlessManager.eLayer.ROOFTOPS && game.skater.VerticalDirection > 0)
          newLayer = CEndlessManager.eLayer.CLOUDS;
        break;
      case CTriggerLayerTransition.eLayerTransition.ROOFTOPS_STREETS:
        if (newLayer == CEndlessManager.eLayer.ROOFTOPS && game.skater.VerticalDirection < 0)
          newLayer = CEndlessManager.eLayer.STREETS;
        else if (newLayer == CEndlessManager.eLayer.STREETS && game.skater.VerticalDirection > 0)
          newLayer = CEndlessManager.eLayer.ROOFTOPS;
        break;
      case CTriggerLayerTransition.eLayerTransition.STREETS_SUBWAYS:
        if (newLayer == CEndlessManager.eLayer.STREETS && game.skater.VerticalDirection < 0)
          newLayer = CEndlessManager.eLayer.SUBWAYS;
        else if (newLayer == CEndlessManager.eLayer.SUBWAYS && game.skater.VerticalDirection > 0)
          newLayer = CEndlessManager.eLayer.STREETS;
        break;
      case CTriggerLayerTransition.eLayerTransition.SUBWAYS_MINES:
        if (newLayer == CEndlessManager.eLayer.SUBWAYS && game.skater.VerticalDirection < 0)
          newLayer = CEndlessManager.eLayer.MINES;
        else if (newLayer == CEndlessManager.eLayer.MINES && game.skater.VerticalDirection > 0)
          newLayer = CEndlessManager.eLayer.SUBWAYS;
        break;
    }

    game.AmbienceManager.SetLayer(newLayer);
    game.MenuManager.menuHeader.UpdateLocation();
  }

  /// <summary>
  /// Adds the configured restore time to the remaining clock and shows the added amount on the HUD.
  /// </summary>
  public void OnContinue()
  {
    game.SetTimeRemaining(game.TimeRemaining + drinkRestoreTime);
    game.MenuManager.menuHud.TimeAdded(drinkRestoreTime);
  }

  public void OnLastSessionGoal()
  {
    game.SetTimeRemaining(0f);
  }

  /// <summary>
  /// Pedestrians stay in place when the run ended into a rewards, drink or ad continue, so the
  /// resumed run keeps them. Any other ending clears them.
  /// </summary>
  public void OnEndRun()
  {
    if (game.ContinueContext != CGame.eContinueContext.GETREWARDS &&
        game.ContinueContext != CGame.eContinueContext.DRINK &&
        game.ContinueContext != CGame.eContinueContext.AD)
      game.CasManager.ClearPedestrians();

    // Goals completed this run are written into the current spot's save entry before
    // UpdateProgression runs with logging on, so newly unlocked spots, beaten spots, tiers and
    // crates are announced. A run with no completed goals skips progression entirely.
    for (int i = 0; i < game.GoalManager.GoalIndexesCompletedThisRun.Count; ++i)
      CurrentSpot.SaveSpot.Goals[game.GoalManager.GoalIndexesCompletedThisRun[i]] = true;

    if (game.GoalManager.GoalIndexesCompletedThisRun.Count > 0)
      UpdateProgression(true);

    // sort unlocks logged into unlocked queue
    int uuType = -1;
    // A new queue replaces any unlocks left undelivered from the previous run.
    sortedUnlocksUnlockedThisRun = new Queue<CUnlock>();
    // uuType steps upward through unlock type values from 0, and each pass moves every logged
    // unlock of that type, so the queue comes out ordered by enum value. For example, a log of [A
    // type 3, B type 1, C type 3] yields B, then C, then A.
    while (unlocksUnlockedThisRun.Count != 0)
    {
      uuType++;

      // Gives up after values 0 to 29 have been tried. Unlocks with a higher type value stay in
      // the list without being queued until the next reset.
      if (uuType == 30)
      {
        Debug.Log("Career unlocksUnlockedThisRun has unknown unlock types in it");
        break;
      }

      // Scanning backwards keeps RemoveAt from skipping the next entry. It also makes the
      // later-logged unlocks of one type come out first.
      for(int i = unlocksUnlockedThisRun.Count-1; i >= 0; --i)
      {
        if ((int)unlocksUnlockedThisRun[i].UnlockType == uuType)
        {
          sortedUnlocksUnlockedThisRun.Enqueue(unlocksUnlockedThisRun[i]);
          unlocksUnlockedThisRun.RemoveAt(i);
        }
      }
    }
  }

  /// <summary>
  /// Builds Cities and the GoalManager's CareerGoals side by side, one CCityGoals per city and one
  /// CSpotGoals per spot, so index [i][x] refers to the same spot in both. Spot state comes from
  /// the save when it holds data. Otherwise fresh save entries are created under each spot's level
  /// name, and Dictionary.Add then requires those names to be unique.
  /// </summary>
  private void loadProgression()
  {
    Cities.Clear();
    int currentCityIndexRunning = 0;
    int currentSpotIndexRunning = 0;

    // Rebuilt on every load, so it only holds rewards recorded by the spot loop below.
    PurchasedSpotRewards = new Dictionary<string, bool>();
    // Load career data XML
    XmlReader xmlReader = game.XmlManager.GetXmlReader(CXmlManager.eFile.Career);
    XDocument xdoc = XDocument.Load(xmlReader);
    XElement root = xdoc.Element("career");

    // settings
    XElement settings = root.Element("settings");
    numCities = Convert.ToInt32(settings.Attribute("numCities").Value);
    // Floats are parsed with the invariant culture, so a value such as "2.5" reads the same on
    // every device locale. A missing attribute makes .Value throw.
    drinkRestoreTime = (float)Convert.ToDouble(settings.Attribute("drinkRestoreTime").Value, CultureInfo.InvariantCulture);
    streetsCrateReward = Convert.ToInt32(settings.Attribute("streetsCrateReward").Value);
    subwaysCrateReward = Convert.ToInt32(settings.Attribute("subwaysCrateReward").Value);
    rooftopsCrateReward = Convert.ToInt32(settings.Attribute("rooftopsCrateReward").Value);

    // load cities
    XElement currentCityElement;
    XElement currentSpotElement;
    IEnumerator<XElement> cityEle = root.Element("cities").Elements().GetEnumerator();
    // City elements beyond numCities are ignored. numCities also bounds the loops in
    // UpdateProgression, which index Cities directly.
    while(cityEle.MoveNext())
    {
      // stop loading cities if we've made it to the cities we're not using
      if (Cities.Count == (int)numCities)
        break;

      // set to this city
      currentCityElement = cityEle.Current;
      // Spot indexes restart at 0 in each city.
      currentSpotIndexRunning = 0;

      CCity city = new CCity();
      CCityGoals cityGoals = new CCityGoals();

      city.DisplayName = currentCityElement.Attribute("displayName").Value;
      city.Index = currentCityIndexRunning;
      // A city starts locked and becomes unlocked below as soon as any of its spots is unlocked in
      // the save.
      city.Unlocked = false;

      // load spots
      currentCityElement = currentCityElement.Element("spots");
      IEnumerator<XElement> spotEle = currentCityElement.Elements().GetEnumerator();
      while(spotEle.MoveNext())
      {
        currentSpotElement = spotEle.Current;

        // Spots whose display name contains "place holder", in any letter case, are dropped before
        // they take an index, so spot indexes count only real spots.
        string _displayName = currentSpotElement.Attribute("displayName").Value;
        // skip '# PLACE HOLDER #'
        if (_displayName.ToLower().Contains("place holder"))
          continue;

        int currentUnlockIndexRunning = 0;
        int currentGoalIndexRunning = 0;

        CSpot spot = new CSpot();
        spot.Index = currentSpotIndexRunning;
        spot.LevelName = currentSpotElement.Attribute("levelName").Value;
        spot.DisplayName = _displayName;
        spot.UnlockCost = Convert.ToInt32(currentSpotElement.Attribute("unlock_cost").Value);
        spot.PurchaseCost = Convert.ToInt32(currentSpotElement.Attribute("purchase_cost").Value);
        spot.GoalSkipCost = Convert.ToInt32(currentSpotElement.Attribute("goalSkip_cost").Value);

        // default to finish line level type, then look for session specifier
        spot.LevelType = CCareerManager.eLevelType.FINISHLINE;
        // Only the presence of the attribute is checked, not its value. Any isSessionLevel
        // attribute makes the spot a session level.
        if (currentSpotElement.Attribute("isSessionLevel") != null)
          spot.LevelType = CCareerManager.eLevelType.SESSION;

        // Check if we're reading data or writing it
        if (game.SaveManager.DataState == CSaveManager.eDataState.IN_SAVEFILE)
        {
          // grab from save file
          spot.SaveSpot = game.SaveManager.Save.Spots[spot.LevelName];
          // The save lookup by level name throws KeyNotFoundException when the save has no entry
          // for this spot.
          spot.Unlocked = spot.SaveSpot.Unlocked;
          spot.Purchased = spot.SaveSpot.Purchased;
          spot.Beaten = spot.SaveSpot.Beaten;
          spot.RewardPurchased = spot.SaveSpot.RewardPurchased;
          spot.GoalTier = spot.SaveSpot.GoalTier;
        }
        else
        {
          // fresh save data
          spot.SaveSpot = new CSaveSpot();
          // In a fresh save only free spots start out purchased. Unlocked is left for
          // UpdateProgression to set.
          spot.Purchased = (spot.PurchaseCost == 0);
          game.SaveManager.Save.Spots.Add(spot.LevelName, spot.SaveSpot);
        }

        // figure out if this city is unlocked, course beaten, etc
        if (spot.Unlocked)
          city.Unlocked = true;

        // load spot goals and set info for goals
        CSpotGoals spotGoals = new CSpotGoals();

        // load time limits
        XElement countElement = currentSpotElement.Element("timeLimits");
        spotGoals.TimeLimit.Add((float)Convert.ToDouble(countElement.Attribute("time01").Value, CultureInfo.InvariantCulture));
        spotGoals.TimeLimit.Add((float)Convert.ToDouble(countElement.Attribute("time02").Value, CultureInfo.InvariantCulture));
        spotGoals.TimeLimit.Add((float)Convert.ToDouble(countElement.Attribute("time03").Value, CultureInfo.InvariantCulture));

        // One camera list per tier is created up front so that cameras tagged tier 1 to 3 land at
        // index 0 to 2. A tier outside 1 to 3 throws ArgumentOutOfRangeException.
        spot.TierCameras.Add(new List<CCareerCamera>());
        spot.TierCameras.Add(new List<CCareerCamera>());
        spot.TierCameras.Add(new List<CCareerCamera>());

        if ((currentSpotElement.Element("cameras") != null ))
        {
          IEnumerator<XElement> cameraElement = currentSpotElement.Element("cameras").Elements().GetEnumerator();
          while(cameraElement.MoveNext())
          {
            XElement e = cameraElement.Current;
            CCareerCamera cam = new CCareerCamera();
            cam.TransitionTime = (float)Convert.ToDouble(e.Attribute("transitionTime").Value, CultureInfo.InvariantCulture);
            cam.DelayTime = (float)Convert.ToDouble(e.Attribute("delayTime").Value, CultureInfo.InvariantCulture);
            cam.Text = e.Attribute("text").Value;
            // The position is read as three comma-separated numbers and the rotation as four
            // quaternion components, not Euler angles. Fewer parts throw IndexOutOfRangeException.
            string[] pos = e.Attribute("position").Value.Split(',');
            cam.Position = new Vector3((float)Convert.ToDouble(pos[0], CultureInfo.InvariantCulture),(float)Convert.ToDouble(pos[1], CultureInfo.InvariantCulture),(float)Convert.ToDouble(pos[2], CultureInfo.InvariantCulture));
            string[] rot = e.Attribute("rotation").Value.Split(',');
            cam.Rotation = new Quaternion((float)Convert.ToDouble(rot[0], CultureInfo.InvariantCulture),(float)Convert.ToDouble(rot[1], CultureInfo.InvariantCulture),(float)Convert.ToDouble(rot[2], CultureInfo.InvariantCulture),(float)Convert.ToDouble(rot[3], CultureInfo.InvariantCulture));

            // The 1-based tier attribute picks the list, so tier 2 goes into TierCameras[1].
            spot.TierCameras[Convert.ToInt32(e.Attribute("tier").Value)-1].Add(cam);

            // Easing is optional. An absent or unrecognized value leaves the camera's default
            // function in place.
            XAttribute easingAttr = e.Attribute("easing");
            if (easingAttr != null)
            {
              string easing = easingAttr.Value;
              if (easing.Equals("easeIn"))
                cam.Function = CCameraManager.efunction.F_EASEIN;
              else if (easing.Equals("easeOut"))
                cam.Function = CCameraManager.efunction.F_EASEOUT;
              else if(easing.Equals("linear"))
                cam.Function = CCameraManager.efunction.F_LINEAR;
            }
          }
          cameraElement.Dispose();
        }


        // load goals
        IEnumerator<XElement> en = currentSpotElement.Element("goals").Elements().GetEnumerator();
        while(en.MoveNext())
        {
          XElement currentGoalElement = en.Current;
          // A goal's index follows its XML order, and that index is used to read and write the
          // spot's saved Goals and PurchasedGoals lists.
          CGoal goal = game.GoalManager.MakeCareerGoal(currentGoalElement);

          // record index
          goal.Index = currentGoalIndexRunning;

          // priortize save data goals
          if (game.SaveManager.DataState == CSaveManager.eDataState.IN_SAVEFILE)
          {
            // check against save file
            goal.Completed = spot.SaveSpot.Goals[currentGoalIndexRunning];
            // LEGACY
            if (spot.SaveSpot.PurchasedGoals.Count <= currentGoalIndexRunning)
              spot.SaveSpot.PurchasedGoals.Add(false);
            // A save whose PurchasedGoals list is shorter than the goal count is padded with false
            // one goal index at a time, so this read stays in range.
            goal.Purchased = spot.SaveSpot.PurchasedGoals[currentGoalIndexRunning];
          }
          else
          {
            // otherwise initialize goal save data
            spot.SaveSpot.Goals.Add(false);
            spot.SaveSpot.PurchasedGoals.Add(false);
          }

          // add goal
          spotGoals.Goals.Add(goal);

          currentGoalIndexRunning++;
        }
        en.Dispose();

        // load unlock costs from unlocks node
        int unlocksCost = Convert.ToInt32(currentSpotElement.Element("unlocks").Attribute("purchase_cost").Value);

        // load unlocks
        IEnumerator<XElement> en2 = currentSpotElement.Element("unlocks").Elements().GetEnumerator();
        while (en2.MoveNext())
        {
          XElement currentUnlockElement = en2.Current;

          CUnlock unlock = new CUnlock();
          unlock.UnlockType = CUnlock.eUnlockType.UNLOCK_ENDLESSPIECE; // endless piece
          unlock.Id = currentUnlockElement.Attribute("id").Value;
          unlock.Text = currentUnlockElement.Attribute("text").Value;

          // Every unlock of a spot shares the purchase_cost set on the unlocks node. The tier
          // index below comes from a marker in the id: "X_T2_Y" contains "_T2_" and gets TierIndex
          // 1, and an id with no marker keeps CUnlock's default.
          unlock.Cost = unlocksCost;

          // set endless tier index based on the 'T' in the id
          if (unlock.Id.Contains("_T1_"))
            unlock.TierIndex = 0;
          else if (unlock.Id.Contains("_T2_"))
            unlock.TierIndex = 1;
          else if (unlock.Id.Contains("_T3_"))
            unlock.TierIndex = 2;

          spot.Unlocks.Add(unlock);

          currentUnlockIndexRunning++;
        }
        en2.Dispose();

        // record any purchased spot unlocks 
        // LEGACY - handles saves when buying spots didn't save as purchased
        if (spot.RewardPurchased && spot.Unlocks.Count > 0 && spot.Unlocks[0] != null)
          PurchasedSpotRewards.Add(spot.Unlocks[0].Id, true);

        // A spot with no unlocks, or with a goal count other than nine, only logs a warning, and
        // loading continues.
        if (spot.Unlocks.Count == 0)
        {
          Debug.Log("!!! " + city.DisplayName + ": " + spot.DisplayName + " has no unlocks");
        }

        if (spotGoals.Goals.Count != 9)
          Debug.Log("!!! " + city.DisplayName + ": " + spot.DisplayName + " doesn't have 9 goals: " + spotGoals.Goals.Count);

        // Called once the spot's goal list is complete.
        spotGoals.SetTiers();

        // record-keep scores
        if (game.SaveManager.DataState == CSaveManager.eDataState.IN_SAVEFILE)
        {
          // Records come from the save only when it holds data. A fresh spot keeps CSpot's default
          // record values.
          spot.HighScore = spot.SaveSpot.RecordScore;
          spot.HighCombo = spot.SaveSpot.RecordCombo;
        }

        // The career-wide records take the largest spot record. Because they start at -1, any
        // loaded value of 0 or more replaces them.
        if (spot.HighScore > recordScore)
          recordScore = spot.HighScore;

        if (spot.HighCombo > recordCombo)
          recordCombo = spot.HighCombo;

        // add spot
        city.Spots.Add(spot);
        cityGoals.SpotGoals.Add(spotGoals);

        currentSpotIndexRunning++;
      }
      spotEle.Dispose();

      // add city and city goals
      Cities.Add(city);
      // Added together with the city so that CareerGoals[i] matches Cities[i].
      game.GoalManager.CareerGoals.Add(cityGoals);

      currentCityIndexRunning++;
    }
    cityEle.Dispose();
    xmlReader.Close();
    game.XmlManager.DisposeTempDoc();
  }

  public enum eLevelType
  {
    FINISHLINE,
    SESSION
  }

  // returns true if the player has purchased a spot reward with this name
  public Dictionary<string, bool> PurchasedSpotRewards;

  // calculates progression levels based on checks gotten
  public void UpdateProgression(bool logUnlocked)
  {
    // Unspent career checks pay the unlock costs of locked spots in city order, then spot order.
    // The first locked spot the balance cannot cover becomes the next spot, and unlocking stops
    // for the rest of this call, even for cheaper spots after it. For example, 10 checks against
    // locked spots costing 4, 5 and 3 unlock the first two, leave 1 check and make the third the
    // next spot.
    int pts = game.SaveManager.Save.CareerChecks;
    int numSpots;
    CCity city;
    CSpot spot;
    bool nextSpot = false;

    for (int i = 0; i < numCities; ++i)
    {
      city = Cities[i];
      numSpots = city.Spots.Count;

      for (int x = 0; x < numSpots; ++x)
      {
        spot = city.Spots[x];

        // Spots that are already unlocked skip the payment step but still go through the beaten
        // check below.
        if (!spot.Unlocked && nextSpot == false)
        {
          // Somehow, instances of this being (pts < spot.PurchaseCost) have happened
          // BUT LEVELS NOT GETTING ADDED, SO I'M GOING TO ALTER THE LOGIC
          if (pts < spot.UnlockCost)
          {
            nextSpot = true;
            NextSpotCityIndex = i;
            NextSpotIndex = x;
          }
          else if (pts >= spot.UnlockCost)
          {
            pts -= spot.UnlockCost;

            if (logUnlocked)
            {
              // city unlocked
              if (!city.Unlocked && i != 1)
              {
                // A city notice is logged when the city's first spot is paid for, except in city
                // 1. LayerIndex comes from the endless manager's mapping of city to layer.
                CUnlock u = new CUnlock();
                u.UnlockType = CUnlock.eUnlockType.UNLOCK_ENDLESSLAYER;
                u.Text = city.DisplayName;
                u.LayerIndex = game.EndlessManager.LayerIndexForCityIndex(i);
                u.TierIndex = i; //LEGACY - layer index SHOULD BE USED
                AddUnlockUnlockedThisRun(u);
              }

              // spot unlocked
              if (!spot.Unlocked &&
                (i != 0 && !(i == 1 && x == 0)))
              {
                // Spot notices are skipped for every spot in city 0 and for the first spot of city
                // 1.
                CUnlock u = new CUnlock();
                u.UnlockType = CUnlock.eUnlockType.UNLOCK_CAREERSPOT;
                u.Text = spot.DisplayName;
                AddUnlockUnlockedThisRun(u);
              }
            }

            // Both the runtime spot and its save entry are flagged, so the unlock survives a
            // reload without the checks being spent again.
            city.Unlocked = true;
            spot.Unlocked = true;
            spot.SaveSpot.Unlocked = true;

            // unlocked spots are purchased if the buy price is zero
            if (spot.PurchaseCost == 0)
            {
              spot.Purchased = true;
              spot.SaveSpot.Purchased = true;
            }
          }
        }

        // record spot beaten
        int numGoals = 0;
        // A spot counts as beaten when every one of its goals is completed, and it is marked only
        // once. With logging on, the spot's unlocks are announced at that moment. A spot with zero
        // goals counts as beaten, because 0 equals 0.
        List<CGoal> gs = game.GoalManager.CareerGoals[i].SpotGoals[x].Goals;

        for (int goalIndex = 0; goalIndex < gs.Count; ++goalIndex)
          if (gs[goalIndex].Completed)
            numGoals++;

        if (numGoals == gs.Count && !spot.Beaten)
        {
          spot.Beaten = true;
          spot.SaveSpot.Beaten = true;

          if (logUnlocked)
            for (int unlockIndex = 0; unlockIndex < spot.Unlocks.Count; ++unlockIndex)
              AddUnlockUnlockedThisRun(spot.Unlocks[unlockIndex]);
        }

      }//per spot
    }//per city

    // Writes back only the checks left over after paying for new unlocks, so each check is spent
    // once.
    game.SaveManager.Save.CareerChecks = pts;
    // update view
    game.MenuManager.menuEntry.menuEntrySpot.UpdateCityTabChecks();

    // see if any more crates are being handed out at this point
    for (int i = 0; i < numCities; ++i)
    {
      // A second pass, run after the checks are settled, recomputes every spot's goal tier from
      // its completed goals.
      city = Cities[i];
      numSpots = city.Spots.Count;

      for (int x = 0; x < numSpots; ++x)
      {
        spot = city.Spots[x];

        // assess goal tier
        int numGoals = 0;
        List<CGoal> goals = game.GoalManager.CareerGoals[i].SpotGoals[x].Goals;

        for (int goalIndex = 0; goalIndex < goals.Count; ++goalIndex)
          if (goals[goalIndex].Completed)
            numGoals++;

        // The tier is 0 for 0 to 2 completed goals, 1 for 3 to 5 and 2 for 6 or more. For example,
        // 7 completed goals give tier 2.
        int goalTier = 0;
        if (numGoals >= 6)
          goalTier = 2;
        else if (numGoals >= 3)
          goalTier = 1;

        if (spot.GoalTier != goalTier)
        {
          spot.GoalTier = goalTier;
          spot.SaveSpot.GoalTier = goalTier;
        }

        // Crates are only granted for the spot just played, with logging on and at least one goal
        // completed this run. The count of completed goals must land exactly on 3, 6 or 9, so a
        // run that goes from 2 to 4 goals crosses a tier without a crate.
        if (logUnlocked &&
          i == game.CareerManager.CurrentCityIndex &&
          x == game.CareerManager.CurrentSpotIndex &&
          game.GoalManager.GoalsCompletedThisRun > 0)
        {

          if (numGoals == 3 || numGoals == 6 || numGoals == 9)
          {
            int crateCount = 0;
            // Cities 0 and 1 share the streets amount. Cities past 3 get no crate because
            // crateCount stays 0.
            if (i == 0 || i == 1)
              crateCount = streetsCrateReward;
            else if (i == 2)
              crateCount = subwaysCrateReward;
            else if (i == 3)
              crateCount = rooftopsCrateReward;

            for(int cratesAwarded = 0; cratesAwarded < crateCount; ++cratesAwarded)
            {
              CUnlock newUnlock = new CUnlock();
              newUnlock.UnlockType = CUnlock.eUnlockType.UNLOCK_BEATCAREERGOALTIER;
              newUnlock.Text = "Epic Crate!";
              AddUnlockUnlockedThisRun(newUnlock);

              // Each crate logs a BEATCAREERGOALTIER unlock, which removes one logged
              // BEATCAREERGOALS unlock if present, and raises the saved epic crate count by one.
              game.SaveManager.Save.EarnedEpicCrates = 1 + game.SaveManager.Save.EarnedEpicCrates;
            }
          }
        }
      }
    }

    // Global progression is refreshed only on logged updates, not during the silent pass in
    // PostInitialize.
    if (logUnlocked)
      game.RewardManager.UpdateGlobalProgression();
  }

  /// <summary>
  /// A new record must beat the stored value, not tie it. Each new spot record is saved and logged
  /// as an unlock whose text uses the "0,0" format: 12345 becomes "12,345" in a culture using
  /// commas, and 5 becomes "05".
  /// </summary>
  public void UpdateSpotRecords(int score, int combo)
  {
    if (score > CurrentSpot.HighScore)
    {
      CurrentSpot.HighScore = score;
      CurrentSpot.SaveSpot.RecordScore = score;

      CUnlock u = new CUnlock();
      u.UnlockType = CUnlock.eUnlockType.UNLOCK_HIGHSCORE;
      u.Text = String.Format("{0:0,0}", CurrentSpot.HighScore);

      AddUnlockUnlockedThisRun(u);
    }

    if (combo > CurrentSpot.HighCombo)
    {
      CurrentSpot.HighCombo = combo;
      CurrentSpot.SaveSpot.RecordCombo = combo;
      CUnlock u = new CUnlock();
      u.UnlockType = CUnlock.eUnlockType.UNLOCK_HIGHCOMBO;
      u.Text = String.Format("{0:0,0}", CurrentSpot.HighCombo);

      AddUnlockUnlockedThisRun(u);
    }

    // The career-wide records are raised in memory only. The overall combo below is the one that
    // is saved and reported to the social leaderboard.
    if (score > recordScore)
      recordScore = score;

    if (combo > recordCombo)
      recordCombo = combo;

    if (combo > game.SaveManager.Save.RecordOverallCombo)
    {
      game.SaveManager.Save.RecordOverallCombo = combo;
      game.MenuManager.menuFrontEnd.menuMain.UpdateOverallHighCombo(combo);

      game.RewardManager.ReportSocialLeaderboard(CRewardManager.eSocialLeaderboard.COMBO, combo);
    }
  }

  /// <summary>
  /// When the loaded level is the editor test level, it stays in the scene instead of being
  /// destroyed, so LoadLevel can reuse it. In both cases the respawn point is cleared. Nothing
  /// happens when no level is loaded.
  /// </summary>
  public void UnloadLevel()
  {
    if (currentLevel != null)
    {
      if (currentCLevel != TestLevel)
      {
        // Deactivated before Destroy because Unity destroys the object only at the end of the
        // frame, and deactivating stops the level at once.
        currentLevel.SetActive(false);
        GameObject.Destroy(currentLevel);
        currentLevel = null;
        currentCLevel = null;
      }

      game.RespawnPoint = null;
    }
  }

  /// <summary>
  /// Picks the level source in this order: the test piece, the test level, then the prefab named by
  /// the current spot under Resources/CareerLevels. Whatever ends up as currentLevel goes through
  /// the shared setup at the end. The test-piece path leaves currentLevel null and so skips that
  /// setup.
  /// </summary>
  public void LoadLevel()
  {
    UnloadLevel();

    if (TestPiece)
    {
      // CLEAN SLATE
      TestPiece.Unload();
      // The test piece and its own, upper and lower containers are unloaded and loaded again so
      // that repeated test loads start from the same state.
      TestPiece.Initialize(game);
      CContainer tpContainer = TestPiece.gameObject.GetComponent<CContainer>();
      tpContainer.Unload();
      tpContainer.Load(true, TestPiece);
      // UPPER DITTO
      if (TestPiece.UpperLayerContainer != null)
      {
        TestPiece.UpperLayerContainer.Unload();
        TestPiece.UpperLayerContainer.Load(true, TestPiece);
      }
      // LOWER DITTO
      if (TestPiece.LowerLayerContainer != null)
      {
        TestPiece.LowerLayerContainer.Unload();
        TestPiece.LowerLayerContainer.Load(true, TestPiece);
      }
      // INSTANTIATE
      TestPiece.gameObject.SetActive(true); // DON'T NEED TO INSTANTIATE FOR ONE TILE
      // TIER (PIECE BASED)
      if (TestPiece.gameObject.name.Contains("T1"))
      {
        // Tier and start speed come from T1, T2 or T3 in the object name, checked in that order. A
        // name with none of them keeps the current tier and speed.
        game.EndlessManager.CurrentTier = CEndlessManager.ePieceTier.TIER_01;
        game.skater.StartSpeedIndex = 0;
      }
      else if (TestPiece.gameObject.name.Contains("T2"))
      {
        game.EndlessManager.CurrentTier = CEndlessManager.ePieceTier.TIER_02;
        game.skater.StartSpeedIndex = 1;
      }
      else if (TestPiece.gameObject.name.Contains("T3"))
      {
        game.EndlessManager.CurrentTier = CEndlessManager.ePieceTier.TIER_03;
        game.skater.StartSpeedIndex = 2;
      }
      // STORE
      currentLevel = null;
      game.EndlessManager.CurrentLayer = TestPiece.layer;
      game.AmbienceManager.SetLayer(TestPiece.layer);
      // The skater starts at the test piece's position.
      game.skater.xForm.position = TestPiece.transform.position;
    }
    else if (TestLevel)
    {
      // The test level is unloaded here and then loaded again by the shared setup below, because
      // it becomes currentLevel.
      TestLevel.Unload();
      CContainer tlContainer = TestLevel.gameObject.GetComponent<CContainer>();
      tlContainer.Unload();

      currentLevel = TestLevel.gameObject;
    }
    else
    {
      System.Text.StringBuilder strBuilder = new System.Text.StringBuilder();
      strBuilder.Append("CareerLevels/");
      strBuilder.Append(Cities[(int)CurrentCityIndex].Spots[(int)CurrentSpotIndex].LevelName);
      string resourcePath = strBuilder.ToString();
      UnityEngine.Object prefab = Resources.Load(resourcePath, typeof(GameObject));
      // A missing prefab only logs and returns, so no level is loaded after UnloadLevel.
      if (prefab == null)
      {
        Debug.Log("# # # CAN'T FIND: " + resourcePath + " !!!");
        return;
      }

      // TEST TUTORIALS
      if (CurrentCityIndex == 0 && CurrentSpotIndex == 0 && game.SaveManager.Save.FirstBasic)
      {
        // The first visit to either training spot or to one of city 1's first five spots sends one
        // analytics event and clears its save flag, so the event is sent only once. Only one
        // branch can match per load.
        game.SaveManager.Save.FirstBasic = false;
        UnityEngine.Analytics.Analytics.CustomEvent("first-0-0");
      }
      else if (CurrentCityIndex == 0 && CurrentSpotIndex == 1 && game.SaveManager.Save.FirstAdvanced)
      {
        game.SaveManager.Save.FirstAdvanced = false;
        UnityEngine.Analytics.Analytics.CustomEvent("first-0-1");
      }
      else if (CurrentCityIndex == 1 && CurrentSpotIndex == 0 && game.SaveManager.Save.First_1_1)
      {
        game.SaveManager.Save.First_1_1 = false;
        UnityEngine.Analytics.Analytics.CustomEvent("first-1-1");
      }
      else if (CurrentCityIndex == 1 && CurrentSpotIndex == 1 && game.SaveManager.Save.First_1_2)
      {
        game.SaveManager.Save.First_1_2 = false;
        UnityEngine.Analytics.Analytics.CustomEvent("first-1-2");
      }
      else if (CurrentCityIndex == 1 && CurrentSpotIndex == 2 && game.SaveManager.Save.First_1_3)
      {
        game.SaveManager.Save.First_1_3 = false;
        UnityEngine.Analytics.Analytics.CustomEvent("first-1-3");
      }
      else if (CurrentCityIndex == 1 && CurrentSpotIndex == 3 && game.SaveManager.Save.First_1_4)
      {
        game.SaveManager.Save.First_1_4 = false;
        UnityEngine.Analytics.Analytics.CustomEvent("first-1-4");
      }
      else if (CurrentCityIndex == 1 && CurrentSpotIndex == 4 && game.SaveManager.Save.First_1_5)
      {
        game.SaveManager.Save.First_1_5 = false;
        UnityEngine.Analytics.Analytics.CustomEvent("first-1-5");
      }

      // Instantiated under the game's level root, and the prefab reference is dropped afterwards.
      currentLevel = Instantiate(prefab, game.LevelRoot) as GameObject;
      prefab = null;
    }

    if (currentLevel != null)
    {
      // CALL INITIALIZE
      currentCLevel = currentLevel.GetComponent<CLevel>();
      currentCLevel.Initialize(game);

      // LOAD CONTAINER
      CContainer cont = currentLevel.GetComponent<CContainer>();
      cont.Load(true, null);

      currentCLevel.OnLevelLoad();

      // SET CURRENT LAYERS // NOTE: I MOVED THIS FROM THE CONTAINER TO HERE
      game.EndlessManager.CurrentLayer = currentCLevel.StartLayer;

      // RESPAWN POINT
      game.RespawnPoint = currentCLevel.GetSpawnCheckpoint();

      game.AmbienceManager.SetLayer(currentCLevel.StartLayer);
    }
  }
}
#endregion
