/*
 * Unit checks on the PlayData singleton. They cover version parsing, account settings kept per
 * connection type, the averaging of speech scores into the end requests, the trimming of phoneme
 * rows, AI talk backups on disk keyed by user and IDs, the voice cache size, endpoint and key
 * choice by model type, and the mapping of lesson content into play settings. The constructor
 * clears the static game result and play info so each test starts from zero. Dispose puts back
 * Application.version, which the version test overwrites.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Project.Common;
using UnityEngine;
using Xunit;
using static Project.Common.WebApiManager;
using Case = Project.Common.WebApiManager.OrganizationLessonListResponse.ContentCase;

public class PlayDataTests : EngineTest
{
    /// <summary>
    /// Saved so Dispose can restore the real version for the tests that follow.
    /// </summary>
    readonly string version = Application.version;
    readonly PlayData pd;

    public PlayDataTests()
    {
        pd = PlayData.Instance;
        // The play info and game result are static: start each test from fresh ones.
        pd.GameResultClear();
        pd.InitOrganization();
    }

    public override void Dispose()
    {
        Application.version = version;
        base.Dispose();
    }

    [Theory]
    [InlineData("2.8.0", 280)]
    [InlineData("2.10.0", -1)]
    [InlineData("2-8-0", -1)]
    [InlineData("2.x.0", -1)]
    public void GetAppVersionReadsOnlyTheFormDigitDotDigitDotDigit(string app, int expected)
    {
        // "2.8.0" reads as 280 by joining its three digits. A part with two digits, other
        // separators or a letter gives -1.
        Application.version = app;
        Assert.Equal(expected, PlayData.GetAppVersion());
    }

    [Fact]
    public void AccountSettingsAreKeptPerConnectionType()
    {
        // Development keeps its own values. ProductionOld shares with Production and StagingOld
        // with Staging, and a value never set reads as "".
        pd.isConnectionType = ConnectionType.Development;
        pd.LoginId = "dev-user";
        pd.isConnectionType = ConnectionType.Production;
        Assert.Equal("", pd.LoginId);
        pd.LoginId = "prod-user";
        pd.isConnectionType = ConnectionType.Development;
        Assert.Equal("dev-user", pd.LoginId);
        pd.isConnectionType = ConnectionType.ProductionOld;
        Assert.Equal("prod-user", pd.LoginId);

        pd.isConnectionType = ConnectionType.Staging;
        pd.SessionId = "stg-session";
        pd.isConnectionType = ConnectionType.StagingOld;
        Assert.Equal("stg-session", pd.SessionId);
        pd.isConnectionType = ConnectionType.Production;
        Assert.Equal("", pd.SessionId);
    }

    /// <summary>(pronunciation, impression, fluency, talkScore) of the Quest, RolePlay, GuildQuest,
    /// Story, SpkngTr, SayIt and MiniLesson requests.</summary>
    List<(int, int, int, int)> Scores() => new EndRequestScores[]
    {
        pd.QuestEndRequest, pd.RolePlayEndRequest, pd.GuildQuestEndRequest, pd.StoryEndRequest,
        pd.SpkngTrEndRequest, pd.SayItEndRequest, pd.MiniLessonEndRequest,
    }.Select(r => (r.pronunciation, r.impression, r.fluency, r.talkScore)).ToList();

    /// <summary>Quest, RolePlay and GuildQuest average the talk; Story and SpkngTr send -1; SayIt
    /// and MiniLesson leave it unset.</summary>
    static List<(int, int, int, int)> Expected(int p, int i, int f, int talk) => new List<(int, int, int, int)>
    {
        (p, i, f, talk), (p, i, f, talk), (p, i, f, talk), (p, i, f, -1), (p, i, f, -1), (p, i, f, 0), (p, i, f, 0),
    };

    [Fact]
    public void EndRequestsAverageTheScoresAndTheOrgRequestCapsThemAtScoreMax()
    {
        // No speech leaves the scores unset; no switch gives talkScore -1.
        Assert.Equal(Expected(0, 0, 0, -1), Scores());

        // Each call adds one speech's pronunciation, impression and fluency fractions plus a talk
        // score of 80, 90 and 70.
        pd.SetQuestResult(0.75f, 0.5f, 1.5f, 80);
        pd.SetQuestResult(0.25f, 1f, 0.5f, 90);
        pd.SetQuestResult(0.5f, 0.75f, 0.25f, 70);
        // The talk sum is divided by the switch count, not by the number of speeches.
        pd.SwitchCount = 2;
        // Parts over 3 speeches (fluency 1.5 counts as 100); the talk sum 240 over 2 switches.
        Assert.Equal(Expected(50, 75, 58, 120), Scores());

        pd.PlayGameInfo.isOrgCase = Case.SIMULATION;
        ORGEndRequest org = pd.ORGEndRequest;
        Assert.Equal(100, org.scoreMax);
        // The org request for SIMULATION caps the talk score of 120 at scoreMax 100 and leaves the
        // parts as they are.
        Assert.Equal((50, 75, 58, 100), (org.pronunciation, org.impression, org.fluency, org.talkScore));
        pd.PlayGameInfo.isOrgCase = Case.READING;
        // READING sends no talk score, so it reads -1.
        Assert.Equal(-1, pd.ORGEndRequest.talkScore);

        // Skipping turns the three parts into -1 in every request, keeps talk 120 and records
        // skipPart.
        pd.SkipPart = 2;
        Assert.Equal(Expected(-1, -1, -1, 120), Scores());
        Assert.Equal(2, pd.QuestEndRequest.skipPart);
    }

    [Fact]
    public void ClampPhonemeListDropsTheOldestIncorrectRowsOnly()
    {
        // Rows where i % 7 is 0, 1 or 2 are correct, so the 70 rows hold 30 correct and 40
        // incorrect ones.
        static bool Correct(int i) => i % 7 < 3;
        for (int i = 0; i < 70; i++) pd.AddPhonemeInfo(new PhonemeInfo { part = i, phoneme = "a", isCorrect = Correct(i) });
        List<object[]> list = pd.GameResult.phonemeList;
        pd.ClampPhonemeList(ref list);
        IEnumerable<int> dropped = Enumerable.Range(0, 70).Where(i => !Correct(i)).Take(15);
        // Clamping removes the 15 oldest incorrect rows, bringing 70 down to 55. All correct rows
        // and the later incorrect ones stay in order.
        Assert.Equal(Enumerable.Range(0, 70).Except(dropped), list.Select(r => (int)r[0]));

        // With only correct rows left the list stays above 55.
        list = Enumerable.Range(0, 63).Select(i => new object[] { i, "a", i % 20 == 5 ? 1 : 0 }).ToList();
        // Only rows 5, 25 and 45 carry the flag 1 that can be dropped, so 63 rows shrink to 60 and
        // stay above 55.
        pd.ClampPhonemeList(ref list);
        Assert.Equal(60, list.Count);
        Assert.All(list, r => Assert.Equal(0, (int)r[2]));
    }

    [Theory]
    [InlineData(1.5f, 0.8984375f, 0.8984375f, 92)] // 100 (capped), 89, 89 (floored): 278 / 3
    [InlineData(0.9375f, 0.75f, 0.9375f, 79)]      // 93, 75, 93: mean 87 but one part below 80
    [InlineData(0.80078125f, 0.80078125f, 1f, 86)] // 80, 80, 100: every part reaches 80
    public void ScoreIsTheFlooredCappedMeanAndNeeds80InEveryPartFor80(float pronunciation, float impression, float fluency, float expected)
    {
        // The inputs are exact binary fractions, such as 0.8984375 = 115/128, so multiplying by
        // 100 and flooring gives the parts shown without rounding noise.
        pd.Pronunciation = pronunciation;
        pd.Impression = impression;
        pd.Fluency = fluency;
        Assert.Equal(expected, pd.Score);
    }

    [Fact]
    public void AITalkBackUpIsWrittenPerUserAndContentAndReadBackUntilDeleted()
    {
        pd.UserCode = "U1";
        pd.isAffiliationID = 3;
        pd.isTeachingMaterialsID = 12;
        pd.SetPlayGameInfo(new SmallItem { id = 45 });
        var messages = new List<ChatGPTConnection.ChatGPTMessageModel> { new ChatGPTConnection.ChatGPTMessageModel { role = "user", content = "Hi" } };
        var log = new List<ScenarioData.ScenarioDetails> { new ScenarioData.ScenarioDetails { EnglishText = "Hello" } };
        var charas = new List<OrganizationLessonListResponse.ContentCharacterList> { new OrganizationLessonListResponse.ContentCharacterList { characterId = 6, characterNameEn = "Emmy" } };
        // The arguments are messages, talk log, count 4, part 1, end check, title, character,
        // book, unit, character list and uuid; the IDs come from the state set above.
        pd.WriteBackUpData(messages, log, 4, 1, "Title", "Emmy", true, "Book", "Unit", charas, "uuid-1");

        Assert.True(pd.IsReadBackUpData(3, 12, 45));
        Assert.False(pd.IsReadBackUpData(3, 12, 46));
        // The file name joins class, material and content as 3_12_45.
        Assert.Equal("3_12_45_aiTalkRecovery.txt", Path.GetFileName(Assert.Single(pd.GetBackUpDataFils())));
        PlayData.AIRetryData data = pd.ReadBackUpData(3, 12, 45);
        Assert.Equal(("user", "Hi", "Hello"), (data.MessageList[0].role, data.MessageList[0].content, data.TalkLogList[0].EnglishText));
        Assert.Equal((4, 1, true, "Title", "Emmy"), (data.Count, data.Part, data.isEndCheck, data.Title, data.CharaName));
        Assert.Equal(("Book", "Unit", 6, "uuid-1"), (data.bookName, data.unitName, data.charaInfoList[0].characterId, data.uuid));

        // Another user sees none of it.
        pd.UserCode = "U2";
        // Backups are filed per UserCode, so another user neither finds nor lists them.
        Assert.False(pd.IsReadBackUpData(3, 12, 45));
        Assert.Empty(pd.GetBackUpDataFils());
        pd.UserCode = "U1";

        // The character is renamed in the file of the IDs given, and only where one is saved.
        pd.SetPlayGameInfo(new SmallItem { id = 46 });
        // The rename uses the IDs passed in, not the current content 46. Content 47 has no backup,
        // so no file is created for it.
        pd.WriteBackUpCharaData(3, 12, 45, "Ken");
        pd.WriteBackUpCharaData(3, 12, 47, "Ken");
        Assert.Equal(("Ken", "uuid-1"), (pd.ReadBackUpData(3, 12, 45).CharaName, pd.ReadBackUpData(3, 12, 45).uuid));
        Assert.Single(pd.GetBackUpDataFils());

        // A file marked as failed to delete reads as absent.
        PlayerPrefs.SetString("Omotenashi2_InterruptionData", "3_12_45");
        Assert.False(pd.IsReadBackUpData(3, 12, 45));
        PlayerPrefs.SetString("Omotenashi2_InterruptionData", "");

        pd.IsShowNotification = true;
        // Deleting also clears IsShowNotification, and a later read returns null.
        pd.DeleteBackUpData(3, 12, 45);
        Assert.False(pd.IsReadBackUpData(3, 12, 45));
        Assert.Empty(pd.GetBackUpDataFils());
        Assert.Null(pd.ReadBackUpData(3, 12, 45));
        Assert.False(pd.IsShowNotification);
    }

    [Fact]
    public void TheVoiceCacheSizeReadsInBytesAndInMegabytesAlike()
    {
        Assert.Equal(50, pd.VoiceMaxCacheSizeMB);
        // 50 × 1024 = 51200. Reading the megabyte value again still gives 50, so the two
        // properties stay consistent.
        Assert.Equal(51200, pd.VoiceMaxCacheSize);
        Assert.Equal(50, pd.VoiceMaxCacheSizeMB);
    }

    [Fact]
    public void EndpointsAndKeysFollowTheModelTypes()
    {
        var account = new AccountLoginResponse
        {
            ModelLLM = "OPENAI", ModelSTT = "2", TalkFeedbackModelLLM = "CLAUDE",
            ModelNameLLM = "chat-model", ModelNameSTT = "stt-model", TalkFeedbackModelNameLLM = "fb-model",
            encryptedApiKey = "openai-key", encryptedAzureApiKey = "azure-key",
        };
        // The URLs come from the stored login response, so changing its fields below changes them
        // on the next call.
        pd.accountLoginResponseData = account;
        Assert.Equal("https://api.openai.com/v1/chat/completions", pd.GetApiNameLLM());
        // ModelSTT "2" parses as a number and picks the Azure deployment named by ModelNameSTT,
        // which uses the Azure key.
        Assert.Equal("https://stt-resource.cognitiveservices.example/openai/deployments/stt-model/audio/transcriptions?api-version=2025-03-01-preview", pd.GetApiNameSTT());
        Assert.Equal("azure-key", pd.GetApiSTTKey());
        // A CLAUDE feedback model gets no endpoint.
        Assert.Equal("", pd.GetTalkFeedbackApiNameLLM());

        account.ModelLLM = "AZURE";
        account.ModelSTT = "OPENAI";
        account.TalkFeedbackModelLLM = "unknown";
        Assert.Equal("https://llm-resource.openai.example/openai/deployments/chat-model/chat/completions?api-version=2025-01-01-preview", pd.GetApiNameLLM());
        Assert.Equal("https://api.openai.com/v1/audio/transcriptions", pd.GetApiNameSTT());
        Assert.Equal("openai-key", pd.GetApiSTTKey());
        // An unparsable feedback model falls back to the Azure deployment of
        // TalkFeedbackModelNameLLM.
        Assert.Equal("https://llm-resource.openai.example/openai/deployments/fb-model/chat/completions?api-version=2025-01-01-preview", pd.GetTalkFeedbackApiNameLLM());

        // A number outside the enum still parses, so it takes no endpoint rather than AZURE.
        account.ModelLLM = "9";
        Assert.Equal("", pd.GetApiNameLLM());
    }

    [Fact]
    public void SetPlayGameInfoEnvisionMapsLptAndModeAndRecordsAITalkContent()
    {
        var steps = new (int lpt, int mode, PlayData.LPT lptMode, PlayData.SayItMode sayIt, PlayData.SpeachTrainingType speach)[]
        {
            (2, 3, PlayData.LPT.Practice, PlayData.SayItMode.Check, PlayData.SpeachTrainingType.Check),
            (3, 9, PlayData.LPT.Try, PlayData.SayItMode.Check, PlayData.SpeachTrainingType.Check),
            (0, 0, PlayData.LPT.Learn, PlayData.SayItMode.Non, PlayData.SpeachTrainingType.Check),
            (1, 1, PlayData.LPT.Learn, PlayData.SayItMode.Quiz, PlayData.SpeachTrainingType.Repeat),
            (7, 2, PlayData.LPT.Learn, PlayData.SayItMode.Repeat, PlayData.SpeachTrainingType.Shadowing),
        };
        foreach (var s in steps)
        {
            pd.SetPlayGameInfoEnvision(new OrganizationLessonListResponse.ContentList { contentID = 10 + s.lpt, lpt = s.lpt, mode = s.mode, contentCase = (int)Case.SIMULATION });
            // SelectedSmallItemId takes the contentID, and bkLptMode keeps the raw lpt, so 7 stays
            // 7 while LPTMode maps it to Learn. Only lpt 2 and 3 give Practice and Try.
            Assert.Equal((10 + s.lpt, s.lptMode, s.lpt), (pd.SelectedSmallItemId, pd.LPTMode, pd.PlayGameInfo.bkLptMode));
            // Mode 3 and 9 give Check for both modes. Mode 0 gives Non, mode 1 gives Quiz and
            // Repeat, and mode 2 gives Repeat and Shadowing.
            Assert.Equal((s.sayIt, s.speach), (pd.SelectedSayItMode, pd.SelectedSpeachTrainingType));
        }
        // SIMULATION content never sets isContentID, which stays at its reset value of 0.
        Assert.Equal(0, pd.isContentID);

        pd.SetPlayGameInfoEnvision(new OrganizationLessonListResponse.ContentList { contentID = 77, title = "Talk", contentCase = (int)Case.AITALK });
        // AITALK content also records its title as the small item name and its contentID as
        // isContentID.
        Assert.Equal(("Talk", Case.AITALK, 77), (pd.PlayGameInfo.smallItem.smallItemName, pd.PlayGameInfo.isOrgCase, pd.isContentID));
    }
}
