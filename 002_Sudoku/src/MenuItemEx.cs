/*
 * Menu item that measures and paints itself when SelfDrawnMenu is set, takes its shown text from
 * Local by its Name, and reports highlighting and clicks for help display. Static fields tune
 * colors, sizes and font for every item. InitMenuFont computes the font and item height lazily and
 * keeps them until the ItemsFont setter clears them. Colors derive from the owning form's
 * background, so the menu follows light or dark forms. On select, an item asks its context menu's
 * source control for a ShowNamedHelp method and falls back to Game.ShowNamedHelp. Clicks do the
 * same with ClearHelp.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Reflection;
using System.Windows.Forms;

internal class MenuItemEx : MenuItem
{
    private static Font configFont = AppSettings.MenuItemsFont;
    /// <summary>
    /// LightGrad and BlackGrad are relative color steps, used on light and dark backgrounds
    /// respectively.
    /// </summary>
    public static int LightGrad = 90;
    public static int BlackGrad = -60;
    public static int MenuLight = 0;
    public static int MenuBlack = 30;
    public static Color MenuColor = SystemColors.Control;
    public static Image CheckImage = new Bitmap(typeof(MainForm), "MenuCheck");
    /// <summary>
    /// SeparatorInXY is both the width and the height of a measured separator; ItemPlusForXX is
    /// extra width added to every text item.
    /// </summary>
    public static int SeparatorInXY = 8;
    public static int ItemPlusForXX = 10;
    public static bool SelfDrawnMenu = true;
    public static bool FormBasedColor = true ;

    private static Font itemsFont, boldsFont;
    private static int itemHeight;
    /// <summary>
    /// ItemHeight is a requested minimum; itemHeight holds the height actually used.
    /// </summary>
    public static int ItemHeight = 0;
    public static int ItemRightZone = 0;
    private static int ItemCheckZone;
    public static bool GradientSelect;
    public static bool SystemMenuFont;

    private Form parentForm = null;

    public static Font ItemsFont
    {
        get
        {
            InitMenuFont();
            return itemsFont;
        }
        set
        {
            configFont = value;
            // Clearing the cached font makes the next measure or draw rebuild the fonts and the
            // height.
            itemsFont = null;
        }
    }

    private static void InitMenuFont()
    {
        if (itemsFont == null)
        {
            Font sysFont = SystemInformation.MenuFont;
            // SystemMenuFont is read only here, so a change takes effect only after ItemsFont is
            // set.
            itemsFont = SystemMenuFont ? sysFont : configFont;
            // Example: a 14-pixel configured font gives 21, and with ItemHeight 0 the item height
            // becomes 24. An ItemHeight of 21 or more is used unchanged.
            int height = SystemMenuFont ? SystemInformation.MenuHeight : itemsFont.Height * 3 / 2;
            itemHeight = ItemHeight;
            if (itemHeight < height)
            {
                itemHeight = height + 3;
            }
            if (boldsFont != null)
                boldsFont.Dispose();
            boldsFont = new Font(itemsFont, FontStyle.Bold);
        }
    }

    private string RemoveChars()
    {
        // Drops single '&' accelerator marks and turns "&&" into a literal '&', using \x7F as a
        // placeholder: "Save && &Exit" becomes "Save & Exit".
        return Text.Replace("&&", "\x7F").Replace("&", "").Replace("\x7F", "&");
    }

    private string GetNextText(ref string text)
    {
        if (IsSeparator(text))
        {
            return null;
        }
        // "Open\tCtrl+O" leaves text "Open" and returns "Ctrl+O". Without a tab, the Shortcut enum
        // name is returned, or null if there is none. Separators return null and keep text
        // unchanged.
        string[] strArr = text.Split('\t');
        bool hasNext = (strArr.Length > 1);
        Shortcut sc = Shortcut;
        string nextText = hasNext ? strArr[1] : (sc != Shortcut.None) ? sc.ToString() : null;
        text = strArr[0];
        return nextText;
    }

    protected override void OnMeasureItem(MeasureItemEventArgs ea)
    {
        if (SelfDrawnMenu)
        {
            InitMenuFont();
            string text = RemoveChars();
            string nextText = GetNextText(ref text);

            if (IsSeparator(text))
            {
                ea.ItemWidth = ea.ItemHeight = SeparatorInXY;
                return;
            }

            ea.ItemHeight = itemHeight;
            SizeF size = ea.Graphics.MeasureString(text, itemsFont);
            ea.ItemWidth = (int)size.Width + ItemPlusForXX;
            // The check and right zones are set to the item height on the first measure and kept
            // afterwards. Example: text 50 wide, item height 24 and no right-hand text give 50 +
            // 10 + 24 + 24 = 108.
            if (ItemCheckZone == 0)
            {
                ItemRightZone = ItemCheckZone = itemHeight;
            }
            if (nextText != null)
            {
                ea.ItemWidth += 16;
            }
            ea.ItemWidth += ItemCheckZone + ItemRightZone;

            return;
        }
        base.OnMeasureItem(ea);
    }

    protected override void OnDrawItem(DrawItemEventArgs ea)
    {
        if (SelfDrawnMenu)
        {
            InitMenuFont();
            Rectangle rect = ea.Bounds;
            Graphics grfx = ea.Graphics;
            // The background comes from the form found through ParentForm, or from MenuColor.
            Color bkgColor = FormBasedColor ? ParentForm.BackColor : MenuColor;
            bool isDark = Colors.IsDarkColor(bkgColor);
            DrawItemState state = ea.State;
            string text = RemoveChars();
            string nextText;
            bool isSep = IsSeparator(text);
            nextText = GetNextText(ref text);
            bool isBold = !isSep && (state & DrawItemState.Default) != 0;
            bool isChecked = (!isSep && ((state & DrawItemState.Checked) != 0)) || Checked;
            bool isSel = !isSep && (state & DrawItemState.Selected) != 0;
            bool isGray = !isSep && ((state & (DrawItemState.Disabled | DrawItemState.Grayed)) != 0);

            bkgColor = Colors.GetRelColor(bkgColor, isDark ? MenuBlack : MenuLight);

            // Gray, selected and normal text get different contrast strengths, and the sign of the
            // shift flips between dark and light backgrounds.
            int fontOp = isGray ? 55 : (isSel ? 99 : 97);
            Color fontColor = Colors.GetRelColor(bkgColor, isDark ? fontOp : -fontOp);
            int bo = BlackGrad, lo = LightGrad;
            Color lineColor = Colors.GetRelColor(bkgColor, isDark ? -bo / 8 : -lo / 8);
            Color selColor = Colors.GetRelColor(bkgColor, isDark ? bo * 3 / 8 : lo * 3 / 8);

            if (isGray)
            {
                fontColor = Colors.ToGrayColor(fontColor);
            }

            Color selColor2 = bkgColor;
            int mh, ms, ml;
            Colors.ColorToHLS(selColor2, out mh, out ml, out ms);
            // On a background with HLS lightness over 210, the highlight is shifted by -10, or, at
            // saturation 8 or less, derived from the system menu highlight. A selected item then
            // gets an outline from it, and if enabled its fill starts from it too.
            if (ml > 210)
            {
                selColor = (ms > 8) ? Colors.GetRelColor(selColor, -10)
                : Colors.GetRelColor(SystemColors.MenuHighlight, 70);
                if (isSel)
                {
                    lineColor = Colors.GetRelColor(selColor, -10);
                    if (!isGray)
                    {
                        selColor2 = selColor;
                    }
                }
            }

            Pen pen = new Pen(selColor);
            LinearGradientBrush selBrush = null;
            Brush bBrush = null;
            Color selColor3 = Colors.GetRelColor(selColor2, isDark ? bo : lo);
            // A selected enabled item gets a vertical gradient with the brighter color at the top,
            // or a solid fill; every other item gets a horizontal gradient across the row. Exactly
            // one brush ends up in bBrush and is disposed at the end.
            if (isSel && !isGray)
            {
                if (GradientSelect)
                {
                    if (selColor2.GetBrightness() > selColor3.GetBrightness())
                    { Color temp = selColor3; selColor3 = selColor2; selColor2 = temp; }
                    selBrush = new LinearGradientBrush(rect, selColor3, selColor2,
                    LinearGradientMode.Vertical);
                }
                else
                {
                    bBrush = new SolidBrush(Colors.GetRelColor(selColor2, isDark ? bo * 4 / 8 : lo * 4 / 8));
                }
            }
            else
            {
                selBrush = new LinearGradientBrush(rect, selColor3, selColor2,
                LinearGradientMode.Horizontal);
            }
            if (selBrush != null)
            {
                selBrush.WrapMode = WrapMode.TileFlipXY;
                bBrush = selBrush;
            }
            grfx.FillRectangle(bBrush, rect);
            if (isSel)
            {
                Pen pen2 = new Pen(lineColor);
                Rectangle rect2 = rect;
                // Shrinking by one pixel keeps the right and bottom edges of the outline inside
                // the bounds.
                rect2.Width -= 1;
                rect2.Height -= 1;
                grfx.DrawRectangle(pen2, rect2);
                pen2.Dispose();
            }
            int checkZone = ItemCheckZone;
            if (isChecked)
            {
                Image img = CheckImage;
                // The check image is centred in the check zone at the left; disabled items draw it
                // greyed.
                int x = rect.Left + (checkZone - img.Width) / 2;
                int y = rect.Top + (rect.Height - img.Height) / 2;
                if (isGray)
                {
                    ControlPaint.DrawImageDisabled(grfx, img, x, y, selColor3);
                }
                else
                {
                    grfx.DrawImage(img, x, y);
                }
            }
            // draw lefter zone
            rect.X += checkZone;
            rect.Width -= checkZone;
            // A vertical line separates the check zone from the text area, and text starts 6
            // pixels to the right of it.
            grfx.DrawLine(pen, rect.Left, rect.Top, rect.Left, rect.Bottom);
            if (!isSep) rect.X += 6;

            if (isSep)
            {
                int y = rect.Top + rect.Height / 2;
                grfx.DrawLine(pen, rect.Left, y, rect.Right, y);
            }
            else
            {
                StringFormat sf = new StringFormat();
                sf.LineAlignment = StringAlignment.Center;
                Font font = isBold ? boldsFont : itemsFont;
                Brush fBrush = new SolidBrush(fontColor);
                Rectangle rect2 = rect;
                rect2.Height -= 1;
                grfx.DrawString(text, font, fBrush, rect2, sf);
                if (nextText != null)
                {
                    // Right-hand text such as a shortcut is right-aligned 16 pixels in from the
                    // edge, matching the 16 pixels reserved in OnMeasureItem.
                    rect2.Width -= 16;
                    sf.Alignment = StringAlignment.Far;
                    grfx.DrawString(nextText, font, fBrush, rect2, sf);
                }
                fBrush.Dispose();
                sf.Dispose();
            }

            pen.Dispose();
            bBrush.Dispose();

            return;
        }
        base.OnDrawItem(ea);
    }

    public MenuItemEx(string name)
        : this(name, null)
    {
    }

    public MenuItemEx(string name, EventHandler onClick)
        : this(name, onClick, Shortcut.None)
    {
    }

    public MenuItemEx(string name, EventHandler onClick, Shortcut shortcut)
        : this(name, onClick, shortcut, false)
    {
    }

    public MenuItemEx(string name, EventHandler onClick, Shortcut shortcut, bool withText)
    {
        Tag = null;

        Click += onClick;
        Shortcut = shortcut;

        // Separators and withText items show name as given and get no Name, no localization and no
        // help handlers. Other items use name as the key for Local and get both handlers. onClick
        // is subscribed first, so it runs before MenuItem_Click.
        if (withText || IsSeparator(name))
        {
            Name = null;
            Text = name;
        }
        else
        { // item name must be without & (accelerator);
            Name = name;
            Click += new EventHandler(MenuItem_Click);
            Select += new EventHandler(MenuItem_Select);
            ApplyLanguage();
        }

        // OwnerDraw is decided at construction, so a later change to SelfDrawnMenu sets OwnerDraw
        // only on new items.
        if (SelfDrawnMenu)
        {
            OwnerDraw = true;
        }
    }

    public MenuItemEx AddSeparator()
    {
        return AddSeparator(this);
    }

    public MenuItemEx Add(string name)
    {
        return Add(name, null, Shortcut.None);
    }
    
    public MenuItemEx Add(string name, EventHandler onClick)
    {
        return Add(name, onClick, Shortcut.None);
    }

    public MenuItemEx Add(string name, EventHandler onClick, Shortcut shortcut)
    {
        return Add(name, onClick, shortcut, false);
    }
    
    public MenuItemEx Add(string name, EventHandler onClick, Shortcut shortcut, bool withText )
    {
        return Add(this, name, onClick, shortcut, withText);
    }

    /* static methods */
    public static bool IsSeparator(string text)
    {
        return (Common.IsEmpty(text) || (text == "-"));
    }

    public static MenuItemEx AddSeparator(Menu menu)
    {
        return Add(menu, "-", null, Shortcut.None, true);
    }

    public static MenuItemEx Add(Menu menu, string name, EventHandler onClick, Shortcut shortcut, bool withText)
    {
        MenuItemEx mi = new MenuItemEx(name, onClick, shortcut, withText);
        menu.MenuItems.Add(mi);
        return mi;
    }

    protected override void OnSelect(EventArgs ea)
    {
        base.OnSelect(ea);
        // An item with children also raises Popup when highlighted.
        if (IsParent)
        {
            OnPopup(ea);
        }
    }

    private Form ParentForm
    {
        get
        {
            // The form is found once and cached: first the context menu's source control, else the
            // main menu's form, then FindForm when the control is not itself a form.
            Form form = parentForm;
            if (form != null)
            {
                return form;
            }
            Control ctrl = FindControl(this);
            if (ctrl == null && GetMainMenu() != null)
                ctrl = GetMainMenu().GetForm();
            form = ctrl as Form; 
            if (form == null)
            {
                form = ctrl.FindForm();
            }
            return parentForm = form;
        }
    }

    public static Control FindControl(MenuItem menuItem)
    {
        ContextMenu menu = menuItem.GetContextMenu();
        return (menu != null) ? menu.SourceControl : null;
    }

    private static bool MenuItem_Invoke(MenuItemEx menuItem, string methodName, bool withName)
    {
        Control ctrl = FindControl(menuItem);
        // Looks up the named method on the source control and calls it with the item's Name or
        // null. It returns false when there is no control or no such method, so the caller falls
        // back to Game.
        MethodInfo meth = (ctrl != null) ? Common.GetMethodInfo(ctrl, methodName) : null;
        if (meth == null)
        {
            return false;
        }
        Common.InvokeMethod(ctrl, meth, new object[] { withName ? menuItem.Name : null });
        return true;
    }

    private static void MenuItem_Select(object sender, EventArgs ea)
    {
        if (!MenuItem_Invoke((MenuItemEx)sender, "ShowNamedHelp", true))
        {
            Game.ShowNamedHelp(((MenuItemEx)sender).Name);
        }
    }

    private static void MenuItem_Click(object sender, EventArgs ea)
    {
        if (!MenuItem_Invoke((MenuItemEx)sender, "ClearHelp", false))
        {
            Game.ClearHelp();
        }
    }

    public void ApplyLanguage()
    {
        if (!IsSeparator(Name))
        {
            // An empty lookup falls back to the Name itself; child items are then localized in
            // turn.
            string text = Local.GetMenuItem(Name);
            Text = !Common.IsEmpty(text) ? text : Name;
            ApplyLanguage(MenuItems);
        }
    }

    public static void ApplyLanguage(Menu.MenuItemCollection menuItems)
    {
        // Every item in the collection must be a MenuItemEx; the foreach cast throws on a plain
        // MenuItem.
        foreach (MenuItemEx mi in menuItems)
        {
            mi.ApplyLanguage();
        }
    }
}
