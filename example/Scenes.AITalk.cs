// The AI talk screen: its controller on the canvas with the Main object under it, the talk
// layout prefab that the controller instantiates (texts and the button controller's buttons) and
// the EventSystem that the controller turns off while the recogniser stops; Home (quit) and Boot
// (network errors), which lie outside these scripts, are empty.
using Project.Common;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scenes
{
    static void EnvisionAITalk()
    {
        new GameObject("EventSystem").AddComponent<EventSystem>();
        GameObject canvas = Canvas();
        Ui("LetterBox", Ui("Main", canvas));
        var talk = canvas.AddComponent<EnvisionAITalkMainController>();
        Bind(talk, "m_mainPrefab", AITalkLayout());
        Bind(talk, "m_backGround", Resources.Load<Sprite>("AITalk/back"));
    }

    /// <summary>The prefab root_envision_aitalk_story_layout_root: the tutor's name and line, the
    /// learner's line, the menu (resume, quit), log, repeat-voice and skip buttons, and the speak
    /// bar with the mic and send buttons and the level meter.</summary>
    static GameObject AITalkLayout()
    {
        var root = new GameObject("root_envision_aitalk_story_layout_root");
        root.AddComponent<RectTransform>();
        root.AddComponent<ToolSystem.Gfx.LayoutUGUIRuntime>();
        root.AddComponent<TextControl>();
        var buttons = root.AddComponent<EnvisionAITalkButtonController>();
        foreach (var (field, name) in new[] { ("m_speakerText", "SpeakerText"), ("m_upperTalkTextEn", "UpperTalkText"), ("m_emotionText", "EmotionText"), ("m_underTalkText", "UnderTalkText") })
            Bind(buttons, field, Ui(name, root).AddComponent<Text>());
        foreach (var (field, name) in new[] { ("m_menuButton", "MenuButton"), ("m_logButton", "LogButton"), ("m_repeatButton", "RepeatButton"), ("m_skipButton", "SkipButton") })
            Bind(buttons, field, Ui(name, root).AddComponent<Button>());
        GameObject menu = Ui("MenuPanel", root);
        Bind(buttons, "m_menuPanel", menu);
        Bind(buttons, "m_resumeButton", Ui("ResumeButton", menu).AddComponent<Button>());
        Bind(buttons, "m_quitButton", Ui("QuitButton", menu).AddComponent<Button>());
        GameObject bar = Ui("SpeakBar", root);
        Bind(buttons, "m_speakBar", bar);
        Bind(buttons, "m_micButton", Ui("MicButton", bar).AddComponent<Button>());
        Bind(buttons, "m_sendButton", Ui("SendButton", bar).AddComponent<Button>());
        Bind(buttons, "m_meterGage", Ui("MeterGage", bar).AddComponent<Image>());
        return EngineHost.MakeAsset(root);
    }

    static void Home() { }

    static void Boot() { }
}
