/*
 * Tests the WallClimb settings by running the same load, initialize and save sequence the loader
 * uses on a temporary preferences file, then checking the captured log, the entry values and the
 * text written back. MelonPreferences keeps its file path and stored values in static fields, and
 * Load clears both before reading, so each Start call begins from its own file only. Assertions on
 * Cfg entries rely on a Start call having run first.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using MelonLoader;
using UnityEngine;
using WallClimb;
using Xunit;

public class CfgTests {
    // Starts the mod as the loader does, on a preferences file in a temp folder (none when stored
    // is null), and gives back the log and the file written afterwards.
    private static (string log, string written) Start(string stored) {
        var dir = Directory.CreateTempSubdirectory().FullName;
        // FilePath is static, so setting it points both Load and Save at the temp folder. When
        // stored is null the folder is not created here, and Save creates it.
        MelonPreferences.FilePath = Path.Combine(dir, "UserData", "MelonPreferences.cfg");
        if (stored != null) {
            Directory.CreateDirectory(Path.GetDirectoryName(MelonPreferences.FilePath));
            File.WriteAllText(MelonPreferences.FilePath, stored);
        }
        var log = new StringWriter();
        var console = Console.Out;
        // MelonLogger.Msg writes through Console.WriteLine, so swapping Console.Out captures the
        // mod's log.
        Console.SetOut(log);
        try {
            MelonPreferences.Load();
            var info = typeof(Cfg).Assembly.GetCustomAttribute<MelonInfoAttribute>();
            ((MelonMod)Activator.CreateInstance(info.SystemType)).OnInitializeMelon();
            MelonPreferences.Save();
        } finally {
            // Restoring in finally keeps the runner's console working even if initialization
            // throws.
            Console.SetOut(console);
        }
        return (log.ToString(), File.ReadAllText(MelonPreferences.FilePath));
    }

    [Fact]
    public void FirstStartStoresDefaultsAndSchema() {
        var (log, written) = Start(null);
        Assert.Contains("СХЕМА 0 -> 18", log);
        Assert.Equal(0.10f, Cfg.GrabRadius.Value);
        Assert.True(Cfg.HitBackFaces.Value);
        Assert.Equal("Mahito", Cfg.ForeignPrefixes.Value);
        Assert.Contains("CfgSchema = 18\n", written);
        Assert.Equal(45, Regex.Matches(written, " = ").Count);
    }

    [Fact]
    public void SameSchemaKeepsStoredValues() {
        var (log, written) = Start("[WallClimb]\nCfgSchema = 18\nGrabRadius = 0.3\nHitBackFaces = false\nForeignPrefixes = \"Gun,Axe\"\n");
        Assert.DoesNotContain("СХЕМА", log);
        Assert.Contains("радиус=0.30м", log);
        Assert.Equal(0.3f, Cfg.GrabRadius.Value);
        Assert.False(Cfg.HitBackFaces.Value);
        Assert.Equal("Gun,Axe", Cfg.ForeignPrefixes.Value);
        Assert.Contains("GrabRadius = 0.3\n", written);
    }

    [Fact]
    public void OtherSchemaResetsEveryEntry() {
        // The first run writes the defaults. They serve both as the template for the changed file
        // and as the expected output.
        var defaults = Start(null).written;
        // Every entry changed: bools flipped, numbers given another digit, strings replaced.
        var changed = Regex.Replace(defaults, "(?m)^(\\w+) = (.*)$", m => m.Groups[1].Value + " = " + (
            m.Groups[1].Value == "CfgSchema" ? "17" :
            m.Groups[2].Value == "true" ? "false" :
            m.Groups[2].Value == "false" ? "true" :
            m.Groups[2].Value.StartsWith("\"") ? "\"changed\"" : m.Groups[2].Value + "1"));
        var (log, written) = Start(changed);
        Assert.Contains("СХЕМА 17 -> 18", log);
        Assert.Equal(defaults, written);
    }

    [Fact]
    public void SpeedForApexFollowsGravityAndApex() {
        Start(null);
        Assert.Equal(3.71f, Cfg.SpeedForApex(), 0.01f);
        // Gravity is global static state, so the test saves it and restores it in finally to keep
        // later tests unaffected.
        var gravity = Physics.gravity;
        try {
            Physics.gravity = new Vector3(0f, 0f, 0f);
            Assert.Equal(3.71f, Cfg.SpeedForApex(), 0.01f);
        } finally {
            Physics.gravity = gravity;
        }
        // Mathf.Sqrt of a negative number gives NaN, so this asserts an exact zero instead.
        Cfg.WallJumpApex.Value = -0.5f;
        Assert.Equal(0f, Cfg.SpeedForApex());
    }
}
