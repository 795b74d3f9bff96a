/*
 * Shows modal popups under the scene's uGuiCanvas and keeps every instance in one static list, so
 * they can be counted or closed together. Each popup prefab is built once through
 * Envision_PopupController.MakePrefab and then cloned; the caller fills the clone's texts and
 * callbacks with DataRepair. The controller wires its buttons in Start, and the click lambdas read
 * the callback fields only when clicked, so DataRepair may run before or after Start. A popup
 * answered with a callback stays open until something closes it, for example ReleasePopup.
 */
using System;
using System.Collections.Generic;
using Project.Common;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ポップアップ管理。ポップアップはシーンの uGuiCanvas の下に出す
/// </summary>
public static class PopupManager
{
    /// <summary>
    /// Built on first use and reused; the error prefab has no Cancel button, while the OK/Cancel
    /// prefab has both.
    /// </summary>
    private static GameObject s_errorPrefab;
    private static GameObject s_okCancelPrefab;
    /// <summary>
    /// Entries compare equal to null once Unity destroys them, for example after
    /// Envision_PopupController.Release, so readers skip or prune them.
    /// </summary>
    private static readonly List<GameObject> s_popups = new List<GameObject>();

    /// <summary>
    /// Error popup with one OK button; only OK answers it. Without onOk, OK closes the popup.
    /// </summary>
    public static void ShowErrorPopup(string message, Action onOk = null)
    {
        if (s_errorPrefab == null) s_errorPrefab = Envision_PopupController.MakePrefab("Envision_ErrorPopup", false);
        var popup = Show(s_errorPrefab).GetComponent<Envision_PopupController>();
        // The error popup has no Cancel callback, so without this a click on the filter would
        // close it through Answer.
        popup.SetBlackFilterNotClose();
        // DataRepair does not read the subtitle, and the null onCancel only matters for the
        // filter, which is switched off above.
        popup.DataRepair("エラー", null, message, onOk, null);
    }

    /// <summary>
    /// A new OK/Cancel popup, to be filled with Envision_PopupController.DataRepair.
    /// </summary>
    public static GameObject GetEnvision_OkCancelMiddleBluePopup()
    {
        if (s_okCancelPrefab == null) s_okCancelPrefab = Envision_PopupController.MakePrefab("Envision_OkCancelMiddleBluePopup", true);
        return Show(s_okCancelPrefab);
    }

    /// <summary>Closes every popup shown.</summary>
    public static void ReleasePopup()
    {
        foreach (var popup in s_popups)
        {
            if (popup != null) UnityEngine.Object.Destroy(popup);
        }
        // Clearing after the loop drops the references to objects already destroyed or queued for
        // destruction.
        s_popups.Clear();
    }

    public static bool IsExistPopUp()
    {
        // Destroyed popups are pruned first, so a popup closed by its own Release is not counted.
        s_popups.RemoveAll(x => x == null);
        return s_popups.Count > 0;
    }

    /// <summary>
    /// Requires an active object named uGuiCanvas; GameObject.Find returns null otherwise, and the
    /// transform access throws.
    /// </summary>
    private static GameObject Show(GameObject prefab)
    {
        var popup = UnityEngine.Object.Instantiate(prefab);
        // Passing false keeps the prefab's local position, size and scale instead of its world
        // placement.
        popup.transform.SetParent(GameObject.Find("uGuiCanvas").transform, false);
        // As last sibling it draws over everything already under the canvas, including older
        // popups.
        popup.transform.SetAsLastSibling();
        s_popups.Add(popup);
        return popup;
    }
}

/// <summary>
/// ポップアップ制御。タイトル・本文と OK/キャンセルボタン、背面の黒フィルター
/// </summary>
public class Envision_PopupController : MonoBehaviour
{
    [SerializeField] private Text m_titleText;
    [SerializeField] private Text m_messageText;
    [SerializeField] private Button m_okButton;
    [SerializeField] private Button m_cancelButton;
    [SerializeField] private Button m_blackFilter;

    private Action m_onOk;
    private Action m_onCancel;
    private bool m_isFilterClose = true;

