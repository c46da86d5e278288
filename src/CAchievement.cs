/*
 * Tracks one achievement's count, read from the reward manager when Init runs. Update either saves
 * the count back to the manager or reloads it from there, so Init must run first because it sets
 * the manager and the index used for both.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class CAchievement {
    public enum eType {
        GOALS,
        DAILYCHALLENGES,
        GAPS,
        RAMPSSMASHED,
        CAMERASSMASHED,
        DONUTSSMASHED,
        GRATESSMASHED,
        PEDESTRIANSSTOKED,
        BIRDSSTARTLED,

        OLLIES,
        WALLPLANTS,
        VERTAIRS,
        TRANSFERS,
        SPINS,
        FLIPS,
        ROLLS,
        FLIPTRICKS,
        MANUALS,
        MANUALDISTANCE,
        NOSEMANUALS,
        NOSEMANUALDISTANCE,
        GRINDS,
        GRINDDISTANCE,
        SLIDES,
        SLIDEDISTANCE,
        GRABS,
        BAILS,

        EPICCRATES,
        RARECRATES,
        COMMONCRATES,

        DRINKS,
        COINS,

        NUM_ACHIEVEMENTS
    }

    public string DisplayName;
    public List<int> Steps;
    public ObscuredInt Count {
        get { return _count; }
    }
    ObscuredInt _count;
    CRewardManager rewardManager;
    bool shouldSave;
    int index;

    public CAchievement() {
    }

    public void Init(CRewardManager _rewardManager, int _index) {
        rewardManager = _rewardManager;
        index = _index;
        // Kinds ordered from EPICCRATES onward, the crates, drinks and coins, are not saved here;
        // their counts are only read back.
        shouldSave = index < (int)eType.EPICCRATES;
        _count = rewardManager.GetSavedAchievementCount(index);
    }

    public void Increment() {
        _count++;
    }

    public void Update() {
        if (shouldSave) {
            rewardManager.SaveAchievementCount(index, _count);
        }
        else {
            // Reloading replaces any Increment made since the last Update for these kinds.
            _count = rewardManager.GetSavedAchievementCount(index);
        }
    }
}
