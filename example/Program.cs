// Does the loader's part: reads the preferences, starts the mod that WallClimb.dll's MelonInfo
// names, and writes the preferences back.
using System;
using System.Reflection;
using MelonLoader;

MelonPreferences.Load();
var info = Assembly.Load("WallClimb").GetCustomAttribute<MelonInfoAttribute>();
Console.WriteLine($"Loading {info.Name} {info.Version} by {info.Author}");
var mod = (MelonMod)Activator.CreateInstance(info.SystemType);
mod.OnInitializeMelon();
MelonPreferences.Save();
