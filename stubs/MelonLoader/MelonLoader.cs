// Stand-in for MelonLoader, the host program that loads the mod, not the loader itself: only the
// members that WallClimb and the example's loader part call. Preferences are kept for real in a
// TOML file, one [Category] section and one `Key = value` line an entry.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace MelonLoader;

/// <summary>Base of a mod. The loader creates it and calls OnInitializeMelon once.</summary>
public abstract class MelonMod {
    public virtual void OnInitializeMelon() { }
}

/// <summary>Names the assembly's mod type, which the loader creates.</summary>
[AttributeUsage(AttributeTargets.Assembly)]
public sealed class MelonInfoAttribute : Attribute {
    public Type SystemType { get; }
    public string Name { get; }
    public string Version { get; }
    public string Author { get; }

    public MelonInfoAttribute(Type type, string name, string version, string author) {
        SystemType = type;
        Name = name;
        Version = version;
        Author = author;
    }
}

public static class MelonLogger {
    public static void Msg(string txt, params object[] args) {
        Console.WriteLine(string.Format(CultureInfo.InvariantCulture, txt, args));
    }
}

public static class MelonPreferences {
    /// <summary>The preferences file, under the current folder unless pointed elsewhere.</summary>
    public static string FilePath = Path.Combine("UserData", "MelonPreferences.cfg");

    private static readonly List<MelonPreferences_Category> Categories = new();
    // category -> key -> the value as written in the file
    private static readonly Dictionary<string, Dictionary<string, string>> Stored = new();

    /// <summary>Reads the stored values, as the loader does before any mod starts.</summary>
    public static void Load() {
        Categories.Clear();
        Stored.Clear();
        if (!File.Exists(FilePath)) return;
        Dictionary<string, string> section = null;
        foreach (var raw in File.ReadAllLines(FilePath)) {
            var line = raw.Trim();
            if (line.Length == 0 || line[0] == '#') continue;
            if (line[0] == '[' && line[line.Length - 1] == ']') {
                var name = line.Substring(1, line.Length - 2).Trim();
                if (!Stored.TryGetValue(name, out section)) Stored[name] = section = new Dictionary<string, string>();
                continue;
            }
            int eq = line.IndexOf('=');
            if (section != null && eq > 0) section[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
        }
    }

    /// <summary>Writes every category's entries back, as the loader does after the mods ran.</summary>
    public static void Save() {
        var text = new StringBuilder();
        foreach (var category in Categories) {
            text.Append('[').Append(category.Identifier).Append("]\n");
            foreach (var entry in category.Entries) text.Append(entry.Identifier).Append(" = ").Append(Format(entry.BoxedValue)).Append('\n');
            text.Append('\n');
        }
        var dir = Path.GetDirectoryName(FilePath);
        if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
        File.WriteAllText(FilePath, text.ToString());
    }

    public static MelonPreferences_Category CreateCategory(string identifier, string display_name) {
        var category = Categories.Find(c => c.Identifier == identifier);
        if (category == null) Categories.Add(category = new MelonPreferences_Category(identifier));
        return category;
    }

    internal static bool TryGetStored(string category, string key, out string value) {
        value = null;
        return Stored.TryGetValue(category, out var section) && section.TryGetValue(key, out value);
    }

    internal static object Parse(string text, Type type) {
        if (type != typeof(string)) return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        if (text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"') text = text.Substring(1, text.Length - 2);
        return text.Replace("\\\"", "\"").Replace("\\\\", "\\");
    }

    private static string Format(object value) => value switch {
        bool b => b ? "true" : "false",
        string s => "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"",
        _ => Convert.ToString(value, CultureInfo.InvariantCulture),
    };
}

public class MelonPreferences_Category {
    public string Identifier { get; }
    internal readonly List<MelonPreferences_Entry> Entries = new();

    internal MelonPreferences_Category(string identifier) {
        Identifier = identifier;
    }

    /// <summary>The entry starts at its stored value where the file has one, else at the default.</summary>
    public MelonPreferences_Entry<T> CreateEntry<T>(string identifier, T default_value, string display_name) {
        var value = MelonPreferences.TryGetStored(Identifier, identifier, out var text) ? (T)MelonPreferences.Parse(text, typeof(T)) : default_value;
        var entry = new MelonPreferences_Entry<T>(identifier, value);
        Entries.Add(entry);
        return entry;
    }
}

public abstract class MelonPreferences_Entry {
    public string Identifier { get; }
    internal abstract object BoxedValue { get; }

    protected MelonPreferences_Entry(string identifier) {
        Identifier = identifier;
    }
}

public class MelonPreferences_Entry<T> : MelonPreferences_Entry {
    public T Value { get; set; }
    internal override object BoxedValue => Value;

    internal MelonPreferences_Entry(string identifier, T value) : base(identifier) {
        Value = value;
    }
}
