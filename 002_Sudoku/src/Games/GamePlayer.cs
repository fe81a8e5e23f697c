/*
 * Keeps a player's name, scrambled password and per-level statistics, and persists them. The
 * per-level arrays are indexed by GameLevel value. The totals are sums that CountValues derives
 * from them after each recorded game and after Load. Players sort by wins, then win ratio, then
 * the date set in the constructor, and match by Guid or by name and password.
 */
using System;
using System.IO;
using System.Text;

class GamePlayer: GameItem, IComparable {
	public static bool CanDeleteItems;
	private string name, pass;
	private DateTime dateSet;
	private int totalPlayed, totalWinned, totalPrinted;
	const int GameLevel_Count = (int) GameLevel.Count;
	private int[] played = new int[GameLevel_Count];
	private int[] winned = new int[GameLevel_Count];
	private int[] imaged = new int[GameLevel_Count];
	private int[] printed = new int[GameLevel_Count];
	private long[] bestin = new long[GameLevel_Count];
	private long[] timing = new long[GameLevel_Count];
	public bool ExactMatch;

	public GamePlayer(): this(null, null) { }
	public GamePlayer(string name, string pass) {
		dateSet = DateTime.Now; this.Name = name; Pass = pass;
	}
	/// <summary>
	/// XORs character i with (length + 1 - i), so a two-character string uses 3 and 2. The key
	/// depends only on length, which the result keeps, so a second call restores the input; null
	/// becomes empty.
	/// </summary>
	private static string InOut(string item) {
		if (item == null) item = "";
		int i = 0, key = item.Length + 1; StringBuilder sb = new StringBuilder();
		foreach (char c in item) sb.Append((char) (c ^ (key - i++)));
		return sb.ToString();
	}
	public override bool CanDelete { get { return CanDeleteItems || totalPlayed == 0; } }
	public string Name { get { return name; } set { name = value == null? "": value; } }
	public string Pass { get { return InOut(pass); } set { pass = InOut(value); } }
	public DateTime DateSet { get { return dateSet; } }
	public int TotalPlayed { get { return totalPlayed; } }
	public int TotalWinned { get { return totalWinned; } }
	public int TotalPrinted { get { return totalPrinted; } }
	/// <summary>
	/// Updates totalPrinted at once, though CountValues also rebuilds it from the array.
	/// </summary>
	public void AddPrinted(int level) { totalPrinted++; printed[level]++;  }
	public void AddImaged(int level) { imaged[level]++;  }
	public void AddPlayed(int level) {
		played[level]++; CountValues();
	}
	/// <summary>
	/// A time of TimeSpan.MaxValue counts the win without touching the average or best time.
	/// </summary>
	public void AddFinish(int level, TimeSpan time) {
		int i = winned[level]; winned[level] = i + 1;
		if (time != TimeSpan.MaxValue) {
			long ticks = time.Ticks;
			// Running mean over the i earlier wins: an average of 60 s over two wins plus a new 90
			// s gives (120 + 90) / 3 = 70 s.
			timing[level] = (timing[level] * i + ticks) / (i + 1);
			// A best time of zero means none has been recorded yet.
			if (bestin[level] == 0 || bestin[level] > ticks) bestin[level] = ticks;
		}
		CountValues();
	}
	public override void Save(BinaryWriter writer) {
		base.Save(writer);
		SaveLoadService.SaveDateTime(writer, dateSet);
		for (int i = 0; i < GameLevel_Count; i++) {
			writer.Write(played[i]);
			writer.Write(winned[i]);
			writer.Write(imaged[i]);
			writer.Write(printed[i]);
			writer.Write(bestin[i]);
			writer.Write(timing[i]);
		}
		writer.Write(name);
		// pass is written as stored, still scrambled.
		writer.Write(pass);
	}
	public override bool Load(BinaryReader reader, byte itemVersion) {
		if (base.Load(reader, itemVersion)) try {
			dateSet = SaveLoadService.LoadDateTime(reader);
			for (int i = 0; i < GameLevel_Count; i++) {
				played[i] = reader.ReadInt32();
				winned[i] = reader.ReadInt32();
				imaged[i] = reader.ReadInt32();
				printed[i] = reader.ReadInt32();
				bestin[i] = reader.ReadInt64();
				timing[i] = reader.ReadInt64();
			}
			name = reader.ReadString(); pass = reader.ReadString();
			CountValues();
			return true;
		} catch{ }
		return false;
	}
	private void CountValues() {
		totalPlayed = 0; totalWinned = 0; totalPrinted = 0;
		for (int i = 0; i < GameLevel_Count; i++) {
			totalPlayed += played[i];
			totalWinned += winned[i];
			totalPrinted += printed[i];
		}
	}
	public int CompareTo(object obj) {
		var that = (GamePlayer) obj;
		int i = that.totalWinned - totalWinned;
		if (i == 0) {
			// With no games played the ratio is NaN, which float.CompareTo places below every
			// number.
			float x = (float) totalWinned / (float) totalPlayed;
			float y = (float) that.totalWinned / (float) that.totalPlayed;
			i = y.CompareTo(x);
		}
		// Earlier dates sort first when wins and ratio tie.
		if (i == 0) return DateTime.Compare(dateSet, that.dateSet);
		return i;
	}
	public override bool Matchs(IGameItem that) { return Matchs(that as GamePlayer); }
	public bool Matchs(GamePlayer that) {
		// The same Guid matches outright; otherwise names must agree, and passwords too unless
		// neither side sets ExactMatch.
		return (this.Guid == that.Guid || (name == that.name && (pass == that.pass || !ExactMatch && !that.ExactMatch)));
	}
}
