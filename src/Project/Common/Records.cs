/*
 * Plain serializable records carry a play through the app: the content and options chosen, the
 * totals gathered while playing, the per-question and per-line records, and the bodies of the end,
 * retire and user-info exchanges. They hold no behaviour; other code fills them and copies their
 * values into requests. The end requests share their scores through EndRequestScores and differ
 * only in the ids and lists each kind of play adds. Collection and nested-object fields start
 * non-null, so code can add to them or read them without a null check.
 */
using System;
using System.Collections.Generic;

namespace Project.Common
{
    /// <summary>
    /// Fixed texts shown in place of learner speech.
    /// </summary>
    public static class DefineText
    {
        public const string ANSWER_TEXT_UNRECOGNIZABLE = "（聞き取れませんでした）";
    }

    /// <summary>
    /// Display language; the stored default 1 is Japanese.
    /// </summary>
    public enum LanguageType
    {
        /// <summary>
        /// Members take their implicit values, English 0 and Japanese 1, so reordering them changes
        /// what a stored number means.
        /// </summary>
        English,
        Japanese,
    }

    /// <summary>
    /// The content being played and the options chosen for it.
    /// </summary>
    [Serializable]
    public class PlayGameInfo
    {
        /// <summary>
        /// Nested records start as empty instances, so a fresh PlayGameInfo can be read field by
        /// field before anything is set.
        /// </summary>
        public SmallItem smallItem = new SmallItem();
        public MiddleItem middleItem = new MiddleItem();
        public TrainingInfo trainingInfo = new TrainingInfo();
        public PlayData.Category category;
        public PlayData.QuestGenre questGenre;
        public PlayData.Character storyCharacter;
        public PlayData.MiniGameType miniGameType;
        public PlayData.SpecialType specialType;
        public PlayData.LPT lptMode;
        /// <summary>The lpt number as the lesson list gave it.</summary>
        public int bkLptMode;
        public int bkNowExp;
        public int bkExpMax;
        /// <summary>
        /// Typed with the lesson list's ContentCase enum, whose members start at 1, so the default
        /// 0 here names no case.
        /// </summary>
        public WebApiManager.OrganizationLessonListResponse.ContentCase isOrgCase;
    }

    [Serializable]
    public class TrainingInfo
    {
        public PlayData.TrainingType trainingType;
        public PlayData.SayItType sayItType;
        public PlayData.SayItMode sayItMode;
        public PlayData.SpeachTrainingType speachTrainingType;
        public PlayData.RolePlayType rolePlayType;
        public int level;
    }

    [Serializable]
    public class SmallItem
    {
        public int id;
        /// <summary>
        /// Starts as an empty string rather than null.
        /// </summary>
        public string smallItemName = "";
        public int shareId;
    }

    [Serializable]
    public class MiddleItem
    {
        public int id;
    }

    /// <summary>
    /// Running totals of one play, turned into an end request when it finishes.
    /// </summary>
    [Serializable]
    public class GameResult
    {
        public int speechCount;
        public int switchCount;
        public int maxPointCount;
        public int questionCount;
        public int skipPart;
        public int pronunciationScore;
        public int impressionScore;
        public int fluencyScore;
        public int talkScore;
        public int Noruma;
        public int minigameTotalItme;
        /// <summary>
        /// Each entry is an untyped object array; the layout of its elements is set by the code
        /// that fills it, not by this class.
        /// </summary>
        public List<object[]> phonemeList = new List<object[]>();
        public List<object[]> chatGPTPhonemeList = new List<object[]>();
        /// <summary>
        /// The int-array lists likewise leave the meaning of each element to whatever produces
        /// them.
        /// </summary>
        public List<int[]> errorList = new List<int[]>();
        public List<int[]> answerList = new List<int[]>();
        public List<int[]> OrgAnswerLists = new List<int[]>();
        public List<OrgPlayError> orgPlayError = new List<OrgPlayError>();
        public List<OrgPlayRecord> orgPlayRecord = new List<OrgPlayRecord>();
        public List<OrgPlayRecord2> orgPlayRecord2 = new List<OrgPlayRecord2>();
    }

