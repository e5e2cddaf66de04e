// Stand-in for File Based Player Prefs (FBPP): a key/value store of ints and strings kept as a plain JSON file at the configured folder and name.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

public class FBPPConfig
{
    public string SaveFileName;
    public bool AutoSaveData = true;
    public bool ScrambleSaveData = true; // accepted; the file is always written as plain text
    public string SaveFilePath;
}

public static class FBPP
{
    class Store
    {
        public Dictionary<string, int> Ints = new Dictionary<string, int>();
        public Dictionary<string, string> Strings = new Dictionary<string, string>();
    }

    static FBPPConfig s_Config;
    static string s_File;
    static Store s_Store;

    public static void Start(FBPPConfig config)
    {
        if (config == null || string.IsNullOrEmpty(config.SaveFilePath) || string.IsNullOrEmpty(config.SaveFileName))
            throw new ArgumentException("FBPPConfig needs SaveFilePath and SaveFileName.");
        s_Config = config;
        s_File = Path.Combine(config.SaveFilePath, config.SaveFileName);
        s_Store = File.Exists(s_File) ? JsonSerializer.Create().Deserialize<Store>(new JsonTextReader(new StringReader(File.ReadAllText(s_File)))) ?? new Store() : new Store();
        s_Store.Ints ??= new Dictionary<string, int>();
        s_Store.Strings ??= new Dictionary<string, string>();
    }

    static Store Data => s_Store ?? throw new InvalidOperationException("FBPP.Start(FBPPConfig) must be called before any other FBPP call.");

    public static bool HasKey(string key) => Data.Ints.ContainsKey(key) || Data.Strings.ContainsKey(key);
    public static int GetInt(string key, int defaultValue = 0) => Data.Ints.TryGetValue(key, out var v) ? v : defaultValue;
    public static string GetString(string key, string defaultValue = "") => Data.Strings.TryGetValue(key, out var v) ? v : defaultValue;

    public static void SetInt(string key, int value) { Data.Ints[key] = value; AutoSave(); }
    public static void SetString(string key, string value) { Data.Strings[key] = value; AutoSave(); }
    public static void DeleteKey(string key) { Data.Ints.Remove(key); Data.Strings.Remove(key); AutoSave(); }
    public static void DeleteAll() { Data.Ints.Clear(); Data.Strings.Clear(); AutoSave(); }

    static void AutoSave() { if (s_Config.AutoSaveData) Save(); }

    // JsonSerializer.Create ignores JsonConvert.DefaultSettings, so the file stays a plain map whatever the game configures.
    static void Save()
    {
        var writer = new StringWriter();
        JsonSerializer.Create(new JsonSerializerSettings { Formatting = Formatting.Indented }).Serialize(writer, Data);
        File.WriteAllText(s_File, writer.ToString());
    }
}
