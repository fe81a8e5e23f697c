/*
 * Saves each item list to a temporary file, reads it back, and checks that its fields survive. It
 * also checks that GamesList.Matchs finds a stored game from typed digits.
 */
using System;
using System.Collections;
using System.IO;
using Xunit;

public class ListTests
{
	/// <summary>
	/// Saves to a new temp file, loads into a new list of the same type, and then deletes the file.
	/// </summary>
	static T WrittenAndRead<T>(T list) where T : ItemList, new()
	{
		string path = Path.GetTempFileName();
		using (var writer = new FileWriter(path))
			list.Save(writer);
		var read = new T();
		using (var reader = new FileReader(path))
			read.Load(reader);
		File.Delete(path);
		return read;
	}

	[Fact]
	public void GamesPlaysAndPlayersSurviveTheirFiles()
	{
		var set = new StartSet(Grids.Parse(Grids.Puzzle)) { Played = 3, Winned = 2, BestTime = TimeSpan.FromSeconds(754) };
		var games = WrittenAndRead(new GamesList { set });
		var readSet = (StartSet)games.Get(0);
		Assert.Equal(Grids.Puzzle, Grids.Text(readSet.Digits));
		// Puzzle has 30 non-zero cells.
		Assert.Equal(30, readSet.StartBy);
		Assert.Equal(set.SetDate, readSet.SetDate);
		Assert.Equal(TimeSpan.FromSeconds(754), readSet.BestTime);
		Assert.Equal(2, readSet.Winned);

		var played = new PlayedGame();
		var proposed = new byte[9, 18];
		proposed[4, 7] = 0x35;
		played.SetDigits(Grids.Parse(Grids.Puzzle), proposed);
		var undo = new Stack();
		// 7 is pushed before 9, so 9 is on top, and the read stack enumerates as 9, 7.
		undo.Push(7u); undo.Push(9u);
		var redo = new Stack();
		redo.Push(11u);
		// TimeSpan.MaxValue is the time used when the timer was off, and it must survive the file.
		played.SetStuf(undo, redo, TimeSpan.MaxValue);
		var readPlayed = (PlayedGame)WrittenAndRead(new PlayedList { played }).Get(0);
		Assert.Equal(new object[] { 9u, 7u }, readPlayed.GetUndo().ToArray());
		Assert.Equal(new object[] { 11u }, readPlayed.GetRedo().ToArray());
		Assert.Equal(TimeSpan.MaxValue, readPlayed.Time);
		var readProposed = new byte[9, 18];
		readPlayed.GetProposed(readProposed);
		Assert.Equal(0x35, readProposed[4, 7]);
		Assert.Equal(played.Guid, readPlayed.Guid);
		var moved = Grids.Parse(Grids.Puzzle);
		moved[0, 2] = 0x14;
		played.SetDigits(moved, proposed); // the play saved again after a move
		readPlayed = (PlayedGame)WrittenAndRead(new PlayedList { played }).Get(0);
		Assert.Equal(0x14, readPlayed.Digits[0, 2]);

		var player = new GamePlayer("Ann", "secret");
		player.AddFinish(2, TimeSpan.FromMinutes(5));
		var readPlayer = (GamePlayer)WrittenAndRead(new PlayerList { player }).Get(0);
		Assert.Equal("Ann", readPlayer.Name);
		Assert.Equal("secret", readPlayer.Pass);
		Assert.Equal(player.DateSet, readPlayer.DateSet);
		Assert.Equal(1, readPlayer.TotalWinned);
		Assert.Equal(DateTime.MinValue, readPlayer.DateLast);

		// Players with no games are sorted by the date they were set up
		var bob = new GamePlayer("Bob", null);
		var carl = new GamePlayer("Carl", null);
		// CompareTo must give opposite signs when swapped and 0 against itself.
		Assert.Equal(-Math.Sign(bob.CompareTo(carl)), Math.Sign(carl.CompareTo(bob)));
		Assert.Equal(0, bob.CompareTo(bob));
	}

	[Fact]
	public void AStoredGameIsFoundFromTypedDigits()
	{
		var games = new GamesList { new StartSet(Grids.Parse(Grids.Puzzle)) };
		var typed = Grids.Parse(Grids.Puzzle);
		// 0x14 has a bit outside the givens' mask, so the cell counts as empty and the stored
		// puzzle still matches. A plain 4 is a given that the stored game lacks, so nothing
		// matches.
		typed[0, 2] = 0x14; // a written digit: not a given
		Assert.NotNull(games.Matchs(new StartSet(typed)));
		typed[0, 2] = 4; // a given the stored game has not
		Assert.Null(games.Matchs(new StartSet(typed)));
	}
}