    /// <summary>
    /// Grades of a finished lesson: medal and talkEval run from 1 (gold) to 4 (none).
    /// </summary>
    [Serializable]
    public class StudyEnd
    {
        /// <summary>
        /// Starts empty rather than null, like smallItemName.
        /// </summary>
        public string middleItemName = "";
        public int medal;
        public int talkEval;
        public int judgement;
        public int correctNum;
        public int questionsNum;
    }

    [Serializable]
    public class GuildQuestEnd
    {
    }

    [Serializable]
    public class MiniGameStart
    {
    }

    [Serializable]
    public class MiniGameEnd
    {
        /// <summary>
        /// correctNum out of questionsNum, the same pair that StudyEnd keeps.
        /// </summary>
        public int correctNum;
        public int questionsNum;
    }

    /// <summary>
    /// Scores shared by the end requests; -1 marks a score that was not taken.
    /// </summary>
    [Serializable]
    public class EndRequestScores
    {
        public int skipPart;
        public int pronunciation;
        public int impression;
        public int fluency;
        public int talkScore;
        /// <summary>
        /// Inherited by every end request below, so each body carries the phoneme list alongside
        /// the scores.
        /// </summary>
        public List<object[]> phonemeList = new List<object[]>();
    }

    [Serializable]
    public class QuestEndRequest : EndRequestScores
    {
        public int questId;
        public int lpt;
        /// <summary>
        /// Each subclass declares its own errorList; EndRequestScores itself has none.
        /// </summary>
        public List<int[]> errorList = new List<int[]>();
    }

    /// <summary>
    /// Adds nothing to QuestEndRequest and differs from it only by type.
    /// </summary>
    [Serializable]
    public class StoryEndRequest : QuestEndRequest
    {
    }

    [Serializable]
    public class SpkngTrEndRequest : QuestEndRequest
    {
        /// <summary>
        /// The one field this request adds on top of QuestEndRequest.
        /// </summary>
        public int rsc;
    }

    [Serializable]
    public class SayItEndRequest : EndRequestScores
    {
        public int packId;
        public int qcr;
        /// <summary>
        /// Unlike the quest requests, it carries answerList as well as errorList.
        /// </summary>
        public List<int[]> answerList = new List<int[]>();
        public List<int[]> errorList = new List<int[]>();
    }

    [Serializable]
    public class MiniLessonEndRequest : EndRequestScores
    {
        public int lessonId;
        public List<int[]> errorList = new List<int[]>();
    }

    [Serializable]
    public class RoleplayEndRequest : EndRequestScores
    {
        public int rolePlayId;
        public int lpt;
        public List<int[]> errorList = new List<int[]>();
    }

    [Serializable]
    public class GuildQuestEndRequest : EndRequestScores
    {
        public int guildId;
        public int questId;
        public int shareId;
        public int playType;
        public int lpt;
        /// <summary>
        /// Failures go in failedList, the same shape that RetireRequest uses, instead of errorList.
        /// </summary>
        public List<int[]> failedList = new List<int[]>();
    }

    /// <summary>
    /// Result of an organization lesson. Averaged scores are capped at scoreMax.
    /// </summary>
    [Serializable]
    public class ORGEndRequest : EndRequestScores
    {
        public int contentCase;
        public int contentID;
        public int lpt;
        /// <summary>
        /// Stays 100 unless the caller sets it.
        /// </summary>
        public int scoreMax = 100;
        public int Noruma;
        public int minigameTotalTime;
        /// <summary>
        /// answerCnts is a flat list of counts, while the other lists hold one int array per entry.
        /// </summary>
        public List<int> answerCnts = new List<int>();
        public List<int[]> notAnswerList = new List<int[]>();
        public List<int[]> errorList = new List<int[]>();
        public List<int[]> minigameList = new List<int[]>();
        /// <summary>
        /// questtionList and minigameList2 carry typed records, while errorList, notAnswerList and
        /// minigameList stay as int arrays.
        /// </summary>
        public List<QuestionListORG> questtionList = new List<QuestionListORG>();
        public List<MiniGameListORG> minigameList2 = new List<MiniGameListORG>();
    }

