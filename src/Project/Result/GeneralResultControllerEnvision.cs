/*
 * Drives the result screen shown after a lesson ends. Start reads the shared PlayData singleton
 * and picks the first page (Talk, Grammar, Vocabulary or Result) from the played content case. It
 * then fills the medal, evaluation text, achievement rate and AI-talk score labels and wires the
 * navigation buttons. Most shown values are written twice: once to the static result widgets and
 * once to their "anim" twins used by the result animation. ChangePage moves from a review page to
 * the Result page. NextLesson, Retry, RecommendationLesson and ChangeTopScene leave the scene
 * through SceneChanger, and several of them first let CheckContents rewrite the current item id.
 */
using Project.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Project.Result
{
    /// <summary>控制 General 產品結果頁 Evision 介面</summary>
    public class GeneralResultControllerEnvision : MonoBehaviour
    {
        /// <summary>
        /// Indexed by PageType cast to int, so the inspector order must follow the enum order Talk,
        /// Grammar, Vocabulary, Result; Start activates only the entry matching _nowPageType.
        /// </summary>
        [SerializeField] private GameObject[] _pageObjs;
        /// <summary>
        /// Played by ChangePage when the Result page opens; ChangePage waits until it stops playing
        /// before it re-enables the buttons and hides _clearFillter.
        /// </summary>
        [SerializeField] private Animation _animation = null;
        [SerializeField] private Text _title = null;
        [SerializeField] private Button _closeBtn = null;
        [SerializeField] private Button _nextBtn = null;
        [SerializeField] private Button _nextLessonBtn = null;
        [SerializeField] private Button _lessonListBtn = null;
        [SerializeField] private Button _retryBtn = null;
        [SerializeField] private Image _panel = null;
        [SerializeField] private Image _panel2 = null;
        /// <summary>
        /// This pair and each following _x/_animX pair are set together with the same value, so the
        /// static layout and the animated copy show the same result.
        /// </summary>
        [SerializeField] private Image _medal = null;
        [SerializeField] private Image _animMedal = null;
        [SerializeField] private Text _achievementRate = null;
        [SerializeField] private Text _animAchievementRate = null;
        [SerializeField] private Image _evaluation = null;
        [SerializeField] private Image _animEvaluation = null;
        [SerializeField] private Text _evaluationText = null;
        [SerializeField] private Text _animEvaluationText = null;
        [SerializeField] private Text _answerText = null;
        [SerializeField] private Text _animAnswerText = null;
        [SerializeField] private Text _answerTotalText = null;
        [SerializeField] private Text _animAnswerTotalText = null;
        /// <summary>
        /// Shifted 18 units right by SetAnswerRate when the question total has two or more digits,
        /// as does its animated twin below.
        /// </summary>
        [SerializeField] private RectTransform _answerAfterTextRect;
        [SerializeField] private RectTransform _animAnswerAfterTextRect;
        [SerializeField] private GameObject _evaluationConentBG;
        /// <summary>
        /// Shown only for the role-play, practice and variation cases; Start hides every entry for
        /// the other cases.
        /// </summary>
        [SerializeField] private TalkEvaluationContent[] _talkEvaluationContents;
        [SerializeField] private Transform _recommendationRoot;
        [SerializeField] private RecommendationContent _recommendationContent;
        [SerializeField] private Text _recommendationText;
        /// <summary>
        /// Hidden once the result animation in ChangePage has finished.
        /// </summary>
        [SerializeField] private Image _clearFillter;
        /// <summary>
        /// Indexed by IconType cast to int, so the sprite order must follow Grammar, Vocabulary,
        /// Practice, Variation, AITalk.
        /// </summary>
        [SerializeField] private Sprite[] _iconSprites;
        /// <summary>
        /// SetEvaluation indexes this directly with 0 to 5, so it needs at least six sprites; 4
        /// goes with the gold text, 2 silver, 1 bronze, 0 and 3 with the lower texts, 5 with the
        /// AI-talk "none" text.
        /// </summary>
        [SerializeField] private Sprite[] _evaluationSprites;
        /// <summary>
        /// Indexed by MedalType cast to int: None, Bronze, Silver, Gold.
        /// </summary>
        [SerializeField] private Sprite[] _medalSprites;
        [SerializeField] private GameObject _completeObj;
        [SerializeField] private GameObject _animCompleteObj;

        // AI英会話用
        [SerializeField] private GameObject[] _etcGroups;
        /// <summary>
        /// Start reads indices 0 and 1 of this array and of _etcGroups; the AI-talk feedback view
        /// shows these two and hides the two _etcGroups entries.
        /// </summary>
        [SerializeField] private GameObject[] _aiTalkGroups;
        [SerializeField] private Text[] _aiTalkScores;
        [SerializeField] private Text[] _aiTalkMaxScores;
        [SerializeField] private Text[] _aiTalkCounts;
        [SerializeField] private Text[] _aiTalkMaxCounts;
        [SerializeField] private Text[] _aiTalkContentScores;
        [SerializeField] private Text[] _aiTalkContentMaxScores;
        [SerializeField] private Text[] _aiTalkGrammarScores;
        [SerializeField] private Text[] _aiTalkGrammarMaxScores;
        [SerializeField] private Image[] _aiTalkMedals;
        /// <summary>
        /// Indexed by the medalType worked out in Start from request.medal, which takes the values
        /// 0 to 4, so at least five sprites are needed.
        /// </summary>
        [SerializeField] private Sprite[] _aiTalkMedalSprites;

        /// <summary>
        /// Cached from PlayData in Start; SetEvaluation reads its medal (grammar and vocabulary) or
        /// talkEval (other cases).
        /// </summary>
        private Common.StudyEnd _studyEnd;
        /// <summary>
        /// Set from the content case in Start and switched to Result by ChangePage; the button
        /// handlers decide what to do from it.
        /// </summary>
        private PageType _nowPageType = PageType.Result;

        private List<RecommendationContent> _recommendationContentList = new List<RecommendationContent>();
        /// <summary>
        /// Each entry becomes one recommendation row in CallAPI; the row container is shown only
        /// when this list has entries.
        /// </summary>
        private List<WebApiManager.OrganizationLessonListResponse.ContentList> _recommendationList = new List<WebApiManager.OrganizationLessonListResponse.ContentList>();
        private readonly Vector3 _medalCenterPos = new Vector3(-72, 82);
        private readonly Vector3 _medalTalkPos = new Vector3(176, -32);
        private readonly Vector3 _medalContentPos = new Vector3(176, -96);
        /// <summary>
        /// Anchored positions given to the recommendation text and rows in Start for the role-play,
        /// practice and variation cases.
        /// </summary>
        private readonly Vector3 _recommendTextPos = new Vector3(32, -1012);
        private readonly Vector3 _recommendContentPos = new Vector3(0, -1028);
        private EnvisionAITalkMainController m_aiController;
		/// <summary>
		/// Set once in Start; after ChangePage it shows the lesson-list button when true and the
		/// next-lesson button when false.
		/// </summary>
		private bool _isLastContents; // 最終課題かどうか

		/// <summary>
		/// Holds 1 for gold, 2 silver, 3 bronze, 4 none and 0 for any other medal code from the
		/// AI-talk request; SetEvaluation reads it only for AI talk with feedback.
		/// </summary>
		private int _aiTalkEval;

        /// <summary>
        /// The numeric values double as indices into _pageObjs, so members must not be reordered
        /// without reordering that array.
        /// </summary>
        private enum PageType
        {
            Talk,
            Grammar,
            Vocabulary,
            Result
        }

        // Result
        private enum TalkEvaluation
        {
            Pronunciation,
            Impression,
            Fluent
        }

        /// <summary>
        /// Used as sprite indices, ascending from None to Gold, which is the reverse of the medal
        /// codes 1 (gold) to 4 (none) read from StudyEnd.
        /// </summary>
        private enum MedalType
        {
            None,
            Bronze,
            Silver,
            Gold
        }

        /// <summary>
        /// Its values index _iconSprites; GetIcon maps content cases onto it.
        /// </summary>
        private enum IconType
        {
            Grammar,
            Vocabulary,
            Practice,
            Variation,
            AITalk,
        }

        /// <summary>
        /// The steps run in a fixed order: PlayData is cached and the last-content check made, then
        /// pages and layout are chosen, AI-talk labels filled and _aiTalkEval set, SetEvaluation
        /// run (it reads _aiTalkEval), SetAnswerRate run (it overwrites the rate SetEvaluation
        /// left), and finally buttons wired and CallAPI started.
        /// </summary>
        void Start()
        {
            // Input.multiTouchEnabled is a global Unity setting, so this stays off after the scene
            // changes.
            Input.multiTouchEnabled = false;

            // SetEvaluation reads this cache, so it must be assigned before SetEvaluation runs
            // further down.
            _studyEnd = PlayData.Instance.StudyEnd;

			//最終課題かどうか調べる
			_isLastContents = IsNextOrListButton();

            // しゃべり音声用
            this.gameObject.AddComponent<AudioSource>();

            // For the three scenario cases the scenario of the played game id is loaded here; the
            // manager instance is a local and is not kept by this class.
            if (PlayData.Instance.PlayGameInfo.isOrgCase == Common.WebApiManager.OrganizationLessonListResponse.ContentCase.ROLEPLAYING ||
                PlayData.Instance.PlayGameInfo.isOrgCase == Common.WebApiManager.OrganizationLessonListResponse.ContentCase.PRACTICE ||
                PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.VARIATION)
            {
                EnvisionScenarioManager scenarioManager = new EnvisionScenarioManager();
                scenarioManager.LoadScenario(PlayData.Instance.PlayGameId.ToString());
            }

            // Chooses the header text per case; only AI talk depends on IsTalkFeedBack, and every
            // unlisted case gets the default header.
            _title.text = PlayData.Instance.PlayGameInfo.isOrgCase switch
            {
                Common.WebApiManager.OrganizationLessonListResponse.ContentCase.AITALK => PlayData.Instance.IsTalkFeedBack ? "アドバイス" : "振り返り",
                Common.WebApiManager.OrganizationLessonListResponse.ContentCase.SENTENCESCRAMBLE => "結果",
                Common.WebApiManager.OrganizationLessonListResponse.ContentCase.LIGHTNING => "結果",
                Common.WebApiManager.OrganizationLessonListResponse.ContentCase.ROLEPLAYING => "振り返り",
                Common.WebApiManager.OrganizationLessonListResponse.ContentCase.PRACTICE => "振り返り",
                Common.WebApiManager.OrganizationLessonListResponse.ContentCase.VARIATION => "振り返り",
                _ => "結果",
            };
            // AI talk and the scenario cases open on the Talk review page, grammar on Grammar,
            // vocabulary on Vocabulary; any other case, READING for example, opens straight on the
            // Result page.
            _nowPageType = PlayData.Instance.PlayGameInfo.isOrgCase switch
            {
                Common.WebApiManager.OrganizationLessonListResponse.ContentCase.AITALK => PageType.Talk,
                Common.WebApiManager.OrganizationLessonListResponse.ContentCase.SENTENCESCRAMBLE => PageType.Grammar,
                Common.WebApiManager.OrganizationLessonListResponse.ContentCase.LIGHTNING => PageType.Vocabulary,
                Common.WebApiManager.OrganizationLessonListResponse.ContentCase.ROLEPLAYING => PageType.Talk,
                Common.WebApiManager.OrganizationLessonListResponse.ContentCase.PRACTICE => PageType.Talk,
                Common.WebApiManager.OrganizationLessonListResponse.ContentCase.VARIATION => PageType.Talk,
                _ => PageType.Result
            };

            // With _nowPageType Grammar (1), only _pageObjs[1] is active and the other pages are
            // hidden.
            for (var i = 0; i < _pageObjs.Length; i++)
            {
                _pageObjs[i].SetActive(_nowPageType == (PageType)i);
            }

            // 会話振り返りにログの設定を行う
            if (_nowPageType == PageType.Talk)
			{
                // The log view is searched among the Talk page's children; if none is found the
                // talk log is simply not passed on.
                var logControl = _pageObjs[(int)PageType.Talk].gameObject.GetComponentInChildren<EnvisionLogControl>();
                if (logControl)
				{
                    logControl.SetLogList(PlayData.Instance.m_talkLogList);
                }
			}

            // The same three cases that load a scenario above; they decide the evaluation contents
            // and the recommendation layout.
            bool isScenario = PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.ROLEPLAYING ||
                PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.PRACTICE ||
                PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.VARIATION;

            for (var i = 0; i < _talkEvaluationContents.Length; i++)
            {
                _talkEvaluationContents[i].gameObject.SetActive(isScenario);
            }

            // Scenario cases move the recommendation text to (32, -1012) and the rows to (0,
            // -1028); the other cases hide the evaluation background and remove the top padding of
            // the layout group so the recommendation area moves up.
            if (isScenario)
            {
                ((RectTransform)_recommendationText.transform).anchoredPosition = _recommendTextPos;
                ((RectTransform)_recommendationRoot.gameObject.transform).anchoredPosition = _recommendContentPos;
            }
            else
            {
                _evaluationConentBG.SetActive(false);
                // Assumes the parent of _recommendationRoot carries a VerticalLayoutGroup;
                // GetComponent returns null otherwise and the padding access throws.
                _recommendationRoot.transform.parent.gameObject.GetComponent<VerticalLayoutGroup>().padding.top = 0;
            }

            // True only for AI talk; the scenario cases count as not talk for the medal and group
            // logic below.
            var isTalk = PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.AITALK;

            // 会話は決め打ち
            _medal.sprite = isTalk ? _medalSprites[(int)MedalType.Gold] : _medalSprites[(int)MedalType.Gold];
            // Both medal images start as Gold for every case; SetEvaluation replaces them except
            // in its AI-talk feedback branch and for grammar or vocabulary medal codes outside 1
            // to 4.
            _animMedal.sprite = isTalk ? _medalSprites[(int)MedalType.Gold] : _medalSprites[(int)MedalType.Gold];
            // AI talk starts at 100 and the other cases empty; SetEvaluation or SetAnswerRate
            // usually writes the real value afterwards.
            _achievementRate.text = isTalk ? "100" : "";
            _animAchievementRate.text = isTalk ? "100" : "";

            // AI英会話判定
            _etcGroups[0].SetActive(!isTalk);
            // The general result groups and the AI-talk score groups exclude each other; the
            // non-feedback branch below swaps them back.
            _etcGroups[1].SetActive(!isTalk);
            _aiTalkGroups[0].SetActive(isTalk);
            _aiTalkGroups[1].SetActive(isTalk);
            if (isTalk)
            {
                // The feedback view fills every AI-talk label from the game-end request plus the
                // content and grammar scores held in PlayData.
                if (PlayData.Instance.IsTalkFeedBack == true)
                {
                    var request = PlayData.Instance.AiTalkGameEndApiRequest;
                    // Only logged: for example 3 speeches out of a maximum of 4 gives 3 / 4 * 100
                    // = 75; float division gives no exception when maxSpeech is 0.
                    var speechRatio = (float)request.speechCount / (float)request.maxSpeech * 100.0f;
                    // Content score plus grammar score, shown against a maximum of 10 points per
                    // speech.
                    var totalScore = PlayData.Instance.AITalk_SC_Score + PlayData.Instance.AITalk_SG_Score;
                    var scoreRatio = request.totalScore;
                    Debug.LogWarning($"totalScore:{totalScore} {request.speechCount} {PlayData.Instance.AITalk_SC_Score} {PlayData.Instance.AITalk_SG_Score}");
                    var medalType = 0;

                    _aiTalkEval = 0;

                    // Server medal code 1 gives sprite 3 and evaluation 1, 2 gives 2 and 2, 3
                    // gives 1 and 3, 5 gives 4 and 4; any other code, 4 included, leaves both at
                    // 0, so the first medal sprite and the default evaluation text are used.
                    switch (request.medal)
                    {
                        case 1:
                            medalType = 3;  //g
                            _aiTalkEval = 1;
                            break;
                        case 2:
                            medalType = 2;  //s
                            _aiTalkEval = 2;
                            break;
                        case 3:
                            medalType = 1;  //b
                            _aiTalkEval = 3;
                            break;
                        case 5:
                            medalType = 4;  //none
                            _aiTalkEval = 4;
                            break;
                    }

                    Debug.Log("回数割合" + speechRatio.ToString());

                    // With no speech at all, every score label is blank and every maximum label
                    // shows a placeholder instead of a number.
                    var flag = request.speechCount > 0 ? true : false;

                    for (var i = 0; i < _aiTalkCounts.Length; i++)
                    {
                        _aiTalkCounts[i].text = request.speechCount.ToString();
                    }

                    for (var i = 0; i < _aiTalkMaxCounts.Length; i++)
                    {
                        _aiTalkMaxCounts[i].text = "/" + request.maxSpeech.ToString() + "回";
                    }

                    for (var i = 0; i < _aiTalkContentScores.Length; i++)
                    {
                        _aiTalkContentScores[i].text = flag ? PlayData.Instance.AITalk_SC_Score.ToString() : "";
                    }

                    for (var i = 0; i < _aiTalkContentMaxScores.Length; i++)
                    {
                        // Content is scored up to 5 points per speech: 4 speeches give a maximum
                        // of "/20".
                        _aiTalkContentMaxScores[i].text = flag ? $"/{(request.speechCount * 5)}点" : "-/-点";
                    }

                    for (var i = 0; i < _aiTalkGrammarScores.Length; i++)
                    {
                        _aiTalkGrammarScores[i].text = flag ? PlayData.Instance.AITalk_SG_Score.ToString() : "";
                    }

                    for (var i = 0; i < _aiTalkGrammarMaxScores.Length; i++)
                    {
                        _aiTalkGrammarMaxScores[i].text = flag ? $"/{(request.speechCount * 5)}点" : "-/-点";
                    }

                    for (var i = 0; i < _aiTalkScores.Length; i++)
                    {
                        _aiTalkScores[i].text = flag ? totalScore.ToString() : "";
                    }

                    for (var i = 0; i < _aiTalkMaxScores.Length; i++)
                    {
                        // The overall maximum is 10 per speech, the sum of the 5-point content and
                        // grammar maxima: 4 speeches give "/40".
                        _aiTalkMaxScores[i].text = flag ? $"/{(request.speechCount * 10)}点" : "-/-点";
                    }

                    for (var i = 0; i < _aiTalkMedals.Length; i++)
                    {
                        // Every AI-talk medal image gets the same sprite chosen from
                        // request.medal.
                        _aiTalkMedals[i].sprite = _aiTalkMedalSprites[medalType];
                    }

                    Debug.LogWarning($"speechRatio:{speechRatio}  scoreRatio:{scoreRatio}  medal:{medalType}  _aiTalkEval:{_aiTalkEval}");
                }
                else
				{
                    _aiTalkEval = 1;

                    // Without feedback the general groups come back and the completion objects
                    // replace the achievement rate text.
                    _etcGroups[0].SetActive(true);
                    _etcGroups[1].SetActive(true);
                    _aiTalkGroups[0].SetActive(false);
                    _aiTalkGroups[1].SetActive(false);
                    _completeObj.SetActive(true);
                    _animCompleteObj.SetActive(true);
                    _achievementRate.gameObject.SetActive(false);
                    _animAchievementRate.gameObject.SetActive(false);
                }
            }

            // Must run after the AI-talk block, since its AI-talk branch reads _aiTalkEval set
            // there.
            SetEvaluation();

            // Only grammar (sentence scramble) and vocabulary (lightning) results show a
            // correct-answer count.
            var isEnvision = PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.SENTENCESCRAMBLE ||
                PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.LIGHTNING;
            _answerText.gameObject.SetActive(isEnvision);
            _animAnswerText.gameObject.SetActive(isEnvision);
            // The answer rate is filled in only for grammar and vocabulary lessons when
            // IsEnvisionFlag is set. Otherwise the answer text is left as it is and the rate keeps
            // the value given by SetEvaluation.
            if (PlayData.Instance.IsEnvisionFlag && isEnvision)
            {
                SetAnswerRate();
            }

            // At start the Result page shows next lesson, retry and lesson list together; the
            // review pages show only Next, and ChangePage later picks between next lesson and
            // lesson list.
            _nextBtn.gameObject.SetActive(_nowPageType != PageType.Result);
            _nextLessonBtn.gameObject.SetActive(_nowPageType == PageType.Result);
            _retryBtn.gameObject.SetActive(_nowPageType == PageType.Result);
            _lessonListBtn.gameObject.SetActive(_nowPageType == PageType.Result);

            // Close and Next both start ChangePage, which goes back to the study home when the
            // Result page is already open.
            _closeBtn.onClick.AddListener(() => StartCoroutine(ChangePage()));
            _nextBtn.onClick.AddListener(() => StartCoroutine(ChangePage()));
            _nextLessonBtn.onClick.AddListener(() => StartCoroutine(NextLesson()));
            _retryBtn.onClick.AddListener(() => StartCoroutine(Retry()));
            _lessonListBtn.onClick.AddListener(() => ChangeTopScene());

            // The enabled flags are kept apart from the active state, so a visible button can
            // still ignore presses; ChangePage toggles them during its animation.
            _closeBtn.enabled = _nowPageType != PageType.Result;
            _nextBtn.enabled = _nowPageType != PageType.Result;
            _nextLessonBtn.enabled = _nowPageType == PageType.Result;
            _retryBtn.enabled = _nowPageType == PageType.Result;
            _lessonListBtn.enabled = _nowPageType == PageType.Result;

            // Started last, after all labels are set, so the fade out covers the finished screen.
            StartCoroutine(CallAPI());
        }

        /// <summary>
        /// Each row is a clone of _recommendationContent under _recommendationRoot, given its icon
        /// and heading from GetIcon and GetTitle, and starts RecommendationLesson with its own
        /// entry when pressed.
        /// </summary>
        private IEnumerator CallAPI()
        {
            // The recommendation list is cleared while the screen is faded out, so the change is
            // not seen. Each fade waits until FadeManager reports that it has finished.
            FadeManager.FadeOut();

            while (FadeManager.IsFade())
            {
                yield return null;
            }

            _recommendationList.Clear();

            foreach (var data in _recommendationList)
            {
                // The template is cloned and each clone is activated explicitly.
                var content = Instantiate(_recommendationContent, _recommendationRoot);
                content.gameObject.SetActive(true);
                // Since C# 5 each foreach iteration has its own data variable, so every row's
                // lambda keeps the entry it was built from.
                content.SetInfo(_iconSprites[(int)GetIcon(data.contentCase)], GetTitle(data.contentCase), data.title, () => StartCoroutine(RecommendationLesson(data, 0)));
            }

            // Hides the whole recommendation container when there are no entries, so no empty
            // heading area is left.
            _recommendationRoot.parent.gameObject.SetActive(_recommendationList.Count > 0);

            // Fades back in only after the rows exist and waits for the fade to finish before the
            // coroutine ends.
            FadeManager.FadeIn();

            while (FadeManager.IsFade())
            {
                yield return null;
            }
        }

        /// <summary>
        /// Closes the review page and plays the result animation; when already on the Result page
        /// it leaves for the study home instead.
        /// </summary>
        private IEnumerator ChangePage()
        {
            if (_nowPageType == PageType.Talk)
            {
                // The Live2D models are used only on the Talk page, so they are all unloaded when
                // that page is left.
                ModelManager.AllUnLoadLive2DModel();
                Debug.Log("Live2Dモデル破棄完了");
            }

            // Disabling the buttons first stops a second tap from starting another transition
            // while the page changes; the lesson-list button is not touched here.
            _closeBtn.enabled = false;
            _nextBtn.enabled = false;
            _nextLessonBtn.enabled = false;
            _retryBtn.enabled = false;

            // On the Result page the close button means leaving, so no page switch or animation
            // follows.
            if (_nowPageType == PageType.Result)
            {
                ChangeTopScene();
                yield break;
            }

            // Only the current review page is hidden and the Result page shown, matching the index
            // rule of _pageObjs.
            _pageObjs[(int)_nowPageType].SetActive(false);
            _pageObjs[(int)PageType.Result].SetActive(true);
            _animation.Play();
            // _nowPageType is updated before the buttons, so the checks below already see Result:
            // Next is hidden and Retry shown.
            _nowPageType = PageType.Result;
            _title.text = "結果";
            _nextBtn.gameObject.SetActive(_nowPageType != PageType.Result);
            // The last content shows the lesson-list button and hides next lesson; every other
            // content shows next lesson instead.
            _nextLessonBtn.gameObject.SetActive(!_isLastContents);
            _retryBtn.gameObject.SetActive(_nowPageType == PageType.Result);
            _lessonListBtn.gameObject.SetActive(_isLastContents);
            // The buttons stay disabled until the animation stops; Next stays disabled since it is
            // now hidden.
            yield return new WaitWhile(() => _animation.isPlaying);
            _clearFillter.gameObject.SetActive(false);
            _closeBtn.enabled = true;
            _nextLessonBtn.enabled = !_isLastContents;
            _retryBtn.enabled = true;
            _lessonListBtn.enabled = _isLastContents;

            // TTS削除
            AzureSpeechServiceManager.DeleteAITalkFiles();
        }

        /// <summary>
        /// Waits one frame, then reloads through ChangeScene.
        /// </summary>
        private IEnumerator Retry()
        {
            yield return null;
            ChangeScene();
        }

        /// <summary>
        /// Finds the current content's position in the lesson list after CheckContents has possibly
        /// moved the id on, and opens the entry after it; with ids [A, B, C] and current B it picks
        /// index 1 + 1 = 2, that is C.
        /// </summary>
        private IEnumerator NextLesson()
        {
            yield return null;

            CheckContents();
            // Last() picks the final matching position when an id appears twice; if no entry
            // matches, Last() throws InvalidOperationException and the coroutine ends there.
            var nowIndex = PlayData.Instance.isOrganizationLessonLists.contens
                .Select((p, i) => new { Contents = p.contentID, Index = i })
                .Where(p => p.Contents == PlayData.Instance.PlayGameInfo.smallItem.id)
                .Last().Index + 1;
            // When the current content is the final entry the index equals Count, so this is
            // skipped and the study home is loaded instead.
            if (PlayData.Instance.isOrganizationLessonLists.contens.Count > nowIndex)
            {
                PlayData.Instance.SetPlayGameInfoEnvision(PlayData.Instance.isOrganizationLessonLists.contens[nowIndex]);

                // Every listed case loads the same portal scene after the play info is set; an
                // unlisted case ends the coroutine with no scene change.
                switch (PlayData.Instance.isOrganizationLessonLists.contens[nowIndex].contentCase)
                {
                    case (int)WebApiManager.OrganizationLessonListResponse.ContentCase.AITALK: // AI英会話
                        SceneChanger.LoadScene(SceneChanger.Scene.PortalModal, SceneChanger.TransType.Loading);
                        yield break;
                    case (int)WebApiManager.OrganizationLessonListResponse.ContentCase.SENTENCESCRAMBLE: // 文法
                        SceneChanger.LoadScene(SceneChanger.Scene.PortalModal, SceneChanger.TransType.Loading);
                        yield break;
                    case (int)WebApiManager.OrganizationLessonListResponse.ContentCase.ROLEPLAYING:
                    case (int)WebApiManager.OrganizationLessonListResponse.ContentCase.PRACTICE: // 練習からはじめる
                        SceneChanger.LoadScene(SceneChanger.Scene.PortalModal, SceneChanger.TransType.Loading);
                        yield break;
                    case (int)WebApiManager.OrganizationLessonListResponse.ContentCase.VARIATION: // シーン１
                        // For variation content the first sub-entry is also passed to
                        // SetPlayGameInfoEnvisionVariation, after SetPlayGameInfoEnvision has been
                        // called with the parent entry.
                        if (PlayData.Instance.isOrganizationLessonLists.contens[nowIndex].variationContentLists[0] != null)
                        {
                            var data = PlayData.Instance.isOrganizationLessonLists.contens[nowIndex].variationContentLists[0];
                            PlayData.Instance.SetPlayGameInfoEnvisionVariation(data);
                        }
                        SceneChanger.LoadScene(SceneChanger.Scene.PortalModal, SceneChanger.TransType.Loading);
                        yield break;
                    case (int)WebApiManager.OrganizationLessonListResponse.ContentCase.LIGHTNING: // ボタボタ語彙
                        SceneChanger.LoadScene(SceneChanger.Scene.PortalModal, SceneChanger.TransType.Loading);
                        yield break;
                    default:
                        yield break;
                }
            }

            // Reached only when no entry follows the current one.
            ChangeTopScene();
        }

        /// <summary>
        /// Waits one frame, stores the chosen recommendation as the play info and loads the portal
        /// scene.
        /// </summary>
        private IEnumerator RecommendationLesson(WebApiManager.OrganizationLessonListResponse.ContentList data, int index)
        {
            yield return null;
            PlayData.Instance.SetPlayGameInfoEnvision(data);
            SceneChanger.LoadScene(SceneChanger.Scene.PortalModal, SceneChanger.TransType.Loading);
        }

         /// <summary>環境によってシーン遷移をわけて記載する</summary>
        private void ChangeScene()
        {
            // Every arm, the default included, gives the portal scene, so retry reloads it for any
            // content case.
            var scene = PlayData.Instance.PlayGameInfo.isOrgCase switch
            {
                WebApiManager.OrganizationLessonListResponse.ContentCase.LIGHTNING => SceneChanger.Scene.PortalModal,     // 語彙
                WebApiManager.OrganizationLessonListResponse.ContentCase.SENTENCESCRAMBLE => SceneChanger.Scene.PortalModal,     // 文法
                WebApiManager.OrganizationLessonListResponse.ContentCase.ROLEPLAYING => SceneChanger.Scene.PortalModal,     // シーン３
                WebApiManager.OrganizationLessonListResponse.ContentCase.AITALK => SceneChanger.Scene.PortalModal,      // AI英会話
                _ => SceneChanger.Scene.PortalModal
            };

            // Runs before the load so that, for practice or variation content, the play info
            // already points at the follow-up content.
            CheckContents();
            SceneChanger.LoadScene(scene, SceneChanger.TransType.Loading);
        }

        /// <summary>
        /// Moves the current item id on to the follow-up content: for practice, the first lesson
        /// entry whose exContents equals the current id; for variation, the first matching
        /// sub-entry across all variation entries. With an entry {contentID 20, exContents 10} and
        /// current id 10 the id becomes 20; other cases, or no match, leave the id unchanged.
        /// </summary>
        private void CheckContents()
        {
            if (PlayData.Instance.PlayGameInfo.isOrgCase == Common.WebApiManager.OrganizationLessonListResponse.ContentCase.PRACTICE)
            {
                var nextScenario = PlayData.Instance.isOrganizationLessonLists.contens.FirstOrDefault(x => x.exContents == PlayData.Instance.PlayGameInfo.smallItem.id);
                if (nextScenario != null)
                {
                    PlayData.Instance.PlayGameInfo.smallItem.id = nextScenario.contentID;
                }
            }
            else if (PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.VARIATION)
            {
                WebApiManager.OrganizationLessonListResponse.VariationContentList variationContentList = PlayData.Instance.isOrganizationLessonLists.contens
                    .Where(x => x.contentCase == (int)WebApiManager.OrganizationLessonListResponse.ContentCase.VARIATION)
                    .SelectMany(x => x.variationContentLists)
                    .Where(x => x.exContents == PlayData.Instance.PlayGameInfo.smallItem.id)
                    .FirstOrDefault();
                if (variationContentList != null)
                {
                    PlayData.Instance.PlayGameInfo.smallItem.id = variationContentList.contentID;
                }
            }
        }

        // トップに戻る
        private void ChangeTopScene()
        {
            // Cases that use voice buttons unload their asset bundle before leaving: READING
            // unloads the speech-training bundle, the others the SayIt bundle.
            if (IsMakeCheckVoiceBtn())
            {
                if (PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.READING)
                {
                    DataManager.Instance.UnLoadSpeachTrainingAssetBundleORG();
                }
                else
                {
                    DataManager.Instance.UnloadSayItAssetBundle();
                }
            }
            CheckContents();
            // These flags are set before the load so the study home opens in its organization view
            // with no category selected.
            PlayData.Instance.isPageTop = PlayData.Category.Non;
            PlayData.Instance.isPageTopORG = true;
            SceneChanger.LoadScene(SceneChanger.Scene.StudyHome, SceneChanger.TransType.Loading);
        }

        /// <summary>音声ボタンを生成するか判定する</summary>
        private bool IsMakeCheckVoiceBtn()
        {
            // Returns false only for INTERVIEW and SENTENCESCRAMBLE, true for every other case.
            switch (PlayData.Instance.PlayGameInfo.isOrgCase)
            {
                case WebApiManager.OrganizationLessonListResponse.ContentCase.INTERVIEW:
                case WebApiManager.OrganizationLessonListResponse.ContentCase.SENTENCESCRAMBLE:
                    return false;
                default:
                    return true;
            }
        }

		/// <summary>次の課題 / おわる ボタンが表示されるかどうか</summary>
		private bool IsNextOrListButton()
		{
			// 1つ飛ばしのやつだったら下のやつに通る前にtrueを返して終わり
			if (PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.VARIATION)
			{
				return true;
			}

			// The last entry whose lpt is 0 or 1 counts as the final content; the current item
			// matches it by contentID or by exContents. Last() throws InvalidOperationException
			// when no entry has lpt 0 or 1.
			var lastContent = PlayData.Instance.isOrganizationLessonLists.contens
					.Where(x => x.lpt == 0 || x.lpt == 1)
					.Last();

			if (PlayData.Instance.PlayGameInfo.smallItem.id == lastContent.contentID || PlayData.Instance.PlayGameInfo.smallItem.id == lastContent.exContents)
			{
				return true;
			}

			return false;
		}

        /// <summary>
        /// Fills the evaluation image and text in one of three ways: grammar and vocabulary by the
        /// StudyEnd medal, AI talk with feedback by _aiTalkEval, and all other cases by the
        /// StudyEnd talkEval, which also sets the medal and achievement rate.
        /// </summary>
        private void SetEvaluation()
        {
            if (PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.LIGHTNING ||
                PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.SENTENCESCRAMBLE)
            {
                // Medal codes 1 to 4 map to evaluation sprites 4, 2, 1 and 0 and to Gold, Silver,
                // Bronze and None; any other code leaves the texts and the Gold medal set in
                // Start.
                switch (_studyEnd.medal)
                {
                    //gold
                    case 1:
                        _evaluation.sprite = _evaluationSprites[4];
                        _animEvaluation.sprite = _evaluationSprites[4];
                        _evaluationText.text = $"バッチリですね！\n英会話、ぜひ楽しんでください！";
                        _animEvaluationText.text = $"バッチリですね！\n英会話、ぜひ楽しんでください！";
                        _medal.sprite = _medalSprites[(int)MedalType.Gold];
                        _animMedal.sprite = _medalSprites[(int)MedalType.Gold];
                        break;

                    //silver
                    case 2:
                        _evaluation.sprite = _evaluationSprites[2];
                        _animEvaluation.sprite = _evaluationSprites[2];
                        _evaluationText.text = $"しっかり予習・復習できていますね。\n英会話ぜひ実践してみてください！";
                        _animEvaluationText.text = $"しっかり予習・復習できていますね。\n英会話ぜひ実践してみてください！";
                        _medal.sprite = _medalSprites[(int)MedalType.Silver];
                        _animMedal.sprite = _medalSprites[(int)MedalType.Silver];
                        break;

                    //bronze
                    case 3:
                        _evaluation.sprite = _evaluationSprites[1];
                        _animEvaluation.sprite = _evaluationSprites[1];
                        _evaluationText.text = $"その調子です！\nさらなるレベルアップを目指しましょう！";
                        _animEvaluationText.text = $"その調子です！\nさらなるレベルアップを目指しましょう！";
                        _medal.sprite = _medalSprites[(int)MedalType.Bronze];
                        _animMedal.sprite = _medalSprites[(int)MedalType.Bronze];
                        break;

                    //none
                    case 4:
                        _evaluation.sprite = _evaluationSprites[0];
                        _animEvaluation.sprite = _evaluationSprites[0];
                        _evaluationText.text = $"練習あるのみです！\nぜひもう一度チャレンジしてみてください！";
                        _animEvaluationText.text = $"練習あるのみです！\nぜひもう一度チャレンジしてみてください！";
                        _medal.sprite = _medalSprites[(int)MedalType.None];
                        _animMedal.sprite = _medalSprites[(int)MedalType.None];
                        break;
                }

                // The medal images are enabled whatever the medal code was.
                _medal.enabled = true;
                _animMedal.enabled = true;
            }
            else if (PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.AITALK &&
                PlayData.Instance.IsTalkFeedBack == true)
            {
                // Only the evaluation image and text change here; the AI-talk medal sprites were
                // already set in Start, and _aiTalkEval 0 falls to the default text with sprite 3.
                switch (_aiTalkEval)
                {
                    //gold
                    case 1:
                        _evaluation.sprite = _evaluationSprites[4];
                        _animEvaluation.sprite = _evaluationSprites[4];
                        _evaluationText.text = $"バッチリですね！\n英会話、ぜひ楽しんでください！";
                        _animEvaluationText.text = $"バッチリですね！\n英会話、ぜひ楽しんでください！";
                        break;

                    //silver
                    case 2:
                        _evaluation.sprite = _evaluationSprites[2];
                        _animEvaluation.sprite = _evaluationSprites[2];
                        _evaluationText.text = $"しっかり予習・復習できていますね。\n英会話ぜひ実践してみてください！";
                        _animEvaluationText.text = $"しっかり予習・復習できていますね。\n英会話ぜひ実践してみてください！";
                        break;

                    //bronze
                    case 3:
                        _evaluation.sprite = _evaluationSprites[1];
                        _animEvaluation.sprite = _evaluationSprites[1];
                        _evaluationText.text = $"その調子です!\nさらなるレベルアップを目指しましょう！";
                        _animEvaluationText.text = $"その調子です!\nさらなるレベルアップを目指しましょう！";
                        break;

                    //none
                    case 4:
                        _evaluation.sprite = _evaluationSprites[5];
                        _animEvaluation.sprite = _evaluationSprites[5];
                        _evaluationText.text = $"ナイストライ！\nどんどんチャレンジしていきましょう";
                        _animEvaluationText.text = $"ナイストライ！\nどんどんチャレンジしていきましょう";
                        break;

                    default:
                        _evaluation.sprite = _evaluationSprites[3];
                        _animEvaluation.sprite = _evaluationSprites[3];
                        _evaluationText.text = $"ナイストライ！\nどんどんチャレンジしていきましょう！";
                        _animEvaluationText.text = $"ナイストライ！\nどんどんチャレンジしていきましょう！";
                        break;
                }
            }
            else
            {
                // talkEval 1 to 3 gives rates of 100, 75 and 50; 4 gives 25 or 0 depending on the
                // speech count; any other value gives 0 with the try-again text.
                switch (_studyEnd.talkEval)
                {
                    //gold
                    case 1:
                        _evaluation.sprite = _evaluationSprites[4];
                        _animEvaluation.sprite = _evaluationSprites[4];
                        _evaluationText.text = $"バッチリですね！\n英会話、ぜひ楽しんでください！";
                        _animEvaluationText.text = $"バッチリですね！\n英会話、ぜひ楽しんでください！";
                        _medal.sprite = _medalSprites[(int)MedalType.Gold];
                        _animMedal.sprite = _medalSprites[(int)MedalType.Gold];
                        _achievementRate.text = "100";
                        _animAchievementRate.text = "100";
                        break;

                    //silver
                    case 2:
                        _evaluation.sprite = _evaluationSprites[2];
                        _animEvaluation.sprite = _evaluationSprites[2];
                        _evaluationText.text = $"しっかり予習・復習できていますね。\n英会話ぜひ実践してみてください！";
                        _animEvaluationText.text = $"しっかり予習・復習できていますね。\n英会話ぜひ実践してみてください！";
                        _medal.sprite = _medalSprites[(int)MedalType.Silver];
                        _animMedal.sprite = _medalSprites[(int)MedalType.Silver];
                        _achievementRate.text = "75";
                        _animAchievementRate.text = "75";
                        break;

                    //bronze
                    case 3:
                        _evaluation.sprite = _evaluationSprites[1];
                        _animEvaluation.sprite = _evaluationSprites[1];
                        _evaluationText.text = $"その調子です!\nさらなるレベルアップを目指しましょう！";
                        _animEvaluationText.text = $"その調子です!\nさらなるレベルアップを目指しましょう！";
                        _medal.sprite = _medalSprites[(int)MedalType.Bronze];
                        _animMedal.sprite = _medalSprites[(int)MedalType.Bronze];
                        _achievementRate.text = "50";
                        _animAchievementRate.text = "50";
                        break;

                    //none
                    case 4:
                        // A talkEval of 4 with at least one speech counts as an attempt (rate 25);
                        // with no speech at all it shows the 0 rate and the softer text.
                        if (PlayData.Instance.SpeechCount > 0)
                        {
                            _evaluation.sprite = _evaluationSprites[0];
                            _animEvaluation.sprite = _evaluationSprites[0];
                            _evaluationText.text = $"練習あるのみです！\nぜひもう一度チャレンジしてみてください！";
                            _animEvaluationText.text = $"練習あるのみです！\nぜひもう一度チャレンジしてみてください！";
                            _medal.sprite = _medalSprites[(int)MedalType.None];
                            _animMedal.sprite = _medalSprites[(int)MedalType.None];
                            _achievementRate.text = "25";
                            _animAchievementRate.text = "25";
                        }
                        else
                        {
                            _evaluation.sprite = _evaluationSprites[3];
                            _animEvaluation.sprite = _evaluationSprites[3];
                            _evaluationText.text = $"ナイストライ！\nどんどんチャレンジしていきましょう！";
                            _animEvaluationText.text = $"ナイストライ！\nどんどんチャレンジしていきましょう！";
                            _medal.sprite = _medalSprites[(int)MedalType.None];
                            _animMedal.sprite = _medalSprites[(int)MedalType.None];
                            _achievementRate.text = "0";
                            _animAchievementRate.text = "0";
                        }
                        break;

                    default:
                        _evaluation.sprite = _evaluationSprites[3];
                        _animEvaluation.sprite = _evaluationSprites[3];
                        _evaluationText.text = $"ナイストライ！\nどんどんチャレンジしていきましょう！";
                        _animEvaluationText.text = $"ナイストライ！\nどんどんチャレンジしていきましょう！";
                        _medal.sprite = _medalSprites[(int)MedalType.None];
                        _animMedal.sprite = _medalSprites[(int)MedalType.None];
                        _achievementRate.text = "0";
                        _animAchievementRate.text = "0";
                        break;
                }

                // Reached here by scenario and other non-grammar cases; the labels move 78.4 right
                // and 5 down once per Start, while grammar and vocabulary get their shift in
                // SetAnswerRate.
                if (PlayData.Instance.PlayGameInfo.isOrgCase != WebApiManager.OrganizationLessonListResponse.ContentCase.AITALK)
                {
                    _medal.enabled = true;
                    _animMedal.enabled = true;

                    var achievementRatePos = _achievementRate.gameObject.transform.localPosition;
                    var answerTextPos = _answerText.gameObject.transform.localPosition;
                    achievementRatePos.x += 78.4f;
                    answerTextPos.x += 78.4f;
                    _achievementRate.gameObject.transform.localPosition = new Vector3(achievementRatePos.x, achievementRatePos.y - 5, achievementRatePos.z);
                    _answerText.gameObject.transform.localPosition = new Vector3(answerTextPos.x, answerTextPos.y - 5, answerTextPos.z);

                    achievementRatePos = _animAchievementRate.gameObject.transform.localPosition;
                    answerTextPos = _animAnswerText.gameObject.transform.localPosition;
                    achievementRatePos.x += 78.4f;
                    answerTextPos.x += 78.4f;
                    _animAchievementRate.gameObject.transform.localPosition = new Vector3(achievementRatePos.x, achievementRatePos.y - 5, achievementRatePos.z);
                    _animAnswerText.gameObject.transform.localPosition = new Vector3(answerTextPos.x, answerTextPos.y - 5, answerTextPos.z);
                }
            }
        }

        /// <summary>
        /// Shows correct and total counts and the floored percentage: 7 correct of 9 gives 7 / 9 *
        /// 100 = 77.7, shown as 77. Grammar reads the counts from MiniGameEnd, vocabulary from
        /// StudyEnd.
        /// </summary>
        private void SetAnswerRate()
        {
            var correct = 0;
            var total = 0;

            if (PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.SENTENCESCRAMBLE)
            {
                correct = PlayData.Instance.MiniGameEnd.correctNum;
                total = PlayData.Instance.MiniGameEnd.questionsNum;
            }
            else if (PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.LIGHTNING)
            {
                correct = PlayData.Instance.StudyEnd.correctNum;
                total = PlayData.Instance.StudyEnd.questionsNum;
            }

            _answerText.text = correct.ToString();
            _answerTotalText.text = total.ToString();
            _animAnswerText.text = correct.ToString();
            _animAnswerTotalText.text = total.ToString();

            // A two-digit total is wider, so the text after the count moves 18 units right: a
            // total of 10 triggers the shift, 9 does not.
            if (total >= 10)
            {
                _answerAfterTextRect.localPosition = new Vector2(_answerAfterTextRect.localPosition.x + 18, _answerAfterTextRect.localPosition.y);
                _animAnswerAfterTextRect.localPosition = new Vector2(_animAnswerAfterTextRect.localPosition.x + 18, _animAnswerAfterTextRect.localPosition.y);
            }

            var rate = Mathf.FloorToInt(correct / (float)total * 100f);
            _achievementRate.text = rate.ToString();

            var achievementRatePos = _achievementRate.gameObject.transform.localPosition;
            var answerTextPos = _answerText.gameObject.transform.localPosition;

            // Start calls this only for grammar and vocabulary, so the 78.4 shift always applies
            // on that path.
            if (PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.LIGHTNING ||
                PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.SENTENCESCRAMBLE)
            {
                achievementRatePos.x += 78.4f;
                answerTextPos.x += 78.4f;
            }

            // The labels also move 19 units down, further than the 5 used in SetEvaluation's
            // non-grammar branch.
            _achievementRate.gameObject.transform.localPosition = new Vector3(achievementRatePos.x, achievementRatePos.y - 19, achievementRatePos.z);
            _answerText.gameObject.transform.localPosition = new Vector3(answerTextPos.x, answerTextPos.y - 19, answerTextPos.z);

            _animAchievementRate.text = rate.ToString();

            achievementRatePos = _animAchievementRate.gameObject.transform.localPosition;
            answerTextPos = _animAnswerText.gameObject.transform.localPosition;

            if (PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.LIGHTNING ||
                PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.SENTENCESCRAMBLE)
            {
                achievementRatePos.x += 78.4f;
                answerTextPos.x += 78.4f;
            }

            _animAchievementRate.gameObject.transform.localPosition = new Vector3(achievementRatePos.x, achievementRatePos.y - 19, achievementRatePos.z);
            _animAnswerText.gameObject.transform.localPosition = new Vector3(answerTextPos.x, answerTextPos.y - 19, answerTextPos.z);
        }

        /// <summary>
        /// Rebuilds GameResult.orgPlayError from the first three incorrect entries followed by the
        /// correct entries found before the third incorrect one, each group sorted by
        /// CompareByTime. For C1 X1 C2 X2 X3 C3 the result is X1 X2 X3 then C1 C2, and C3 is
        /// dropped.
        /// </summary>
        private void VocabularyAnsSort()
        {
            var incorrectData = new List<Common.OrgPlayError>();
            var correctData = new List<Common.OrgPlayError>();
            var incorrectCount = 0;

            for (var i = 0; i < PlayData.Instance.GameResult.orgPlayError.Count; i++)
            {
                if (PlayData.Instance.GameResult.orgPlayError[i].crrect == false)
                {
                    incorrectData.Add(PlayData.Instance.GameResult.orgPlayError[i]);
                    incorrectCount++;
                    if (incorrectCount >= 3)
                    {
                        break;
                    }
                }
            }

            incorrectData.Sort(CompareByTime);

            incorrectCount = 0;

            for (var i = 0; i < PlayData.Instance.GameResult.orgPlayError.Count; i++)
            {
                if (PlayData.Instance.GameResult.orgPlayError[i].crrect == true)
                {
                    correctData.Add(PlayData.Instance.GameResult.orgPlayError[i]);
                }
                else
                {
                    incorrectCount++;
                    if (incorrectCount >= 3)
                    {
                        break;
                    }
                }
            }

            correctData.Sort(CompareByTime);

            incorrectData.AddRange(correctData);

            PlayData.Instance.GameResult.orgPlayError = incorrectData;
        }

        /// <summary>
        /// Sorts larger realTime first; when realTime is equal, the smaller isNo comes first.
        /// </summary>
        private static int CompareByTime(Common.OrgPlayError a, Common.OrgPlayError b)
        {
            if (a.realTime == b.realTime)
            {
                if (a.isNo < b.isNo)
                {
                    return -1;
                }
                else
                {
                    return 1;
                }
            }
            if (a.realTime > b.realTime)
            {
                return -1;
            }
            else
            {
                return 1;
            }
        }

        /// <summary>
        /// Picks the row icon for a recommendation; any unknown case falls back to the Practice
        /// icon.
        /// </summary>
        private IconType GetIcon(int contentCase)
        {
            return contentCase switch
            {
                ((int)WebApiManager.OrganizationLessonListResponse.ContentCase.SENTENCESCRAMBLE) => IconType.Grammar,
                ((int)WebApiManager.OrganizationLessonListResponse.ContentCase.LIGHTNING) => IconType.Vocabulary,
                ((int)WebApiManager.OrganizationLessonListResponse.ContentCase.ROLEPLAYING) => IconType.Practice,
                ((int)WebApiManager.OrganizationLessonListResponse.ContentCase.PRACTICE) => IconType.Practice,
                ((int)WebApiManager.OrganizationLessonListResponse.ContentCase.VARIATION) => IconType.Variation,
                ((int)WebApiManager.OrganizationLessonListResponse.ContentCase.AITALK) => IconType.AITalk,
                _ => IconType.Practice
            };
        }

        /// <summary>
        /// Gives the row heading for a recommendation; AI talk and unknown cases get an empty
        /// heading.
        /// </summary>
        private string GetTitle(int contentCase)
        {
            return contentCase switch
            {
                ((int)WebApiManager.OrganizationLessonListResponse.ContentCase.SENTENCESCRAMBLE) => "Grammar",
                ((int)WebApiManager.OrganizationLessonListResponse.ContentCase.LIGHTNING) => "Vocabulary",
                ((int)WebApiManager.OrganizationLessonListResponse.ContentCase.ROLEPLAYING) => "Practice",
                ((int)WebApiManager.OrganizationLessonListResponse.ContentCase.PRACTICE) => "Practice",
                ((int)WebApiManager.OrganizationLessonListResponse.ContentCase.VARIATION) => "Variation",
                ((int)WebApiManager.OrganizationLessonListResponse.ContentCase.AITALK) => "",
                _ => ""
            };
        }
    }
}
