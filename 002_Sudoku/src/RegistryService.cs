using System;
using Microsoft.Win32;
using System.IO;
static class RegistryService
{
public static RegistryKey GetApplicationKey(string appName)
{
return Registry.CurrentUser.CreateSubKey(
Path.Combine(@"Software",
Path.Combine(@"Example Software",appName)));
}
public static void SetString(
string name,string data)
{
RegistryKey close=GetApplicationKey("Sudoku Game");
if(data!=null)
close.SetValue(name,data);
else if(close.GetValue(name)!=null)
close.DeleteValue(name);
close.Close();
}
public static string GetString(string name)
{
RegistryKey close=GetApplicationKey("Sudoku Game");
Object key=close.GetValue(name);
close.Close();
return key as string;
}
}
