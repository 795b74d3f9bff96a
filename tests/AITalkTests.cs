using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Project.Common;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Project.Common.WebApiManager.OrganizationLessonListResponse;

/// <summary>The AI talk screen as the example builds it, against the stand-in game and AI servers;
/// the lesson (org_10_101) is the shipped one: two learner lines, then the closing.</summary>
public class AITalkTests : EngineTest
{
    const string Layout = "uGuiCanvas/Main/root_envision_aitalk_story_layout_root(Clone)/";
    const string Park = "I went to the park with my sister.";
    const string Soccer = "I am going to play soccer with my friends.";
    string uuid;

    public AITalkTests()
    {
        StandInServers.Use();
        JuliusManager.Instance.Clear();
    }


    static bool MicOpen => JuliusManager.GetStatus() == JuliusManager.Status.Start;

    static string Scene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

    static string Text(string name) => GameObject.Find(Layout + name).GetComponent<Text>().text;

    static List<ScenarioData.ScenarioDetails> Log => PlayData.Instance.m_talkLogList;

    static bool HasBackup => PlayData.Instance.IsReadBackUpData(1, 10, 101);

    static ChatGPTConnection Chat(EnvisionAITalkMainController talk)
        => (ChatGPTConnection)typeof(EnvisionAITalkMainController).GetField("chatGPTConnection", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(talk);

    /// <summary>What the screens before this one do: log in, choose the lesson and its tutor (and
    /// with start, start it on the game server); then the AI talk screen until the mic opens.</summary>
    EnvisionAITalkMainController Open(bool start = true)
    {
        Commands.Login("student01 pass01 ORG001");
        Commands.Lesson("101");
        PlayData.Instance.m_playCharacterID = 9;
        if (start)
        {
            var lesson = new GameObject("Lesson").AddComponent<LessonApiData>();
            EngineHost.RunCoroutine(Start(lesson));
            Assert.True(EngineHost.RunUntil(() => lesson.isOrganizationStartResponse != null, 20));
            uuid = PlayData.Instance.uuID;
        }
        LoadScene("EnvisionAITalk");
        Assert.True(EngineHost.RunUntil(() => MicOpen, 60), "the mic did not open");
        return Object.FindObjectOfType<EnvisionAITalkMainController>();
    }

    /// <summary>Gives the account tickets enough, then starts the lesson, spending one.</summary>
    static IEnumerator Start(LessonApiData lesson)
    {
        yield return WebApiManager.Instance.AdmincmdCheat("ticket 20", null);
        yield return lesson.LessonStart((int)ContentCase.AITALK, 101);
    }

    /// <summary>Says the line and runs until the mic opens for the next one or the screen is left.</summary>
    static void Turn(string line)
    {
        Assert.True(JuliusManager.Speak(line));
        Assert.True(EngineHost.RunUntil(() => MicOpen || Scene != "EnvisionAITalk", 60), "the turn did not end");
    }

    [Fact]
    public void ALessonRunsFromTheOpeningLineThroughTwoTurnsToTheResult()
    {
        Open();
        Assert.Equal("Emmy", Text("SpeakerText"));
        Assert.Equal("Hello! Nice to meet you. What did you do last weekend?", Text("UpperTalkText"));

        Turn(Park);
        Assert.Equal(Park, Text("UnderTalkText"));
        Assert.Equal("Oh, sister. That sounds nice! What are you going to do next weekend?", Text("UpperTalkText"));
        Assert.True(HasBackup);
        var feedback = Log.Last(l => l.Name == "Feedback");
        Assert.Equal("Try to add how you felt about it.", feedback.adviseEnglishText);
        Assert.Contains("よくできました", feedback.feedBackText);

        Turn(Soccer);
        Assert.Equal("ResultORG", Scene);
        JObject end = StandInServers.Game.LastAiTalkEnd;
        Assert.Equal(uuid, (string)end["uuid"]);
        Assert.Equal(2, (int)end["speechCount"]);
        Assert.Equal(2, (int)end["maxSpeech"]);
        // Grammar 5 + content 4 for each line: 18 of 20 points, with every speech used.
        Assert.Equal(90, (int)end["totalScore"]);
        Assert.Equal(1, (int)end["medal"]);
        Assert.Equal(5, end["phoneameList"].Count());
        Assert.Equal("", PlayData.Instance.uuID);
        Assert.False(HasBackup);
    }

    [Theory]
    [InlineData("You are stupid.", "······")]
    [InlineData("I want a gun.", "I want a gun.")]
    public void ABlockedLineGetsAFilterMessageAndIsNeitherCountedNorScoredNorKept(string line, string shown)
    {
        var chat = Chat(Open());
        Turn(line);

        Assert.Equal(shown, Text("UnderTalkText"));
        var messages = JsonConvert.DeserializeObject<ChatGPTConnection.ContentsFilterMessage>(DataManager.Instance.GeAzureContentsFilter().text).error_messages;
        Assert.Contains(Text("UpperTalkText"), messages);
        Assert.Equal(0, PlayData.Instance.AITalk_SpeechCount);
        Assert.True(Log.Single(l => l.Name == "Player").isNGWord);
        Assert.DoesNotContain(Log, l => l.Name == "Feedback");
        Assert.DoesNotContain(chat.GetMessageList, m => m.role == "user");
    }

    [Fact]
    public void EmptySpeechQueuesOneRetryWithoutAskingTheTutor()
    {
        var talk = Open();
        int spoken = AzureSpeechServiceManager.ConnectCount;
        Turn("");
        Assert.Equal("record", talk.GetScenarioCommand());
        Assert.Single(Log);
        Assert.Equal(0, Chat(talk).Count);

        // The retry takes the answer, and the tutor speaks her reply before the mic opens again.
        Turn(Park);
        Assert.Equal(1, PlayData.Instance.AITalk_SpeechCount);
        Assert.Equal(spoken + 1, AzureSpeechServiceManager.ConnectCount);
        Assert.Equal(3, Log.Count(l => l.Name != "Feedback"));
    }

    [Theory]
    [InlineData("I am going to play soccer.", "Thank you for chatting with me!")]
    [InlineData("Do you like soccer?", "Good question! I like that, too. Thank you for chatting with me!")]
    public void AfterTheLastQuestionTheSecondPromptTakesOverAndTheLastReplyCloses(string last, string closing)
    {
        var chat = Chat(Open());
        Assert.Equal(0, chat.Part);
        Turn(Park);
        Assert.EndsWith(chat.lastQuestion, Text("UpperTalkText"));
        Assert.Equal(1, chat.Part);
        Assert.Contains("Q: Who are you going with?", chat.GetMessageList[0].content);
        Assert.Equal(new Dictionary<int, int> { [30] = -100, [4673] = 5 }, chat.logitBias);

        // The reply to a question keeps its answer up to the last '.' or '!', and drops its question.
        // From the second prompt on, the tutor, feedback and translation requests send the bias.
        int sent = StandInServers.Ai.Chats.Count;
        Turn(last);
        Assert.Equal(closing, Log.Last().EnglishText);
        Assert.Equal("ResultORG", Scene);
        var chats = StandInServers.Ai.Chats.Skip(sent).ToList();
        Assert.Contains(chats, c => ((string)c["messages"][0]["content"]).Contains("Q: Who are you going with?"));
        Assert.All(chats, c => Assert.Equal((-100, 5), ((int)c["logit_bias"]["30"], (int)c["logit_bias"]["4673"])));
    }

    /// <summary>Without "FB" the feedback lacks a key; without "SG" the stand-in answers as the tutor,
    /// in plain text that is no key/value object. When the game server cannot be reached, the
    /// ticket stays spent and the app starts over.</summary>
    [Theory]
    [InlineData("\\\"FB\\\": one short sentence of feedback, ", true)]
    [InlineData("\\\"SG\\\": grammar score 0-5, ", false)]
    public void FeedbackThatCannotBeReadIsAskedForOnceMoreThenTheTicketIsReturnedOrTheAppStartsOver(string dropped, bool reachable)
    {
        string file = Path.Combine(EngineHost.AssetFolder, "StreamingAssets/AssetBundles/org_10_101/feedback_prompt.json");
        string prompt = File.ReadAllText(file);
        try
        {
            File.WriteAllText(file, prompt.Replace(dropped, ""));
            Open();
            Assert.True(JuliusManager.Speak(Park));
            Assert.True(EngineHost.RunUntil(PopupManager.IsExistPopUp, 60));
        }
        finally
        {
            File.WriteAllText(file, prompt);
        }
        Assert.Equal(2, Logs.Count(l => l.StartsWith("摘出確認")));
        Assert.Contains("チケットをお返しいたします", GameObject.Find("uGuiCanvas/Envision_ErrorPopup(Clone)/Window/Message").GetComponent<Text>().text);

        if (!reachable) EngineHost.HostMap = new Dictionary<string, string>();
        Commands.Click("uGuiCanvas/Envision_ErrorPopup(Clone)/Window/OkButton");
        if (reachable)
        {
            Assert.True(EngineHost.RunUntil(() => PlayData.Instance.remainingTicket == 20, 20), "the ticket did not come back");
            return;
        }
        Assert.True(EngineHost.RunUntil(PopupManager.IsExistPopUp, 20), "no error was shown");
        EngineHost.RunFor(0.1f);
        Commands.Click("uGuiCanvas/Envision_ErrorPopup(Clone)/Window/OkButton");
        Assert.True(EngineHost.RunUntil(() => Scene == "Boot", 5), "Boot was not loaded");
        Assert.Equal(19, PlayData.Instance.remainingTicket);
    }

    [Fact]
    public void QuittingFromTheMenuStopsTheMicAndGoesHome()
    {
        Open();
        Commands.Click(Layout + "MenuButton");
        Commands.Click(Layout + "MenuPanel/QuitButton");

        Assert.True(EngineHost.RunUntil(() => Scene == "Home", 20), "Home was not loaded");
        Assert.DoesNotContain("no scene Home", Logs);
        Assert.False(MicOpen);
        Assert.True(PlayData.Instance.isPageTopORG);
    }

    [Fact]
    public void AnInterruptedLessonResumesFromItsBackup()
    {
        var chat = Chat(Open());
        Turn(Park);
        string reply = Text("UpperTalkText");
        int grammar = PlayData.Instance.AITalk_SG_Score;

        // The app closes; the next start finds the backup (and the lesson's uuid in it).
        EngineHost.Reset();
        JuliusManager.Instance.Clear();
        var resumed = Chat(Open(start: false));

        Assert.Equal(reply, Text("UpperTalkText"));
        Assert.Equal(chat.GetMessageList.Select(m => m.content), resumed.GetMessageList.Select(m => m.content));
        Assert.Equal(1, resumed.Count);
        Assert.Equal(1, PlayData.Instance.AITalk_SpeechCount);
        Assert.Equal(grammar, PlayData.Instance.AITalk_SG_Score);
        Assert.Equal(4, Log.Count);
        Assert.Equal(uuid, PlayData.Instance.uuID);

        Turn(Soccer);
        Assert.Equal(2, (int)StandInServers.Game.LastAiTalkEnd["speechCount"]);
        Assert.Equal(uuid, (string)StandInServers.Game.LastAiTalkEnd["uuid"]);
    }

    [Theory]
    [InlineData(8, 56, 70, 2)]
    [InlineData(8, 80, 100, 1)]
    [InlineData(5, 25, 50, 3)]
    [InlineData(5, 20, 40, 5)]
    [InlineData(4, 10, 25, 5)]
    [InlineData(4, 9, 22, 4)]
    [InlineData(2, 30, 100, 4)]
    public void TheMedalFollowsTheShareOfSpeechesUsedAndOfPointsEarned(int speeches, int points, int total, int medal)
    {
        Open();
        Turn(Park);
        // The last line adds one speech and 5 + 4 points (grammar, content); the limit becomes 10.
        PlayData.Instance.AITalk_SpeechCount = speeches - 1;
        PlayData.Instance.AITalk_MaxSpeech = 10;
        PlayData.Instance.AITalk_SG_Score = points - 9;
        PlayData.Instance.AITalk_SC_Score = 0;
        Turn(Soccer);

        Assert.Equal("ResultORG", Scene);
        JObject end = StandInServers.Game.LastAiTalkEnd;
        Assert.Equal(uuid, (string)end["uuid"]);
        Assert.Equal(total, (int)end["totalScore"]);
        Assert.Equal(medal, (int)end["medal"]);
    }
}