    /// <summary>
    /// Wires the buttons. A button without a callback closes the popup; the black filter acts as
    /// Cancel unless SetBlackFilterNotClose was called.
    /// </summary>
    public virtual void Start()
    {
        if (m_okButton != null) m_okButton.onClick.AddListener(() => Answer(m_onOk));
        if (m_cancelButton != null) m_cancelButton.onClick.AddListener(() => Answer(m_onCancel));
        if (m_blackFilter != null) m_blackFilter.onClick.AddListener(() =>
        {
            if (m_isFilterClose) Answer(m_onCancel);
        });
    }

    /// <summary>
    /// Sets the texts and the button callbacks. A null text keeps the one the popup has.
    /// </summary>
    public void DataRepair(string title, string subTitle, string message, Action onOk, Action onCancel, string okText = null, string cancelText = null)
    {
        SetText(m_titleText, title);
        SetText(m_messageText, message);
        SetText(m_okButton, okText);
        SetText(m_cancelButton, cancelText);
        m_onOk = onOk;
        m_onCancel = onCancel;
    }

    /// <summary>Clicks on the black filter no longer close the popup.</summary>
    public void SetBlackFilterNotClose()
    {
        m_isFilterClose = false;
    }

    public void Release()
    {
        Destroy(gameObject);
    }

    private void Answer(Action callback)
    {
        // With a callback the popup stays open and the callback decides what happens next; only a
        // missing callback closes it.
        if (callback != null) callback();
        else Release();
    }

    private static void SetText(Component part, string value)
    {
        // The search includes the object itself and inactive children, so it finds a Text field
        // directly or a button's label.
        Text text = part != null ? part.GetComponentInChildren<Text>(true) : null;
        if (text != null && value != null) text.text = value;
    }

    /// <summary>
    /// Builds the popup prefab: name/BlackFilter, name/Window/{Title, Message, OkButton, CancelButton}.
    /// </summary>
    internal static GameObject MakePrefab(string name, bool hasCancel)
    {
        var root = new GameObject(name);
        root.AddComponent<RectTransform>().sizeDelta = new Vector2(1334, 750);
        var popup = root.AddComponent<Envision_PopupController>();

        var filter = new GameObject("BlackFilter");
        filter.transform.SetParent(root.transform, false);
        filter.AddComponent<Image>().color = new Color(0, 0, 0, 0.5f);
        var filterRect = filter.GetComponent<RectTransform>();
        // Anchors stretched from 0 to 1 with a zero size delta make the filter cover the whole
        // 1334x750 root and catch clicks around the window.
        filterRect.anchorMin = Vector2.zero;
        filterRect.anchorMax = new Vector2(1, 1);
        popup.m_blackFilter = filter.AddComponent<Button>();

        var window = new GameObject("Window");
        window.transform.SetParent(root.transform, false);
        window.AddComponent<Image>();
        window.GetComponent<RectTransform>().sizeDelta = new Vector2(640, 400);

        popup.m_titleText = InterfaceButton.MakeText("Title", window.transform, new Vector2(0, 150), new Vector2(600, 60));
        popup.m_messageText = InterfaceButton.MakeText("Message", window.transform, new Vector2(0, 30), new Vector2(600, 180));
        // With a Cancel button, the two 240-wide buttons sit at x 150 and -150, leaving a 60-unit
        // gap; without one, OK is centred at 0. At y -140 with height 70, they span -175 to -105
        // inside the 400-high window.
        var ok = InterfaceButton.Make("OkButton", InterfaceRectTransformType.Center, new Vector2(hasCancel ? 150 : 0, -140), new Vector2(240, 70), "OK");
        ok.SetParent(window.transform, false);
        popup.m_okButton = ok.GetComponent<Button>();
        if (hasCancel)
        {
            var cancel = InterfaceButton.Make("CancelButton", InterfaceRectTransformType.Center, new Vector2(-150, -140), new Vector2(240, 70), "キャンセル");
            cancel.SetParent(window.transform, false);
            popup.m_cancelButton = cancel.GetComponent<Button>();
        }
        EngineHost.MakeAsset(root);
        return root;
    }
}
