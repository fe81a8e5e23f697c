/*
 * Builds a control's right-click menu out of MenuItemEx entries; items other than separators keep
 * their name as a key, and MenuItemEx looks up their shown text from it.
 */
using System.Windows.Forms;

internal class ContextMenuEx : ContextMenu
{
    public static ContextMenuEx GetContextMenu(Control control)
    {
        return GetContextMenu(control, true);
    }
    public static ContextMenuEx GetContextMenu(Control control, bool separated)
    {
        // The cast expects any menu already on the control to be a ContextMenuEx. When a menu is
        // reused, a separator is added first if separated is true, so each caller's group of items
        // stays apart.
        ContextMenuEx menu = (ContextMenuEx)control.ContextMenu;
        if (menu == null)
        {
            control.ContextMenu = menu = new ContextMenuEx();
        }
        else if (separated)
        {
            menu.AddSeparator();
        }
        return menu;
    }

    public void ApplyLanguage()
    {
        MenuItemEx.ApplyLanguage(MenuItems);
    }

    public MenuItemEx AddSeparator()
    {
        return Add("-");
    }
    
    public MenuItemEx Add(string name)
    {
        return Add(name, null);
    }
    
    public MenuItemEx Add(string name, System.EventHandler onClick)
    {
        return Add(name, onClick, System.Windows.Forms.Shortcut.None);
    }

    public MenuItemEx AddRadio(string name, System.EventHandler onClick)
    {
        MenuItemEx mi = Add(name, onClick, System.Windows.Forms.Shortcut.None);
        mi.RadioCheck = true;
        return mi;
    }

    public MenuItemEx Add(string name, System.EventHandler onClick, System.Windows.Forms.Shortcut shortcut)
    {
        return MenuItemEx.Add(this, name, onClick, shortcut, false);
    }
}
