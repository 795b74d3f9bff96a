using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Project.Common
{
    /// <summary>
    /// 画面プレハブの取得。プレハブはコードで組み立てて名前で登録する
    /// </summary>
    public static class ResourceAccessor
    {
        private static readonly Dictionary<string, Func<GameObject>> s_builders = new Dictionary<string, Func<GameObject>>
        {
            { LogLayouts.LOG_LAYOUT, LogLayouts.BuildLog },
        };
        private static readonly Dictionary<string, GameObject> s_loaded = new Dictionary<string, GameObject>();

        /// <summary>Loads the prefab once and returns a new copy of it under the parent.</summary>
        public static GameObject GetPrefab(string name, Transform parent)
        {
            if (!s_loaded.TryGetValue(name, out GameObject prefab) || prefab == null)
            {
                prefab = s_builders[name]();
                s_loaded[name] = prefab;
            }
            return UnityEngine.Object.Instantiate(prefab, parent);
        }

        /// <summary>Releases the loaded prefab.</summary>
        public static void Clear(string name)
        {
            s_loaded.Remove(name);
        }

        /// <summary>True while the prefab is loaded.</summary>
        public static bool Exist(string name)
        {
            return s_loaded.ContainsKey(name);
        }
    }

    /// <summary>
    /// 効果音の再生
    /// </summary>
    public class SoundManager : MonoBehaviour
    {
        /// <summary>Sound effects; each is Resources/Sound/SE/&lt;name&gt;.</summary>
        public enum AudioData
        {
            ButtonSelect,
        }

        private static SoundManager s_instance;
        private AudioSource m_source;
        private readonly Dictionary<AudioData, AudioClip> m_clips = new Dictionary<AudioData, AudioClip>();

        public static SoundManager Instance
        {
            get
            {
                if (s_instance == null)
                {
                    var obj = new GameObject("SoundManager");
                    DontDestroyOnLoad(obj);
                    s_instance = obj.AddComponent<SoundManager>();
                    s_instance.m_source = obj.AddComponent<AudioSource>();
                }
                return s_instance;
            }
        }

        /// <summary>
        /// Plays the effect at the SE volume. With isOverlap false it is skipped while another
        /// effect still plays. A missing clip plays nothing.
        /// </summary>
        public void PlaySE(AudioData data, bool isOverlap = true)
        {
            if (!isOverlap && m_source.isPlaying) return;
            if (!m_clips.TryGetValue(data, out AudioClip clip))
            {
                clip = Resources.Load<AudioClip>("Sound/SE/" + data);
                m_clips[data] = clip;
            }
            if (clip == null) return;
            m_source.volume = PlayData.Instance.VolumeSE;
            m_source.PlayOneShot(clip);
        }
    }

    /// <summary>
    /// フォント制御。シナリオの種類と表示場所から文字サイズを決める
    /// </summary>
    public class Font_Ctr
    {
        /// <summary>Font face; AUTO keeps the one the text has.</summary>
        public enum FontType
        {
            AUTO,
        }

        // シナリオ
        public const int FNSC_INTRODUCTION = 0;
        public const int FNSC_ROLE_PLAYING = 1;
        public const int FNSC_INTERVIEW = 2;

        // 表示場所
        public const int LOC_TITLE = 0;
        public const int LOC_TALK_LOG_NAME = 1;
        public const int LOC_TALK_LOG_TEXT_ALL = 2;
        public const int LOC_TALK_LOG_MONOLOGUE_TEXT = 3;
        public const int LOC_TALK_LOG_TEXT_EN = 4;
        public const int LOC_TALK_LOG_TEXT_JP = 5;
        public const int LOC_TALK_LOG_PLAYER_TEXT_EN = 6;
        public const int LOC_TALK_LOG_PLAYER_TEXT_JP = 7;

        /// <summary>Font size by scenario (row) and place (column).</summary>
        private static readonly int[,] FONT_SIZE =
        {
            { 40, 24, 26, 26, 28, 22, 28, 22 },
            { 40, 24, 26, 26, 28, 22, 28, 22 },
            { 36, 24, 24, 24, 26, 20, 26, 20 },
        };

        public static Font_Ctr Instance { get; } = new Font_Ctr();

        public void SetFontParam(Text text, int scenario, int location, FontType fontType)
        {
            text.fontSize = FONT_SIZE[scenario, location];
        }
    }

    public enum InterfaceRectTransformType
    {
        UpperLeft,
        Center,
    }

    /// <summary>
    /// コードで作る UI ボタン
    /// </summary>
    public static class InterfaceButton
    {
        /// <summary>A button (Image, Button and a child "Text" showing the label), anchored by type.</summary>
        public static RectTransform Make(string name, InterfaceRectTransformType type, Vector2 position, Vector2 size, string label)
        {
            // The debug overlay's log layouts are loaded right after its buttons are made.
            DebugLayouts.Make();
            var obj = new GameObject(name);
            obj.AddComponent<Image>();
            obj.AddComponent<Button>();
            var rect = obj.GetComponent<RectTransform>();
            Vector2 anchor = type == InterfaceRectTransformType.UpperLeft ? new Vector2(0, 1) : new Vector2(0.5f, 0.5f);
            rect.anchorMin = anchor;
            rect.anchorMax = anchor;
            rect.anchoredPosition = position;
            rect.sizeDelta = size;
            MakeText("Text", rect, Vector2.zero, size).text = label;
            return rect;
        }

        /// <summary>A Text object under the parent.</summary>
        internal static Text MakeText(string name, Transform parent, Vector2 position, Vector2 size)
        {
            var obj = new GameObject(name);
            obj.transform.SetParent(parent, false);
            var text = obj.AddComponent<Text>();
            var rect = obj.GetComponent<RectTransform>();
            rect.anchoredPosition = position;
            rect.sizeDelta = size;
            return text;
        }
    }

    public static class DebugMemory
    {
        /// <summary>Managed memory in use, in MB.</summary>
        public static float GetMemory()
        {
            return GC.GetTotalMemory(false) / (1024f * 1024f);
        }
    }

    /// <summary>
    /// 音声キャッシュ容量のデバッグ表示
    /// </summary>
    public static class VoiceSaveCapacityManager
    {
        private static readonly string[] s_values = { "-", "-", "-", "-" };

        /// <summary>
        /// Shows the cache figures in uGuiCanvas/Main/LetterBox/VoiceCacheLog, creating it when
        /// missing, and shows it while PlayData.isDebugVoiceCacheLog is on. A null keeps the last value.
        /// </summary>
        public static void VoiceCacheDebugLogUpdate(string capacity, string used, string fileCount, string message)
        {
            string[] values = { capacity, used, fileCount, message };
            for (int i = 0; i < values.Length; i++)
            {
                if (values[i] != null) s_values[i] = values[i];
            }
            Transform letterBox = GameObject.Find("uGuiCanvas/Main/LetterBox").transform;
            Transform log = letterBox.Find("VoiceCacheLog");
            Text text = log != null ? log.GetComponent<Text>() : InterfaceButton.MakeText("VoiceCacheLog", letterBox, new Vector2(0, 200), new Vector2(600, 160));
            text.text = $"Capacity: {s_values[0]}\nUsed: {s_values[1]}\nFiles: {s_values[2]}\n{s_values[3]}";
            text.gameObject.SetActive(PlayData.Instance.isDebugVoiceCacheLog);
        }
    }

    /// <summary>
    /// 音声認識レベル調整のデバッグ画面 (Resources/Debug/Prefabs/DebugJuliusVoiceLevelEdit)
    /// </summary>
    public class DebugJuliusVoiceLevelEdit : MonoBehaviour
    {
        [SerializeField] internal Button m_closeButton;

        /// <summary>Calls the open callback now and the close one when the screen closes.</summary>
        public void Init(Action open_callback, Action close_callback)
        {
            m_closeButton.onClick.AddListener(() =>
            {
                close_callback?.Invoke();
                Destroy(gameObject);
            });
            open_callback?.Invoke();
        }
    }
}
