/*
 * Exercises the conversation log prefab and the ResultORG scene through the shared PlayData
 * singleton. Each test first writes the PlayData fields the screen reads: a lesson list whose
 * first entry becomes the lesson being played, and for results a finished session's log and
 * scores. Only then does it open the log or load the scene. Log tests build tutor, learner and
 * feedback lines, instantiate the log over the canvas and read each node back by child path.
 * Result tests land on the talk page first and move to the result page with ToResultPage before
 * checking scores, medals and the scenes the buttons load.
 */
using System.Collections.Generic;
using System.Linq;
using Project.Common;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Project.Common.WebApiManager.OrganizationLessonListResponse;
using Details = ScenarioData.ScenarioDetails;

public class LogResultTests : EngineTest
{
    /// <summary>
    /// Instantiated copies carry a "(Clone)" suffix, which is why the scene paths below append it
    /// to this name.
    /// </summary>
    const string LogLayout = "root_envision_quest_conv_log_layout_root";
    /// <summary>
    /// PlayData is one shared instance, so every test sets each field it depends on rather than
    /// trusting its initial value.
    /// </summary>
    static PlayData pd => PlayData.Instance;

    /// <summary>
    /// The character and variation lists are empty rather than null, and contentCase is stored as
    /// the enum's int value.
    /// </summary>
    static ContentList Content(int id, ContentCase contentCase, int lpt) => new ContentList
    {
        contentID = id, title = "Lesson " + id, lpt = lpt, contentCase = (int)contentCase,
        characterList = new List<ContentCharacterList>(), variationContentLists = new List<VariationContentList>(),
    };

    /// <summary>Chooses the first lesson of the class's list, as the lesson list screen does.</summary>
    static void Lesson(params ContentList[] list)
    {
        // The list must not be empty, since list[0] becomes the lesson being played; contens keeps
        // the order given, which the next-lesson tests depend on.
        pd.isOrganizationLessonLists = new LessonList { contens = list.ToList() };
        pd.SetPlayGameInfoEnvision(list[0]);
    }

    /// <summary>
    /// Every tutor line uses the name EmmyTeacher; the log shows it as the name Emmy with the
    /// LogIcon_Emmy face.
    /// </summary>
    static Details Npc(string en, string jp) => new Details { Name = "EmmyTeacher", EnglishText = en, JapaneseText = jp };

    /// <summary>
    /// All learner lines carry the same non-empty convertingString, so a hidden voice icon must
    /// come from another cause, such as the NG flag.
    /// </summary>
    static Details Player(string en, int grammar, int content, bool ng = false) => new Details
    {
        Name = "Player", EnglishText = en, JapaneseText = "", grammarScore = grammar, contentScore = content, isNGWord = ng, convertingString = "UklGRg==",
    };

    /// <summary>
    /// The Japanese point and advice are filled only when the English one is non-empty. Underscores
    /// mark the span the log highlights, for example "I _went_ to the park." shows as "I
    /// &lt;b&gt;&lt;color=#FD8C00&gt;went&lt;/color&gt;&lt;/b&gt; to the park."
    /// </summary>
    static Details Feedback(string fb, string point, string advise) => new Details
    {
        Name = "Feedback", feedBackText = fb, pointEnglishText = point, pointJapaneseText = point == "" ? "" : "過去形にしましょう。",
        adviseEnglishText = advise, adviseJapaneseText = advise == "" ? "" : "誰と行ったかも言いましょう。",
    };

    /// <summary>Opens the log over a canvas as the AI talk screen's OpenLog does.</summary>
    static GameObject OpenLog(params Details[] lines)
    {
        // The prefab is parented under the canvas, and the short RunFor lets its Start and layout
        // run before the nodes are read.
        GameObject log = ResourceAccessor.GetPrefab(LogLayout, Scenes.Canvas().transform);
        log.GetComponent<EnvisionLogControl>().SetLogList(lines.ToList());
        EngineHost.RunFor(0.1f);
        return log;
    }

    static Transform[] Nodes(GameObject log)
    {
        Transform content = log.transform.Find("ScrollView/Viewport/Content");
        // Children are read in sibling order, which is the order the log lines were given.
        return Enumerable.Range(0, content.childCount).Select(content.GetChild).ToArray();
    }

