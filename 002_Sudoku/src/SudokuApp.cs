/*
 * Starts the game. It switches to the program folder and restarts through Reloader.exe when the
 * large-font setting no longer matches the running mode. It then calls Init, hooks the exit and
 * error handlers, creates the main form, passes the arguments to Game.Initiate and runs the
 * message loop.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Security;
using System.Security.Permissions;
using System.Threading;
using Microsoft.Win32;

internal class SudokuApp : Program
{
    [STAThread]
    public static void Main(string[] args) 
    {
        string appPath = Paths.ApplicationPath;
        Directory.SetCurrentDirectory (appPath);
        bool removable = AppSettings.InRemovable;
        string setKey = "AppSettings";
        
        // Change of the using of LargeFont
        if (LargeFonts != AppSettings.LargeFonts)
        {
            // The registry value "AppSettings" marks a relaunch already tried. If the marker is
            // still set when the mismatch appears again, the user is asked for write access
            // instead of relaunching. Removable mode skips the registry and always relaunches.
            if (removable  ||  Common.IsEmpty(RegistryService.GetString(setKey)))
            {
                if (!removable) RegistryService.SetString (setKey, setKey);
                System.Diagnostics.Process.Start ("Reloader.exe", "Sudoku");
                return;                                               //->>>>>>
            }
            else
            {
                MessageBox.Show("Assign write access to the program folder", "Sudoku");
            }
        }

        // Clears the marker once startup gets past the font check.
        if (!removable) RegistryService.SetString (setKey, null);

        // A false result from Init ends startup; RunMultiple is passed on to it.
        if (!Init(AppSettings.RunMultiple)) return;                   //->>>>>>

        // Assign the application path
        if (!removable) RegistryService.SetString (null, appPath);

        BrushedForm.CanGradient = false;

        SystemEvents.SessionEnding += new SessionEndingEventHandler(SystemEvents_SessionEnding);
        Application.ApplicationExit += new EventHandler (Application_ApplicationExit);
        Application.ThreadException += new ThreadExceptionEventHandler(Application_ThreadException);
        AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(AppDomain_UnhandledException);

        Program.MainForm = new MainForm();
        
        if (!Game.Initiate(args)) return;

        try
        {
            Application.Run(Program.MainForm);
        }
        catch
        {
        }
    } // Main
    
    private static void Application_ApplicationExit(object sender, EventArgs ea)
    {
        Game.Exit(false);
    } // Application_ApplicationExit

    private static void SystemEvents_SessionEnding(object sender, SessionEndingEventArgs ea)
    {
        Game.Exit();
    } // SystemEvents_SessionEnding

    private static void Application_ThreadException (object sender, ThreadExceptionEventArgs ea)
    {
    } // Application_ThreadException
    
    private static void AppDomain_UnhandledException (object sender, UnhandledExceptionEventArgs ea)
    {
        // Calls Game.Exit(false) only when the runtime is ending or memory ran out.
        if (ea.IsTerminating  ||  ea.ExceptionObject is OutOfMemoryException)
            Application_ApplicationExit (sender, null);
    } // AppDomain_UnhandledException

    public static bool TestTrialPeriod()
    {
        if (!RegisterSupport(true)) 
        {
            ForInSite(1);
            return false;
        }
        return true;
    }
    
} // SudokuApp
