using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Master data read from Resources/Master: text constants, worlds, character names and the talk tables.
/// </summary>
public class MasterData : MonoBehaviour
{
    /// <summary>
    /// Set by the latest Awake, and null until one has run.
    /// </summary>
    public static MasterData instance;

    public class TextConstMasterData
    {
        public string text;
    }

    public class WorldMasterData
    {
        public string worldName;
        //読み込むシーン
        public string sceneName;
    }

    public class ScenarioTextMasterData
    {
        public string characterName;
        public string text;
        public int emotion;
    }

    /// <summary>
    /// A mob's line. knowledge and friendryLevel 0 fit every mob of that mobID.
    /// </summary>
    public class MobTextMasterData
    {
        public int mobID;
        public int knowledge;
        public int friendryLevel;
        public string characterName;
        public string text;
        public int emotion;
    }

    public Dictionary<string, TextConstMasterData> textConstMaster;
    public Dictionary<int, WorldMasterData> worldMaster;
    public Dictionary<int, ScenarioTextMasterData> scenarioTextMaster;
    public Dictionary<int, MobTextMasterData> mobTextMaster;
    Dictionary<string, string> characterNameMaster;

    void Awake()
    {
        instance = this;
        // All tables are read here in Awake, so other components should not read them before this
        // Awake has run.
        textConstMaster = Read<Dictionary<string, TextConstMasterData>>("textConst");
        worldMaster = Read<Dictionary<int, WorldMasterData>>("world");
        scenarioTextMaster = Read<Dictionary<int, ScenarioTextMasterData>>("scenarioText");
        mobTextMaster = Read<Dictionary<int, MobTextMasterData>>("mobText");
        characterNameMaster = Read<Dictionary<string, string>>("characterName");
    }

    static T Read<T>(string name)
    {
        // Loads Resources/Master/<name>. A missing or non-text asset makes the cast null, and
        // .text then throws.
        return JsonConvert.DeserializeObject<T>((Resources.Load("Master/" + name) as TextAsset).text);
    }

    //キャラクタ名をテキストマスタの表記にする。知らない名前はそのまま
    public string CharacterNameCombert(string name)
    {
        string converted;
        return characterNameMaster.TryGetValue(name, out converted) ? converted : name;
    }

    //そのモブの性格に合うセリフ
    public Dictionary<int, MobTextMasterData> getCurrentMobText(int mobID, int knowledge, int friendryLevel)
    {
        Dictionary<int, MobTextMasterData> texts = new Dictionary<int, MobTextMasterData>();
        foreach (KeyValuePair<int, MobTextMasterData> ele in mobTextMaster)
        {
            MobTextMasterData data = ele.Value;
            // 0 is a wildcard. A line with knowledge 0 and friendryLevel 2 fits a mob of that
            // mobID with any knowledge, but only with friendryLevel 2.
            if (data.mobID == mobID && (data.knowledge == 0 || data.knowledge == knowledge) && (data.friendryLevel == 0 || data.friendryLevel == friendryLevel))
            {
                // Keys come from mobTextMaster, so Add never meets a duplicate.
                texts.Add(ele.Key, data);
            }
        }
        return texts;
    }
}
