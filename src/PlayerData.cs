using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The game's data: the current user data, story flags and play time, and the save slots kept in
/// persistentDataPath/savedata.json. One for the game, read from the file when first asked for.
/// </summary>
public class PlayerData
{
    static PlayerData instance;
    public static PlayerData Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new PlayerData();
            }
            return instance;
        }
    }

    /// <summary>
    /// One save slot.
    /// </summary>
    public class SaveData
    {
        public Dictionary<string, string> user;
        public Dictionary<int, bool> flags;
        public float playTime;
    }

    public Dictionary<string, string> user;
    public int playerWorldNum;
    public bool IsLoaded;

    /// <summary>
    /// Slots by id text. Null while there is no save file.
    /// </summary>
    public Dictionary<string, SaveData> AllSaveData;

    Dictionary<int, bool> flags;

    //ロード時点までのプレイ時間と、ロードした時刻
    float playTime;
    float playStartTime;

    string FilePath
    {
        get { return Application.persistentDataPath + "/savedata.json"; }
    }

    PlayerData()
    {
        Reset();
        if (File.Exists(FilePath))
        {
            AllSaveData = JsonConvert.DeserializeObject<Dictionary<string, SaveData>>(File.ReadAllText(FilePath));
        }
    }

    //新しいゲームのデータ
    public void Reset()
    {
        user = new Dictionary<string, string>();
        flags = new Dictionary<int, bool>();
        playTime = 0;
        playStartTime = Time.time;
        playerWorldNum = 104201;
        RegistToUser("world", playerWorldNum.ToString());
    }

    public void Save(int n)
    {
        if (AllSaveData == null)
        {
            AllSaveData = new Dictionary<string, SaveData>();
        }
        SaveData data = new SaveData();
        data.user = new Dictionary<string, string>(user);
        data.flags = new Dictionary<int, bool>(flags);
        data.playTime = playTime + Time.time - playStartTime;
        AllSaveData[n.ToString()] = data;
        WriteFile();
    }

    public void Load(int n)
    {
        // A missing slot leaves the current data as it is.
        if (AllSaveData != null && AllSaveData.ContainsKey(n.ToString()))
        {
            SaveData data = AllSaveData[n.ToString()];
            user = new Dictionary<string, string>(data.user);
            flags = new Dictionary<int, bool>(data.flags);
            playTime = data.playTime;
            playStartTime = Time.time;
        }
        playerWorldNum = int.Parse(user["world"]);
        IsLoaded = true;

        //ロードしたデータの音量を反映
        AudioManager.Instance.ReloadSettings();
        AudioManager.Instance.ApllyBgmVolume(AudioManager.Instance.bgmVolume);
    }

    public void Delete(int n)
    {
        AllSaveData.Remove(n.ToString());
        WriteFile();
    }

    public void RegistToUser(string key, string value)
    {
        user[key] = value;
    }

    public void WriteToFlags(int n, bool b)
    {
        flags[n] = b;
    }

    public bool ReadFromFlags(int n)
    {
        bool b;
        return flags.TryGetValue(n, out b) && b;
    }

    /// <summary>
    /// What the save list shows of slot n: null for an empty slot, else "playTime" (seconds),
    /// "world", and the player's name and party levels where the slot has them.
    /// </summary>
    public Dictionary<string, string> getMeta(int n)
    {
        if (AllSaveData == null || !AllSaveData.ContainsKey(n.ToString()))
        {
            return null;
        }
        SaveData data = AllSaveData[n.ToString()];
        Dictionary<string, string> meta = new Dictionary<string, string>();
        meta["playTime"] = data.playTime.ToString();
        meta["world"] = data.user["world"];
        foreach (string key in new string[] { "PlayerName", "aoi", "alice", "gulliver", "kaori", "mitama" })
        {
            if (data.user.ContainsKey(key))
            {
                meta[key] = data.user[key];
            }
        }
        return meta;
    }

    void WriteFile()
    {
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(FilePath, JsonConvert.SerializeObject(AllSaveData));
    }
}
