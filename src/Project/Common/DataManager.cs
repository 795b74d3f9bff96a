using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

namespace Project.Common
{
    /// <summary>
    /// Hands out the app's data files (Resources/Data), scenario textures and the letterbox prefab.
    /// </summary>
    public class DataManager : MonoBehaviour
    {
        public enum ScenarioType
        {
            Quest,
            Story,
            Training,
            RolePlay,
            Special,
        }

        private const string DATA_PATH = "Data/";
        private const string SCENARIO_BACKGROUND_BUNDLE = "scenario_background";
        private const string SAYIT_BUNDLE = "sayit";
        private const string SPEACH_TRAINING_ORG_BUNDLE = "speachtraining_org";
        private const float LETTER_BOX_HEIGHT = 2000f;

        private static DataManager instance;
        private GameObject letterBoxEnvision;
        private Dictionary<string, string> live2DDatas;
        private readonly List<string> scenarioBundles = new List<string>();

        public static DataManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<DataManager>();
                    if (instance == null)
                    {
                        GameObject obj = new GameObject("DataManager");
                        DontDestroyOnLoad(obj);
                        instance = obj.AddComponent<DataManager>();
                    }
                }
                return instance;
            }
        }

        /// <summary>AES key and IV that decrypt the LLM/STT keys: {"key","iv"}.</summary>
        public TextAsset GetChatGPTAESKey() { return Resources.Load<TextAsset>(DATA_PATH + "chatgpt_aes_key"); }

        /// <summary>AES key and IV that decrypt the feedback LLM key: {"key","iv"}.</summary>
        public TextAsset GetTalkFeedbackAESKey() { return Resources.Load<TextAsset>(DATA_PATH + "talk_feedback_aes_key"); }

        /// <summary>Messages shown when the content filter rejects a line: {"error_messages":[...]}.</summary>
        public TextAsset GeAzureContentsFilter() { return Resources.Load<TextAsset>(DATA_PATH + "azure_contents_filter"); }

        /// <summary>Words the AI talk refuses: {"forbidden_word":[...]}.</summary>
        public TextAsset GetNGWord() { return Resources.Load<TextAsset>(DATA_PATH + "ng_word"); }

        /// <summary>Speech-to-text prompt: {"prompt","user_speech":[...]}.</summary>
        public TextAsset GetTranscriptionPrompt() { return Resources.Load<TextAsset>(DATA_PATH + "transcription_prompt"); }

        /// <summary>
        /// Live2D character English name → character ID (as text), read once.
        /// </summary>
        public Dictionary<string, string> GetLive2DDatas()
        {
            if (live2DDatas == null)
            {
                TextAsset table = Resources.Load<TextAsset>(DATA_PATH + "live2d_datas");
                live2DDatas = table != null ? JsonConvert.DeserializeObject<Dictionary<string, string>>(table.text) : new Dictionary<string, string>();
            }
            return live2DDatas;
        }

        /// <summary>
        /// Letterbox prefab: a full-stretch rect with black bars above and below it, built once.
        /// </summary>
        public GameObject GetLeterBoxEnvision()
        {
            if (letterBoxEnvision == null)
            {
                GameObject root = new GameObject("LetterBoxEnvision");
                RectTransform rt = root.AddComponent<RectTransform>();
                rt.anchorMin = Vector2.zero;
                rt.anchorMax = Vector2.one;
                AddLetterBoxBar(rt, "Top", 1f);
                AddLetterBoxBar(rt, "Bottom", 0f);
                EngineHost.MakeAsset(root);
                letterBoxEnvision = root;
            }
            return letterBoxEnvision;
        }

        /// <summary>
        /// A black bar anchored to one edge (1 top, 0 bottom) that reaches outward from it.
        /// </summary>
        private static void AddLetterBoxBar(Transform parent, string name, float edge)
        {
            GameObject bar = new GameObject(name);
            RectTransform rt = bar.AddComponent<RectTransform>();
            rt.SetParent(parent, false);
            rt.anchorMin = new Vector2(0f, edge);
            rt.anchorMax = new Vector2(1f, edge);
            rt.pivot = new Vector2(0.5f, 1f - edge);
            rt.anchoredPosition = Vector2.zero;
            rt.sizeDelta = new Vector2(0f, LETTER_BOX_HEIGHT);
            bar.AddComponent<Image>().color = Color.black;
        }

        public Texture GetScenarioTextureBackground(string fileName)
        {
            return LoadScenarioTexture(SCENARIO_BACKGROUND_BUNDLE, fileName);
        }

        public Texture GetScenarioTextureImage(string scenarioName, string fileName, ScenarioType type)
        {
            return LoadScenarioTexture(("scenario_" + type + "_" + scenarioName).ToLower(), fileName);
        }

        /// <summary>Images of a scenario under test, kept in their own bundle.</summary>
        public Texture GetScenarioTextureImageDebug(string scenarioName, string fileName, ScenarioType type)
        {
            return LoadScenarioTexture(("scenario_debug_" + type + "_" + scenarioName).ToLower(), fileName);
        }

        private Texture LoadScenarioTexture(string bundleName, string fileName)
        {
            AssetBundle bundle = AssetBundleManager.Instance.GetAssetBundle(bundleName);
            if (bundle == null)
            {
                return null;
            }
            if (!scenarioBundles.Contains(bundleName))
            {
                scenarioBundles.Add(bundleName);
            }
            return bundle.LoadAsset<Texture2D>(fileName);
        }

        /// <summary>Unloads the scenario JSON bundle and every scenario texture bundle opened.</summary>
        public void UnloadScenarioAssetBundle()
        {
            AssetBundleManager.Instance.UnloadAssetBundle(EnvisionScenarioManager.BUNDLE_NAME, true);
            foreach (string name in scenarioBundles)
            {
                AssetBundleManager.Instance.UnloadAssetBundle(name, true);
            }
            scenarioBundles.Clear();
        }

        public void UnloadSayItAssetBundle()
        {
            AssetBundleManager.Instance.UnloadAssetBundle(SAYIT_BUNDLE, true);
        }

        public void UnLoadSpeachTrainingAssetBundleORG()
        {
            AssetBundleManager.Instance.UnloadAssetBundle(SPEACH_TRAINING_ORG_BUNDLE, true);
        }
    }

    /// <summary>
    /// Opens asset bundles from StreamingAssets/AssetBundles once and keeps them until unloaded.
    /// </summary>
    public class AssetBundleManager
    {
        private static AssetBundleManager instance;
        private readonly Dictionary<string, AssetBundle> bundles = new Dictionary<string, AssetBundle>();

        public static AssetBundleManager Instance
        {
            get { return instance ?? (instance = new AssetBundleManager()); }
        }

        /// <summary>The bundle, or null when it is not on disk.</summary>
        public AssetBundle GetAssetBundle(string name)
        {
            AssetBundle bundle;
            if (!bundles.TryGetValue(name, out bundle) || bundle == null)
            {
                bundle = AssetBundle.LoadFromFile(Application.streamingAssetsPath + "/AssetBundles/" + name);
                if (bundle != null)
                {
                    bundles[name] = bundle;
                }
            }
            return bundle;
        }

        /// <summary>Unloads the bundle; the next GetAssetBundle opens it again.</summary>
        public void UnloadAssetBundle(string name, bool unloadAllLoadedObjects)
        {
            AssetBundle bundle;
            if (bundles.TryGetValue(name, out bundle))
            {
                bundles.Remove(name);
                bundle.Unload(unloadAllLoadedObjects);
            }
        }
    }

    /// <summary>
    /// The platform's own preference store, kept apart from PlayerPrefs in one JSON file.
    /// </summary>
    public static class Platform
    {
        private static string FilePath
        {
            get { return Application.persistentDataPath + "/PlatformPreferences.json"; }
        }

        private static Dictionary<string, string> Read()
        {
            return File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
        }

        public static bool HasPreference(string key)
        {
            return Read().ContainsKey(key);
        }

        public static string LoadPreference(string key)
        {
            string value;
            return Read().TryGetValue(key, out value) ? value : "";
        }

        public static void SavePreference(string key, string value)
        {
            Dictionary<string, string> preferences = Read();
            preferences[key] = value;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(preferences));
        }
    }

    public static class FileUtil
    {
        public static string GetTemporaryCachePath()
        {
            return Application.temporaryCachePath;
        }
    }

    public static class Utility
    {
        /// <summary>Unix time in seconds as local time.</summary>
        public static DateTime GetLocalDateTime(long unixTime)
        {
            return DateTimeOffset.FromUnixTimeSeconds(unixTime).LocalDateTime;
        }
    }
}
