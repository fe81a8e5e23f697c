/*
 * Finds groups of cells in a full grid where two parallel lines hold the same digits at matching
 * positions, and checks whether a partly cleared grid keeps a filled cell in each group. GetPairs
 * stores the grid in digits and runs four search shapes over every band and stack in both
 * directions. Each hit becomes eight 1-based cell positions, with zero marking an unused slot. The
 * pairSet and pairPos arrays are scratch buffers filled by the shapes before CompareAndAddPairs.
 */
using System.Collections;

internal class GameTester
{
  private byte[,] digits;

  private byte[] pairSet1 = new byte[4];
  private byte[] pairSet2 = new byte[4];
  private byte[] pairPos1 = new byte[4];
  private byte[] pairPos2 = new byte[4];

  private ArrayList listPairs = new ArrayList();

  public GameTester()
  {
  }

  /// <summary>
  /// For each eight-byte group, pairCount reaches 0 only when every used position is empty in
  /// filled, and that fails the grid. A group that keeps a filled cell can still fail in
  /// CanClearComplemented. pairs must not be null.
  /// </summary>
  public bool CanClear(byte[,] filled, byte[] pairs)
  {
    int nPair = 0;
    int pairCount = 8;

    for(; nPair < (pairs.Length / 8); nPair++)
    {
      int start = nPair * 8;
      pairCount = 8;

      for(int i = start; i < start + 8; i++)
      {
        byte pair = pairs[i];
          
        if (pair == 0)
        {
          pairCount--;
          continue;
        }

        int line, column;

        GetPos(pair, out line, out column);

        if (filled[line, column] > 0)
          break;

        pairCount--;
      }

      if (pairCount == 0 || !CanClearComplemented(filled, pairs, nPair))
        return false;
    }

    return true;
  }

  /// <summary>
  /// Groups whose two lines lie in different bands or stacks pass. Otherwise the remaining cells of
  /// both lines are checked.
  /// </summary>
  private bool CanClearComplemented(byte[,] filled, byte[] pairs, int index)
  {
    int set1, set2, inSet; bool vertical;
    GetComplemented(pairs, index, out set1, out set2, out inSet, out vertical);

    int block1 = set1 / 3;
    int block2 = set2 / 3;

    return block1 != block2 || CanClear(filled, set1, set2, inSet, vertical);
  }

  /// <summary>
  /// The first used slot and its neighbour share a column exactly when the group runs down columns.
  /// set1 and set2 come from the first used slot of each half, and inSet holds one bit per position
  /// covered by the first half.
  /// </summary>
  private void GetComplemented(byte[] pairs, int index, out int set1, out int set2, out int inSet, out bool vertical)
  {
    set1 = set2 = inSet = 0;
    bool first = vertical = true;

    int start = index * 8;
    int it = start;
    int half = start + 4;

    for (; it < start + 8; it++)
    {
      byte pair = pairs[it];

      if (pair == 0)
        continue;

      int line, column;

      GetPos(pair, out line, out column);

      if (first)
      {
        int ln, cl;

        GetPos(pairs[it + 1], out ln, out cl);
        vertical = cl == column;

        set1 = vertical ? column : line;
        first = false;
      }

      if (it < half)
      {
          inSet |= 1 << (vertical ? line : column);
      } else
      {
        set2 = vertical ? column : line;
        break;
      }
    }
  }

  /// <summary>
  /// padWeight starts at 18, two per position. Covered positions and each empty cell of the two
  /// lines take one off, and the scan stops at the first filled cell. It therefore reaches 0 only
  /// when every uncovered cell is empty, as in 18 - 4 - 14 for two covered positions.
  /// </summary>
  private bool CanClear(byte[,] filled, int set1, int set2, int inSet, bool vertical)
  {
    int padWeight = 18;

    for (int i = 0; i < 9; i++)
    {
      if ((inSet & (1 << i)) != 0)
      {
        padWeight--;
        padWeight--;
      } else if (vertical)
      {
        if (filled[i, set1] != 0)
          break;
        padWeight--;
        if (filled[i, set2] != 0)
          break;
        padWeight--;
      } else
      {
        if (filled[set1, i] != 0)
          break;
        padWeight--;
        if (filled[set2, i] != 0)
          break;
        padWeight--;
      }
    }
    
    return padWeight > 0;
  }

  /// <summary>
  /// A PairsCount of -1 marks a set not yet computed. The count is read from listPairs right after
  /// the search, so the two stay in step.
  /// </summary>
  public byte[] GetPairs(DigitSet digitSet)
  {
    if (digitSet.PairsCount == -1)
    {
      digitSet.Pairs = GetPairs(digitSet.Digits);
      digitSet.PairsCount = PairsCount;
    }

    return digitSet.Pairs;
  }

