/*
 * Drives the lesson portal scenes end to end against StandInServers through the shared
 * PlayData.Instance singleton. Each test logs in, uses Choose to set PlayData as the lesson list
 * screen would, and may use BackUp to leave an interrupted AI talk on disk. It then loads
 * PortalModal or AIConversationReturnModal, clicks UI objects by hierarchy path and lets
 * EngineHost run frames until a scene or object appears. Ticket counts live on the server and
 * outlast a test, so Cheat sets them and the failure test puts them back afterwards.
 */
using System.Collections.Generic;
using System.IO;
using Project.Common;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Project.Common.WebApiManager.OrganizationLessonListResponse;

/// <summary>The lesson portal modals on the stand-in game server: lesson 101 is an AI talk, 102 a
/// vocabulary (lightning) lesson of material 10 in class 1, as the shipped bundles hold them.</summary>
public class ModalTests : EngineTest
{
    /// <summary>
    /// Hierarchy path prefixes that every lookup below is built from. GameObject.Find returns only
    /// active objects, so an Assert.Null on one of these paths means hidden or absent.
    /// </summary>
    const string Ai = "uGuiCanvas/AIConversationModal/", Back = "uGuiCanvas/AIConversationReturnModal/", Vocab = "uGuiCanvas/VocabularyPortalModal/";
    /// <summary>
    /// Instantiated popups get the "(Clone)" suffix in their names, so the path has to include it.
    /// </summary>
    const string Popup = "uGuiCanvas/Envision_OkCancelMiddleBluePopup(Clone)/Window/";
    /// <summary>
    /// The singleton, fetched once; any state a test leaves on it is seen by the next test.
    /// </summary>
    readonly PlayData pd;
    /// <summary>
    /// Ids 9 and 5 select the CharacterIcon9 and CharacterIcon5 sprites checked later. The modal
    /// shows the Japanese names, while backups and PlayData store the English ones.
    /// </summary>
    readonly List<ContentCharacterList> characters = new List<ContentCharacterList>
    {
        new ContentCharacterList { characterId = 9, characterNameEn = "EmmyTeacher", characterNameJp = "エミー先生" },
        new ContentCharacterList { characterId = 5, characterNameEn = "Daniel", characterNameJp = "ダニエル" },
    };

    public ModalTests()
    {
        // Set up before any login so the server calls in each test have StandInServers to answer
        // them.
        StandInServers.Use();
        pd = PlayData.Instance;
    }

    /// <summary>
    /// Run drives the login coroutine to completion, which leaves the session that the later start
    /// and cheat calls depend on.
    /// </summary>
    static void Login() => Run(WebApiManager.Instance.AccountLogin("student01", "pass01", "", "ORG001"));

    /// <summary>
    /// Changes server-side counts such as "ticket 20". These survive into later tests, which is why
    /// the failure test restores them in its finally block.
    /// </summary>
    static void Cheat(string command) => Run(WebApiManager.Instance.AdmincmdCheat(command, null));

    /// <summary>The lesson list screen's choice: the class, the material, the unit and the lesson.</summary>
    void Choose(int contentId, ContentCase contentCase = ContentCase.AITALK)
    {
        // Class 1 and material 10 are the first two keys of every ReadBackUpData(1, 10, ...) call
        // below.
        pd.isAffiliationID = 1;
        pd.isTeachingMaterialsID = 10;
        pd.bookName = "Book 1";
        pd.unitName = "Unit 2 Shopping";
        var content = new ContentList { contentID = contentId, title = "Lesson " + contentId, contentCase = (int)contentCase, characterList = characters };
        // The lesson list holds only this content.
        pd.isOrganizationLessonLists = new LessonList { contens = new List<ContentList> { content } };
        // Records the chosen content as the current game. For AITALK this also sets the content id
        // that the backup is keyed on.
        pd.SetPlayGameInfoEnvision(content);
    }

