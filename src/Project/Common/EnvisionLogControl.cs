/*
 * Builds a scrollable conversation log from a list of ScenarioDetails records. SetLogList copies
 * the records and starts PreviewLog, which creates one node per record through CreateHistory and
 * then scrolls to the bottom. CreateHistory picks the node prefab by lesson case, sorts the
 * speaker into empty, player, feedback or character, and fills the node's Text children by object
 * name. For player lines in AI talk it also shows scores and a star image, and when the Envision
 * flag is set it wires voice buttons to ExamplePlayButton_OnClick. isCharIcon, buttomSprite and
 * isInitialized carry state from one record to the next, so records must be processed in list
 * order.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Project.Common;
using static ScenarioData;

namespace Project.Common
{
    /// <summary>
    /// いーんびじょんログ制御
    /// </summary>
    public class EnvisionLogControl : MonoBehaviour
    {
       // キャラクター名 列挙型
        private enum CharIndex
        {
            /// <summary>
            /// Each value is an index into m_CharIcons, so the sprite list set in the inspector
            /// must follow this order, from Alicia at 0 to Daniel at 8.
            /// </summary>
            Alicia,     // 0
            Emmy,       // 1
            Ralph,      // 2
            Lindsey,    // 3
            LindseyCasual, // 4
            Ted,        // 5
            John,       // 6
            Gett,        // 7
            Daniel       // 8
        }

        /// <summary>
        /// Wired in Start to LogCloseButton_OnClick, which stops audio and destroys this log
        /// object.
        /// </summary>
        [SerializeField] Button m_envCloseButton = null;
        Button m_envExamplePlayButton = null;

        /// <summary>
        /// Start adds a VerticalLayoutGroup and a ContentSizeFitter to this object at runtime, and
        /// PreviewLog expects a ScrollRect two levels above it.
        /// </summary>
        [Header("親コンテンツ(ScrollViewのContent)")]
        [SerializeField] GameObject m_ParentContent = null;

        /// <summary>
        /// Instantiated once per record when the lesson case is anything other than AI talk.
        /// </summary>
        [Header("NPC履歴オブジェクト")]
        [SerializeField] GameObject m_HistoryNode = null;
        /// <summary>
        /// Instantiated once per record in AI talk; unlike the normal prefab it must have a
        /// Feedback child, because CreateHistory deactivates that child by name.
        /// </summary>
        [Header("AI履歴オブジェクト")]
        [SerializeField] GameObject m_AITalkHistoryNode = null; // AI指定

        // ログのリスト
        List<ScenarioDetails> m_talkLogList = new List<ScenarioDetails>();

        // キャラクターアイコンの画像リスト
        [SerializeField] List<Sprite> m_CharIcons;

        /// <summary>
        /// Indexed by the 0 to 4 result of GetStarCount through SetChildImageSprite, so it needs
        /// five sprites ordered from one star to five; an index outside the list is logged and
        /// ignored.
        /// </summary>
        [SerializeField] List<Sprite> _evaluationImage;

        [SerializeField] List<Sprite> _scoreStarimage;

        /// <summary>
        /// Shown only when the lesson is AI talk and talk feedback is on; hidden otherwise.
        /// </summary>
        [SerializeField] GameObject _WarningText;

        bool isBreak;

        /// <summary>
        /// Found in Start among the children of this object's parent; it can be null, which
        /// ExamplePlayButton_OnClick checks before disabling the talk button.
        /// </summary>
        protected EnvisionAITalkButtonController m_micEventCtrl;

        private IEnumerator m_ExampleCoroutine;

        /// <summary>
        /// ボイス再生用のAudioSource
        /// </summary>
        AudioSource voiceAudio;

        /// <summary>
        /// Set after a character line whose Japanese text is empty in Envision non-AI mode; the
        /// next character line then hides its face icon, reuses buttomSprite and narrows its
        /// English text to 580. Player and feedback lines, and any line with Japanese text, reset
        /// it to false.
        /// </summary>
        bool isCharIcon = false;

        /// <summary>
        /// Captured from the "buttom" image of the first line in such a run and put on the "top"
        /// image of the lines after it.
        /// </summary>
        Sprite buttomSprite;

#region AI

        [SerializeField] GameObject _sentenceLineObj;

        /// <summary>
        /// Tint applied to the top, center and buttom bubble images when a line's Japanese text is
        /// empty.
        /// </summary>
        Color _charSentenceColor = new Color(0.9f, 0.9f, 0.9f, 1f);

#endregion        

        /// <summary>
        /// Makes sure the star image of a player node is set only once, because the star code sits
        /// inside the loop over every Text of the node; it is reset each time a player record
        /// starts.
        /// </summary>
        bool isInitialized = false;

        //ノードの名前
        private const string NODE_NPC_OBJ_NAME = "Npc";
        /// <summary>
        /// These names are matched against GameObject names inside the prefabs, so renaming a
        /// prefab child stops its lookup; "Player" is also the speaker name that marks a player
        /// record.
        /// </summary>
        private const string NODE_PLAYER_OBJ_NAME = "Player";
        private const string NODE_MONOLOGUE_OBJ_NAME = "Monologue";
        private const string NODE_FACE_IMAGE_OBJ_NAME = "FaceImage";
        private const string NODE_CHAR_NAME_OBJ_NAME = "CharName";
        private const string NODE_SENTENCE_OBJ_NAME = "Sentence";
        private const string NODE_SENTENCE_EN_OBJ_NAME = "SentenceEN";
        private const string NODE_SENTENCE_JP_OBJ_NAME = "SentenceJP";
        private const string NODE_SENTENCE_ALL_OBJ_NAME = "SentenceAll";
        private const string NODE_BUTTON_VOICE_OBJ_NAME = "voiceIcon";

        /// <summary>
        /// "Feedback" is both the name of the feedback container child and the speaker name of
        /// feedback records.
        /// </summary>
        private const string NODE_FEEDBACK_OBJ_NAME = "Feedback";
        private const string NODE_SENTENCE_FEEDBACK_OBJ_NAME = "SentenceFB";
        private const string NODE_SENTENCE_POINT_EN_OBJ_NAME = "SentencePointEN";
        private const string NODE_SENTENCE_POINT_JP_OBJ_NAME = "SentencePointJP";
        private const string NODE_SENTENCE_ADVISE_EN_OBJ_NAME = "SentenceADVEN";
        private const string NODE_SENTENCE_ADVISE_JP_OBJ_NAME = "SentenceADVJP";
        /// <summary>
        /// "Point" and "ADV" are matched as case-insensitive substrings of every active child name,
        /// so any child whose name contains them is hidden when that text is missing.
        /// </summary>
        private const string NODE_POINT_OBJS_NAME = "Point";
        private const string NODE_ADVISE_OBJS_NAME = "ADV";
        private const string NODE_EVALUATION_IMAGE_OBJ_NAME = "EvaluationImage"; // 教師あり本番画像
        private const string NODE_SCORESTAR_IMAGE_OBJ_NAME = "ScoreStarImage"; //スター画像
        // Log用プレハブの名前
        private const string NODE_SENTENCE_POINT_LINE_OBJ_NAME = "SentencePointLine";
        private const string NODE_SENTENCE_ADVISE_LINE_OBJ_NAME = "SentenceADVLine";
        /// <summary>
        /// Button names compared in the click handler to decide whether the point or the advice
        /// English text is voiced.
        /// </summary>
        private const string NODE_Point_VOICE_BUTTON_OBJ_NAME = "PointVoiceIcon"; //ボイス
        private const string NODE_ADVISE_VOICE_BUTTON_OBJ_NAME = "ADVVoiceIcon";
        /// <summary>
        /// Image hidden in a player node when GetStarCount returns -1.
        /// </summary>
        private const string NODE_CHILDREN_IMAGE_OBJ_NAME = "ChildrenImage";

        /// <summary>
        /// Filled only for player records in AI talk, with the sum, the grammar score and the
        /// content score.
        /// </summary>
        private const string NODE_TOTAL_SCORE_TEXT_OBJ_NAME = "TotalScoreText";
        private const string NODE_GRAMMAR_SCORE_TEXT_OBJ_NAME = "GrammarScoreText";
        private const string NODE_CONTENT_SCORE_TEXT_OBJ_NAME = "ContentScoreText";

        /// <summary>
        /// Configures the warning text, finds the talk button controller, wires the close button
        /// and adds the layout components that stack the log nodes vertically.
        /// </summary>
        private void Start()
        {
            // The warning appears only when both conditions hold.
            if (PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.AITALK && PlayData.Instance.IsTalkFeedBack)
            {
                _WarningText.gameObject.SetActive(true);
            }
            else
            {
                _WarningText.gameObject.SetActive(false);
            }
            

            // Searching from the parent finds the controller anywhere in the sibling hierarchy,
            // including below this object.
            m_micEventCtrl = transform.parent.GetComponentInChildren<EnvisionAITalkButtonController>();

            m_envCloseButton.onClick.AddListener(LogCloseButton_OnClick);

            //  ContentのVertical Layout Groupコンポーネントを追加
            VerticalLayoutGroup VLGroup = m_ParentContent.gameObject.AddComponent<VerticalLayoutGroup>();
            // With every control and expand flag off, the layout only positions the nodes and
            // keeps their prefab sizes, leaving 48 units below the last node and 16 between nodes.
            VLGroup.childControlWidth = false;
            VLGroup.childControlHeight = false;
            VLGroup.childForceExpandWidth = false;
            VLGroup.childForceExpandHeight = false;
            VLGroup.padding.bottom = 48;
            VLGroup.spacing        = 16;

            //  ContentにContent Size Fitterコンポーネントを追加
            ContentSizeFitter CSFitter = m_ParentContent.gameObject.AddComponent<ContentSizeFitter>();
            // Preferred size on both axes makes Content grow with its nodes, so the ScrollRect can
            // scroll over the whole log.
            CSFitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
            CSFitter.verticalFit   = ContentSizeFitter.FitMode.PreferredSize;
        }

        /// <summary>
        /// ログ表示に使用するリストを設定
        /// </summary>
        /// <param name="list"></param>
        public void SetLogList(List<ScenarioDetails> list)
        {
            // The stored list is replaced with the given records, keeping their order, before the
            // nodes are built from it.
            m_talkLogList.Clear();
            m_talkLogList.AddRange(list);

            Debug.LogWarning("SetLogList : SetLogList");
            // Node creation runs as a coroutine so that PreviewLog can wait a frame before
            // scrolling.
            StartCoroutine(PreviewLog());
        }

        /// <summary>
        /// ログを表示する
        /// </summary>
        IEnumerator PreviewLog()
        {
            Debug.LogWarning("PreviewLog : CreateHistory");
            // 履歴を生成
            foreach (var details in m_talkLogList)
            {
                // Records are handled in order because CreateHistory carries isCharIcon and
                // buttomSprite from one node to the next.
                CreateHistory(details);
            }

            // Waiting one frame lets the layout group and size fitter work out the new height
            // first; a normalized position of 0 then puts the view at the bottom, on the newest
            // line.
            yield return null;

            // スクロールのY軸を一番下にする
            m_ParentContent.transform.parent.parent.GetComponent<ScrollRect>().verticalNormalizedPosition = 0;
        }

        /// <summary>
        /// Creates and fills one log node; the branch on details.Name decides which parts of the
        /// prefab stay visible, and the Text loop then assigns strings and fonts by child name.
        /// </summary>
        void CreateHistory(ScenarioDetails details)
        {
            GameObject nodeInstance;
            // True for AI talk lessons; it chooses the prefab and enables the feedback and star
            // handling below.
            bool isOrgFeedBack = PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.AITALK;

            //AI指定
            if (isOrgFeedBack)
            {
                nodeInstance = Instantiate(m_AITalkHistoryNode); // AI指定
            }
            else
            {
                nodeInstance = Instantiate(m_HistoryNode); // 通常
            }

            // SetParent keeps the world transform, so the local scale is set back to 1 so the node
            // matches the Content's scale.
            nodeInstance.transform.SetParent(m_ParentContent.transform);
            nodeInstance.transform.localScale = new Vector3(1, 1, 1);


            // isHelpSentence, isPlayer and isFeedback are set by the speaker branch and steer the
            // Text loop that follows.
            bool isHelpSentence = false;
            bool isPlayer = false;
            bool isFeedback = false; //AI指定

            // -1 means no font scenario; the font call at the end of the Text loop is skipped for
            // it.
            int font_Scenario = 0;

            switch (PlayData.Instance.PlayGameInfo.isOrgCase)
            {
                // 以下は、自己紹介、ロールプレイング、面接
                case WebApiManager.OrganizationLessonListResponse.ContentCase.INTRODUCTION:
                    font_Scenario = Font_Ctr.FNSC_INTRODUCTION;
                    break;

                case WebApiManager.OrganizationLessonListResponse.ContentCase.ROLEPLAYING:
                    font_Scenario = Font_Ctr.FNSC_ROLE_PLAYING;
                    break;

                case WebApiManager.OrganizationLessonListResponse.ContentCase.INTERVIEW:
                    font_Scenario = Font_Ctr.FNSC_INTERVIEW;
                    break;

                // 通常教材、AI教材
                default:
                    font_Scenario = -1;
                    break;
            }

            //! 発話者の把握
            if (string.IsNullOrEmpty(details.Name))
            {
                // With no speaker name both NPC and player parts are hidden and only the Monologue
                // part stays visible.
                nodeInstance.transform.Find(NODE_NPC_OBJ_NAME).gameObject.SetActive(false);
                nodeInstance.transform.Find(NODE_PLAYER_OBJ_NAME).gameObject.SetActive(false);
            }
            else if (NODE_PLAYER_OBJ_NAME.Equals(details.Name))
            {
                // プレイヤー
                // 表示設定
                isPlayer = true;
                // Resetting here lets the star image of this new player node be set once in the
                // Text loop.
                isInitialized = false;

                // A player line ends any run of bubble-joined character lines.
                if(isCharIcon)
                {
                    isCharIcon = false;
                }

                //表示設定
                // AI指定
                if (PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.AITALK)
                {
                    // The feedback block is hidden in player nodes; only the AI prefab is asked
                    // for it.
                    nodeInstance.transform.Find(NODE_FEEDBACK_OBJ_NAME).gameObject.SetActive(false);
                }

                nodeInstance.transform.Find(NODE_NPC_OBJ_NAME).gameObject.SetActive(false);
                nodeInstance.transform.Find(NODE_MONOLOGUE_OBJ_NAME).gameObject.SetActive(false);
            }
            else if (NODE_FEEDBACK_OBJ_NAME.Equals(details.Name) & isOrgFeedBack)
            {
                // フィードバック
                //AI指定 FeedBack用の色を反映
                isFeedback = true;
                
                // 表示設定
                isPlayer = false;
                // This branch needs both the name "Feedback" and AI talk; outside AI talk, a
                // record named Feedback falls through to the character branch.
                if(isCharIcon)
                {
                    isCharIcon = false;
                }

                // Feedback records hide every speaker part, so only the Feedback block shows.
                nodeInstance.transform.Find(NODE_PLAYER_OBJ_NAME).gameObject.SetActive(false);
                nodeInstance.transform.Find(NODE_NPC_OBJ_NAME).gameObject.SetActive(false);
                nodeInstance.transform.Find(NODE_MONOLOGUE_OBJ_NAME).gameObject.SetActive(false);
            }
            else
            {
                // キャラクター
                //! ログ表示設定

                // 表示設定
                isPlayer = false;
                // Character lines keep only the NPC part.
                nodeInstance.transform.Find(NODE_PLAYER_OBJ_NAME).gameObject.SetActive(false);
                nodeInstance.transform.Find(NODE_MONOLOGUE_OBJ_NAME).gameObject.SetActive(false);
                
                //AI指定
                if (PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.AITALK)
                {
                    nodeInstance.transform.Find(NODE_FEEDBACK_OBJ_NAME).gameObject.SetActive(false);
                }
                                
                // Only the first FaceImage found receives the icon.
                var images = nodeInstance.GetComponentsInChildren<Image>()
                            .Where(x => x.name.Equals(NODE_FACE_IMAGE_OBJ_NAME)).ToArray();
                //キャラクターのアイコン
                string charName = PlayData.GetCharName(details.Name);
                // Maps the display name to an icon index; for example "Geppetto" uses index 7
                // (Gett), Lindsey uses the casual icon when the player's chosen character is
                // LindseyCasual, and any unknown name falls back to Emmy's icon.
                switch (charName)
                {
                    case "Alicia":
                        images[0].sprite = m_CharIcons[(int)CharIndex.Alicia];
                        break;
                    case "Ralph":
                        images[0].sprite = m_CharIcons[(int)CharIndex.Ralph];
                        break;
                    case "Lindsey":
                        //AI指定 発話中の衣装からアイコン、プレイヤー選択の衣装をアイコン
                        if(PlayData.Instance.m_playCharacterNameEn == "LindseyCasual")
                        {
                            images[0].sprite = m_CharIcons[(int)CharIndex.LindseyCasual];
                        }
                        else
                        {
                            images[0].sprite = m_CharIcons[(int)CharIndex.Lindsey];
                        }
                        break;
                    case "Ted":
                        images[0].sprite = m_CharIcons[(int)CharIndex.Ted];
                        break;
                    case "Emmy":
                        images[0].sprite = m_CharIcons[(int)CharIndex.Emmy];
                        break;
                        case "John":
                        images[0].sprite = m_CharIcons[(int)CharIndex.John];
                        break;
                        case "Geppetto":
                        images[0].sprite = m_CharIcons[(int)CharIndex.Gett];
                        break;
                        case "Daniel":
                        images[0].sprite = m_CharIcons[(int)CharIndex.Daniel];
                        break;
                    default:
                        images[0].sprite = m_CharIcons[(int)CharIndex.Emmy];
                        break;
                }

                // A HelpSentence command switches the node to a Japanese-only display in
                // SentenceAll.
                if ("HelpSentence".Equals(details.Command))
                {
                    isHelpSentence = true;
                }
            }

            // 各テキストノードに表示する文字列を設定
            string txtTemp = "";
            // Declared outside the loop so a value keeps its last assignment until a later Text
            // branch sets it again.
            int font_val = -1;
            // GetComponentsInChildren skips inactive objects, so Text under parts hidden above is
            // never visited.
            foreach (var text in nodeInstance.GetComponentsInChildren<Text>())
            {
                if (isHelpSentence)
                {
                    // Help sentences show the speaker name and the Japanese text only.
                    if (text.transform.name.Equals(NODE_CHAR_NAME_OBJ_NAME))
                    {
                        txtTemp = PlayData.GetCharName(details.Name);
                        font_val = Font_Ctr.LOC_TALK_LOG_NAME;
                    }

                    // 英文は非活性 日本語文のみ表示を行う
                    if (text.transform.name.Equals(NODE_SENTENCE_OBJ_NAME) ||
                        text.transform.name.Equals(NODE_SENTENCE_EN_OBJ_NAME) ||
                        text.transform.name.Equals(NODE_SENTENCE_JP_OBJ_NAME) 
                        )
                    {
                        text.gameObject.SetActive(false);
                    }

                    if (text.transform.name.Equals(NODE_SENTENCE_ALL_OBJ_NAME))
                    {
                        text.gameObject.SetActive(true);
                        txtTemp = details.JapaneseText;
                        font_val = Font_Ctr.LOC_TALK_LOG_TEXT_ALL;
                    }
                }
                else
                {
                    // Feedback nodes fill the feedback, point and advice texts from matching
                    // fields; any other Text gets an empty string.
                    if (isFeedback)
                    {
                        string nodeName = text.transform.name;
                        Debug.Log("ノード名" + nodeName);
                        switch (nodeName)
                        {
                            case NODE_SENTENCE_FEEDBACK_OBJ_NAME:
                                txtTemp = details.feedBackText;
                                break;
                            case NODE_SENTENCE_POINT_EN_OBJ_NAME:
                                txtTemp = details.pointEnglishText;
                                break;
                            case NODE_SENTENCE_POINT_JP_OBJ_NAME:
                                txtTemp = details.pointJapaneseText;
                                break;
                            case NODE_SENTENCE_ADVISE_EN_OBJ_NAME:
                                txtTemp = details.adviseEnglishText;
                                break;
                            case NODE_SENTENCE_ADVISE_JP_OBJ_NAME:
                                txtTemp = details.adviseJapaneseText;
                                break;
                            default:
                                txtTemp = string.Empty;
                                break;
                        }

                        // These flags are true when the text is missing, and they drive the hiding
                        // below.
                        bool isPoint = string.IsNullOrEmpty(details.pointEnglishText);
                        bool isAdvice = string.IsNullOrEmpty(details.adviseEnglishText);
                        bool isFB = string.IsNullOrEmpty(details.feedBackText);

                        // 英文文法チェックの文字列に　_テスト_ [アンダーバーで挟まれた文を指定した色で表示] をします
                        if (nodeName == NODE_SENTENCE_ADVISE_EN_OBJ_NAME && !isAdvice || nodeName == NODE_SENTENCE_POINT_EN_OBJ_NAME && !isPoint)
                        {

                            // Because && binds before ||, recoloring happens on the advice English
                            // node when advice exists, or on the point English node when a point
                            // exists.
                            Debug.Log("指定された文字の色を変更します");
                            string input = txtTemp; // 検査対象の文字列
                            string pattern = @"_([^_]+)_"; // 正規表現パターン
                            // Each pair of underscores becomes orange bold text; for example "I
                            // _goed_ home" becomes "I <b><color=#FD8C00>goed</color></b> home".
                            txtTemp = Regex.Replace(input, pattern, match => $"<b><color=#FD8C00>{match.Groups[1].Value}</color></b>"); //置換結果
                            Debug.Log("置換結果" + txtTemp);
                        }

                        // FB文ないに文字列がない場合非表示にする
                        Transform[] children = nodeInstance.GetComponentsInChildren<Transform>(false);

                        // Runs once for every Text of the node; hiding an already hidden child
                        // changes nothing, so repeated runs give the same result.
                        foreach (var child in children)
                        {
                            
                            // The node's own transform is skipped so the whole node is never
                            // hidden.
                            if (child == nodeInstance.transform)
                                continue; // 親であるGetTextNodesは除外

                            string childName = child.name;

                            // ポイント
                            if (isPoint && childName.IndexOf(NODE_POINT_OBJS_NAME, System.StringComparison.OrdinalIgnoreCase) >= 0)
                            {
                                child.gameObject.SetActive(false);
                                Debug.Log("非表示 ：" + childName);
                            }
                            // アドバイス
                            if (isAdvice && childName.IndexOf(NODE_ADVISE_OBJS_NAME, System.StringComparison.OrdinalIgnoreCase) >= 0)
                            {
                                child.gameObject.SetActive(false);
                                Debug.Log("非表示：" + childName);
                            }

                            // FB文
                            if (isFB && childName.IndexOf(NODE_SENTENCE_FEEDBACK_OBJ_NAME, System.StringComparison.OrdinalIgnoreCase) >= 0)
                            {
                                child.gameObject.SetActive(false);
                            }

                            // A missing feedback text hides every child whose name contains "FB",
                            // which includes SentenceFB.
                            if (isFB && childName.IndexOf("FB", System.StringComparison.OrdinalIgnoreCase) >= 0)
                            {
                                child.gameObject.SetActive(false);
                            }
                            // 全部

                            if (isPoint & isAdvice & isFB && childName.IndexOf(NODE_FEEDBACK_OBJ_NAME, System.StringComparison.OrdinalIgnoreCase) >= 0)
                            {
                                child.gameObject.SetActive(false);
                            }
                               
                        }
                    }

                    else
                    {
                        // Normal character and player lines fill the name and the sentence texts.
                        if (text.transform.name.Equals(NODE_CHAR_NAME_OBJ_NAME))
                        {
                            txtTemp = PlayData.GetCharName(details.Name);
                            font_val = Font_Ctr.LOC_TALK_LOG_NAME;
                        }

                        if (text.transform.name.Equals(NODE_SENTENCE_OBJ_NAME)) // ログ
                        {
                            // Sentence shows the English text, or the Japanese text when the
                            // English is empty.
                            txtTemp = !string.IsNullOrEmpty(details.EnglishText) ? details.EnglishText : details.JapaneseText;
                            font_val = Font_Ctr.LOC_TALK_LOG_MONOLOGUE_TEXT;
                        }

                        //SUS結果の星を表示
                        if (isOrgFeedBack && isPlayer) // ログ
                        {
                            if (!isInitialized)
                            {
                                // For example, grammar 3 plus content 4 gives a total of 7, which
                                // maps to index 3.
                                int starindex = GetStarCount(details.grammarScore, details.contentScore);

                                // An NG word with talk feedback on forces the lowest star image,
                                // index 0.
                                if (details.isNGWord && PlayData.Instance.IsTalkFeedBack)
                                {
                                    starindex = 0;
                                }


                                Debug.Log("星の数" + starindex);
                                // -1 comes from a total of zero or less; the ChildrenImage is then
                                // hidden rather than given a sprite.
                                if (starindex <= -1)
                                {
                                    Debug.Log("無いので非表示");
                                    var evaluationImage = nodeInstance.transform
                                                    .GetComponentsInChildren<Image>(false)
                                                    .FirstOrDefault(x => x.gameObject.name == NODE_CHILDREN_IMAGE_OBJ_NAME);
                                    if (evaluationImage != null)
                                    {
                                        evaluationImage.gameObject.SetActive(false);
                                    }
                                    else
                                    {

                                        Debug.Log("画像がありません");
                                    }

                                }
                                else
                                {
                                    SetChildImageSprite(nodeInstance.transform, NODE_EVALUATION_IMAGE_OBJ_NAME, _evaluationImage, starindex);
                                }
                                isInitialized = true;
                            }

                            // Any other Text name sets txtTemp to null, so that Text keeps its
                            // prefab text unless a check below assigns it; the CharName and
                            // Sentence values set above are dropped here for player nodes.
                            switch (text.transform.name)
                            {
                                case NODE_TOTAL_SCORE_TEXT_OBJ_NAME:
                                    // Total text is the plain sum, for example grammar 3 plus
                                    // content 4 shows "7".
                                    txtTemp = (details.grammarScore + details.contentScore).ToString();
                                    break;
                                case NODE_GRAMMAR_SCORE_TEXT_OBJ_NAME:
                                    txtTemp = details.grammarScore.ToString();
                                    break;
                                case NODE_CONTENT_SCORE_TEXT_OBJ_NAME:
                                    txtTemp = details.contentScore.ToString();
                                    break;
                                default:
                                    txtTemp = null;
                                    break;
                            }
                        }
                        // The English line uses a player font or a character font depending on the
                        // speaker.
                        if (text.transform.name.Equals(NODE_SENTENCE_EN_OBJ_NAME)) // 発話文（英語）
                        {
                            txtTemp = details.EnglishText;
                            if (isPlayer)
                            {
                                font_val = Font_Ctr.LOC_TALK_LOG_PLAYER_TEXT_EN;
                            }
                            else
                            {
                                font_val = Font_Ctr.LOC_TALK_LOG_TEXT_EN;
                            }

                            // Lines that follow a Japanese-less character line are narrowed to a
                            // width of 580.
                            if (PlayData.Instance.IsEnvisionFlag && isCharIcon)
                            {
                                var sizeDelta = text.gameObject.GetComponent<RectTransform>().sizeDelta;
                                sizeDelta.x = 580;
                                text.gameObject.GetComponent<RectTransform>().sizeDelta = sizeDelta;
                            }
                        }
                        if (text.transform.name.Equals(NODE_SENTENCE_JP_OBJ_NAME)) // 発話文（日本語）
                        {
                            txtTemp = details.JapaneseText;
                            if (isPlayer)
                            {
                                font_val = Font_Ctr.LOC_TALK_LOG_PLAYER_TEXT_JP;
                            }
                            else
                            {
                                font_val = Font_Ctr.LOC_TALK_LOG_TEXT_JP;
                            }

                            // In Envision mode an empty Japanese line is hidden and, outside AI
                            // talk, starts or continues a run of joined bubbles.
                            if (PlayData.Instance.IsEnvisionFlag)
                            {
                                if (txtTemp == "")
                                {
                                    text.gameObject.SetActive(false);

                                    // AI指定

                                    if (!isOrgFeedBack)
                                    {
                                        // Only active buttons are searched, so an already hidden
                                        // icon is not found.
                                        var voiceIcon = nodeInstance.GetComponentsInChildren<Button>()
                                               .FirstOrDefault(x => x.name == NODE_BUTTON_VOICE_OBJ_NAME); // VoiceIcon

                                        if (voiceIcon != null)
                                        {
                                            voiceIcon.gameObject.SetActive(false);

                                            // The bubble pieces are widened to 656 and tinted to
                                            // fill the space freed by the hidden voice icon.
                                            foreach (var item in nodeInstance.GetComponentsInChildren<Image>())
                                            {
                                                if (item.gameObject.name == "top" || item.gameObject.name == "center" || item.gameObject.name == "buttom")
                                                {
                                                    var sizeDelta = item.gameObject.GetComponent<RectTransform>().sizeDelta;
                                                    sizeDelta.x = 656;
                                                    item.gameObject.GetComponent<RectTransform>().sizeDelta = sizeDelta;
                                                    item.color = _charSentenceColor;

                                                    // The first line of a run supplies the bottom
                                                    // sprite.
                                                    if (item.gameObject.name == "buttom" && !isCharIcon)
                                                    {
                                                        buttomSprite = item.sprite;
                                                    }

                                                    // Later lines in the run put that sprite on their
                                                    // top piece and change the top piece's rotation
                                                    // value.
                                                    if (item.gameObject.name == "top" && isCharIcon)
                                                    {
                                                        item.sprite = buttomSprite;

                                                        var rotation = item.gameObject.GetComponent<RectTransform>().transform.rotation;
                                                        rotation.x = 180;
                                                        item.gameObject.GetComponent<RectTransform>().transform.rotation = rotation;
                                                    }
                                                }
                                            }
                                        }

                                        // Lines after the first in a run hide their face icon.
                                        if (isCharIcon)
                                        {
                                            nodeInstance.GetComponentsInChildren<Image>()
                                            .Where(x => x.name.Equals(NODE_FACE_IMAGE_OBJ_NAME)).ToArray()[0].gameObject.SetActive(false);
                                            // キャラクターアイコン
                                        }
                                        // Marks that the next character line continues the run.
                                        isCharIcon = true; // AI指定
                                    }

                                }
                                else
                                {
                                    // Japanese text present ends the run.
                                    isCharIcon = false; // AI指定

                                }
                            }
                        }
                        // SentenceAll is used only for help sentences, so it is hidden here.
                        if (text.transform.name.Equals(NODE_SENTENCE_ALL_OBJ_NAME)) // ログ
                        {
                            text.gameObject.SetActive(false);
                        }
                    }
                }


                // Null means leave this Text unchanged.
                if (txtTemp != null)
                {
                    text.text = txtTemp;

                    // Fonts are set only when the lesson case has a font scenario, the Text has a
                    // font id and the Envision flag is off.
                    if (font_Scenario != -1 && font_val != -1 && !PlayData.Instance.IsEnvisionFlag)
                    {
                        //フォント制御
                        Font_Ctr.Instance.SetFontParam(text, font_Scenario, font_val, Font_Ctr.FontType.AUTO);
                    }
                }
            }

            // Voice buttons get listeners only in Envision mode.
            if (PlayData.Instance.IsEnvisionFlag)
            {
                //ボタンにイベントを設定
                Button[] buttons = nodeInstance.GetComponentsInChildren<Button>();
                // Only active buttons are returned, so icons hidden earlier get no listener.
                foreach (var button in buttons)
                {
                    Debug.Log("ボタンのなまえ:" + button.name);

                    if (button != null)
                    {
                        if (NODE_PLAYER_OBJ_NAME.Equals(details.Name))//発話
                        {
                            //認識結果が空の場合
                            if (string.IsNullOrEmpty(details.convertingString) || details.isNGWord)
                            {
                                Debug.Log("ボタンを非表示にします");
                                button.gameObject.SetActive(false);
                                return;
                            }
                        }

                        // The lambda captures details and button, and reads the lesson case again
                        // when clicked.
                        button.onClick.AddListener(() =>
                        {
                            // AI指定
                            if (PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.AITALK)
                            {
                                if (NODE_FEEDBACK_OBJ_NAME.Equals(details.Name))
                                {
                                    // Feedback buttons voice the point or the advice English text,
                                    // depending on the button's name.
                                    if (NODE_Point_VOICE_BUTTON_OBJ_NAME.Equals(button.name))
                                    {
                                        StartCoroutine(ExamplePlayButton_OnClick(details.Name, details.pointEnglishText, details.VoiceFile, true));
                                    }
                                    else if (NODE_ADVISE_VOICE_BUTTON_OBJ_NAME.Equals(button.name))
                                    {
                                        StartCoroutine(ExamplePlayButton_OnClick(details.Name, details.adviseEnglishText, details.VoiceFile, true));
                                    }

                                    return;
                                }
                                else
                                {
                                    // Other AI talk records pass the English text and the player's
                                    // recording data.
                                    StartCoroutine(ExamplePlayButton_OnClick(details.Name, details.EnglishText, details.VoiceFile, true, details.convertingString));
                                    return;
                                }
                            }
                            else
                            {
                                // Outside AI talk the record's VoiceText is voiced.
                                StartCoroutine(ExamplePlayButton_OnClick(details.Name, details.VoiceText, details.VoiceFile, true, details.convertingString));
                            }

                        });
                    }
                }
            }
        }

        /// <summary>
        /// ログ画面を閉じる
        /// </summary>
        public void LogCloseButton_OnClick()
        {
            // The click sound plays only outside Envision mode.
            if (!PlayData.Instance.IsEnvisionFlag)
            {
                SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);
            }

            // The AudioSource on this object is the one log playback uses, so any voice still
            // playing stops before the object goes away.
            var VoiceSource = this.GetComponent<AudioSource>();
            if (VoiceSource.isPlaying)
            {
                VoiceSource.Stop();
            }

            // The recorded speech is cleared before the log object is destroyed.
            Debug.Log("音素ファイルを削除しました");
            // 発した言葉は保存しない
            JuliusManager.Instance.GetResult().ClearWaveFile();
            Destroy(this.gameObject);
        }

        /// <summary>
        /// ログ画面に表示されているボタンの音声データを再生
        /// </summary>
        IEnumerator ExamplePlayButton_OnClick(string charName, string text, string voiceFile, bool isLog = false,  string convertingString = "")
        {
            // Plays the voice for one log line; every caller in this class passes isLog as true,
            // which uses this object's AudioSource and skips the click while a sound is playing.
            Debug.LogWarning("キャラクター名 : " + charName);
            Debug.LogWarning("発話内容 : " + text);

            // The talk button is disabled while a voice plays.
            if (m_micEventCtrl != null)
            {
                m_micEventCtrl.TalkButtonActive(false);
            }


            bool result = false;
            if (isLog)
            {

                // プレイヤーボイス再生
                var voiceSource =  GetComponent<AudioSource>();
                    
                

                if (voiceSource != null)
                {
                    // A click during playback is ignored.
                    if (voiceSource.isPlaying)
                    {
                        yield break;
                    }
                }

                //! 発言者で判断　プレイヤー
                if (NODE_PLAYER_OBJ_NAME.Equals(charName))
                {
                    Debug.Log("キャラの名前はプレイヤーです");
                    
                    // ログはボイス音量で再生する
                    GetComponent<AudioSource>().volume = PlayData.Instance.VolumeVoice;
                    
                    // The player's recording arrives as a Base64 string and is written to a wave
                    // file first, because StartLoadRecordingFile reads the recording file path
                    // from the recognition result.
                    JuliusResult.GetInstance().ConvertBase64ToWav(convertingString);

                    yield return StartLoadRecordingFile();    // ファイル読込
                    // A further 0.2 second wait follows the load.
                    yield return new WaitForSeconds(0.2f);  // 読込待ち

                    // The clip stays null when loading failed, and nothing is played.
                    if (m_recordingAudioClip == null) { yield break; }
                    voiceSource.PlayOneShot(m_recordingAudioClip, 1.0f);
                    // Waiting for the clip's length keeps the coroutine running until playback
                    // ends.
                    yield return new WaitForSeconds(m_recordingAudioClip.length);
                    
                }
                // フィードバックはプレイヤーボイス
                else if (NODE_FEEDBACK_OBJ_NAME.Equals(charName))
                {
                    // Underscore markers are removed before speech, so "_goed_" is spoken as
                    // "goed".
                    string keywordText = text.Replace("_", "");
                    yield return VoiceManager.PlayVoice(PlayData.Instance.GetSampleVoiceActor(), keywordText, voiceSource, (res) => result = res);
                }
                // キャラクター
                else
                {
                    // Character voices are looked up by game id, voice file and scenario type.
                    yield return VoiceManager.PlayVoice(PlayData.Instance.PlayGameId.ToString(), voiceFile, GetScenarioType(), charName, text, voiceSource, (res) => result = res);
                }
                voiceSource = null;
            }
            else
            {
                
                // With isLog false, the voice would play on the character model's own AudioSource.
                var modelVoiceSource = ModelManager.GetAudioSource(charName);

                // 声を再生して応答を待つ
                yield return VoiceManager.PlayVoice(PlayData.Instance.PlayGameId.ToString(), voiceFile, GetScenarioType(), charName, text, modelVoiceSource, (res) => result = res);
            }
        }

        /// <summary>
        /// Maps the selected PlayData category to the DataManager scenario type used for voice
        /// lookup.
        /// </summary>
        internal static DataManager.ScenarioType GetScenarioType()
        {
            // 以下 ダウンロードマネージャーのデータ型に合わせて、ローカルデータの参照先(PlayData.Category型からDataManager.ScenarioType)を指定

            switch (PlayData.Instance.SelectedCategory)
            {
                // Any unlisted category is treated as Quest.
                default:
                case PlayData.Category.Quest:
                    return DataManager.ScenarioType.Quest;
                case PlayData.Category.Story:
                    return DataManager.ScenarioType.Story;
                case PlayData.Category.Training:
                    // Training splits into RolePlay or Training by the selected training type.
                    if (PlayData.Instance.SelectedTrainingType == PlayData.TrainingType.RolePlay)
                    {
                        return DataManager.ScenarioType.RolePlay;
                    }
                    return DataManager.ScenarioType.Training;
                case PlayData.Category.Special:
                    return DataManager.ScenarioType.Special;
            }
        }
        
        //! 録音ファイルの取得
        private AudioClip m_recordingAudioClip;

        /// <summary>
        /// Loads the recorded wave file into m_recordingAudioClip; the earlier clip is destroyed
        /// first, and the field stays null if the request or decoding fails.
        /// </summary>
        IEnumerator StartLoadRecordingFile()
        {
            if (m_recordingAudioClip != null) Destroy(m_recordingAudioClip);
            m_recordingAudioClip = null;

            string recordingFile = JuliusManager.Instance.GetResult().GetRecordingFilePath();
             
            // ファイルパスを変換（例：StreamingInstantPlayback/Donuts.wav）
            string recordingFileUri = $"file://{recordingFile}";

            // wavファイルをWebリクエストで取得
            Debug.Log($"リクエスト送信中: {recordingFileUri}");
            using (var www = UnityWebRequestMultimedia.GetAudioClip(recordingFileUri, AudioType.WAV))
            {
                yield return www.SendWebRequest();

                // もし、取得に失敗した場合
                if (www.error != null)
                {
                    Debug.LogError($"ファイルの取得に失敗しました: {www.error}");
                    yield break;
                }

                // AudioClip を取得
                m_recordingAudioClip = DownloadHandlerAudioClip.GetContent(www);

                // もし、null の場合
                if (m_recordingAudioClip == null)
                {
                    Debug.LogError($"AudioClipが null です。正しく取得できませんでした");
                    yield break;
                }

                // 取得成功
                Debug.Log($"ファイルの取得に成功しました: {m_recordingAudioClip.ToString()}");
            }
        }
        
        /// <summary>
        /// Maps the total score to a star image index in steps of two: 0 or less gives -1 (no
        /// image), 1–2 gives 0, 3–4 gives 1, 5–6 gives 2, 7–8 gives 3, and 9 or more gives 4.
        /// </summary>
        int GetStarCount(int grammarScore, int contentScore)
        {
            int total = grammarScore + contentScore;

            Debug.Log("合計得点"+total.ToString());
            if (total <= 0) return -1; 
            if (total >= 1 && total <= 2) return  0; // 1つ星
            if (total >= 3 && total <= 4) return  1; // 2つ星
            if (total >= 5 && total <= 6) return  2; // 3つ星
            if (total >= 7 && total <= 8) return  3; // 4つ星
            return 4; // 5つ星
        }

        /// <summary>
        /// Sets a sprite on the first active Image with the given name; a missing object or an
        /// index outside the sprite list is logged and left unchanged.
        /// </summary>
        void SetChildImageSprite(Transform parent, string childName, List<Sprite> sprites, int index)
        {
               // アクティブなオブジェクトのみ対象
            var evaluationImage = parent.GetComponentsInChildren<Image>(false)
                                        .FirstOrDefault(x => x.gameObject.name == childName);

            if (evaluationImage == null)
            {
                Debug.LogWarning("オブジェクトが見つかりません: " + childName);
                return;
            }
            if (index < 0 || index >= sprites.Count)
            {
                Debug.LogWarning($"インデックス範囲外です: {index}");
                return;
            }

                // SetNativeSize resizes the image to the sprite's pixel size, so the sprites can
                // differ in size.
                evaluationImage.sprite = sprites[index];
                evaluationImage.SetNativeSize();
        }
    }
}
