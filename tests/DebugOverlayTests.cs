using System.Linq;
using Project.Common;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DebugOverlayTests : EngineTest
{
    [Fact]
    public void PopupShowsTheErrorSpriteUntilTheFieldIsEditedAndHandsBackTheTypedCode()
    {
        LoadScene("OrganizationUserInputPopUp");
        var popup = Object.FindObjectOfType<OrganizationUserInputPopUp>();
        // GameObject.Find returns only active objects, so both lookups give null unless the popup
        // body is open after LoadScene.
        GameObject code = GameObject.Find("uGuiCanvas/OrganizationUserInputPopUp/Body/InputCode");
        GameObject nickname = GameObject.Find("uGuiCanvas/OrganizationUserInputPopUp/Body/InputNickname");
        (string, string) Sprites() => (code.GetComponent<Image>().sprite.name, nickname.GetComponent<Image>().sprite.name);

        popup.SetErrorCode();
        Assert.Equal(("input_error", "input_normal"), Sprites());
        // The nickname error is set before the code field is edited. The next check therefore
        // shows that an edit clears only its own field's error sprite.
        popup.SetErrorNickname();
        code.GetComponent<InputField>().text = "ORG-1234";
        Assert.Equal(("input_normal", "input_error"), Sprites());
        nickname.GetComponent<InputField>().text = "Ken";
        Assert.Equal(("input_normal", "input_normal"), Sprites());
        // Both getters hand back exactly the text typed into the fields.
        Assert.Equal(("ORG-1234", "Ken"), (popup.GetCode(), popup.GetNickname()));
        // The code reaches the log only as asterisks.
        Assert.Contains("入力:********", Logs);
        // The expected entry has eight asterisks, the length of ORG-1234. No captured line may
        // hold the raw code even as a substring.
        Assert.DoesNotContain(Logs, l => l.Contains("ORG-1234"));
    }

    /// <summary>The AI talk screen of a debug build, after login and the lesson choice, with its mic open.</summary>
    static void OpenAITalk()
    {
        // Every setup step comes before LoadScene, so the talk screen starts as a debug build that
        // is already logged in, with lesson 101 and character 9 chosen.
        EngineHost.IsDebugBuild = true;
        StandInServers.Use();
        JuliusManager.Instance.Clear();
        Commands.Login("student01 pass01 ORG001");
        Commands.Lesson("101");
        PlayData.Instance.m_playCharacterID = 9;
        LoadScene("EnvisionAITalk");
        // The mic status reaching Start is the signal that the screen is ready for input. The
        // message names the failure if that does not happen within the 60 given to RunUntil.
        Assert.True(EngineHost.RunUntil(() => JuliusManager.GetStatus() == JuliusManager.Status.Start, 60), "the mic did not open");
    }

    /// <summary>
    /// The Text child is found with GameObject.Find, so the button must be active for Label to
    /// work.
    /// </summary>
    static string Label(string button) => GameObject.Find(LetterBox + "/" + button + "/Text").GetComponent<Text>().text;

    const string LetterBox = "uGuiCanvas/Main/LetterBox";

    [Fact]
    public void ModelCheckLogShowsTheLoginsModelsAndEndpoints()
    {
        OpenAITalk();
        Commands.Click(LetterBox + "/LLMAndSTTDebugButton");
        Assert.Equal("モデル確認:ON", Label("LLMAndSTTDebugButton"));

        // ModelCheckLog is reached with Transform.Find, which also finds inactive children, and
        // GetComponentsInChildren(true) likewise includes inactive Text objects.
        Transform log = GameObject.Find(LetterBox).transform.Find("ModelCheckLog");
        // ToDictionary keys on object name and throws if two Text objects share a name.
        var texts = log.GetComponentsInChildren<Text>(true).ToDictionary(t => t.name, t => t.text);
        Assert.Equal("LLMのタイプ：AZURE", texts["LLMModelType"]);
        Assert.Equal("LLMのAPI：https://llm-resource.openai.example/openai/deployments/gpt-4o-mini/chat/completions?api-version=2025-01-01-preview", texts["LLMAPI"]);
        Assert.Equal("STTのタイプ：AZURE", texts["STTModelType"]);
        Assert.Equal("STTのAPI：https://stt-resource.cognitiveservices.example/openai/deployments/whisper/audio/transcriptions?api-version=2025-03-01-preview", texts["STTAPI"]);
    }

    [Fact]
    public void ExceptionButtonOnFBRetryMakesTheFeedbackRequestRetryUntilTheRetryPopup()
    {
        OpenAITalk();
        // Three presses from state 0 reach FBRetry. The three presses later in the test complete a
        // cycle of six presses that ends back at 0.
        for (int i = 0; i < 3; i++) Commands.Click(LetterBox + "/FBException");
        Assert.Equal("FBException：\nFBRetry", Label("FBException"));

        // The spoken line starts the feedback request that the FBRetry state makes fail.
        Assert.True(JuliusManager.Speak("I went to the park with my sister."));
        Assert.True(EngineHost.RunUntil(PopupManager.IsExistPopUp, 60));
        // Five tries (the first and four retries), then the learner is asked.
        Assert.Equal(5, Logs.Count(l => l == "FBをリトライ"));
        Assert.Contains("接続が混雑しているようです", GameObject.Find("uGuiCanvas/Envision_OkCancelMiddleBluePopup(Clone)/Window/Message").GetComponent<Text>().text);

        // Back to OFF (TranslationRetry, ReturnTicket, OFF), the retry answers and scores the line.
        for (int i = 0; i < 3; i++) Commands.Click(LetterBox + "/FBException");
        Assert.Equal(0, PlayData.Instance.raiseExceptionCurrentState);
        // OK is pressed only after the state is back at 0, so the request it starts is not forced
        // to fail.
        Commands.Click("uGuiCanvas/Envision_OkCancelMiddleBluePopup(Clone)/Window/OkButton");
        Assert.True(EngineHost.RunUntil(() => PlayData.Instance.DebugFeedBackLogList.Count == 1, 60));
        // The count stays at 5, so the request sent from the popup adds no further retry line
        // while still producing one feedback log entry.
        Assert.Equal(5, Logs.Count(l => l == "FBをリトライ"));
    }
}