    /// <summary>
    /// activeInHierarchy is false when any parent is inactive, so a node's hidden Npc, Player or
    /// Feedback group hides everything under it.
    /// </summary>
    static bool Active(Transform t, string path) => t.Find(path).gameObject.activeInHierarchy;
    static string Text(Transform t, string path) => t.Find(path).GetComponent<Text>().text;
    /// <summary>
    /// A null sprite gives null rather than throwing, which the no-rating case relies on.
    /// </summary>
    static string Sprite(Transform t, string path) => t.Find(path).GetComponent<Image>().sprite?.name;

    /// <summary>The line a log node shows: the tutor's or learner's English, or the feedback.</summary>
    static string Line(Transform n) => Text(n, Active(n, "Npc") ? "Npc/SentenceEN" : Active(n, "Player") ? "Player/SentenceEN" : "Feedback/SentenceFB");

    [Fact]
    public void LogLaysOutTheTutorTheLearnerAndTheFeedbackAndCloses()
    {
        Lesson(Content(101, ContentCase.AITALK, 3));
        pd.IsTalkFeedBack = true;
        pd.IsEnvisionFlag = true;
        GameObject log = OpenLog(
            Npc("How was your weekend?", "週末はどうでしたか？"),
            Player("I go to the park.", 3, 4),
            Feedback("Good try!", "I _went_ to the park.", "I went to the park _with my dog_."));

        Transform[] nodes = Nodes(log);
        Assert.Equal(3, nodes.Length);
        Assert.True(Active(log.transform, "WarningText"));
        // A ScrollRect's vertical position of 0 means the view is scrolled to the bottom, where
        // the latest line is.
        Assert.Equal(0f, log.GetComponentInChildren<ScrollRect>().verticalNormalizedPosition);

        Transform npc = nodes[0];
        Assert.False(Active(npc, "Player") || Active(npc, "Feedback"));
        Assert.Equal(("Emmy", "How was your weekend?", "週末はどうでしたか？", "LogIcon_Emmy"),
            (Text(npc, "Npc/CharName"), Text(npc, "Npc/SentenceEN"), Text(npc, "Npc/SentenceJP"), Sprite(npc, "Npc/FaceImage")));

        Transform player = nodes[1];
        Assert.False(Active(player, "Npc") || Active(player, "Feedback"));
        Assert.Equal(("I go to the park.", "7", "3", "4"),
            (Text(player, "Player/SentenceEN"), Text(player, "Player/TotalScoreText"), Text(player, "Player/GrammarScoreText"), Text(player, "Player/ContentScoreText")));
        // 3 + 4 = 7 points: the fourth of the five ratings.
        Assert.Equal("LogStar4", Sprite(player, "Player/ChildrenImage/EvaluationImage"));
        Assert.True(Active(player, "Player/voiceIcon"));

        Transform feedback = nodes[2];
        Assert.False(Active(feedback, "Npc") || Active(feedback, "Player"));
        Assert.Equal("Good try!", Text(feedback, "Feedback/SentenceFB"));
        Assert.Equal("I <b><color=#FD8C00>went</color></b> to the park.", Text(feedback, "Feedback/Point/SentencePointEN"));
        Assert.Equal("過去形にしましょう。", Text(feedback, "Feedback/Point/SentencePointJP"));
        Assert.Equal("I went to the park <b><color=#FD8C00>with my dog</color></b>.", Text(feedback, "Feedback/ADV/SentenceADVEN"));
        Assert.Equal("誰と行ったかも言いましょう。", Text(feedback, "Feedback/ADV/SentenceADVJP"));

        log.transform.Find("CloseButton").GetComponent<Button>().onClick.Invoke();
        EngineHost.RunFor(0.1f);
        // Unity's overloaded == reports a destroyed object as null, so this shows the close button
        // destroyed the log; Assert.Null would not see that.
        Assert.True(log == null);
    }