  /// <summary>
  /// An empty result gives null, not an empty array.
  /// </summary>
  public byte[] GetPairs(byte[,] digits)
  {
    ArrayList list = listPairs;

    this.digits = digits;
    list.Clear();
    
    FindPairs(false);
    FindPairs(true);

    int count = PairsCount;

    if (count == 0)
      return null;

    byte[] bytes = new byte[8 * count];
    IEnumerator it = list.GetEnumerator();
    int nPair = 0;

    while (it.MoveNext())
    {
      byte[] pair = (byte[])it.Current;
      pair.CopyTo(bytes, nPair * 8);
      nPair++;
    }

    return bytes;
  }

  public int PairsCount { get { return listPairs.Count; } }

  /// <summary>
  /// Sorts four digits in ascending order while skipping leading zero slots, which works because
  /// the shapes leave only slot 0, or slots 0 and 1, unused.
  /// </summary>
  private void SortPairs(byte[] bytes)
  {
    if (bytes[0] > 0)
    {
      CompareExchange(ref bytes[0], ref bytes[1]);
      CompareExchange(ref bytes[0], ref bytes[2]);
      CompareExchange(ref bytes[0], ref bytes[3]);
    }
    if (bytes[1] > 0)
    {
      CompareExchange(ref bytes[1], ref bytes[2]);
      CompareExchange(ref bytes[1], ref bytes[3]);
    }
    CompareExchange(ref bytes[2], ref bytes[3]);
  }

  private void CompareExchange(ref byte byte1, ref byte byte2)
  {
    if (byte1 > byte2)
    {
      byte temp = byte1;
      byte1 = byte2;
      byte2 = temp;
    }
  }

  public void GetPos(byte position, out int line, out int column)
  {
    position--;
    line = position / 9;
    column = position % 9;
  }

  private byte GetDigit(int line, int column)
  {
    return (byte)(digits[line, column] & 0x0F);
  }

  private byte GetPos(int line, int column)
  {
    return (byte)(DigitsService.CellIndex(line, column) + 1);
  }

  private void ClearPairs()
  {
    byte[] list1 = pairSet1;
    byte[] list2 = pairSet2;
    byte[] pos1 = pairPos1;
    byte[] pos2 = pairPos2;
    list1[0] = list1[1] = 0;
    list2[0] = list2[1] = 0;
    pos1[0] = pos1[1] = 0;
    pos2[0] = pos2[1] = 0;
  }

  /// <summary>
  /// Sorting works on copies, so pairPos keeps its alignment with pairSet. On a match, the eight
  /// positions of both lines are stored.
  /// </summary>
  private void CompareAndAddPairs()
  {
    byte[] pairs = new byte[4];
    byte[] pairsSet = new byte[4];

    pairSet1.CopyTo(pairs, 0);
    pairSet2.CopyTo(pairsSet, 0);
    
    SortPairs(pairs);
    SortPairs(pairsSet);

    if (pairs[0] == pairsSet[0] &&
        pairs[1] == pairsSet[1] &&
        pairs[2] == pairsSet[2] &&
        pairs[3] == pairsSet[3] )
  {
      byte[] pairPos = new byte[8];

      pairPos1.CopyTo(pairPos, 0);
      pairPos2.CopyTo(pairPos, 4);
      listPairs.Add(pairPos);
    }
  }

  private void FindPairs(bool vertical)
  {
    FindPairs(0, vertical);
    FindPairs(1, vertical);
    FindPairs(2, vertical);
  }

  /// <summary>
  /// Per band or stack, the shapes compare two cells in different boxes, one cell from each box,
  /// three-cell runs of two lines from different boxes, and four cells with two in one box.
  /// </summary>
  private void FindPairs(int block, bool vertical)
  {
    FindPairs1(block, vertical);
    FindPairs2(block, vertical);
    FindPairs3(block, vertical);
    FindPairs4(block, vertical);
  }

  private void FillPairs(int item, int index, int sets1, int sets2, bool vertical)
  {
    byte[] list1 = pairSet1;
    byte[] list2 = pairSet2;
    byte[] pos1 = pairPos1;
    byte[] pos2 = pairPos2;

    if (vertical)
    {
      list1[item] = GetDigit(index, sets1);
      list2[item] = GetDigit(index, sets2);
      pos1[item] = GetPos(index, sets1);
      pos2[item] = GetPos(index, sets2);
    }
    else
    {
      list1[item] = GetDigit(sets1, index);
      list2[item] = GetDigit(sets2, index);
      pos1[item] = GetPos(sets1, index);
      pos2[item] = GetPos(sets2, index);
    }
  }

