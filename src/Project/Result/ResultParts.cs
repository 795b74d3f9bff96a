/*
 * Result-screen parts. RecommendationContent fills one recommended-lesson row, and
 * TalkEvaluationContent has no code of its own.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Project.Result
{
    /// <summary>
    /// おすすめレッスンの項目
    /// </summary>
    public class RecommendationContent : MonoBehaviour
    {
        [SerializeField] private Image _icon;
        [SerializeField] private Text _title;
        [SerializeField] private Text _name;
        [SerializeField] private Button _button;

        public void SetInfo(Sprite icon, string title, string name, Action onClick)
        {
            _icon.sprite = icon;
            _title.text = title;
            _name.text = name;
            // Each call adds another listener, so a row set up twice runs both callbacks on one
            // click.
            _button.onClick.AddListener(() => onClick());
        }
    }

    /// <summary>
    /// 会話評価の表示枠。シナリオ系のレッスンでだけ表示する
    /// </summary>
    public class TalkEvaluationContent : MonoBehaviour
    {
    }
}
