/*
 * Runs the modal shown before an AI conversation lesson starts. On Start it clears the shared
 * character selection on the PlayData singleton, then reads the scenario's "prompt" text asset
 * from an asset bundle to find the default character. It also checks for saved resume data, fills
 * in the character icon and name, and shows ticket counts. The mic and character buttons open
 * sub-pages behind a fade, and BackModal closes them and rereads the chosen character. OK either
 * resumes straight into the talk scene, or confirms wiping other lessons' saved data, registers
 * the lesson start and writes fresh resume data before loading that scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Debug = UnityEngine.Debug;
using System;
using Project.Common;
using Project.StudyHome;
using System.Linq;
using static Project.Common.WebApiManager;
using Project.Home;


public class AIConversationModalController : MonoBehaviour
{

    [SerializeField] private Button m_cancel;
    [SerializeField] private Button m_ok;
    [SerializeField] private Button m_charaBtn;
    [SerializeField] private Button m_micBtn;

    [SerializeField] private Button m_charaBackBtn;
    [SerializeField] private Button m_micBackBtn;

    [SerializeField] CharacterChangeController m_characterChange;
    [SerializeField] StudyHomeMicSetting m_micSetting;

    [SerializeField] private GameObject m_useRegularTicket = null;
    [SerializeField] private GameObject m_useExTicket = null;
    [SerializeField] private Text m_haveTicket = null;
    [SerializeField] private GameObject m_haveRegularTicket = null;
    [SerializeField] private GameObject m_haveExTicket = null;

    [SerializeField] private Image m_characterImage = null;
    [SerializeField] private Text m_characterName = null;
    [SerializeField] private GameObject m_characterIconObj2 = null;
    [SerializeField] private Text m_characterSelectText = null;
    [SerializeField] Sprite[] m_CharacterList;
    [SerializeField] GameObject m_RecoveryText;
    [SerializeField] GameObject m_ticketGroup;

    /// <summary>
    /// Created on Start if the inspector left it empty, and handed to the mic settings page each
    /// time it opens.
    /// </summary>
    SettingApiData m_settingApiData;

    /// <summary>
    /// Ticket counts copied from PlayData once in Start; ShowTicketInfo reads only these copies.
    /// </summary>
    private int _exTicket;
    private int _regularTicket;
    /// <summary>
    /// True when resume data exists for the current affiliation, material and content; OK then
    /// skips lesson registration.
    /// </summary>
    private bool _isBackUpData;
    /// <summary>
    /// True when saved files exist but the interruption key in PlayerPrefs names a different
    /// lesson; OK then asks before deleting them.
    /// </summary>
    private bool _isEtcBackUpData;
    private string[] _backUpFiles;
    private LessonApiData _lessonApiData = null;

    private EnvisionScenarioManager _scenarioManager;
    private string defaultCharacterName;

    //silentモードボタン表示設定
    [SerializeField]
    private SilentModeHeadsController m_silentModeHeadsController;
    [SerializeField]
    private RectTransform m_panelRectTransform;
    /// <summary>
    /// Panel height and silent-mode UI Y position, passed to AdjustmentUi when the silent-mode
    /// heads control is visible.
    /// </summary>
    float m_panelSizeDeltaY = 1124;
    float m_silentUiPosY = -290;
    /// <summary>
    /// Visibility cached after CheckVisibility in Start; OK reads it before storing the silent-mode
    /// setting.
    /// </summary>
    private bool m_isSilentModeHeadsActive;
    void Start()
    {
        // Resets the shared selection so lists filled by an earlier visit do not pile up;
        // SetCharacterInfoModal relies on m_playCharacterID starting at 0.
        PlayData.Instance.m_playCharacterID = 0;
        PlayData.Instance.m_selectCharacterName.Clear();
        PlayData.Instance.m_selectCharacterID.Clear();

        // Added at runtime; OnClickOKButton yields on its LessonStart and then reads its response
        // field.
        _lessonApiData = gameObject.AddComponent<LessonApiData>();


        m_cancel.onClick.AddListener(() =>
        {
            OnClickCancelButton();

        });

        m_ok.onClick.AddListener(() =>
        {

            StartCoroutine(OnClickOKButton());

        });


        if (m_settingApiData == null) m_settingApiData = this.gameObject.AddComponent<SettingApiData>();

        // CheckVisibility decides whether the control's object is active, so activeSelf must be
        // read only after this call.
        m_silentModeHeadsController.CheckVisibility();
        m_isSilentModeHeadsActive = m_silentModeHeadsController.gameObject.activeSelf;
        if (m_isSilentModeHeadsActive)
        {
            m_silentModeHeadsController.AdjustmentUi(m_panelRectTransform, m_panelSizeDeltaY, m_silentUiPosY);
        }

        m_micBtn.onClick.AddListener(() =>
        {
            StartCoroutine(ChangeMicPage());
        });

        m_charaBtn.onClick.AddListener(() =>
        {
            StartCoroutine(ChangeCharPage());
        });

        m_charaBackBtn.onClick.AddListener(() =>
        {
            StartCoroutine(BackModal(m_characterChange.gameObject));
        });

        // デフォルトキャラ
        SetDefaultCharacterName();

        //キャラクター情報をセット
        SetCharacterInfoModal();

        // Taken after the character setup so ShowTicketInfo, called next, sees current counts.
        _regularTicket = PlayData.Instance.remainingTicket;
        _exTicket = PlayData.Instance.exTicket;

        ShowTicketInfo();
    }

    // 初期キャラ取得
    private void SetDefaultCharacterName()
    {
        // Bundle name is built from the material and content IDs, e.g. material 12 and content 45
        // give "org_12_45".
        string scenarioFileName = "org_" + PlayData.Instance.isTeachingMaterialsID.ToString()
                                         + "_" + PlayData.Instance.isContentID.ToString();

        Debug.Log("start scenario : " + scenarioFileName);
        var scenarioAssetBundle = Project.Common.AssetBundleManager.Instance.GetAssetBundle(scenarioFileName);
        var promptAsset = (TextAsset)scenarioAssetBundle.LoadAsset("prompt");

        string promptText = "";
        var logitBias = new Dictionary<int, int>();
        if (promptAsset != null)
        {
            promptText = promptAsset.text;
            Debug.Log(promptText);
        }
        else
        {
            Debug.LogWarning("データの読み込みに失敗しました。");
        }

        string keptJsonText = "";
        var reader = new System.IO.StringReader(promptText);
        bool isInLogitBiasBlock = false;
        // Reads one line at a time, splitting the prompt into JSON text to keep and a logit_bias
        // block that is parsed by hand.
        while (reader.Peek() != -1) // reader.Peek() is -1 if no more lines are available
        {
            //無限ループのもとになるので一行ずつ読み込むこと！！！
            var line = reader.ReadLine();

            if (line.Contains("\"max_count\""))
            {
                // Every comma on a line naming max_count is dropped, so the kept JSON stays valid
                // only if that comma was the line's trailing one.
                line = line.Replace(",", "");
            }


            //二重分割の対象行まで来たかどうか
            if (line.Contains("\"logit_bias\""))
            {
                if (line.Contains("}"))
                {
                    isInLogitBiasBlock = false;
                }
                else
                {
                    isInLogitBiasBlock = true;
                }
            }
            else if (isInLogitBiasBlock)
            {
                if (line.Contains("}"))
                {
                    isInLogitBiasBlock = false;
                }
                else
                {
                    // Each line inside the block must hold at least two integers: the first is the
                    // key and the second the value, e.g. "50256": -100 gives logitBias[50256] =
                    // -100. A repeated key makes Dictionary.Add throw.
                    MatchCollection numberMatches = Regex.Matches(line, @"-?[0-9]{1,6}");
                    logitBias.Add(Int32.Parse(numberMatches[0].Value), Int32.Parse(numberMatches[1].Value));
                }
            }
            else
            {
                // Lines outside the block are rejoined with CRLF to form the JSON that JsonUtility
                // parses.
                keptJsonText += line + "\r\n";
            }
        }

        if (PlayData.Instance.isDebugBuild)
        {
            PromptCheck(scenarioAssetBundle);
        }

        // JsonUtility cannot fill a Dictionary, so the hand-parsed logit_bias map is assigned
        // after parsing.
        var jsonData = JsonUtility.FromJson<EnvisionAITalkMainController.LoadData>(keptJsonText);
        jsonData.logit_bias = logitBias;

        // Falls back to "John" when the prompt names no default character.
        if (jsonData.defaultCharacter == null) defaultCharacterName = "John";
        else defaultCharacterName = jsonData.defaultCharacter;

        Debug.Log("defaultCharacter : " + jsonData.defaultCharacter);
        Debug.Log("first.prompt : " + jsonData.first.prompt);
        Debug.Log("second.prompt : " + jsonData.second.prompt);
        Debug.Log("last_question : " + jsonData.first.last_question);

        Debug.Log("max_count : " + jsonData.second.max_count);
        Debug.Log("temperature : " + jsonData.temperature.ToString());
        Debug.Log("speech_size : " + jsonData.speech_size.ToString());

        // ここまできたら、前行の会話の終わりの読み込み
        _isBackUpData = PlayData.Instance.IsReadBackUpData(PlayData.Instance.isAffiliationID, PlayData.Instance.isTeachingMaterialsID, PlayData.Instance.PlayGameInfo.smallItem.id);
        _backUpFiles = PlayData.Instance.GetBackUpDataFils();

        // データがある場合、他データのバックアップかの確認
        if (_backUpFiles?.Length > 0 && PlayerPrefs.GetString("Omotenashi2_InterruptionData") != $"{PlayData.Instance.isAffiliationID}_{PlayData.Instance.isTeachingMaterialsID}_{PlayData.Instance.PlayGameInfo.smallItem.id}")
        {
            Debug.LogWarning("ファイル:" + _backUpFiles);
            _isEtcBackUpData = true;
        }

        // バックアップがある場合
        if (_isBackUpData)
        {
            var cData = PlayData.Instance.ReadBackUpData(PlayData.Instance.isAffiliationID,
                                                         PlayData.Instance.isTeachingMaterialsID,
                                                         PlayData.Instance.PlayGameInfo.smallItem.id);
            // A character name saved in the resume data overrides the prompt's default, so
            // resuming keeps the earlier character.
            if (cData != null)
            {
                if (!string.IsNullOrEmpty(cData.CharaName))
                {
                    defaultCharacterName = cData.CharaName;
                }
            }
        }

        // 対象のコンテンツを探してキャラクターのリストを持ってくる
        List<OrganizationLessonListResponse.ContentCharacterList> characterList = PlayData.Instance.isOrganizationLessonLists.contens
             .FirstOrDefault(x => x.contentID == PlayData.Instance.PlayGameInfo.smallItem.id).characterList;
        PlayData.Instance.m_playCharacterNameEn = characterList.FirstOrDefault(x => x.characterNameEn == defaultCharacterName).characterNameEn;

        // Stored so OnClickOKButton can write the full character list into the new resume data.
        PlayData.Instance.charaIdList = characterList;

        // When resuming, the recovery note replaces the ticket group, since no lesson start is
        // registered on that path.
        m_RecoveryText.SetActive(_isBackUpData);
        m_ticketGroup.SetActive(!_isBackUpData);
    }


    // Update is called once per frame
    void Update()
    {

    }

    // 閉じるボタンを押した時の処理
    private void OnClickCancelButton()
    {
        // Clears the selection lists filled in Start before going back to the study home scene.
        PlayData.Instance.isPageTop = PlayData.Category.Non;
        PlayData.Instance.isPageTopORG = true;
        PlayData.Instance.m_selectCharacterName.Clear();
        PlayData.Instance.m_selectCharacterID.Clear();
        SceneChanger.LoadScene(SceneChanger.Scene.StudyHome, SceneChanger.TransType.Loading);
    }

    // OKボタンを押した時の処理
    private IEnumerator OnClickOKButton()
    {
        // 組織は必ずIsOrg1
        var contentCase = (int)PlayData.Instance.PlayGameInfo.isOrgCase;
        var id = PlayData.Instance.PlayGameInfo.smallItem.id;

        // バックアップがある時は、そのまま会話ページへ
        if (_isBackUpData)
        {
            AzureSpeechServiceManager.SetSetting();
            var cbData = PlayData.Instance.ReadBackUpData(PlayData.Instance.isAffiliationID,
                                                          PlayData.Instance.isTeachingMaterialsID,
                                                          PlayData.Instance.PlayGameInfo.smallItem.id);

            //選択したキャラクターのみのバックアップに書き込み
            //（BackUpDataって名前だけだと誤解を招くので、他の所にある同じ名前のクラスと差別化するために"C"をつけた)
            PlayData.Instance.WriteBackUpCharaData(PlayData.Instance.isAffiliationID, PlayData.Instance.isTeachingMaterialsID,
            PlayData.Instance.PlayGameInfo.smallItem.id, PlayData.Instance.m_playCharacterNameEn);

            SceneChanger.LoadScene(SceneChanger.Scene.EnvisionAITalk, SceneChanger.TransType.EnvisionTalkStart);
            yield break;
        }

        // バックアップがない場合、他バックアップの確認
        if (_isEtcBackUpData)
        {
            // 表示上テキスト
            string displayText = "他のレッスン";

            // 1ファイル取得
            if (_backUpFiles?.Length > 0)
            {

                // タイトル取得
                var cbdata = PlayData.Instance.TargetReadBackUpData(_backUpFiles[0]);
                if (cbdata != null)
                {
                    displayText = cbdata.Title;
                }
            }

            // The popup callbacks set these flags and the loop below polls them each frame, so the
            // coroutine waits for a choice.
            bool isOkClick = false;
            bool isClick = false;
            var pop = PopupManager.GetEnvision_OkCancelMiddleBluePopup()
                                  .GetComponent<Envision_PopupController>();

            string text = $"{displayText}{Environment.NewLine}の学習途中のデータがあります。{Environment.NewLine}" +
                          $"このまま【開始する】を押してレッスンをはじめると、{Environment.NewLine}他のレッスンを途中から再開できなくなりますが、{Environment.NewLine}よろしいですか。";
            // OK deletes all backup data and lets the coroutine continue; cancel releases the
            // popup and ends the coroutine.
            pop.DataRepair(("通知"), null, text, () =>
            {
                // データ削除
                PlayData.Instance.AllDeleteBackUpData();
                //バックアップがない場合は今までのとうり、続ける
                isOkClick = true;
                isClick = true;
            }, () =>
            {
                // キャンセルは何もしない
                pop.Release();
                isClick = true;
            }, "開始する", "キャンセル");

            while (!isClick)
            {
                yield return null;
            }

            if (!isOkClick)
            {
                yield break;
            }
        }

        //選択したキャラクターの情報＆会話開始登録
        yield return _lessonApiData.LessonStart(contentCase, id);

        if (_lessonApiData.isOrganizationStartResponse != null)
        {
            //サイレントモードボタンのオン・オフ情報がある場合
            if (m_isSilentModeHeadsActive && m_silentModeHeadsController.IsFutureDisplayDisabled())
            {
                PlayData.Instance.IsSilentModeHeadsUpHidden = m_silentModeHeadsController.IsFutureDisplayDisabled();
            }
            // Clears the interruption key before writing fresh resume data for this lesson.
            PlayerPrefs.SetString("Omotenashi2_InterruptionData", "");
            PlayData.Instance.WriteBackUpData(null, null, 0, 0,
                            PlayData.Instance.PlayGameInfo.smallItem.smallItemName,
                            PlayData.Instance.m_playCharacterNameEn,
                            false, PlayData.Instance.bookName, PlayData.Instance.unitName,
                            PlayData.Instance.charaIdList, PlayData.Instance.uuID);
            SceneChanger.LoadScene(SceneChanger.Scene.EnvisionAITalk, SceneChanger.TransType.EnvisionTalkStart);
        }
        else
        {
            SceneChanger.LoadScene(SceneChanger.Scene.StudyHome, SceneChanger.TransType.Loading);
        }

    }

    // カスタムマイクページに遷移する処理
    private IEnumerator ChangeMicPage()
    {
        // Each page change fades out and waits for the fade to end, so pages are switched while
        // the screen is covered.
        FadeManager.FadeOut();
        while (FadeManager.IsFade())
        {
            yield return null;
        }
        m_micSetting.gameObject.SetActive(true); //入力デバイス設定ON

        m_micSetting.SetAPI(m_settingApiData);

        // The back event hides the mic page through BackModal, which also refreshes the character
        // display.
        this.m_micSetting.SetBackEvent(() =>
        {
            StartCoroutine(BackModal(m_micSetting.gameObject));
        }, true);

        // Settings are loaded after the page is active and before the fade-in, so the page appears
        // already filled.
        yield return m_micSetting.SettingLoad();

        FadeManager.FadeIn();
    }

    //キャラクター変更に遷移する処理
    private IEnumerator ChangeCharPage()
    {
        FadeManager.FadeOut();
        while (FadeManager.IsFade())
        {
            yield return null;
        }

        // The panel is built while the page is still hidden, then shown behind the fade.
        yield return this.m_characterChange.CreatePanel();

        this.m_characterChange.gameObject.SetActive(true);//キャラクター切り替え設定ON

        FadeManager.FadeIn();
    }

    // もどるボタン
    private IEnumerator BackModal(GameObject page)
    {
        FadeManager.FadeOut();
        while (FadeManager.IsFade())
        {
            yield return null;
        }

        // After hiding the sub-page, SetCharacterInfo rereads m_playCharacterID, which the
        // character page may have changed.
        if (page != null) page.gameObject.SetActive(false);

        SetCharacterInfo();

        FadeManager.FadeIn();
    }


    /// <summary>キャラクター情報GET</summary>
    private void SetCharacterInfo()
    {
        //キャラクター情報をセット
        List<OrganizationLessonListResponse.ContentCharacterList> characterList =
            PlayData.Instance.isOrganizationLessonLists.contens.FirstOrDefault(x => x.contentID == PlayData.Instance.PlayGameInfo.smallItem.id).characterList;

        SetCharacterIcon(PlayData.Instance.m_playCharacterID,
            characterList.FirstOrDefault(x => x.characterId == PlayData.Instance.m_playCharacterID).characterNameJp);

        PlayData.Instance.m_playCharacterNameEn = characterList.FirstOrDefault(x => x.characterId == PlayData.Instance.m_playCharacterID).characterNameEn;
    }

    // キャラクター選択でのキャラクター情報設定
    private void SetCharacterInfoModal()
    {
        // Maps English character names to IDs stored as strings; used only when no earlier
        // character is kept.
        var live2DCharacterIds = DataManager.Instance.GetLive2DDatas();

        //キャラクター情報をセット
        List<OrganizationLessonListResponse.ContentCharacterList> characterList =

            PlayData.Instance.isOrganizationLessonLists.contens.FirstOrDefault(x => x.contentID == PlayData.Instance.PlayGameInfo.smallItem.id).characterList;

        if (characterList != null)
        {
            //前のキャラクター情報が保持されている場合
            if (PlayData.Instance.MyCharacterId > 0)
            {
                foreach (var ccl in characterList)
                {
                    if (ccl.characterId == PlayData.Instance.MyCharacterId)
                    {
                        SetCharacterIcon(ccl.characterId, ccl.characterNameJp);
                        PlayData.Instance.m_playCharacterNameEn = ccl.characterNameEn;

                        // リストを追加する
                        PlayData.Instance.m_selectCharacterName.Add(ccl.characterNameEn);
                        PlayData.Instance.m_selectCharacterID.Add(ccl.characterId);
                    }
                    else
                    {
                        // リストを追加する
                        PlayData.Instance.m_selectCharacterName.Add(ccl.characterNameEn);
                        PlayData.Instance.m_selectCharacterID.Add(ccl.characterId);
                    }
                }

                // Still 0 means no entry matched MyCharacterId, so the icon falls back to the
                // default character, which must be in the list.
                if (PlayData.Instance.m_playCharacterID == 0)
                {
                    var character = characterList.Where(x => x.characterNameEn == defaultCharacterName).ToArray();
                    SetCharacterIcon(character[0].characterId, character[0].characterNameJp);
                }
            }
            else
            {
                // Here the icon ID comes from the name-to-ID map, e.g. "13" parses to 13, which
                // SetCharacterIcon maps to sprite index 12, while the lists take characterId.
                foreach (var ccl in characterList)
                {
                    if (ccl.characterNameEn == defaultCharacterName)
                    {
                        var id = Int32.Parse(live2DCharacterIds[ccl.characterNameEn]);
                        SetCharacterIcon(id, ccl.characterNameJp);

                        // リストを追加する
                        PlayData.Instance.m_selectCharacterName.Add(ccl.characterNameEn);
                        PlayData.Instance.m_selectCharacterID.Add(ccl.characterId);
                    }
                    else
                    {
                        // リストを追加する
                        PlayData.Instance.m_selectCharacterName.Add(ccl.characterNameEn);
                        PlayData.Instance.m_selectCharacterID.Add(ccl.characterId);
                    }
                }
            }
        }
        else
        {
            //デフォルトキャラ
            SetCharacterIcon(13, "John");

            // リストを追加する
            PlayData.Instance.m_selectCharacterName.Add(m_characterName.text);
            PlayData.Instance.m_selectCharacterID.Add(PlayData.Instance.m_playCharacterID);
        }
    }

    /// <summary>キャラクタのTicket情報</summary>
    private void ShowTicketInfo()
    {
        // The EX marker shows only when no regular tickets remain and at least one EX ticket does,
        // e.g. 0 and 2; 0 and 0 shows the regular marker.
        if (_regularTicket <= 0 && _exTicket > 0)
        {
            m_useExTicket.SetActive(true); // 赤
            m_useRegularTicket.SetActive(false); // 青
        }
        else
        {
            m_useExTicket.SetActive(false); // 赤
            m_useRegularTicket.SetActive(true); // 青
        }

        // With EX tickets, the text and regular icon move 34 units left of their current spot to
        // make room for the EX icon; Start calls this once.
        if (_exTicket > 0)
        {

            var textPos = m_haveTicket.transform.localPosition;
            m_haveTicket.transform.localPosition = new Vector3(textPos.x - 34, textPos.y, textPos.z); // テキスト位置移動

            var regularPos = m_haveRegularTicket.transform.localPosition;
            m_haveRegularTicket.transform.localPosition = new Vector3(regularPos.x - 34, regularPos.y, regularPos.z); // 青ティケット位置移動

            m_haveExTicket.SetActive(true);

            // 取得数を表示
            m_haveRegularTicket.GetComponentInChildren<Text>().text = _regularTicket.ToString();
            m_haveExTicket.GetComponentInChildren<Text>().text = _exTicket.ToString();
        }
        else
        {
            // 取得数を表示
            m_haveRegularTicket.GetComponentInChildren<Text>().text = _regularTicket.ToString();
        }
    }

    /// <summary>キャラクタの画像を変更</summary>
    private void SetCharacterIcon(int charID, string characterName)
    {
        // IDs 1 to 14 choose m_CharacterList[id - 1], so the array needs 14 sprites; other IDs
        // keep the current sprite, but the name and ID below are still set.
        switch (charID)
        {
            case 1:
                m_characterImage.sprite = m_CharacterList[0];
                break;
            case 2:
                m_characterImage.sprite = m_CharacterList[1];
                break;
            case 3:
                m_characterImage.sprite = m_CharacterList[2];
                break;
            case 4:
                m_characterImage.sprite = m_CharacterList[3];
                break;
            case 5:
                m_characterImage.sprite = m_CharacterList[4];
                break;
            case 6:
                m_characterImage.sprite = m_CharacterList[5];
                break;
            case 7:
                m_characterImage.sprite = m_CharacterList[6];
                break;
            case 8:
                m_characterImage.sprite = m_CharacterList[7];
                break;
            case 9:
                m_characterImage.sprite = m_CharacterList[8];
                break;
            case 10:
                m_characterImage.sprite = m_CharacterList[9];
                break;
            case 11:
                m_characterImage.sprite = m_CharacterList[10];
                break;
            case 12:
                m_characterImage.sprite = m_CharacterList[11];
                break;
            case 13:
                m_characterImage.sprite = m_CharacterList[12];
                break;
            case 14:
                m_characterImage.sprite = m_CharacterList[13];
                break;
            default:
                break;
        }

        //キャラクター名を変更する
        m_characterName.text = characterName;
        PlayData.Instance.m_playCharacterID = charID;
    }


    /// <summary>
    /// Runs only in debug builds and only logs the feedback and translation prompts; it stops early
    /// when the bundle has no feedback prompt.
    /// </summary>
    void PromptCheck(AssetBundle scenarioAssetBundle)
    {
        string promptText = "";

        var feedbackPromptObject = scenarioAssetBundle.LoadAsset("feedback_prompt");
        if (feedbackPromptObject == null)
        {
            Debug.Log("FBデータがありません");
            return;
        }
        var feedbackPromptAsset = (TextAsset)feedbackPromptObject;
        if (feedbackPromptAsset != null)
        {
            promptText = feedbackPromptAsset.text;
            Debug.Log(promptText);
        }
        else
        {
            Debug.LogWarning("FBデータの読み込みに失敗しました。");
        }

        EnvisionAITalkMainController.FeedbackPrompt feedbackPromptJsonData;
        feedbackPromptJsonData = JsonUtility.FromJson<EnvisionAITalkMainController.FeedbackPrompt>(promptText);
        if (feedbackPromptJsonData != null)
        {
            Debug.Log("FBsystem_prompt : " + feedbackPromptJsonData.system_prompt);
            Debug.Log("FBuser_prompt   : " + feedbackPromptJsonData.user_prompt);
        }
        else
        {
            Debug.Log("FBsystem_prompt : " + feedbackPromptJsonData?.system_prompt);
            Debug.Log("FBuser_prompt   : " + feedbackPromptJsonData?.user_prompt);
        }

        // 日本語の返答
        string promptTextJP = "";

        // A missing translation prompt is logged, and parsing then goes on with promptTextJP as
        // first set.
        UnityEngine.Object translationPromptObject = scenarioAssetBundle.LoadAsset("translation_prompt");
        if (translationPromptObject == null)
        {
            Debug.Log("FBJPデータがありません");
        }
        else
        {
            var jpPromptAsset = (TextAsset)translationPromptObject;
            if (jpPromptAsset != null)
            {
                promptTextJP = jpPromptAsset.text;
                Debug.Log("日本語プロンプト:" + promptTextJP);
            }
            else
            {
                Debug.LogWarning("FBJPデータの読み込みに失敗しました。");
            }
        }

        var feedbackPromptJP = JsonUtility.FromJson<EnvisionAITalkMainController.FeedbackPrompt>(promptTextJP);
        if (feedbackPromptJP != null)
        {
            Debug.Log("FBuser_prompt   : " + feedbackPromptJP.user_prompt);
        }
        else
        {
            // When parsing yields nothing, an empty FeedbackPrompt with blank system and user
            // prompts is built in its place.
            feedbackPromptJP = new EnvisionAITalkMainController.FeedbackPrompt();
            feedbackPromptJP.system_prompt = "";
            feedbackPromptJP.user_prompt = "";
        }

    }
}
