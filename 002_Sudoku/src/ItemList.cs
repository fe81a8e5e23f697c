/*
 * Holds an ordered, untyped list of game items and reads and writes it in a binary format. Every
 * change made through the list sets a dirty flag, and the list also counts as changed when any of
 * its items reports a change. Save writes the item count, then a type byte, a version byte and
 * each item's own data. Load reads the same layout and creates items from the type byte. The
 * subclasses fix the item type in advance, and some fix the version.
 */
using System;
using System.Collections;
using System.IO;

//--------------------
// Classe pour les listes d'items
//--------------------
internal class ItemList : IEnumerable
{
	/// <summary>
	/// Contains, IndexOf and Remove compare items with Equals, so what counts as a duplicate
	/// depends on how each item defines equality.
	/// </summary>
	internal ArrayList list = new ArrayList();
	/// <summary>
	/// Written by Save after the type byte, and stays 0 unless a subclass sets it; Load hands the
	/// version it reads to each item rather than using this field.
	/// </summary>
	protected byte itemVersion;
	protected bool isChanged;
	/// <summary>
	/// Stays fixed once set: SetItemType accepts only the same value again.
	/// </summary>
	internal ItemType itemType;

	//--------------------
	// Accéder aux items de la liste
	//--------------------
	public System.Collections.IEnumerator GetEnumerator() { return this.list.GetEnumerator(); }

	public int Count      { get { return this.list.Count; } }

	public bool Contains(IGameItem item) { return list.Contains(item); }

	//--------------------
	// Ajouter, supprimer un item
	//--------------------
	public IGameItem Get(int index)
	{
		return (IGameItem)list[index];
	}

	public void Add(IGameItem item)
	{
		this.isChanged = true;
		list.Add(item);
	}

	public void Remove(IGameItem item)
	{
		this.isChanged = true;
		list.Remove(item);
	}

	public void Set(int index, IGameItem item)
	{
		this.isChanged = true;
		list[index] = item;
	}

	//--------------------
	// Ajouter un nouveui Item
	//--------------------
	public IGameItem	GetSame(IGameItem item)
	{
		// Returns the stored item that equals the argument, or the argument itself when no such
		// item exists.
		int ind = list.IndexOf(item);
		if(ind < 0)
			return item;
		return Get(ind);
	}
	
	public bool	AddNew(IGameItem item)
	{
		if(this.Contains(item))
			return false;
		this.Add(item);
		return true;
	}

	//--------------------
	// Ajouter un nouveau Item or le remplacer si il existe deja
	//--------------------
	public bool	AddItem(IGameItem item)
	{
		// Replaces an equal item in place and returns false, or appends the item and returns true.
		int ind = list.IndexOf(item);
		if(ind < 0)
		{
			Add(item);
			return true;
		}
		Set(ind, item);
		return false;
	}

	public int AddRange(ItemList items)
	{
		return AddRange(items, null);
	}

	public int AddRange(ItemList items, ItemList lookup)
	{
		// Returning here keeps items.Get(0) from being called on an empty list.
		if(items.Count == 0)
			return 0;
		int cnt = this.Count;
		IGameItem first = items.Get(0);
		// Whether to clone is decided from the first item and then used for every item.
		bool clone = first is ICloneable;
		IEnumerator item = items.GetEnumerator();
		while(item.MoveNext())
		{
			IGameItem it = (IGameItem)item.Current;
			// Skips items already in this list or in lookup; a null lookup filters nothing.
			if(!this.Contains(it))
				if(lookup == null || !lookup.Contains(it))
					this.Add(clone ? (IGameItem)((ICloneable)it).Clone() : it);					
		}
		// cnt becomes the number of items added: for example, 3 before and 5 after gives 2, and
		// the list is sorted only in that case.
		if((cnt = this.Count - cnt) > 0) 
			Sort(first);
		return cnt;
	}

	//--------------------
	// Recherche
	//--------------------
	public IGameItem	Matchs(IGameItem newItem)
	{
		IEnumerator items = GetEnumerator();
		while(items.MoveNext())
		{
			IGameItem it = (IGameItem)items.Current;
			if(it.Matchs(newItem))
				return it;
		}
		return null;
	}

