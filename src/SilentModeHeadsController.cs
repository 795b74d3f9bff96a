/*
 * Drives a silent-mode warning panel with a speaker test button and a "don't show again" toggle.
 * CheckVisibility hides or shows the panel from the persistent flag in PlayData. The toggle only
 * records the choice in _isFutureDisplayDisabled, which the hosting screen reads through
 * IsFutureDisplayDisabled and saves itself. The test button plays a sample voice through an
 * AudioSource and cycles sprites while it plays, with isPush blocking overlapping runs.
 * AdjustmentUi lets the host resize its panel and move this warning.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Project.Common;

/// <summary>
/// サイレントモードの注意喚起
/// サイレントモードを検知した時に出す注意喚起です
/// </summary>
public class SilentModeHeadsController : MonoBehaviour
{
    /// <summary>スピーカーテストボタン</summary>
    [SerializeField]
    private Button _speakerTestBtn;
    /// <summary>再生中のUIオブジェクト</summary>
    [SerializeField]
    private GameObject _playingUI;
    /// <summary>再生中のUIのSpriteを動かすImage</summary>
    [SerializeField]
    private Image _playingUISprite;
    /// <summary>再生中のUIのSprite</summary>
    [SerializeField]
    private Sprite[] _playingUISprites;
    /// <summary>確認のトグル(今後は表示しない)</summary>
    [SerializeField]
    private Toggle _confirmationToggle;

    /// <summary>オーディオソース</summary>
    private AudioSource _audioSource = default;
    /// <summary>再生中のフラグ</summary>
    private bool isPush = false;

    private void Start()
    {
        //AudioSouce取得
        _audioSource = transform.root.gameObject.GetComponent<AudioSource>();
        // The AudioSource is looked up on the root object first, then on this object; if neither
        // has one it stays null and the test coroutine exits at once.
        if (_audioSource == null)
        {
            _audioSource = this.gameObject.GetComponent<AudioSource>();
        }
        if (_audioSource != null)
        {
            Debug.Log("OBJ名:" + _audioSource.transform.root.name);
        }

        _confirmationToggle.onValueChanged.AddListener(FutureDisplayFlagChange_OnClick);
        _speakerTestBtn.onClick.AddListener(() =>
        {
            // A tap while a test is running is ignored; the flag is cleared when the coroutine
            // ends or bails out.
            if (isPush)
            {
                return;
            }

            isPush = true;
            StartCoroutine(SpeakerTestPlaying_OnClick());
        });
    }

    private bool _isFutureDisplayDisabled = false;
    /// <summary>
    /// フラグ切り替え
    /// </summary>
    /// <param name="isOn"></param>
    private void FutureDisplayFlagChange_OnClick(bool isOn)
    {
        _isFutureDisplayDisabled = isOn;
        Debug.Log(_isFutureDisplayDisabled ? "今後は表示しない" : "表示します");
    }

    /// <summary>
    /// フラグ取得
    /// </summary>
    /// <returns></returns>
    public bool IsFutureDisplayDisabled()
    {
        return _isFutureDisplayDisabled;
    }
    /// <summary>
    /// スピーカーボタン押下時の処理(音の再生とスピーカーのクルクル)
    /// </summary>
    /// <returns></returns>
    private IEnumerator SpeakerTestPlaying_OnClick()
    {
        if (!_audioSource)
        {
            Debug.Log("AudioSourceがありません");
            // Clearing the flag here matters: without it the button would stay locked for the rest
            // of the screen's life.
            isPush = false;
            yield break;
        }

        //音を再生する
        yield return VoiceManager.PlayVoice(PlayData.Instance.GetSampleVoiceActor(), "You are studying English with Brightway", _audioSource);
        //ボタンを非表示にする
        _speakerTestBtn.gameObject.SetActive(false);
        //スピーカーをクルクルさせるオブジェクトを表示にする
        _playingUI.gameObject.SetActive(true);
        //スピーカーをクルクルする秒数
        int index = 0;
        float interval = 0.5f;
        // Polls isPlaying every 0.5 seconds and advances the sprite with a modulo wrap, so with
        // three sprites the frames run 0, 1, 2, 0, 1; if the clip has already stopped when
        // PlayVoice returns, the loop is skipped.
        while (_audioSource.isPlaying)
        {
            // sprite切り替え
            _playingUISprite.sprite = _playingUISprites[index];
            // 次のループの準備
            index = (index + 1) % _playingUISprites.Length;

            yield return new WaitForSeconds(interval);
        }

        // 再生停止後、表示をもとに戻す
        _playingUISprite.sprite = _playingUISprites[0];

        //オブジェクト非表示
        _playingUI.gameObject.SetActive(false);
        //ボタンを表示に戻す
        _speakerTestBtn.gameObject.SetActive(true);

        // Cleared last, after the button is visible again, so a new test can only start from the
        // restored state.
        isPush = false;
    }

    /// <summary>
    /// サイレントモードの注意喚起を表示するかどうか
    /// </summary>
    public void CheckVisibility()
    {
        // Reads the saved PlayData flag, not the toggle, so ticking the toggle has no effect here
        // until the host stores it.
        if (PlayData.Instance.IsSilentModeHeadsUpHidden)
        {
            Debug.Log("注意喚起を非表示");
            Debug.Log("永久Flag :" + PlayData.Instance.IsSilentModeHeadsUpHidden);
            // 今後は表示しない設定なら注意喚起を表示しない
            this.gameObject.SetActive(false);
        }
        else
        {
            this.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// UIの調整(サイズの変更と位置の変更)
    /// サイレント注意喚起の位置やPanelのサイズを調整できます
    /// </summary>
    /// <param name="panelRectTransform"></param>
    /// <param name="panelSizeDeltaY"></param>
    /// <param name="silentUiPosY"></param>
    public void AdjustmentUi(RectTransform panelRectTransform, float panelSizeDeltaY, float silentUiPosY)
    {
        //サイズと位置調整用変数
        Vector2 tempSizeVec = panelRectTransform.sizeDelta;
        Vector2 tempPosVec;
        // 高さ調整用変数
        RectTransform silentMRectTransform = this.gameObject.GetComponent<RectTransform>();

        //変数にサイズをセットして更新する
        tempSizeVec.y = panelSizeDeltaY;
        // Only the height of the panel changes; its width is kept.
        panelRectTransform.sizeDelta = tempSizeVec;

        //変数に位置をセットして更新する
        tempPosVec = silentMRectTransform.anchoredPosition;
        // Only the vertical anchored position changes; x stays as it was.
        tempPosVec.y = silentUiPosY;
        silentMRectTransform.anchoredPosition = tempPosVec;
    }
}
