/*
 * Builds a letterbox overlay on the scene's canvas at startup, then activates one of two login
 * input objects according to the isCreateGeneral flag in the shared play data. The letterbox is a
 * prefab from the data manager, instantiated under a new "Filter" object sized to the canvas
 * scaler's reference resolution.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using BestHTTP;
using Project.Json;

public class InputLogin : MonoBehaviour
{
    [SerializeField]
    private GameObject _inputLogin;
    [SerializeField]
    private GameObject _inputLoginGeneral;

    private void Start()
    {
        //レターボックス作成
        CreateLetterBox();

        //企業ユーザーとコード入力のスクリプトのオブジェクトを切り替える
        _inputLogin.SetActive(Project.Common.PlayData.Instance.isCreateGeneral == false);
        // The two objects always receive opposite values, so one is active and the other hidden.
        _inputLoginGeneral.SetActive(Project.Common.PlayData.Instance.isCreateGeneral == true);
    }

    /// <summary>
    /// 上下に黒いスペースを出力するのを作成する
    /// </summary>
    private void CreateLetterBox()
    {
        GameObject uGuiCanvas = GameObject.Find("uGuiCanvas");

        GameObject filter = new GameObject();
        filter.transform.SetParent(uGuiCanvas.transform, false);
        filter.transform.localPosition = Vector3.zero;
        filter.name = "Filter";
        // Sizing Filter to the reference resolution gives the letterbox a fixed design-size area
        // regardless of the actual screen.
        filter.AddComponent<RectTransform>().sizeDelta = uGuiCanvas.GetComponent<CanvasScaler>().referenceResolution;


        GameObject letterBox = Instantiate(Project.Common.DataManager.Instance.GetLeterBoxEnvision());
        letterBox.transform.SetParent(filter.transform, false);
        // Zero offsets place the letterbox's edges exactly on its anchors inside Filter.
        letterBox.GetComponent<RectTransform>().offsetMin = Vector2.zero;
        letterBox.GetComponent<RectTransform>().offsetMax = Vector2.zero;
        letterBox.name = "LetterBox";
    }
}
