using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scenario entries that share names with UI types. They sit in a base class so that
/// `using static ScenarioData` does not make `Image` ambiguous beside UnityEngine.UI.
/// </summary>
public class ScenarioDataBase
{
    [Serializable]
    public class Image
    {
        public string Name;
        public string FileName;
    }
}

/// <summary>
/// A parsed scenario: its settings and the command rows the lesson runs in order.
/// </summary>
public class ScenarioData : ScenarioDataBase
{
    public enum Command
    {
        Start,
        BackGround,
        Char,
        Sentence,
        End,
    }

    public int Version;
    public int ScenarioVersion;
    public string Name;
    public bool IPA;
    public string Player;
    public ScenarioConfig Config;
    public List<ScenarioDetails> ScenarioList = new List<ScenarioDetails>();

    [Serializable]
    public class ScenarioConfig
    {
        public List<BackGround> BackGrounds = new List<BackGround>();
        public List<Position> Positions = new List<Position>();
        public List<string> Effects = new List<string>();
        public List<Image> Images = new List<Image>();
    }

    [Serializable]
    public class BackGround
    {
        public string Name;
        public string FileName;
    }

    [Serializable]
    public class Position
    {
        public string Name;
        public float CenterX;
        public float CenterY;
        public float ScaleX;
        public float ScaleY;
        public int Depth;
    }

    /// <summary>
    /// One command row; log entries of the AI talk reuse it with their feedback fields.
    /// </summary>
    [Serializable]
    public class ScenarioDetails
    {
        public string Command;
        public string Name;
        public string JapaneseText;
        public string EnglishText;
        public string VoiceText;
        public string JuliusText;
        public string VoiceFile;
        public bool IsWait;
        public string Motion;
        public string Move;
        public string Effect;
        public string Position;
        public string Label;
        public float Percentage;
        public bool IsHidden;
        public bool IsRandom;
        public int Point;
        public int speechID;
        public bool addSwitchCntFlag = true;
        public string Expression;
        public string convertingString;
        public bool isNGWord;
        public int grammarScore;
        public int contentScore;
        public string feedBackText;
        public string pointEnglishText;
        public string pointJapaneseText;
        public string adviseEnglishText;
        public string adviseJapaneseText;
    }
}

/// <summary>
/// Scenario JSON as stored: IPA is "1" or "0", and each ScenarioList row is ';'-separated.
/// </summary>
[Serializable]
public class ScenarioDataForJson
{
    public int Ver;
    public int SVer;
    public string Name;
    public string IPA = "0";
    public string Player;
    public ScenarioData.ScenarioConfig Config;
    public List<string> ScenarioList = new List<string>();
}

/// <summary>
/// Reads a lesson's scenario JSON from the scenario asset bundle.
/// </summary>
public class EnvisionScenarioManager
{
    public const string BUNDLE_NAME = "scenario";

    /// <summary>
    /// Returns the scenario stored under the content ID, or null when the bundle lacks it.
    /// </summary>
    public ScenarioDataForJson LoadScenario(string name)
    {
        AssetBundle bundle = Project.Common.AssetBundleManager.Instance.GetAssetBundle(BUNDLE_NAME);
        TextAsset json = bundle != null ? bundle.LoadAsset<TextAsset>(name) : null;
        return json != null ? JsonUtility.FromJson<ScenarioDataForJson>(json.text) : null;
    }
}