    /// <summary>The backup that the AI talk screen writes when a lesson is interrupted.</summary>
    void BackUp(int contentId, string chara)
    {
        // Makes contentId the current content, which becomes the third key of the backup file
        // name. After BackUp(205, ...), for example, the current content is 205 until Choose runs
        // again.
        pd.SetPlayGameInfo(new SmallItem { id = contentId });
        // Count 2, part 1 and an unfinished lesson. Book and unit come from Choose, and the
        // "uuid-" + id value lets the resume test tell this backup from a newly started one.
        pd.WriteBackUpData(null, null, 2, 1, "Lesson " + contentId, chara, false, pd.bookName, pd.unitName, characters, "uuid-" + contentId);
    }

    static GameObject Find(string path) => GameObject.Find(path);

    /// <summary>
    /// The object must exist here; a missing one throws instead of failing an assertion.
    /// </summary>
    static string Text(string path) => Find(path).GetComponent<Text>().text;

    /// <summary>
    /// Polls frames for up to 10 seconds; a failure message names the scene that never became
    /// active.
    /// </summary>
    static void WaitFor(string scene) => Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == scene, 10), "no " + scene);

    [Fact]
    public void AIConversationOkStartsTheLessonOnATicketWritesTheFirstBackupAndLoadsTheAITalk()
    {
        // A fresh lesson start takes one ticket, so the 20 set here should read 19 afterwards.
        Login();
        Cheat("ticket 20");
        Choose(101);
        LoadScene("PortalModal");
        // With no earlier choice, the first character in the list is shown: Emmy with icon 9.
        Assert.Equal(("エミー先生", "CharacterIcon9"), (Text(Ai + "CharacterName"), Find(Ai + "Character").GetComponent<Image>().sprite.name));
        // RecoveryText appears only when this lesson already has a backup.
        Assert.Null(Find(Ai + "RecoveryText"));
        Find(Ai + "SilentModeHeads/ConfirmationToggle").GetComponent<Toggle>().isOn = true;
        // Ticking the box alone saves nothing; the flag is set only once OK starts the lesson, as
        // checked at the end.
        Assert.False(pd.IsSilentModeHeadsUpHidden);

        Commands.Click(Ai + "OkButton");
        WaitFor("EnvisionAITalk");
        Assert.Equal(19, pd.remainingTicket);
        // Starting writes the first backup right away, under (1, 10, 101), carrying the same uuid
        // as PlayData.
        PlayData.AIRetryData backup = pd.ReadBackUpData(1, 10, 101);
        Assert.Equal(("Lesson 101", "EmmyTeacher", "Book 1", "Unit 2 Shopping"), (backup.Title, backup.CharaName, backup.bookName, backup.unitName));
        Assert.Equal(pd.uuID, backup.uuid);
        Assert.False(string.IsNullOrEmpty(pd.uuID));
        Assert.True(pd.IsSilentModeHeadsUpHidden);
    }

    [Fact]
    public void CharacterAndMicPagesOpenOverTheModalAndTheirChoicesComeBack()
    {
        Login();
        Choose(101);
        LoadScene("PortalModal");
        Commands.Click(Ai + "CharaButton");
        Assert.True(EngineHost.RunUntil(() => Find("uGuiCanvas/CharacterChange") != null, 5));
        Commands.Click("uGuiCanvas/CharacterChange/Content/Character_Daniel");
        // The chosen character's label gains the "● " mark.
        Assert.Equal("● Daniel", Text("uGuiCanvas/CharacterChange/Content/Character_Daniel/Text"));
        Commands.Click("uGuiCanvas/CharacterChange/BackButton");
        Assert.True(EngineHost.RunUntil(() => Find("uGuiCanvas/CharacterChange") == null, 5));
        // Gives the modal time to refresh after the character page closes before its labels are
        // read.
        EngineHost.RunFor(0.5f);
        Assert.Equal(("ダニエル", "CharacterIcon5", "Daniel"), (Text(Ai + "CharacterName"), Find(Ai + "Character").GetComponent<Image>().sprite.name, pd.m_playCharacterNameEn));

        // The mic page shows the server's setting and saves the new one there on the way back.
        for (int i = 0; i < 2; i++)
        {
            Commands.Click(Ai + "MicButton");
            Assert.True(EngineHost.RunUntil(() => Find("uGuiCanvas/MicSetting") != null, 5));
            EngineHost.RunFor(0.5f);
            // On the first pass the server's setting shows AutoCheck. Choosing Push saves false,
            // so the second pass shows no AutoCheck; choosing Auto then saves true.
            Assert.Equal(i == 0, Find("uGuiCanvas/MicSetting/AutoCheck") != null);
            Commands.Click("uGuiCanvas/MicSetting/" + (i == 0 ? "PushButton" : "AutoButton"));
            Commands.Click("uGuiCanvas/MicSetting/BackButton");
            Assert.True(EngineHost.RunUntil(() => Find("uGuiCanvas/MicSetting") == null, 5));
            Assert.Equal(i == 1, pd.isVoiceRecognitionSwitchingEnabled);
        }
    }

    [Fact]
    public void TheLearnersPreviousCharacterIsShownAndTalksWithoutOpeningTheCharacterPage()
    {
        Login();
        Cheat("ticket 20");
        Choose(101);
        // MyCharacterId 5 stands for a character chosen earlier; the modal must preselect Daniel
        // without the character page being opened.
        pd.MyCharacterId = 5;
        LoadScene("PortalModal");
        Assert.Equal("ダニエル", Text(Ai + "CharacterName"));

        Commands.Click(Ai + "OkButton");
        WaitFor("EnvisionAITalk");
        // The backup written at start records the preselected character's English name.
        Assert.Equal("Daniel", pd.ReadBackUpData(1, 10, 101).CharaName);
    }

    [Fact]
    public void ThisLessonsBackupIsResumedWithItsCharacterAndNoTicket()
    {
        Login();
        Choose(101);
        BackUp(101, "Daniel");
        // The ticket count is set locally to 7; a resumed lesson must leave it at 7.
        pd.remainingTicket = 7;
        LoadScene("PortalModal");
        Assert.NotNull(Find(Ai + "RecoveryText"));
        // With a backup to resume, the ticket group is hidden because no ticket is spent.
        Assert.Null(Find(Ai + "TicketGroup"));
        Assert.Equal("ダニエル", Text(Ai + "CharacterName"));

        Commands.Click(Ai + "OkButton");
        WaitFor("EnvisionAITalk");
        Assert.Equal(7, pd.remainingTicket);
        // The uuid stays "uuid-101", which shows that the old backup was resumed and not replaced
        // by a new start.
        Assert.Equal(("Daniel", "uuid-101"), (pd.ReadBackUpData(1, 10, 101).CharaName, pd.ReadBackUpData(1, 10, 101).uuid));
    }

    [Fact]
    public void AnotherLessonsBackupAsksFirstCancelKeepsItAndOkDropsItForTheNewLesson()
    {
        Login();
        Choose(101);
        BackUp(205, "EmmyTeacher");
        // Choose is called again because BackUp made 205 the current content. The modal therefore
        // opens for 101 while a backup of 205 exists.
        Choose(101);
        pd.remainingTicket = 7;
        LoadScene("PortalModal");
        Assert.Null(Find(Ai + "RecoveryText"));

        Commands.Click(Ai + "OkButton");
        EngineHost.RunFor(0.1f);
        // The confirmation popup names the other lesson's title.
        Assert.Contains("Lesson 205", Text(Popup + "Message"));
        Commands.Click(Popup + "CancelButton");
        EngineHost.RunFor(0.5f);
        Assert.Null(Find(Popup));
        Assert.Equal(("PortalModal", 7), (SceneManager.GetActiveScene().name, pd.remainingTicket));
        // Cancel leaves the scene, the tickets and the other backup untouched.
        Assert.True(pd.IsReadBackUpData(1, 10, 205));

        Commands.Click(Ai + "OkButton");
        EngineHost.RunFor(0.1f);
        Commands.Click(Popup + "OkButton");
        WaitFor("EnvisionAITalk");
        // OK deletes lesson 205's backup and starts 101, which writes its own backup.
        Assert.False(pd.IsReadBackUpData(1, 10, 205));
        Assert.True(pd.IsReadBackUpData(1, 10, 101));
    }

    [Theory]
    [InlineData(ContentCase.AITALK)]
    [InlineData(ContentCase.LIGHTNING)]
    public void AFailedLessonStartSavesNothingAndLeavesForStudyHome(ContentCase contentCase)
    {
        Login();
        // With no regular or extra tickets the server refuses the start, and that refusal is the
        // failure under test.
        Cheat("ticket 0");
        Cheat("exticket 0");
        try
        {
            Choose(contentCase == ContentCase.AITALK ? 101 : 102, contentCase);
            LoadScene("PortalModal");
            string modal = contentCase == ContentCase.AITALK ? Ai : Vocab;
            Find(modal + "SilentModeHeads/ConfirmationToggle").GetComponent<Toggle>().isOn = true;
            Commands.Click(modal + "OkButton");
            // The refusal shows the error popup. The test waits up to 10 seconds for it.
            Assert.True(EngineHost.RunUntil(() => Find("uGuiCanvas/Envision_ErrorPopup(Clone)") != null, 10));
            EngineHost.RunFor(0.1f);
            Commands.Click("uGuiCanvas/Envision_ErrorPopup(Clone)/Window/OkButton");
            EngineHost.RunFor(1);
            Assert.Equal("StudyHome", SceneManager.GetActiveScene().name);
            // A failed start saves neither the heads-up choice nor any backup.
            Assert.False(pd.IsSilentModeHeadsUpHidden);
            Assert.Empty(pd.GetBackUpDataFils());
        }
        finally
        {
            // Restores the server's ticket counts even when an assertion fails, because later
            // tests rely on having tickets.
            Cheat("ticket 20");
            Cheat("exticket 2");
        }
    }

    [Fact]
    public void ReturnModalShowsTheFirstBackupAndOkLoadsDownloadWithItsUnit()
    {
        Login();
        Choose(101);
        BackUp(101, "Daniel");
        // Zeroing the IDs makes the return modal take class and material from the backup itself.
        pd.isAffiliationID = pd.isTeachingMaterialsID = 0;
        LoadScene("AIConversationReturnModal");
        // Material info is joined with "|", with the backup's book and unit names after "English
        // Communication".
        Assert.Equal("English Communication|Book 1|Unit 2 Shopping", Text(Back + "MaterialInfo"));
        Assert.Equal(("Lesson 101", "ダニエル"), (Text(Back + "LessonInfo"), Text(Back + "CharacterName")));
        Find(Back + "SilentModeHeads/ConfirmationToggle").GetComponent<Toggle>().isOn = true;

        Commands.Click(Back + "OkButton");
        WaitFor("Download");
        // OK restores class 1 and material 10 from the backup, and unitID resolves to 1002 for the
        // backup's unit.
        Assert.Equal((1, 10, 1002), (pd.isAffiliationID, pd.isTeachingMaterialsID, pd.unitID));
        // Marks the download as a resume of an interrupted AI talk, not a new lesson.
        Assert.True(pd.IsAITalkIntermediateReturnStart);
        Assert.True(pd.IsSilentModeHeadsUpHidden);
    }

    [Fact]
    public void ReturnModalComesBackFromTheMicPageWhenItsCharacterIsNotInTheList()
    {
        Login();
        Choose(101);
        // "Nobody" matches no entry in the character list, so the modal has no character record to
        // redraw after the mic page.
        BackUp(101, "Nobody");
        LoadScene("AIConversationReturnModal");
        Commands.Click(Back + "MicButton");
        Assert.True(EngineHost.RunUntil(() => Find("uGuiCanvas/MicSetting") != null, 5));
        EngineHost.RunFor(0.5f);
        Commands.Click("uGuiCanvas/MicSetting/BackButton");
        Assert.True(EngineHost.RunUntil(() => Find("uGuiCanvas/MicSetting") == null, 5));
        EngineHost.RunFor(0.5f);
        // Logs holds the engine log; redrawing with the unmatched character must not raise a
        // NullReferenceException.
        Assert.DoesNotContain(Logs, l => l.StartsWith("NullReferenceException"));
        Assert.NotNull(Find(Back + "OkButton"));
    }

    [Theory]
    [InlineData("aiTalkRecovery.txt")]
    [InlineData("3_10_101_aiTalkRecovery.txt")]
    public void ReturnModalHidesOnABackupItCannotPlace(string fileName)
    {
        Login();
        Choose(101);
        BackUp(101, "Daniel");
        string file = pd.GetBackUpDataFils()[0];
        // Renaming the only backup gives one name with no IDs and another whose class 3 differs
        // from the chosen class 1.
        File.Move(file, Path.Combine(Path.GetDirectoryName(file), fileName));
        LoadScene("AIConversationReturnModal");
        Assert.Null(Find("uGuiCanvas/AIConversationReturnModal"));
        // The modal stays hidden and raises no notification.
        Assert.False(pd.IsShowNotification);
    }

    [Fact]
    public void VocabularyModalCountsTheQuestionsAndOkStartsTheLightningGame()
    {
        Login();
        Choose(102, ContentCase.LIGHTNING);
        LoadScene("PortalModal");
        // The vocabulary modal shows the question count as 全10問.
        Assert.Equal("全10問", Text(Vocab + "QuestionNum"));
        Find(Vocab + "SilentModeHeads/ConfirmationToggle").GetComponent<Toggle>().isOn = true;

        Commands.Click(Vocab + "OkButton");
        WaitFor("LightningGame");
        // OK also records which mini game was started.
        Assert.Equal(PlayData.MiniGameType.Lightning, pd.SelectedMiniGameType);
        Assert.True(pd.IsSilentModeHeadsUpHidden);
    }

    [Fact]
    public void HeadsUpPlaysTheSampleVoiceWithItsSpinningSpeakerAndHidesOnceSaved()
    {
        Login();
        Choose(101);
        LoadScene("PortalModal");
        // While the heads-up panel is shown the modal is 1124 high, and without it some other
        // height.
        Assert.Equal(1124, Find("uGuiCanvas/AIConversationModal").GetComponent<RectTransform>().sizeDelta.y);
        Commands.Click(Ai + "SilentModeHeads/SpeakerTestButton");
        Assert.True(EngineHost.RunUntil(() => Find(Ai + "SilentModeHeads/PlayingUI") != null, 10));
        Assert.Null(Find(Ai + "SilentModeHeads/SpeakerTestButton"));
        // During playback the test button is replaced by PlayingUI, whose speaker sprite name
        // starts with "SpeakerPlaying".
        Assert.StartsWith("SpeakerPlaying", Find(Ai + "SilentModeHeads/PlayingUI/Speaker").GetComponent<Image>().sprite.name);
        // Allows up to 20 seconds for the sample voice to finish and the button to come back.
        Assert.True(EngineHost.RunUntil(() => Find(Ai + "SilentModeHeads/SpeakerTestButton") != null, 20));
        Assert.Null(Find(Ai + "SilentModeHeads/PlayingUI"));

        // Once the flag is saved, the heads-up panel is absent on the next load.
        pd.IsSilentModeHeadsUpHidden = true;
        LoadScene("PortalModal");
        Assert.Null(Find(Ai + "SilentModeHeads"));
        Assert.NotEqual(1124, Find("uGuiCanvas/AIConversationModal").GetComponent<RectTransform>().sizeDelta.y);
    }

    [Theory]
    [InlineData(3, 0, false)]
    [InlineData(3, 2, false)]
    [InlineData(0, 2, true)]
    [InlineData(0, 0, false)]
    public void TheExTicketIsUsedOnlyWithoutRegularOnesAndItsCountShowsWhenHeld(int regular, int ex, bool usesEx)
    {
        // No login is needed; the ticket display reads only local PlayData values.
        Choose(101);
        pd.remainingTicket = regular;
        pd.exTicket = ex;
        LoadScene("PortalModal");
        // The extra ticket is used only when there are no regular tickets and at least one extra:
        // (0, 2) uses it, while (0, 0) and (3, 2) show the regular one.
        Assert.Equal((usesEx, !usesEx), (Find(Ai + "TicketGroup/UseExTicket") != null, Find(Ai + "TicketGroup/UseRegularTicket") != null));
        Assert.Equal(regular.ToString(), Text(Ai + "HaveRegularTicket/Count"));
        Assert.Equal(ex > 0, Find(Ai + "HaveExTicket") != null);
        if (ex > 0) Assert.Equal(ex.ToString(), Text(Ai + "HaveExTicket/Count"));
        // When the extra count is shown, the HaveTicket group is shifted to x = -34.
        Assert.Equal(ex > 0 ? -34 : 0, Find(Ai + "HaveTicket").transform.localPosition.x);
    }
}
