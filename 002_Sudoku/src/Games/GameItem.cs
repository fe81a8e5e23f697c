/*
 * Base of stored items: a new Guid, last and first use dates where DateTime.MinValue means none,
 * and a changed flag. Subclasses call base Save and Load first, so these three values lead every
 * record in this order.
 */
using System;
using System.Windows.Forms;
using System.IO;

abstract class GameItem : IGameItem {
	protected bool isChanged = true;
	public Guid Guid = Guid.NewGuid();
	public DateTime DateLast, DateFirst;

	protected GameItem() { DateLast = DateFirst = DateTime.MinValue; }
	public bool IsChanged { get { return isChanged; } set { isChanged = value; } }
	public virtual bool CanDelete { get { return false; } }
	public virtual void Save(BinaryWriter writer) {
		isChanged = false;
		SaveLoadService.SaveGuid(writer, Guid);
		SaveLoadService.SaveDateTime(writer, DateLast);
		SaveLoadService.SaveDateTime(writer, DateFirst);
	}
	public virtual bool Load(BinaryReader reader, byte itemVersion) {
		try {
			Guid = SaveLoadService.LoadGuid(reader);
			DateLast = SaveLoadService.LoadDateTime(reader);
			DateFirst = SaveLoadService.LoadDateTime(reader);
			isChanged = false;
			return true;
		} catch { }
		return false;
	}
	/// <summary>
	/// Fills a list tooltip with the last use; StartSet and GamePlayer show date and time, other
	/// items only the time, and an item with no last date a localized label.
	/// </summary>
	public static void SetInfo(GameItem item, ListViewItem lvItem) {
		DateTime date = item.DateLast; string last = null;
		if (date == DateTime.MinValue) last = Local.GetLabel("NoYet");
		else {
			if (item is StartSet || item is GamePlayer) last = date.ToShortDateString() + " ";
			last += date.ToShortTimeString();
		}
		lvItem.ToolTipText = Local.GetName("Last") + " : " + last;
	}
	public abstract bool Matchs(IGameItem item);
}