    [Fact]
    public void TheTalkScreensLogButtonOpensTheLogAndItsCloseButtonGoesBackToTheTalk()
    {
        StandInServers.Use();
        Commands.Login("student01 pass01 ORG001");
        Commands.Lesson("101");
        pd.m_playCharacterID = 9;
        LoadScene("EnvisionAITalk");
        Assert.True(EngineHost.RunUntil(() => JuliusManager.GetStatus() == JuliusManager.Status.Start, 60));

        Commands.Click("uGuiCanvas/Main/root_envision_aitalk_story_layout_root(Clone)/LogButton");
        EngineHost.RunFor(0.5f);
        GameObject log = GameObject.Find("uGuiCanvas/Main/" + LogLayout + "(Clone)");
        // Only the tutor's opening line is in the log, since nothing has been spoken yet.
        Assert.Equal(new[] { "Hello! Nice to meet you. What did you do last weekend?" }, Nodes(log).Select(Line));

        Commands.Click("uGuiCanvas/Main/" + LogLayout + "(Clone)/CloseButton");
        // The log must be gone and the mic back at Start, showing that closing the log resumes
        // listening.
        Assert.True(EngineHost.RunUntil(() => !ResourceAccessor.Exist(LogLayout), 2));
        Assert.True(log == null);
        Assert.True(EngineHost.RunUntil(() => JuliusManager.GetStatus() == JuliusManager.Status.Start, 5));
    }

    [Theory]
    [InlineData(true, "LogStar1")]
    [InlineData(false, null)]
    public void NgWordPlayerLineHasNoVoiceButtonAndOnlyTheLowestRatingWithFeedback(bool feedback, string rating)
    {
        Lesson(Content(101, ContentCase.AITALK, 3));
        pd.IsTalkFeedBack = feedback;
        pd.IsEnvisionFlag = true;
        Transform player = Nodes(OpenLog(Player("······", 0, 0, ng: true)))[0];

        Assert.Equal("······", Text(player, "Player/SentenceEN"));
        Assert.False(Active(player, "Player/voiceIcon"));
        // With feedback the NG line still shows a rating, always the lowest (LogStar1). Without
        // feedback the whole rating image is hidden.
        Assert.Equal(rating != null, Active(player, "Player/ChildrenImage"));
        if (rating != null) Assert.Equal(rating, Sprite(player, "Player/ChildrenImage/EvaluationImage"));
    }

    [Fact]
    public void AiTalkLineWithoutJapaneseTextHidesOnlyTheJapaneseLine()
    {
        Lesson(Content(101, ContentCase.AITALK, 3));
        pd.IsEnvisionFlag = true;
        Transform npc = Nodes(OpenLog(Npc("Nice to meet you.", "")))[0];

        Assert.Equal("Nice to meet you.", Text(npc, "Npc/SentenceEN"));
        // The Japanese line alone is hidden; the voice icon and face stay, unlike the scenario
        // runs below.
        Assert.False(Active(npc, "Npc/SentenceJP"));
        Assert.True(Active(npc, "Npc/voiceIcon") && Active(npc, "Npc/FaceImage"));
    }

    [Fact]
    public void ScenarioLinesWithoutJapaneseTextContinueTheLineBefore()
    {
        Lesson(Content(201, ContentCase.ROLEPLAYING, 1));
        pd.IsEnvisionFlag = true;
        Transform[] nodes = Nodes(OpenLog(Npc("Hello.", "こんにちは。"), Npc("I'm Emmy.", ""), Npc("I teach English.", ""), Npc("And you?", "あなたは？")));

        Assert.True(Active(nodes[0], "Npc/voiceIcon"));
        // The first line of the run keeps its icon; the lines after it lose it and join its bubble.
        foreach (Transform line in new[] { nodes[1], nodes[2] })
        {
            Assert.False(Active(line, "Npc/voiceIcon") || Active(line, "Npc/SentenceJP"));
            Image center = line.Find("Npc/center").GetComponent<Image>();
            // Continued lines widen the center piece to 656 and tint it, shown here by a red
            // channel of 0.9.
            Assert.Equal((656f, 0.9f), (center.GetComponent<RectTransform>().sizeDelta.x, center.color.r));
        }
        // The face stays on the first continued line but not the second. The second is the run's
        // last line and takes the LogBubble_buttom end piece.
        Assert.True(Active(nodes[1], "Npc/FaceImage"));
        Assert.False(Active(nodes[2], "Npc/FaceImage"));
        Assert.Equal("LogBubble_buttom", Sprite(nodes[2], "Npc/top"));
        Assert.True(Active(nodes[3], "Npc/FaceImage") && Active(nodes[3], "Npc/voiceIcon"));
    }

