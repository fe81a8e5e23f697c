using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;

namespace Sudoku.IO
{
	// Texts of the settings and the list columns; it runs while AppSettings initialises,
	// so it reads no AppSettings itself.
	internal static class ConvertService
	{
		private const string NoTime = "-";	// TimeSpan.Zero: no time yet
		private const string OffTime = "--";	// TimeSpan.MaxValue: the timer was off

		/// <summary>
		/// The invariant culture keeps '.' as the decimal separator in settings text.
		/// </summary>
		public static string ToString(float value)
		{
			return value.ToString(CultureInfo.InvariantCulture);
		}

		// "Arial, 9pt[, style=Bold, Italic]"; null on bad input.
		public static Font ParseFont(string text)
		{
			try
			{
				return (Font)TypeDescriptor.GetConverter(typeof(Font)).ConvertFromInvariantString(text);
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Unlike ParseFont, this throws on bad input; ParseColor does too.
		/// </summary>
		public static Size ParseSize(string text)
		{
			return (Size)TypeDescriptor.GetConverter(typeof(Size)).ConvertFromInvariantString(text);
		}

		// A name, #RRGGBB or "r, g, b".
		public static Color ParseColor(string text)
		{
			return (Color)TypeDescriptor.GetConverter(typeof(Color)).ConvertFromInvariantString(text);
		}

		public static float ParseSingle(string text)
		{
			return float.Parse(text, CultureInfo.InvariantCulture);
		}

		public static bool ParseBoolean(string text)
		{
			// Surrounding spaces are allowed; any other text makes bool.Parse throw.
			return bool.Parse(text.Trim());
		}

		public static string ToShortDateString(DateTime date)
		{
			// DateTime.MinValue marks a date that was never set.
			return date == DateTime.MinValue ? Local.GetLabel("NoYet") : date.ToShortDateString();
		}

		public static string ToShortTimeString(TimeSpan time)
		{
			if (time == TimeSpan.Zero)
				return NoTime;
			if (time == TimeSpan.MaxValue)
				return OffTime;
			// TotalHours keeps whole days in the hours. For example, 26 h 5 min 3 s gives
			// "26:05:03".
			return string.Format("{0}:{1:00}:{2:00}", (int)time.TotalHours, time.Minutes, time.Seconds);
		}

		public static DateTime ParseDateTime(string text)
		{
			DateTime date;
			// Parsed in the current culture. Unparsable text becomes MinValue, which is shown as
			// "NoYet".
			return DateTime.TryParse(text, out date) ? date : DateTime.MinValue;
		}

		public static TimeSpan ParseTimeSpan(string text)
		{
			// The inverse of ToShortTimeString: "--" gives MaxValue, while "-" and any other
			// malformed text give Zero.
			if (text == OffTime)
				return TimeSpan.MaxValue;
			string[] parts = (text ?? "").Split(':');
			int hours, minutes, seconds;
			if (parts.Length != 3 || !int.TryParse(parts[0], out hours)
				|| !int.TryParse(parts[1], out minutes) || !int.TryParse(parts[2], out seconds))
				return TimeSpan.Zero;
			return new TimeSpan(hours, minutes, seconds);
		}
	}
}