	//--------------------
	// Changements
	//--------------------
	public bool	IsChanged
	{ 
		get 
		{ 
			// Once any item reports a change, the list's own flag is latched to true and stays
			// true until false is assigned.
			if(isChanged)
				return true;
			IEnumerator items = GetEnumerator();
			while(items.MoveNext())
			{
				if(((IGameItem)items.Current).IsChanged)
					return this.isChanged = true;
			}
			return false;
		}
		set 
		{ 
			// Assigning false clears the list's flag and every item's flag; assigning true sets
			// only the list's own flag.
			if(!(isChanged = value))
			{
				IEnumerator items = GetEnumerator();
				while(items.MoveNext())
					((IGameItem)items.Current).IsChanged = false;
			}
		}
	}

	//--------------------
	// Appels des méthodes desIgameItem
	//--------------------
	private void	Sort(object first)
	{
		// Any exception thrown while sorting is swallowed, and the list is marked changed either
		// way.
		if(first is System.IComparable)
		{
			try{ 
				list.Sort();
			}catch{}
			isChanged = true;
		}
	}

	protected void	SetItemType(Type type) 
		{ SetItemType((ItemType)Enum.Parse(typeof(ItemType), type.Name)); }
	protected void	SetItemType(ItemType itemType) 
	{ 
		if(this.itemType == ItemType.Undefined)
			 this.itemType = itemType;
		else if(this.itemType != itemType)
			 throw new Exception(Local.GetMessage("ItemType"));
	}


	//--------------------
	// Ecrire la liste dans un fichier
	//--------------------
	public void	Save(BinaryWriter writer)
	{
		int cnt = Count;
		writer.Write(cnt);
		if(cnt > 0)
		{
			// The type byte comes from the first element's runtime type. Items are written in
			// sorted order, and the flag that sorting sets is cleared at the end.
			object first = list[0];
			SetItemType(first.GetType());
			writer.Write((byte)itemType);
			writer.Write(itemVersion);
			Sort(first);
			IEnumerator item = GetEnumerator();
			while(item.MoveNext())
				((IGameItem)item.Current).Save(writer);
		}
		this.isChanged = false;
	}

	//--------------------
	// Lire une liste dans un fichier
	//--------------------
	public void	Load(BinaryReader reader)
	{
		// The old contents are dropped even when the stream holds zero items.
		list.Clear();
		int cnt = reader.ReadInt32();
		if(cnt > 0)
		{
			SetItemType((ItemType)reader.ReadByte());
			byte version = reader.ReadByte();
			for(int ix=0; ix<cnt; ix++)
			{
				IGameItem readed = null;
				switch(this.itemType)
				{
				case(ItemType.StartSet):
					readed = new StartSet(); break;
				case(ItemType.DigitSet):
					readed = new DigitSet(); break;
				case(ItemType.PlayedGame):
					readed = new PlayedGame(); break;
				case(ItemType.GamePlayer):
					readed = new GamePlayer(); break;
				case(ItemType.CountPattern):
					readed = new CountPattern(); break;
				case(ItemType.GroupPattern):
					readed = new GroupPattern(); break;
				case(ItemType.CellsPattern):
					readed = new CellsPattern(); break;
				}
				// Items whose Load returns false are left out.
				if(readed.Load(reader, version))
					Add(readed);
				// Reading stops at the end of the stream, even if fewer than cnt items have been
				// read.
				if(reader.BaseStream.Position == reader.BaseStream.Length)
					break;
			}
		}
		this.isChanged = false;
	}
}


//--------------------
// Classe pour les listes spécifiques
//--------------------
internal class DigitList : ItemList
{
	public DigitList()
	{
		// Presetting the type makes Save and Load throw when the items or the stream hold a
		// different type.
		itemType = ItemType.DigitSet;
	}
}

internal class GamesList : ItemList
{
	public GamesList()
	{
		itemType = ItemType.StartSet;
		itemVersion = 1;
	}
}

internal class PlayedList : ItemList
{
	public PlayedList()
	{
		itemType = ItemType.PlayedGame;
		itemVersion = 2;
	}
}

internal class PlayerList : ItemList
{
	public PlayerList()
	{
		itemType = ItemType.GamePlayer;
	}
}

internal class CountList : ItemList
{
	public CountList()
	{
		itemType = ItemType.CountPattern;
	}
}

internal class GroupList : ItemList
{
	public GroupList()
	{
		itemType = ItemType.GroupPattern;
	}
}

internal class CellsList : ItemList
{
	public CellsList()
	{
		itemType = ItemType.CellsPattern;
	}
}
