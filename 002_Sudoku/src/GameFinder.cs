/*
 * Filters stored games for selection and tracks which of them the current player has played.
 * CountMatched filters listGames by a pattern or by a StartBy range and sorts the hits into
 * matchList, readyList and touchList, which are read back through the counts and FromReady.
 * CountPatterns fills cellsList from listCells, and CountExisted fills existList from listDigit.
 * The static lists are shared by all instances and must be assigned before use. Assigning
 * GamePlayer rebuilds a cache of played games from listGames and listPlayed; played checks during
 * filtering read only that cache, and ExceptList keeps games out of the ready and touch results.
 */
using System;
using System.Collections;

namespace Sudoku
{
	internal class GameFinder
	{
		#region Fields

		/// <summary>
		/// Results of the last CountMatched call. matchList gets every game that passed the filter,
		/// readyList those neither played nor excepted, and touchList those played but not
		/// excepted; each call clears them first.
		/// </summary>
		internal ArrayList matchList = new ArrayList();
		internal ArrayList readyList = new ArrayList();
		internal ArrayList touchList = new ArrayList();
		internal ArrayList cellsList = new ArrayList();
		/// <summary>
		/// Filled by CountExisted with the digit sets matching a grid, capped at 14 entries.
		/// </summary>
		internal ArrayList existList = new ArrayList();
		/// <summary>
		/// Cache of the games the current player has played, rebuilt whenever GamePlayer is
		/// assigned. IsPlayed(StartSet, bool) and IsPlayed(byte[,]) only read this cache.
		/// </summary>
		private static ArrayList listPlayedGames = new ArrayList();
		internal static DigitList listDigit;
		internal static GamesList listGames;
		internal static CellsList listCells;
		internal static PlayedList listPlayed;
		private static GamePlayer gamePlayer;
		private static ArrayList exceptList;

		#endregion Fields

		#region Statics

		/// <summary>
		/// Assigning a player rebuilds the played cache at once, so listGames and listPlayed must
		/// already be assigned; enumerating either while null throws.
		/// </summary>
		public static GamePlayer GamePlayer
		{
			set
			{
				gamePlayer = value;
				BuildPlayedList();
			}
		}

		#endregion Statics

		#region Properties

		public int MatchCount { get { return matchList.Count; } }
		public int ReadyCount { get { return  readyList.Count; } }
		public int TouchCount { get { return  touchList.Count; } }
		public int ExistCount { get { return existList.Count; } }

		public StartSet FromReady(int index)
		{
			return index >= ReadyCount ? null : (StartSet)readyList[index];
		}

		public DigitSet FromExist(int index)
		{
			return index >= ExistCount ? null : (DigitSet)existList[index];
		}

		#endregion Properties

		#region Main methods

		/// <summary>
		/// Clears existList, then scans listDigit in order and keeps the sets whose Matchs accepts
		/// the grid. The scan stops once 14 have been kept, so ExistCount never exceeds 14.
		/// </summary>
		public int CountExisted(byte[,] digits)
		{
			existList.Clear();

			IEnumerator arrayEnum = listDigit.GetEnumerator();
			while (arrayEnum.MoveNext())
			{
				DigitSet set = (DigitSet)arrayEnum.Current;
				if (set.Matchs(digits))
				{
					existList.Add(set);
					if (ExistCount == 14)
						break;
				}
			}

			return ExistCount;
		}

		public int CountMatched(GamePattern pattern)
		{
			return CountMatched(pattern, true, true, false);
		}

		public int CountMatched(int minCount, int maxCount)
		{
			return CountMatched(minCount, maxCount, true, true, false);
		}

		/// <summary>
		/// The flags choose which lists get filled, and the return picks one count: ready when
		/// notPlayed is set, otherwise touch when played is set, otherwise match. The short
		/// overloads pass matched and notPlayed, so they return the ready count.
		/// </summary>
		public int CountMatched(GamePattern pattern, bool matched, bool notPlayed, bool played)
		{
			ClearLists();
			if (pattern == null)
				return 0;

			IEnumerator arrayEnum = listGames.GetEnumerator();
			while (arrayEnum.MoveNext())
			{
				StartSet listGame = (StartSet)arrayEnum.Current;
				if (pattern.Matchs(listGame) && AddMatched(listGame, matched, notPlayed, played))
					break;
			}

			return notPlayed ? ReadyCount : (played ? TouchCount : MatchCount);
		}

		public int CountMatched(int minCount, int maxCount, bool matched, bool notPlayed, bool played)
		{
			ClearLists();
			// A zero bound or an inverted range yields 0, with the lists already cleared. For
			// example, 20..30 keeps games whose StartBy is 20 through 30 inclusive.
			if (minCount == 0 || maxCount == 0 || minCount > maxCount)
				return 0;

			IEnumerator arrayEnum = listGames.GetEnumerator();
			while (arrayEnum.MoveNext())
			{
				StartSet game = (StartSet)arrayEnum.Current;
				if (game.StartBy >= minCount && game.StartBy <= maxCount &&
					AddMatched(game, matched, notPlayed, played))
					break;
			}

			return notPlayed ? ReadyCount : (played ? TouchCount : MatchCount);
		}