    /// <summary>What a finished AI talk session leaves in PlayData: its log, the scores and the end request.</summary>
    static void FinishSession(bool feedback, int medal, int speechCount = 2)
    {
        pd.IsTalkFeedBack = feedback;
        // Seven lines: three tutor lines, two learner lines and two feedback lines. Feedback lines
        // have a null EnglishText, which the result test's EnglishText ?? feedBackText relies on.
        pd.m_talkLogList.AddRange(new[]
        {
            Npc("How was your weekend?", "週末はどうでしたか？"),
            Player("I go to the park.", 3, 4), Feedback("Good try!", "I _went_ to the park.", ""),
            Npc("What did you do there?", "そこで何をしましたか？"),
            Player("I played soccer.", 3, 3), Feedback("Great!", "", "I played soccer _with my friends_."),
            Npc("Sounds fun!", ""),
        });
        // These scores drive the result page: content 7 and grammar 6 each out of 10, shown with a
        // sum of 13 out of 20. The end request's totalScore of 65 is not what appears there.
        pd.AITalk_SG_Score = 6;
        pd.AITalk_SC_Score = 7;
        pd.StudyEnd.talkEval = 1;
        // The count of speeches (2 by default) over maxSpeech 4 shows as "2" and "/4回". Passing 0
        // leaves the scores blank.
        pd.AiTalkGameEndApiRequest = new WebApiManager.AiTalkGameEndApiRequest { speechCount = speechCount, maxSpeech = 4, medal = medal, totalScore = 65 };
    }

    /// <summary>
    /// The path is resolved on every use, so it always finds the currently loaded scene's Main.
    /// </summary>
    static Transform Main => GameObject.Find("uGuiCanvas/Main").transform;

    /// <summary>Leaves the talk page for the result page and waits for its animation.</summary>
    static void ToResultPage()
    {
        Commands.Click("uGuiCanvas/Main/NextButton");
        // A full second lets the page transition animation finish before anything is read.
        EngineHost.RunFor(1f);
    }

    [Fact]
    public void ResultListsTheTalkThenShowsTheSessionsScoresMaximaAndMedal()
    {
        Lesson(Content(101, ContentCase.AITALK, 3), Content(102, ContentCase.LIGHTNING, 1));
        FinishSession(feedback: true, medal: 2);
        LoadScene("ResultORG");

        Assert.Equal("アドバイス", Text(Main, "Title"));
        Transform log = Main.Find("Talk/" + LogLayout + "(Clone)");
        // The talk page lists the session log line for line, in stored order.
        Assert.Equal(pd.m_talkLogList.Select(l => l.EnglishText ?? l.feedBackText), Nodes(log.gameObject).Select(Line));

        ToResultPage();
        Assert.Equal("結果", Text(Main, "Title"));
        Assert.False(Active(Main, "Talk"));
        // The static panel and the animated panel must show the same figures and medal.
        foreach (string panel in new[] { "Result/Panel", "Result/AnimPanel" })
        {
            Transform p = Main.Find(panel);
            Assert.False(Active(p, "Etc"));
            Assert.Equal(new[] { "2", "/4回", "7", "/10点", "6", "/10点", "13", "/20点" },
                new[] { "Count", "MaxCount", "ContentScore", "ContentMaxScore", "GrammarScore", "GrammarMaxScore", "Score", "MaxScore" }.Select(t => Text(p, "AITalk/" + t)));
            Assert.Equal(("aitalk_medal_silver", "eval_silver"), (Sprite(p, "AITalk/Medal"), Sprite(p, "Evaluation")));
            Assert.Equal("しっかり予習・復習できていますね。\n英会話ぜひ実践してみてください！", Text(p, "EvaluationText"));
        }
        // Here the talk's lpt 3 is above the vocabulary lesson's 1, and next lesson and retry are
        // offered. The test after this file's Theory swaps the values and next lesson disappears.
        Assert.Equal((true, true, false), (Active(Main, "NextLessonButton"), Active(Main, "RetryButton"), Active(Main, "LessonListButton")));
    }

