/*
 * Shows game patterns as small digit grids (ShowDigits) in a ControlList. Each item's caption
 * gives the pattern's count and, when check boxes are on, its match and ready counts from the
 * shared GameFinder. Subclasses pick the grid shape and cell size and pass the grid to the
 * protected AddGamePattern, which stores the pattern in the grid's Tag, so SelectedPattern and
 * SelectedValue return it. Delimiter is a separate panel that draws a sunken line inset by a gap
 * on both sides.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Collections;

// Base class for Count, Group and Cells Lists
internal abstract class PatternList : ControlList
{
   protected GameFinder gameFinder = BaseGameForm.GameFinder;

   protected static  Font font;

   /// <summary>
   /// Sets the shared font and ControlListItem.CellPadding once, before any list is created.
   /// </summary>
   static PatternList()
   {
      font = Fonts.GetFont("Arial", 8.0f);
      ControlListItem.CellPadding = new Size(6, 4);
   }

   protected PatternList(bool withCheck) : base(withCheck)
   {
      // Overrides the base default of 4x4.
      CellSpacing = new Size(2, 4); // viz, up down gap
   }

   public abstract void AddGamePattern(GamePattern pattern);

   protected virtual void AddGamePattern(GamePattern pattern, ShowDigits showDigits)
   {
      showDigits.GradColor2 = Color.WhiteSmoke;
      DigitsHolder.RemoveFromRefreshList(showDigits);
      // SelectedValue returns this Tag, so it has to be set for SelectedPattern to work.
      showDigits.Tag = pattern;
      pattern.GetDigits(showDigits.digits);
      Add(showDigits, GetPatternText(pattern));
   }

   // Public methods

   public string GetPatternText(GamePattern pattern)
   {
      // Example: count 5 with 12 matches gives "5. 12:" plus the ready number, and with 120
      // matches the space is dropped, "5.120:". With no matches the second number is read from
      // gameFinder.MatchCount after the call, as in "5: 4". Group patterns get no ready suffix,
      // and without check boxes the result is null.
      if (withCheck && pattern != null)
      {
         int currentCount = pattern.Count;
         int cMatchCount = gameFinder.CountMatched(pattern, true, false, true);
         int cReadyCount = gameFinder.MatchCount;

         string s = currentCount.ToString()
                    + (cMatchCount > 0
                       ? (cMatchCount > 99 ? "." : ". ") + cMatchCount
                       : (cReadyCount > 99 ? ":" : ": ") + cReadyCount);

         if (cMatchCount > 0
             && !(pattern is GroupPattern))
         {
            s += ":" + cReadyCount;
         }

         return s;
      }

      return null;
   }

   /// <summary>
   /// Does nothing without check boxes; otherwise rebuilds every caption from its item's InnerTag.
   /// </summary>
   public void SetPatternsText()
   {
      if (!withCheck)
      {
         return;
      }

      IEnumerator e = GetEnumerator();

      while (e.MoveNext())
      {
         ControlListItem c = (ControlListItem) e.Current;
         c.Text = GetPatternText((GamePattern) c.InnerTag);
      }
   }

   public void SetPatternText(GamePattern pattern)
   {
      if (pattern != null)
      {
         SetItemText(pattern, GetPatternText(pattern));
      }
   }

   public GamePattern SelectedPattern
   {
      get { return (GamePattern) SelectedValue; }
   }
}

// Count Patterns List
internal class DigitsList : PatternList
{
   public DigitsList(bool withCheck) : base(withCheck)
   {
   }

   public override void AddGamePattern(GamePattern pattern)
   {
      ShowDigits sd = new ShowDigits(2, 9);
      sd.DigitFont = font;
      // Cells are larger when Program.LargeFonts is set.
      sd.SetCellSize((Program.LargeFonts) ? 18 : 16);
      base.AddGamePattern(pattern, sd);
   }
}

// Group Patterns List
internal class GroupsList : PatternList
{
   public GroupsList(bool withCheck) : base(withCheck)
   {
   }

   public override void AddGamePattern(GamePattern pattern)
   {
      ShowDigits sd = new ShowDigits(3);
      sd.DigitFont = font;
      sd.SetCellSize((Program.LargeFonts) ? 18 : 16);
      base.AddGamePattern(pattern, sd);
   }
}

// Cells Patterns List
internal class PCellsList : PatternList
{
   public PCellsList(bool withCheck) : base(withCheck)
   {
   }

   public override void AddGamePattern(GamePattern pattern)
   {
      ShowDigits sd = new ShowDigits(9);
      sd.DigitFont = font;
      sd.SetCellSize((Program.LargeFonts) ? 13 : 11);
      base.AddGamePattern(pattern, sd);
   }
}

// Panel to serve delimiting
internal class Delimiter : Panel
{
   /// <summary>
   /// Two transparent side panels of width gap squeeze the filling sunken label, so the line stops
   /// gap pixels short of each edge; the panel is 2 px high.
   /// </summary>
   public Delimiter(int gap, DockStyle dock)
   {
      Control borderL = new Panel();
      borderL.Parent = this;
      borderL.BackColor = Color.Transparent;
      Control borderR = new Panel();
      borderR.Parent = this;
      borderR.BackColor = Color.Transparent;
      Dock = dock;
      Height = 2;
      TabStop = false;
      borderL.Width = borderR.Width = gap;
      borderL.Dock = DockStyle.Left;
      borderR.Dock = DockStyle.Right;

      Label l = new Label();
      l.Parent = this;
      l.Dock = DockStyle.Fill;
      l.BorderStyle = BorderStyle.Fixed3D;
   }
}
