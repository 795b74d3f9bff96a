/*
 * Popup holding a code field and a nickname field for organization users. Callers read the typed
 * values with GetCode and GetNickname and flag a bad entry with SetErrorCode or SetErrorNickname,
 * which swap that field's background to sprite 1. Any edit to a field puts its background back to
 * sprite 0, so the error highlight clears as soon as the user types. _inputfieldSprites must
 * therefore hold at least two sprites: index 0 normal, index 1 error.
 */
using UnityEngine;
using UnityEngine.UI;

public class OrganizationUserInputPopUp : Envision_PopupController
{
    /// <summary>ポップアップ本体</summary>
    [SerializeField]
    private RectTransform _body;
    [SerializeField]
    private InputField _inputCodeField;
    [SerializeField]
    private Image _inputCodeFieldImage;
    [SerializeField]
    private InputField _inputNicknameField;
    [SerializeField]
    private Image _inputNicknameFieldImage;
    [SerializeField]
    private Sprite[] _inputfieldSprites;
    /// <summary>エラー文</summary>
    [SerializeField]
    private GameObject[] _errorTexts;

    private bool _isInputOver;


    public bool IsInputOver
    {
        set { _isInputOver = value; }
    }

    public override void Start()
    {
        base.Start();

        _inputCodeField.onValueChanged.AddListener((string value) =>
        {
            // Only asterisks matching the input length are logged, so "abc" appears as "***" and
            // the entered code itself is not written out.
            Debug.LogWarning("入力:" + new string('*', value == null ? 0 : value.Length));
            _inputCodeFieldImage.sprite = _inputfieldSprites[0];
        });

        _inputNicknameField.onValueChanged.AddListener((string value) =>
        {
            _inputNicknameFieldImage.sprite = _inputfieldSprites[0];
        });
    }

    /// <summary>
    /// 入力されたコードをスクリプトに返す処理
    /// </summary>
    /// <returns></returns>
    public string GetCode()
    {
        return _inputCodeField.text;
    }

    /// <summary>
    /// 入力されたニックネームをスクリプトに返す処理
    /// </summary>
    /// <returns></returns>
    public string GetNickname()
    {
        return _inputNicknameField.text;
    }

    #region エラー表示

    public void SetErrorCode()
    {
        _inputCodeFieldImage.sprite = _inputfieldSprites[1];
    }

    public void SetErrorNickname()
    {
        _inputNicknameFieldImage.sprite = _inputfieldSprites[1];
    }

    #endregion

}
