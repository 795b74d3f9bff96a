/*
 * Drives the on-screen controls of the AI talk screen. It hides the menu and speak bar at start,
 * wires each button to a handler, and tracks its own menu, log, mic and talk-end state beside the
 * status set through SetStatus. Each handler first checks its button's enabled flag and the shared
 * state, then calls into EnvisionAITalkMainController, found once in Start, for pausing, resuming,
 * the log, voice and Julius recording. ChangeMicStatus turns the mode into which buttons work. In
 * push mode OnMic and OnSend end an answer, in auto mode the MetaerGage coroutine does, and either
 * way by setting IsEndRecordindg and IsAnswer. The menu and the log both hold the talk by pausing
 * the main controller and resume it when closed.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Project.Common
{
    /// <summary>
    /// 自由英会話 ボタン制御. Sits on the screen's main prefab: holds the talk texts and wires the
    /// menu, log, repeat-voice, mic and send buttons to EnvisionAITalkMainController.
    /// </summary>
    public class EnvisionAITalkButtonController : MonoBehaviour
    {
        /// <summary>
        /// Speak is the player's turn: OnMic and MetaerGage's answer need it. Stop ends
        /// MetaerGage's loop and lets Update restart a record command.
        /// </summary>
        public enum Status
        {
            Play,
            Stop,
            Speak,
        }

        public enum MicStatus
        {
            auto,
            push,
            justawait,
        }

        [SerializeField] private Button m_menuButton;
        [SerializeField] private GameObject m_menuPanel;
        [SerializeField] private Button m_resumeButton;
        [SerializeField] private Button m_quitButton;
        [SerializeField] private Button m_logButton;
        [SerializeField] private Button m_skipButton;
        [SerializeField] private GameObject m_speakBar;
        [SerializeField] private Button m_repeatButton;
        [SerializeField] private Button m_micButton;
        [SerializeField] private Button m_sendButton;
        [SerializeField] private Image m_meterGage;
        [SerializeField] private Text m_underTalkText;
        [SerializeField] private Text m_upperTalkTextEn;
        [SerializeField] private Text m_speakerText;
        [SerializeField] private Text m_emotionText;

        /// <summary>
        /// Set when the player's answer is recorded; CommandRecord waits for it.
        /// </summary>
        public bool IsAnswer { get; set; }
        /// <summary>
        /// Latches the end of the current answer, so MetaerGage and OnSend set IsAnswer at most
        /// once; nothing in this class clears it.
        /// </summary>
        public bool IsEndRecordindg { get; set; }

        /// <summary>
        /// Found once in Start; Update and every handler use it, so they depend on Start having
        /// run.
        /// </summary>
        private EnvisionAITalkMainController m_main;
        private Status m_status = Status.Play;
        private MicStatus m_micStatus = MicStatus.justawait;
        /// <summary>
        /// Also set by Log while it holds the talk, so OnMenu and Update's restart stay off while
        /// the log is open.
        /// </summary>
        private bool m_isMenuOpen;
        private bool m_isLogOpen;
        /// <summary>
        /// Latched by EnableSpeakBar and never cleared here; until then, TalkButtonActive(true)
        /// keeps the bar hidden.
        /// </summary>
        private bool m_isSpeakBar;
        /// <summary>
        /// Set through setTestFlag. While true, ChangeMicStatus keeps mic, send and repeat disabled
        /// and OnRepeat refuses.
        /// </summary>
        private bool m_isTalkEnd;

        private void Start()
        {
            m_main = FindObjectOfType<EnvisionAITalkMainController>();
            // Menu and speak bar start hidden, whatever the prefab holds.
            m_menuPanel.SetActive(false);
            m_speakBar.SetActive(false);
            m_menuButton.onClick.AddListener(OnMenu);
            m_resumeButton.onClick.AddListener(OnResume);
            m_quitButton.onClick.AddListener(OnQuit);
            m_logButton.onClick.AddListener(OnLog);
            m_repeatButton.onClick.AddListener(OnRepeat);
            m_micButton.onClick.AddListener(OnMic);
            m_sendButton.onClick.AddListener(OnSend);
        }

        private void Update()
        {
            // Auto recording that met a popup was stopped; it restarts once the popup is gone.
            if (m_status == Status.Stop && !m_isMenuOpen && !IsAnswer && m_main.GetScenarioCommand() == "record" && !m_main.IsPopupExist())
            {
                // The check runs every frame, so Resume is called each frame until one of the
                // conditions changes.
                m_main.Resume();
            }
        }

        public void SetStatus(Status status = Status.Play)
        {
            m_status = status;
        }

        public Status GetScenarioStatus()
        {
            return m_status;
        }

        public bool getMenuOpen()
        {
            return m_isMenuOpen;
        }

        public void setSkipButtonEnable(bool enable)
        {
            m_skipButton.gameObject.SetActive(enable);
        }

        public void setTestFlag(bool isEnd)
        {
            m_isTalkEnd = isEnd;
        }

        public Text GetUnderTalkText() { return m_underTalkText; }
        public Text GetUpperTalkTextEn() { return m_upperTalkTextEn; }
        public Text GetSpeekerText() { return m_speakerText; }
        public Text GetEmotionText() { return m_emotionText; }

        public void SpeekTextClear()
        {
            m_underTalkText.text = "";
            m_speakerText.text = "";
            SpeekUpperTextClear();
        }

        public void SpeekUpperTextClear()
        {
            m_upperTalkTextEn.text = "";
            m_emotionText.text = "";
        }

        public void SetCharacterName()
        {
            // The play character ID goes through the main controller's SetPlayCharName before
            // PlayData.GetCharName gives the shown name.
            m_speakerText.text = PlayData.GetCharName(m_main.SetPlayCharName(PlayData.Instance.m_playCharacterID));
        }

        public void EnableSpeakBar()
        {
            m_isSpeakBar = true;
            m_speakBar.SetActive(true);
        }

        public void TalkButtonActive(bool active)
        {
            // Shows the bar only once EnableSpeakBar has run; false always hides it.
            m_speakBar.SetActive(active && m_isSpeakBar);
        }

        /// <summary>
        /// Mic and send buttons.
        /// </summary>
        public void SetButtonInteractable(bool interactable)
        {
            // Buttons are switched through the component's enabled flag, which the handlers check,
            // not through interactable.
            m_micButton.enabled = interactable;
            m_sendButton.enabled = interactable;
        }

        /// <summary>
        /// Menu, log and repeat-voice buttons.
        /// </summary>
        public void EnvisionSetButtonInteractable(bool interactable)
        {
            m_menuButton.enabled = interactable;
            m_logButton.enabled = interactable;
            m_repeatButton.enabled = interactable;
        }

        public void MicButtonSetValid(bool valid)
        {
            m_micButton.enabled = valid;
        }

        /// <summary>
        /// auto: the recogniser ends the answer; push: the mic button starts it and send ends it;
        /// justawait: the character's turn. reset drops a recording in progress.
        /// </summary>
        public void ChangeMicStatus(MicStatus status, bool reset)
        {
            m_micStatus = status;
            if (reset)
            {
                ClearRecording();
            }
            // Worked cases: push mode with the mic off enables mic and disables send, and once
            // OnMic turns the mic on the same call flips them. Auto and justawait disable both.
            // Repeat works in auto and push but not in justawait, and in no mode once the talk has
            // ended.
            bool isPush = status == MicStatus.push && !m_isTalkEnd;
            m_micButton.enabled = isPush && !m_main.isMicOn;
            m_sendButton.enabled = isPush && m_main.isMicOn;
            m_repeatButton.enabled = status != MicStatus.justawait && !m_isTalkEnd;
        }

        /// <summary>
        /// Shows the gauge while the recogniser works. In auto mode the answer ends once it has
        /// recognised speech or has stopped; a pause (Stop) ends only the gauge.
        /// </summary>
        public IEnumerator MetaerGage()
        {
            bool isStarted = false;
            while (m_status != Status.Stop)
            {
                JuliusManager.Status st = JuliusManager.GetStatus();
                // isStarted latches at the first frame the recogniser reports Start or
                // Recognition.
                isStarted |= st == JuliusManager.Status.Start || st == JuliusManager.Status.Recognition;
                // The gauge is full only while the status is Recognition and empty otherwise.
                m_meterGage.transform.localScale = new Vector3(st == JuliusManager.Status.Recognition ? 1f : 0f, 1f, 1f);
                // The loop ends at the first frame after starting whose status is not Start. For
                // example, Start, Start, Recognition stops on the third frame, and Recognition
                // seen first stops at once.
                if (isStarted && st != JuliusManager.Status.Start)
                {
                    break;
                }
                yield return null;
            }
            // The gauge is emptied however the loop ended.
            m_meterGage.transform.localScale = new Vector3(0f, 1f, 1f);
            // Only an end during the player's turn, with switching enabled, counts as an answer,
            // and only if none was taken yet.
            if (m_status == Status.Speak && PlayData.Instance.isVoiceRecognitionSwitchingEnabled && !IsEndRecordindg)
            {
                IsEndRecordindg = true;
                IsAnswer = true;
            }
        }

        private void ClearRecording()
        {
            // Drops the mic flag and the main controller's recording status together.
            m_main.isMicOn = false;
            m_main.setRecordingStatus(false);
        }

        private void OnMenu()
        {
            // The enabled check also refuses calls made by invoking onClick directly; an open menu
            // or any popup refuses too.
            if (!m_menuButton.enabled || m_isMenuOpen || m_main.IsPopupExist())
            {
                return;
            }
            m_isMenuOpen = true;
            m_menuPanel.SetActive(true);
            ClearRecording();
            // Pause runs as a coroutine on this component.
            StartCoroutine(m_main.Pause());
        }

        private void OnResume()
        {
            // Resume and Quit work only with the menu open and the log closed, so a log opened
            // from the menu must be closed first.
            if (!m_isMenuOpen || m_isLogOpen || m_main.IsPopupExist())
            {
                return;
            }
            m_menuPanel.SetActive(false);
            m_isMenuOpen = false;
            m_main.Resume();
        }

        private void OnQuit()
        {
            if (!m_isMenuOpen || m_isLogOpen || m_main.IsPopupExist())
            {
                return;
            }
            // Disabled before quitting so that a second press is refused.
            m_quitButton.enabled = false;
            m_main.DeActiveButton();
            m_main.QuitQuest();
        }

        private void OnLog()
        {
            if (!m_logButton.enabled || m_isLogOpen || m_main.IsPopupExist())
            {
                return;
            }
            StartCoroutine(Log());
        }

        /// <summary>
        /// The log holds the talk like the menu; from outside the menu it pauses and resumes.
        /// </summary>
        private IEnumerator Log()
        {
            // Marked open before the first yield, so a second OnLog during the pause is refused.
            m_isLogOpen = true;
            // Remembers whether the menu was closed: only then does the log pause and later
            // resume. Opened from the menu, it leaves the menu open and the talk held.
            bool isPause = !m_isMenuOpen;
            if (isPause)
            {
                m_isMenuOpen = true;
                ClearRecording();
                yield return m_main.Pause();
            }
            // Menu, log and repeat stay disabled while the log is open.
            EnvisionSetButtonInteractable(false);
            yield return m_main.OpenLog();
            EnvisionSetButtonInteractable(true);
            // Shows the speak bar again only if EnableSpeakBar has run.
            TalkButtonActive(true);
            if (isPause)
            {
                m_isMenuOpen = false;
                m_main.Resume();
            }
            m_isLogOpen = false;
        }

        private void OnRepeat()
        {
            // Refused without the speak bar, after the talk ends, or under a popup. Also refused
            // while the main controller reports send end, the character's turn, a voice playing or
            // the mic on.
            if (!m_repeatButton.enabled || !m_isSpeakBar || m_isTalkEnd || m_main.GetSendEndFlag() || m_main.GetCharTurnFlag() || m_main.voicePlaying || m_main.isMicOn || m_main.IsPopupExist())
            {
                return;
            }
            StartCoroutine(RepeatVoice());
        }

        private IEnumerator RepeatVoice()
        {
            yield return m_main.CommandRepeatVoiceText();
            // After the repeat finishes, menu, log and repeat are enabled and the bar shown,
            // whatever their state before.
            EnvisionSetButtonInteractable(true);
            TalkButtonActive(true);
        }

        /// <summary>
        /// Push-to-talk: starts recording.
        /// </summary>
        private void OnMic()
        {
            // Recording starts only in push mode during the player's turn, with the mic off and
            // outside the character's turn.
            if (!m_micButton.enabled || m_micStatus != MicStatus.push || m_status != Status.Speak || m_main.isMicOn || m_main.GetCharTurnFlag())
            {
                return;
            }
            m_main.isMicOn = true;
            m_main.setRecordingStatus(true);
            m_main.StartJulius();
            // Mic and send swap, so the next press can only be send.
            m_micButton.enabled = false;
            m_sendButton.enabled = true;
        }

        /// <summary>
        /// Push-to-talk: ends recording and hands the answer to CommandRecord.
        /// </summary>
        private void OnSend()
        {
            // Needs push mode with the mic on and no answer yet taken, so one answer can't be
            // ended twice.
            if (!m_sendButton.enabled || m_micStatus != MicStatus.push || !m_main.isMicOn || IsEndRecordindg)
            {
                return;
            }
            ClearRecording();
            m_sendButton.enabled = false;
            IsEndRecordindg = true;
            IsAnswer = true;
        }
    }
}
