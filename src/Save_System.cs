/*
 * Keeps the player's progress in a CSave object, stores it as Base64 Rijndael-encrypted JSON in a
 * local file, and can mirror it to Google Play saved games. Initialize reads the local file;
 * without one it shows a cloud popup, and that path runs through social login,
 * DoCloudAction(LOAD), OpenedFromCloud, SavedGameLoaded and parseSaveGame to cloudInitDone, which
 * makes a fresh CSave if none was loaded. SaveGame writes the file and leaves encryptedSaveAsJson
 * holding the same text, which a later DoCloudAction(SAVE) uploads. JsonUtility cannot hold
 * dictionaries or DateTime, so CSave.PreSave flattens them into lists and tick values before
 * serializing and PostLoad rebuilds them after parsing.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class CSaveManager : MonoBehaviour
{
    public enum eCloudAction
    {
        LOAD,
        SAVE
    }

    public enum eDataState
    {
        IN_SAVEFILE,
        NEW_SAVEFILE
    }
    /// <summary>
    /// Set to IN_SAVEFILE when a save came from disk or cloud, and to NEW_SAVEFILE when
    /// cloudInitDone had to create one.
    /// </summary>
    public eDataState DataState;
    /// <summary>
    /// Carries the requested action from DoCloudAction to the shared OpenedFromCloud callback;
    /// starting another action before that callback runs overwrites it.
    /// </summary>
    eCloudAction cloudAction;
    /// <summary>
    /// Holds the Base64 cipher text last written by SaveGame or read from disk or cloud; a cloud
    /// SAVE uploads whatever is here, so SaveGame should run before it.
    /// </summary>
    ObscuredString encryptedSaveAsJson = null;
    /// <summary>
    /// Full path of the local save, built in Initialize; the file methods need Initialize to have
    /// run first.
    /// </summary>
    ObscuredString saveFile = null;
    private ObscuredString cloudSaveName = "es2CloudSave";
    public CSave Save = null;
    /// <summary>
    /// The pending three-second hide timer, kept so that a newer activity can cancel it.
    /// </summary>
    IEnumerator cloudActionHideRoutine = null;
    private bool Authenticated {
        get { return Social.Active.localUser.authenticated; }
    }
    CGame game = null;

    public void Initialize(CGame _game)
    {
        game = _game;
        StringBuilder sb = new StringBuilder();
        sb.Append(Application.persistentDataPath);
        sb.Append("/");
        sb.Append("ini.ydf");
        saveFile = sb.ToString();
        Save = null;
        loadGame();
        // Save stays null only when no file exists; a file that fails to decode or parse throws
        // before reaching this check.
        if(Save == null)
        {
            game.menuSplash.ShowCloudLoadPopup();
        }
        else
        {
            DataState = eDataState.IN_SAVEFILE;
            // With a local save the cloud is skipped: login is requested with false and startup
            // continues at once.
            game.DoSocialLogin(false);
            game.doInitContinue();
        }
    }

    /// <summary>
    /// UseSaved only requests login with true and does not continue startup itself. CreateNew logs
    /// in with false and finishes startup right away; Save is still null, so cloudInitDone makes a
    /// fresh one.
    /// </summary>
    public void CloudPromptResponseUseSaved() { game.DoSocialLogin(true); }
    public void CloudPromptResponseCreateNew() { game.DoSocialLogin(false); cloudInitDone(); }

    public void LoginResponse(bool success)
    {
        // A failed login only shows an error in the popup; nothing in this class continues startup
        // from there.
        if(success)
        {
            game.menuSplash.UpdateCloudLoadPopup("Looking for Cloud Save...", false);
            DoCloudAction(eCloudAction.LOAD);
        }
        else
        {
            game.menuSplash.UpdateCloudLoadPopup("Google Play Login Failed.", true);
        }
    }

    void updateCloudActivity(CMenuHeader.eCloudActivity activity)
    {
        // Cancel any pending hide first so an older timer cannot switch the header off during a
        // newer activity.
        if(cloudActionHideRoutine != null) { StopCoroutine(cloudActionHideRoutine); }
        // Only the final states hide themselves after three seconds; SAVING stays shown until the
        // save result arrives.
        if(activity == CMenuHeader.eCloudActivity.SUCCESS || activity == CMenuHeader.eCloudActivity.FAILED) { cloudActionHideRoutine = hideCloudActivity(); StartCoroutine(cloudActionHideRoutine); }
        game.MenuManager.menuHeader.UpdateCloudActivity(activity);
    }

    IEnumerator hideCloudActivity()
    {
        yield return new WaitForSeconds(3.0f);
        game.MenuManager.menuHeader.UpdateCloudActivity(CMenuHeader.eCloudActivity.OFF);
    }

    public void DoCloudAction(eCloudAction action)
    {
        // Without a signed-in user no request is made: a SAVE just shows FAILED, and a LOAD ends
        // in an error in the startup popup.
        if(Authenticated)
        {
            if(action == eCloudAction.SAVE) { updateCloudActivity(CMenuHeader.eCloudActivity.SAVING); }
            // The cast below assumes Play Games is the active social platform. When the cloud
            // holds conflicting copies, the one with the longest recorded played time is kept.
            cloudAction = action;
            ((PlayGamesPlatform)Social.Active).SavedGame.OpenWithAutomaticConflictResolution(cloudSaveName, DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseLongestPlaytime, OpenedFromCloud);
        }
        else
        {
            if(action == eCloudAction.SAVE) { updateCloudActivity(CMenuHeader.eCloudActivity.FAILED); }
            else { game.menuSplash.UpdateCloudLoadPopup("Not Logged Into Google Play.", true); }
        }
    }

    private void OpenedFromCloud(SavedGameRequestStatus status, ISavedGameMetadata gameMetaData)
    {
        if(status == SavedGameRequestStatus.Success)
        {
            if(cloudAction == eCloudAction.SAVE)
            {
                // Uploads the Base64 text as UTF-8 bytes, the same text that SaveGame last wrote
                // to disk.
                byte[] _bytesJson = Encoding.UTF8.GetBytes(encryptedSaveAsJson);
                SavedGameMetadataUpdate.Builder builder = new SavedGameMetadataUpdate.Builder();
                // OpenTime is taken as minutes, e.g. 90 gives a played time of 1 h 30 min, which
                // the longest-playtime conflict rule compares.
                SavedGameMetadataUpdate updatedMetadata = builder.WithUpdatedPlayedTime(new TimeSpan(0, Save.OpenTime, 0)).Build();
                ((PlayGamesPlatform)Social.Active).SavedGame.CommitUpdate(gameMetaData, updatedMetadata, _bytesJson, SavedGameSaved);
            }
            else
            {
                game.menuSplash.UpdateCloudLoadPopup("Loading Cloud Save...", false);
                ((PlayGamesPlatform)Social.Active).SavedGame.ReadBinaryData(gameMetaData, SavedGameLoaded);
            }
        }
        else
        {
            if(cloudAction == eCloudAction.SAVE)
            {
                updateCloudActivity(CMenuHeader.eCloudActivity.FAILED);
            }
            else
            {
                game.menuSplash.UpdateCloudLoadPopup("No Cloud Save Found.", true);
            }
        }
    }

    private void SavedGameLoaded(SavedGameRequestStatus status, byte[] data)
    {
        if(status == SavedGameRequestStatus.Success)
        {
            // A successful read with no data ends with an error, so startup waits on the popup.
            if(data == null) { game.menuSplash.UpdateCloudLoadPopup("Cloud Save Empty.", true); }
            else
            {
                game.menuSplash.UpdateCloudLoadPopup("Opening Cloud Save...", false);
                encryptedSaveAsJson = Encoding.UTF8.GetString(data);
                parseSaveGame();
            }
        }
        else
        { game.menuSplash.UpdateCloudLoadPopup("Cloud Save Failed to Load.", true); }
    }

    /// <summary>
    /// Decryption and JSON errors are not caught here, so a damaged cloud save throws and
    /// cloudInitDone is never reached.
    /// </summary>
    private void parseSaveGame()
    {
        if(encryptedSaveAsJson == null || encryptedSaveAsJson == String.Empty || encryptedSaveAsJson == string.Empty) { game.menuSplash.UpdateCloudLoadPopup("Cloud Save DATA Empty.", true); }
        else
        {
            game.menuSplash.UpdateCloudLoadPopup("Decrypting Cloud Save...", false);
            string saveAsJson = Decrypt(encryptedSaveAsJson);
            game.menuSplash.UpdateCloudLoadPopup("Converting Cloud Save...", false);
            Save = JsonUtility.FromJson<CSave>(saveAsJson);
            game.menuSplash.UpdateCloudLoadPopup("Initializing Cloud Save...", false);
            Save.PostLoad();
            cloudInitDone();
        }
    }

    private void cloudInitDone()
    {
        // Save is still null when the user chose to start new, so a CSave with constructor
        // defaults replaces it.
        if(Save == null)
        {
            Save = new CSave();
            DataState = eDataState.NEW_SAVEFILE;
        }
        else
        {
            DataState = eDataState.IN_SAVEFILE;
        }
        game.menuSplash.HideCloudLoadPopup();
        game.doInitContinue();
    }

    private void SavedGameSaved(SavedGameRequestStatus status, ISavedGameMetadata gameMetaData)
    {
        // Only the header changes; the local file is unaffected by the upload result.
        if(status == SavedGameRequestStatus.Success) { updateCloudActivity(CMenuHeader.eCloudActivity.SUCCESS); }
        else { updateCloudActivity(CMenuHeader.eCloudActivity.FAILED); }
    }

    private bool loadGame()
    {
        // A missing file returns false and leaves Save as it was; an existing file is decrypted,
        // parsed and post-processed with no error handling.
        if(File.Exists(saveFile))
        {
            encryptedSaveAsJson = File.ReadAllText(saveFile);
            string saveAsJson = Decrypt(encryptedSaveAsJson);
            Save = JsonUtility.FromJson<CSave>(saveAsJson);
            Save.PostLoad();
            return true;
        }
        else
        { return false; }
    }

    public void SaveGame()
    {
        // During GAME_LOAD the header is left alone; otherwise the activity indicator is set to
        // OFF and any pending hide timer is stopped.
        if(game.GameState != CGame.eGameState.GAME_LOAD) { updateCloudActivity(CMenuHeader.eCloudActivity.OFF); }
        // PreSave must run before ToJson so that dictionaries and dates are copied into the
        // serializable lists and tick fields.
        Save.PreSave();
        string saveAsJson = JsonUtility.ToJson(Save);
        encryptedSaveAsJson = Encrypt(saveAsJson);
        // Only the local file is written; uploading needs a separate DoCloudAction(SAVE), which
        // sends the encryptedSaveAsJson set here.
        File.WriteAllText(saveFile, encryptedSaveAsJson);
    }    

    public void DeleteGame()
    {
        if(File.Exists(saveFile)) { File.Delete(saveFile); }
        // Also clears every ObscuredPrefs entry, not just the file; the Save object in memory is
        // left unchanged.
        ObscuredPrefs.DeleteAll();
    }

    // ecryption

    public string Encrypt(string toEncrypt)
    {
        // Rijndael with ECB mode and PKCS7 padding; the cipher bytes are turned into Base64 so
        // they can be stored as text. Decrypt must use the same key bytes, mode and padding to
        // read the result back.
        byte[] key = Encoding.UTF8.GetBytes("REPLACE_WITH_32_BYTE_SECRET_KEY!");
        byte[] byteObject = Encoding.UTF8.GetBytes(toEncrypt);
        RijndaelManaged symmKey = new RijndaelManaged();
        symmKey.Key = key;
        symmKey.Mode = CipherMode.ECB;
        symmKey.Padding = PaddingMode.PKCS7;
        ICryptoTransform encryptor = symmKey.CreateEncryptor();
        byte[] encrypted = encryptor.TransformFinalBlock(byteObject, 0, byteObject.Length);
        return Convert.ToBase64String(encrypted, 0, encrypted.Length);
    }

    public string Decrypt(string toDecrypt)
    {
        byte[] key = Encoding.UTF8.GetBytes("REPLACE_WITH_32_BYTE_SECRET_KEY!");
        // Text that is not valid Base64 throws here, and damaged cipher text or a different key
        // may throw in TransformFinalBlock; neither is caught.
        byte[] byteObject = Convert.FromBase64String(toDecrypt);
        RijndaelManaged symmKey = new RijndaelManaged();
        symmKey.Key = key;
        symmKey.Mode = CipherMode.ECB;
        symmKey.Padding = PaddingMode.PKCS7;
        ICryptoTransform decryptor = symmKey.CreateDecryptor();
        byte[] decrypted = decryptor.TransformFinalBlock(byteObject, 0, byteObject.Length);
        return Encoding.UTF8.GetString(decrypted);
    }
}







[System.Serializable]
public class CSaveCas
{
    public ObscuredBool Unlocked;
    public ObscuredBool Purchased;
}

[System.Serializable]
public class CSaveTrick
{
    public ObscuredBool Unlocked;
    public ObscuredBool Purchased;
    /// <summary>
    /// Trick upgrade indices start at -1, while CSavePerk's start at 0.
    /// </summary>
    public ObscuredInt UpgradeUnlockedIndex = -1;
    public ObscuredInt UpgradePurchasedIndex = -1;
}

[System.Serializable]
public class CSavePerk
{
    public ObscuredInt UpgradeUnlockedIndex = 0;
    public ObscuredInt UpgradePurchasedIndex = 0;
}

[System.Serializable]
public class CSaveSpot
{
    public ObscuredBool Unlocked;
    public ObscuredBool Purchased;
    public ObscuredBool Beaten;
    public ObscuredBool RewardPurchased;
    public ObscuredInt GoalTier;
    /// <summary>
    /// Goals and PurchasedGoals are independent lists with no enforced equal length, so indexed
    /// reads must check each Count.
    /// </summary>
    public List<ObscuredBool> Goals = new List<ObscuredBool>();
    public List<ObscuredBool> PurchasedGoals = new List<ObscuredBool>();

    public ObscuredInt RecordScore;
    public ObscuredInt RecordCombo;
}

[System.Serializable]
public class CSave
{
    // general embodiment
    public int BootTimes = 0;
    /// <summary>
    /// Read as minutes when OpenedFromCloud sets the cloud played time.
    /// </summary>
    public int OpenTime = 0;

    public int Stance = 0;

    public ObscuredBool RemovedAds;
    public ObscuredBool DoubledCoins;

    public ObscuredBool GotDoubledCoinsReward;

    // special progression
    public bool FirstLoad = true;
    public bool FirstBasic = true;
    public bool FirstBasicDone;
    public bool FirstAdvanced = true;

    public bool First_1_1 = true;
    public bool First_1_2 = true;
    public bool First_1_3 = true;
    public bool First_1_4 = true;
    public bool First_1_5 = true;
    public bool FirstEndless = true;
    public bool SecondEndless = true;
    public bool ThirdEndless = true;
    public bool FourthEndless = true;
    public bool FifthEndless = true;

    public ObscuredInt DailyToday = 0;
    public ObscuredInt DailyLetter = 0;
    /// <summary>
    /// Each DateTime has a Ticks twin: PreSave fills the twin and PostLoad rebuilds the date from
    /// it, because JsonUtility does not write the DateTime itself.
    /// </summary>
    public DateTime DailyUnlock;
    public ObscuredLong DailyUnlockTicks;
    public DateTime DailyExpire;
    public ObscuredLong DailyExpireTicks;
    public DateTime ReturnRewardDateShort;
    public ObscuredLong ReturnRewardDateShortTicks;
    public DateTime ReturnRewardDateMedium;
    public ObscuredLong ReturnRewardDateMediumTicks;
    public DateTime ReturnRewardDateLong;
    public ObscuredLong ReturnRewardDateLongTicks;


    // personal data and features
    public int Language = 0;
    public ObscuredInt Coins = 0;
    public ObscuredInt Drinks = 0;
    public ObscuredInt Gems = 0;

    public ObscuredInt CareerChecks;
    public ObscuredInt TotalCareerChecks;
    public ObscuredInt EndlessChecks;
    public ObscuredInt TotalEndlessChecks;

    public ObscuredInt CratepacksEpic;
    public ObscuredInt CratepacksRare;
    public ObscuredInt CratepacksCommon;

    public ObscuredInt CratesEpic;
    public ObscuredInt CratesRare;
    public ObscuredInt CratesCommon;

    public bool MusicOn = true;
    public bool SfxOn = true;
    public bool AmbienceOn = true;

    public int Quality = -1;
    public bool PedsOn = true;
    public bool PropsOn = true;
    public bool VehiclesOn = true;
    public bool ShadowsOn = true;

    // storage
    public ObscuredBool CompletedUseDrink;
    public ObscuredBool CompletedUsePerk;
    public ObscuredBool CompletedBuyGoal;
    public ObscuredBool CompletedReview;

    public ObscuredInt EarnedCoins;
    public ObscuredInt EarnedDrinks;
    public ObscuredInt EarnedCommonCrates;
    public ObscuredInt EarnedRareCrates;
    public ObscuredInt EarnedEpicCrates;
    public ObscuredInt PurchasedCrates;
    public ObscuredInt RampsSmashed;
    public ObscuredInt CamerasSmashed;
    public ObscuredInt DonutsSmashed;
    public ObscuredInt GratesSmashed;
    public ObscuredInt PedestriansStoked;
    public ObscuredInt BirdsStartled;
    public ObscuredInt CompletedGoals;
    public ObscuredInt CompletedDailyChallenges;
    public ObscuredInt CompletedGaps;

    public ObscuredInt Bails;
    public ObscuredInt Wallplants;
    public ObscuredInt VertAirs;
    public ObscuredInt Ollies;
    public ObscuredInt Transfers;
    public ObscuredInt Spins;
    public ObscuredInt Flips;
    public ObscuredInt Rolls;

    public ObscuredInt ManualDistance;
    public ObscuredInt NoseManualDistance;
    public ObscuredInt GrindDistance;
    public ObscuredInt SlideDistance;

    public ObscuredInt Fliptricks;
    public ObscuredInt Manuals;
    public ObscuredInt NoseManuals;
    public ObscuredInt Grinds;
    public ObscuredInt Slides;
    public ObscuredInt Grabs;

    public ObscuredInt RecordOverallCombo;

    // records
    public ObscuredInt RecordScore;
    public ObscuredInt RecordCombo;
    public ObscuredInt RecordDistance;
    public ObscuredInt RecordTier;

    // gap records
    public Dictionary<string, int> Gaps = new Dictionary<string, int>();
    public List<string> gapKeys = new List<string>();
    public List<int> gapValues = new List<int>();

    // cas
    public List<ObscuredString> CasEquipped = new List<ObscuredString>();
    public Dictionary<string, CSaveCas> Cas = new Dictionary<string, CSaveCas>();
    public List<string> casKeys = new List<string>();
    public List<CSaveCas> casValues = new List<CSaveCas>();

    // tricks
    public Dictionary<string, CSaveTrick> Tricks = new Dictionary<string, CSaveTrick>();
    public List<string> trickKeys = new List<string>();
    public List<CSaveTrick> trickValues = new List<CSaveTrick>();

    // perks
    public Dictionary<string, CSavePerk> Perks = new Dictionary<string, CSavePerk>();
    public List<string> perkKeys = new List<string>();
    public List<CSavePerk> perkValues = new List<CSavePerk>();

    // spot locked(purchased locked)/safe goals
    public Dictionary<string, CSaveSpot> Spots = new Dictionary<string, CSaveSpot>();
    public List<string> spotKeys = new List<string>();
    public List<CSaveSpot> spotValues = new List<CSaveSpot>();

    // constructor
    public CSave()
    {
        // 12 CAS slots!!!
        for(int i = 0; i < 12; i++) { CasEquipped.Add(string.Empty); }
        // The daily window opens now and closes 16 hours later, e.g. created at 08:00 it expires
        // at 00:00 the next day; the return rewards fall 3, 7 and 15 days out.
        DateTime now = DateTime.Now;
        DailyUnlock = now;
        DailyExpire = now.AddHours(16);
        ReturnRewardDateShort = now.AddDays(3);
        ReturnRewardDateMedium = now.AddDays(7);
        ReturnRewardDateLong = now.AddDays(15);
    }

    // functionality

    public void PreSave()
    {
        // Dates become Windows file-time longs, which survive the JSON round trip.
        DailyUnlockTicks = DailyUnlock.ToFileTimeUtc();
        DailyExpireTicks = DailyExpire.ToFileTimeUtc();
        ReturnRewardDateShortTicks = ReturnRewardDateShort.ToFileTimeUtc();
        ReturnRewardDateMediumTicks = ReturnRewardDateMedium.ToFileTimeUtc();
        ReturnRewardDateLongTicks = ReturnRewardDateLong.ToFileTimeUtc();
        // Each list is cleared first so repeated saves do not append duplicate entries.
        gapKeys.Clear();
        gapValues.Clear();
        foreach(KeyValuePair<string, int> kvp in Gaps)
        {
            gapKeys.Add(kvp.Key);
            gapValues.Add(kvp.Value);
        }
        casKeys.Clear();
        casValues.Clear();
        foreach(KeyValuePair<string, CSaveCas> kvp in Cas)
        {
            casKeys.Add(kvp.Key);
            casValues.Add(kvp.Value);
        }
        trickKeys.Clear();
        trickValues.Clear();
        foreach(KeyValuePair<string, CSaveTrick> kvp in Tricks)
        {
            trickKeys.Add(kvp.Key);
            trickValues.Add(kvp.Value);
        }
        perkKeys.Clear();
        perkValues.Clear();
        foreach(KeyValuePair<string, CSavePerk> kvp in Perks)
        {
            perkKeys.Add(kvp.Key);
            perkValues.Add(kvp.Value);
        }
        spotKeys.Clear();
        spotValues.Clear();
        foreach(KeyValuePair<string, CSaveSpot> kvp in Spots)
        {
            spotKeys.Add(kvp.Key);
            spotValues.Add(kvp.Value);
        }
    }

    public void PostLoad()
    {
        // Negative crate counts from a save are raised to 0, e.g. -2 becomes 0.
        CratesEpic = Math.Max(0, CratesEpic);
        CratesRare = Math.Max(0, CratesRare);
        CratesCommon = Math.Max(0, CratesCommon);
        DailyUnlock = DateTime.FromFileTime(DailyUnlockTicks);
        DailyExpire = DateTime.FromFileTime(DailyExpireTicks);
        // The return-reward dates are replaced only when the stored ticks exceed 1; a stored 0
        // keeps the date already in the field.
        if((long)ReturnRewardDateShortTicks > 1) { ReturnRewardDateShort = DateTime.FromFileTime(ReturnRewardDateShortTicks); }
        if((long)ReturnRewardDateMediumTicks > 1) { ReturnRewardDateMedium = DateTime.FromFileTime(ReturnRewardDateMediumTicks); }
        if((long)ReturnRewardDateLongTicks > 1) { ReturnRewardDateLong = DateTime.FromFileTime(ReturnRewardDateLongTicks); }
        // Pairs entries only up to the shorter list, e.g. 5 keys and 4 values restore 4 entries.
        // Dictionary.Add throws on a repeated key or on a key already present, so PostLoad should
        // run once per loaded object.
        int minGapIndex = Math.Min(gapKeys.Count, gapValues.Count);
        for(int i = 0; i < minGapIndex; i++) { Gaps.Add(gapKeys[i], gapValues[i]); }
        // The lists are emptied after rebuilding, so the dictionaries are the only live copy until
        // the next PreSave.
        gapKeys.Clear();
        gapValues.Clear();
        int minCasIndex = Math.Min(casKeys.Count, casValues.Count);
        for(int i = 0; i < minCasIndex; i++) { Cas.Add(casKeys[i], casValues[i]); }
        casKeys.Clear();
        casValues.Clear();
        int minTrickIndex = Math.Min(trickKeys.Count, trickValues.Count);
        for(int i = 0; i < minTrickIndex; i++) { Tricks.Add(trickKeys[i], trickValues[i]); }
        trickKeys.Clear();
        trickValues.Clear();
        int minPerkIndex = Math.Min(perkKeys.Count, perkValues.Count);
        for(int i = 0; i < minPerkIndex; i++) { Perks.Add(perkKeys[i], perkValues[i]); }
        perkKeys.Clear();
        perkValues.Clear();
        int minSpotIndex = Math.Min(spotKeys.Count, spotValues.Count);
        for(int i = 0; i < minSpotIndex; i++) { Spots.Add(spotKeys[i], spotValues[i]); }
        spotKeys.Clear();
        spotValues.Clear();
    }
}
