using UnityEngine;
using UnityEngine.UI;

namespace Project.Common
{
    /// <summary>
    /// The debug overlay's layouts that PlayData's Debug* methods load with Resources.Load, built in code
    /// </summary>
    internal static class DebugLayouts
    {
        private static bool s_made;

        /// <summary>Makes ModelCheckLog, FeedBackScoreLog, FeedBackResponseLog and DebugJuliusVoiceLevelEdit assets, once.</summary>
        internal static void Make()
        {
            if (s_made) return;
            s_made = true;

            // Model check: PlayData fills the Text children by name.
            string[] rows = { "LLMModelType", "LLMModelName", "LLMAPI", "STTModelType", "STTModelName", "STTAPI", "TalkLLMModelType", "TalkLLMModelName", "TalkLLMAPI" };
            GameObject modelCheck = Panel("ModelCheckLog", new Vector2(800, rows.Length * 30));
            for (int i = 0; i < rows.Length; i++)
            {
                InterfaceButton.MakeText(rows[i], modelCheck.transform, new Vector2(0, (rows.Length / 2 - i) * 30), new Vector2(800, 30));
            }
            EngineHost.MakeAsset(modelCheck);

            // Feedback scores and response: one Text each.
            foreach (string name in new[] { "FeedBackScoreLog", "FeedBackResponseLog" })
            {
                GameObject log = Panel(name, new Vector2(600, 300));
                InterfaceButton.MakeText("Log", log.transform, Vector2.zero, new Vector2(600, 300));
                EngineHost.MakeAsset(log);
            }

            // Voice level edit: a screen with its close button.
            GameObject levelEdit = Panel("DebugJuliusVoiceLevelEdit", new Vector2(600, 400));
            RectTransform close = InterfaceButton.Make("CloseButton", InterfaceRectTransformType.Center, new Vector2(0, -150), new Vector2(200, 60), "Close");
            close.SetParent(levelEdit.transform, false);
            levelEdit.AddComponent<DebugJuliusVoiceLevelEdit>().m_closeButton = close.GetComponent<Button>();
            EngineHost.MakeAsset(levelEdit);
        }

        private static GameObject Panel(string name, Vector2 size)
        {
            var panel = new GameObject(name);
            panel.AddComponent<Image>().color = new Color(0, 0, 0, 0.5f);
            panel.GetComponent<RectTransform>().sizeDelta = size;
            return panel;
        }
    }
}
