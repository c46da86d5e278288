/*
 * Holds a game's save data, much of it in anti-cheat obscured types. PreSave must run before
 * serializing: it stores the daily unlock time as file-time ticks and copies the dictionary into
 * parallel key and value lists. PostLoad must run after deserializing to rebuild the time and the
 * dictionary from those fields.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections.Generic;

[Serializable()]
public class csaveCas
{
    public ObscuredBool unlocked;
    public ObscuredBool purchased;
}

    [Serializable()]
    public class JSONSave
    {
        public ObscuredString playerName = "dude";
        public ObscuredInt Coins;
        public DateTime DailyUnlock;
        public long DailyUnlockTicks;
        public Dictionary<string, int> stringIntDictionary;
        public List<string> stringList;
        public List<int> intList;
        public ObscuredInt level = 0;
        public ObscuredFloat timeElapsed = 0;
        public ObscuredBool NewSave = true;
        public csaveCas saveCas;

        public JSONSave()
        {
            DailyUnlock = DateTime.Now;
            stringIntDictionary = new Dictionary<string, int>();
            stringList = new List<string>();
            intList = new List<int>();
            saveCas = new csaveCas();
        }

    public void PreSave()
    {
        DailyUnlockTicks = DailyUnlock.ToFileTimeUtc();
        // Clearing first keeps repeated PreSave calls from appending duplicate pairs.
        stringList.Clear();
        intList.Clear();
        foreach (var kvp in stringIntDictionary)
        {
            stringList.Add(kvp.Key);
            intList.Add(kvp.Value);
        }
    }
    public void PostLoad()
    {
        // The stored ticks come back as a local DateTime, matching the constructor's DateTime.Now,
        // so the value's Kind stays the same after a save and load.
        DailyUnlock = DateTime.FromFileTime(DailyUnlockTicks);
        // Pairs entries only up to the shorter list, so unmatched trailing entries are dropped;
        // Add throws on a key that is already present.
        for (int i = 0; i < Math.Min(stringList.Count, intList.Count); i++)
        {
            stringIntDictionary.Add(stringList[i], intList[i]);
        }
    }
}
