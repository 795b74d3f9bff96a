/*
 * Calls WebApiManager coroutines against StandInServers and checks what reaches the result and
 * error callbacks, PlayData and the popup layer. Logging in stores the session and encrypted keys,
 * and later calls rely on that session. A local UnfitServer returns answers that do not fit, to
 * show that the unknown-error popup appears before the result callback. The other tests cover
 * pruning of oversized AI talk end bodies and logging out after the session id is lost.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Project.Common;
using StandIn;
using UnityEngine;
using Xunit;
using static Project.Common.WebApiManager;

public class WebApiTests : EngineTest
{
    readonly WebApiManager api;

    public WebApiTests()
    {
        StandInServers.Use();
        // Error popups are instantiated under uGuiCanvas, so the canvas must exist before any call
        // fails.
        new GameObject("uGuiCanvas");
        api = WebApiManager.Instance;
    }

    AccountLoginResponse Login(string pw = "pass01", List<Error> errors = null)
    {
        AccountLoginResponse login = null;
        // With no list given, errors?.Add drops errors, and login stays null when the server
        // refuses.
        Run(api.AccountLogin("student01", pw, "", "ORG001", (res, con) => login = res, e => errors?.Add(e)));
        return login;
    }

    [Fact]
    public void LoginKeepsTheSessionAndKeysThatDecryptWithTheShippedAesKeyThenCallsParseTheirAnswers()
    {
        AccountLoginResponse login = Login();

        Assert.NotNull(login);
        Assert.Same(login, PlayData.Instance.accountLoginResponseData);
        Assert.False(string.IsNullOrEmpty(PlayData.Instance.SessionId));
        var aes = JsonUtility.FromJson<ChatGPTConnection.AESKey>(DataManager.Instance.GetChatGPTAESKey().ToString());
        // The key decrypts with the AES key and IV held by DataManager, and the result must be one
        // the server issued.
        string llmKey = TelvaVex.Utils.AES.MyDecrypt(login.encryptedAzureOpenApiKey, Encoding.UTF8.GetBytes(aes.key), Encoding.UTF8.GetBytes(aes.iv));
        Assert.True(StandInServers.Game.IsIssuedKey(llmKey));
        Assert.StartsWith("https://llm-resource.openai.example/", PlayData.Instance.GetApiNameLLM());

        AuthStartResponse start = null;
        Run(api.AuthStart(1, 1, "", (res, con) => start = res));
        Assert.NotNull(start);
        var affiliation = login.affiliationList[0];
        MaterialUnitListResponse units = null;
        Run(api.MaterialUnitList(affiliation.teachingMaterialClassList[0].teachingMaterialID, affiliation.id, (res, con) => units = res));
        Assert.NotEmpty(units.unitDatas);
    }

    [Fact]
    public void ServerErrorsReachTheErrorHandlerAndAPurchaseIsRefused()
    {
        var errors = new List<Error>();
        Assert.Null(Login("wrong", errors));
        Assert.Single(errors);
        // A failed login leaves no session id.
        Assert.Equal("", PlayData.Instance.SessionId);

        // No session yet: the server refuses and the result callback is not called.
        bool answered = false;
        // Without a session the server refuses, and only the error callback runs.
        Run(api.MaterialUnitList(10, 1, (res, con) => answered = true, e => errors.Add(e)));
        Assert.False(answered);
        Assert.Equal(2, errors.Count);

        Login();
        BillingPurchaseAndroidResponse purchase = null;
        Run(api.BillingPurchaseAndroid("receipt", "signature", (res, con) => purchase = res, e => errors.Add(e)));
        Assert.Null(purchase);
        Assert.Equal(3, errors.Count);
        // The purchase error goes to the caller's handler, and no popup is opened.
        Assert.False(PopupManager.IsExistPopUp());
    }

    sealed class UnfitServer : HttpStandIn
    {
        /// <summary>
        /// Every request gets status 0 with a data string that fits no response type.
        /// </summary>
        protected override Response Handle(Request request) => Response.Json(new { status = 0, data = "?" });
    }

    [Fact]
    public void AnAnswerThatDoesNotFitShowsTheUnknownErrorBeforeTheResult()
    {
        using var server = new UnfitServer();
        server.Start(0);
        // Points both hosts at this server's port, so every call reaches it.
        EngineHost.HostMap = StandIn.Program.Hosts(server.Port, server.Port);
        bool answered = false;
        EngineHost.RunCoroutine(api.AccountPassword("new", (res, con) => answered = res == null));

        Assert.True(EngineHost.RunUntil(PopupManager.IsExistPopUp, 20));
        var message = GameObject.Find("uGuiCanvas/Envision_ErrorPopup(Clone)/Window/Message").GetComponent<UnityEngine.UI.Text>();
        Assert.Equal(ERROR_UNKNOWN, message.text);
        EngineHost.RunFor(0.1f);
        // While the popup is open the result callback has not run; it runs with null only after OK
        // is clicked.
        Assert.False(answered);
        GameObject.Find("uGuiCanvas/Envision_ErrorPopup(Clone)/Window/OkButton").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        Assert.True(EngineHost.RunUntil(() => answered, 5));
    }

    [Theory]
    [InlineData(1, true)]
    [InlineData(2, false)]
    public void AiTalkEndPrunesUserVoicesFromTheEndOnlyWhileTheBodyExceedsTheLimit(int megabytes, bool pruned)
    {
        Login();
        var lesson = new GameObject("Lesson").AddComponent<LessonApiData>();
        Run(lesson.LessonStart((int)OrganizationLessonListResponse.ContentCase.AITALK, 5));
        Assert.Equal(lesson.isOrganizationStartResponse.uuid, PlayData.Instance.uuID);
        // Four voice rows of 300,000 characters make about 1.2 million characters, which is over a
        // 1 MB limit. Emptying the last voice leaves about 0.9 million, which fits, so nothing
        // more is pruned. Under 2 MB nothing is removed at all.
        PlayData.Instance.AITalk_SpeechSize = megabytes;
        string voice = new string('v', 300000);
        var rows = new List<object[]>();
        for (int i = 0; i < 4; i++)
        {
            rows.Add(new object[] { 1, "AI line " + i });
            rows.Add(new object[] { 2, voice });
        }
        var request = new AiTalkGameEndApiRequest { phoneameList = rows, uuid = PlayData.Instance.uuID };

        AiTalkGameEndResponse end = null;
        Run(api.AiTalkGameEnd(1, 10, request, (res, con) => end = res));

        Assert.NotNull(end);
        var sent = StandInServers.Game.LastAiTalkEnd["phoneameList"].Select(row => (string)row[1]).ToList();
        Assert.Equal(Enumerable.Range(0, 4).Select(i => "AI line " + i), sent.Where((v, i) => i % 2 == 0));
        // Only the last voice, at index 7, is emptied; the AI lines and the earlier voices are
        // sent in full.
        Assert.Equal(pruned ? "" : voice, sent[7]);
        Assert.All(sent.Take(7).Where((v, i) => i % 2 == 1), v => Assert.Equal(voice, v));
    }

    [Fact]
    public void LogoutLogsInAgainFirstWhenTheSessionIdWasLost()
    {
        Login();
        // Losing the session id makes logout log in again first; it must finish without errors and
        // leave a new session id.
        PlayData.Instance.SessionId = "";
        bool done = false;
        var errors = new List<Error>();
        EngineHost.RunCoroutine(api.AccountLogout(() => done = true, e => errors.Add(e)));

        Assert.True(EngineHost.RunUntil(() => done, 20));
        Assert.Empty(errors);
        Assert.NotEqual("", PlayData.Instance.SessionId);
    }
}
