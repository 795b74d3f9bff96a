using System;
using System.Collections;
using Project.Common;
using UnityEngine;
using UnityEngine.UI;

// The page sits in Project.Home because the return modal sees only Project.Common and Project.Home.
namespace Project.StudyHome { }

namespace Project.Home
{
    /// <summary>
    /// マイク設定ページ。音声入力を自動 (発話で切り替え) かプッシュ式かで選ぶ
    /// </summary>
    public class StudyHomeMicSetting : MonoBehaviour
    {
        [SerializeField] private Button m_autoButton;
        [SerializeField] private Button m_pushButton;
        [SerializeField] private GameObject m_autoCheck;
        [SerializeField] private GameObject m_pushCheck;
        [SerializeField] private Button m_backButton;

        private SettingApiData m_api;
        private Action m_onBack;
        private bool m_isSave;
        private bool m_isAuto;

        private void Start()
        {
            m_autoButton.onClick.AddListener(() => Select(true));
            m_pushButton.onClick.AddListener(() => Select(false));
            m_backButton.onClick.AddListener(() => StartCoroutine(Back()));
        }

        public void SetAPI(SettingApiData api)
        {
            m_api = api;
        }

        /// <summary>Sets what the back button does; with isSave the choice is saved (here and on the server) first.</summary>
        public void SetBackEvent(Action onBack, bool isSave)
        {
            m_onBack = onBack;
            m_isSave = isSave;
        }

        /// <summary>Loads the setting from the server and shows it.</summary>
        public IEnumerator SettingLoad()
        {
            yield return m_api.SettingLoad();
            Select(PlayData.Instance.isVoiceRecognitionSwitchingEnabled);
        }

        private IEnumerator Back()
        {
            if (m_isSave)
            {
                PlayData.Instance.isVoiceRecognitionSwitchingEnabled = m_isAuto;
                yield return m_api.SettingSave();
            }
            m_onBack?.Invoke();
        }

        private void Select(bool isAuto)
        {
            m_isAuto = isAuto;
            m_autoCheck.SetActive(isAuto);
            m_pushCheck.SetActive(!isAuto);
        }
    }
}
