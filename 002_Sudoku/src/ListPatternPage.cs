/*
 * Shows one kind of game pattern in a PatternList as a new-game page, passes the list's selection,
 * activation and checked-change events on as the page's own, and keeps match and ready counts for
 * the selected pattern and for all checked patterns together. Filling runs BeforeFill, FillItems
 * and AfterFill in that order: clear the list and reset counters, add each pattern from
 * listPattern that passes IsToAddItem, then lay out and select the first item so the counts start
 * filled. Deleting asks this page for consent, removes the pattern from listPattern and announces
 * the change through NewGameForm.ListChanged; a change named "Common" makes the next Selected call
 * refill the list.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

// Base class for Count, Group and Cells Pages
internal abstract class ListPatternPage : NewGamePage
{
   /// <summary>
   /// Subscribers attach straight to the list's event fields, so the list itself calls them.
   /// </summary>
   public override event EventHandler ItemSelected
   {
      add { patternList.ItemSelected += value; }
      remove { patternList.ItemSelected -= value; }
   }

   public override event EventHandler ItemActivate
   {
      add { patternList.ItemActivate += value; }
      remove { patternList.ItemActivate -= value; }
   }

   public override event EventHandler ItemsChanged
   {
      add { patternList.CheckedChanged += value; }
      remove { patternList.CheckedChanged -= value; }
   }

   protected override void BeforeFill()
   {
      base.BeforeFill();
      patternList.ClearList();
      checkedMatchCount = 0;
      checkedReadyCount = 0;
      currentMatchCount = 0;
      currentReadyCount = 0;
      checkedCount = 0;
      matchCount = 0;
      readyCount = 0;
   }

   protected override void FillItems()
   {
      // fill in list
      IEnumerator li = listPattern.GetEnumerator();

      while (li.MoveNext())
      {
         GamePattern p = (GamePattern) li.Current;

         if (IsToAddItem(p))
         {
            patternList.AddGamePattern(p);
         }
      }
   }

   protected override void AfterFill()
   {
      PatternList pl = patternList;

      pl.LayoutControls();

      if (TotalCount > 0)
      {
         pl.SelectedIndex = 0;
         // Runs the selection handler so the current counts describe the first pattern.
         List_ItemSelected(pl, EventArgs.Empty);
      }
   }

   /// <summary>
   /// A pending refill takes priority over a caption refresh, and both flags are cleared
   /// afterwards.
   /// </summary>
   public override void Selected()
   {
      if (refreshList)
      {
         FillData();
      }
      else if (updatePatternsText)
      {
         SetPatternsText();
      }

      updatePatternsText = false;
      refreshList = false;
      base.Selected();
   }

   /// <summary>
   /// For the selected item or page, gives the checked and total counts followed by the match text;
   /// for all-pages info, just the checked count; otherwise an empty string.
   /// </summary>
   public override string GetInfoFor(InfoItem infoItem)
   {
      string s = "";

      switch (infoItem)
      {
         case InfoItem.SelectedItem:
         case InfoItem.SelectedPage:
            if (TotalCount > 0)
            {
               s = Local.GetInfoString("Checked", checkedCount, TotalCount) + ". "
                   + NewGamePage.GetMatchString(readyCount, matchCount);
            }
            break;

         case InfoItem.AllPagesInfo:
            s = checkedCount.ToString();
            break;
      }

      return s;
   }

   /// <summary>
   /// refreshList is set by a "Common" list change and read in Selected; updatePatternsText is set
   /// from outside through UpdatePatternsText.
   /// </summary>
   private bool refreshList;
   private PatternList patternList;
   private bool updatePatternsText;

   protected ItemList listPattern;
   protected GamePattern gamePattern;
   /// <summary>
   /// Totals for all checked patterns, and counts for the pattern that is selected now; matchCount
   /// and readyCount are the ones shown.
   /// </summary>
   protected int checkedMatchCount, checkedReadyCount, checkedCount;
   protected int currentMatchCount, currentReadyCount;
   protected int matchCount, readyCount;

   protected ListPatternPage(string name, PatternList patternList) : base(name)
   {
      this.patternList = patternList;
      CreateControls();
      patternList.Focus();
      refreshList = false;
      NewGameForm.ListChanged += new NamedEvent(Lists_ListChanged);
   }

   public bool UpdatePatternsText
   {
      set { updatePatternsText = value; }
   }

   public int TotalCount
   {
      get { return patternList.ControlsCount; }
   }

   public override int SelectedCount
   {
      get { return patternList.CheckedCount; }
   }

   public ArrayList CheckedPatterns
   {
      get { return patternList.CheckedItems; }
   }

   public void SetPatternText(GamePattern pattern)
   {
      patternList.SetPatternText(pattern);
   }

   public void SetPatternsText()
   {
      patternList.SetPatternsText();
   }

   public GamePattern SelectedPattern
   {
      get { return patternList.SelectedPattern; }
   }

   // Private methods

   private void SetMatchedCount()
   {
      // Shows the checked totals only when some items are checked and the selected one is among
      // them; otherwise it shows the selected pattern's own counts.
      if (checkedCount > 0 && patternList.SelectedIsChecked)
      {
         matchCount = checkedMatchCount;
         readyCount = checkedReadyCount;
      }
      else
      {
         matchCount = currentMatchCount;
         readyCount = currentReadyCount;
      }
   }

   // Event handlers

   private void List_ItemSelected(object sender, EventArgs ea)
   {
      gamePattern = SelectedPattern;
      gameFinder.CountMatched(gamePattern);
      currentMatchCount = gameFinder.MatchCount;
      currentReadyCount = gameFinder.ReadyCount;
      SetMatchedCount();
   }

   /// <summary>
   /// Sums over every checked pattern: two checked patterns with 3 and 5 matches give
   /// checkedMatchCount 8.
   /// </summary>
   private void List_CheckedChanged(object sender, EventArgs ea)
   {
      checkedCount = SelectedCount;
      checkedMatchCount = 0;
      checkedReadyCount = 0;
      IEnumerator ce = CheckedPatterns.GetEnumerator();

      while (ce.MoveNext())
      {
         gameFinder.CountMatched((GamePattern) ce.Current);
         checkedMatchCount += gameFinder.MatchCount;
         checkedReadyCount += gameFinder.ReadyCount;
      }

      SetMatchedCount();
   }

   private void List_ItemDeleted(object item, EventArgs ea)
   {
      GamePattern p = (GamePattern) item;
      listPattern.Remove(p);
      // Recomputes the totals, because the removed pattern may have been checked.
      List_CheckedChanged(null, null);

      if (NewGameForm.ListChanged != null)
      {
         NewGameForm.ListChanged (this.Name);
      }
   }

   private void List_ItemDeleting(object item, CancelEventArgs ea)
   {
      // Refuses when the selected pattern has ready games, when the list already set Cancel for a
      // plain Delete, or when the pattern forbids deletion, so only Ctrl+Delete can remove a
      // pattern.
      ea.Cancel = (currentReadyCount > 0
                   || ea.Cancel
                   || !(((GamePattern) item).CanDelete));
   }

   private void Lists_ListChanged(string name)
   {
      if (name == "Common")
      {
         refreshList = true;
      }
   }

   // Controls

   protected void CreateControls()
   {
      // Docks the list to fill the page, wires the selection, check and delete handlers, and makes
      // the list the focused control.
      PatternList pl = patternList;
      pl.Parent = this;
      pl.Dock = DockStyle.Fill;
      pl.CellSpacing = new Size(2, 2);
      pl.ItemSelected += new EventHandler(List_ItemSelected);
      pl.CheckedChanged += new EventHandler(List_CheckedChanged);

      pl.CanDelete = true;
      pl.ItemDeleted += new EventHandler(List_ItemDeleted);
      pl.ItemDeleting += new CancelEventHandler(List_ItemDeleting);
      focused = pl;
   }
}

// Count Patterns Page
internal class CountPatternPage : ListPatternPage
{
   /// <summary>
   /// Each page pairs a list type with its pattern collection; the collection is assigned after the
   /// base constructor has run.
   /// </summary>
   public CountPatternPage() : base("PCount", new DigitsList(true))
   {
      listPattern = listDigits;
   }
}

// Group Patterns Page
internal class GroupPatternPage : ListPatternPage
{
  public GroupPatternPage() : base("PGroup", new GroupsList(true))
   {
      listPattern = listGroups;
   }
}

// Cells Patterns Page
internal class CellsPatternPage : ListPatternPage
{
   public CellsPatternPage() : base("PCells", new PCellsList(true))
   {
      listPattern = listPCells;
   }
}
