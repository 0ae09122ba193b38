/*
 * Represents one level node on the map. Awake registers the node in one of two static dictionaries
 * keyed by level number, one for normal levels and one for special ones. It also sets the unlocked
 * state and record time from saved options, shows the star sprite, and adds the stars earned to
 * InterfaceMapValues.StarsCount. Start runs after the Awakes and draws a path to the next level,
 * which needs the dictionaries filled. Star goals come from the BestTimes tables: three stars at
 * the table value, two at +5 seconds, one at +12.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class Nivel : MonoBehaviour 
{

	#region Public Variables

	public GameObject Path; // Prefab
	public int LevelNum;
    public bool SpecialLevel;

	#endregion

	#region Private Variables
	private static Dictionary<int, Nivel> LevelsList;  //Esta variable no es una instancia es propia de la clase
    private static Dictionary<int, Nivel> SpecialLevelsList;

    /// <summary>
    /// Chooses the dictionary that matches this node's kind.
    /// </summary>
    private Dictionary<int, Nivel> myLevelsList
    { get
        { return SpecialLevel ? SpecialLevelsList : LevelsList;  }
      set
        {
            if (SpecialLevel)
                SpecialLevelsList = value;
            else
                LevelsList = value;
        }
    }


	private bool unlocked;
    /// <summary>
    /// -1 means no record; it is set only for levels below the unlocked count.
    /// </summary>
    private int recordTime = -1;

    private const int LEVELS_IN_A_ROW = 5;

    public Transform StarsParent;

    /// <summary>
    /// Read by Star3TimeGoal, where level N reads entry N-1.
    /// </summary>
    private static int[] BestTimesNormalLevels = new int[] {2, 3, 3, 2, 3, 4, 4, 4, 2, 2, 5, 3, 5, 3, 3, 6, 4, 5, 5, 4, 4, 3, 2, 5, 4, 6, 10, 17, 11, 13, 4, 10, 9, 17, 2, 5, 3, 7, 2,
    10, 3, 5, 7, 9, 5, 8, 15, 16, 27, 24, 6, 6, 16, 13, 29, 13, 2, 13, 9, 9, 6, 7, 15, 7, 19, 8, 75, 12, 8, 6, 4, 15, 13, 7, 7, 8, 11, 15, 22, 15, 5, 13, 20, 9,
    10, 4, 9, 12, 20, 6, 6, 16, 26, 9, 29, 9, 60, 12, 11, 15};

    private static int[] BestTimesSpecialLevels = new int[] { 7, 19, 6, 9, 17, 70, 136, 50, 52, 36 };

#endregion

#region Main Methods

	// Use this for initialization
	void Awake () 
	{
        // Special levels past the visible count deactivate before registering, so they are never
        // counted or looked up.
        if (SpecialLevel && LevelNum > StaticData.OptionsData.numVisibleSpecialLevels)
        {
            gameObject.SetActive(false);
            return;
        }

        // The first node to wake with no dictionary creates both dictionaries.
        if (myLevelsList == null)
        {
            LevelsList = new Dictionary<int, Nivel>();
            SpecialLevelsList = new Dictionary<int, Nivel>();
        }

        // While nothing is registered yet, the shared star counter is reset, so the count starts
        // from the first node.
        if (LevelsList.Count == 0 && SpecialLevelsList.Count == 0)
            InterfaceMapValues.StarsCount = 0;

        // On duplicate numbers, the first node registered is kept.
        if (!myLevelsList.ContainsKey(LevelNum))
			myLevelsList.Add(LevelNum, this);

        int numUnlockedMyLevels = SpecialLevel ? StaticData.OptionsData.numUnlockedSpecialLevels : StaticData.OptionsData.numUnlockedLevels;

        // With 5 unlocked, levels 1-5 are unlocked and record times are read for levels 1-4.
        unlocked = (LevelNum <= numUnlockedMyLevels);

        if (LevelNum < numUnlockedMyLevels)
            recordTime = SpecialLevel ? StaticData.OptionsData.specialLevelsTimes[LevelNum -1] : StaticData.OptionsData.levelsTimes[LevelNum -1];

        GetComponentInChildren<Text>().text = "" + LevelNum; 

        // Exactly one StarsParent child ends up active, at index stars-1. With a goal of 4: a
        // record of 16 gives one star, 9 gives two, 4 gives three.
        if (recordTime >= 0 && recordTime <= Star1TimeGoal)
        {
            InterfaceMapValues.StarsCount++;
            StarsParent.GetChild(0).gameObject.SetActive(true);

            if (recordTime <= Star2TimeGoal)
            {
                InterfaceMapValues.StarsCount++;
                StarsParent.GetChild(0).gameObject.SetActive(false);
                StarsParent.GetChild(1).gameObject.SetActive(true);

                if (recordTime <= Star3TimeGoal)
                {
                    InterfaceMapValues.StarsCount++;
                    StarsParent.GetChild(1).gameObject.SetActive(false);
                    StarsParent.GetChild(2).gameObject.SetActive(true);
                }
            }
        }
    }

    void Start()
    {
        DrawPath();
    }


    #endregion

    #region Auxiliar Methods

    public int GetLevelNum()
    {
        return LevelNum;
    }


    public Nivel GetPreviousLevel()
    {
		if (LevelNum == 1)
			return this;

        return myLevelsList[LevelNum -1];
    }


    public Nivel GetNextLevel()
    {
		// Treats level numbers as contiguous from 1, so the level equal to Count is the last.
		if (LevelNum == myLevelsList.Count) //Siguiete del último (kk) es él mismo
            return this;
        
        return myLevelsList[LevelNum + 1];
    }

	public static Nivel GetLevelFromList(int nivelNum, bool specialLevel = false)
	{
		// The Dictionary indexer throws KeyNotFoundException for an unregistered number.
		return specialLevel ? SpecialLevelsList[nivelNum] : LevelsList[nivelNum];
	}

    

    public static void CleanLevelsLists()
    {
        LevelsList = new Dictionary<int, Nivel>();
        SpecialLevelsList = new Dictionary<int, Nivel>();
    }


    public static int GetTotalNumOfLevels(bool specialLevels = false)
    {
        return specialLevels ? SpecialLevelsList.Count : LevelsList.Count;
    }

    public static int GetTotalNumOfRows(bool specialLevels = false)
    {
        // 100 levels give 99/5+1 = 20 rows; an empty list still gives 1.
        return ((GetTotalNumOfLevels(specialLevels) -1) / LEVELS_IN_A_ROW) + 1;
    }

	public bool IsUnlocked()
	{
		return unlocked;
	}
    #endregion


    #region Drawing Path
    /// <summary>
    /// The path is drawn only when a next level exists and is unlocked, and it is placed at the
    /// midpoint. The last level of each row of five gets a segment rotated 90 degrees.
    /// </summary>
    void DrawPath()
    {
        Nivel nextLevel = GetNextLevel();

        if (nextLevel == this || !nextLevel.IsUnlocked())
            return;

        Transform newPath = Instantiate(Path).transform;

        newPath.position = Middle(transform.position, nextLevel.transform.position);
        if (LevelNum % LEVELS_IN_A_ROW == 0)
            newPath.Rotate(0, 90, 0);

        // The level number lets PathTrigger choose its bounce direction.
        newPath.GetComponent<PathTrigger>().SetLevelNum(LevelNum);
        newPath.parent = transform.root;
    }

    Vector3 Middle(Vector3 v1, Vector3 v2)
    {
        return (v1 + v2) / 2;
    }
    #endregion


    #region Stars Methods
    public int GetStar1TimeGoal()
    {
        return Star1TimeGoal;
    }

    public int GetStar2TimeGoal()
    {
        return Star2TimeGoal;
    }

    public int GetStar3TimeGoal()
    {
        return Star3TimeGoal;
    }

    public int Star1TimeGoal { get { return Star3TimeGoal + 12; } }
    public int Star2TimeGoal { get { return Star3TimeGoal + 5; } }
    public int Star3TimeGoal { get {
                return SpecialLevel ? BestTimesSpecialLevels[LevelNum - 1] : BestTimesNormalLevels[LevelNum - 1];
    } }

    public int GetRecordTime()
    {
        return recordTime;
    }
    #endregion
}
