/*
 * Builds in code the conversation log layout that EnvisionLogControl runs on: a root with an
 * AudioSource, a warning text, a ScrollView/Viewport/Content path, a close button and two entry
 * templates, one plain and one for AI talk. The control's private fields are filled by reflection
 * through Set. The finished root and both templates pass through EngineHost.MakeAsset. Every
 * object gets a RectTransform from Ui, and every button carries an Image.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Project.Common
{
    /// <summary>
    /// 会話ログのレイアウト。EnvisionLogControl が名前で探す子を持つ
    /// </summary>
    internal static class LogLayouts
    {
        /// <summary>
        /// The result screen passes this same name when it places the log on its talk page.
        /// </summary>
        internal const string LOG_LAYOUT = "root_envision_quest_conv_log_layout_root";

        // EnvisionLogControl.CharIndex の順
        private static readonly string[] CHAR_ICONS = { "Alicia", "Emmy", "Ralph", "Lindsey", "LindseyCasual", "Ted", "John", "Gett", "Daniel" };

        /// <summary>The log window: warning, scroll view (ScrollView/Viewport/Content), close button, and the AudioSource that replays lines.</summary>
        internal static GameObject BuildLog()
        {
            // A null parent leaves the root at the top of the hierarchy.
            GameObject root = Ui(LOG_LAYOUT, null);
            root.AddComponent<AudioSource>();
            var log = root.AddComponent<EnvisionLogControl>();
            Text warning = Add<Text>("WarningText", root.transform);
            warning.text = "※フィードバックはAIによるもので、正しくない場合があります";
            GameObject scroll = Ui("ScrollView", root.transform);
            scroll.AddComponent<ScrollRect>();
            Set(log, "_WarningText", warning.gameObject);
            // Only the innermost Content is bound; the ScrollRect's own fields are left unset
            // here.
            Set(log, "m_ParentContent", Ui("Content", Ui("Viewport", scroll.transform).transform));
            Set(log, "m_envCloseButton", Button("CloseButton", root.transform));
            Set(log, "m_HistoryNode", EngineHost.MakeAsset(Node("HistoryNode", false)));
            Set(log, "m_AITalkHistoryNode", EngineHost.MakeAsset(Node("AITalkHistoryNode", true)));
            // Nine sprites named LogIcon_ plus each name, built as a list rather than an array.
            Set(log, "m_CharIcons", CHAR_ICONS.Select(x => new Sprite { name = "LogIcon_" + x }).ToList());
            // Five star sprites, LogStar1 to LogStar5, in that order.
            Set(log, "_evaluationImage", Enumerable.Range(1, 5).Select(i => new Sprite { name = "LogStar" + i }).ToList());
            return EngineHost.MakeAsset(root);
        }

        /// <summary>One log entry: Npc, Player and Monologue parts; the AI talk node adds the player's scores and the Feedback part.</summary>
        private static GameObject Node(string name, bool isAITalk)
        {
            GameObject node = Ui(name, null);
            Transform npc = Ui("Npc", node.transform).transform;
            Add<Image>("FaceImage", npc);
            Add<Text>("CharName", npc);
            foreach (string part in new[] { "top", "center", "buttom" })
            {
                // Three bubble parts named top, center and buttom, each with its own sprite.
                Add<Image>(part, npc).sprite = new Sprite { name = "LogBubble_" + part };
            }
            Texts(npc, "SentenceEN", "SentenceJP", "SentenceAll");
            Button("voiceIcon", npc);

            Transform player = Ui("Player", node.transform).transform;
            Texts(player, "SentenceEN", "SentenceJP");
            // Only the AI talk node adds the evaluation image inside ChildrenImage and the three
            // score texts.
            if (isAITalk)
            {
                Add<Image>("EvaluationImage", Add<Image>("ChildrenImage", player).transform);
                Texts(player, "TotalScoreText", "GrammarScoreText", "ContentScoreText");
            }
            Button("voiceIcon", player);

            Texts(Ui("Monologue", node.transform).transform, "Sentence");

            if (isAITalk)
            {
                Transform feedback = Ui("Feedback", node.transform).transform;
                Texts(feedback, "SentenceFB");
                Transform point = Ui("Point", feedback).transform;
                Texts(point, "SentencePointEN", "SentencePointJP");
                Button("PointVoiceIcon", point);
                Transform advise = Ui("ADV", feedback).transform;
                Texts(advise, "SentenceADVEN", "SentenceADVJP");
                Button("ADVVoiceIcon", advise);
            }
            return node;
        }

        private static GameObject Ui(string name, Transform parent)
        {
            var obj = new GameObject(name);
            // Adding a RectTransform to a new GameObject replaces its Transform, so every layout
            // object is a UI object.
            obj.AddComponent<RectTransform>();
            // With worldPositionStays false, the local position and scale stay as they are under
            // the new parent.
            if (parent != null) obj.transform.SetParent(parent, false);
            return obj;
        }

        private static T Add<T>(string name, Transform parent) where T : Component
        {
            return Ui(name, parent).AddComponent<T>();
        }

        private static void Texts(Transform parent, params string[] names)
        {
            foreach (string name in names) Add<Text>(name, parent);
        }

        private static Button Button(string name, Transform parent)
        {
            // The Image goes on first, and the Button joins it on the same object.
            return Add<Image>(name, parent).gameObject.AddComponent<Button>();
        }

        /// <summary>Sets a serialized field of the layout's control, as the prefab holds it.</summary>
        private static void Set(EnvisionLogControl log, string field, object value)
        {
            // Only non-public instance fields are found. A misspelled name makes GetField return
            // null and SetValue throw, and a value of the wrong type throws as well.
            typeof(EnvisionLogControl).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(log, value);
        }
    }
}
