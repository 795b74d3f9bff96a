// The result screen: the result controller with the pages, panels, buttons and sprites it binds;
// its talk page hosts the conversation log.
using System.Linq;
using Project.Common;
using Project.Result;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static void ResultORG()
    {
        GameObject canvas = Canvas();
        GameObject main = Ui("Main", canvas);
        // Main stays inactive while it is built. Unity defers Awake on an inactive object until
        // activation, so the controller first wakes at the final SetActive(true) with every field
        // already bound.
        main.SetActive(false);
        var result = main.AddComponent<GeneralResultControllerEnvision>();
        Bind(result, "_title", Ui("Title", main).AddComponent<Text>());

        // Pages in PageType order: Talk, Grammar, Vocabulary, Result.
        GameObject[] pages = { Ui("Talk", main), Ui("Grammar", main), Ui("Vocabulary", main), Ui("Result", main) };
        Bind(result, "_pageObjs", pages);
        // The talk page gets the conversation log under the same name that LogLayouts.LOG_LAYOUT
        // holds.
        ResourceAccessor.GetPrefab("root_envision_quest_conv_log_layout_root", pages[0].transform);
        // The Animation sits on the Result page.
        Bind(result, "_animation", pages[3].AddComponent<Animation>());

        // The result panel and its animated copy: the "_x" and "_animX" fields, and [0] and [1] of the arrays.
        string[] aiTalkTexts = { "Count", "MaxCount", "ContentScore", "ContentMaxScore", "GrammarScore", "GrammarMaxScore", "Score", "MaxScore" };
        var etcGroups = new GameObject[2];
        var aiTalkGroups = new GameObject[2];
        var aiTalkMedals = new Image[2];
        // aiTalk[t][i] holds text t of panel i; e.g. aiTalk[6][1] is the animated panel's Score.
        Text[][] aiTalk = aiTalkTexts.Select(_ => new Text[2]).ToArray();
        for (int i = 0; i < 2; i++)
        {
            GameObject panel = Ui(i == 0 ? "Panel" : "AnimPanel", pages[3]);
            Bind(result, i == 0 ? "_panel" : "_panel2", panel.AddComponent<Image>());
            // Maps a name to the field for pass i: on pass 0 "AnswerText" gives "_answerText", and
            // on pass 1 it gives "_animAnswerText".
            string Field(string name) => i == 0 ? "_" + char.ToLower(name[0]) + name.Substring(1) : "_anim" + name;
            Bind(result, Field("Evaluation"), Ui("Evaluation", panel).AddComponent<Image>());
            Bind(result, Field("EvaluationText"), Ui("EvaluationText", panel).AddComponent<Text>());

            etcGroups[i] = Ui("Etc", panel);
            // The etc group and the AI talk group each hold their own object named Medal.
            Bind(result, Field("Medal"), Ui("Medal", etcGroups[i]).AddComponent<Image>());
            Bind(result, Field("AchievementRate"), Ui("AchievementRate", etcGroups[i]).AddComponent<Text>());
            // Answers "N / M 問正解": the total and the label follow the answer text.
            Text answer = Ui("AnswerText", etcGroups[i]).AddComponent<Text>();
            Bind(result, Field("AnswerText"), answer);
            // The total and the label are children of the answer text, so they move with it.
            Bind(result, Field("AnswerTotalText"), Ui("AnswerTotalText", answer.gameObject).AddComponent<Text>());
            Text after = Ui("AnswerAfterText", answer.gameObject).AddComponent<Text>();
            after.text = "問正解";
            Bind(result, Field("AnswerAfterTextRect"), after.GetComponent<RectTransform>());
            GameObject complete = Ui("Complete", etcGroups[i]);
            complete.AddComponent<Text>().text = "COMPLETE";
            // COMPLETE starts hidden.
            complete.SetActive(false);
            Bind(result, Field("CompleteObj"), complete);

            aiTalkGroups[i] = Ui("AITalk", panel);
            for (int t = 0; t < aiTalkTexts.Length; t++)
                aiTalk[t][i] = Ui(aiTalkTexts[t], aiTalkGroups[i]).AddComponent<Text>();
            aiTalkMedals[i] = Ui("Medal", aiTalkGroups[i]).AddComponent<Image>();
        }
        Bind(result, "_etcGroups", etcGroups);
        Bind(result, "_aiTalkGroups", aiTalkGroups);
        Bind(result, "_aiTalkMedals", aiTalkMedals);
        for (int t = 0; t < aiTalkTexts.Length; t++)
            Bind(result, "_aiTalk" + aiTalkTexts[t] + "s", aiTalk[t]);

        GameObject evaluations = Ui("TalkEvaluations", pages[3]);
        Bind(result, "_evaluationConentBG", evaluations);
        // Three evaluation rows in the order Pronunciation, Impression, Fluent.
        Bind(result, "_talkEvaluationContents", new[] { "Pronunciation", "Impression", "Fluent" }
            .Select(name => Ui(name, evaluations).AddComponent<TalkEvaluationContent>()).ToArray());

        // Recommended lessons: a vertical list of copies of an inactive item.
        GameObject recommendation = Ui("Recommendation", pages[3]);
        recommendation.AddComponent<VerticalLayoutGroup>();
        Bind(result, "_recommendationText", Ui("RecommendationText", recommendation).AddComponent<Text>());
        GameObject root = Ui("RecommendationRoot", recommendation);
        Bind(result, "_recommendationRoot", root.transform);
        GameObject item = Ui("RecommendationContent", root);
        // The template item stays inactive. Its own parts are bound on it, and then it is bound as
        // _recommendationContent.
        item.SetActive(false);
        var content = item.AddComponent<RecommendationContent>();
        Bind(content, "_icon", Ui("Icon", item).AddComponent<Image>());
        Bind(content, "_title", Ui("Title", item).AddComponent<Text>());
        Bind(content, "_name", Ui("Name", item).AddComponent<Text>());
        Bind(content, "_button", item.AddComponent<Button>());
        Bind(result, "_recommendationContent", content);

        Bind(result, "_clearFillter", Ui("ClearFilter", main).AddComponent<Image>());
        // Each name gives both the object and the field, e.g. NextLesson builds NextLessonButton
        // and binds it as "_nextLessonBtn".
        foreach (string name in new[] { "Close", "Next", "NextLesson", "LessonList", "Retry" })
            Bind(result, "_" + char.ToLower(name[0]) + name.Substring(1) + "Btn", Ui(name + "Button", main).AddComponent<Button>());

        // Every sprite list is bound in the order given, with sprites built by name only.
        Bind(result, "_iconSprites", Sprites("icon_grammar", "icon_vocabulary", "icon_practice", "icon_variation", "icon_aitalk"));
        Bind(result, "_evaluationSprites", Sprites("eval_practice", "eval_bronze", "eval_silver", "eval_try", "eval_gold", "eval_nicetry"));
        Bind(result, "_medalSprites", Sprites("medal_none", "medal_bronze", "medal_silver", "medal_gold"));
        Bind(result, "_aiTalkMedalSprites", Sprites("aitalk_medal_none", "aitalk_medal_bronze", "aitalk_medal_silver", "aitalk_medal_gold", "aitalk_medal_try"));
        main.SetActive(true);

        // A local function may be declared after its uses within the method.
        static Sprite[] Sprites(params string[] names) => names.Select(name => new Sprite { name = name }).ToArray();
    }
}
