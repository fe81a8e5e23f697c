/*
 * Produces Sudoku start positions. It first picks a ready game that GameFinder matches to the
 * requested count range or pattern, and otherwise searches cell patterns against full digit grids.
 * The search walks random orders of GameFinder.cellsList against three digit sources in turn: the
 * base listDigit, a dynamic list rebuilt on each pass, and a capped list of mixed grids made by
 * swapping bands, stacks, lines and columns and reflecting. Each candidate is masked into toclear
 * and checked with GameSolver, or with GameTester's pair test when solvability is not required.
 * Static settings and both extra lists are shared by all instances.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;

internal class GameGenerator 
{
  public PatternChanged PatternChanged;

  internal static DigitList listDigit;
  private static ArrayList listMixed = new ArrayList();
  private static ArrayList listDynam = new ArrayList();

  private GameFinder gameFinder;
  private GameSolver gameSolver;
  private GameTester gameTester;

  private Random random = new Random(DateTime.Now.Millisecond);
  private ArrayList listNewGame = new ArrayList();
  /// <summary>
  /// digits holds the full grid being tried or mixed. toclear receives that grid after a cell
  /// pattern masks it, and ProcessDigits reads toclear.
  /// </summary>
  private byte[,] digits = new byte[9, 9];
  private byte[,] toclear = new byte[9, 9];
  private RandomList indices;
  private byte[] pairs;

  /// <summary>
  /// Both caps start at 0, so neither extra list can grow until the first timing run in FindMatched
  /// sets them. setMixedCount starting true makes that run happen.
  /// </summary>
  static GameGenerator()
  {
    setMixedCount = true;
    autoAddSolved = true;
    maxMixedCount = 0;
    maxDynamCount = 0;

    SetMinMaxCounts();
  }

  public static void SetMinMaxCounts()
  {
    maxMixed = AppSettings.GenMaxMixed;
    maxDynam = AppSettings.GenMaxDynam;
    minMixed = AppSettings.GenMinMixed;
    minDynam = AppSettings.GenMinDynam;
  }

  internal static bool autoSaveClear;
  internal static bool setMixedCount;
  internal static bool autoAddSolved;

  private static int minMixed;
  private static int maxMixed;
  private static int minDynam;
  private static int maxDynam;

  internal static int maxMixedCount;
  internal static int maxDynamCount;

  public bool GenerateNewGame = true;

  public GameGenerator()
  {
  }

  /// <summary>
  /// Helpers are created on first use. Code that reads the gameFinder field directly depends on
  /// GameFinder having been read just before.
  /// </summary>
  private GameFinder GameFinder  { get  { return gameFinder  == null ? gameFinder  = new GameFinder()  : gameFinder; } }
  private GameSolver GameSolver  { get  { return gameSolver  == null ? gameSolver  = new GameSolver()  : gameSolver; } }
  private GameTester GameTester  { get  { return gameTester  == null ? gameTester  = new GameTester()  : gameTester; } }

  /// <summary>
  /// Returns 0 for zero or one match. Otherwise it takes the next value from the shared RandomList
  /// resized to count. When GetNext returns null, the list is reset and its Current value is used.
  /// </summary>
  private int GetIndex(bool firstReady, int count)
  {
    if (count <= 1)
      return 0;

    RandomList list = indices;
    if (list == null)
      list = indices = new RandomList(null, count);
    list.Length = count;

    Object obj = list.GetNext();
    if (obj != null)
      return (int)obj;

    list.Reset();
    return (int)list.Current;
  }

  public StartSet GenerateGame(int minCount, int maxCount, bool mustBeSolved)
  {
    return GenerateGame(minCount, maxCount, mustBeSolved, false);
  }

  public StartSet GenerateGame(int minCount, int maxCount, bool mustBeSolved, bool firstReady)
  {
    int matched = GameFinder.CountMatched(minCount, maxCount);
    
    if (matched > 0)
      return gameFinder.FromReady(GetIndex(firstReady, matched));

    return FindMatched(minCount, maxCount, mustBeSolved);
  }

  public StartSet GenerateGame(GamePattern pattern, bool mustBeSolved)
  {
    return GenerateGame(pattern, mustBeSolved, false);
  }

  public StartSet GenerateGame(GamePattern pattern, bool mustBeSolved, bool firstReady)
  {
    int matched = GameFinder.CountMatched(pattern);

    if (matched > 0)
      return gameFinder.FromReady(GetIndex(firstReady, matched));

    return FindMatched(pattern, mustBeSolved);
  }

  public StartSet GenerateGame(ArrayList listCounts,
                               ArrayList listGroups,
                               ArrayList listExists,
                               bool mustBeSolved)
  {
    ArrayList newGames = listNewGame;
    newGames.Clear();
    GenerateGames(newGames, 1, listCounts, listGroups, listExists, mustBeSolved);
    return newGames.Count > 0 ? (StartSet)newGames[0] : null;
  }

  /// <summary>
  /// Fills listNewGames without clearing it, so games already present count toward count. Index i
  /// combines the i-th entries of the three lists and tries exists, then groups, then counts. A
  /// later pattern runs only while the previous one gave nothing or a duplicate. The count + 3
  /// bound is checked only after a full pass, so with count 2 up to three passes of two indices can
  /// run.
  /// </summary>
  public ArrayList GenerateGames(ArrayList listNewGames,
                                 int count,
                                 ArrayList listCounts,
                                 ArrayList listGroups,
                                 ArrayList listExists,
                                 bool mustBeSolved)
  {
    int countCounts = listCounts != null ? listCounts.Count : 0;
    int countGroups = listGroups != null ? listGroups.Count : 0;
    int countExists = listExists != null ? listExists.Count : 0;

    StartSet startSet = null;
    int attempt = 0;
    int attemptCount = count + 3;

    do
    {
      for (int index = 0; index < count; index++)
      {
        CellsPattern exists = index < countExists ? (CellsPattern)listExists[index] : null;
        GroupPattern groups = index < countGroups ? (GroupPattern)listGroups[index] : null;
        CountPattern counts = index < countCounts ? (CountPattern)listCounts[index] : null;

        if (exists != null)
        {
          if (startSet == null || listNewGames.Contains(startSet))
            startSet = GenerateGame(exists, mustBeSolved, true);
        }

        if (groups != null)
        {
          if (startSet == null || listNewGames.Contains(startSet))
            startSet = GenerateGame(groups, mustBeSolved, true);
        }

        if (counts != null)
        {
          if (startSet == null || listNewGames.Contains(startSet))
            startSet = GenerateGame(counts, mustBeSolved, true);
        }

        if (startSet != null && !listNewGames.Contains(startSet))
          listNewGames.Add(startSet);
        if (listNewGames.Count == count)
          break;

        attempt++;
        startSet = null;
      }
    }
    while ((listNewGames.Count < count) && (attempt < attemptCount));

    return listNewGames;
  }

  public ArrayList GenerateGames(ArrayList listNewGames,
                                 int count,
                                 int countMin,
                                 int countMax,
                                 bool mustBeSolved)
  {
    int attempt = 0;
    // Allows count + 1 tries, so failures or duplicates can leave the list short.
    int attemptCount = count + 1;

    do
    {
      StartSet startSet = GenerateGame(countMin, countMax, mustBeSolved, true);

      if (startSet != null && !listNewGames.Contains(startSet))
        listNewGames.Add(startSet);
      attempt++;
    }
    while ((listNewGames.Count < count) && (attempt < attemptCount));

    return listNewGames;
  }

  public ArrayList GenerateGames(ArrayList listNewGames,
                                 int count,
                                 GamePattern pattern,
                                 bool mustBeSolved)
  {
    int attempt = 0;
    int attemptCount = count + 1;

    do
    {
      StartSet startSet = GenerateGame(pattern, mustBeSolved, true);

      if (startSet != null && !listNewGames.Contains(startSet))
        listNewGames.Add(startSet);
      attempt++;
    }
    while ((listNewGames.Count < count) && (attempt < attemptCount));

    return listNewGames;
  }

  /// <summary>
  /// Rejects excepted or already played grids. It then needs a solver success in solving mode, or
  /// else the pair test, which a null pairs array passes.
  /// </summary>
  private StartSet ProcessDigits(bool mustBeSolved)
  {
    byte[,] digits = toclear;

    if (GameFinder.InExcepts(digits) || GameFinder.IsPlayed(digits))
      return null;

    if (!(mustBeSolved ? GameSolver.ResolveGame(digits, false) : CanClear))
      return null;

    return new StartSet(digits);
  }

  private bool CanClear
  {
    get  {  return pairs == null || GameTester.CanClear(toclear, pairs);  }
  }

  /// <summary>
  /// Always searches in solving mode first. The non-solving search runs only when that fails and
  /// the caller does not require a solvable game.
  /// </summary>
  private StartSet FindMatched(bool mustBeSolved)
  {
    StartSet set = FindMatched(true, false, false);

    if (set == null && !mustBeSolved)
      return FindMatched(false, false, false);

    return set;
  }

  /// <summary>
  /// The flags select the stage: base list (mixDigits false), dynamic (both true) or mixed
  /// (mixDigits true, dynList false). A stage that finds nothing recurses into the next stage in
  /// that order, and the mixed stage ends with null.
  /// </summary>
  private StartSet FindMatched(bool mustBeSolved, bool mixDigits, bool dynList)
  {
    if (!GenerateNewGame)
      return null;

    StartSet startSet = null;
    ArrayList cellsList = GameFinder.cellsList;
    // This reference is taken before CreateMixedDigits runs. The dynamic list is cleared and
    // refilled in place, so the reference still sees the new contents.
    ArrayList digitsList = !mixDigits ? listDigit.list : dynList ? listDynam : listMixed;

    if (mixDigits)
    {
      if (dynList || CanAddMixedDigits)
        CreateMixedDigits(dynList);
    }
    
    int countCells = cellsList.Count;
    int countDigits = digitsList.Count;
    RandomList cellsRandom = new RandomList(cellsList);
    RandomList digitsRandom = new RandomList(digitsList);
    DateTime startTime = DateTime.Now;

    foreach (CellsPattern cellsSet in cellsRandom)
    {
      // Failure flags on a pattern count only while the stored list size equals the current size,
      // so growing a list makes them stale. The dynamic stage skips no pattern.
      if (!mixDigits && cellsSet.IsSetForDigitCount == countDigits)
      {
        if (mustBeSolved && cellsSet.HasNotForMustBeSolvedInDigit)
          continue;
        if (!mustBeSolved && cellsSet.HasNotForNewGeneratedInDigit)
          continue;
      }
      else if (!dynList && cellsSet.IsSetForMixedCount == countDigits)
      {
        if (mustBeSolved ? cellsSet.HasNotForMustBeSolvedInMixed : cellsSet.HasNotForNewGeneratedInMixed)
          continue;
      }

      foreach (DigitSet digitSet in digitsRandom)
      {
        digitSet.GetDigits(digits);

        cellsSet.MaskDigits(digits, toclear);

        if (!mustBeSolved)
          pairs = GameTester.GetPairs(digitSet);

        if ((startSet = ProcessDigits(mustBeSolved)) != null)
          {
          // A found game is saved when the matching auto flag is set, and PatternChanged fires
          // only if SaveGame returns true.
          if (mustBeSolved && autoAddSolved || !mustBeSolved && autoSaveClear)
            if (Game.SaveGame(startSet, mustBeSolved, true))
              if (PatternChanged != null)
                PatternChanged(cellsSet);

          return startSet;
        }
      }

      if (!mixDigits)
      {
        cellsSet.IsSetForDigitCount = countDigits;

        if (mustBeSolved)
          cellsSet.HasNotForMustBeSolvedInDigit = true;
        else
          cellsSet.HasNotForNewGeneratedInDigit = true;

      } else if (!dynList)
      {
        cellsSet.IsSetForMixedCount = countDigits;

        if (mustBeSolved)
          cellsSet.HasNotForMustBeSolvedInMixed = true;
        else
          cellsSet.HasNotForNewGeneratedInMixed = true;
      }
    }

    // Runs once per setting of setMixedCount and clears it. It times a full unsuccessful pass,
    // since a success returns earlier, and a zero time becomes 7 to avoid dividing by zero. With
    // 1000 combinations in 100 ms, the raw mixed cap is 677 * 1000 / 100 = 6770; from 777 ms up it
    // is minMixed / 3. The dynamic cap is at most the digit count and twice the raw mixed cap.
    // Each cap is averaged with a previous positive value and clamped to its bounds.
    if (setMixedCount)
    {
      setMixedCount = false;

      int prevCount = maxMixedCount;
      int dynamCount = maxDynamCount;

      int alls = countDigits * countCells;
      double time = (DateTime.Now - startTime).TotalMilliseconds;

      if (time == 0)
        time = 7;

      maxMixedCount = time < 777 ? (int)((777 - time) * alls / time) : minMixed / 3;
      maxDynamCount = Math.Min(countDigits, maxMixedCount * 2);

      if (prevCount > 0)
        maxMixedCount = (maxMixedCount + prevCount) / 2;
      if (maxMixedCount < minMixed)
        maxMixedCount = minMixed;
      if (maxMixedCount > maxMixed)
        maxMixedCount = maxMixed;

      if (dynamCount > 0)
        maxDynamCount = (maxDynamCount + dynamCount) / 2;
      if (maxDynamCount < minDynam)
        maxDynamCount = minDynam;
      if (maxDynamCount > maxDynam)
        maxDynamCount = maxDynam;
    }

    return !mixDigits || dynList ? FindMatched(mustBeSolved, true, !dynList) : null;
  }

  private StartSet FindMatched(GamePattern pattern,
                               bool mustBeSolved)
  {
    return GameFinder.CountPatterns(pattern) <= 0 ? null :
           FindMatched(mustBeSolved);
  }

  private StartSet FindMatched(int minCount,
                               int maxCount,
                               bool mustBeSolved)
  {
    return GameFinder.CountPatterns(minCount, maxCount) <= 0 ? null :
           FindMatched(mustBeSolved);
  }

  public static bool CanAddMixedDigits  {  get  {  return listMixed.Count < maxMixedCount;  }}
  public static bool CanAddDynamDigits  {  get  {  return listDynam.Count < maxDynamCount;  }}

  public static bool CanAddNewDigits(bool dynList)
  {
    return !dynList ? CanAddMixedDigits : CanAddDynamDigits;
  }

  /// <summary>
  /// Synchronized locks the instance for the call. A mixed fill returns at once when full, while a
  /// dynamic fill empties listDynam first. Base sets are visited until one reports that filling
  /// must stop.
  /// </summary>
  [MethodImpl(MethodImplOptions.Synchronized)]
  public void CreateMixedDigits(bool dynList)
  {
    if (!dynList && !CanAddMixedDigits)
      return;

    if (dynList)
      listDynam.Clear();

    foreach (DigitSet digitSet in listDigit)
      if (CreateMixedDigits(digitSet, dynList))
        return;
  }

  /// <summary>
  /// Returns true to stop the whole fill when the target list is full, or in mixed mode when this
  /// base set has more than 33 pairs. Otherwise it makes up to two tries at one new grid and
  /// returns false.
  /// </summary>
  private bool CreateMixedDigits(DigitSet digitSet, bool dynList)
  {
    GameTester.GetPairs(digitSet);

    if (!CanAddNewDigits(dynList) || !dynList && digitSet.PairsCount > 33)
      return true;

    // Next(1, 8) gives 1..7 and even values are raised by one, so the round count is always 1, 3,
    // 5 or 7.
    int mixCount = random.Next(1, 8);

    if (mixCount % 2 == 0)
      mixCount++;

    ArrayList destSet = dynList ? listDynam : listMixed;

    // i counts grids still wanted (one) and t counts tries left (two). Each try restarts from the
    // base grid, and a result already in any of the three lists is dropped.
    for (int i = 1, t = i * 2; (i > 0) && (t > 0); t--)
    {
      if (!CanAddNewDigits(dynList))
        return true;

      digitSet.GetDigits(digits);
      MixDigits(mixCount);
      DigitSet newDigits = new DigitSet(digits);

      if (!listDynam.Contains(newDigits) &&
          !listMixed.Contains(newDigits) &&
          !listDigit.Contains(newDigits))
      {
        destSet.Add(newDigits);
        i--;
      }
    }
    
    return false;
  }

  /// <summary>
  /// Each round swaps bands and stacks, reflects, swaps two lines inside one band and two columns
  /// inside the stack of the same index, then reflects again. The swaps leave every row, column and
  /// box holding the same digits.
  /// </summary>
  private void MixDigits(int mixCount)
  {
    while (--mixCount >= 0)
    {
      SwapGroups();
      Reflection();
      SwapInSets();
      Reflection();
    }
  }

  private void SwapGroups()
  {
    int item1, item2;

    GetSwapItems(out item1, out item2);
    SwapLines(item1 * 3, item2 * 3, 3);

    GetSwapItems(out item1, out item2);
    SwapColumns(item1 * 3, item2 * 3, 3);
  }

  private void SwapInSets()
  {
    int item1, item2;

    int blockIndex = random.Next(3) * 3;

    GetSwapItems(out item1, out item2);
    SwapLines(blockIndex + item1, blockIndex + item2);

    GetSwapItems(out item1, out item2);
    SwapColumns(blockIndex + item1, blockIndex + item2);
  }

  private void SwapLines(int line1, int line2)
  {
    SwapLines(line1, line2, 1);
  }

  private void SwapColumns(int column1, int column2)
  {
    SwapColumns(column1, column2, 1);
  }

  private void SwapLines(int itemFrom1, int itemFrom2, int count)
  {
    for (int i = 0; i < count; i++)
      for (int j = 0; j < 9; j++)
        SwapItems(ref digits[itemFrom1 + i, j], ref digits[itemFrom2 + i, j]);
  }

  private void SwapColumns(int itemFrom1, int itemFrom2, int count)
  {
    for (int i = 0; i < count; i++)
      for (int j = 0; j < 9; j++)
        SwapItems(ref digits[j, itemFrom1 + i], ref digits[j, itemFrom2 + i]);
  }

  private static void SwapItems(ref byte item1, ref byte item2)
  {
    byte temp = item1;

    item1 = item2;
    item2 = temp;
  }

  private void GetSwapItems(out int item1, out int item2)
  {
    item1 = random.Next(3);

    do
    {
      item2 = random.Next(3);
    }
    while (item2 == item1);
  }

  /// <summary>
  /// Passes one of the single-bit values 1 to 64 as the mode, and the returned array replaces
  /// digits.
  /// </summary>
  private void Reflection()
  {
    digits = DigitsService.RotateReflectDigits(digits, 1 << random.Next(7));
  }
}
