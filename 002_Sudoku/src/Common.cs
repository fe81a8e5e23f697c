using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

///<summary>Common functions for the program.</summary>
static class Common {
	private const BindingFlags staticBinding = BindingFlags.Static | BindingFlags.Public;
	private const BindingFlags objectBinding = BindingFlags.Instance | BindingFlags.Public;

	// Supporting timer functions

	// Retains a limit time value to check later.
	public static DateTime GetInTime(int msecs) {
		return DateTime.Now + TimeSpan.FromMilliseconds(msecs);
	}

	// Checks if a limit time is over.
	public static int Compare(DateTime prev, DateTime next) {
		// Equality is tested first, so two MinValue arguments compare as 0.
		if(prev == next) return 0;
		// Unlike DateTime.Compare, MinValue here ranks above every other time.
		if(prev == DateTime.MinValue) return 1;
		if(next == DateTime.MinValue) return -1;
		return DateTime.Compare(prev, next);
	}

	// Object members functions

	// Invokes a method of the object.
	public static object InvokeMethod(object obj, string name, params object[] parameters) {
		if(obj == null) return null;
		return InvokeMethod(obj, GetMethodInfo(obj, name), parameters);
	}

	// Invokes a method of the type being called in an object.
	public static object InvokeMethod(object obj, MethodInfo info, params object[] parameters) {
		try {
			// Any exception, including one from a null info, yields null, so a null result cannot
			// tell failure from a method returning null.
			return info.Invoke(obj, parameters);
		}
		catch {
			return null;
		}
	}

