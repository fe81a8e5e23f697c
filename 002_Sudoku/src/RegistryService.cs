/*
 * Reads and writes string values under a per-user application registry key, opening and closing
 * the key on each call.
 */
using System;
using Microsoft.Win32;
using System.IO;
static class RegistryService
{
public static RegistryKey GetApplicationKey(string appName)
{
// CreateSubKey creates the key if it is missing, so reading also creates the path.
return Registry.CurrentUser.CreateSubKey(
Path.Combine(@"Software",
Path.Combine(@"Example Software",appName)));
}
public static void SetString(
string name,string data)
{
RegistryKey key=GetApplicationKey("Sudoku Game");
// A null value removes the entry, but only if it is already there.
if(data!=null)
key.SetValue(name,data);
else if(key.GetValue(name)!=null)
key.DeleteValue(name);
key.Close();
}
public static string GetString(string name)
{
RegistryKey key=GetApplicationKey("Sudoku Game");
Object value=key.GetValue(name);
key.Close();
// Returns null if the value is absent or is not a string.
return value as string;
}
}
