/*
 * Caches Font objects in two static dictionaries: one keyed by a text built from name, size and
 * style, and one keyed by a setting item. GetFont by item checks the item cache first, then
 * AppSettings, then falls back to the shared name/size cache.
 */
using System;
using System.Collections.Specialized;
using System.Drawing;

namespace Sudoku
{
	internal static class Fonts
	{
		internal static ListDictionary listFonts = new ListDictionary();
		internal static ListDictionary listNamed = new ListDictionary();
		public static Font GetFont(
			string item, string name, float size)
		{
			if (listNamed.Contains(item))
			{
				return (Font)listNamed[item];
			}
			Font font = null;
			AppSettings.GetValue(item, ref font);
			if (font == null)
			{
				font = GetFont(name, size);
			}
			// Add throws if the key exists, but the Contains check above rules that out.
			listNamed.Add(item, font);
			return font;
		}
		public static Font SetFont(string item, string data)
		{
			// A data string that is already a cache key reuses that cached font. Otherwise it is
			// parsed, and a null result leaves the item's mapping unchanged.
			Font font = listFonts.Contains(data) ?
				(Font)listFonts[data] : ConvertService.ParseFont(data);
			if (font != null)
			{
				listNamed[item] = font;
			}
			return font;
		}
		public static Font GetFont(string name, float size)
		{
			return GetFont(name, size, FontStyle.Regular);
		}
		public static Font GetFont(string name, float size, FontStyle style)
		{
			string key = name + ", " +
				ConvertService.ToString(size) + "pt";
			// Regular fonts omit the style suffix, so their keys stay shorter than styled ones.
			if (style != FontStyle.Regular)
			{
				key = key + ", style=" + style.ToString();
			}
			if (listFonts.Contains(key))
			{
				return (Font)listFonts[key];
			}
			Font font = new Font(name, size, style);
			listFonts.Add(key, font);
			return font;
		}
	}
}
