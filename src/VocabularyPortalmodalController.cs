/*
 * Modal shown before the lightning mini-game. Start adds a LessonApiData and a
 * LightningDataManager component, shows the question count, lets the silent-mode warning decide
 * its own visibility and enlarges the panel when it is shown, then registers OK and Cancel
 * callbacks through DataRepair. OK calls LessonStart and, on a response, saves the warning's
 * "don't show again" choice into PlayData and loads the LightningGame scene; without a response it
 * falls back to the Cancel path back to StudyHome. The shared isPush flag lets only one of these
 * transitions proceed.
 */
using BestHTTP;
using Cysharp.Threading.Tasks;
using Project.Common;
using Project.Common.NetWork.Data;
using Project.Json;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Project.LightningGame;
using Project.StudyHome;

public class VocabularyPortalmodalController : Envision_PopupController
{
    [SerializeField]
    private Text m_questionNumText;
    private bool isPush = false;

    /// <summary>
    /// 学習の開始/終了の通信で使用するクラスをインスタンス化
    /// </summary>
    private LessonApiData _lessonApiData = default;

    // サイレントモード注意喚起
    [SerializeField] private SilentModeHeadsController m_silentModeHeadsController;
    [SerializeField] private RectTransform m_panelRectTransform;
    // UIのサイズと位置調整用変数
    private float _panelSizeDeltaY = 756;
    private float _silentUiPosY = -110;
    private bool m_isSilentModeHeadsActive = true;
    private void Start()
    {
        base.Start();

        _lessonApiData = this.gameObject.AddComponent<LessonApiData>();

        //小分類別の問題数を取得・表示
        LightningDataManager lightningDataManager
            = transform.gameObject.AddComponent<LightningDataManager>();

        if (lightningDataManager.Init())
        {
            // With 12 questions the text becomes "全12問"; if Init fails the label keeps its
            // previous text.
            m_questionNumText.text = string.Format("全{0}問", lightningDataManager.isQuestions.Count);
        }

        m_silentModeHeadsController.CheckVisibility();
        // Read after CheckVisibility so the value reflects the saved hide setting, and reused
        // later to skip reading the toggle of a hidden warning.
        m_isSilentModeHeadsActive = m_silentModeHeadsController.gameObject.activeSelf;
        if(m_isSilentModeHeadsActive)
        {
            // Sets the panel height to 756 and the warning's y position to -110 to make room for
            // it.
            m_silentModeHeadsController.AdjustmentUi(m_panelRectTransform, _panelSizeDeltaY, _silentUiPosY);
        }
        //OKが押されたらミニゲームスタートのコールバック
        DataRepair(null,null,null,
            () => 
            {
                StartCoroutine(OKAction());
            },
            () => 
            {
                CancelAction();
            });

    }
    /// <summary>
    /// OK動作
    /// </summary>
    /// <returns></returns>
    private IEnumerator OKAction()
    {
        if (isPush)
        {
            yield break;
        }

        isPush = true;

        int contentCase = (int)PlayData.Instance.PlayGameInfo.isOrgCase;
        int contentId = PlayData.Instance.PlayGameInfo.smallItem.id;
        yield return _lessonApiData.LessonStart(contentCase, contentId);
        // A non-null organization start response is taken as a successful start.
        if (_lessonApiData.isOrganizationStartResponse != null)
        {
            // The flag is written only when the box is ticked, so an earlier true value is not
            // reset to false here.
            if (m_isSilentModeHeadsActive && m_silentModeHeadsController.IsFutureDisplayDisabled())
            {
                PlayData.Instance.IsSilentModeHeadsUpHidden = m_silentModeHeadsController.IsFutureDisplayDisabled();
            }

            PlayData.Instance.SelectedMiniGameType = PlayData.MiniGameType.Lightning;
            SceneChanger.LoadScene(SceneChanger.Scene.LightningGame, SceneChanger.TransType.Loading);
        }
        else
        {
            // A failed start leaves this modal as Cancel does, so the flag is cleared first.
            isPush = false;
            CancelAction();
        }
    }
    private void CancelAction()
    {
        if (isPush)
        {
            return;
        }

        isPush = true;

        // Sets the page-top state in PlayData before StudyHome loads.
        PlayData.Instance.isPageTop = PlayData.Category.Non;
        PlayData.Instance.isPageTopORG = true;
        SceneChanger.LoadScene(SceneChanger.Scene.StudyHome, SceneChanger.TransType.Loading);
    }

}
