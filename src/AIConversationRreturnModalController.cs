/*
 * Drives a modal that offers to resume an AI conversation from a saved backup file. On Start it
 * parses the affiliation, teaching-material and contents IDs from the first backup file name. It
 * reads that backup through PlayData to fill in the material, book, unit and lesson texts and to
 * pick the character to show, and any exception during this setup hides the modal. The mic and
 * character buttons fade to a sub-page, and coming back redraws the character. OK fetches the
 * material's unit list, finds the unit whose title equals the saved unit name, and loads the
 * Download scene with the resume state written into PlayData.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Project.Common;
using Project.Home;
using UnityEngine;
using UnityEngine.UI;
using static Project.Common.WebApiManager;

public class AIConversationRreturnModalController : MonoBehaviour
{
    [SerializeField] private Button       m_cancel;         // 戻るボタン
    [SerializeField] private Button       m_ok;             // 確定ボタン
    [SerializeField] private Button       m_charaBtn;       // キャラ
    [SerializeField] private Button       m_micBtn;         // マイク
    [SerializeField] private Button       m_charaBackBtn;   // キャラ戻る
    [SerializeField] private CharacterChangeController m_characterChange;      // キャラ変更
    [SerializeField] private StudyHomeMicSetting m_micSetting;                 // マイク変更
    [SerializeField] private Image        m_characterImage; // キャラ
    [SerializeField] private Text         m_characterName;  // キャラ名
    [SerializeField] private Text         m_materialInfoText;// 教材名Book名ユニット名
    [SerializeField] private Text         m_lessonInfoText; // コンテンツ名
    [SerializeField] private Sprite[]     m_CharacterList;  // キャラアイコンリスト
    [SerializeField] private SilentModeHeadsController m_silentModeHeadsController;
    [SerializeField] private RectTransform m_panelRectTransform;
    

    /// <summary>
    /// Created in Start as a component on this same object when unset, and handed to the mic
    /// settings page each time that page opens.
    /// </summary>
    private SettingApiData m_settingApiData;
    /// <summary>
    /// Backup file paths from PlayData; only the first entry is ever read, in ReturnSetup.
    /// </summary>
    private string[] _backUpFiles = null;
    /// <summary>
    /// English character name stored in the backup; SetDefaultCharacterName sets it and
    /// SetCharacterInfoModal uses it to choose the fallback character.
    /// </summary>
    private string defaultCharacterName;
    /// <summary>
    /// Whether the silent-mode heads-up object was active right after CheckVisibility in Start; OK
    /// consults it before leaving the scene.
    /// </summary>
    private bool m_isSilentModeHeadsActive;
    private string m_affiliationName = "";
    /// <summary>
    /// These IDs stay 0 until ReturnSetup parses them from the file name, and every later backup
    /// read uses them as its key.
    /// </summary>
    private int m_affiliationID = 0;
    private string m_materialName ="";
    private int m_teachingMaterialsID = 0;
    /// <summary>
    /// Unit title from the backup; OK looks up the unit whose unitTitle equals it exactly.
    /// </summary>
    private string m_unitName = "";
    private int m_contentsID=0;

    [SerializeField]private Image m_blackfilter;
    /// <summary>
    /// Set when OK starts its request so further taps are ignored; it is reset when the request
    /// fails.
    /// </summary>
    private bool isPush = false;

    void Start()
    {
        // キャラ設定初期化
        PlayData.Instance.m_playCharacterID = 0;
        // Emptied here because SetCharacterInfoModal appends every character again, so reopening
        // the modal does not duplicate entries.
        PlayData.Instance.m_selectCharacterName.Clear();
        PlayData.Instance.m_selectCharacterID.Clear();

        // 画面ボタン設定
        m_cancel.onClick.AddListener(() => OnClickCancelButton());
        // OK runs as a coroutine because it has to wait on the unit-list web request.
        m_ok.onClick.AddListener(() => StartCoroutine(OnClickOKButton()));
        // The black filter behind the modal closes it the same way the cancel button does.
        m_blackfilter.GetComponent<Button>().onClick.AddListener(() => OnClickCancelButton());

        if (m_settingApiData == null)
        {
            // メモ：モーダルは使い捨てでいいので、ゲームオブジェクトに貼り付ける
            m_settingApiData = gameObject.AddComponent<SettingApiData>();
        }

        m_micBtn.onClick.AddListener(() =>  StartCoroutine(ChangeMicPage()));
        m_charaBtn.onClick.AddListener(() => StartCoroutine(ChangeCharPage()));
        // Returning from the character page hides that page and redraws the chosen character.
        m_charaBackBtn.onClick.AddListener(() => StartCoroutine(BackModal(m_characterChange.gameObject)));
        m_silentModeHeadsController.CheckVisibility();
        // Captured after CheckVisibility so the value reflects the state at the moment the modal
        // opened.
        m_isSilentModeHeadsActive = m_silentModeHeadsController.gameObject.activeSelf;
        
        // Order matters: ReturnSetup sets the IDs and names the later steps read, and
        // SetDefaultCharacterName fills defaultCharacterName before SetCharacterInfoModal matches
        // against it.
        try
        { 
            // 戻る設定
            ReturnSetup();
            SetDefaultCharacterName(); 
            // UI設定
            SetCharacterInfoModal();
            // 黒フィルター位置調整
            AdjustFilterPosition();
           
            PlayData.Instance.IsShowNotification = true;
        }
        catch (System.Exception e)
        {
            // Any exception lands here, including the plain ones ReturnSetup throws for missing
            // data and an int.Parse failure, and the modal is closed instead of showing partial
            // info.
            Debug.LogError(e);
            // 非表示
            HideThisObject();
        }
    }

    private void SetDefaultCharacterName()
    {
        // Uses the IDs parsed by ReturnSetup; when there were no backup files they are all 0.
        var backupData = PlayData.Instance.ReadBackUpData(m_affiliationID, m_teachingMaterialsID, m_contentsID);
        if (backupData != null && !string.IsNullOrEmpty(backupData.CharaName))
        {
            defaultCharacterName = backupData.CharaName;
            Debug.Log("デフォルトキャラ: " + defaultCharacterName);

            // OrganizationLessonListResponse.CharacterList から characterNameEn を取得
            var character = backupData.charaInfoList?.FirstOrDefault(x => x.characterNameEn == defaultCharacterName);
            if (character != null && !string.IsNullOrEmpty(character.characterNameEn))
            {
                PlayData.Instance.m_playCharacterNameEn = character.characterNameEn;
                return;
            }
        }
    }

    /// <summary>
    /// モーダルを閉じる場合
    /// </summary>
    private void OnClickCancelButton() {
        // 非表示
        HideThisObject();
    }

    /// <summary>
    /// オブジェクトを非表示
    /// </summary>
    private void HideThisObject()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// レッスンに戻る場合
    /// </summary>
    private IEnumerator OnClickOKButton()
    {
        // Ignores repeated taps while the request and scene change are in progress.
        if (isPush)
        {
            yield break;
        }
        isPush = true;
        // 途中から戻るフラグ
        PlayData.Instance.IsAITalkIntermediateReturnStart = true;

        // These PlayData fields are written before the request and stay written even if it fails.
        PlayData.Instance.isOrganizationID = PlayData.Instance.accountLoginResponseData.organizationID;
        PlayData.Instance.isAffiliationID = m_affiliationID;
        PlayData.Instance.affiliationName = m_affiliationName;
        PlayData.Instance.isTeachingMaterialsID = m_teachingMaterialsID;
        PlayData.Instance.isOrganization = true;

        bool isError = false;
        MaterialUnitListResponse materialUnitListResponse = new MaterialUnitListResponse();
        // Yields until WebApiManager finishes; success stores the response, and failure only sets
        // isError.
        yield return WebApiManager.Instance.MaterialUnitList(
            m_teachingMaterialsID,
            m_affiliationID,
            (MaterialUnitListResponse res, ApiConnection apiRet) =>
            {
                materialUnitListResponse = res;
            }, (error) => { isError = true; });

        // On error nothing is loaded and the user stays on this modal, free to press OK again.
        if (isError)
        {
            isPush = false;
            yield break;
        }

        void TransitionToBackupUnit(MaterialUnitListResponse unitListResponse, string materialName)
        {
            var unitCount = unitListResponse.unitDatas.Count;
            // Exact title match against the saved unit name; with no match no scene is loaded.
            var unit = unitListResponse.unitDatas.FirstOrDefault(x => x.unitTitle == m_unitName);
            Debug.Log("教材名" + m_materialName + "ユニット名" + unit?.unitTitle);
            if (unit != null)
            {
                // モーダル開いた時点で効果音がONだったら、モーダルで効果音を変更して閉じると効果音がONに戻る
                if (m_isSilentModeHeadsActive)
                {
                    // The hidden flag changes only when the heads-up was active at open and now
                    // reports future display disabled, so it is only ever set to true here.
                    if ( m_silentModeHeadsController.IsFutureDisplayDisabled())
                    {
                        // モーダル開いた時点でOFF
                        PlayData.Instance.IsSilentModeHeadsUpHidden = m_silentModeHeadsController.IsFutureDisplayDisabled();
                    }
                }

                // Loads the Download scene with the Loading transition; the unit title and ID and
                // the zeroed continuation IDs are then written to PlayData.
                SceneChanger.LoadScene(SceneChanger.Scene.Download, SceneChanger.TransType.Loading);
                PlayData.Instance.teachingMaterialName = unit.unitTitle;
                PlayData.Instance.unitID = unit.unitId;
                PlayData.Instance.continuationTeachingMaterialsId = 0;
                PlayData.Instance.continuationUnitId = 0;
                PlayData.Instance.continuationContentsId = 0;
            }
        }

        TransitionToBackupUnit(materialUnitListResponse, m_materialName);
    }

    private IEnumerator ChangeMicPage()
    {
        // Each page switch fades out, waits until FadeManager reports the fade is done, swaps
        // pages, then fades in, so the swap happens behind a covered screen.
        FadeManager.FadeOut();
        while (FadeManager.IsFade())
        {
            yield return null;
        }
        
        m_micSetting.gameObject.SetActive(true);
        // Hands over the SettingApiData made in Start; the back event returns through BackModal
        // with this page.
        m_micSetting.SetAPI(m_settingApiData);
        m_micSetting.SetBackEvent(() => StartCoroutine(BackModal(m_micSetting.gameObject)), true);
        // The fade-in waits until the settings have loaded.
        yield return m_micSetting.SettingLoad();

        FadeManager.FadeIn();
    }

    private IEnumerator ChangeCharPage()
    {
        FadeManager.FadeOut();
        while (FadeManager.IsFade())
        {
            yield return null;
        }
        // The panel is built before the page is activated, so it appears already populated.
        yield return m_characterChange.CreatePanel();
        m_characterChange.gameObject.SetActive(true);
        FadeManager.FadeIn();
    }
    
    private IEnumerator BackModal(GameObject page)
    {
        FadeManager.FadeOut();
        while (FadeManager.IsFade())
        {
            yield return null;
        }


        //ページ非表示
        if (page != null)
        {
            // A null page skips the hiding, but the character is still refreshed.
            page.gameObject.SetActive(false);
        }


        // Rereads m_playCharacterID, so whichever character PlayData holds after the sub-page
        // closes is the one shown.
        SetCharacterInfo();
        FadeManager.FadeIn();
    }

    private void SetCharacterInfo()
    {
        List<OrganizationLessonListResponse.ContentCharacterList> charList = PlayData.Instance.ReadBackUpData(m_affiliationID, m_teachingMaterialsID, m_contentsID).charaInfoList;

        // An m_playCharacterID that is not in the list leaves the character shown as it is.
        if (charList != null && charList.Any(x => x.characterId == PlayData.Instance.m_playCharacterID))
        {
            // Example: m_playCharacterID 5 present in the list shows m_CharacterList[4] with that
            // entry's Japanese name and stores its English name.
            SetCharacterIcon(PlayData.Instance.m_playCharacterID, charList.FirstOrDefault(x => x.characterId == PlayData.Instance.m_playCharacterID).characterNameJp);
            PlayData.Instance.m_playCharacterNameEn = charList.FirstOrDefault(x => x.characterId == PlayData.Instance.m_playCharacterID).characterNameEn;
        }
    }

    private void SetCharacterInfoModal()
    {
        // Every character's English name and ID are appended in list order by both branches, so
        // the two selection lists stay index-aligned.
        List<OrganizationLessonListResponse.ContentCharacterList> charList = PlayData.Instance.ReadBackUpData(m_affiliationID, m_teachingMaterialsID, m_contentsID).charaInfoList;
        Debug.Log(charList?.Count);
        if (charList != null)
        {
            // With MyCharacterId set, that character is shown; otherwise the backup's default name
            // decides.
            if (PlayData.Instance.MyCharacterId > 0)
            {
                foreach (var character in charList)
                {
                    if (character.characterId == PlayData.Instance.MyCharacterId)
                    {
                        SetCharacterIcon(character.characterId, character.characterNameJp);
                        PlayData.Instance.m_playCharacterNameEn = character.characterNameEn;

                        PlayData.Instance.m_selectCharacterName.Add(character.characterNameEn);
                        PlayData.Instance.m_selectCharacterID.Add(character.characterId);
                    }
                    else
                    {
                        PlayData.Instance.m_selectCharacterName.Add(character.characterNameEn);
                        PlayData.Instance.m_selectCharacterID.Add(character.characterId);
                    }
                }

                // Still 0 only when no entry matched MyCharacterId, because Start reset it and
                // SetCharacterIcon sets it on a match; the default character name is then used.
                if (PlayData.Instance.m_playCharacterID == 0)
                {
                    var defaultCharacters = charList.Where(x => x.characterNameEn == defaultCharacterName).ToArray();
                    SetCharacterIcon(defaultCharacters[0].characterId, defaultCharacters[0].characterNameJp);
                }
            }
            else
            {
                foreach (var character in charList)
                {
                    if (character.characterNameEn == defaultCharacterName)
                    {
                        SetCharacterIcon(character.characterId, character.characterNameJp);

                        PlayData.Instance.m_selectCharacterName.Add(character.characterNameEn);
                        PlayData.Instance.m_selectCharacterID.Add(character.characterId);
                    }
                    else
                    { 
                        PlayData.Instance.m_selectCharacterName.Add(character.characterNameEn);
                        PlayData.Instance.m_selectCharacterID.Add(character.characterId);
                    }
                }
            }
        }
        else
        {
            // デフォルトがJohnの場合
            SetCharacterIcon(13, "John");
            // The call above has just set the name text to "John" and m_playCharacterID to 13, so
            // the lists hold that single entry.
            PlayData.Instance.m_selectCharacterName.Add(m_characterName.text);
            PlayData.Instance.m_selectCharacterID.Add(PlayData.Instance.m_playCharacterID);
        }
    }

    private void SetCharacterIcon(int charID, string characterName)
    {
        // IDs 1 to 14 map to sprite index ID minus 1, e.g. 13 gives m_CharacterList[12]. Any other
        // ID leaves the current sprite, although the name and m_playCharacterID are still updated.
        switch(charID)
        {
            case 1:  m_characterImage.sprite = m_CharacterList[0];  break;
            case 2:  m_characterImage.sprite = m_CharacterList[1];  break;
            case 3:  m_characterImage.sprite = m_CharacterList[2];  break;
            case 4:  m_characterImage.sprite = m_CharacterList[3];  break;
            case 5:  m_characterImage.sprite = m_CharacterList[4];  break;
            case 6:  m_characterImage.sprite = m_CharacterList[5];  break;
            case 7:  m_characterImage.sprite = m_CharacterList[6];  break;
            case 8:  m_characterImage.sprite = m_CharacterList[7];  break;
            case 9:  m_characterImage.sprite = m_CharacterList[8];  break;
            case 10: m_characterImage.sprite = m_CharacterList[9];  break;
            case 11: m_characterImage.sprite = m_CharacterList[10]; break;
            case 12: m_characterImage.sprite = m_CharacterList[11]; break;
            case 13: m_characterImage.sprite = m_CharacterList[12]; break;
            case 14: m_characterImage.sprite = m_CharacterList[13]; break;
        }

        m_characterName.text = characterName;
        PlayData.Instance.m_playCharacterID = charID;
    }

    private void SetBookInfo(string teachingMaterialsName, string bookName, string unitName)
    {
        // Example: "A", "B" and "C" are shown as "A|B|C".
        m_materialInfoText.text = teachingMaterialsName + "|" + bookName + "|" + unitName;
        m_materialName = teachingMaterialsName;
        // Kept for OK, which matches it against the unit titles.
        m_unitName = unitName;
     
    }
    private void SetContentsName(string contentsName)
    {
        // A null or empty name leaves the lesson text as it is.
        if (!string.IsNullOrEmpty(contentsName))
        {
            m_lessonInfoText.text =( contentsName);
        }
    }

    private void ReturnSetup()
    {
        // Only the first path returned is used.
        _backUpFiles = PlayData.Instance.GetBackUpDataFils();
        // With no backup files the IDs stay 0 and the texts stay unset, and no exception is
        // raised.
        if (_backUpFiles == null || _backUpFiles.Length == 0) return;

        // 先頭ファイルの名前を取得
        var fileName = System.IO.Path.GetFileName(_backUpFiles[0]);
        Debug.Log("ファイル名: " + fileName);

        // ファイル名内のすべての数値を抽出
        var matches = Regex.Matches(fileName, @"\d+");
        // Digit runs are taken in order of appearance, so a name such as "a12_b34_c56" gives 12,
        // 34 and 56 and any further runs are ignored. Fewer than three runs aborts setup.
        if (matches.Count < 3)
        {
            Debug.LogWarning("ファイル名から必要なIDが取得できません");
            throw new System.Exception();
        }

        // 1つ目から3つ目の数字を取得
        m_affiliationID = int.Parse(matches[0].Value);
        // A digit run too large for int makes int.Parse throw, which Start also catches.
        m_teachingMaterialsID = int.Parse(matches[1].Value);
        m_contentsID = int.Parse(matches[2].Value);

        // Looks up the affiliation and then the material in the login data; if either is missing,
        // setup throws.
        var affiliationData = PlayData.Instance.accountLoginResponseData.affiliationList?.FirstOrDefault(x => x.id == m_affiliationID);
        if (affiliationData != null)
        {
            var teachingMaterialData = affiliationData.teachingMaterialClassList?.FirstOrDefault(x => x.teachingMaterialID == m_teachingMaterialsID);
            if (teachingMaterialData != null)
            {
                 Debug.Log($"{teachingMaterialData.teachingMaterialID}:{teachingMaterialData.teachingMaterialName}");

                 Debug.Log($"所属ID:{m_affiliationID}|教材ID:{m_teachingMaterialsID}|コンテンツID:{m_contentsID}");
                 Debug.Log(PlayData.Instance.IsReadBackUpData(m_affiliationID, m_teachingMaterialsID, m_contentsID) ? "ファイルがある" :"ファイルがない");
                var backupData = PlayData.Instance.ReadBackUpData(m_affiliationID, m_teachingMaterialsID, m_contentsID);

                // A null backup leaves the texts unset without throwing.
                if (backupData != null)
                {
                    SetContentsName(backupData.Title);

                    m_affiliationName = affiliationData.affiliationName;

                    // All three names are required because SetBookInfo joins them and OK later
                    // needs the unit name.
                    if (string.IsNullOrEmpty(teachingMaterialData.teachingMaterialName) || string.IsNullOrEmpty(backupData.bookName) || string.IsNullOrEmpty(backupData.unitName))
                    {
                        Debug.LogWarning("教材名Book名ユニット名が取得できません");
                        throw new System.Exception();
                    }
                    SetBookInfo(teachingMaterialData.teachingMaterialName, backupData.bookName, backupData.unitName);
                }
            }
            else
            {
                Debug.LogWarning("教材データが取得できません");
                throw new System.Exception();
            }
        }
        else
        {
            Debug.LogWarning("所属データが取得できません");
            throw new System.Exception();
        }
    }

    private void SpeakerTestInit()
    {
        // Paid accounts apply the Azure speech settings; others start VoiceText only when it is
        // enabled and has not been started yet.
        if (PlayData.Instance.IsPaidAccount)
        {
            AzureSpeechServiceManager.SetSetting();
        }
        else
        {
            //VoiceTextの初期化処理
            if (PlayData.Instance.isVoiceText == true && VoiceText.VoiccTextInitStartText == false)
            {
                StartCoroutine(VoiceTextInit());
            }

        }
    }
    /// <summary>
    /// Waits one frame, then tries to load the voice DB; success sets the status flag and failure
    /// sets ErrorMessage.
    /// </summary>
    IEnumerator VoiceTextInit()
    {
        bool result = true;
        yield return null;
        //DB起動
        if (result == true)
        {
            // The started flag is set afterwards whether or not the load succeeds, so
            // SpeakerTestInit will not launch this again.
            if (VoiceText.LoadVoiceDB() == true)
            {
                VoiceText.VoiccTextInitStartTextStatus = true;
            }
            else
            {
                VoiceText.ErrorMessage = "音声DBのロードに失敗しました。";
            }

        }

        //初期化完了
        VoiceText.VoiccTextInitStartText = true;
    }


    /// <summary>
    /// Places the filter at x 0 and at the negative of this modal's anchored y; e.g. a modal at y
    /// 120 puts the filter at y -120.
    /// </summary>
    void AdjustFilterPosition()
    {
        // 黒フィルター位置調整
        RectTransform blackFilterRect = m_blackfilter.GetComponent<RectTransform>();
        Vector3 pos = blackFilterRect.position;
        RectTransform myRect = GetComponent<RectTransform>();
        pos.y = -myRect.anchoredPosition.y;
        pos.x = 0;
        // The Vector3 converts to the Vector2 anchoredPosition, dropping z.
        blackFilterRect.anchoredPosition = pos;
    }
}
