/*
 * Holds the game's saved options and progress as one lazily loaded OptionsJson object, stored as
 * JsonUtility JSON under one key through SaveLoadData. Reads go through OptionsData, which loads
 * on first access, and mutators change the object and save at once. Level progress is kept as
 * lists of best times: a list's length is the number of completed levels, so the next unlocked
 * level is count plus one and level n's record sits at index n minus 1. Dates are kept as ToBinary
 * longs in public fields because JsonUtility serializes fields, not properties.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class StaticData
{
    static string OptionsJsonDataname = "OptionsJson";

    public const int maxNumRedHearts = 4;

    [System.Serializable]
    public class OptionsJson
    {
        /// <summary>
        /// Three recorded times mean levels 1 to 4 are unlocked; with 21 unlocked, (21 - 1) / 10
        /// makes 2 special levels visible.
        /// </summary>
        public int numUnlockedLevels { get { return levelsTimes.Count + 1; } }
        public int numUnlockedSpecialLevels { get { return specialLevelsTimes.Count + 1; } }
        //Each 10th level player reaches special level becomes accessible (level 10, level 20 etc)
        public int numVisibleSpecialLevels { get { return (numUnlockedLevels - 1) / 10; } }

        public bool muteAll;
        public bool introMusic = true;
        public bool mapMusic = true;
        public bool mapEffects = true;
        public InterfaceScript.Music levelsMusic = InterfaceScript.Music.MUSIC;
        public bool levelsEffects = true;
        public bool notifications = true;
        public bool gyroscope = true;
        public bool shadows;
        public bool rateUsShown;

        public int lastLevelPlayedNum = 1;
        public bool lastLevelPlayedWasSpecial;

        public int numBlueHearts;
        public int numRedHearts = maxNumRedHearts;
        public DateTime lastDateRedHeartsRecharged
        {
            get { return DateTime.FromBinary(_lastDateRedHeartsRecharged); }
            set { _lastDateRedHeartsRecharged = value.ToBinary(); }
        }
        public bool goldenHeart;

        public List<int> levelsTimes = new List<int>();
        public List<int> specialLevelsTimes = new List<int>();

        /// <summary>
        /// Starts with 0, so tutorial 0 counts as already shown.
        /// </summary>
        public List<int> tutorialsShown = new List<int> { 0 };

        public string myNick = string.Empty;
        public string nickOfMyFriend = string.Empty;

        public DateTime firstDayPlaying
        {
            get { return DateTime.FromBinary(_firstDayPlaying); }
            set { _firstDayPlaying = value.ToBinary(); }
        }

        /// <summary>
        /// A zero here reads back as a DateTime of tick 0, which SetToday treats as not yet set.
        /// </summary>
        public long _lastDateRedHeartsRecharged;
        public long _firstDayPlaying;
    }

    static OptionsJson _optionsData;
    public static OptionsJson OptionsData
    {
        get
        {
            if (_optionsData == null) LoadOptionsJson();
            return _optionsData;
        }
    }

    public static void LoadOptionsJson()
    {
        // Fields absent from the saved JSON keep the defaults from this new object, because
        // FromJsonOverwrite only sets the fields it finds.
        _optionsData = new OptionsJson();
        string optionsStr = SaveLoadData.LoadSingleData(OptionsJsonDataname);
        if (optionsStr != null)
            JsonUtility.FromJsonOverwrite(optionsStr, _optionsData);
    }

    public static void SaveOptionsJson()
    {
        // Nothing is saved if the data was never loaded or assigned.
        if (_optionsData == null) return;
        string optionsStr = JsonUtility.ToJson(_optionsData);
        SaveLoadData.SaveSingleData(OptionsJsonDataname, optionsStr);
    }

    //Get set record for level

    public static bool SetCurrentLevelRecord(int timeSpent)
    {
        return SetLevelRecord(timeSpent, OptionsData.lastLevelPlayedNum, OptionsData.lastLevelPlayedWasSpecial);
    }

    /// <summary>
    /// Finishing the next unlocked level appends its time, unlocking the following one; otherwise
    /// only a lower time replaces the record. With times [30, 45], finishing level 3 in 50 gives
    /// [30, 45, 50], and level 2 in 40 replaces 45. Saves only on change.
    /// </summary>
    static bool SetLevelRecord(int timeSpent, int levelNum, bool specialLevel)
    {
        bool recordUpdated = false;

        int numUnlocked = specialLevel ? OptionsData.numUnlockedSpecialLevels : OptionsData.numUnlockedLevels;

        List<int> recordsList = specialLevel ? OptionsData.specialLevelsTimes : OptionsData.levelsTimes;
        if (levelNum == numUnlocked)
        {
            recordsList.Add(timeSpent);
            recordUpdated = true;
        }
        else if (recordsList[levelNum - 1] > timeSpent)
        {
            recordsList[levelNum - 1] = timeSpent;
            recordUpdated = true;
        }

        if (recordUpdated) SaveOptionsJson();

        return recordUpdated;
    }

    public static int GetCurrentLevelRecord()
    {
        return GetLevelRecord(OptionsData.lastLevelPlayedNum, OptionsData.lastLevelPlayedWasSpecial);
    }

    static int GetLevelRecord(int levelNum, bool specialLevel)
    {
        int numUnlocked = specialLevel ? OptionsData.numUnlockedSpecialLevels : OptionsData.numUnlockedLevels;

        // int.MaxValue lets any first time count as better.
        if (levelNum == numUnlocked) return int.MaxValue; //level was not yet completed
        else
        {
            List<int> recordsList = specialLevel ? OptionsData.specialLevelsTimes : OptionsData.levelsTimes;
            return recordsList[levelNum - 1];
        }
    }

    public static void NewTutorialShown(int tutorialNum)
    {
        // Keeps the list free of duplicates and skips the save when nothing changed.
        if (IsThisTutorialShown(tutorialNum)) return;
        OptionsData.tutorialsShown.Add(tutorialNum);
        SaveOptionsJson();
    }
    public static bool IsThisTutorialShown(int tutorialNum)
    {
        return OptionsData.tutorialsShown.Contains(tutorialNum);
    }

    /// <summary>
    /// A DateTime of tick 0 marks today as unset until SetToday is called.
    /// </summary>
    public static DateTime today = new DateTime(0);
    public static void SetToday(DateTime dateToday)
    {
        today = dateToday;
        // The first day is recorded only while the stored value is still zero, so later calls keep
        // the original date.
        if (OptionsData._firstDayPlaying == default(DateTime).ToBinary())
        {
            OptionsData.firstDayPlaying = dateToday;
            SaveOptionsJson();
        }
    }

    public static int GetNumDaysPlaying()
    {
        if (today == new DateTime(0)) return -1;
        // Adds one so the first day counts as day 1, and the int cast drops partial days: 2.5 days
        // after the first day gives 3.
        return (int)(1 + (today - OptionsData.firstDayPlaying).TotalDays);
    }

    public static void RewriteData(OptionsJson newData)
    {
        // Replaces the whole object, including any progress lists, and writes it straight to
        // storage.
        _optionsData = newData;
        SaveOptionsJson();
    }
}