    [Serializable]
    public class RetireRequest
    {
        public int id;
        public int lpt;
        public int retirePart;
        public List<int[]> failedList = new List<int[]>();
    }

    [Serializable]
    public class PhonemeInfo
    {
        public int part;
        public string phoneme;
        public bool isCorrect;
    }

    /// <summary>
    /// One AI talk line (part 1 the tutor, part 2 the learner) with its feedback.
    /// </summary>
    [Serializable]
    public class ChatGPTPhonemeInfo
    {
        public int part;
        public string phoneme;
        public string recognitionText;
        public int speechOrder;
        public string translationText;
        public bool isNgWord;
        public int sentenceScore;
        public string sentenceText;
        /// <summary>
        /// Starts empty; one line can carry several advice entries.
        /// </summary>
        public List<SentenceAIAdvice> SentenceAIAdvicesList = new List<SentenceAIAdvice>();
    }

    [Serializable]
    public class SentenceAIAdvice
    {
        public string adviceTitle;
        public string adviceEnglishText;
        public string adviceJapaneseText;
        /// <summary>
        /// Each point pairs with its own maximum, so grammar and content can use different scales.
        /// </summary>
        public int grammarPoint;
        public int grammarMaxPoint;
        public int contentPoint;
        public int contentMaxPoint;
    }

    [Serializable]
    public class SpeakFailed
    {
        public int failedPart;
        public int failedCount;
    }

    [Serializable]
    public class OrgGame
    {
        public int Id;
        public int Count;
        public int timeUp;
    }

    [Serializable]
    public class OrgPlayRecord
    {
        public int utteranceID;
        /// <summary>
        /// correctIncorrectFlag is an int rather than a bool, so the type does not limit it to two
        /// values.
        /// </summary>
        public int correctIncorrectFlag;
        public int answerTime;
        public string questionText;
        public string correctText;
        public string answerText;
    }

    [Serializable]
    public class OrgPlayRecord2
    {
        /// <summary>
        /// Same fields, in the same order, as QuestionListORG.
        /// </summary>
        public int correctIncorrectFlag;
        public string questionText;
        public string correctText;
        public string answerText;
        public string juliusText;
        public int part;
    }

    [Serializable]
    public class OrgPlayError
    {
        public int Id;
        public int isNo;
        /// <summary>
        /// crrect is a bool here, unlike the int flags in the other play records.
        /// </summary>
        public bool crrect;
        public float realTime;
    }

    [Serializable]
    public class QuestionListORG
    {
        public int correctIncorrectFlag;
        public string questionText;
        public string correctText;
        public string answerText;
        public string juliusText;
        public int part;
    }

    [Serializable]
    public class MiniGameListORG
    {
        /// <summary>
        /// Same fields as OrgPlayRecord, except that wordSentenceID takes the place of utteranceID.
        /// </summary>
        public int wordSentenceID;
        public int correctIncorrectFlag;
        public int answerTime;
        public string questionText;
        public string correctText;
        public string answerText;
    }

    [Serializable]
    public class Statistics
    {
    }

    [Serializable]
    public class Item
    {
    }

    [Serializable]
    public class ResponseUserInfo
    {
        public int level;
        public int battery;
        public int maxBattery;
        public int batteryDate;
        public int nowExp;
        public int maxExp;
        /// <summary>
        /// Starts as an empty Currency, so currency fields read as 0 before any reply fills them.
        /// </summary>
        public Currency currency = new Currency();

        [Serializable]
        public class Currency
        {
            public int material;
            public int gold;
            public int iinePoint;
        }
    }

    [Serializable]
    public class GuildTopInfo
    {
    }

    [Serializable]
    public class GuildQuestInfo
    {
    }

    [Serializable]
    public class ApiData
    {
    }
}

namespace Project.OrganizationRegist
{
    public class QRReaderController
    {
        public class ReadResult
        {
        }
    }

    public class OrganizationRegistController
    {
        public enum TitleType
        {
        }
    }
}