  private void FindPairs1(int block, bool vertical)
  {
    // ClearPairs runs once per block and only slots 2 and 3 are written, so slots 0 and 1 stay
    // zero for all three line pairs.
    ClearPairs();

    int set1 = block * 3;
    int set2 = set1 + 1;
    int set3 = set2 + 1;

    FindPairs1(set1, set2, vertical);
    FindPairs1(set1, set3, vertical);
    FindPairs1(set2, set3, vertical);
  }

  private void FindPairs1(int sets1, int sets2, bool vertical)
  {
    for (int index2 = 0; index2 < 6; index2++)
    {
      FillPairs(2, index2, sets1, sets2, vertical);

      // index3 starts at the box after index2's box, so index2 4 gives a start of 6.
      for (int index3 = (index2 / 3) * 3 + 3; index3 < 9; index3++)
      {
        FillPairs(3, index3, sets1, sets2, vertical);
        CompareAndAddPairs();
      }
    }
  }

  private void FindPairs2(int block, bool vertical)
  {
    ClearPairs();

    int set1 = block * 3;
    int set2 = set1 + 1;
    int set3 = set2 + 1;

    FindPairs2(set1, set2, vertical);
    FindPairs2(set1, set3, vertical);
    FindPairs2(set2, set3, vertical);
  }

  private void FindPairs2(int sets1, int sets2, bool vertical)
  {
    for (int index1 = 0; index1 < 3; index1++)
    {
      FillPairs2(index1 , sets1, sets2, vertical);

      for (int index2 = 3; index2 < 6; index2++)
      {
        FillPairs2(index2, sets1, sets2, vertical);

        for (int index3 = 6; index3 < 9; index3++)
        {
          FillPairs2(index3, sets1, sets2, vertical);
          CompareAndAddPairs();
        }
      }
    }
  }

  private void FillPairs2(int index, int sets1, int sets2, bool vertical)
  {
    FillPairs(index / 3 + 1, index, sets1, sets2, vertical);
  }

  private void FindPairs3(int block, bool vertical)
  {
    ClearPairs();

    for (int index2 = 0; index2 < 6; index2++)
    {
      FillPairs3(pairSet1, pairPos1, block, index2, vertical);

      for (int index3 = (index2 / 3) * 3 + 3; index3 < 9; index3++)
      {
        FillPairs3(pairSet2, pairPos2, block, index3, vertical);
        CompareAndAddPairs();
      }
    }
  }

  private void FillPairs3(byte[] pairSet, byte[] pairPos,
                          int block, int index, bool vertical)
  {
    int set1 = block * 3;
    int set2 = set1 + 1;
    int set3 = set2 + 1;

    if (vertical)
    {
      pairSet[1] = GetDigit(index, set1);
      pairSet[2] = GetDigit(index, set2);
      pairSet[3] = GetDigit(index, set3);
      pairPos[1] = GetPos(index, set1);
      pairPos[2] = GetPos(index, set2);
      pairPos[3] = GetPos(index, set3);
    } else
    {
      pairSet[1] = GetDigit(set1, index);
      pairSet[2] = GetDigit(set2, index);
      pairSet[3] = GetDigit(set3, index);
      pairPos[1] = GetPos(set1, index);
      pairPos[2] = GetPos(set2, index);
      pairPos[3] = GetPos(set3, index);
    }
  }

  /// <summary>
  /// There is no ClearPairs here, because every round writes all four slots.
  /// </summary>
  private void FindPairs4(int block, bool vertical)
  {
    int set1 = block * 3;
    int set2 = set1 + 1;
    int set3 = set2 + 1;

    FindPairs4(set1, set2, vertical);
    FindPairs4(set1, set3, vertical);
    FindPairs4(set2, set3, vertical);
  }

  private void FindPairs4(int sets1, int sets2, bool vertical)
  {
    for (int index1 = 0; index1 < 3; index1++)
    {
      int index1b = (index1 + 1) % 3;
      int index1c = (index1b + 1) % 3;

      for (int index1a = 0; index1a < 3; index1a++)
      {
        FillPairs4(index1 * 3 + index1a, sets1, sets2, vertical);

        for (int index2 = 0; index2 < 3; index2++)
        {
          FillPairs(2, index1b * 3 + index2, sets1, sets2, vertical);

          for (int index3 = 0; index3 < 3; index3++)
          {
            FillPairs(3, index1c * 3 + index3, sets1, sets2, vertical);
            CompareAndAddPairs();
          }
        }
      }
    }
  }

  private void FillPairs4(int index1, int sets1, int sets2, bool vertical)
  {
    // The partner cell lies in the same box and wraps from last to first, so 4 pairs with 5 and 5
    // pairs with 3.
    int index1b = index1 % 3 == 2 ? index1 - 2 : index1 + 1;

    FillPairs(0, index1, sets1, sets2, vertical);
    FillPairs(1, index1b, sets1, sets2, vertical);
  }
}