    /// <summary>
    /// Medal codes map as 1 gold, 2 silver (test above), 3 bronze and 5 try. Code 4 only ever
    /// appears here with zero speeches, so its none and eval_try look may come from either value.
    /// </summary>
    [Theory]
    [InlineData(1, 2, "aitalk_medal_gold", "eval_gold", "バッチリですね！\n英会話、ぜひ楽しんでください！")]
    [InlineData(3, 2, "aitalk_medal_bronze", "eval_bronze", "その調子です!\nさらなるレベルアップを目指しましょう！")]
    [InlineData(5, 2, "aitalk_medal_try", "eval_nicetry", "ナイストライ！\nどんどんチャレンジしていきましょう")]
    [InlineData(4, 0, "aitalk_medal_none", "eval_try", "ナイストライ！\nどんどんチャレンジしていきましょう！")]
    public void MedalAndEvaluationFollowTheEndRequest(int medal, int speechCount, string medalSprite, string evaluation, string text)
    {
        Lesson(Content(101, ContentCase.AITALK, 3), Content(102, ContentCase.LIGHTNING, 1));
        FinishSession(feedback: true, medal, speechCount);
        LoadScene("ResultORG");
        ToResultPage();

        Transform p = Main.Find("Result/Panel");
        Assert.Equal((medalSprite, evaluation, text), (Sprite(p, "AITalk/Medal"), Sprite(p, "Evaluation"), Text(p, "EvaluationText")));
        // Without a speech the scores stay blank and the maxima read "-/-点".
        Assert.Equal(speechCount > 0 ? ("13", "/20点") : ("", "-/-点"), (Text(p, "AITalk/Score"), Text(p, "AITalk/MaxScore")));
    }

    [Fact]
    public void ResultWithoutFeedbackShowsTheCompletionLook()
    {
        Lesson(Content(101, ContentCase.AITALK, 3), Content(102, ContentCase.LIGHTNING, 1));
        FinishSession(feedback: false, medal: 1);
        LoadScene("ResultORG");

        Assert.Equal("振り返り", Text(Main, "Title"));
        // Without feedback the log omits its warning text, and the title reads 振り返り instead of
        // アドバイス.
        Assert.False(Active(Main, "Talk/" + LogLayout + "(Clone)/WarningText"));
        ToResultPage();
        Transform p = Main.Find("Result/Panel");
        Assert.False(Active(p, "AITalk") || Active(p, "Etc/AchievementRate") || Active(p, "Etc/AnswerText"));
        Assert.True(Active(p, "Etc/Complete"));
        // With no feedback the panel shows a completion look: the medal comes from the Etc group,
        // and medal 1 gives gold.
        Assert.Equal(("medal_gold", "eval_gold"), (Sprite(p, "Etc/Medal"), Sprite(p, "Evaluation")));
    }

    [Theory]
    // The AI talk is not the class's last lesson (lpt 0 or 1): next lesson goes to the next one's portal.
    [InlineData(false, "NextLessonButton", "PortalModal", 102)]
    // Nothing follows in the list: next lesson goes back to the lesson list.
    [InlineData(true, "NextLessonButton", "StudyHome", 101)]
    [InlineData(false, "RetryButton", "PortalModal", 101)]
    public void ResultButtonsLoadTheScenesTheCodeNames(bool isLastInList, string button, string scene, int contentAfter)
    {
        ContentList talk = Content(101, ContentCase.AITALK, 3), vocabulary = Content(102, ContentCase.LIGHTNING, 1);
        Lesson(talk, vocabulary);
        // The reversal happens after Lesson has already made 101 the played lesson, so 101 stays
        // current but is now the list's last entry. Next lesson then has nothing to go to and
        // returns to StudyHome with 101 unchanged.
        if (isLastInList) pd.isOrganizationLessonLists.contens.Reverse();
        FinishSession(feedback: true, medal: 1);
        LoadScene("ResultORG");
        ToResultPage();

        Commands.Click("uGuiCanvas/Main/" + button);
        Assert.True(EngineHost.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == scene, 3f));
        // The chosen lesson after the click: 102 when moving on, and 101 when retrying or going
        // back to the list.
        Assert.Equal(contentAfter, pd.PlayGameInfo.smallItem.id);
    }

    [Fact]
    public void LessonListButtonAfterTheClasssLastLessonGoesToTheLessonList()
    {
        // The talk's lpt of 1 is now below the other lesson's 2, and the page offers the lesson
        // list button instead of next lesson.
        Lesson(Content(101, ContentCase.AITALK, 1), Content(102, ContentCase.LIGHTNING, 2));
        FinishSession(feedback: true, medal: 1);
        LoadScene("ResultORG");
        ToResultPage();

        Assert.False(Active(Main, "NextLessonButton"));
        Commands.Click("uGuiCanvas/Main/LessonListButton");
        Assert.True(EngineHost.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "StudyHome", 3f));
    }
}