	// Sets a property value of an object.
	public static void SetProperty(object obj, string name, object value) {
		try {
			// A missing property, a wrong value type or a throwing setter are all ignored.
			obj.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.Public).SetValue(obj, value, null);
		}
		catch {
		}
	}

	// Gets a public field'value of a type.
	public static object GetField(Type type, string name) {
		try {
			// Reads only public static fields; a missing field gives null, the same as a null
			// value.
			return GetFieldInfo(type, name).GetValue(null);
		}
		catch {
			return null;
		}
	}

	// Sets a public field'value of a type.
	public static void SetField(Type type, string name, object value) {
		try {
			GetFieldInfo(type, name).SetValue(null, value);
		}
		catch {
		}
	}

	//  MethodInfo of an object.
	public static MethodInfo GetMethodInfo(object obj, string name) {
		return obj.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public);
	}

	// FieldInfo of a type.
	public static FieldInfo GetFieldInfo(Type type, string name) {
		return type.GetField(name, BindingFlags.Static | BindingFlags.Public);
	}

	// Forms and windows

	// Makes a value valid to the diapason.
	public static int ValidateValue(int val, int min, int max) {
		// A bound of -1 is switched off: (12, 0, -1) gives 12 and (-5, 0, -1) gives 0.
		if(min != -1 && val < min) val = min;
		if(max != -1 && val > max) val = max;
		return val;
	}

	// Gets a rectangle inside of the form borders.
	public static Rectangle InBounds(Form form, Rectangle rect, bool client) {
		if(Program.NextWindows && form.FormBorderStyle != FormBorderStyle.None) {
			// The border is the frame width less 2: Width 216 with client width 200 gives 14, so
			// rect grows 14 wide and 7 high and moves 7 left. With client true the signs flip.
			int sizeBorder = form.Width - form.ClientSize.Width - 2;
			if(client) sizeBorder = -sizeBorder;
			rect.Width += sizeBorder;
			sizeBorder /= 2;
			rect.Height += sizeBorder;
			rect.X -= sizeBorder;
		}
		return rect;
	}

	// Tests the aligned bounds without moving the rectangle from another monitor to the primary.
	public static Rectangle TestBounds(Form form, Rectangle rect, byte align) {
		// An empty rectangle is returned unchanged.
		if(!rect.IsEmpty) {
			Rectangle screen = SystemInformation.WorkingArea;
			// Bit 1 reads rect.Left as a distance from the right edge: Right 1920, Left 10 and
			// Width 300 give X 1610. Bit 2 does the same from the bottom.
			if((align & 1) != 0) rect.X = screen.Right - rect.Left - rect.Width;
			if((align & 2) != 0) rect.Y = screen.Bottom - rect.Top - rect.Height;
			TestBounds(form, ref rect);
		}
		return rect;
	}

	// Tests the central bounds without moving the rectangle from another monitor to the primary.
	public static void TestBounds(Form form, ref Rectangle rectSrc) {
		if(!rectSrc.IsEmpty) {
			Rectangle screen = InBounds(form, SystemInformation.WorkingArea, false);
			// Top and left are clamped before right and bottom, so a rectangle bigger than the
			// area ends up on the right and bottom edges.
			if(rectSrc.Top < screen.Top) rectSrc.Y = screen.Top;
			if(rectSrc.Left < screen.Left) rectSrc.X = screen.Left;
			if(rectSrc.Right > screen.Right) rectSrc.X = screen.Right - rectSrc.Width;
			if(rectSrc.Bottom > screen.Bottom) rectSrc.Y = screen.Bottom - rectSrc.Height;
		}
	}

	// Moves and centers a form.
	public static Form CenterForm(Form form, Form owner) {
		// With no owner the form is centred in the work area; with an owner it is centred over it
		// with no screen clamp.
		if(owner == null) MoveInScreen(form, ScreenPosition.Center);
		else form.Location = CenterToBounds(form.Bounds, owner.Bounds);
		return form;
	}

	// Gets location of a rectangle centered to other rectangle.
	public static Point CenterToBounds(Rectangle what, Rectangle rect) {
		return new Point(rect.Left + (rect.Width - what.Width) / 2, rect.Top + (rect.Height - what.Height) / 2);
	}

	// Moves a form by the given position in the screen.
	public static void MoveInScreen(Form form, ScreenPosition edge) {
		Rectangle rect = form.Bounds;
		Rectangle screen = InBounds(form, SystemInformation.WorkingArea, false);
		int x = rect.Left, y = rect.Top;
		int left = screen.Left, top = screen.Top;
		// right and bottom are the largest positions that keep the whole form inside the area. An
		// unlisted value leaves the location unchanged.
		int right = screen.Right - rect.Width, bottom = screen.Bottom - rect.Height;
		switch(edge) {
		case ScreenPosition.Top:
			y = top;
			break;
		case ScreenPosition.Left:
			x = left;
			break;
		case ScreenPosition.Right:
			x = right;
			break;
		case ScreenPosition.Bottom:
			y = bottom;
			break;
		case ScreenPosition.LeftTop:
			x = left;
			y = top;
			break;
		case ScreenPosition.RightTop:
			x = right;
			y = top;
			break;
		case ScreenPosition.LeftBottom:
			x = left;
			y = bottom;
			break;
		case ScreenPosition.RightBottom:
			x = right;
			y = bottom;
			break;
		case ScreenPosition.Center:
			x = (left + right) / 2;
			y = (top + bottom) / 2;
			break;
		}
		form.Location = new Point(x, y);
	}

	// Measures and sets the size of a label to its content.
	public static void SetSize(Label label, int plus) {
		Graphics grfx = label.CreateGraphics();
		// plus is added to both the width and the height.
		label.Size = Size.Round(grfx.MeasureString(label.Text, label.Font)) + new Size(plus, plus);
		grfx.Dispose();
	}

	// Hybrid of methods

	// Finds the index of the name without tags.
	public static int GetIndex(ArrayList pairs, string name) {
		return GetIndex(pairs.ToArray(), name);
	}

	// Finds the index of the name without tags.
	public static int GetIndex(Array names, string name) {
		int index = -1;
		do {
			index = Array.IndexOf(names, name, index + 1);
		}
		while(index > 0 && index % 2 != 0);

		return index;
	}

	// Finds name by item text.
	public static string GetName(string[] names, string item) {
		// Starting at 0 makes the search begin at 1. Only odd indexes (items) match, the name
		// before the item is returned, and an absent item gives null.
		int index = 0;
		do {
			index = Array.IndexOf(names, item, index + 1);
		}
		while(index > 0 && index % 2 == 0);

		return index < 1 ? null : names[index - 1];
	}

	// Gets associated item by the name.
	public static string GetAssociated(string[] names, string name) {
		int index = GetIndex(names, name);
		if(index < 0) return null;
		// Returns the item just after the name.
		return names[index + 1];
	}

	// Gets associated item by the name.
	public static string GetFromItems(string name, string[][] items) {
		string s;
		foreach(string[] array in items) {
			s = GetAssociated(array, name);
			if(!string.IsNullOrEmpty(s)) return s;
		}
		// Falls back to the name itself when no array has a non-empty item for it.
		return name;
	}

	// Checks if a string is null or empty after removing spaces and tabulators.
	public static bool IsEmpty(string str) {
		// Trim removes all white space, so a string of only white space counts as empty.
		return str == null || str.Trim().Length == 0;
	}

	// Separation

	// Separates a numeric ending from a string.
	public static string LastDigits(string item, char plus, out int length) {
		// Returns the trailing run of digits and plus characters: "Level12" gives "12" with length
		// 2, "abc" gives "" with length 0. Empty or white-space input is returned as is, with
		// length 0.
		length = 0;
		if(!IsEmpty(item)) {
			int index = item.Length - 1;
			while(index >= 0) {
				char c = item[index];
				if(c != plus && !Char.IsDigit(c)) break;
				--index;
			}
			item = item.Substring(index + 1);
			length = item.Length;
		}

		return item;
	}

	// Gets real visible width of a string of a control.
	public static int GetStringWidth(Control control) {
		return GetStringWidth(control.Text, control);
	}

	// Gets real visible width of a string.
	public static int GetStringWidth(string str, Control control) {
		if(IsEmpty(str)) return 0;
		// WinForms draws '&' as a mnemonic underline, not a character, so it is left out of the
		// width.
		str = str.Replace("&", "");
		Graphics grfx = control.CreateGraphics();
		int width = GetStringWidth(str, grfx, control.Font);
		grfx.Dispose();
		return width;
	}

	// Gets real visible width of a string.
	public static int GetStringWidth(string str, Graphics grfx, Font font) {
		// The width is rounded up plus one pixel; empty or white-space strings give 0.
		if(!IsEmpty(str)) return (int)Math.Ceiling(grfx.MeasureString(str, font).Width) + 1;
		return 0;
	}

	// Gets the maximum width of list item strings.
	public static int GetMaxWidth(IList list, Graphics grfx, Font font) {
		int width = 0;
		// Every list item must be a string; an empty list gives 0.
		foreach(string str in list) {
			width = Math.Max(width, GetStringWidth(str, grfx, font));
		}
		return width;
	}

	/// <summary>
	/// Holds the children that SetTransparent made transparent, so that only those get their colour
	/// back.
	/// </summary>
	static ArrayList listBack = new ArrayList();

	// Changes background for childs with back.
	public static void SetBackColor(Control control, Color backColor) {
		// Only children sharing the parent's current back colour follow the change; a failure on
		// one child is skipped.
		Color currentColor = control.BackColor;
		foreach(Control child in control.Controls) {
			try {
				if(child.BackColor == currentColor) child.BackColor = backColor;
			}
			catch {
			}
		}
	}

	// Changes background for childs with back.
	public static void SetTransparent(Control control, Color backColor, bool setIt) {
		foreach(Control child in control.Controls) {
			try {
				if(setIt) {
					// Controls that do not support a transparent back colour throw; they are
					// skipped and not recorded.
					if(child.BackColor == backColor) {
						child.BackColor = Color.Transparent;
						listBack.Add(child);
					}
				}
				else if(listBack.Contains(child) && IsValid(child)) {
					child.BackColor = backColor;
					listBack.Remove(child);
				}
			}
			catch {
			}
		}
	}

	// Informs and asks

	// Shows an informational message by the name.
	public static void ShowNamedInfo(string name) {
		ShowInfo(null, Local.GetInfoMessage(name));
	}

	// Shows an informational message by the name to the owner.
	public static void ShowNamedInfo(Form owner, string name) {
		ShowInfo(owner, Local.GetInfoMessage(name));
	}

	// Shows the message of an exception.
	public static void ShowException(Exception ex) {
		ShowInfo(null, ex.Message);
	}

	// Shows an informational message.
	public static void ShowInfo(Form owner, string info) {
		// Every info message and every question plays the "Message" sound first.
		SoundService.PlaySound("Message");
		InfoForm.Show(owner, info);
	}

	// Asks for operation by the name.
	public static bool AskFor(string name) {
		SoundService.PlaySound("Message");
		return InfoForm.AskFor(Local.GetMessage(name));
	}

	// Asks for operation by the name and object.
	public static bool AskFor(string name, object item) {
		SoundService.PlaySound("Message");
		return InfoForm.AskFor(Local.GetInfoString(name, item));
	}

	// Controls

	// Checks if a control is valid.
	public static bool IsValid(Control control) {
		// A control that is still disposing also counts as invalid.
		return control != null && !control.Disposing && !control.IsDisposed;
	}

	// Checks if control is valid and visible.
	public static bool IsVisible(Control control) {
		return IsValid(control) && control.Visible;
	}

	// Checks if a form is valid and has normal state.
	public static bool IsFormVisible(Form form) {
		return IsVisible(form) && form.WindowState != FormWindowState.Minimized;
	}

	// Finds a control in all nested containers by the name.
	public static Control FindControlByName(Control parent, string name) {
		// The search is depth-first, so the first match in control order wins, nested ones
		// included.
		foreach(Control control in parent.Controls) {
			if(control.Name == name) return control;
			Control found = FindControlByName(control, name);
			if(found != null) return found;
		}
		return null;
	}

	// Colors
	
	// Gets the color by its known color enumeration value.
	public static Color GetColor(int clrInt32, int clrKnown) {
		// A defined known-colour id wins. Otherwise an ARGB match with a known colour keeps its
		// name, and failing that a plain ARGB colour is built.
		if(Enum.IsDefined(typeof(KnownColor), clrKnown)) return Color.FromKnownColor((KnownColor)clrKnown);
		foreach(KnownColor kc in (KnownColor[])Enum.GetValues(typeof(KnownColor))) {
			Color c = Color.FromKnownColor(kc);
			if(clrInt32 == c.ToArgb()) return c;
		}
		return Color.FromArgb(clrInt32);
	}

	// Updates the pen color if it is new.
	public static bool SetColor(ref Pen pen, Color color, int width) {
		// The pen is replaced only when its colour or width differ; the old pen is disposed, and
		// true reports the change.
		if(pen == null || pen.Color != color || pen.Width != width) {
			if(pen != null) pen.Dispose();
			pen = new Pen(color, width);
			return true;
		}
		return false;
	}

	// Sends an object string to the clipboard.
	public static void SetToClipboard(object obj) {
		try {
			// true keeps the text on the clipboard after the program exits. Errors such as a busy
			// clipboard are ignored.
			Clipboard.SetDataObject(obj.ToString(), true);
		}
		catch {
		}
	}

	// Sends an image to the clipboard.
	public static bool SetToClipboard(Image image) {
		try {
			Clipboard.SetImage(image);
			return true;
		}
		catch {
			return false;
		}
	}

	/// <summary>
	/// These read the current global keyboard and mouse state, not event data.
	/// </summary>
	public static bool IsAlt { get { return (Control.ModifierKeys & Keys.Alt) != 0; } }
	public static bool IsShift { get { return (Control.ModifierKeys & Keys.Shift) != 0; } }
	public static bool IsControl { get { return (Control.ModifierKeys & Keys.Control) != 0; } }

	public static bool IsLeftMouse { get { return (Control.MouseButtons & MouseButtons.Left) != 0; } }
	public static bool IsRightMouse { get { return (Control.MouseButtons & MouseButtons.Right) != 0; } }
	public static bool IsMiddleMouse { get { return (Control.MouseButtons & MouseButtons.Middle) != 0; } }

	public static bool MousePressed { get { return Control.MouseButtons != MouseButtons.None; } }
	public static bool IsNone { get { return Control.ModifierKeys == Keys.None; } }

	// Extracts only a file extension without a dot.
	public static string GetExtension(string fileName) {
		// Gives the extension in lowercase without the dot: "A.PNG" gives "png" and "readme" gives
		// "".
		string value = Path.GetExtension(fileName).ToLower();
		if(IsEmpty(value)) return "";
		return value.Substring(1);
	}

	// Checks the kind of the file.
	public static bool IsFileKindOf(string fileName, string[] extensions) {
		return Array.IndexOf(extensions, GetExtension(fileName)) >= 0;
	}

	// Checks if a file is a items file.
	public static bool IsItemsFile(string fileName) {
		return GetExtension(fileName) == "sud";
	}

	// Extensions of resource files.
	private static string[] innerExtensions = {"lng", "sud", "dat", "cfg"};

	// Checks if a file is a resource file: language, scheme or items.
	public static bool IsInnerFile(string fileName) {
		return IsFileKindOf(fileName, innerExtensions);
	}

	// Extensions of media files.
	private static string[] mediaExtensions = {"mid", "midi", "mp3", "mpc", "wav", "wma", "ape", "flac", "m4a"};

	// Extensions of common image files.
	private static string[] imageExtensions = {"png", "jpg", "gif", "bmp", "wmf", "emf", "jpeg", "tiff", "ico"};

	// Checks if a file is an image file.
	public static bool IsImageFile(string fileName) {
		return IsFileKindOf(fileName, imageExtensions);
	}

	// Calculates search pattern for extensions.
	public static string GetImageSearchPattern() {
		return GetSearchPattern(imageExtensions);
	}

	// Calculates search pattern for extensions.
	public static string GetSoundSearchPattern() {
		return GetSearchPattern(mediaExtensions);
	}

	// Calculates search pattern for extensions.
	public static string GetSearchPattern(string[] extensions) {
		// Joins with ';': {"png","jpg"} gives "*.png;*.jpg", and an empty array gives null.
		string pattern = null;
		foreach(string ext in extensions) {
			if(pattern != null) pattern += ";";
			pattern += "*." + ext;
		}
		return pattern;
	}

	// Adds ".wav" to file name if there is no extansion.
	public static string TestSoundExt(string name) {
		return AddFileNameExt(name, ".wav");
	}

	// Adds ".cfg" to file name if there is no extansion.
	public static string TestSchemeExt(string name) {
		return AddFileNameExt(name, ".cfg");
	}

	// Adds ".exe" to file name if there is no extansion.
	public static string TestProgramExt(string name) {
		return AddFileNameExt(name, ".exe");
	}

	// Adds the extention to the file if there is no an extension.
	public static string AddFileNameExt(string name, string ext) {
		// Only an inner or registered extension counts, so "my.scheme" becomes "my.scheme.cfg"
		// unless ".scheme" is registered.
		if(GetTrueExtension(name) != "") return name;
		else return name + ext;
	}

	// Gets a real extension.
	public static string GetTrueExtension(string fileName) {
		string ext = GetExtension(fileName);
		if(IsEmpty(ext) || !IsInnerFile(fileName) && !IsAnExtension(ext)) return "";
		return ext;
	}

	// Checks if an extension is actually registered.
	public static bool IsAnExtension(string ext) {
		// ext must not be empty. A missing key makes OpenSubKey return null, so Close throws and
		// the result is false.
		if(ext[0] != '.') ext = '.' + ext;
		try {
			Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(ext);
			key.Close();
		}
		catch {
			return false;
		}
		return true;
	}

	// Removes an extansion from name.
	public static string RemoveFileNameExt(string name, string ext) {
		// ext needs its dot, since Path.GetExtension keeps it; the match ignores case.
		if(!IsEmpty(ext) && String.Compare(Path.GetExtension(name), ext, true) == 0) {
			name = name.Substring(0, name.LastIndexOf('.'));
		}
		return name;
	}
}
