/*
 * Holds the app's shared session, settings and play-result state in one persistent Unity
 * component, reached through PlayData.Instance, which finds or creates a single object that is
 * kept across scene loads. Settings and login data go to PlayerPrefs. The login-related keys get a
 * per-environment prefix from GetKeyData and are mirrored into the Platform preference store, so a
 * read can recover them from there when PlayerPrefs is empty. During play, the selection setters
 * fill the static PlayGameInfo, and SetQuestResult and the Add* methods accumulate scores and
 * records into the static GameResult. The *EndRequest getters then turn those totals into averaged
 * request objects and trim the phoneme list with ClampPhonemeList. The class also saves and
 * reloads interrupted AI talk sessions as JSON files, picks model types and endpoints from the
 * login response, and in debug builds adds toggle buttons and log panels to the canvas.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Newtonsoft.Json;
using ToolSystem;
using static ChatGPTConnection;

namespace Project.Common
{
	///
	/// プレイデータ
	/// 
	public class PlayData :MonoBehaviour
	{
		/// <summary>
		/// The single component that Instance hands out. The getter fills it lazily on first
		/// access, and no code in this class sets it back to null.
		/// </summary>
		private static PlayData instance = null;
		/// <summary>
		/// Set by OnApplicationQuit. Once it is true, Instance returns null for the rest of the
		/// run, so no code can create a fresh object while Unity is shutting down.
		/// </summary>
		private static bool isQuit = false;

		/// <summary>
		/// Resolves the shared component in order. After quit it returns null. Otherwise it uses
		/// the cached reference, then any PlayData already present in a loaded scene, and only
		/// while the application is playing does it create a new GameObject named PlayData. In edit
		/// mode with no object in the scene it returns null, so editor-time callers must check the
		/// result.
		/// </summary>
		public static PlayData Instance
		{
			get
			{
				if (isQuit)
				{
					return null;
				}
				if (instance == null)
				{
					// Searching first lets a PlayData placed in a scene be used, rather than
					// creating a second component next to it.
					instance = FindObjectOfType(typeof(PlayData)) as PlayData;
					if (instance == null && Application.isPlaying)
					{
						GameObject obj = new GameObject("PlayData");
						// The object is marked before the component is added, so the new instance
						// survives every later scene load and keeps its session state.
						DontDestroyOnLoad(obj);
						instance = obj.AddComponent<PlayData>();
					}
				}
				return instance;
			}
		}

		public bool isDebug = true;
		/// <summary>
		/// Characters chosen by the player, kept as a list of names and a list of IDs. Both are
		/// filled by callers outside this class.
		/// </summary>
		public List<string> m_selectCharacterName = new List<string> ();
		public List<int> m_selectCharacterID = new List<int> ();
		public int m_playCharacterID = 0;
		public string m_playCharacterNameEn = "";
		/// <summary>
		/// Log of scenario lines for the current talk, stored as ScenarioData.ScenarioDetails
		/// entries. WriteBackUpData receives a list of this type as an argument.
		/// </summary>
		public List<ScenarioData.ScenarioDetails> m_talkLogList = new List<ScenarioData.ScenarioDetails> ();
		public float DebugWaitTime = 1.0f;
		public float DebugListSpeed = 20.0f;
		public float DebugScrollStop = 10.0f;
		private ResultEffect resultEffect = ResultEffect.non;
		public string questNameDebug = "";
		public int isDebugSayItAnswerCount = -1;
		public int DebugJuliusSoundLv = -1;
		public int DebugJuliusSoundZc = -1;
		public float isDescribeThePicturesAnswerWait = 2f;
		public string isDebugAndroidAudioBufferSize = "";
		public Vector2 debugVoiceLogPosition = new Vector2(0, 0);
		public bool isDebugNiceTry = true;
		/// <summary>
		/// Pairs of feedback scores. FeedBackScoreLogLogUpdate and the panel sync in
		/// DebugFeedbackButton print Item1 as the content score and Item2 as the grammar score, one
		/// numbered line per pair. DebugFeedbackButton and DebugFeedbackResponse clear the list
		/// each time they run.
		/// </summary>
		public List<(int, int)> DebugFeedBackLogList = new List<(int, int)>();

		/// <summary>
		/// Display names for each SayItType except Non. Non has no entry, so reading it with the
		/// indexer throws KeyNotFoundException; TryGetValue avoids that.
		/// </summary>
		public static Dictionary<SayItType, string> SayItNameDictionary = new Dictionary<SayItType, string> ()
		{
			{ SayItType.WhatsThis, "What's this" },
			{ SayItType.Numbers, "Numbers" },
			{ SayItType.Pronunciation, "Pronunciation" },
			{ SayItType.GiveExamples, "GiveExamples" },
			{ SayItType.TranslateWords, "TranslateWords" },
			{ SayItType.TranslateSentences, "TranslateSentences" },
			{ SayItType.TOEICQuiz, "TOEIC Quiz" },
			{ SayItType.DescribeThePictures, "DescribeThePictures" }
		};

		/// <summary>
		/// Frame time gathered by Update since the last stamina check. Update sets it back to zero
		/// after each check, so the wall-clock comparison runs about once per second.
		/// </summary>
		private float m_deltaTime;
		/// <summary>
		/// Seconds of real time per recovered stamina point. Both Update and StaminaCalculation
		/// divide the elapsed seconds by this value.
		/// </summary>
		private const int HEAL_INTERVAL = 180;

		//検証
		public static bool is232 = false;


		/// <summary>
		/// Key suffixes that are always joined to GetKeyData's environment prefix. As a result each
		/// server environment keeps its own login ID, login status, device ID, account type,
		/// ID/password flag and session.
		/// </summary>
		private const string SAVE_KEY_LOGIN_ID = "LoginID";
		private const string SAVE_KEY_LOGIN_STATUS = "LoginStatus";
		private const string SAVE_KEY_DEVICE_ID = "DeviceID";
		private const string SAVE_KEY_IS_LOGIN_ACOUNT_TYPE = "IsLoginAccountType";
		private const string SAVE_KEY_IS_LOGIN_ID_PW = "IsLoginAccountPW";
		private const string SAVE_KEY_SESSION_ID = "saveSession";


		private const string SAVE_KEY_USER_CODE = "UserCode";						//生徒用ユーザーコード
		private const string SAVE_KEY_ORGANIZATION_CODE = "OrganizationCode";		//団体登録法人CD
		/// <summary>
		/// Suffixes for the general-mode flag, the KJE flag, the IAP flag, the mail organization
		/// fields and the new-QR value. These are also joined to the environment prefix, so
		/// switching environments shows a different set of values.
		/// </summary>
		private const string SAVE_KEY_GENERAL_MODE_CONTROL_FLAG = "GeneralModeControlFlag";
		private const string SAVE_KEY_KJE_ACOUSTIC_MODEL_CONTROL_FLAG = "KJEAcousticModelControlFlag";
		private const string SAVE_KEY_IAP = "WinIAP";
		private const string SAVE_KEY_MAIL_ORGANIZATIONID = "mailOrganizationID";
		private const string SAVE_KEY_MAIL_ORGANIZATIONNAME = "mailOrganizationName";
		private const string SAVE_KEY_ORGANIZATION_NEW_QR = "OrganizationCodeNewQR";

		public const string ACCOUNT_TYPE_SHARED_QR = "ACCOUNT_TYPE_SHARED_QR";		//共有児童用
		/// <summary>
		/// Text values for the two account kinds. Nothing else in this class compares against them.
		/// </summary>
		public const string ACCOUNT_TYPE_EXCLUSIVE = "ACCOUNT_TYPE_EXCLUSIVE";		//1人1アカウント

		/// <summary>
		/// Upper limit on phoneme entries sent in an end request. ClampPhonemeList removes entries
		/// until a list is at or below this count, or until nothing more can be removed.
		/// </summary>
		private const int PHONEME_LIST_COUNT = 55;
		/// <summary>
		/// Scores arrive as fractions. They are multiplied by POINT_COUNT_RATE, floored, and
		/// limited to POINT_COUNT_MAX. SetQuestResult also raises values below POINT_COUNT_MIN,
		/// while Score applies only the upper limit.
		/// </summary>
		private const int POINT_COUNT_MAX = 100;
		private const int POINT_COUNT_MIN = 1;
		private const int POINT_COUNT_RATE = 100;
		/// <summary>
		/// The fixed string that GetVersion parses, separate from whatever Application.version the
		/// build reports.
		/// </summary>
		private const string FIXED_APP_VER = "2.8.0";

		public SmallItem selectItem;
		public bool IsLogOutError;

		public string tempPassword = "";
		public int MyCharacterId = -1;
		/// <summary>
		/// バージョンデータ
		/// </summary>
		/// <returns>The version.</returns>
		public static int GetAppVersion ()
        {

			// Returns -1 unless the version string is exactly five characters shaped digit, dot,
			// digit, dot, digit. For "2.8.0" the digits 2, 8 and 0 give 2*100 + 8*10 + 0 = 280.
			// Each part must be a single digit, so "2.10.0" is six characters and fails the length
			// check before any parsing.
			int version = -1;
			string app = Application.version;
			Debug.Log ("Version:" + app);

			if (app.Length != 5) {
				Debug.LogError ("Version 定義が異常");
				return version;
			}
			// Single-character slices. Positions 1 and 3 must be dots, and positions 0, 2 and 4
			// must each parse as an integer, which for one character means '0' to '9'.
			string before1 = app.Substring (0, 1);
			string before2 = app.Substring (1, 1);
			string before3 = app.Substring (2, 1);
			string after1 = app.Substring (3, 1);
			string after2 = app.Substring (4, 1);

			int num1 = 0;
			int num2 = 0;
			int num3 = 0;
			// Each failed check logs the same error message and leaves version at -1. The log
			// alone does not show which position failed.
			if (".".Equals (before2)) {
				if (".".Equals (after1)) {
					if (int.TryParse (before1, out	num1)) {
						if (int.TryParse (before3, out	num2)) {
							if (int.TryParse (after2, out	num3)) {
								// Weights of 100 and 10 are enough because each part is one digit.
								// For example, "1.0.9" gives 109 and "1.1.0" gives 110, so the
								// numbers sort in version order.
								version = num1 * 100 + num2 * 10 + num3;
								Debug.Log ("Version:" + num1 + " " + num2 + " " + num3 + ":" + version);
							} else {
								Debug.LogError ("Version 定義が異常");
							}
						} else {
							Debug.LogError ("Version 定義が異常");
						}
					} else {
						Debug.LogError ("Version 定義が異常");
					}
				} else {
					Debug.LogError ("Version 定義が異常");
				}
			} else {
				Debug.LogError ("Version 定義が異常");
			}
			return version;
		}
        
        /// <summary>
        /// Same parsing as GetAppVersion, applied to FIXED_APP_VER instead of the build's version.
        /// While that constant stays "2.8.0" it returns 280, whatever version the build reports.
        /// </summary>
        public static int GetVersion()
        {

            int version = -1;
            string app = FIXED_APP_VER;
			Debug.Log("Version:" + app);

            // Only reached if FIXED_APP_VER is edited into a shape the parser rejects, for example
            // a two-digit minor part.
            if (app.Length != 5)
            {
				Debug.LogError("Version 定義が異常");
				return version;
            }
            string before1 = app.Substring(0, 1);
            string before2 = app.Substring(1, 1);
            string before3 = app.Substring(2, 1);
            string after1 = app.Substring(3, 1);
            string after2 = app.Substring(4, 1);

            int num1 = 0;
            int num2 = 0;
            int num3 = 0;
            if (".".Equals(before2))
            {
                if (".".Equals(after1))
                {
                    if (int.TryParse(before1, out num1))
                    {
                        if (int.TryParse(before3, out num2))
                        {
                            if (int.TryParse(after2, out num3))
                            {
                                version = num1 * 100 + num2 * 10 + num3;
                                Debug.Log("Version:" + num1 + " " + num2 + " " + num3 + ":" + version);
                            }
                            else
                            {
                                Debug.LogError("Version 定義が異常");
                            }
                        }
                        else
                        {
                            Debug.LogError("Version 定義が異常");
                        }
                    }
                    else
                    {
                        Debug.LogError("Version 定義が異常");
                    }
                }
                else
                {
                    Debug.LogError("Version 定義が異常");
                }
            }
            else
            {
                Debug.LogError("Version 定義が異常");
            }
            return version;
        }

		/// <summary>
		/// バージョンの保存
		/// </summary>
		/// <param name="version">Version.</param>
		public void SetAppVersion (int version)
        {
			// Stores the integer under a key with no environment prefix; for "2.8.0" GetAppVersion
			// would produce 280.
			PlayerPrefs.SetInt ("Omotenashi2_AppVersion", version);
		}

		public static string GetPushToken ()
        {
            // Returns the same fixed string on every call. No token is requested from the
            // platform.
            return "token";
		}

		private LanguageType language = LanguageType.Japanese;
		public LanguageType Language {
			get {
				// Reads the stored int, defaulting to 1 when the key is unset, and converts it
				// with Enum.ToObject. That conversion does not check the number, so a stored value
				// with no matching LanguageType member comes back as an undefined enum value
				// rather than an error.
				return (LanguageType) Enum.ToObject(typeof(LanguageType), PlayerPrefs.GetInt ("Omotenashi2_isLanguage", 1));
			}
			set {
				language = value;
				// The value the getter returns always comes from PlayerPrefs. The private field is
				// updated here, but the getter does not use it.
				PlayerPrefs.SetInt ("Omotenashi2_isLanguage", (int)language);
			}
		}

		public bool isSoundEnabled {
			get {
				// Stored as 0 or 1 through GetBooleanValue. Sound counts as enabled until the key
				// is first written.
				return GetBooleanValue ("Omotenashi2_isSoundEnabled", true);
			}
			set {
				SetBooleanValue ("Omotenashi2_isSoundEnabled", value);
			}
		}

		/// <summary>
		/// This debug switch and the ones below it are kept in plain private fields declared
		/// further down. They start as false on every launch; only settings routed through
		/// PlayerPrefs persist.
		/// </summary>
		public bool isQuestDebug {
			get {
				return questDebug;
			}
			set {
				questDebug = value;
			}
		}

		public bool isDebugEvalEdit {
			get {
				return evalScoreDebug;
			}
			set {
				evalScoreDebug = value;
			}
		}

		public bool isDebugWrap {
			get {
				return wrapDebug;
			}
			set {
				wrapDebug = value;
			}
		}
		public bool isDebugListJump {
			get {
				return listJumpDebug;
			}
			set {
				listJumpDebug = value;
			}
		}
		public bool isSayItDebug {
			get {
				return sayItDebug;
			}
			set {
				sayItDebug = value;
			}
		}
		public bool isQuestResultDebug {
			get {
				return questResultDebug;
			}
			set {
				questResultDebug = value;
			}
		}
		public bool isQuestRandomDebug {
			get {
				return questRandomDebug;
			}
			set {
				questRandomDebug = value;
			}
		}

		/// <summary>
		/// Starts as ResultEffect.non. The value is held only in memory.
		/// </summary>
		public ResultEffect isResultEffectDebug {
			get {
				return resultEffect;
			}
			set {
				resultEffect = value;
			}
		}

		/// <summary>
		/// Debug score values held only in memory. They start at 0 and false.
		/// </summary>
		public float DebugPronunciation { get; set; }
		public float DebugImpression { get; set; }
		public float DebugFluency { get; set; }
		public bool DebugHiddenChoice { get; set; }

		private float volumeVoice;
		/// <summary>
		/// Each volume getter reads PlayerPrefs every time, using 0.5 when the key is unset. The
		/// backing field is written by the setter only.
		/// </summary>
		public float VolumeVoice {
			get {
				return PlayerPrefs.GetFloat ("Omotenashi2_VolumeVoice", 0.5f);
			}
			set {
				volumeVoice = value;
				PlayerPrefs.SetFloat ("Omotenashi2_VolumeVoice", volumeVoice);
			}
		}

		private float volumeBGM;
		public float VolumeBGM {
			get {
				return PlayerPrefs.GetFloat ("Omotenashi2_VolumeBGM", 0.5f);
			}
			set {
				volumeBGM = value;
				PlayerPrefs.SetFloat ("Omotenashi2_VolumeBGM", volumeBGM);
			}
		}

		private float volumeSE;
		public float VolumeSE {
			get {
				return PlayerPrefs.GetFloat ("Omotenashi2_VolumeSE", 0.5f);
			}
			set {
				volumeSE = value;
				PlayerPrefs.SetFloat ("Omotenashi2_VolumeSE", volumeSE);
			}
		}

		/// <summary>
		/// Off until stored otherwise. Like every boolean setting here, it is saved as the int 0 or
		/// 1.
		/// </summary>
		public bool isMicBoostEnabled {
			get {
				return GetBooleanValue ("Omotenashi2_isMicBoostEnabled", false);
			}
			set {
				SetBooleanValue ("Omotenashi2_isMicBoostEnabled", value);
			}
		}

		/// <summary>
		/// The key string repeats "isis", matching the property name. Renaming the key would leave
		/// values already saved under the old key unread.
		/// </summary>
		public bool isisChildCheckEnabled {
			get {
				return GetBooleanValue ("Omotenashi2_isisChildCheckEnabled", false);
			}
			set {
				SetBooleanValue ("Omotenashi2_isisChildCheckEnabled", value);
			}
		}
        

		/// <summary>
		/// Enabled by default when the key has never been written.
		/// </summary>
		public bool isVoiceRecognitionSwitchingEnabled {
            get {
				return GetBooleanValue ("Omotenashi2_isVoiceRecognitionSwitchingEnabled", true);
			}
			set {
				SetBooleanValue ("Omotenashi2_isVoiceRecognitionSwitchingEnabled", value);
			}
		}

		/// <summary>
		/// The stored preference (default true) is consulted only when the in-memory
		/// IsWhisperAccount flag is true; otherwise the getter returns false. The setter stores the
		/// choice even while the account flag is false, so it takes effect once that flag becomes
		/// true.
		/// </summary>
		public bool IsUseWhisper
        {
            get
            {
                if (!IsWhisperAccount)
                {
					//Whisper契約ではない場合は強制的にfalse
                    return false;
				}
                return GetBooleanValue("Omotenashi2_IsUseWhisper", true);
            }
            set
            {
                SetBooleanValue("Omotenashi2_IsUseWhisper", value);
            }
        }

        /// <summary>
        /// A separate key from isVoiceRecognitionSwitchingEnabled, also true when unset. Writing
        /// one does not change the other.
        /// </summary>
        public bool isVoiceRecognitionSwitchingEnabledTemp
        {
            get
            {
                return GetBooleanValue("Omotenashi2_isVoiceRecognitionSwitchingEnabledTemp", true);
            }
            set
            {
                SetBooleanValue("Omotenashi2_isVoiceRecognitionSwitchingEnabledTemp", value);
            }
        }

        /// <summary>
        /// Off until the key is first written.
        /// </summary>
        public bool isRNNoiseCheckEnabled {
			get {
				return GetBooleanValue ("Omotenashi2_isRNNoiseCheckEnabled", false);
			}
			set {
				SetBooleanValue ("Omotenashi2_isRNNoiseCheckEnabled", value);
			}
		}
		private float voicePitch;
		/// <summary>
		/// Reads 0.9 when nothing has been stored.
		/// </summary>
		public float VoicePitch {
			get {
				return PlayerPrefs.GetFloat ("Omotenashi2_VoicePitch", 0.9f);
			}
			set {
				voicePitch = value;
				PlayerPrefs.SetFloat ("Omotenashi2_VoicePitch", voicePitch);
			}
		}

		/// <summary>
		/// Off until the key is first written.
		/// </summary>
		public bool isPushNotification {
			get {
				return GetBooleanValue ("Omotenashi2_PushNotification", false);
			}
			set {
				SetBooleanValue ("Omotenashi2_PushNotification", value);
			}
		}

		/// <summary>
		/// The level reported when the voice-level option key has never been written.
		/// </summary>
		private const int MIC_RECOGNITION_LV_DEFAULT = 2;
		/// <summary>
		/// Reads the voice-level key every time and returns 2 when it is unset.
		/// </summary>
		public int m_iMicRecognitionLv {
			get {
				return PlayerPrefs.GetInt ("Omotenashi2_OptionVoiceLevel", MIC_RECOGNITION_LV_DEFAULT);
			}
			set {
				voiceType = value;
				PlayerPrefs.SetInt ("Omotenashi2_OptionVoiceLevel", voiceType);
			}
		}

        /// <summary>
        /// Only the default depends on the environment. With the key never written, Production and
        /// ProductionOld read true, while Development, the staging types and any other connection
        /// type read false. Once stored, the choice applies everywhere, because this key has no
        /// environment prefix. AddPhonemeCheck reports this value.
        /// </summary>
        public bool isVoiceDataSend
        {
            get
            {
                bool defaultValue = false;
                switch (isConnectionType)
                {
                    case WebApiManager.ConnectionType.Development:
                        defaultValue = false;
                        break;
                    case WebApiManager.ConnectionType.Staging:
                    case WebApiManager.ConnectionType.StagingOld:
                        defaultValue = false;
                        break;
                    case WebApiManager.ConnectionType.Production:
                    case WebApiManager.ConnectionType.ProductionOld:
                        defaultValue = true;
                        break;
                }
                return GetBooleanValue("Omotenashi2_isVoiceDataSend", defaultValue);
            }
            set
            {
                SetBooleanValue("Omotenashi2_isVoiceDataSend", value);
            }
        }

        private int voiceType = 0;
		/// <summary>
		/// Voice type option, 0 when unset. GetSampleVoiceActor uses it as the first digit of its
		/// lookup key unless IsEnvisionFlag is set.
		/// </summary>
		public int OptionVoiceType {
			get {
				return PlayerPrefs.GetInt ("Omotenashi2_OptionVoiceType", 0);
			}
			set {
				voiceType = value;
				PlayerPrefs.SetInt ("Omotenashi2_OptionVoiceType", voiceType);
			}
		}

		private int voiceTypeEnvision = 0;
		/// <summary>
		/// Separate keys for the Envision voice type and speed. GetSampleVoiceActor reads these
		/// instead of the plain pair while IsEnvisionFlag is true.
		/// </summary>
		public int OptionVoiceTypeEnvision
		{
			get {
				return PlayerPrefs.GetInt ("Omotenashi2_OptionVoiceTypeEnvision", 0);
			}
			set {
				voiceTypeEnvision = value;
				PlayerPrefs.SetInt ("Omotenashi2_OptionVoiceTypeEnvision", voiceTypeEnvision);
			}
		}

		private int voiceSpeed = 0;
		public int OptionVoiceSpeed {
			get {
				return PlayerPrefs.GetInt ("Omotenashi2_OptionVoiceSpeed", 0);
			}
			set {
				voiceSpeed = value;
				PlayerPrefs.SetInt ("Omotenashi2_OptionVoiceSpeed", voiceSpeed);
			}
		}

		private int voiceSpeedEnvision = 0;
		public int OptionVoiceSpeedEnvision 
		{
			get {
				return PlayerPrefs.GetInt ("Omotenashi2_OptionVoiceSpeedEnvision", 0);
			}
			set {
				voiceSpeedEnvision = value;
				PlayerPrefs.SetInt ("Omotenashi2_OptionVoiceSpeedEnvision", voiceSpeedEnvision);
			}
		}

		/// <summary>
		/// Joins voice type and voice speed as decimal text; type 1 with speed 1 gives "11". Paid
		/// accounts map the key to SampleVoice_* names and other accounts to the shorter Sample*
		/// names. Types 0, 1 and 2 choose woman, man and child, and speeds 0 and 1 choose normal
		/// and slow. Any other text falls to the woman-normal sample in both tables, including
		/// multi-digit values such as type 10 with speed 0, which gives "100".
		/// </summary>
		public string GetSampleVoiceActor()
        {
			string _sample="";
			string _voice = OptionVoiceType.ToString ()+OptionVoiceSpeed.ToString ();
			// In Envision mode the plain option pair is ignored completely, even when the Envision
			// values are still at their defaults of 0.
			if (IsEnvisionFlag) {
				_voice = OptionVoiceTypeEnvision.ToString ()+OptionVoiceSpeedEnvision.ToString ();
			}
            // Paid status is read from PlayerPrefs on each call, so the chosen table follows the
            // stored flag rather than any cached state.
            if (IsPaidAccount)
            {
				switch (_voice) {
				case "00":
					_sample = "SampleVoice_Woman_Normal";
					break;
				case "01":
					_sample = "SampleVoice_Woman_Slowly";
					break;
				case "10":
					_sample = "SampleVoice_Man_Normal";
					break;
				case "11":
					_sample = "SampleVoice_Man_Slowly";
					break;
				case "20":
					_sample = "SampleVoice_Child_Normal";
					break;
				case "21":
					_sample = "SampleVoice_Child_Slowly";
					break;
				default:
					_sample = "SampleVoice_Woman_Normal";
					break;
				}
			}
            else
			{
				switch (_voice) {
				case "00":
					_sample = "SampleWomanBase";
					break;
				case "01":
					_sample = "SampleWomanSlow";
					break;
				case "10":
					_sample = "SampleManBase";
					break;
				case "11":
					_sample = "SampleManSlow";
					break;
				case "20":
					_sample = "SampleChildBase";
					break;
				case "21":
					_sample = "SampleChildSlow";
					break;
				default:
					_sample = "SampleWomanBase";
					break;
				}
			}
			return _sample;
		}

        /// <summary>
        /// Persisted as 0 or 1 and false when unset. It decides which sample-voice naming
        /// GetSampleVoiceActor returns.
        /// </summary>
        public bool IsPaidAccount
        {
            get
            {
                return GetBooleanValue("Omotenashi2_IsPaidAccount", false);
            }
            set
            {
                SetBooleanValue("Omotenashi2_IsPaidAccount", value);
            }
        }

		/// <summary>
		/// Held only in memory and false at start, so IsUseWhisper reports false until other code
		/// sets this flag.
		/// </summary>
		public bool IsWhisperAccount;
		
		public bool IsSilentModeHeadsUpHidden {
			get {
				return GetBooleanValue ("Omotenashi2_IsSilentModeHeadsUpHidden", false);
			}
			set {
				SetBooleanValue ("Omotenashi2_IsSilentModeHeadsUpHidden", value);
			}
		}

		public bool IsNoChangeScenarioChara;
		private bool _isEnvisionFlag = false;
		/// <summary>
		/// In-memory flag read by GetSampleVoiceActor and CheckEnvision. It is not persisted, so it
		/// is false again after a restart.
		/// </summary>
		public bool IsEnvisionFlag {
			get {
				return _isEnvisionFlag;
			}
			set {
				_isEnvisionFlag = value;
			}
		}
		public bool IsDebugEnvisionFlag;

        /// <summary>
        /// データバージョンの保存
        /// </summary>
		private int dataVersion = 0;
		/// <summary>
		/// The getter rereads PlayerPrefs on every access and refreshes the field, defaulting to 0.
		/// The field therefore only mirrors the last value read or written.
		/// </summary>
		public int DataVersion {
			get {
				dataVersion = PlayerPrefs.GetInt("Omotenashi2_DataVersion",0);
				return dataVersion;
			}
			set {
				PlayerPrefs.SetInt ("Omotenashi2_DataVersion", value);
				dataVersion = value;
			}
		}

		private int contractVersion = 100;
		/// <summary>
		/// Same pattern as DataVersion, but a never-written key reads as 100.
		/// </summary>
		public int ContractVersion {
			get {
				contractVersion = PlayerPrefs.GetInt("Omotenashi2_ContractVersion",100);
				return contractVersion;
			}
			set {
				PlayerPrefs.SetInt("Omotenashi2_ContractVersion", value);
				contractVersion = value;
			}
		}

		private string nickname = "";
		/// <summary>
		/// Held only in memory. It is not persisted and resets on launch.
		/// </summary>
		public string Nickname {
			get {
				return nickname;
			}
			set {
				nickname = value;
			}
		}

		private int store_no = 1;
		/// <summary>
		/// Reads 1 when unset. ResetAccount writes 1 back explicitly.
		/// </summary>
		public int isStoreNo {
			get {
				store_no = PlayerPrefs.GetInt("Omotenashi2_StoreNo", 1);
				return store_no;
			}
			set {
				PlayerPrefs.SetInt("Omotenashi2_StoreNo", value);
				store_no = value;
			}
		}
        
        /// <summary>
        /// ヘルプ一覧の取得
        /// </summary>
 		private bool helpRedisplay; 

		/// <summary>
		/// In organization mode (checked on Instance) every help page reports true without reading
		/// storage. Otherwise each page number has its own flag whose key ends in the number padded
		/// to two digits: 3 gives a key ending "help_img03" and 12 one ending "help_img12". A page
		/// that was never saved reads false. The helpRedisplay field only seeds status and is
		/// overwritten on both paths.
		/// </summary>
		public bool GetHelpRedisplay (int helpNumber) {
            bool status = helpRedisplay;

            if (!Instance.isOrganization)
            {
                status = GetBooleanValue("Omotenashi2_help_img" + helpNumber.ToString("D2"), false);
            }
            else
            {
                status = true;
            }

			return status;
		}
		/// <summary>
		/// ヘルプ一覧の保存
        /// </summary>
		public void SetHelpRedisplay (int helpNumber,bool data) {
			// Writes the same two-digit key format that GetHelpRedisplay reads. It does not check
			// isOrganization, so values written in organization mode are only read back outside
			// it.
			SetBooleanValue ("Omotenashi2_help_img" + helpNumber.ToString("D2"), data);

		}
        /// <summary>
        /// Maps the current connection type to a key prefix: Development to Dev, both staging types
        /// to Stg, both production types to Prod. Any other value keeps the Dev prefix the variable
        /// starts with. Every environment-scoped setting is this prefix plus a suffix constant, so
        /// changing isConnectionType changes which stored login data is visible.
        /// </summary>
        public string GetKeyData()
        {
            string key = "Omotenashi2_Dev_";
            switch(Instance.isConnectionType)
            {
                case WebApiManager.ConnectionType.Development:
                    key = "Omotenashi2_Dev_";
                    break;
                case WebApiManager.ConnectionType.Staging:
                case WebApiManager.ConnectionType.StagingOld:
                    key = "Omotenashi2_Stg_";
                    break;
                case WebApiManager.ConnectionType.Production:
                case WebApiManager.ConnectionType.ProductionOld:
                    key = "Omotenashi2_Prod_";
                    break;
            }
            return key;
        }

        /// <summary>
        /// Chooses the guild site base address using the same environment split as GetKeyData. An
        /// unlisted connection type falls back to the development address.
        /// </summary>
        public string GetGuildURL()
        {
            string URL = "https://dev-gm.guildsite.example/";
            switch (Instance.isConnectionType)
            {
                case WebApiManager.ConnectionType.Development:
                    URL = "https://dev-gm.guildsite.example/";
                    break;
                case WebApiManager.ConnectionType.Staging:
                case WebApiManager.ConnectionType.StagingOld:
                    URL = "https://stg-gm.guildsite.example/";
                    break;
                case WebApiManager.ConnectionType.Production:
                case WebApiManager.ConnectionType.ProductionOld:
                    URL = "https://gm.guildsite.example/";
                    break;
            }
            return URL;
        }

        /// <summary>
        /// ログインIDの取得
        /// </summary>
        private string loginId = "";
        /// <summary>
        /// Reads PlayerPrefs first. Only when that is empty does it consult the Platform preference
        /// store, and a value found there is copied back into PlayerPrefs so later reads stay
        /// local. A stored empty string counts as missing, so it always triggers the Platform
        /// lookup.
        /// </summary>
        public string LoginId
        {
            get
            {
                string saveKey = GetKeyData() + SAVE_KEY_LOGIN_ID;
                loginId = PlayerPrefs.GetString(saveKey, "");
                if (string.IsNullOrEmpty(loginId))
                {
                    if (Platform.HasPreference(saveKey))
                    {
                        loginId = Platform.LoadPreference(saveKey);
                        PlayerPrefs.SetString(saveKey, loginId);
                    }
                }
                return loginId;
            }
            set
            {
                // The setter writes the Platform store and PlayerPrefs in that order, so both
                // copies hold the same ID, including the empty string written by ResetAccount.
                string saveKey = GetKeyData() + SAVE_KEY_LOGIN_ID;
                Platform.SavePreference(saveKey, value);
                PlayerPrefs.SetString(saveKey, value);
                loginId = value;
            }
        }
        /// <summary>
        /// ログインステータス取得
        /// </summary>
        private bool loginStatus = false;
        /// <summary>
        /// PlayerPrefs holds 0 or 1, while the Platform store holds the text "1" or "0". A local
        /// true is returned directly. A local false is checked against the Platform copy, and any
        /// Platform text containing "1" turns the result true and writes true back into
        /// PlayerPrefs.
        /// </summary>
        public bool LoginStatus
        {
            get
            {
                string saveKey = GetKeyData() + SAVE_KEY_LOGIN_STATUS;
                loginStatus = GetBooleanValue(saveKey, false);
                if (!loginStatus)
                {
                    if (Platform.HasPreference(saveKey))
                    {
                        if (Platform.LoadPreference(saveKey).Contains("1"))
                        {
                            loginStatus = true;
                            SetBooleanValue(saveKey, loginStatus);
                        }
                    }
                }
                return loginStatus;
            }
            set
            {
                // Both stores get the new state, so a later getter that falls back to the Platform
                // copy sees the same answer.
                string saveKey = GetKeyData() + SAVE_KEY_LOGIN_STATUS;

                if (value)
                {
                    Platform.SavePreference(saveKey, "1");
                }
                else
                {
                    Platform.SavePreference(saveKey, "0");
                }
                SetBooleanValue(saveKey, value);
                loginStatus = value;
            }
        }
        /// <summary>
        /// デバイスIDの取得
        /// </summary>
        private string deviceId = "";
        /// <summary>
        /// Same local-then-Platform fallback as LoginId, with the found value copied back into
        /// PlayerPrefs. The last check makes the getter return "" whenever the value is null or
        /// empty.
        /// </summary>
        public string DeviceID
        {
            get
            {
                string saveKey = GetKeyData() + SAVE_KEY_DEVICE_ID;
                deviceId = PlayerPrefs.GetString(saveKey, "");
                if (string.IsNullOrEmpty(deviceId))
                {
                    if (Platform.HasPreference(saveKey))
                    {
                        deviceId = Platform.LoadPreference(saveKey);
                        PlayerPrefs.SetString(saveKey, deviceId);
                    }
                }
                if (!string.IsNullOrEmpty(deviceId))
                {
                    return deviceId;
                }
                return "";
            }
            set
            {
                string saveKey = GetKeyData() + SAVE_KEY_DEVICE_ID;
                Platform.SavePreference(saveKey, value);
                PlayerPrefs.SetString(saveKey, value);
                deviceId = value;
            }
        }
		/// <summary>
		/// ログインアカウントタイプの取得
        /// </summary>
        private string loginAccountType = "";
        /// <summary>
        /// Stores the LoginAccountType member name as text, not its number. When neither store has
        /// a value, the getter writes "None" into PlayerPrefs and returns it, so even the first
        /// read creates the key. IsDedicatedAccount compares the result with
        /// LoginAccountType.None.ToString().
        /// </summary>
        public string IsLoginAccountType
        {
            get
            {
                string saveKey = GetKeyData() + SAVE_KEY_IS_LOGIN_ACOUNT_TYPE;
                loginAccountType = PlayerPrefs.GetString(saveKey, "");
                if (string.IsNullOrEmpty(loginAccountType))
                {
                    if (Platform.HasPreference(saveKey))
                    {
                        loginAccountType = Platform.LoadPreference(saveKey);
                        PlayerPrefs.SetString(saveKey, loginAccountType);
                    }
                    else
                    {
                        PlayerPrefs.SetString(saveKey, LoginAccountType.None.ToString());
                        loginAccountType = LoginAccountType.None.ToString();
                    }
                }
                return loginAccountType;
            }
            set
            {
                string saveKey = GetKeyData() + SAVE_KEY_IS_LOGIN_ACOUNT_TYPE;
                Platform.SavePreference(saveKey, value);
                PlayerPrefs.SetString(saveKey, value);
                loginAccountType = value;
            }
        }
        public bool IsLoginIrregular = false;

        private bool isLoginID_PW = false;
        /// <summary>
        /// The getter reads only PlayerPrefs and treats any non-zero int as true. The setter stores
        /// 1 or 0 locally.
        /// </summary>
        public bool IsLoginID_PW
        {
            get
            {
                string saveKey = GetKeyData() + SAVE_KEY_IS_LOGIN_ID_PW;
                isLoginID_PW = PlayerPrefs.GetInt(saveKey, 0) != 0;
                return isLoginID_PW;
            }
            set
            {
                string saveKey = GetKeyData() + SAVE_KEY_IS_LOGIN_ID_PW;
                Platform.SavePreference(saveKey, value.ToString());
                PlayerPrefs.SetInt(saveKey, (value == false) ? 0 : 1);
                isLoginID_PW = value;
            }
        }

        private string sessionId = "";
		/// <summary>
		/// Environment-scoped and kept only in PlayerPrefs. It has no Platform mirror, so there is
		/// nothing to fall back to when the local value is empty.
		/// </summary>
		public string SessionId
        {
			get {
				string saveKey = GetKeyData() + SAVE_KEY_SESSION_ID;
				sessionId = PlayerPrefs.GetString (saveKey, "");
				return sessionId;
			}
            set
            {
				PlayerPrefs.SetString (GetKeyData() + SAVE_KEY_SESSION_ID, value);
				sessionId = value;
			}
        }

        private int _mailOrganizationID = 0;
        /// <summary>
        /// Environment-scoped int that reads 0 when unset. ResetAccount stores 0.
        /// </summary>
        public int MailOrganizationID
        {
            get {
                string saveKey = GetKeyData() + SAVE_KEY_MAIL_ORGANIZATIONID;
                _mailOrganizationID = PlayerPrefs.GetInt(saveKey, 0);
                return _mailOrganizationID;
            }
            set {
                PlayerPrefs.SetInt(GetKeyData() + SAVE_KEY_MAIL_ORGANIZATIONID, value);
                _mailOrganizationID = value;
            }
        }

        private string _mailOrganizationName = "";
        /// <summary>
        /// Uses the same Platform fallback as LoginId: an empty local value is looked up in the
        /// Platform store and copied back into PlayerPrefs when found.
        /// </summary>
        public string MailOrganizationName
        {
            get {
                string saveKey = GetKeyData() + SAVE_KEY_MAIL_ORGANIZATIONNAME;
                _mailOrganizationName = PlayerPrefs.GetString(saveKey, "");
                if (string.IsNullOrEmpty(_mailOrganizationName))
                {
                    if (Platform.HasPreference(saveKey))
                    {
                        _mailOrganizationName = Platform.LoadPreference(saveKey);
                        PlayerPrefs.SetString(saveKey, _mailOrganizationName);
                    }
                }
                return _mailOrganizationName;
            }
            set {
                string saveKey = GetKeyData() + SAVE_KEY_MAIL_ORGANIZATIONNAME;
                Platform.SavePreference(saveKey, value);
                PlayerPrefs.SetString(saveKey, value);
                _mailOrganizationName = value;
            }
        }

        public bool isLogOutFlow;
        /// <summary>
        /// アカウント情報
        /// </summary>
        public WebApiManager.AccountLoginResponse accountLoginResponseData;

        public string saveForLater_ID = "";
        public string saveForLater_PW = "";

		/// <summary>
		/// 一般モードのコントロールフラグを保持してバージョンアップしてもログアウトしないようにする
		/// </summary>
		public bool GeneralModeControlFlag
        {
			// Environment-scoped 0/1 flag that reads false when unset. To tell a key that was
			// never written from one stored as false, use IsGeneralModeControlFlagKey.
			get {
				return GetBooleanValue (GetKeyData() + SAVE_KEY_GENERAL_MODE_CONTROL_FLAG, false);
			}
			set {
				SetBooleanValue (GetKeyData() + SAVE_KEY_GENERAL_MODE_CONTROL_FLAG, value);
			}
		}

		/// <summary>
		/// KJE音響モデルの表示制御を保存
		/// </summary>
		public bool KJEAcousticModelControlFlag
		{
			get
			{
				// Environment-scoped like the general-mode flag, and false until stored.
				return GetBooleanValue(GetKeyData() + SAVE_KEY_KJE_ACOUSTIC_MODEL_CONTROL_FLAG, false);
			}
			set
			{
				SetBooleanValue(GetKeyData() + SAVE_KEY_KJE_ACOUSTIC_MODEL_CONTROL_FLAG, value);
			}
		}

        public int TermVer = -1;
        public bool isTermVer = false;
        public bool isAccountConfirmDedicatedTerminal = false;
        public int accountConfirmOrganizationID = 0;
        public string accountConfirmOrganizationName = "";

        /// <summary>
        /// Checks only that the key exists under the current environment prefix. It returns true
        /// once the flag has been stored, even as false, and false when the flag has never been
        /// written.
        /// </summary>
        public bool IsGeneralModeControlFlagKey()
        {
            return PlayerPrefs.HasKey(GetKeyData() + SAVE_KEY_GENERAL_MODE_CONTROL_FLAG);
        }

        /// <summary>
        /// ユーザー発話の置換文字列（例）_NAME_ → （名前）
        /// ※置換データは、国別の設計開発資料 F-05-05 参照
        /// </summary>
        public static Dictionary<string, string> UserSpeekingConstStringDictionary = new Dictionary<string, string>()
        {
            { "_NEGATIVE_", Project.Common.DefineText.ANSWER_TEXT_UNRECOGNIZABLE },
            { "_FAILED_", Project.Common.DefineText.ANSWER_TEXT_UNRECOGNIZABLE },
            { "_HOWOFTEN_", "（どのくらい）" },
            { "_HWTIME_", "（宿題をする時間）" },
            { "_BREAKFTIME_", "（朝食の時間）" },
            { "_BEDTIME_", "（寝る時間）" },
            { "_SHEHE_", "（彼、彼女）" },
            { "_NUMBER_", "（数字）" },
            { "_TIME_", "（時間）" },
            { "_YEARS_", "（年）" },
            { "_PLACE_", "（場所）" },
            { "_NAME_", "（名前）" }
        };
        /// <summary>
        /// Null or empty text is returned unchanged. Otherwise each dictionary key is used as a
        /// regular-expression pattern and replaced case-insensitively, so "my _name_ is" becomes
        /// "my （名前） is". The current keys hold only letters and underscores, which match literally.
        /// A key added with characters such as '.' or '(' would be read as regex syntax.
        /// </summary>
        public static string ConvertUserSpeekingConstString(string text)
        {
            string convertStr = text;
            if (!string.IsNullOrEmpty(convertStr))
            {
                foreach (string key in UserSpeekingConstStringDictionary.Keys)
                {
                    // Replacements run one key after another on the result so far, so the output
                    // of one key can be matched by a later one if a replacement string ever
                    // contains a key.
                    convertStr = Regex.Replace(convertStr, key, UserSpeekingConstStringDictionary[key]
                        , RegexOptions.IgnoreCase);
                }
            }

            // 置換後を返す
            return convertStr;
        }

        private bool deleteQRCodeExecuteFlag = false;
        /// <summary>
        /// In-memory flag with no persistence. It starts as false on every launch.
        /// </summary>
        public bool DeleteQRCodeExecuteFlag
        {
            get {
                return deleteQRCodeExecuteFlag;
            }
            set {
                deleteQRCodeExecuteFlag = value;
            }
        }
		/// ModelData
		private ApiData apiData;
		/// <summary>
		/// Created on first read and reused afterwards, so this property never returns null.
		/// </summary>
		public ApiData isApiData
		{
			get 
			{
				if (apiData == null) {
					apiData = new ApiData ();
				}
				return apiData;
			}
		}
        /// <summary>
        /// ユーザーコードの取得
        /// </summary>
        private string userCode = "";
        /// <summary>
        /// Falls back to the Platform store like LoginId, but a value found there is not copied
        /// into PlayerPrefs. Every read made while the PlayerPrefs entry is empty therefore asks
        /// the Platform store again. GetBackUpDataDirectory uses this code as a folder name.
        /// </summary>
        public string UserCode
        {
            get
            {
                string saveKey = GetKeyData() + SAVE_KEY_USER_CODE;
                userCode = PlayerPrefs.GetString(saveKey, "");
                if (string.IsNullOrEmpty(userCode))
                {
                    if (Platform.HasPreference(saveKey))
                    {
                        userCode = Platform.LoadPreference(saveKey);
                    }
                }
                return userCode;
            }
            set
            {
                string saveKey = GetKeyData() + SAVE_KEY_USER_CODE;
                Platform.SavePreference(saveKey, value);
                PlayerPrefs.SetString(saveKey, value);
                userCode = value;
            }
        }
        
        /// <summary>
        /// 団体登録法人CDの取得
        /// </summary>
        private string organizationCode = "";
        /// <summary>
        /// Same read path as UserCode, with no copy back into PlayerPrefs. A non-empty value makes
        /// IsDedicatedAccount return true for any account type other than None.
        /// </summary>
        public string OrganizationCode
        {
            get
            {
                string saveKey = GetKeyData() + SAVE_KEY_ORGANIZATION_CODE;
                organizationCode = PlayerPrefs.GetString(saveKey, "");
                if (string.IsNullOrEmpty(organizationCode))
                {
                    if (Platform.HasPreference(saveKey))
                    {
                        organizationCode = Platform.LoadPreference(saveKey);
                    }
                }
                return organizationCode;
            }
            set
            {
                string saveKey = GetKeyData() + SAVE_KEY_ORGANIZATION_CODE;
                Platform.SavePreference(saveKey, value);
                PlayerPrefs.SetString(saveKey, value);
                organizationCode = value;
            }
        }

        private int organizationNewQR;
        /// <summary>
        /// Environment-scoped int that reads 0 when unset.
        /// </summary>
        public int OrganizationNewQR
        {
            get
            {
                string saveKey = GetKeyData() + SAVE_KEY_ORGANIZATION_NEW_QR;
                organizationNewQR = PlayerPrefs.GetInt(saveKey, 0);
                return organizationNewQR;
            }
            set
            {
                PlayerPrefs.SetInt(GetKeyData() + SAVE_KEY_ORGANIZATION_NEW_QR, value);
                organizationNewQR = value;
            }
        }

        //cramikの対応 橋渡しに使用
        public bool bLoginCheck;
        public bool bChangeMaterialScene;
        public bool bRegistrationScene;

        public Project.OrganizationRegist.QRReaderController.ReadResult isQRReaderControllerReadResult;

		public bool EnvisionQRReaderSchoolFlag = false;
        /// <summary>
        /// Taken from SystemInfo.deviceModel on every read. The value is not cached.
        /// </summary>
        public static string PhoneModel
        {
            get { return SystemInfo.deviceModel; }
        }

        /// <summary>
        /// 団体モード情報のリセット
        /// </summary>
        public void InitOrganization()
        {
            // Drops the organization login responses and the QR result, and replaces the static
            // PlayGameInfo so earlier selections do not carry over. GameResult, the role-play
            // category IDs and the stored account keys are left as they are.
            isQRReaderControllerReadResult = null;
            isOrganizationLoginResponse = null;
            accountLoginResponseData = null;
            m_playGameInfo = new PlayGameInfo ();
        }
        public Project.OrganizationRegist.OrganizationRegistController.TitleType isOrganizationRegistControllerTitleType;
        public WebApiManager.OrganizationLoginResponse isOrganizationLoginResponse;
        public WebApiManager.OrganizationLoginResponse2 isOrganizationLoginResponse2;
        public string affilationCode = "";
        public string EnvisionQRReaderOrganizationName = "";
        public string EnvisionQRReaderAffiliationName = "";
        public string isQRCodeLoginID = "";
        public List<WebApiManager.OrganizationLoginAddUnitListResponse.TeachingMaterialClass> teachingMaterials = new List<WebApiManager.OrganizationLoginAddUnitListResponse.TeachingMaterialClass>();
        public WebApiManager.OrganizationLoginAddUnitListResponse isOrganizationLoginAddUnitListResponse;
        public WebApiManager.OrganizationLoginAddUnitListResponse2 isOrganizationLoginAddUnitListResponse2;

        /// <summary>
        /// Read by GetHelpRedisplay, where true makes every help page report true.
        /// </summary>
        public bool isOrganization = false;
        public int isAffiliationID = 0;
        public int isOrganizationID = 0;
        public int isTeachingMaterialsID = 0;
        public int isContentID = 0;
        public int fontID = 0;

        public int continuationTeachingMaterialsId = 0;
        public int continuationUnitId = 0;
        public int continuationContentsId = 0;

        private int currentAffiliationID = -1;
        /// <summary>
        /// Not environment-scoped. The getter returns 0 for a never-written key, while ResetAccount
        /// stores -1, so a reset account reads -1 rather than 0.
        /// </summary>
        public int CurrentAffiliationID
        {
            get
            {
                currentAffiliationID = PlayerPrefs.GetInt("Omotenashi2_CurrentAffiliationID", 0);
                return currentAffiliationID;
            }
            set
            {
                PlayerPrefs.SetInt("Omotenashi2_CurrentAffiliationID", value);
                currentAffiliationID = value;
            }
        }


        public string teachingMaterialName = "";
        public string affiliationName;
        public List<WebApiManager.HomeShopResponse.NotificationData> notificationDataList;
        public int unitID;
        public bool isCreateGeneral;
        public bool isGeneralMode;

        private bool isForcedInput = true;
        /// <summary>
        /// Starts as true and is held only in memory.
        /// </summary>
        public bool IsForcedInput
        {
            get { return isForcedInput; }
            set { isForcedInput = value; }
        }

        private bool isMaterialAddSnackBar;
        public bool IsMaterialAddSnackBar
        {
            get { return isMaterialAddSnackBar; }
            set { isMaterialAddSnackBar = value; }
        }

        private int userID = 1;
        public int UserID
        {
            get { return userID; }
            set { userID = value; }
        }

        private int containmentPoint;
        public int ContainmentPoint
        {
            get { return containmentPoint; }
            set { containmentPoint = value; }
        }

        private int last_notice_id;
        public int LastNoticeID
        {
            get
            {
                last_notice_id = PlayerPrefs.GetInt("Omotenashi2_LastNoticeID", 0);
                return last_notice_id;
            }
            set
            {
                PlayerPrefs.SetInt("Omotenashi2_LastNoticeID", value);
                last_notice_id = value;
            }
        }

        private int voiceMaxCacheSize = 51200;
        /// <summary>
        /// Reads 51200 when unset. VoiceMaxCacheSizeMB shares this key and divides the stored
        /// number by 1024.
        /// </summary>
        public int VoiceMaxCacheSize
        {
            get
            {
                int size = PlayerPrefs.GetInt("Omotenashi2_VoiceMaxCache", voiceMaxCacheSize);
                voiceMaxCacheSize = size;
                return voiceMaxCacheSize;
            }
            set
            {
                PlayerPrefs.SetInt("Omotenashi2_VoiceMaxCache", value);
                voiceMaxCacheSize = value;
            }
        }

        public int VoiceMaxCacheSizeMB
        {
            get
            {
                int size = PlayerPrefs.GetInt("Omotenashi2_VoiceMaxCache", voiceMaxCacheSize);
                // The same key holds the size in the units used by VoiceMaxCacheSize. This view
                // divides by 1024 with truncation, so 51200 reads as 50, and 1500 reads as 1.
                voiceMaxCacheSize = size;
                return voiceMaxCacheSize / 1024;
            }
            set
            {
                // Multiplies by 1024 before storing, so 50 is saved as 51200 and reads back as 50
                // through this property and as 51200 through VoiceMaxCacheSize.
                PlayerPrefs.SetInt("Omotenashi2_VoiceMaxCache", value * 1024);
                voiceMaxCacheSize = value * 1024;
            }
        }

        private bool isDebugUseMp3 = true;
        public bool IsDebugUseMp3
        {
            get { return isDebugUseMp3; }
            set { isDebugUseMp3 = value; }
        }

        /// <summary>
        /// Booleans are stored as ints. The default is turned into 1 or 0 for the lookup, and any
        /// stored non-zero value reads as true, so a key holding 2 also counts as true.
        /// </summary>
        public static bool GetBooleanValue(string key, bool defaultValue)
        {
            bool result = defaultValue;
            int defaultInt = 0;
            if (defaultValue)
            {
                defaultInt = 1;
            }
            if (PlayerPrefs.GetInt(key, defaultInt) == 0)
            {
                result = false;
            }
            else
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Writes only 1 or 0, the two values GetBooleanValue tells apart.
        /// </summary>
        public static void SetBooleanValue(string key, bool valueBool)
        {
            if (valueBool)
            {
                PlayerPrefs.SetInt(key, 1);
                return;
            }
            PlayerPrefs.SetInt(key, 0);
        }

        private ulong _generalUserID;
        /// <summary>
        /// Kept as decimal text because PlayerPrefs has no 64-bit integer type. A missing key reads
        /// as 0, and ulong.Parse throws FormatException if the stored text is not a valid unsigned
        /// number. The key has no environment prefix.
        /// </summary>
        public ulong GeneralUserID
        {
            get
            {
                _generalUserID = ulong.Parse(PlayerPrefs.GetString("TelvoRa_GeneralUserID", "0"));
                return _generalUserID;
            }
            set
            {
                PlayerPrefs.SetString("TelvoRa_GeneralUserID", value.ToString());
                _generalUserID = value;
            }
        }

        private string _accountID = "";
        /// <summary>
        /// Environment-scoped and stored only in PlayerPrefs. ResetAccount writes an empty string
        /// here and to SaveAccountPW.
        /// </summary>
        public string SaveAccountID
        {
            get
            {
                _accountID = PlayerPrefs.GetString(GetKeyData() + "TelvoRa_AccountID", "");
                return _accountID;
            }
            set
            {
                PlayerPrefs.SetString(GetKeyData() + "TelvoRa_AccountID", value);
                _accountID = value;
            }
        }

        private string _generalPW = "";
        public string SaveAccountPW
        {
            get
            {
                _generalPW = PlayerPrefs.GetString(GetKeyData() + "TelvoRa_PW", "");
                return _generalPW;
            }
            set
            {
                PlayerPrefs.SetString(GetKeyData() + "TelvoRa_PW", value);
                _generalPW = value;
            }
        }

        /// <summary>
        /// Held only in memory, separate from the persisted SaveAccountID and SaveAccountPW.
        /// </summary>
        public string AccountID = "";
        public string AccountPW = "";

        private WebApiManager.ConnectionType connectionType = WebApiManager.ConnectionType.Production;
        /// <summary>
        /// Starts as Production. Changing it changes GetKeyData, GetGuildURL and the
        /// isVoiceDataSend default, so it needs to be set before any environment-scoped value is
        /// read or written.
        /// </summary>
        public WebApiManager.ConnectionType isConnectionType
        {
            get { return connectionType; }
            set { connectionType = value; }
        }

        /// <summary>
        /// アプリケーションからアプリケーション確認メールを送信する時のフォーマット
        /// </summary>
        public readonly string MAIL_TEMPLATE =
            "以下ご確認ください。" + Environment.NewLine +
            "・「お問い合わせの内容」をできるだけ詳細にご記入ください" + Environment.NewLine +
            "・下記に記載されております「お客様の情報」は消さないでください" + Environment.NewLine +
            "・「support@helpdesk.example」よりメールの返信をさせていただきます" + Environment.NewLine +
            "・メールのセキュリティ設定や迷惑メール対策により、返信が正しく届かない場合があります" + Environment.NewLine +
            "・ ドメイン「@helpdesk.example」のメールを受信できるように、迷惑メール設定から解除、もしくは受信設定をお願いします";

        /// <summary>
        /// バージョンのEnumタイプ
        /// </summary>
        public enum LPT
        {
            /// <summary>
            /// Numbered from 1. Quest, story, speech-training and role-play requests send these
            /// numbers as lpt, while ORGEndRequest sends the raw lesson value kept in bkLptMode.
            /// </summary>
            Learn = 1,
            Practice = 2,
            Try = 3,
        }

        /// <summary>
        /// Implicitly numbered from 0, with Non last. ClearStudySelectedInfo uses Non to mean no
        /// category is selected.
        /// </summary>
        public enum Category
        {
            Quest,
            Story,
            Training,
            MiniGame,
            Special,
            Guild,
            SceneJump,
            Non
        }

        public enum TttleSelectedPlayMode
        {
            None,
            GeneralMode,
            OrganizationMode,
        };
        public TttleSelectedPlayMode isTitleSelectedPlayMode;

        /// <summary>
        /// Non = 9 marks no genre. ClearStudySelectedInfo sets it.
        /// </summary>
        public enum QuestGenre
        {
            FoodDrinks = 1,
            Traveling = 2,
            Emergency = 3,
            Shopping = 4,
            Fashion = 5,
            Hobby = 6,
            Communication = 7,
            Transportation = 8,
            Non = 9
        }

        /// <summary>
        /// Non = 9 is the cleared value, and GetCharName leaves it out of its search list.
        /// </summary>
        public enum Character
        {
            Alicia = 1,
            Ralph = 2,
            Lindsey = 3,
            Daniel = 4,
            Ted = 5,
            Emmy = 6,
            John = 7,
            Geppetto = 8,
            Non = 9,
        }
		/// <summary>
		/// Returns the first of the eight named characters, in enum order, whose name appears
		/// anywhere in the input, ignoring case; "ALICIA_voice" gives "Alicia". Because this is a
		/// substring test, a name inside a longer word also matches. Input containing no name
		/// returns "".
		/// </summary>
		public static string GetCharName(string name){
			string	chName="";
			List<string> charNames = new List<string>{
				Character.Alicia.ToString(),
				Character.Ralph.ToString(),
				Character.Lindsey.ToString(),
				Character.Daniel.ToString(),
				Character.Ted.ToString(),
				Character.Emmy.ToString(),
				Character.John.ToString(),
				Character.Geppetto.ToString()
			};
			foreach( string str in charNames){
				if( name.Contains(str, StringComparison.OrdinalIgnoreCase )){
					chName=str;
					break;
				}
			}
			return chName;
				
		}

		/// <summary>
		/// アプリケーションの遊び方ページのコンテンツタイプ
		/// </summary>
		public enum HelpType
		{
			/// <summary>
			/// Values run from 0 in declaration order, so InterviewORG is 28 and the explicit FAQ =
			/// 29 equals the next implicit value. Inserting a member before FAQ would give two
			/// members the number 29.
			/// </summary>
			Home,
			Study,
			Mic,
			SayIt,
			SpeechTraining,
			RolePlay,
			Factory,
			Design,
			Friend,
			Guild,
			PhonicsGame,
			SentenceGame,
			Pictogram,
			LightningGame,
			LightningGameResult,
			PictureORG,
            TranslationWordORG,
            NumberORG,
            PronunciationORG,
            IntroductionORG,
            TranslationSentenceORG,
            RolePlayingORG,
			LightningGameORG,
			SentenceGameORG,
			PhonicsGameORG,
            ReadingORG,
            SimulationORG,
            ToeicQuizORG,
            InterviewORG,
            FAQ = 29,
        }

        /// <summary>
        /// LLMMODEL, STTMODEL and TalkFeedBackLLMMODEL use the same numbers. GetLLMType, GetSTTType
        /// and GetTalkFeedBackLLMType parse the login response's values into them.
        /// </summary>
        public enum LLMMODEL
        {
            NONE = 0,
            OPENAI = 1,
            AZURE = 2,
            CLAUDE = 3,
        }

        public enum STTMODEL
        {
            NONE = 0,
            OPENAI = 1,
            AZURE = 2,
            CLAUDE = 3,
        }

        public enum TalkFeedBackLLMMODEL
        {
            NONE = 0,
            OPENAI = 1,
            AZURE = 2,
            CLAUDE = 3,
        }

        /// <summary>
        /// IsLoginAccountType saves the member name as text, so renaming a member stops saved
        /// values from matching.
        /// </summary>
        public enum LoginAccountType
        {
            None = 0,
            General = 1,
            SharedTerminalPersonal = 2,
            SharedTerminalNoPersonal = 3,
            DedicatedTerminal = 4,
            SharedTerminalPersonalOLD = 5,
        }

        public enum MiniGameType
        {
            Phonics = 1,
            Sentence = 2,
            Lightning = 3,
            Non = 4,
        }

        /// <summary>
        /// The debug result override starts at non.
        /// </summary>
        public enum ResultEffect
        {
            RankS = 1,
            RankA = 2,
            RankB = 3,
            RankC = 4,
            RankD = 5,
            Skip = 6,
            non = 7,
        }

        public enum RolePlayType
        {
            Interview = 1,
            JobTrial = 2,
            SpeakingCheck = 3,
            OPPT = 4,
            Non = 5,
        }

        public enum SayItMode
        {
            Quiz = 1,
            Check = 2,
            Repeat = 3,
            Non = 4,
        }

        public enum SayItType
        {
            WhatsThis = 1,
            Numbers = 2,
            Pronunciation = 3,
            GiveExamples = 4,
            TranslateWords = 5,
            TranslateSentences = 6,
            TOEICQuiz = 7,
            DescribeThePictures = 8,
            Non = 9,
        }

        public enum SpeachTrainingType
        {
            Repeat = 1,
            Shadowing = 2,
            Check = 3,
            Non = 4,
        }

        public enum SpecialType
        {
            TouristInformation = 1,
            Collaboration = 2,
            Non = 3,
        }

        public enum TrainingType
        {
            SayIt = 1,
            SpeachTraining = 2,
            MiniLesson = 3,
            RolePlay = 4,
            Non = 5,
        }

        /// <summary>
        /// Exactly six values, 0 to 5. DebugFeedbackRaiseException cycles through them with % 6, so
        /// adding a member needs that modulus changed too.
        /// </summary>
        public enum TryState
        {
            OFF = 0,
            STTRetry = 1,
            CharSpeechRetry = 2,
            FBRetry = 3,
            TranslationRetry = 4,
            ReturnTicket = 5,
        }

        /// <summary>
        /// 機内モードON/OFFイベントを遅延して通知（実機で確認）
        /// </summary>
        int isAirplaneModeCount = 0;
        /// <summary>
        /// サウンドの再生が可能かどうかを通知（実機で確認）
        /// </summary>
        int isSoundEnabledCount = 0;
        /// <summary>
        /// オーディオの再生が可能かどうかを通知（実機で確認）
        /// </summary>
        int isAudioEnabledCount = 0;
        /// <summary>
        /// フォーカスステート通知
        /// </summary>
        int isFocusChangeCount = 0;

        /// <summary>
        /// Accumulates frame time. Once at least one second has built up, recovery is worked out
        /// from wall-clock time rather than frame time: each whole 180-second interval since
        /// isLastBatteryDateTime adds one point, capped at isStaminaMax. For example, 400 seconds
        /// gives 400 / 180 = 2 points, and the reference time then moves forward by all 400
        /// seconds. Nothing runs while stamina is at its maximum.
        /// </summary>
        void Update()
        {
            if (isStamina < isStaminaMax)
            {
                m_deltaTime += Time.deltaTime;
                //	1秒単位で減算
                if (m_deltaTime >= 1.0f)
                {
                    // Compares against local time. isLastStaminaTimestamp stores its value through
                    // Utility.GetLocalDateTime before it becomes isLastBatteryDateTime.
                    TimeSpan diff = DateTime.Now - isLastBatteryDateTime;
                    int diffTime = (int)diff.TotalSeconds;
                    //	HEAL_INTERVAL毎にスタミナを回復
                    if (diffTime / HEAL_INTERVAL > 0)
                    {
                        // Integer division drops partial intervals: 179 seconds adds nothing and
                        // 360 seconds adds 2.
                        isStamina += diffTime / HEAL_INTERVAL;
                        if (isStamina > isStaminaMax)
                        {
                            isStamina = isStaminaMax;
                        }
                        isLastBatteryDateTime = isLastBatteryDateTime.AddSeconds(diffTime);
                        Debug.Log("バッテリー自然回復！ : " + isLastBatteryDateTime.ToString());
                    }
                    // Reset whether or not a point was gained, so the wall-clock check runs about
                    // once a second instead of every frame.
                    m_deltaTime = 0f;
                }
            }
            // In debug builds with memory tracking on, each frame records the current reading and
            // keeps the highest value seen in isDebugMemoryCuntMax.
            if (isDebugBuild)
            {
                if (isDebugMemory)
                {
                    isDebugMemoryCunt = DebugMemory.GetMemory();
                    if (isDebugMemoryCuntMax < isDebugMemoryCunt)
                    {
                        isDebugMemoryCuntMax = isDebugMemoryCunt;
                    } 
                }
            }
        }

        public bool isDebugMemory = false;
		public bool isDebugEnableTouchToSkipVoice = false;
        public float isDebugMemoryCuntMax = 0f;
        public float isDebugMemoryCunt = 0f;
        public bool isDebugAzureTTSLog = false;
        public Vector2 debugAzureTTSLogPosition = new Vector2(0, 0);
        public bool isDebugWhisperLog = false;
        public bool isDebugVoiceLog = false;
        public bool isDebugVoiceCacheLog = false;
        public bool isDebugLLMAndSTT = false;
        public bool isAITalkTry = false;
        public bool isDebugFeedBackLog = false;

        /// <summary>
        /// Returns 0 unless isDebugMemory is on, so callers cannot tell "tracking off" from a real
        /// zero reading.
        /// </summary>
        public float GetMemory()
        {
            float value = 0f;
            if (isDebugMemory)
            {
				value = DebugMemory.GetMemory ();
            }
			return value;

        }
        /// <summary>
        /// スクリプト終了
        /// </summary>
        void OnApplicationQuit()
        {
            // Lets Instance return null from this point on, so no new PlayData object is created
            // during shutdown.
            isQuit = true;
        }

        /// <summary>
		/// スタミナ計算
		/// </summary>
		public void StaminaCalculation()
		{
			//	スタミナを回復させる
			if (isStamina < isStaminaMax)
			{
				// Same recovery rule as Update, applied at once rather than waiting for the next
				// one-second tick. With stamina 3 of 10 and 600 seconds since the last recovery,
				// 600 / 180 = 3 points raise it to 6.
				TimeSpan diff = DateTime.Now - isLastBatteryDateTime;
				int diffTime = (int)diff.TotalSeconds;
				//	HEAL_INTERVAL毎にスタミナを回復
				if (diffTime / HEAL_INTERVAL > 0)
				{
					isStamina += diffTime / HEAL_INTERVAL;
					if (isStamina > isStaminaMax)
					{
						isStamina = isStaminaMax;
					}
					isLastBatteryDateTime = isLastBatteryDateTime.AddSeconds(diffTime);
				}
			}
		}

        /// <summary>
        /// デバッグビルドかどうか取得
        /// </summary>
        public bool isDebugBuild
        {
            // Mirrors Debug.isDebugBuild. Every debug button method below does nothing when it is
            // false.
            get {
                return Debug.isDebugBuild;
            }
        }

        /// <summary>
        /// デバッグ用疎通のオン・オフ
        /// </summary>
        public bool isConnectDebug
        {
            get
            {
                return connectDebug;
            }
            set
            {
                connectDebug = value;
            }
        }

        private bool connectDebug = false;
        private bool questDebug = false;
		private bool evalScoreDebug = false;
		private bool wrapDebug = false;
		private bool listJumpDebug = false;
		private bool sayItDebug = false;
		private bool questResultDebug = false;
        private bool questRandomDebug = false;

        /// <summary>
        /// In debug builds only, adds a half-transparent button under uGuiCanvas/Main/LetterBox.
        /// Each click loads the DebugJuliusVoiceLevelEdit prefab, puts it under uGuiCanvas and
        /// passes both callbacks to its Init. Each call adds another button, and the LetterBox
        /// object must exist because its transform is used directly.
        /// </summary>
        public void DebugJuliusVoiceLevelEdit(Action open_callback, Action close_callback){
            if (isDebugBuild) {

                RectTransform debugButton = InterfaceButton.Make ("JuliusVoiceLevelDebugButton", InterfaceRectTransformType.UpperLeft, new Vector2 (50, -250), new Vector2 (100, 100), "VoiceLevel\nEdit");
				debugButton.SetParent (GameObject.Find ("uGuiCanvas/Main/LetterBox").transform, false); //①生成したオブジェクトの親を決定
				// Last sibling is drawn last in uGUI, so the button appears above the other
				// LetterBox content.
				debugButton.SetAsLastSibling ();
                debugButton.gameObject.GetComponent<Button>().onClick.AddListener(() => {
                    var debugJuliusVoiceLevelEdit = (GameObject)Instantiate(Resources.Load("Debug/Prefabs/DebugJuliusVoiceLevelEdit"));
                    debugJuliusVoiceLevelEdit.transform.SetParent(GameObject.Find("uGuiCanvas").transform, false);
                    debugJuliusVoiceLevelEdit.GetComponent<DebugJuliusVoiceLevelEdit>().Init(open_callback, close_callback);
                });

                // The CanvasGroup alpha halves the opacity of the button and its label together.
                CanvasGroup canvasGroup = debugButton.gameObject.AddComponent<CanvasGroup>();
                canvasGroup.alpha = 0.5f;
            }
        }

		/// <summary>
		/// Remembers the position in debugAzureTTSLogPosition, then adds a button whose label shows
		/// the current flag. Each click flips isDebugAzureTTSLog and rewrites the label to match.
		/// </summary>
		public void DebugAzureTTSLogButton(Vector2 position){
			if (isDebugBuild) {
				debugAzureTTSLogPosition = position;

				RectTransform debugButton = InterfaceButton.Make ("AzureTTSDebugButton", InterfaceRectTransformType.UpperLeft, position, new Vector2 (100, 100), "AzureTTS\nLog" + (isDebugAzureTTSLog ? ":ON" : ":OFF"));
				debugButton.SetParent (GameObject.Find ("uGuiCanvas/Main/LetterBox").transform, false); //①生成したオブジェクトの親を決定
				debugButton.SetAsLastSibling ();
				debugButton.gameObject.GetComponent<Button> ().onClick.AddListener (() => {
					isDebugAzureTTSLog = !isDebugAzureTTSLog;
					// The label is found by the child name "Text", which the button made by
					// InterfaceButton.Make is expected to have.
					debugButton.transform.Find ("Text").gameObject.GetComponent<Text> ().text = "AzureTTS\nLog" + (isDebugAzureTTSLog ? ":ON" : ":OFF");
				});

				CanvasGroup canvasGroup = debugButton.gameObject.AddComponent<CanvasGroup> ();
				canvasGroup.alpha = 0.5f;
			}
		}

        /// <summary>
        /// Adds a button that flips isDebugWhisperLog and shows or hides the WhisperLog panel to
        /// match. Creating the button does not sync the panel, so the panel keeps its state until
        /// the first click.
        /// </summary>
        public void DebugWhisperLogButton(Vector2 position)
        {
            if (isDebugBuild)
            {
                var button = InterfaceButton.Make("WhisperDebugButton", InterfaceRectTransformType.UpperLeft, position, new Vector2(100, 100), "Whisper\nLog" + (isDebugWhisperLog ? ":ON" : ":OFF"));
                button.SetParent(GameObject.Find("uGuiCanvas/Main/LetterBox").transform, false); //①生成したオブジェクトの親を決定
                button.SetAsLastSibling();
                button.gameObject.GetComponent<Button>().onClick.AddListener(() => {
                    isDebugWhisperLog = !isDebugWhisperLog;
                    DebugWhisperLogUpdate(isDebugWhisperLog);
                    button.transform.Find("Text").gameObject.GetComponent<Text>().text = "Whisper\nLog" + (isDebugWhisperLog ? ":ON" : ":OFF");
                });

                CanvasGroup canvasGroup = button.gameObject.AddComponent<CanvasGroup>();
                canvasGroup.alpha = 0.5f;
            }

            // Whisperのログのアクティブの同期
            void DebugWhisperLogUpdate(bool isActive)
            {
                // A missing WhisperLog panel is ignored, so the flag can change without any panel
                // to show.
                if (isDebugBuild)
                {
                    var targetGameObject = GameObject.Find("uGuiCanvas/Main/LetterBox/WhisperLog");
                    if (targetGameObject != null)
                    {
                        targetGameObject.SetActive(isActive);
                    }
                }
            }
        }

        /// <summary>
        /// A logPosition equal to default (0, 0) counts as "not given", so an explicit zero
        /// position cannot be stored. As with the Whisper button, creating it does not sync the
        /// VoiceDebugLog panel; only clicks do.
        /// </summary>
        public void DebugVoiceLogButton(Vector2 buttonPosition, Vector2 logPosition = default)
        {
            if (isDebugBuild)
            {
                if (logPosition != default)
                {
                    debugVoiceLogPosition = logPosition;
                }
                var button = InterfaceButton.Make("VoiceDebugButton", InterfaceRectTransformType.UpperLeft, buttonPosition, new Vector2(100, 100), "Voice\nLog" + (isDebugVoiceLog ? ":ON" : ":OFF"));
                button.SetParent(GameObject.Find("uGuiCanvas/Main/LetterBox").transform, false); //①生成したオブジェクトの親を決定
                button.SetAsLastSibling();
                button.gameObject.GetComponent<Button>().onClick.AddListener(() => {
                    isDebugVoiceLog = !isDebugVoiceLog;
                    DebugVoiceLogUpdate(isDebugVoiceLog);
                    button.transform.Find("Text").gameObject.GetComponent<Text>().text = "Voice\nLog" + (isDebugVoiceLog ? ":ON" : ":OFF");
                });

                CanvasGroup canvasGroup = button.gameObject.AddComponent<CanvasGroup>();
                canvasGroup.alpha = 0.5f;
            }

            // Voiceのログのアクティブの同期
            void DebugVoiceLogUpdate(bool isActive)
            {
                if (isDebugBuild)
                {
                    var targetGameObject = GameObject.Find("uGuiCanvas/Main/LetterBox/VoiceDebugLog");
                    if (targetGameObject != null)
                    {
                        targetGameObject.SetActive(isActive);
                    }
                }
            }
        }

        /// <summary>
        /// 音声キャッシュのログの表示ボタン
        /// </summary>
        /// <param name="position"></param>
        public void DebugVoiceCacheLogButton(Vector2 position)
        {
            // Unlike the Whisper and Voice buttons, this one syncs the VoiceCacheLog panel with
            // the current flag as soon as it is created, and again on every click.
            if (isDebugBuild)
            {
                var button = InterfaceButton.Make("VoiceCacheDebugButton", InterfaceRectTransformType.UpperLeft, position, new Vector2(100, 100), "VoiceCache\nLog" + (isDebugVoiceCacheLog ? ":ON" : ":OFF"));
                button.SetParent(GameObject.Find("uGuiCanvas/Main/LetterBox").transform, false); //①生成したオブジェクトの親を決定
                button.SetAsLastSibling();
                DebugVoiceCacheLogUpdate(isDebugVoiceCacheLog);
                button.gameObject.GetComponent<Button>().onClick.AddListener(() => {
                    isDebugVoiceCacheLog = !isDebugVoiceCacheLog;
                    DebugVoiceCacheLogUpdate(isDebugVoiceCacheLog);
                    button.transform.Find("Text").gameObject.GetComponent<Text>().text = "VoiceCache\nLog" + (isDebugVoiceCacheLog ? ":ON" : ":OFF");
                });

                CanvasGroup canvasGroup = button.gameObject.AddComponent<CanvasGroup>();
                canvasGroup.alpha = 0.5f;
            }

            // 音声キャッシュのログのアクティブの同期
            void DebugVoiceCacheLogUpdate(bool isActive)
            {
                if (isDebugBuild)
                {
                    // When the panel exists it is only shown or hidden. When it is missing,
                    // VoiceSaveCapacityManager.VoiceCacheDebugLogUpdate is called with four null
                    // arguments instead.
                    var targetGameObject = GameObject.Find("uGuiCanvas/Main/LetterBox/VoiceCacheLog");
                    if (targetGameObject != null)
                    {
                        targetGameObject.SetActive(isActive);
                        return;
                    }
                    VoiceSaveCapacityManager.VoiceCacheDebugLogUpdate(null, null, null, null);
                }
            }
        }

        /// <summary>
        /// LLMとSTTのログの表示ボタン
        /// </summary>
        /// <param name="position"></param>
        public void DebugLLMModelAndSTTButton(Vector2 position)
        {
            // Adds a button that flips isDebugLLMAndSTT and syncs the ModelCheckLog panel. The
            // sync right after creation builds the panel if it is missing.
            if (isDebugBuild)
            {
                var button = InterfaceButton.Make("LLMAndSTTDebugButton", InterfaceRectTransformType.UpperLeft, position, new Vector2(100, 80), "モデル確認" + (isDebugLLMAndSTT ? ":ON" : ":OFF"));
                button.SetParent(GameObject.Find("uGuiCanvas/Main/LetterBox").transform, false); //①生成したオブジェクトの親を決定
                button.SetAsLastSibling();
                DebugLLMModelAndSTTLogUpdate(isDebugLLMAndSTT);
                button.gameObject.GetComponent<Button>().onClick.AddListener(() => {
                    isDebugLLMAndSTT = !isDebugLLMAndSTT;
                    DebugLLMModelAndSTTLogUpdate(isDebugLLMAndSTT);
                    button.transform.Find("Text").gameObject.GetComponent<Text>().text = "モデル確認" + (isDebugLLMAndSTT ? ":ON" : ":OFF");
                });

                CanvasGroup canvasGroup = button.gameObject.AddComponent<CanvasGroup>();
                canvasGroup.alpha = 0.5f;
            }

            // LLMとSTTのログの同期
            void DebugLLMModelAndSTTLogUpdate(bool isActive)
            {
                if (isDebugBuild)
                {
                    var targetObj = GameObject.Find("uGuiCanvas/Main/LetterBox/ModelCheckLog");
                    // The first sync instantiates the ModelCheckLog prefab, fills its texts from
                    // the login response and leaves it hidden even when isActive is true. Later
                    // syncs only show or hide it, so its text reflects the login response at the
                    // time it was built.
                    if (targetObj == null)
                    {
                        var debugLog = (GameObject)Instantiate(Resources.Load("ModelCheckLog"), new Vector3(-10, -30, 0), Quaternion.identity);
                        debugLog.transform.SetParent(GameObject.Find("uGuiCanvas/Main/LetterBox").transform, false); //生成したオブジェクトの親を決定
                        // Dropping "(Clone)" makes the object's name match the exact path that
                        // GameObject.Find uses on later syncs.
                        debugLog.name = debugLog.name.Replace("(Clone)", "");

                        Text[] ComponentsList = debugLog.transform.GetComponentsInChildren<Text>();

                        // Each Text child is matched by name. The getters read
                        // accountLoginResponseData, so a login response must already be set when
                        // the panel is first built.
                        foreach (Text targetText in ComponentsList)
                        {
                            if (targetText.name == "LLMModelType")
                            {
                                targetText.text = "LLMのタイプ：" + PlayData.instance.GetLLMType().ToString();
                            }
                            else if (targetText.name == "LLMModelName")
                            {
                                targetText.text = "LLMのモデル：" + PlayData.instance.GetLLMModel();
                            }
                            else if (targetText.name == "LLMAPI")
                            {
                                targetText.text = "LLMのAPI：" + PlayData.Instance.GetApiNameLLM();
                            }
                            else if (targetText.name == "STTModelType")
                            {
                                targetText.text = "STTのタイプ：" + PlayData.instance.GetSTTType().ToString();
                            }
                            else if (targetText.name == "STTModelName")
                            {
                                targetText.text = "STTのモデル：" + PlayData.instance.GetSTTModel();
                            }
                            else if (targetText.name == "STTAPI")
                            {
                                targetText.text = "STTのAPI：" + PlayData.Instance.GetApiNameSTT();
                            }
                            else if (targetText.name == "TalkLLMModelType")
                            {
                                targetText.text = "TalkLLMのタイプ：" + PlayData.instance.GetTalkFeedBackLLMType().ToString();
                            }
                            else if (targetText.name == "TalkLLMModelName")
                            {
                                targetText.text = "TalkLLMのモデル：" + PlayData.instance.GetTalkFeedbackLLMModel();
                            }
                            else if (targetText.name == "TalkLLMAPI")
                            {
                                targetText.text = "TalkLLMのAPI：" + PlayData.Instance.GetTalkFeedbackApiNameLLM();
                            }
                        }

                       debugLog.SetActive(false);
                    }
                    else
                    {
                        targetObj.SetActive(isActive);
                    }
                }
            }
        }

        /// <summary>
        /// NiceTry切り替えボタン
        /// </summary>
        /// <param name="position"></param>
        public void DebugNiceTryButton(Vector2 position)
        {
            // Adds a button that flips isDebugNiceTry, which starts as true, and shows the new
            // state in its label.
            if (isDebugBuild)
            {
                var button = InterfaceButton.Make("niceTryButton", InterfaceRectTransformType.UpperLeft, position, new Vector2(100, 80), "NiceTry：" + (isDebugNiceTry ? ":ON" : ":OFF"));
                button.SetParent(GameObject.Find("uGuiCanvas/Main/LetterBox").transform, false); //①生成したオブジェクトの親を決定
                button.SetAsLastSibling();
                button.gameObject.GetComponent<Button>().onClick.AddListener(() => {
                    isDebugNiceTry = !isDebugNiceTry;
                    button.transform.Find("Text").gameObject.GetComponent<Text>().text = "NiceTry：" + (isDebugNiceTry ? ":ON" : ":OFF");
                });

                CanvasGroup canvasGroup = button.gameObject.AddComponent<CanvasGroup>();
                canvasGroup.alpha = 0.5f;
            }
        }

        /// <summary>
        /// 挑戦デバッグボタン
        /// </summary>
        /// <param name="position"></param>
        public void DebugTryButton(Vector2 position)
        {
            // Adds a button that flips isAITalkTry and shows the new state in its label. There is
            // no panel to sync.
            if (isDebugBuild)
            {
                var button = InterfaceButton.Make("Try", InterfaceRectTransformType.UpperLeft, position, new Vector2(100, 80), "Try：" + (isAITalkTry ? ":ON" : ":OFF"));
                button.SetParent(GameObject.Find("uGuiCanvas/Main/LetterBox").transform, false); //①生成したオブジェクトの親を決定
                button.SetAsLastSibling();
                button.gameObject.GetComponent<Button>().onClick.AddListener(() => {
                    isAITalkTry = !isAITalkTry;
                    button.transform.Find("Text").gameObject.GetComponent<Text>().text = "Try：" + (isAITalkTry ? ":ON" : ":OFF");
                });

                CanvasGroup canvasGroup = button.gameObject.AddComponent<CanvasGroup>();
                canvasGroup.alpha = 0.5f;
            }
        }

        public void DebugFeedbackButton(Vector2 position)
        {
            if (isDebugBuild)
            {
                // Each call clears earlier scores and creates a new hidden log panel.
                DebugFeedBackLogList.Clear();
                var button = InterfaceButton.Make("niceTryButton", InterfaceRectTransformType.UpperLeft, position, new Vector2(100, 80), "評価：" + (isDebugFeedBackLog ? ":ON" : ":OFF"));
                button.SetParent(GameObject.Find("uGuiCanvas/Main/LetterBox").transform, false); //①生成したオブジェクトの親を決定
                button.SetAsLastSibling();
                // This runs before this call's own panel is instantiated below, so it can only
                // reach a FeedBackScoreLog panel left in the scene by an earlier call.
                DebugFeedbackLogUpdate(isDebugFeedBackLog);
                button.gameObject.GetComponent<Button>().onClick.AddListener(() => {
                    isDebugFeedBackLog = !isDebugFeedBackLog;
                    DebugFeedbackLogUpdate(isDebugFeedBackLog);
                    button.transform.Find("Text").gameObject.GetComponent<Text>().text = "評価：" + (isDebugFeedBackLog ? ":ON" : ":OFF");
                });

                CanvasGroup canvasGroup = button.gameObject.AddComponent<CanvasGroup>();
                canvasGroup.alpha = 0.5f;

                //ログのインスタンス化
                var debugLog = (GameObject)Instantiate(Resources.Load("FeedBackScoreLog"), new Vector3(-10, -30, 0), Quaternion.identity);
                debugLog.transform.SetParent(GameObject.Find("uGuiCanvas/Main/LetterBox").transform, false); //生成したオブジェクトの親を決定
                // Removing "(Clone)" makes the name match the path that the panel sync and
                // FeedBackScoreLogLogUpdate look up.
                debugLog.name = debugLog.name.Replace("(Clone)", "");

                debugLog.SetActive(false);
                var text = debugLog.transform.GetComponentInChildren<Text>();
            }

            // ログのアクティブの同期
            void DebugFeedbackLogUpdate(bool isActive)
            {
                // Shows or hides the score panel, then rebuilds its whole text from
                // DebugFeedBackLogList. Nothing happens when the panel is missing.
                if (isDebugBuild)
                {
                    var targetGameObject = GameObject.Find("uGuiCanvas/Main/LetterBox/FeedBackScoreLog");

                    if (targetGameObject == null)
                    {
                        return;
                    }

                    targetGameObject.SetActive(isActive);

                    var log = targetGameObject.transform.GetComponentInChildren<Text>();
                    log.text = "";
                    for (var i = 0; i < DebugFeedBackLogList.Count; i++)
                    {
                        // Pairs (80, 70) and (90, 60) produce "1回目: 内容:80  文法:70" and then "2回目:
                        // 内容:90  文法:60", each followed by a newline.
                        log.text += string.Format($"{i + 1}回目: 内容:{DebugFeedBackLogList[i].Item1}  文法:{DebugFeedBackLogList[i].Item2}{Environment.NewLine}");
                    }
                }
            }
        }

        /// <summary>
        /// Same layout as DebugFeedbackButton, but for the FeedBackResponseLog panel. It also
        /// clears DebugFeedBackLogList and toggles the same isDebugFeedBackLog flag, so pressing
        /// either button changes the flag both buttons depend on.
        /// </summary>
        public void DebugFeedbackResponse(Vector2 position)
        {
            if (isDebugBuild)
            {
                DebugFeedBackLogList.Clear();
                var button = InterfaceButton.Make("FeedbackResponse", InterfaceRectTransformType.UpperLeft, position, new Vector2(100, 80), "Response：" + (isDebugFeedBackLog ? ":ON" : ":OFF"));
                button.SetParent(GameObject.Find("uGuiCanvas/Main/LetterBox").transform, false); //①生成したオブジェクトの親を決定
                button.SetAsLastSibling();
                // As with the score button, this runs before this call's panel is instantiated
                // below.
                DebugFeedbackResponseLogUpdate(isDebugFeedBackLog);
                button.gameObject.GetComponent<Button>().onClick.AddListener(() => {
                    isDebugFeedBackLog = !isDebugFeedBackLog;
                    DebugFeedbackResponseLogUpdate(isDebugFeedBackLog);
                    button.transform.Find("Text").gameObject.GetComponent<Text>().text = "Response：" + (isDebugFeedBackLog ? ":ON" : ":OFF");
                });

                CanvasGroup canvasGroup = button.gameObject.AddComponent<CanvasGroup>();
                canvasGroup.alpha = 0.5f;

                //ログのインスタンス化
                var debugLog = (GameObject)Instantiate(Resources.Load("FeedBackResponseLog"), new Vector3(-10, -30, 0), Quaternion.identity);
                debugLog.transform.SetParent(GameObject.Find("uGuiCanvas/Main/LetterBox").transform, false); //生成したオブジェクトの親を決定
                debugLog.name = debugLog.name.Replace("(Clone)", "");

                debugLog.SetActive(false);
                var text = debugLog.transform.GetComponentInChildren<Text>();
            }

            // ログのアクティブの同期
            void DebugFeedbackResponseLogUpdate(bool isActive)
            {
                if (isDebugBuild)
                {
                    var targetGameObject = GameObject.Find("uGuiCanvas/Main/LetterBox/FeedBackResponseLog");

                    if (targetGameObject == null)
                    {
                        return;
                    }

                    // Only visibility changes here. The panel's text is set by
                    // FeedbackResponseUpdate.
                    targetGameObject.SetActive(isActive);

                }
            }
        }

        /// <summary>
        /// ログの更新
        /// </summary>
        /// <param name="responseText"></param>
        public void FeedbackResponseUpdate(string responseText)
        {
            // Replaces the panel's whole text with the given response. It does nothing outside
            // debug builds or when the panel is missing.
            if (isDebugBuild)
            {
                var targetGameObject = GameObject.Find("uGuiCanvas/Main/LetterBox/FeedBackResponseLog");

                if (targetGameObject == null)
                {
                    return;
                }

                var log = targetGameObject.transform.GetComponentInChildren<Text>();
                log.text = responseText;
            }

        }

        /// <summary>
        /// Rebuilds the score panel's text from DebugFeedBackLogList in the same numbered format as
        /// the panel sync. It updates the text whether the panel is currently shown or hidden.
        /// </summary>
        public void FeedBackScoreLogLogUpdate()
        {
            if (isDebugBuild)
            {
                var targetGameObject = GameObject.Find("uGuiCanvas/Main/LetterBox/FeedBackScoreLog");

                if (targetGameObject == null)
                {
                    return;
                }

                var log = targetGameObject.transform.GetComponentInChildren<Text>();
                log.text = "";
                for (var i = 0; i < DebugFeedBackLogList.Count; i++)
                {
                    log.text += string.Format($"{i + 1}回目: 内容:{DebugFeedBackLogList[i].Item1}  文法:{DebugFeedBackLogList[i].Item2}{Environment.NewLine}");
                }
            }
        }

        /// <summary>
        /// Each click advances a local TryState captured by the listener: OFF, STTRetry,
        /// CharSpeechRetry, FBRetry, TranslationRetry, ReturnTicket, then back to OFF. The new
        /// value is copied into raiseExceptionCurrentState. A new call starts its label at OFF
        /// without resetting that field.
        /// </summary>
        public void DebugFeedbackRaiseException(Vector2 position)
        {
            if (isDebugBuild)
            {
                TryState currentTryState = TryState.OFF;
                var button = InterfaceButton.Make("FBException", InterfaceRectTransformType.UpperLeft, position, new Vector2(100, 100), "FBException：\n" + currentTryState.ToString());
                button.SetParent(GameObject.Find("uGuiCanvas/Main/LetterBox").transform, false); //①生成したオブジェクトの親を決定
                button.SetAsLastSibling();
                button.gameObject.GetComponent<Button>().onClick.AddListener(() => {
                    // % 6 wraps ReturnTicket (5) back to OFF (0). This relies on TryState having
                    // exactly six values.
                    currentTryState = (TryState)(((int)currentTryState + 1) % 6);
                    button.transform.Find("Text").gameObject.GetComponent<Text>().text = "FBException：\n" + currentTryState.ToString();
                    raiseExceptionCurrentState = (int)currentTryState;
                });

                CanvasGroup canvasGroup = button.gameObject.AddComponent<CanvasGroup>();
                canvasGroup.alpha = 0.5f;
            }
        }

        /// <summary>
        /// Implicitly numbered 0, 1 and 2, the same numbers isIAPRun stores.
        /// </summary>
        public enum IAPRunStatus
        {
            non,
            Start,
            Server,
        }

        /// <summary>
        /// Returns the first entry for the given part whose isCorrect is false, or null when every
        /// entry for that part is correct or the list has none.
        /// </summary>
        public PhonemeInfo CheckMistakeInfo(List<PhonemeInfo> list, int part)
        {
            for (int i=0; i<list.Count; i++){
                if (list[i].part == part && list[i].isCorrect == false) {
                    return list[i];
                }
            }
            return null;
        }
        /// <summary>
        /// Returns false on every call, whatever the platform.
        /// </summary>
        public static bool IsAndroidOrganization() {
			return false;
		}

		public static bool IsChromeBook() {
			return false;
		}

		/// <summary>
		/// Returns true in any scene whose name starts with "Title" or "Organization", whatever
		/// IsEnvisionFlag holds. In other scenes the flag decides.
		/// </summary>
		public bool CheckEnvision(){
			if (SceneManager.GetActiveScene ().name.StartsWith ("Title") || SceneManager.GetActiveScene ().name.StartsWith ("Organization")) {
				return true;
			}
			if (IsEnvisionFlag) {
				return true;
			}
			return false;
		}

        /*
	     *	NFC 代わり
		 *	アカウント情報
		 */
		public void ResetAccount() {
			//NFC 代わり
			OrganizationCode = "";
			// Each account field goes back to its starting value through its own setter.
			// Environment-scoped keys are therefore cleared only for the current isConnectionType,
			// and the Platform copies are overwritten with empty strings or "0".
			// CurrentAffiliationID is stored as -1, which differs from the 0 read for a
			// never-written key.
			if (String.IsNullOrEmpty (LoginId)) {
				LoginStatus = false;
			}
			//	お店番号
			isStoreNo = 1;
			//ログインID
			LoginId = "";
			//ログイン状態
			LoginStatus = false;
            //ユーザーコード
            UserCode = "";
            //IDパスワードログイン
            SaveAccountID = "";
            SaveAccountPW = "";
            // Resets the environment-scoped ID/password login flag to false.
            IsLoginID_PW = false;
            //デバイスID
            DeviceID = "";
            OrganizationCode = "";
            //アイテムの課金
            isIAP = false;
            isIAPInitRun = false;
            // The IAP run status, payload and signature keys have no environment prefix, so these
            // resets apply whichever environment is selected.
            isIAPRun = IAPRunStatus.non;
            isIAPSignature = "";
            isIAPPayload = "";

            isQRCodeLoginID = "";
			//一般モードのコントロールフラグ
			GeneralModeControlFlag = false;
            //ログインアカウント
            IsLoginAccountType = LoginAccountType.None.ToString();
            //学校識別
            CurrentAffiliationID = -1;
            //メールの送信先切り替え
            MailOrganizationID = 0;
            // Last step of the reset: the mail organization name is cleared in both PlayerPrefs
            // and the Platform store.
            MailOrganizationName = "";
        }
        /// <summary>
        /// 専用端末アカウント状態か判定
        /// </summary>
        /// <returns>true 専用端末アカウント状態 / false 専用端末アカウントではない</returns>
        public bool IsDedicatedAccount()
        {
            // With an account type other than None, a non-empty OrganizationCode gives true;
            // otherwise SharedTerminalPersonal gives false; otherwise LoginStatus decides. With
            // type None, LoginStatus alone decides. For example, DedicatedTerminal with no
            // organization code and a stored false returns false. Reading IsLoginAccountType can
            // itself write "None" into PlayerPrefs.
            string accountTypeString = Instance.IsLoginAccountType;
            // ID
            string LoginID = Instance.LoginId;

            if (!accountTypeString.Equals(PlayData.LoginAccountType.None.ToString()))
            {
                // ログインIDとログインアカウント種別が設定されていて専用端末だった。
                if (!string.IsNullOrEmpty(Instance.OrganizationCode))
                {
                    return true;
                }
                else if (accountTypeString.Equals(PlayData.LoginAccountType.SharedTerminalPersonal.ToString()))
                {
                    return false;
                }
                //ログインステータスがログインになっているとき
                else if (Instance.LoginStatus)
                {
                    return true;
                }
            }
            else if (Instance.LoginStatus)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// アイテム課金
        /// </summary>
        private bool iAP = false;
        /// <summary>
        /// Environment-scoped 0/1 flag. The getter always reads PlayerPrefs, so the private field
        /// is not what it returns.
        /// </summary>
        public bool isIAP
        {
            get
            {
                var tmp = iAP;
                return PlayerPrefs.GetInt(GetKeyData() + SAVE_KEY_IAP, 0) == 0 ? false : true;
            }

            set
            {
                iAP = value;
                PlayerPrefs.SetInt(GetKeyData() + SAVE_KEY_IAP, value ? 1 : 0);
            }
        }

        public DateTime? m_dateIapExpire;

        private bool iAPInitRun = false;
        /// <summary>
        /// Held only in memory. ResetAccount sets it to false.
        /// </summary>
        public bool isIAPInitRun
        {
            get
            {
                return iAPInitRun;
            }
            set
            {
                iAPInitRun = value;
            }
        }

        /// <summary>
        /// Keeps the purchase progress under a key with no environment prefix, so it persists
        /// across launches. The getter maps any stored number other than 0, 1 or 2 to non, and the
        /// setter maps unlisted enum values to 0.
        /// </summary>
        public IAPRunStatus isIAPRun
        {
            get
            {
                //nonの状態
                //1：開始する
                //2：サーバーIDの取得を行っている
                IAPRunStatus result = IAPRunStatus.non;
                switch (PlayerPrefs.GetInt("Omotenashi2_isIAPRun", 0))
                {
                    case 0:
                        result = IAPRunStatus.non;
                        break;
                    case 1:
                        result = IAPRunStatus.Start;
                        break;
                    case 2:
                        result = IAPRunStatus.Server;
                        break;
                    default:
                        result = IAPRunStatus.non;
                        break;
                }
                return result;
            }

            set
            {
                int num = 0;
                switch(value)
                {
                    case IAPRunStatus.non:
                        num = 0;
                        break;
                    case IAPRunStatus.Start:
                        num = 1;
                        break;
                    case IAPRunStatus.Server:
                        num = 2;
                        break;
                    default:
                        num = 0;
                        break;
                }
                PlayerPrefs.SetInt("Omotenashi2_isIAPRun", num);
            }
        }

        #region isIAPPayload
        /// <summary>
        /// Unprefixed string keys that read "" when unset. ResetAccount writes "" to both this one
        /// and the signature.
        /// </summary>
        public string isIAPPayload
        {
            get
            {
                return PlayerPrefs.GetString("Omotenashi2_StorePay", "");
            }

            set
            {
                PlayerPrefs.SetString("Omotenashi2_StorePay", value);
            }
        }
        #endregion

        #region isIAPSignature
        public string isIAPSignature
        {
            get
            {
                return PlayerPrefs.GetString("Omotenashi2_StoreSig", "");
            }

            set
            {
                PlayerPrefs.SetString("Omotenashi2_StoreSig", value);
            }
        }
        #endregion

        public bool isVoiceText;

        #region PhonemeSendProbability
        /// <summary>
        /// 送信確率プロパティ
        /// </summary>
        private int m_phonemeSendProbability;
        public int PhonemeSendProbability
        {
            get
            {
                return this.m_phonemeSendProbability;
            }
            set
            {
                this.m_phonemeSendProbability = value;
            }
        }
        #endregion

        #region PlayGameInfo
        /// <summary>
        /// Static, so the play selection is shared by every PlayData object and outlives a replaced
        /// Instance. InitOrganization is the only method in this class that swaps in a new one.
        /// </summary>
        private static PlayGameInfo m_playGameInfo = new PlayGameInfo();
        public PlayGameInfo PlayGameInfo
        {
            get { return m_playGameInfo; }
        }

        #endregion

        /// <summary>
        /// The ID of the current small item. Each end request sends this same value as its content
        /// ID.
        /// </summary>
        public int PlayGameId
        {
            get { return m_playGameInfo.smallItem.id; }
        }
        #region GameResult
        /// <summary>
        /// Static and accumulated by SetQuestResult and the Add* methods. GameResultClear replaces
        /// it, so without that call before a new play, sums and lists from the previous play
        /// remain.
        /// </summary>
        private static GameResult m_gameResult = new GameResult();
        public GameResult GameResult
        {
            get { return m_gameResult; }
        }

        /// <summary>
        /// Replaces the object rather than emptying it, so any reference taken earlier through the
        /// GameResult property still points at the old result.
        /// </summary>
        public void GameResultClear()
        {
            m_gameResult = new GameResult();
        }
        #endregion

        #region StudyEnd
        private static StudyEnd m_studyEnd = new StudyEnd();
        public StudyEnd StudyEnd
        {
            get { return m_studyEnd; }
            set { m_studyEnd = value; }
        }
        #endregion

        #region GuildQuestEnd
        private static GuildQuestEnd m_guildQuestEnd = new GuildQuestEnd();
        public GuildQuestEnd GuildQuestEnd
        {
            get { return m_guildQuestEnd; }
            set { m_guildQuestEnd = value; }
        }
        #endregion

        #region MiniGameStart
        private static MiniGameStart m_miniGameStart = new MiniGameStart();
        public MiniGameStart MiniGameStart
        {
            get { return m_miniGameStart; }
            set { m_miniGameStart = value; }
        }
        #endregion

        #region MiniGameEnd
        private static MiniGameEnd m_miniGameEnd = new MiniGameEnd();
        public MiniGameEnd MiniGameEnd
        {
            get { return m_miniGameEnd; }
            set { m_miniGameEnd = value; }
        }
        #endregion

        #region selectCategory
        /// <summary>
        /// 学習ページでユーザーが選択したカテゴリーを取得
        /// </summary>
        /// <value>選択されたカテゴリィー</value>
        public Category SelectedCategory 
        {
            // Selection setters write straight into the static PlayGameInfo, so the value stays
            // until ClearStudySelectedInfo or InitOrganization runs.
            get { return m_playGameInfo.category; } 
            set { m_playGameInfo.category = value; }
        }
        #endregion

        #region selectQuestGenre
        /// <summary>
        /// クエストページでユーザーが選択したジャンルを取得
        /// </summary>
        public QuestGenre SelectedQuestGenre {
            get {
                return m_playGameInfo.questGenre;
			}
            set {
                m_playGameInfo.questGenre=value;
			}
        }
        #endregion


        public int SelectedMiddleItemId {
            get {
                return m_playGameInfo.middleItem.id;
            }
        }
        public int SelectedSmallItemId
		{
			get
			{
				return m_playGameInfo.smallItem.id ;
			}
        }
        /// <summary>
        /// Replaces only the small item. LPT, category and training choices made by earlier setters
        /// stay as they were.
        /// </summary>
        public void SetPlayGameInfo (SmallItem smallItem){
            m_playGameInfo.smallItem = smallItem;
        }
        /// <summary>
        /// Builds a fresh SmallItem from the lesson content and keeps the raw lpt in bkLptMode,
        /// which ORGEndRequest sends back unchanged. lptMode gets the enum: 0 and 1 give Learn, 2
        /// Practice, 3 Try, and anything else Learn. Mode 0 sets only the SayIt mode to Non; modes
        /// 1 to 3 set both the SayIt mode and the speech-training type; any other mode leaves both
        /// as they were.
        /// </summary>
        public void SetPlayGameInfoEnvision (WebApiManager.OrganizationLessonListResponse.ContentList data){
            
            m_playGameInfo.smallItem = new SmallItem();
            m_playGameInfo.smallItem.id = data.contentID;
            m_playGameInfo.smallItem.smallItemName = data.title;

            m_playGameInfo.bkLptMode = data.lpt;
            switch (data.lpt) {
            case 0:
                    m_playGameInfo.lptMode = LPT.Learn;
                break;
                case 1:
                    m_playGameInfo.lptMode = LPT.Learn;
                    break;
                case 2:
                    m_playGameInfo.lptMode = LPT.Practice;
                    break;
                case 3:
                    m_playGameInfo.lptMode = LPT.Try;
                    break;
                default:
                    m_playGameInfo.lptMode = LPT.Learn;
                    break;
            }

            switch (data.mode) 
            {
                case 0:
                    m_playGameInfo.trainingInfo.sayItMode = SayItMode.Non;
                    break;
                case 1:
                    m_playGameInfo.trainingInfo.sayItMode = SayItMode.Quiz;
                    m_playGameInfo.trainingInfo.speachTrainingType = SpeachTrainingType.Repeat;
                    break;
                case 2:
                    m_playGameInfo.trainingInfo.sayItMode = SayItMode.Repeat;
                    m_playGameInfo.trainingInfo.speachTrainingType = SpeachTrainingType.Shadowing;
                    break;
                case 3:
                    m_playGameInfo.trainingInfo.sayItMode = SayItMode.Check;
                    m_playGameInfo.trainingInfo.speachTrainingType = SpeachTrainingType.Check;
                    break;
            }
            // The int is cast to ContentCase without a range check, so an unknown number becomes
            // an undefined case that matches none of ORGEndRequest's switch labels.
            m_playGameInfo.isOrgCase = (WebApiManager.OrganizationLessonListResponse.ContentCase)data.contentCase;
            // Only AITALK content copies its ID into isContentID. Other cases leave the previous
            // value in place.
            if (m_playGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.AITALK) {
                isContentID = data.contentID;
            }
        }
        /// <summary>
        /// Same mapping as SetPlayGameInfoEnvision, except that no title is copied into
        /// smallItemName and isContentID is never changed, even for AITALK.
        /// </summary>
        public void SetPlayGameInfoEnvisionVariation (WebApiManager.OrganizationLessonListResponse.VariationContentList data){
            
            m_playGameInfo.smallItem = new SmallItem();
            m_playGameInfo.smallItem.id = data.contentID;

            m_playGameInfo.bkLptMode = data.lpt;
            switch (data.lpt) {
                case 0:
                    m_playGameInfo.lptMode = LPT.Learn;
                    break;
                case 1:
                    m_playGameInfo.lptMode = LPT.Learn;
                    break;
                case 2:
                    m_playGameInfo.lptMode = LPT.Practice;
                    break;
                case 3:
                    m_playGameInfo.lptMode = LPT.Try;
                    break;
                default:
                    m_playGameInfo.lptMode = LPT.Learn;
                    break;
            }

            switch (data.mode) 
            {
                case 0:
                    m_playGameInfo.trainingInfo.sayItMode = SayItMode.Non;
                    break;
                case 1:
                    m_playGameInfo.trainingInfo.sayItMode = SayItMode.Quiz;
                    m_playGameInfo.trainingInfo.speachTrainingType = SpeachTrainingType.Repeat;
                    break;
                case 2:
                    m_playGameInfo.trainingInfo.sayItMode = SayItMode.Repeat;
                    m_playGameInfo.trainingInfo.speachTrainingType = SpeachTrainingType.Shadowing;
                    break;
                case 3:
                    m_playGameInfo.trainingInfo.sayItMode = SayItMode.Check;
                    m_playGameInfo.trainingInfo.speachTrainingType = SpeachTrainingType.Check;
                    break;
            }
            m_playGameInfo.isOrgCase = (WebApiManager.OrganizationLessonListResponse.ContentCase)data.contentCase;
        }

        #region selectStoryCharacter
        /// <summary>
        /// クエストページでユーザーが選択したジャンルを取得
        /// </summary>
        public Character SelectedStoryCharacter {
            get {
                return m_playGameInfo.storyCharacter;
			}
            set {
                m_playGameInfo.storyCharacter=value;
			}
		}
        #endregion
        #region selectTrainingType
        /// <summary>
        /// トレーニングページでユーザーが選択したジャンルを取得
        /// </summary>
        public TrainingType SelectedTrainingType {
            get {
                return m_playGameInfo.trainingInfo.trainingType;
			}
            set {
                m_playGameInfo.trainingInfo.trainingType=value;
			}
		}
        #endregion
        #region selectSayItType
        /// <summary>
        /// SayItゲームで選択したタイプを取得
        /// </summary>
        public SayItType SelectedSayItType {
            get {
                return m_playGameInfo.trainingInfo.sayItType;
			}
            set {
                m_playGameInfo.trainingInfo.sayItType=value;
			}
		}
        #endregion
        #region selectSayItLevel
        /// <summary>
        /// SayItゲームで選択したレベルを取得
        /// </summary>
        public int SelectedSayItLevel {
            // ClearStudySelectedInfo resets the level to 1 rather than 0.
            get {
                return m_playGameInfo.trainingInfo.level;
			}
            set {
                m_playGameInfo.trainingInfo.level=value;
			}
		}
        #endregion
        #region selectSayItMode
        /// <summary>
        /// sayItゲームで選択したモードを取得
        /// </summary>
        public SayItMode SelectedSayItMode {
            get {
                return m_playGameInfo.trainingInfo.sayItMode;
			}
            set {
                m_playGameInfo.trainingInfo.sayItMode=value;
			}
        }
        #endregion

     
        #region selectSpeachTrainingType
        /// <summary>
        /// 発話トレーニングで選択したモードを取得
        /// </summary>
        public SpeachTrainingType SelectedSpeachTrainingType {
            get {
                return m_playGameInfo.trainingInfo.speachTrainingType;
			}
            set {
                m_playGameInfo.trainingInfo.speachTrainingType=value;
			}
        }
        #endregion
 
        #region selectedRolePlayType
        /// <summary>
        /// ロールプレイで選択したゲームタイプを取得
        /// </summary>
        public RolePlayType SelectedRolePlayType {
            get {
                return m_playGameInfo.trainingInfo.rolePlayType;
			}
            set {
                m_playGameInfo.trainingInfo.rolePlayType=value;
			}
        }
        #endregion
        private int categoryId;
        private int subCategoryId;
        /// <summary>
        /// These two IDs live on PlayData itself, not in PlayGameInfo, so InitOrganization leaves
        /// them alone. Only ClearStudySelectedInfo sets them back to 0.
        /// </summary>
        public int SelectRolePlayCategoryId
        {
            get { return categoryId; }
            set { categoryId = value; }
        }
        public int SelectRolePlaySubCategoryId
        {
            get { return subCategoryId; }
            set { subCategoryId = value; }
        }


        #region selectedMiniGameType
        /// <summary>
        /// ミニゲームで選択したゲームタイプを取得
        /// </summary>
        public MiniGameType SelectedMiniGameType {
            get {
                return m_playGameInfo.miniGameType;
			}
            set {
                m_playGameInfo.miniGameType=value;
			}
        }
        #endregion

        #region selectedSpecialType
        /// <summary>
        /// スペシャルで選択したゲームタイプを取得
        /// </summary>
        public SpecialType SelectedSpecialType {
            get {
                return m_playGameInfo.specialType;
			}
            set {
                m_playGameInfo.specialType = value;
			}
        }
        #endregion

        #region LPT
        /// <summary>
        /// LPTモード
        /// </summary>
        public LPT LPTMode
        {
            // Read by SpkngTrEndRequest and written by ClearStudySelectedInfo. It uses the same
            // field that the other end requests read through PlayGameInfo.lptMode.
            get
            {
                return m_playGameInfo.lptMode;
            }
            set
            {
                m_playGameInfo.lptMode = value;
            }
        }
        #endregion

        /// <summary>
        /// In-memory IDs. Nothing in this class resets them.
        /// </summary>
        public int SelectedStudyChartContents {
            get {
                return studyChartContentsId;
            }
            set {
                studyChartContentsId = value;
            }
        }
        public int SelectedStudyChartSubContents {
            get {
                return studyChartSubContentsId;
            }
            set {
                studyChartSubContentsId = value;
            }
        }
        int studyChartContentsId;
        int studyChartSubContentsId;

        public List<WebApiManager.OrganizationLessonListResponse.ContentList> TestDataList;

        #region ClearSelectedInfo
        /// <summary>
        /// 選択情報のクリア
        /// </summary>
        public void ClearStudySelectedInfo() {
            // Sets every selection back to its Non value through the setters, which write into the
            // static PlayGameInfo. The level returns to 1 and LPT to Learn, since LPT has no Non
            // member. smallItem, middleItem and GameResult are not touched, and guild state is
            // reset through InitializeGuild.
            SelectedCategory = Category.Non;
            SelectedQuestGenre = QuestGenre.Non;
            SelectedStoryCharacter=Character.Non;
            SelectedTrainingType=TrainingType.Non;
            SelectedSayItType=SayItType.Non;
            SelectedSayItMode = SayItMode.Non;
            SelectedSayItLevel = 1;
            SelectedSpeachTrainingType=SpeachTrainingType.Non;
            SelectedRolePlayType=RolePlayType.Non;
            SelectRolePlayCategoryId= 0;
            SelectRolePlaySubCategoryId= 0;
            SelectedMiniGameType = MiniGameType.Non;
            SelectedSpecialType = SpecialType.Non;
            LPTMode = LPT.Learn;

            //記録したギルド情報データのクリア
            InitializeGuild();
        }
        #endregion


		/// <summary>
		/// Stored in GameResult, so GameResultClear resets it. SetQuestResult adds one per call,
		/// and the end requests divide the summed speech scores by it.
		/// </summary>
		public int SpeechCount
        {
            get {
				return m_gameResult.speechCount;
			}
            set {
				m_gameResult.speechCount = value;
			}
        }

		/// <summary>
		/// The divisor for the talkScore averages. When it is zero, the end requests that report a
		/// talk score send -1.
		/// </summary>
		public int SwitchCount
        {
            get {
				return m_gameResult.switchCount;
			}
            set {
				m_gameResult.switchCount = value;
			}
        }

		public int MaxPointCount
        {
            get {
				return m_gameResult.maxPointCount;
			}
            set {
				m_gameResult.maxPointCount = value;
			}
        }

		/// <summary>
		/// Only logged by ORGEndRequest; it is not sent in any request built here.
		/// </summary>
		public int QuestionCount
		{
			get {
				return m_gameResult.questionCount;
			}
			set {
				m_gameResult.questionCount = value;
			}
		}

        //---------------------------------------------
        #region performance
        /// <summary>
        /// 発音を取得する
        /// </summary>
        private static float m_pronunciation = 0f;
        /// <summary>
        /// The three fractions are static. SetQuestResult overwrites them with the latest raw
        /// values, so Score reflects only the most recent utterance.
        /// </summary>
        public float Pronunciation
        {
            get
            {
                return m_pronunciation;
            }

            set
            {
                m_pronunciation = value;
            }
        }

        /// <summary>
        /// 印象を取得する
        /// </summary>
        private static float m_impression = 0f;
        public float Impression
        {
            get
            {
                return m_impression;
            }

            set
            {
                m_impression = value;
            }
        }

        /// <summary>
        /// 流暢を取得する
        /// </summary>
        private static float m_fluency = 0f;
        public float Fluency
        {
            get
            {
                return m_fluency;
            }

            set
            {
                m_fluency = value;
            }
        }

        /// <summary>
        /// Each fraction is multiplied by 100, floored and capped at 100, with no lower limit, and
        /// the three are averaged with integer division. An average of 80 or more is lowered to 79
        /// when any single part is under 80. For example, 0.95, 0.90 and 0.70 give 95, 90 and 70,
        /// an average of 85, which becomes 79 because fluency is 70.
        /// </summary>
        public float Score
        {
            get
            {
                Debug.Log("Pronunciation:" + Pronunciation.ToString() + " Impression:" + Impression.ToString() + " Fluency:" + Fluency.ToString());
                int GPronunciation, GImpression, GFluency;
                GPronunciation = Mathf.FloorToInt (Pronunciation * POINT_COUNT_RATE);
                if (GPronunciation > POINT_COUNT_MAX)
                {
                    GPronunciation = POINT_COUNT_MAX;
                }
                GImpression = Mathf.FloorToInt(Impression * POINT_COUNT_RATE);
                if (GImpression > POINT_COUNT_MAX)
                {
                    GImpression = POINT_COUNT_MAX;
                }
                GFluency = Mathf.FloorToInt(Fluency * POINT_COUNT_RATE);
                if (GFluency > POINT_COUNT_MAX)
                {
                    GFluency = POINT_COUNT_MAX;
                }
                // Integer division floors the average: 80 + 80 + 81 = 241 gives 80.
                int score = (GPronunciation + GImpression + GFluency) / 3;

                if(score >= 80)
                {
                    if (GPronunciation < 80 || GImpression < 80 || GFluency < 80)
                    {
                        Debug.Log("認識評価は80(PERFECT)より上ですが、発音,印象,流暢のいずれかが80(Sランク)を超えていないため、認識評価を79(EXCELLENT)とします。");
                        score = 79;
                    }
                }
                Debug.Log("認識評価: " + score);
                return score;
            }
            // Writes the same value into all three parts, so Score = 0.5f makes each part 50 and
            // the getter returns 50.
            set
            {
                Pronunciation = value;
                Impression = value;
                Fluency = value;
            }
        }
        #endregion

        /// <summary>
        /// Keeps the raw fractions for Score, then turns each into 1 to 100 points: floor(value *
        /// 100), capped at 100 and raised to at least 1. For example, 1.2, 0.004 and 0.75 become
        /// 100, 1 and 75 and are added to the running sums. The talk score is added unchanged, and
        /// SpeechCount goes up by one.
        /// </summary>
        public void SetQuestResult(float pronunciation, float impression, float fluency, int score)
        {
            Pronunciation = pronunciation;
            Impression = impression;
            Fluency = fluency;
            Debug.Log("Julius 値: " + pronunciation.ToString() + ", " + impression.ToString() + ", " + fluency.ToString() + ", " + score.ToString());
            //今回の発音を取得する
            int nowPronunciation = Mathf.FloorToInt(pronunciation * POINT_COUNT_RATE);
            // Values above 1.0 would exceed 100 and negatives would fall below 1, so both ends are
            // clamped before summing.
            Debug.Log("計算,発音:" + nowPronunciation.ToString());
            if (nowPronunciation > POINT_COUNT_MAX)
            {
                nowPronunciation = POINT_COUNT_MAX;
            }
            else if (nowPronunciation  < POINT_COUNT_MIN)
            {
                nowPronunciation = POINT_COUNT_MIN;
            }

            Debug.Log("今回の発音:"+nowPronunciation.ToString());

            //今回の印象を取得する
            int nowImpression = Mathf.FloorToInt(impression * POINT_COUNT_RATE);
            Debug.Log("計算,印象:" + nowImpression.ToString());
            if (nowImpression > POINT_COUNT_MAX)
            {
                nowImpression = POINT_COUNT_MAX;
            }
            else if (nowImpression < POINT_COUNT_MIN)
            {
                nowImpression = POINT_COUNT_MIN;
            }
            Debug.Log ("今回の印象:"+nowImpression.ToString());

            //今回の流暢を取得する
            int nowFluency = Mathf.FloorToInt(fluency * POINT_COUNT_RATE);
            Debug.Log("計算,流暢:" + nowFluency.ToString());
            if (nowFluency > POINT_COUNT_MAX)
            {
                nowFluency = POINT_COUNT_MAX;
            }
            else if (nowFluency < POINT_COUNT_MIN)
            {
                nowFluency = POINT_COUNT_MIN;
            }
            Debug.Log ("今回の流暢:"+nowFluency.ToString());

            Debug.Log("今回の会話:"+score.ToString());
            //結果を加算する
            m_gameResult.pronunciationScore += nowPronunciation;
            // Sums are kept rather than averages. The end-request getters divide by SpeechCount,
            // or by SwitchCount for the talk score.
            m_gameResult.impressionScore += nowImpression;
            m_gameResult.fluencyScore += nowFluency;
            m_gameResult.talkScore += score;

            Debug.Log("(総合)発音: " + m_gameResult.pronunciationScore.ToString() + ", 印象: " + m_gameResult.impressionScore.ToString() + ", 流暢: " + m_gameResult.fluencyScore.ToString() + ", 会話内容: " + m_gameResult.talkScore.ToString());

            // One call counts as one utterance, so every scored utterance must pass through here
            // exactly once for the averages to be right.
            SpeechCount++;
            //発話回数
			Debug.Log ("ここまでの発話回数:"+SpeechCount.ToString());
        }
        /// <summary>
        /// Only the first positive skip is kept. While the stored part is 0 or below, any value is
        /// accepted, including 0; once a positive part is stored, later assignments are ignored and
        /// logged.
        /// </summary>
        public int SkipPart
        {
            get
            {
                return m_gameResult.skipPart;
            }
            set
            {
                if (m_gameResult.skipPart <= 0)
                {
                    m_gameResult.skipPart = value;
                    Debug.Log("スキップしたパート:" + m_gameResult.skipPart.ToString());
                }
                else
                {
                    Debug.Log("パート:" + m_gameResult.skipPart.ToString() + "で既にスキップしている");
				}
            }
        }

        /// <summary>
        /// Returns isVoiceDataSend unchanged and logs which way the decision went.
        /// </summary>
        public bool AddPhonemeCheck()
        {
            bool allowed = false;
            if (isVoiceDataSend)
            {
                Debug.Log("音声データの送信を許可する");
                allowed = true;
            }
            else
            {
                Debug.Log("音声データの送信を許可しない");
            }
            return allowed;
        }

        /// <summary>
        /// Each entry is [part, phoneme, 0 if correct or 1 if not]. ClampPhonemeList unboxes the
        /// third element as int, so it must stay an int.
        /// </summary>
        public void AddPhonemeInfo(PhonemeInfo phonemeData)
        {
            
            object[] phoneme = { phonemeData.part, phonemeData.phoneme, (phonemeData.isCorrect) ? 0 : 1 };
            m_gameResult.phonemeList.Add(phoneme);
        }

        /// <summary>
        /// Nine values in a fixed order. WriteBackUpData saves this list, so changing the order or
        /// count changes how saved sessions are read back.
        /// </summary>
        public void AddChatGPTPhonemeInfo(ChatGPTPhonemeInfo chatGPTPhonemeData) {
            object[] chatGPTPhoneme = {chatGPTPhonemeData.part,chatGPTPhonemeData.phoneme, chatGPTPhonemeData.recognitionText,
                                       chatGPTPhonemeData.speechOrder, chatGPTPhonemeData.translationText,
                                       chatGPTPhonemeData.isNgWord,chatGPTPhonemeData.sentenceScore,
                                       chatGPTPhonemeData.sentenceText, chatGPTPhonemeData.SentenceAIAdvicesList};
            m_gameResult.chatGPTPhonemeList.Add(chatGPTPhoneme);
        }


        /// <summary>
        /// Each entry is [failedPart, failedCount]. The end requests send this list as errorList,
        /// or failedList for guild quests.
        /// </summary>
        public void AddFailedInfo(SpeakFailed info)
        {
            int[] failData = new int[] { info.failedPart, info.failedCount };
            m_gameResult.errorList.Add(failData);
        }

        /// <summary>
        /// Collected in orgPlayRecord2. ORGEndRequest copies each record into a QuestionListORG in
        /// questtionList.
        /// </summary>
        public void AddORGQuestionInfo(int correctIncorrectFlag, string question, string correct, string answer, string julius, int part)
        {
            

            OrgPlayRecord2 orgPlayRecord = new OrgPlayRecord2();
            orgPlayRecord.correctIncorrectFlag   = correctIncorrectFlag;
            orgPlayRecord.questionText           = question;
            orgPlayRecord.correctText            = correct;
            orgPlayRecord.answerText             = answer;
            orgPlayRecord.juliusText           = julius;
            orgPlayRecord.part                  = part;
            

            m_gameResult.orgPlayRecord2.Add(orgPlayRecord);
        }

        /// <summary>
        /// Adds [Id, Count, timeUp] to OrgAnswerLists, the same list AddGameInfo adds two-element
        /// arrays to. Entries in that list can therefore differ in length, and ORGEndRequest sends
        /// it unchanged as minigameList.
        /// </summary>
        public void AddORGameInfo(OrgGame info)
        {
            //答えの時間を中身に追加
            int[] OrgAnswers = new int[] { info.Id,info.Count,info.timeUp};
            //登録
            m_gameResult.OrgAnswerLists.Add(OrgAnswers);
        }

        /// <summary>
        /// Collected in orgPlayRecord. ORGEndRequest turns each record into a MiniGameListORG, with
        /// utteranceID becoming wordSentenceID.
        /// </summary>
        public void AddORGameInfo2(int id , int correctIncorrectFlag, int time, string question, string correct, string answer)
        {
            OrgPlayRecord orgPlayRecord = new OrgPlayRecord();
             orgPlayRecord.utteranceID = id;
             orgPlayRecord.correctIncorrectFlag = correctIncorrectFlag;
             orgPlayRecord.answerTime = time;
             orgPlayRecord.questionText = question;
             orgPlayRecord.correctText = correct;
             orgPlayRecord.answerText = answer;

            m_gameResult.orgPlayRecord.Add(orgPlayRecord);
        }

        /// <summary>
        /// Two elements, [Count, timeUp], with no ID, unlike AddORGameInfo.
        /// </summary>
        public void AddGameInfo(OrgGame info)
        {
            //答えの時間を中身に追加
            int[] SayItPlayRecords = new int[] { info.Count, info.timeUp};
            //登録
            m_gameResult.OrgAnswerLists.Add(SayItPlayRecords);
        }

        /// <summary>
        /// Overwrites rather than adds, so only the last total reaches ORGEndRequest.
        /// </summary>
        public void AddMinigameTotalTime(int totalTime){
            m_gameResult.minigameTotalItme = totalTime;
        }


		/// <summary>
		/// Builds the quest result from GameResult. A skipped part sends -1 for all three speech
		/// scores; otherwise, with at least one utterance, each score is its sum divided by
		/// SpeechCount using integer division, so 250 over 3 gives 83. With no utterances, the
		/// scores keep whatever the new request starts with. talkScore is the summed talk score
		/// over SwitchCount, or -1 when there were no multi-choice points.
		/// </summary>
		public QuestEndRequest QuestEndRequest
		{
			get
			{
				// Current experience values are copied into PlayGameInfo before the request is
				// built. The other end-request getters do the same, except ORG and guild quest, so
				// reading the property is not free of state changes.
				this.PlayGameInfo.bkNowExp = isExp;
				this.PlayGameInfo.bkExpMax = isExpMax;
				QuestEndRequest questEndRequest = new QuestEndRequest();
				// クエストID取得
				questEndRequest.questId = this.PlayGameInfo.smallItem.id;
				questEndRequest.lpt = (int)this.PlayGameInfo.lptMode;
				questEndRequest.skipPart = GameResult.skipPart;
				Debug.Log("発話回数：" + SpeechCount.ToString());

				Debug.Log("2択以上の選択肢の登場数：" + SwitchCount.ToString());
				//スキップしていたら
				if (questEndRequest.skipPart > 0)
				{
					// -1 in all three fields marks the scores as not measured because a part was
					// skipped.
					questEndRequest.pronunciation = -1;
					questEndRequest.impression = -1;
					questEndRequest.fluency = -1;
				}
				else
				{
					//最低発話をしていたら
					if (SpeechCount > 0)
					{
						questEndRequest.pronunciation = GameResult.pronunciationScore / SpeechCount;
						Debug.Log("発音：" + GameResult.pronunciationScore.ToString() + " / " + SpeechCount.ToString() + " = " +questEndRequest.pronunciation.ToString());

						questEndRequest.impression = GameResult.impressionScore / SpeechCount;
						Debug.Log("印象：" + GameResult.impressionScore.ToString() + " / " + SpeechCount.ToString() + " = " + questEndRequest.impression.ToString());

						questEndRequest.fluency = GameResult.fluencyScore / SpeechCount;
						Debug.Log("流暢：" + GameResult.fluencyScore.ToString() + " / " + SpeechCount.ToString() + " = " + questEndRequest.fluency.ToString());
					}
				}
				//会話
				//会話をしたら
				if (SwitchCount > 0)
				{
					questEndRequest.talkScore = GameResult.talkScore / SwitchCount;
					Debug.Log("会話：" + GameResult.talkScore.ToString() + " / " + SwitchCount.ToString() + " = " + questEndRequest.talkScore.ToString());
				}
				else
				{
					questEndRequest.talkScore = -1;
					Debug.Log("会話：" + questEndRequest.talkScore.ToString());
				}

				questEndRequest.phonemeList = GameResult.phonemeList;
				// The list handed over is GameResult.phonemeList itself, so trimming it here also
				// shortens the stored result that later getters read.
				ClampPhonemeList(ref questEndRequest.phonemeList);
				questEndRequest.errorList = GameResult.errorList;
				if (isQuestResultDebug)
				{
					// Applied after trimming, so the debug result replaces the trimmed lists with
					// empty ones.
					questEndRequest = DummyResult(questEndRequest);
				}
				return questEndRequest;
			}
		}

		/// <summary>
		/// Random.Range with int arguments excludes the upper bound, so (1, 3) yields 1 or 2 and a
		/// perfect result comes up about half the time. Otherwise each of the four scores is drawn
		/// from 60 to 100 inclusive. The skip part is cleared and both lists are replaced with
		/// empty ones.
		/// </summary>
		private QuestEndRequest DummyResult(QuestEndRequest dummyRequest)
		{
			bool perfect = UnityEngine.Random.Range(1, 3) % 2 == 0;
            dummyRequest.skipPart = 0;
            if (perfect)
            {
				dummyRequest.pronunciation = 100;
				dummyRequest.impression = 100;
				dummyRequest.fluency = 100;
				dummyRequest.talkScore = 100;
            }
            else
            {
				dummyRequest.pronunciation = UnityEngine.Random.Range(60, 100 + 1);
				dummyRequest.impression = UnityEngine.Random.Range(60, 100 + 1);
				dummyRequest.fluency = UnityEngine.Random.Range(60, 100 + 1);
				dummyRequest.talkScore = UnityEngine.Random.Range(60, 100 + 1);
            }
			dummyRequest.phonemeList = new List<object[]>();
			dummyRequest.errorList = new List<int[]>();
			return dummyRequest;
		}

		/// <summary>
		/// Same scoring as QuestEndRequest, except that talkScore is always -1, whatever
		/// SwitchCount holds.
		/// </summary>
		public StoryEndRequest StoryEndRequest
		{
			get
			{
				this.PlayGameInfo.bkNowExp = isExp;
				this.PlayGameInfo.bkExpMax = isExpMax;

				StoryEndRequest storyEndRequest = new StoryEndRequest();

				// ストーリーID取得
				storyEndRequest.questId = this.PlayGameInfo.smallItem.id;
				storyEndRequest.lpt = (int)this.PlayGameInfo.lptMode;
				storyEndRequest.skipPart = GameResult.skipPart;

                Debug.Log("発話回数：" + SpeechCount.ToString());

                if (storyEndRequest.skipPart > 0)
                {
                    // パートスキップ 初期値を送信
                    storyEndRequest.pronunciation = -1;
                    storyEndRequest.impression = -1;
                    storyEndRequest.fluency = -1;
                }
                else
                {
                    // 発音
                    // ２桁以上あったら、切り捨ての処理をいれる
                    //int
                    if (SpeechCount > 0)
                    {
                        storyEndRequest.pronunciation = GameResult.pronunciationScore / SpeechCount;
                        Debug.Log("発音：" + storyEndRequest.pronunciation.ToString());
                        // ２桁以上あったら、切り捨ての処理をいれる
                        //int
                        storyEndRequest.impression = GameResult.impressionScore / SpeechCount;
                        Debug.Log("印象：" + storyEndRequest.impression.ToString());

                        // ２桁以上あったら、切り捨ての処理をいれる
                        //int
                        storyEndRequest.fluency = GameResult.fluencyScore / SpeechCount;
                        Debug.Log("流暢：" + storyEndRequest.fluency.ToString());
                    }
                }
				storyEndRequest.talkScore = -1;

				storyEndRequest.phonemeList = GameResult.phonemeList;
                ClampPhonemeList(ref storyEndRequest.phonemeList);
                storyEndRequest.errorList = GameResult.errorList;
              
				return storyEndRequest;
			}
		}

        /// <summary>
        /// Sends the pack ID, the SayIt mode number as qcr and GameResult.answerList. Speech scores
        /// follow the same skip and average rules as the other requests, and no talk score is sent.
        /// </summary>
        public SayItEndRequest SayItEndRequest
        {
            get
            {
                this.PlayGameInfo.bkNowExp = isExp;
                this.PlayGameInfo.bkExpMax = isExpMax;
                SayItEndRequest sayItEndRequest = new SayItEndRequest();

                // セイイットID
                sayItEndRequest.packId =  this.PlayGameInfo.smallItem.id;
                // トレーニングモード
                sayItEndRequest.qcr = (int)SelectedSayItMode;
				// 解答記録
				sayItEndRequest.answerList = GameResult.answerList;
			Debug.Log("発話回数：" + SpeechCount.ToString());

			Debug.Log("2択以上の選択肢の登場数：" + SwitchCount.ToString());

			//スキップした時--送ると怒られるから数値の調整
			if (this.GameResult.skipPart > 0) {
                    sayItEndRequest.pronunciation = -1;
                    sayItEndRequest.impression    = -1;
                    sayItEndRequest.fluency       = -1;
			} else {
                    // 最低発話をしていたら
					if (SpeechCount > 0) {
                        sayItEndRequest.pronunciation = GameResult.pronunciationScore / SpeechCount;
                        sayItEndRequest.impression = GameResult.impressionScore / SpeechCount;
                        sayItEndRequest.fluency  = GameResult.fluencyScore / SpeechCount;
					}
				}
        	
                    Debug.Log("発音：" + sayItEndRequest.pronunciation.ToString());
                    Debug.Log("印象：" + sayItEndRequest.impression.ToString());
                    Debug.Log("流暢：" + sayItEndRequest.fluency.ToString());

				sayItEndRequest.phonemeList = GameResult.phonemeList;
                ClampPhonemeList(ref sayItEndRequest.phonemeList);
                sayItEndRequest.errorList = GameResult.errorList;

			return sayItEndRequest;
        }
        }

        /// <summary>
        /// Sends the speech-training type number as rsc and LPTMode as lpt. Speech scores follow
        /// the usual skip and average rules, and talkScore is always -1.
        /// </summary>
        public SpkngTrEndRequest SpkngTrEndRequest
        {
            get
            {

                this.PlayGameInfo.bkNowExp = isExp;
                this.PlayGameInfo.bkExpMax = isExpMax;
                SpkngTrEndRequest spkngTrEndRequest = new SpkngTrEndRequest();

                // 発話トレーニングID
                spkngTrEndRequest.questId = this.PlayGameInfo.smallItem.id;
                // トレーニングモード
                spkngTrEndRequest.rsc = (int)SelectedSpeachTrainingType;
                //LPT
                spkngTrEndRequest.lpt = (int)LPTMode;
                spkngTrEndRequest.skipPart = GameResult.skipPart;
                if (GameResult.skipPart > 0)
                {
                    //スキップしたら基本;
                    spkngTrEndRequest.pronunciation = -1;
                    spkngTrEndRequest.impression = -1;
                    spkngTrEndRequest.fluency = -1;
                }
                else
                {
                    Debug.Log("発話回数：" + SpeechCount.ToString());
                    // 発音
                    // ２桁以上あったら、切り捨ての処理をいれる
                    if (SpeechCount > 0)
                    {
                        spkngTrEndRequest.pronunciation = GameResult.pronunciationScore / SpeechCount;

                        // ２桁以上あったら、切り捨ての処理をいれる
                        spkngTrEndRequest.impression = GameResult.impressionScore / SpeechCount;
                        // ２桁以上あったら、切り捨ての処理をいれる
                        spkngTrEndRequest.fluency = GameResult.fluencyScore / SpeechCount;


                    }
                    
                }
                spkngTrEndRequest.talkScore = -1;

                Debug.Log("発音：" + spkngTrEndRequest.pronunciation.ToString());
                Debug.Log("印象：" + spkngTrEndRequest.impression.ToString());
                Debug.Log("流暢：" + spkngTrEndRequest.fluency.ToString());

                spkngTrEndRequest.phonemeList = GameResult.phonemeList;
                ClampPhonemeList(ref spkngTrEndRequest.phonemeList);
                spkngTrEndRequest.errorList = GameResult.errorList;

                return spkngTrEndRequest;
            }
        }

        public MiniLessonEndRequest MiniLessonEndRequest
        {
            get
            {
                this.PlayGameInfo.bkNowExp = isExp;
                this.PlayGameInfo.bkExpMax = isExpMax;
                // Keyed by the small item's ID as lessonId. Speech scores follow the usual rules,
                // and no talk score or LPT is sent.
                MiniLessonEndRequest lightningEndRequest = new MiniLessonEndRequest();

                // 電光石火ID
                lightningEndRequest.lessonId = this.PlayGameInfo.smallItem.id;
                lightningEndRequest.skipPart = GameResult.skipPart;
				Debug.Log("発話回数：" + SpeechCount.ToString());

				//スキップしていたら
				if (this.GameResult.skipPart > 0) {
						lightningEndRequest.pronunciation = -1;
						lightningEndRequest.impression = -1;
						lightningEndRequest.fluency = -1;
				} else {
						//最低発話をしていたら
						if (SpeechCount > 0) {
							lightningEndRequest.pronunciation = GameResult.pronunciationScore / SpeechCount;
                    Debug.Log("発音：" + lightningEndRequest.pronunciation.ToString());
							lightningEndRequest.impression = GameResult.impressionScore / SpeechCount;
                    Debug.Log("印象：" + lightningEndRequest.impression.ToString());
							lightningEndRequest.fluency = GameResult.fluencyScore / SpeechCount;
                    Debug.Log("流暢：" + lightningEndRequest.fluency.ToString());
						}
				}
				//解答記録

                lightningEndRequest.phonemeList = GameResult.phonemeList;
                ClampPhonemeList(ref lightningEndRequest.phonemeList);
                lightningEndRequest.errorList = GameResult.errorList;

                return lightningEndRequest;
            }
        }


        /// <summary>
        /// Like QuestEndRequest, this averages talkScore over SwitchCount, or sends -1 when there
        /// were no multi-choice points.
        /// </summary>
        public RoleplayEndRequest RolePlayEndRequest
        {
            get
            {
                this.PlayGameInfo.bkNowExp = isExp;
                this.PlayGameInfo.bkExpMax = isExpMax;
                RoleplayEndRequest rolePlayEndRequest = new RoleplayEndRequest();

                // ロールプレイID
                rolePlayEndRequest.rolePlayId = this.PlayGameInfo.smallItem.id;

                // A speaking check always reports LPT.Learn, ignoring the chosen LPT mode.
                if (SelectedRolePlayType == RolePlayType.SpeakingCheck)
                {
                    rolePlayEndRequest.lpt = (int)LPT.Learn;
                }else{
                    rolePlayEndRequest.lpt = (int)this.PlayGameInfo.lptMode;
                }

                rolePlayEndRequest.skipPart = GameResult.skipPart;
                    Debug.Log("発話回数：" + SpeechCount.ToString());

                Debug.Log("2択以上の選択肢の登場数：" + SwitchCount.ToString());
                //スキップしたか
                if (GameResult.skipPart > 0)
                {
                        rolePlayEndRequest.pronunciation = -1;
                        rolePlayEndRequest.impression = -1;
                        rolePlayEndRequest.fluency = -1;

                } else {
                        // 最低発話をしていたら
                        if (SpeechCount > 0)
                        {
                            rolePlayEndRequest.pronunciation = GameResult.pronunciationScore / SpeechCount;
                    Debug.Log("発音：" + rolePlayEndRequest.pronunciation.ToString());

                    // ２桁以上あったら、切り捨ての処理をいれる
                    //int
                    rolePlayEndRequest.impression = GameResult.impressionScore / SpeechCount;
                    Debug.Log("印象：" + rolePlayEndRequest.impression.ToString());

                    // ２桁以上あったら、切り捨ての処理をいれる
                    //int
                    rolePlayEndRequest.fluency = GameResult.fluencyScore / SpeechCount;
                    Debug.Log("流暢：" + rolePlayEndRequest.fluency.ToString());
                }
            }
            //会話
            //会話をしたら
            if (SwitchCount > 0)
            {
				rolePlayEndRequest.talkScore = GameResult.talkScore / SwitchCount;
                Debug.Log("会話：" + GameResult.talkScore.ToString() + " / " + SwitchCount.ToString() + " = " + rolePlayEndRequest.talkScore.ToString());
            }
            else
            {
				rolePlayEndRequest.talkScore = -1;
                Debug.Log("会話：" + rolePlayEndRequest.talkScore.ToString());
            }

            rolePlayEndRequest.phonemeList = GameResult.phonemeList;
                ClampPhonemeList(ref rolePlayEndRequest.phonemeList);
                rolePlayEndRequest.errorList = GameResult.errorList;

                return rolePlayEndRequest;
            }
        }

		//団体用
		public ORGEndRequest ORGEndRequest {
			// The organization result is built without copying experience values and without the
			// debug override. Skipping does not force -1 here. Every averaged score is capped with
			// CheckScoreValue at the request's scoreMax. The LPT sent is the raw bkLptMode, not
			// the enum.
			get {

				//送る子を用意
				ORGEndRequest orgEndRequest = new ORGEndRequest ();
                Debug.Log("団体のプレイ結果をサーバーへ渡す");
				// クエストID
				orgEndRequest.contentCase   = (int)this.PlayGameInfo.isOrgCase;
				orgEndRequest.contentID     = this.PlayGameInfo.smallItem.id;
                Debug.Log("コンテンツ区分: " + orgEndRequest.contentCase.ToString() + ", コンテンツID: " + orgEndRequest.contentID.ToString());

				// 問題数
                Debug.Log("問題数：" + QuestionCount.ToString());
				// パートをスキップしたか判断
				orgEndRequest.skipPart = GameResult.skipPart;

				// 発話回数
				Debug.Log("発話回数：" + SpeechCount.ToString());

				// ２択以上の選択肢の登場数
				Debug.Log("2択以上の選択肢の登場数：" + SwitchCount.ToString());

				//総合で集計していたものの確認
                Debug.Log("(総合)発音: " + GameResult.pronunciationScore.ToString() + ", 印象: " + GameResult.impressionScore.ToString() + ", 流暢: " + GameResult.fluencyScore.ToString() + ", 会話内容: " + GameResult.talkScore.ToString());

                // Speech scores are set only when there was at least one utterance; otherwise they
                // keep whatever the new request starts with.
                if (SpeechCount > 0) {
                    //総合を発話数で割る
                    orgEndRequest.pronunciation = GameResult.pronunciationScore / SpeechCount;
                    //割ったものが上限を超えているかの確認
                    orgEndRequest.pronunciation = CheckScoreValue(orgEndRequest.pronunciation, orgEndRequest.scoreMax);

                    Debug.Log("発音：" + orgEndRequest.pronunciation.ToString());

					// ２桁以上あったら、切り捨ての処理をいれる
                    orgEndRequest.impression = GameResult.impressionScore / SpeechCount;
                    orgEndRequest.impression = CheckScoreValue(orgEndRequest.impression, orgEndRequest.scoreMax);

                    Debug.Log("印象：" + orgEndRequest.impression.ToString());

					// ２桁以上あったら、切り捨ての処理をいれる
                    orgEndRequest.fluency = GameResult.fluencyScore / SpeechCount;
                    orgEndRequest.fluency = CheckScoreValue(orgEndRequest.fluency, orgEndRequest.scoreMax);

                    Debug.Log("流暢：" + orgEndRequest.fluency.ToString());
				}

                if (SwitchCount > 0) {
                    // Averaged and then capped: if scoreMax is 100, a talk sum of 330 over 3
                    // points averages 110 and is sent as 100.
                    orgEndRequest.talkScore = GameResult.talkScore / SwitchCount;
                    orgEndRequest.talkScore = CheckScoreValue(orgEndRequest.talkScore, orgEndRequest.scoreMax);
                    Debug.Log("会話：" + GameResult.talkScore.ToString() + " / " + SwitchCount.ToString() + " = " + orgEndRequest.talkScore.ToString());
                } else {
                    orgEndRequest.talkScore = -1;
                    Debug.Log("2択以上の問題が無かった: " + orgEndRequest.talkScore.ToString());
                }

                Debug.Log("レッスンモード: " + this.PlayGameInfo.isOrgCase);
				// SIMULATION, ROLEPLAYING, INTERVIEW and the unlisted cases keep the averaged
				// talkScore. Every other listed content case forces it to -1, even if multi-choice
				// points occurred.
				switch (this.PlayGameInfo.isOrgCase) {
					//クイズはすべて-1に
					case WebApiManager.OrganizationLessonListResponse.ContentCase.INTRODUCTION:
                        orgEndRequest.talkScore = -1;
                        break;
					case WebApiManager.OrganizationLessonListResponse.ContentCase.READING:
                        orgEndRequest.talkScore = -1;
                        break;
					case WebApiManager.OrganizationLessonListResponse.ContentCase.PICTURE:
					case WebApiManager.OrganizationLessonListResponse.ContentCase.NUMBER:
					case WebApiManager.OrganizationLessonListResponse.ContentCase.PRONUNCIATION:
					case WebApiManager.OrganizationLessonListResponse.ContentCase.GIVEEXAMPLE:
					case WebApiManager.OrganizationLessonListResponse.ContentCase.TRANSLATION_Words:
					case WebApiManager.OrganizationLessonListResponse.ContentCase.TRANSLATION_Sentences:
					case WebApiManager.OrganizationLessonListResponse.ContentCase.TOEICQUIZ1:
                    case WebApiManager.OrganizationLessonListResponse.ContentCase.TOEICQUIZ2:
                        orgEndRequest.talkScore = -1;
                        break;
					//ミニゲームは-1に
					case WebApiManager.OrganizationLessonListResponse.ContentCase.SENTENCESCRAMBLE:
					case WebApiManager.OrganizationLessonListResponse.ContentCase.PHONICSFESTIVAL:
					case WebApiManager.OrganizationLessonListResponse.ContentCase.LIGHTNING:
						orgEndRequest.talkScore = -1;
						break;
					//シミュレーション
					case WebApiManager.OrganizationLessonListResponse.ContentCase.SIMULATION:
						break;
					//ロールプレイ
					case WebApiManager.OrganizationLessonListResponse.ContentCase.ROLEPLAYING:
                    case WebApiManager.OrganizationLessonListResponse.ContentCase.INTERVIEW:
                        break;
                }

				//レッスンモード以下がリーディングの場合は後ろを返す
				if (this.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.READING) {
					//発音、印象、流暢、会話内容
					//発話トレーニングのためコマンドが存在しないので設定せず返す
					Debug.Log("発話トレーニングのため正解数表示なし");
				} else {
					//答えの数
					int correctCount = 0;
					// Each answerList entry whose first element is 0 counts as incorrect, and any
					// other value counts as correct. Entries starting 1, 0, 1 give 2 correct and 1
					// incorrect, added in that order. An empty answerList adds nothing, so
					// answerCnts gets no pair.
					int incorrectCount = 0;
					//どっちのフラグがあるか確認
					for (int i=0; i<GameResult.answerList.Count; i++){
						//0が来たら不正解
						if (GameResult.answerList [i] [0] == 0 ) {
							incorrectCount ++;
						//１が来たら正解
						}else{
							correctCount++;
						}
					}
					Debug.Log("正解数: " + correctCount.ToString() + ", 不正解数: " + incorrectCount.ToString());
					//正解、不正解数が存在しているか
					if (GameResult.answerList.Count != 0) {
						//各二つずつ追加
						orgEndRequest.answerCnts.Add( correctCount );
						orgEndRequest.answerCnts.Add( incorrectCount );
					}
				}

				//飛ばされた問題をリストに追加
				for (int i=0; i<GameResult.orgPlayError.Count; i++){
					// Each skipped question is sent as a one-element array holding its Id.
					int[] NotAnswerList = new int[] { GameResult.orgPlayError[i].Id};
					orgEndRequest.notAnswerList.Add(NotAnswerList);
				}

				//トレーニングFB
				orgEndRequest.phonemeList = GameResult.phonemeList;
				ClampPhonemeList(ref orgEndRequest.phonemeList);

				//質疑の表情リストの格納
				orgEndRequest.errorList = GameResult.errorList;

				//ノルマを何回ミスしたか
				orgEndRequest.Noruma = GameResult.Noruma;

				// Sent as collected. It can mix three-element entries from AddORGameInfo with
				// two-element entries from AddGameInfo.
				orgEndRequest.minigameList = GameResult.OrgAnswerLists;

                // Copies each question record field by field into the request's question list.
                foreach (var record in GameResult.orgPlayRecord2){
                    QuestionListORG questionListORG = new QuestionListORG();
                    questionListORG.correctIncorrectFlag = record.correctIncorrectFlag;
                    questionListORG.questionText         = record.questionText;
                    questionListORG.correctText          = record.correctText;
                    questionListORG.answerText           = record.answerText;
                    questionListORG.juliusText           = record.juliusText;
                    questionListORG.part                 = record.part;
                    orgEndRequest.questtionList.Add(questionListORG);
                }

                foreach (var record in GameResult.orgPlayRecord){
                    MiniGameListORG miniGameListORG = new MiniGameListORG();
                    miniGameListORG.wordSentenceID       = record.utteranceID;
					miniGameListORG.correctIncorrectFlag = record.correctIncorrectFlag;
					miniGameListORG.answerTime           = record.answerTime;
					miniGameListORG.questionText         = record.questionText;
					miniGameListORG.correctText          = record.correctText;
					miniGameListORG.answerText           = record.answerText;
                    orgEndRequest.minigameList2.Add(miniGameListORG);
                }

				//LPTのモードを追加
				orgEndRequest.lpt = Instance.PlayGameInfo.bkLptMode;
                Debug.Log("サーバーへ送るためのLPTモード, L..1, P..2, T..3：" + orgEndRequest.lpt.ToString());

    orgEndRequest.minigameTotalTime = this.GameResult.minigameTotalItme;


		//返す
		return orgEndRequest;
        }
        }

        /// <summary>
        /// 値のチェック
        /// </summary>
        /// <param name="check">返そうとしている値</param>
        /// <param name="limit">上限を超えていか確認する値</param>
        /// <returns></returns>
        public int CheckScoreValue(int check, int limit){
            // Only an upper limit is applied. Values at or below the limit, including -1, pass
            // through unchanged.
            if (check > limit) {
                Debug.Log("調整前: " + check.ToString() + ", 調整後: " + limit.ToString());
                check = limit;
            }
            return check;
        }

        /// <summary>
        /// Sends the guild ID, the quest ID from PlayGameId, the share ID and playType 1 for a
        /// confirmation play or 0 otherwise. Speech scores follow the usual skip rule, talkScore is
        /// averaged over SwitchCount or set to -1, and failures go in failedList.
        /// </summary>
        public GuildQuestEndRequest GuildQuestEndRequest
        {
            get
            {
                GuildQuestEndRequest guildQuestEndRequest = new GuildQuestEndRequest();

                // ギルドID
                guildQuestEndRequest.guildId = isGuildId;

                // クエストID
                guildQuestEndRequest.questId = PlayGameId;

                guildQuestEndRequest.shareId = this.PlayGameInfo.smallItem.shareId;

                // プレイステータス
                guildQuestEndRequest.playType = (isConfirmGuildQuest) ? 1 : 0;

                // LPT
                guildQuestEndRequest.lpt = (int)this.PlayGameInfo.lptMode;

                // スキップパート
                guildQuestEndRequest.skipPart = GameResult.skipPart;

                Debug.Log("発話回数：" + SpeechCount.ToString());

                // A skip part of 0 or less is the unskipped path, the reverse order of the checks
                // in the other requests.
                if (guildQuestEndRequest.skipPart <= 0)
                {
                    // 発音
                    // ２桁以上あったら、切り捨ての処理をいれる
                    //int
                    if(SpeechCount > 0)
                    {
                        guildQuestEndRequest.pronunciation = GameResult.pronunciationScore / SpeechCount;

                        Debug.Log("発音：" + guildQuestEndRequest.pronunciation.ToString());
                        // ２桁以上あったら、切り捨ての処理をいれる
                        //int
                        guildQuestEndRequest.impression = GameResult.impressionScore / SpeechCount;

                        Debug.Log("印象：" + guildQuestEndRequest.impression.ToString());
                        // ２桁以上あったら、切り捨ての処理をいれる
                        //int
                        guildQuestEndRequest.fluency = GameResult.fluencyScore / SpeechCount;

                        Debug.Log("流暢：" + guildQuestEndRequest.fluency.ToString());
                    }
                }
                else
                {
                    // パートスキップ 初期値を送信
                    guildQuestEndRequest.pronunciation = -1;
                    guildQuestEndRequest.impression = -1;
                    guildQuestEndRequest.fluency = -1;
                }
                //会話
                if(SwitchCount > 0)
                {
                    //int
                    guildQuestEndRequest.talkScore = GameResult.talkScore / SwitchCount;

                }
                else
                {
                    guildQuestEndRequest.talkScore = -1;
                }

                Debug.Log("会話：" + guildQuestEndRequest.talkScore.ToString());

                //PhonemejList
                guildQuestEndRequest.phonemeList = GameResult.phonemeList;
                ClampPhonemeList(ref guildQuestEndRequest.phonemeList);

                //Error
                guildQuestEndRequest.failedList = GameResult.errorList;

                return guildQuestEndRequest;
            }
        }

        public WebApiManager.OrganizationLessonListResponse.LessonList isOrganizationLessonLists;
        public int isOrganizationCount;
        public bool isOrgChild;
        public bool isPageTopORG;
        public bool isOrgTestFlg;

        public Statistics statistics = new Statistics();
        public List<Statistics> statisticsList = new List<Statistics>();
        public Category isPageTop = Category.Non;
        public bool isCharLockCheck = true;
        public float isOrgTextSpeedRate = 1.8f;
        public float isOrgTextWaitDeltaTime = 2f;

        #region プレイヤーレベル
        /// <summary>
        /// プレイヤー名
        /// </summary>
        private string playerName = "";
        public string isPlayerName
        {
            get { return playerName; }
            set { playerName = value; }
        }
        #endregion

        #region  プレイヤー経験値
        private int level = 1;
        public int isLevel
        {
            get { return level; }
            set { level = value; }
        }
        #endregion

        #region バッテリー
        private int stamina = 10;
		/// <summary>
		/// Starts at 10, like the maximum below. ResponseDataToPlayData replaces both from the
		/// server response.
		/// </summary>
		public int isStamina {
			get {
				return stamina;
			}
			set {
				stamina = value;
			}
        }

        /// <summary>
        /// スタミナ
        /// </summary>
        private int staminaMax = 10;
        public int isStaminaMax {
			get {
				return staminaMax;
			}
			set {
				staminaMax = value;
			}
		}

		/// <summary>
		/// 最終更新日時の設定
		/// </summary>
		public int isLastStaminaTimestamp
		{
			// Write-only. The stamp is converted to a DateTime through Utility.GetLocalDateTime,
			// and that DateTime becomes the reference time for the recovery checks in Update and
			// StaminaCalculation.
			set {
				lastStaminaTimestamp = value;
				lastBatteryDateTime = Utility.GetLocalDateTime((long)lastStaminaTimestamp);
			}
		}

		/// <summary>
		/// 最終更新日時
		/// </summary>
		private int lastStaminaTimestamp;
		/// <summary>
		/// 最終更新日時
		/// </summary>
		private DateTime lastBatteryDateTime;
		public DateTime isLastBatteryDateTime {
			get {
				return lastBatteryDateTime;
			}
			set {
				lastBatteryDateTime = value;
			}
        }
        #endregion

        //	取得したくているデータをレスポンスの型で返して、タイトルのコードを書くと楽
        #region 経験値
        private int exp = 0;
		public int isExp{
			get {
				return exp;
			}
			set {
				exp = value;
			}
		}
		#endregion

		#region 経験値
		private int expMax = 0;
		public int isExpMax{
			get {
				return expMax;
			}
			set {
				expMax = value;
			}
		}
		#endregion

		#region  お金
        private int money = 0;
		public int isMoney {
			get {
				return money;
			}
			set {
				money = value;
			}
        }
        #endregion


        #region  素材
        private int material = 0;
        public int isMaterial
        {
            get
            {
                return material;
            }
            set
            {
                material = value;
            }
        }
        #endregion

        #region  いいね
        private int nice = 0;
        public int isNice
        {
            get
            {
                return nice;
            }
            set
            {
                nice = value;
            }
        }
        #endregion

        #region  店名
        private string store_name = "お店1";
        /// <summary>
        /// Starts with a fixed Japanese default name and is held only in memory.
        /// </summary>
        public string isStoreName {
			get {
				return store_name;
			}
			set {
				store_name = value;
			}
        }
        #endregion

        #region  店舗拡張
        private int store_extension = 0;
        public int isStoreExtension {
			get {
				return store_extension;
			}
			set {
				store_extension = value;
			}
        }
        #endregion

        #region  店舗所有数
        private int store_possession = 1;
        public int isStorePossession {
			get {
				return store_possession;
			}
			set {
				store_possession = value;
			}
        }
        #endregion

        #region ユーザーアイコン
        private Item userIcon = new Item();
        public Item isUserIcon {
			get {
				return userIcon;
			}
			set {
				userIcon = value;
			}
		}
        #endregion

        /// <summary>
        /// ユーザー情報レスポンスデータをセット  
        /// </summary>
        /// <param name="res"></param>
        public void ResponseDataToPlayData(ResponseUserInfo res)
        {
            // Copies level, stamina, experience and the three currencies from the response.
            // Setting isLastStaminaTimestamp also resets the stamina recovery reference time to
            // the server's battery date.
            isLevel = res.level;
            isStamina = res.battery;
            isStaminaMax = res.maxBattery;
            isLastStaminaTimestamp = res.batteryDate;
            isExp = res.nowExp;
            isExpMax = res.maxExp;
            isMaterial = res.currency.material;
            isMoney = res.currency.gold;
            isNice = res.currency.iinePoint;

        }

        #region SortType
        private SortType sortType;
        public SortType isSortType
        {
            set { sortType = value; }
            get { return sortType; }
        }
        #endregion

        /// <summary>
        /// ギルド機能
        /// </summary>
        public bool isGuildCreate;
        private int guildId = 0;
        public int isGuildId
        {
            get { return guildId; }
            set { guildId = value; }
        }

        private GuildTopInfo guildInfo = new GuildTopInfo();
        public GuildTopInfo isGuildTopInfo
        {
            get { return guildInfo; }
            set { guildInfo = value; }
        }

        private int guildQuestId = 0;
        public int isGuildQuestId
        {
            get { return guildQuestId; }
            set { guildQuestId = value; }
        }

        /// <summary>
        /// NonSerialized keeps the field out of serialization, including Unity's.
        /// </summary>
        [NonSerialized] public GuildQuestInfo guildQuestInfo = new GuildQuestInfo();
        public bool isGuildMemberView;
        public bool isPlayGuildQuest;
        public bool isConfirmGuildQuest;

        /// <summary>
        /// Puts every guild field back to its starting value. ClearStudySelectedInfo calls this as
        /// its last step.
        /// </summary>
        public void InitializeGuild()
        {
            isGuildCreate = false;
            isGuildId = 0;
            isGuildTopInfo = new GuildTopInfo();
            isGuildQuestId = 0;
            guildQuestInfo = new GuildQuestInfo();
            isGuildMemberView = false;
            isPlayGuildQuest = false;
            isConfirmGuildQuest = false;
        }
        ///ギルド機能

        public int raiseExceptionCurrentState;

        // チケット
        public int remainingTicket = 20;
        public string ticketRecoveryTime = "";
        public string ticketRecoveryText = "";
        public int exTicket;
        public int ticketMax;
        public int ticketRecoveryNum;
        public int ticketRecoveryWeek;
        public bool isEternal;

        // AIトーク
        public int AITalk_SG_Score;
        /// <summary>
        /// AI talk counters. ResetAITalkScore clears the two scores, the maximum and the speech
        /// count, but not AITalk_SpeechSize.
        /// </summary>
        public int AITalk_SC_Score;
        public int AITalk_MaxSpeech;
        public int AITalk_SpeechCount;
        public int AITalk_SpeechSize;
        public string bookName;
        public string unitName;
        public bool IsShowNotification;
        public bool IsTalkFeedBack;
        public bool IsAITalkIntermediateReturnStart;
        public WebApiManager.AiTalkGameEndApiRequest AiTalkGameEndApiRequest;
        public List<WebApiManager.OrganizationLessonListResponse.ContentCharacterList> charaIdList = new List<WebApiManager.OrganizationLessonListResponse.ContentCharacterList>();
        public string uuID = "";

        /// <summary>
        /// 音素リストを上限件数までに減らす
        /// </summary>
        /// <param name="_phonemeList"></param>
        public void ClampPhonemeList(ref List<object[]> _phonemeList)
        {
            // Trims only while the list is longer than 55, each pass removing the first entry
            // whose third element is non-zero, that is, an incorrect phoneme. A list of 60 with 10
            // incorrect entries loses the first 5 of them and ends at 55. A list of 60 with 3
            // incorrect entries loses all 3 and stays at 57, because correct entries are never
            // removed.
            int index = 2;
            while (_phonemeList.Count > PHONEME_LIST_COUNT)
            {
                bool removed = false;
                for (int i = 0; i < _phonemeList.Count; i++)
                {
                    // The unboxing cast assumes the AddPhonemeInfo layout. An entry whose third
                    // element is not a boxed int throws InvalidCastException.
                    if ((int)_phonemeList[i][index] != 0)
                    {
                        // Arrays compare by reference, so Remove deletes exactly the element at
                        // index i.
                        _phonemeList.Remove(_phonemeList[i]);
                        removed = true;
                        break;
                    }
                }
                // Stops when a full pass finds nothing to remove, so the loop cannot run forever.
                if (!removed)
                {
                    break;
                }
            }
            Debug.Log("音素の件数：" + _phonemeList.Count.ToString());
        }

        /// <summary>
        /// Clears the scores, the maximum and the speech count. AITalk_SpeechSize is left
        /// unchanged.
        /// </summary>
        public void ResetAITalkScore()
        {
            AITalk_SG_Score = 0;
            AITalk_SC_Score = 0;
            AITalk_MaxSpeech = 0;
            AITalk_SpeechCount = 0;
        }

        /// <summary>
        /// Clears only the speech count.
        /// </summary>
        public void ResetAITalkSpeechCount()
        {
            AITalk_SpeechCount = 0;
        }

        public LLMMODEL GetLLMType()
        {
            // Parses the login response's value as text. Enum.TryParse accepts a member name or a
            // number, so "1" gives OPENAI and an undefined number such as "7" also succeeds as
            // (LLMMODEL)7. Only text that fails to parse falls back to AZURE.
            // accountLoginResponseData must already be set.
            if (Enum.TryParse(typeof(LLMMODEL), Instance.accountLoginResponseData.ModelLLM.ToString(), out object type))
            {
                return (LLMMODEL)type;
            }
            return LLMMODEL.AZURE;
        }

        public STTMODEL GetSTTType()
        {
            // Same parsing and AZURE fallback as GetLLMType, applied to the STT model value.
            if (Enum.TryParse(typeof(STTMODEL), Instance.accountLoginResponseData.ModelSTT.ToString(), out object type))
            {
                return (STTMODEL)type;
            }
            return STTMODEL.AZURE;
        }

        public TalkFeedBackLLMMODEL GetTalkFeedBackLLMType()
        {
            // Same parsing and AZURE fallback, applied to the talk-feedback model value.
            if (Enum.TryParse(typeof(TalkFeedBackLLMMODEL), Instance.accountLoginResponseData.TalkFeedbackModelLLM.ToString(), out object type))
            {
                return (TalkFeedBackLLMMODEL)type;
            }
            return TalkFeedBackLLMMODEL.AZURE;
        }

        /// <summary>
        /// OPENAI uses a fixed public chat endpoint, and AZURE builds a deployment address from
        /// ModelNameLLM. CLAUDE and any undefined value return "", so callers need to handle an
        /// empty address.
        /// </summary>
        public string GetApiNameLLM()
        {
            string api;
            switch (GetLLMType())
            {
                case LLMMODEL.OPENAI:
                    api = "https://api.openai.com/v1/chat/completions";
                    break;
                case LLMMODEL.AZURE:
                    api = "https://llm-resource.openai.example/openai/deployments/" + accountLoginResponseData.ModelNameLLM + "/chat/completions?api-version=2025-01-01-preview";
                    break;
                case LLMMODEL.CLAUDE:
                    api = "";
                    break;
                default:
                    api = "";
                    break;
            }
            return api;
        }

        public string GetLLMModel()
        {
            // Returned as stored in the login response, with no check.
            return accountLoginResponseData.ModelNameLLM;
        }

        /// <summary>
        /// Same split as GetApiNameLLM for transcription: a fixed endpoint for OPENAI, an address
        /// built from ModelNameSTT for AZURE, and "" otherwise.
        /// </summary>
        public string GetApiNameSTT()
        {
            string api;
            switch (GetSTTType())
            {
                case STTMODEL.OPENAI:
                    api = "https://api.openai.com/v1/audio/transcriptions";
                    break;
                case STTMODEL.AZURE:
                    api = "https://stt-resource.cognitiveservices.example/openai/deployments/" + accountLoginResponseData.ModelNameSTT + "/audio/transcriptions?api-version=2025-03-01-preview";
                    break;
                case STTMODEL.CLAUDE:
                    api = "";
                    break;
                default:
                    api = "";
                    break;
            }
            return api;
        }

        public string GetSTTModel()
        {
            return accountLoginResponseData.ModelNameSTT;
        }

        /// <summary>
        /// Chooses which stored key field of the login response matches the STT type. CLAUDE and
        /// undefined values return "".
        /// </summary>
        public string GetApiSTTKey()
        {
            string key;
            switch (GetSTTType())
            {
                case STTMODEL.OPENAI:
                    key = accountLoginResponseData.encryptedApiKey;
                    break;
                case STTMODEL.AZURE:
                    key = accountLoginResponseData.encryptedAzureApiKey;
                    break;
                case STTMODEL.CLAUDE:
                    key = "";
                    break;
                default:
                    key = "";
                    break;
            }
            return key;
        }

        /// <summary>
        /// Same rules as GetApiNameLLM, built from TalkFeedbackModelNameLLM.
        /// </summary>
        public string GetTalkFeedbackApiNameLLM()
        {
            string api;
            switch (GetTalkFeedBackLLMType())
            {
                case TalkFeedBackLLMMODEL.OPENAI:
                    api = "https://api.openai.com/v1/chat/completions";
                    break;
                case TalkFeedBackLLMMODEL.AZURE:
                    api = "https://llm-resource.openai.example/openai/deployments/" + accountLoginResponseData.TalkFeedbackModelNameLLM + "/chat/completions?api-version=2025-01-01-preview";
                    break;
                case TalkFeedBackLLMMODEL.CLAUDE:
                    api = "";
                    break;
                default:
                    api = "";
                    break;
            }
            return api;
        }

        public string GetTalkFeedbackLLMModel()
        {
            return accountLoginResponseData.TalkFeedbackModelNameLLM;
        }

        /// <summary>
        /// フィードバック用のプロンプトがアセットバンドルに含まれているか
        /// </summary>
        public bool IsAITalkFeedBackPrompt(int teachingMaterialsID, int contentID)
        {
            // Looks for the bundle named "org_{teaching materials}_{content}", so 12 and 45 give
            // "org_12_45". It returns true when either prompt asset is present, unloads the bundle
            // before returning, and returns false when the bundle is not available.
            string bundleName = string.Format("org_{0}_{1}", teachingMaterialsID, contentID);
            Debug.Log("start scenario : " + bundleName);
            AssetBundle assetBundle = AssetBundleManager.Instance.GetAssetBundle(bundleName);
            if (assetBundle != null)
            {
                UnityEngine.Object feedbackPrompt = assetBundle.LoadAsset("feedback_prompt");
                UnityEngine.Object translationPrompt = assetBundle.LoadAsset("translation_prompt");
                bool result = feedbackPrompt != null || translationPrompt != null;
                AssetBundleManager.Instance.UnloadAssetBundle(bundleName, true);
                return result;
            }
            return false;
        }

        private string GetAITalkFileName(int affiliationID, int teachingMaterialsID, int contentID)
        {
            // IDs 3, 12 and 45 give "3_12_45_aiTalkRecovery.txt". All the backup methods use this
            // one name format.
            return string.Format("{0}_{1}_{2}", affiliationID, teachingMaterialsID, contentID) + "_aiTalkRecovery.txt";
        }

        /// <summary>
        /// 中断データの書き込み
        /// </summary>
        public void WriteBackUpData(List<ChatGPTMessageModel> messageList, List<ScenarioData.ScenarioDetails> talkLogList, int count, int part, string title, string charaName, bool isEndCheck, string bookName, string unitName, List<WebApiManager.OrganizationLessonListResponse.ContentCharacterList> charaIdList, string aiTalkuuid)
        {
            // Creates the folder when needed and overwrites any earlier file, because append is
            // false. The file name comes from isAffiliationID, isTeachingMaterialsID and the
            // current small item's ID, not from the arguments, so reading it back needs those same
            // three values.
            string directory = GetBackUpDataDirectory();
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
            using (StreamWriter writer = new StreamWriter(directory + "/" + GetAITalkFileName(isAffiliationID, isTeachingMaterialsID, this.PlayGameInfo.smallItem.id), false))
            {
                AIRetryData data = new AIRetryData();
                data.MessageList = messageList;
                data.TalkLogList = talkLogList;
                // The phoneme list comes from GameResult rather than from an argument, so the
                // saved data matches the current play's accumulated list.
                data.ChatGPTPhonemeList = this.GameResult.chatGPTPhonemeList;
                data.Count = count;
                data.Part = part;
                data.CharaName = charaName;
                data.Title = title;
                data.isEndCheck = isEndCheck;
                data.bookName = bookName;
                data.unitName = unitName;
                data.charaInfoList = charaIdList;
                data.uuid = aiTalkuuid;
                writer.Write(JsonConvert.SerializeObject(data));
            }
        }

        /// <summary>
        /// 中断データのキャラ名の書き換え
        /// </summary>
        public void WriteBackUpCharaData(int affiliationID, int teachingMaterialsID, int contentID, string charaName)
        {
            // The saved data is read and written back using the arguments. Without readable saved
            // data there is nothing to rename.
            AIRetryData backUpData = ReadBackUpData(affiliationID, teachingMaterialsID, contentID);
            if (backUpData == null) return;
            // Every field except CharaName is copied from the saved data, then the file is
            // rewritten in full.
            string directory = GetBackUpDataDirectory();
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
            using (StreamWriter writer = new StreamWriter(directory + "/" + GetAITalkFileName(affiliationID, teachingMaterialsID, contentID), false))
            {
                AIRetryData data = new AIRetryData();
                data.MessageList = backUpData.MessageList;
                data.TalkLogList = backUpData.TalkLogList;
                data.ChatGPTPhonemeList = backUpData.ChatGPTPhonemeList;
                data.Count = backUpData.Count;
                data.Part = backUpData.Part;
                data.CharaName = charaName;
                data.Title = backUpData.Title;
                data.isEndCheck = backUpData.isEndCheck;
                data.bookName = backUpData.bookName;
                data.unitName = backUpData.unitName;
                data.charaInfoList = backUpData.charaInfoList;
                data.uuid = backUpData.uuid;
                writer.Write(JsonConvert.SerializeObject(data));
            }
        }

        private string GetBackUpDataDirectory()
        {
            // Backups go in a recovery folder named after UserCode, so each user code has its own
            // files. An empty UserCode puts files directly in the recovery folder.
            return FileUtil.GetTemporaryCachePath() + "/recovery/" + UserCode;
        }

        public bool IsReadBackUpData(int affiliationID, int teachingMaterialsID, int contentID)
        {
            // If the "aff_tm_content" marker written after a failed delete matches these IDs, the
            // method reports false even when the file still exists.
            if (PlayerPrefs.GetString("Omotenashi2_InterruptionData") == string.Format("{0}_{1}_{2}", affiliationID, teachingMaterialsID, contentID))
            {
                return false;
            }
            return File.Exists(GetBackUpDataDirectory() + "/" + GetAITalkFileName(affiliationID, teachingMaterialsID, contentID));
        }

        /// <summary>
        /// Returns an empty array when the folder does not exist, otherwise full file paths that
        /// TargetReadBackUpData accepts unchanged.
        /// </summary>
        public string[] GetBackUpDataFils()
        {
            string path = GetBackUpDataDirectory() + "/";
            Debug.LogWarning("パス：" + path);
            if (!Directory.Exists(path))
            {
                return new string[0];
            }
            return Directory.GetFiles(path);
        }

        /// <summary>
        /// Clears IsShowNotification first. File.Delete does not throw for a missing file, so an
        /// absent backup is not an error. If deletion throws, the IDs are recorded as the
        /// interruption marker and deletion is tried again outside the try block, so a second
        /// failure reaches the caller.
        /// </summary>
        public void DeleteBackUpData(int affiliationID, int teachingMaterialsID, int contentID)
        {
            IsShowNotification = false;
            string path = GetBackUpDataDirectory() + "/" + GetAITalkFileName(affiliationID, teachingMaterialsID, contentID);
            try
            {
                Debug.Log("中断データファイルの削除");
                File.Delete(path);
            }
            catch (Exception e)
            {
                Debug.Log("中断データファイルの削除に失敗しました: " + path);
                Debug.Log("Error: " + e.Message);
                // Recorded before the retry, so even if the retry fails, IsReadBackUpData treats
                // this backup as gone.
                PlayerPrefs.SetString("Omotenashi2_InterruptionData", string.Format("{0}_{1}_{2}", affiliationID, teachingMaterialsID, contentID));
                File.Delete(path);
            }
        }

        /// <summary>
        /// Deletes every file in the current user's folder without catching errors, and leaves any
        /// interruption marker in place.
        /// </summary>
        public void AllDeleteBackUpData()
        {
            IsShowNotification = false;
            foreach (string file in GetBackUpDataFils())
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// Reads the backup named from the given IDs. It returns null when the file is missing or
        /// unreadable.
        /// </summary>
        public AIRetryData ReadBackUpData(int affiliationID, int teachingMaterialsID, int contentID)
        {
            string path = GetBackUpDataDirectory() + "/" + GetAITalkFileName(affiliationID, teachingMaterialsID, contentID);
            return ReadData(path);
        }

        public AIRetryData TargetReadBackUpData(string fileName)
        {
            return ReadData(fileName);
        }

        /// <summary>
        /// Reads the file line by line and joins the lines without separators before deserializing.
        /// Any exception is logged and null is returned instead.
        /// </summary>
        private AIRetryData ReadData(string fileName)
        {
            AIRetryData data = null;
            try
            {
                string json = "";
                using (StreamReader reader = new StreamReader(fileName))
                {
                    while (!reader.EndOfStream)
                    {
                        json += reader.ReadLine();
                    }
                    data = JsonConvert.DeserializeObject<AIRetryData>(json);
                }
            }
            catch (Exception e)
            {
                Debug.Log("Error:" + e.Message);
            }
            return data;
        }

        /// <summary>
        /// AIトークの中断データ
        /// </summary>
        public class AIRetryData
        {
            /// <summary>
            /// The public field names become the JSON keys, so renaming one means existing backups
            /// no longer restore that field.
            /// </summary>
            public List<ChatGPTMessageModel> MessageList;
            public List<ScenarioData.ScenarioDetails> TalkLogList;
            public List<object[]> ChatGPTPhonemeList;
            public int Count;
            public int Part;
            public bool isEndCheck;
            public List<WebApiManager.OrganizationLessonListResponse.ContentCharacterList> charaInfoList;
            public string Title = "";
            public string CharaName = "";
            public string bookName = "";
            public string unitName = "";
            public string uuid = "";
        }

        #region ソート
        /// <summary>
        /// ソートタイプ
        /// </summary>
        public enum SortType
        {
            /// <summary>
            /// 初期値(ソートなし)
            /// </summary>
            DEFAULT = 0,
            /// <summary>
            /// レアリティ 昇順
            /// </summary>
            RARITY_ASC,
            /// <summary>
            /// レアリティ 降順
            /// </summary>
            RARITY_DESC,

            /// <summary>
            /// キャラゲット数 昇順
            /// </summary>
            POSSESSION_ASC,
            /// <summary>
            /// キャラゲット数 降順
            /// </summary>
            POSSESSION_DESC
        }

        #endregion
    }
}