		private void ClearLists()
		{
			matchList.Clear();
			readyList.Clear();
			touchList.Clear();
		}

		private bool AddMatched(StartSet game, bool matched, bool notPlayed, bool played)
		{
			if (matched)
				matchList.Add(game);
			// Played status is looked up only when one of the played lists is wanted; excepted
			// games still land in matchList.
			if ((notPlayed || played) && !InExcepts(game))
			{
				bool isPlayed = IsPlayed(game, false);
				if (played && isPlayed)
					touchList.Add(game);
				if (notPlayed && !isPlayed)
					readyList.Add(game);
			}
			return false;
		}

		public int CountPatterns(int minCount, int maxCount)
		{
			// Both CountPatterns overloads refill the same cellsList, so each call replaces the
			// other's result.
			ArrayList list = cellsList;
			list.Clear();
			if (minCount == 0 || maxCount == 0 || minCount > maxCount)
				return 0;

			IEnumerator arrayEnum = listCells.GetEnumerator();
			while (arrayEnum.MoveNext())
			{
				CellsPattern pattern = (CellsPattern)arrayEnum.Current;
				if (pattern.Matchs(minCount, maxCount))
					list.Add(pattern);
			}
				
			return list.Count;
		}

		public int CountPatterns(GamePattern pattern)
		{
			ArrayList list = cellsList;
			list.Clear();
			if (pattern == null)
				return 0;

			// A single cells pattern is kept as it is, and a group pattern expands to every cells
			// pattern in listCells that it matches. Any other pattern type leaves the list empty.
			if (pattern is CellsPattern)
			{
				list.Add(pattern);
			}
			else if (pattern is GroupPattern)
			{
				IEnumerator arrayEnum = listCells.GetEnumerator();
				while (arrayEnum.MoveNext())
				{
					CellsPattern cellPattern = (CellsPattern)arrayEnum.Current;
					if (cellPattern.Matchs(pattern))
						list.Add(cellPattern);
				}
			}
			return list.Count;
		}

		#endregion Main methods

		#region Statics methods

		public static ArrayList ExceptList
		{
			set
			{
				exceptList = value;
			}
		}

		public static bool InExcepts(byte[,] digits)
		{
			return InExcepts(new StartSet(digits));
		}

		public static bool InExcepts(StartSet game)
		{
			// With no exception list assigned, no game counts as excepted.
			return exceptList != null && exceptList.Contains(game);
		}

		public static void BuildPlayedList()
		{
			listPlayedGames.Clear();
			IEnumerator arrayEnum = listGames.GetEnumerator();
			while (arrayEnum.MoveNext())
			{
				StartSet game = (StartSet)arrayEnum.Current;
				if (IsPlayed(game, gamePlayer))
					listPlayedGames.Add(game);
			}
		}

		public static bool IsPlayed(StartSet gameItem, bool finished)
		{
			// With finished set, a game whose Winned is zero counts as not played, without
			// consulting the cache.
			return (finished && gameItem.Winned == 0) ? 
				false : listPlayedGames.Contains(gameItem);
		}

		public static bool IsPlayed(byte[,] digits)
		{
			return listPlayedGames.Contains(new StartSet(digits));
		}

		public static bool IsPlayed(StartSet gameItem, GamePlayer gamePlayer)
		{
			return LastPlayed(gameItem, gamePlayer, false) != DateTime.MinValue;
		}

		/// <summary>
		/// Returns the latest DateLast among the listPlayed records of this player that match the
		/// game, or DateTime.MinValue when there are none. With finished set, only finished records
		/// count, and a game with Winned zero returns MinValue at once. IsPlayed(StartSet,
		/// GamePlayer) treats MinValue as never played.
		/// </summary>
		public static DateTime LastPlayed(StartSet gameItem, GamePlayer gamePlayer, bool finished)
		{
			DateTime result = DateTime.MinValue;
			if (!finished || gameItem.Winned != 0)
			{
				Guid guid = gamePlayer.Guid;
				IEnumerator arrayEnum = listPlayed.GetEnumerator();
				while (arrayEnum.MoveNext())
				{
					PlayedGame played = (PlayedGame)arrayEnum.Current;
					if (played.Player == guid && (!finished || played.IsFinished) &&
						played.Matchs(gameItem))
					{
						DateTime last = played.DateLast;
						if (result < last)
							result = last;
					}
				}
			}
			return result;
		}

		#endregion Statics methods
	}
}
