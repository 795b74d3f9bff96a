/*
 * Runs one spoken English conversation lesson: a tutor character talks with the player through
 * speech-to-text, a chat model and text-to-speech. Start loads the lesson's prompt bundle, builds
 * the speech and chat connections, and parses a built-in command script. It then starts
 * ExecuteCommand, which walks a command list that keeps growing while it runs. Each AI reply
 * appends Char, Voice and Char commands. Each finished voice appends Record, Char and Send, or the
 * ending sequence, so the conversation loops through list growth. Async methods hand control back
 * to the coroutine through shared fields: sendEndFlag, waitFlag, voicePlaying and textResult.
 * CommandEnd scores the session, posts it and loads the result scene.
 */
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using Project.Common;
using Project.Quest;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;

namespace Project.Common
{
    /// <summary>
    /// 自由英会話 メイン制御クラス
    /// </summary>
    public class EnvisionAITalkMainController : MonoBehaviour
    {
	// ==============================
	// public
	// ==============================
	public enum Status
	{
	    Ready,
	    Play,
	    Recording,
	    Stop,
	    Speak,
	    End,
	}

	/// <summary>
	/// Chooses the texture lookup CreateTextureObject uses: BackGround reads a background file by
	/// name, Image reads a scenario image using m_scenarioName and m_scenarioType.
	/// </summary>
	private enum TextureObjectType
	{
	    BackGround,
	    Image,
	}

	// ==============================
	// SerializeField
	// ==============================
	[SerializeField] protected GameObject m_mainPrefab;
	/// <summary>
	/// CommandBackGround always paints this sprite's texture over whatever texture the file lookup
	/// returned, so this field decides what the background shows.
	/// </summary>
	[SerializeField] protected Sprite m_backGround;

	// ==============================
	// Member
	// ==============================
	protected GameObject m_mainObj;//Prefabから動的にシーンに作られるGameObject（自由英会話シナリオ）

	/// <summary>
	/// Holds the parsed commands. ExecuteCommand walks ScenarioList by index while the add*Details
	/// methods append to it, so this list is the queue that keeps the conversation running.
	/// </summary>
	private ScenarioData m_scenarioData = new ScenarioData();
	[SerializeField] protected ToolSystem.Gfx.TexUVFilePack m_titleTexUVFilePack;
	[SerializeField] private ToolSystem.Gfx.TexUVFilePack m_logTexUVFilePack;
	private ScenarioData.ScenarioDetails m_scenarioDetails = new ScenarioData.ScenarioDetails();
	private List< ScenarioData.ScenarioDetails> m_choiceList= new List<ScenarioData.ScenarioDetails>();
	private List<ScenarioData.ScenarioDetails> m_notHiddenChoiceList = new List<ScenarioData.ScenarioDetails>();
	/// <summary>
	/// The conversation log in display order. AddLog writes each entry here and into PlayData's
	/// list. Backups save it and recovery refills it. CommandSend also edits earlier entries by
	/// index to attach translations.
	/// </summary>
	private List<ScenarioData.ScenarioDetails> m_talkLogList = new List<ScenarioData.ScenarioDetails>();
	private List<ScenarioData.ScenarioDetails> m_randomList = new List<ScenarioData.ScenarioDetails>();

	private IEnumerator m_scenarioCoroutine;
	private ScenarioData.ScenarioDetails m_juliusChoice;
	private Dictionary<string, string> m_playersVoiceDictionary = new Dictionary<string, string>();

	private RetireRequest m_retire = new RetireRequest();
	protected string m_defaultChoice;
	private StudyEnd studyEnd;

	protected Status m_scenarioStatus = Status.Ready;
	protected Status m_beforeStatus = Status.Ready;
	protected bool isStatusChange;
	private Status m_bkStatus = Status.Ready;

	private int m_juliusIndex;
	protected int m_failedCount;
	protected bool isSkip;
	protected bool m_voicePlayEndFlg;
	protected float m_voicePlayTime;
	protected float m_deltaTime;
	protected float m_volumeCnt;
	private const float RATIO = 0.5f;

	private string m_scenarioName;
	private GameObject m_juliusDebugObject;
	[HideInInspector] protected GameObject m_charImageObjects;
	protected EnvisionAITalkButtonController m_micEventCtrl;
	protected TextControl m_textControl;
	protected ChoiceControl m_choiceControl;
	protected const string FAILED_MOTION = "F06M09";
	/// <summary>
	/// Passed to the scenario image texture lookup in CreateTextureObject.
	/// </summary>
	public DataManager.ScenarioType m_scenarioType;
	/// <summary>
	/// The player's record for the current turn. CommandRecord creates it with part 2 and
	/// CommandSend fills in the text, translation and score. AddSentenceAdvice adds advice entries,
	/// then the record is handed to PlayData.
	/// </summary>
	private ChatGPTPhonemeInfo phonemeInfo;
	protected bool isPhonemeSend;
	private bool isNotSpeak;
	private EventSystem m_eventSystem;

	//ステータス回収用
	protected List<ChatGPTPhonemeInfo> m_phonemeDataList = new List<ChatGPTPhonemeInfo>();
	protected string isOrgAnswerText = "";

	/// <summary>
	/// JSON for the built-in script, left without its closing part; Start appends the ScenarioList
	/// and the closing brace before JsonDataToScenarioData parses it. Config lists the backgrounds,
	/// effects and named positions that command handlers look up by name, for example position
	/// "Center" at (0, -150).
	/// </summary>
	private string aiScenario = "{\"Ver\":1,\"SVer\":1,\"Name\":\"101060109\",\"IPA\":\"0\",\"Player\":\"EmmyTeacher\",\"Config\":" +
		    "{\"BackGrounds\":[{\"Name\":" +
		    "\"back\",\"FileName\":\"0044\"}],\"Characters\":[\"Lindsey\",\"Ralph\",\"EmmyTeacher\",\"Alicia\",\"Daniel\",\"Ted\",\"AliciaUniform\",\"LindseyCasual\"],\"Particles\":[\"par1\",\"par2\",\"par3\"],\"Effects\":[\"GoLeft\",\"GoRight\",\"None\",\"Fade\"],\"Positions\":[{\"Name\":\"BackGround\",\"CenterX\":0,\"CenterY\":0,\"ScaleX\":1,\"ScaleY\":1,\"Depth\":0},{\"Name\":\"Center\",\"CenterX\":0,\"CenterY\":-150,\"ScaleX\":1,\"ScaleY\":1,\"Depth\":0},{\"Name\":\"Left\",\"CenterX\":-150,\"CenterY\":-150,\"ScaleX\":1,\"ScaleY\":1,\"Depth\":0},{\"Name\":\"Right\",\"CenterX\":150,\"CenterY\":-150,\"ScaleX\":1,\"ScaleY\":1,\"Depth\":0},{\"Name\":\"LeftFront\",\"CenterX\":-150,\"CenterY\":-150,\"ScaleX\":1,\"ScaleY\":1,\"Depth\":1},{\"Name\":\"RightFront\",\"CenterX\":150,\"CenterY\":-150,\"ScaleX\":1,\"ScaleY\":1,\"Depth\":1}],\"Sounds\":[{\"Name\":\"bgm1\",\"FileName\":\"bgm1.wav\"},{\"Name\":\"bgm2\",\"FileName\":\"bgm2.wav\"}],\"Images\":[]},";
	/// <summary>
	/// Running order number stamped on each phoneme record. It rises once for each player turn and
	/// once for each AI reply, so the two kinds of entry interleave. After recovery with 4 saved
	/// records it resumes at 4.
	/// </summary>
	public int speechOrderCount = 1;
	/// <summary>
	/// Holds the transcription prompt (at most one entry, from Start). It is sent with every
	/// speech-to-text request, and CommandSend uses it to spot a result that only repeats the
	/// prompt.
	/// </summary>
	private List<string> _translationPrompt = new List<string>();
	/// <summary>
	/// Fallback utterances. One is picked at random when the speech-to-text result equals the
	/// transcription prompt.
	/// </summary>
	private List<string> _userSpeech = new List<string>();

	/// <summary>
	/// Set true when a Wait command starts and cleared by CommandWait after four seconds;
	/// ExecuteCommand blocks until it is false.
	/// </summary>
	private bool waitFlag = true;
	public bool isMicOn { get; set; }
	public bool isRestartPushToTalk = false;

	private int isOrgSpeakCnt = 0;
	/// <summary>
	/// Bundle named after the teaching-material and content IDs; Start reads the prompt,
	/// feedback_prompt and translation_prompt.json assets from it.
	/// </summary>
	private AssetBundle m_scenarioAssetBundle = null;

	private WhisperConnection whisperConnection;

	private ChatGPTConnection chatGPTConnection;

	/// <summary>
	/// True from the start of playback until waitVoiceEnd's timed delay ends; CommandVoiceText and
	/// CommandRepeatVoiceText poll it every frame.
	/// </summary>
	public bool voicePlaying = false;

	/// <summary>
	/// True only when feedback_prompt exists and parses with both a system and a user prompt. It
	/// gates scoring, the translations added to the log, and the medal calculation in CommandEnd.
	/// </summary>
	private bool isFeedback;
	/// <summary>
	/// True when translation_prompt.json parses with a non-empty user prompt. It gates the extra
	/// translation request CommandSend makes for a reply flagged isCheck.
	/// </summary>
	private bool isFeedbackJp;

	/// <summary>
	/// Used by EvaluationValid, which shows the first sprite of m_evalSpriteList through this image
	/// and restarts the animator's object.
	/// </summary>
	[SerializeField] private Image m_evalOncemoreImage;
	[SerializeField] private Animator m_evalOncemoreAnimator;
	[SerializeField] private List<Sprite> m_evalSpriteList;

	/// <summary>
	/// Parsed from the NG-word asset in Start; stays null when that asset is missing.
	/// </summary>
	private ForbiddenWord m_forbiddenWord;
	/// <summary>
	/// Set when backup data was restored. ChatGPTFirstConnection then replays the last logged line
	/// instead of making a request, and ChatGPTResultView does not log that line a second time.
	/// </summary>
	private bool _isRecovery;
	/// <summary>
	/// Set when a required API name or key is missing; ExecuteCommand then shows a network error
	/// and returns to the boot scene without running any command.
	/// </summary>
	private bool _isTargetApiError;
	/// <summary>
	/// Index offset used when CommandSend attaches a translation to an earlier log line. Each
	/// NG-word turn lowers it by 2, and a translated turn resets it to 0.
	/// </summary>
	private short m_ngwordContinuousNumber;
	/// <summary>
	/// End flag restored from backup. When true, the next finished voice playback ends the lesson
	/// even if the restored reply is not flagged isCheck.
	/// </summary>
	private bool isEndCheck;
	/// <summary>
	/// Record for the latest AI reply, with part 1. It is created when the reply arrives and gets
	/// its translation on the next player turn. The next successful CommandSend hands it to
	/// PlayData, or it is handed over at once when the reply is flagged isCheck.
	/// </summary>
	private ChatGPTPhonemeInfo chatGPTAIPhonemeInfo;
	/// <summary>
	/// Raised before the Send and ChatGPTInit commands run and lowered by the async methods when
	/// they finish; ExecuteCommand waits for it to go false.
	/// </summary>
	private bool sendEndFlag;
	/// <summary>
	/// True while a send and the AI reply are in progress. It is cleared after the reply's voice
	/// finishes or when a turn is retried, and GetCharTurnFlag exposes it.
	/// </summary>
	private bool isCharTurn;
	private AudioSource m_audioSource;
	/// <summary>
	/// Recognizer result of the last recording; CommandSend reads the audio file path and the
	/// base64 audio from it.
	/// </summary>
	private JuliusResult juliusResult;
	private bool isRecording;
	/// <summary>
	/// The latest AI reply. ChatGPTResultView, both voice commands and CommandVoiceText's end check
	/// read it, so it must be set before those commands run.
	/// </summary>
	private ChatGPTConnection.ChatGPTReturnResponseModel textResult;
	/// <summary>
	/// Set when a turn must be recorded again. CommandRecord passes it to ChangeMicStatus once and
	/// then clears it.
	/// </summary>
	private bool _isReset;

        /// <summary>
        /// Runs once when the scene starts. It resets this session's scores and logs, loads and
        /// parses the lesson prompts, and checks that the required API settings exist. It then
        /// builds the connections, starts the command coroutine and finally applies any backup for
        /// an interrupted session.
        /// </summary>
        private void Start()
	{
	    Debug.LogWarning("自由英会話 コンテンツを開始します。");
	    Debug.LogWarning("VoiceText Use : " + PlayData.Instance.isIAP);
	    // デバッグビルドの場合
	    if (PlayData.Instance.isDebugBuild)
	    {
		// Debug builds only: places diagnostic buttons at fixed screen offsets and resets the
		// debug exception state.
		PlayData.Instance.DebugAzureTTSLogButton(new Vector2(150, -50));
		PlayData.Instance.DebugVoiceLogButton(new Vector2(50, -150), new UnityEngine.Vector2(0, -310));
		PlayData.Instance.DebugVoiceCacheLogButton(new Vector2(50, -250));
		PlayData.Instance.DebugLLMModelAndSTTButton(new Vector2(50, -350));
		PlayData.Instance.DebugTryButton(new Vector2(150, -250));
		PlayData.Instance.DebugFeedbackButton(new Vector2(150, -350));
		PlayData.Instance.DebugFeedbackResponse(new Vector2(250, -350));

		PlayData.Instance.DebugFeedbackRaiseException(new Vector2(150, -150));
		PlayData.Instance.raiseExceptionCurrentState = 0;
	    }

	    // Closes the JSON object that the field initializer leaves open, appending the command
	    // list the lesson runs: open the chat, show the tutor, then show the first reply.
	    aiScenario +=  "\"ScenarioList\":[\"Start;\",\"BackGround;back;BackGround\",\"ChatGPTInit;\",\"Char;EmmyTeacher;F01W01;In;Fade;Center;1\",\"ChatGPTResultView\"]}";

	    // Cached so StopJulius can turn input off while the recognizer stops.
	    m_eventSystem = GameObject.FindObjectOfType<EventSystem>();
	    // Only one touch at a time, so a second finger cannot press two talk controls together.
	    Input.multiTouchEnabled = false;

	    //前回プレイ記録を破棄
	    PlayData.Instance.GameResultClear();
	    //自由英会話の得点を初期化
	    PlayData.Instance.ResetAITalkScore();
	    //回数を初期化
	    PlayData.Instance.ResetAITalkSpeechCount();
	    // Cleared here; it is set again from the prompt's speech_size once that parses.
	    PlayData.Instance.AITalk_SpeechSize = 0;

	    // 音声キャッシュパスのクリア
	    JuliusResult.GetInstance().ClearWaveFile();

	    // 発話内容のクリア
	    JuliusResult.GetInstance().ClearConvertWaveToBase64();

	    // A fresh end-of-game request for this session.
	    PlayData.Instance.AiTalkGameEndApiRequest = new WebApiManager.AiTalkGameEndApiRequest();
	    // Live2DModelの初期化
	    ModelManager.Init();

	    // ログの初期化
	    PlayData.Instance.m_talkLogList.Clear();
	    studyEnd = new StudyEnd();

	    // Releases a bundle this component already holds before loading the one for the current
	    // lesson.
	    if(m_scenarioAssetBundle != null)
	    {
		AssetBundleManager.Instance.UnloadAssetBundle("prompt", true);
		m_scenarioAssetBundle = null;
	    }
	    // Example: teaching-material ID 12 and content ID 3 give the bundle name "org_12_3".
	    string worksheetBasename = "org_" + PlayData.Instance.isTeachingMaterialsID.ToString() + "_" + PlayData.Instance.isContentID.ToString();
	    Debug.Log("start scenario : " + worksheetBasename);
	    m_scenarioAssetBundle = AssetBundleManager.Instance.GetAssetBundle(worksheetBasename);
	    
	    TextAsset promptTA = m_scenarioAssetBundle.LoadAsset<TextAsset>("prompt");
	    string prompt = "";
	    Dictionary<int, int> logit_bias = new Dictionary<int, int>();
	    // When the prompt asset is missing, prompt stays empty and only a warning is logged, so
	    // the parse below works on an empty string.
	    if (promptTA != null)
	    {
		prompt = promptTA.text;
		Debug.Log(prompt);
	    }
	    else
	    {
		Debug.LogWarning("データの読み込みに失敗しました。");
	    }

	    string jsonPrompt = "";

	    //1行づつ読み取り
	    StringReader reader = new StringReader(prompt);
	    // The prompt text is split into plain JSON and a logit_bias block. The block's lines are
	    // read into a dictionary and kept out of the JSON, because JsonUtility cannot fill a
	    // Dictionary field.
	    bool isLogitBias = false;
	    while (reader.Peek() != -1) // 読み取り可能な文字が無くなるまで繰り返す
	    {
		string line = reader.ReadLine(); // 1行ずつ読み込みを行う

		// Commas are removed from the max_count line, for example "max_count": "1,000", becomes
		// "max_count": "1000". The value can then pass int.Parse when the connection is built.
		if (line.Contains("\"max_count\""))
		{
		    line = line.Replace(",", "");
		}

		// The line that opens logit_bias is never added to the JSON. If the same line also holds
		// "}", the block is treated as closed at once and no entries are read.
		if (line.Contains("\"logit_bias\""))
		{
		    if (line.Contains("}"))
		    {
			isLogitBias = false;
		    }
		    else
		    {
			isLogitBias = true;
		    }
		}else if (isLogitBias)
		{
		    if (line.Contains("}"))
		    {
			isLogitBias = false;
		    }
		    else
		    {
			// Each bias line gives its first two integers of up to six digits: "50256": -100,
			// yields token 50256 with bias -100.
			MatchCollection mc = Regex.Matches(line, @"-?[0-9]{1,6}");

			// A line with fewer than two numbers makes mc[1] throw. A repeated token ID throws
			// from Dictionary.Add.
			logit_bias.Add(int.Parse(mc[0].Value), int.Parse(mc[1].Value));
		    }
		    continue;
		}
		else
		{
		    // Lines outside the bias block are joined back with CRLF so JsonUtility sees ordinary
		    // JSON.
		    jsonPrompt += line + "\r\n";
		}
	    }

	    // JsonUtility skips Dictionary fields, so the parsed bias table is attached after parsing.
	    LoadData loadData = JsonUtility.FromJson<LoadData>(jsonPrompt);
	    loadData.logit_bias = logit_bias;

	    Debug.Log("first.prompt : " + loadData.first.prompt);
	    Debug.Log("second.prompt : " + loadData.second.prompt);
	    Debug.Log("last_question : " + loadData.first.last_question);
	    Debug.Log("max_count : " + loadData.second.max_count);
	    Debug.Log("temperature : " + loadData.temperature);
	    Debug.Log("model : " + loadData.model);
	    Debug.Log("speech_size : " + loadData.speech_size);
	    // speech_size keeps its default of -1 when the prompt has no such key.
	    PlayData.Instance.AITalk_SpeechSize = loadData.speech_size;

	    //フィードバックの準備
	    string jsonFeedbackPrompt = "";
	    // Loaded as a plain Object so that a missing asset and an asset of the wrong type can be
	    // told apart; both turn feedback off.
	    UnityEngine.Object feedbackPromptObj = m_scenarioAssetBundle.LoadAsset("feedback_prompt");
	    if (feedbackPromptObj == null)
	    {
		Debug.Log("FBデータがありません");
		isFeedback = false;
	    }
	    else
	    {
		TextAsset feedbackPromptTA = feedbackPromptObj as TextAsset;
		if (feedbackPromptTA != null)
		{
		    jsonFeedbackPrompt = feedbackPromptTA.text;
		    isFeedback = true;
		    Debug.Log(jsonFeedbackPrompt);
		}
		else
		{
		    Debug.LogWarning("FBデータの読み込みに失敗しました。");
		    isFeedback = false;
		}
	    }

	    FeedbackPrompt loadDataFeedback = JsonUtility.FromJson<FeedbackPrompt>(jsonFeedbackPrompt);
	    if (loadDataFeedback != null)
	    {
		// Feedback needs both prompts. A file with only a user prompt still turns it off.
		isFeedback = !string.IsNullOrEmpty(loadDataFeedback.system_prompt) && !string.IsNullOrEmpty(loadDataFeedback.user_prompt);
		Debug.Log("FBtemperature前:" + loadDataFeedback.temperature.ToString());
		// The field default of -1 marks a missing temperature key. It becomes 1, so a file without
		// that key runs at temperature 1.
		if (loadDataFeedback.temperature == -1)
		{
		    Debug.Log("入っていないので書き換え");
		    loadDataFeedback.temperature = 1;
		}
		Debug.Log("FBtemperature:" + loadDataFeedback.temperature.ToString());
		Debug.Log("FBsystem_prompt : " + loadDataFeedback.system_prompt);
		Debug.Log("FBuser_prompt   : " + loadDataFeedback.user_prompt);
	    }


	    //日本語のプロンプトを開く
	    string jsonFeedbackPromptJp = "";
	    // This asset is looked up with its extension in the name, unlike "prompt" and
	    // "feedback_prompt".
	    UnityEngine.Object feedbackPromptJpObj = m_scenarioAssetBundle.LoadAsset("translation_prompt.json");
	    if (feedbackPromptJpObj == null)
	    {
		Debug.Log("FBJPデータがありません");
		isFeedbackJp = false;
	    }
	    else
	    {
		TextAsset feedbackPromptJpTA = feedbackPromptJpObj as TextAsset;
		if (feedbackPromptJpTA != null)
		{
		    jsonFeedbackPromptJp = feedbackPromptJpTA.text;
		    Debug.Log("日本語プロンプト:" + jsonFeedbackPromptJp);
		}
		else
		{
		    Debug.LogWarning("FBJPデータの読み込みに失敗しました。");
		    isFeedbackJp = false;
		}
	    }
	    
	    FeedbackPrompt loadDataFeedbackJp = JsonUtility.FromJson<FeedbackPrompt>(jsonFeedbackPromptJp);
	    if(loadDataFeedbackJp != null)
	    {
		Debug.Log("FBtemperature前:" + loadDataFeedbackJp.temperature.ToString());
		if (loadDataFeedbackJp.temperature == -1)
		{
		    Debug.Log("入っていないので書き換え");
		    loadDataFeedbackJp.temperature = 1;
		}
		// The translation step needs only a user prompt; its temperature gets the same -1 to 1
		// default as the feedback prompt.
		isFeedbackJp = !string.IsNullOrEmpty(loadDataFeedbackJp.user_prompt);
		Debug.Log("FBuser_prompt   : " + loadDataFeedbackJp.user_prompt);
		Debug.Log("FBtemperature:" + loadDataFeedbackJp.temperature.ToString());
	    }
	    // Shared with other screens through PlayData so they know whether this session is scored
	    // with feedback.
	    PlayData.Instance.IsTalkFeedBack = isFeedback;

	    //汚い英語を書き起こす部分がしたある場合
	    TextAsset jsonTranscriptionPrompt = DataManager.Instance.GetTranscriptionPrompt();
	    // An optional transcription prompt. Its text goes with every speech-to-text request, and
	    // its user_speech list replaces results that only repeat that prompt.
	    if (jsonTranscriptionPrompt == null)
	    {
		Debug.Log("英語で返すプロンプトがありません");
	    }
	    else
	    {
		Debug.Log(jsonTranscriptionPrompt);
		TranscriptionPrompt jsonTransPrompt = JsonUtility.FromJson<TranscriptionPrompt>(jsonTranscriptionPrompt.text);
		if (!string.IsNullOrEmpty(jsonTransPrompt.prompt))
		{
		    _translationPrompt.Add(jsonTransPrompt.prompt);
		    Debug.Log("英語で返す設定を追加");
		}

		if (jsonTransPrompt.user_speech != null)
		{
		    _userSpeech = jsonTransPrompt.user_speech;
		    Debug.Log(jsonTransPrompt.user_speech.Count);
		}
	    }
	    
	    //指定したものがなかったらエラー表示
	    if(string.IsNullOrEmpty(PlayData.Instance.GetApiNameLLM()) || string.IsNullOrEmpty(PlayData.Instance.GetApiNameSTT()) || (isFeedback && string.IsNullOrEmpty(PlayData.Instance.GetTalkFeedbackApiNameLLM())) || DataManager.Instance.GetChatGPTAESKey()==null)
	    {
		Debug.Log("指定したものがありません");
		// Reached when the chat model name, the speech-to-text name or the AES key is missing, or
		// when feedback is on without a feedback model. No connection is created; the coroutine
		// only shows the error.
		_isTargetApiError = true;
		StartCommandCoroutine(); // シナリオ実行

		return;
	    }


	    Debug.Log("APIに接続");
	    whisperConnection = new WhisperConnection();

	    Debug.Log("AssetBundleの情報を反映");
	    // max_count goes through int.Parse, so a value that is not an integer throws here. The
	    // feedback and translation prompt objects can be null when their assets are absent.
	    chatGPTConnection = new ChatGPTConnection(loadData.first.prompt, loadData.second.prompt, loadData.first.last_question, loadData.logit_bias, int.Parse(loadData.second.max_count), loadData.temperature, loadData.model, loadDataFeedback, loadDataFeedbackJp);

	    {
		// データを元にシナリオデータを作成
		JsonDataToScenarioData(aiScenario);

		// ジュリアスの初期化
		JuliusManager.Instance.Initialize();
		// Both recognizer settings follow the automatic voice-detection switch, the same flag
		// CommandRecord uses to pick automatic or push-to-talk recording.
		JuliusManager.Instance.ChangeTailmargin(PlayData.Instance.isVoiceRecognitionSwitchingEnabled);
		JuliusManager.Instance.ChangeRejectLongAI(PlayData.Instance.isVoiceRecognitionSwitchingEnabled);

		TextAsset textAsset = DataManager.Instance.GetNGWord();
		// Left null when no NG-word asset exists.
		m_forbiddenWord = textAsset != null ? JsonConvert.DeserializeObject<ForbiddenWord>(textAsset.ToString()) : null;

		// The coroutine runs until its first yield, which is the half-second wait in CommandStart.
		// Backup data below is therefore applied before the ChatGPTInit command reads _isRecovery.
		StartCommandCoroutine(); // シナリオ実行
	    }
	    Debug.Log("復帰データ読み取り開始");
	    // The backup is keyed by affiliation, teaching material and small-item ID, the same keys
	    // CommandEnd uses to delete it.
	    PlayData.AIRetryData data = PlayData.Instance.ReadBackUpData(PlayData.Instance.isAffiliationID, PlayData.Instance.isTeachingMaterialsID, PlayData.Instance.PlayGameInfo.smallItem.id);
	    if(data != null)
	    {
		if(data.MessageList != null && data.TalkLogList != null)
		{
		    Debug.Log("復帰データ反映");
		    //ChatGPTの履歴情報更新
		    chatGPTConnection.GetMessageList = data.MessageList;
		    // Restores the chat history and its counter, so the next request continues the saved
		    // conversation.
		    chatGPTConnection.Count = data.Count;

		    //モーダルに反映
		    m_talkLogList.AddRange(data.TalkLogList);
		    isEndCheck = data.isEndCheck;

		    // Rebuilds the running totals from the saved log. Player lines add one speech and
		    // their saved scores, each counted up to 5 as in a live turn. AI lines are renamed to
		    // the character chosen now, so the log shows the current tutor.
		    foreach(ScenarioData.ScenarioDetails talk in m_talkLogList)
		    {
			if("Player".Equals(talk.Name)) {
			    PlayData.Instance.AITalk_SpeechCount++;
			    // Example: a saved player line with grammar 7 and content 3 adds one speech, 5 to
			    // the grammar total and 3 to the content total.
			    PlayData.Instance.AITalk_SG_Score += (talk.grammarScore > 5 ? 5 : talk.grammarScore);
			    PlayData.Instance.AITalk_SC_Score += (talk.contentScore > 5 ? 5 : talk.contentScore);
			}else if(!"Feedback".Equals(talk.Name)){
			    talk.Name = SetPlayCharName(PlayData.Instance.m_playCharacterID);
			}
		    }

		    //結果用ログ情報
		    PlayData.Instance.m_talkLogList.AddRange(m_talkLogList);
		    
		    //アセスメントデータの引き渡し
		    PlayData.Instance.GameResult.chatGPTPhonemeList.AddRange(data.ChatGPTPhonemeList);
		    // Resumes numbering after the saved phoneme records: with 6 saved records, the next
		    // record gets 6.
		    speechOrderCount = data.ChatGPTPhonemeList.Count;
		    // A backup taken in part 1 switches the connection to its second prompt before the
		    // conversation continues.
		    if(data.Part == 1)
		    {
			chatGPTConnection.setSecondPrompt();
		    }

		    _isRecovery = true;
		}

		// The session ID is restored even when the saved message or log lists are missing.
		if (!string.IsNullOrEmpty(data.uuid))
		{
		    PlayData.Instance.uuID = data.uuid;
		    Debug.Log("復帰uuid:" + PlayData.Instance.uuID);
		}
	    }
	}

	/// <summary>
	/// Converts the script JSON into m_scenarioData. Each ScenarioList entry is a
	/// semicolon-separated row: field 0 picks the command, and a per-command extractor copies the
	/// remaining fields by position. It stops at the first row that fails to build and sends the
	/// player home from the error popup.
	/// </summary>
	protected void JsonDataToScenarioData(string jsonScenario)
	{
	    // シナリオデータを作成
	    ScenarioDataForJson sc = JsonUtility.FromJson<ScenarioDataForJson>(jsonScenario);
	    m_scenarioData = new ScenarioData();
	    m_scenarioData.Version = sc.Ver;
	    m_scenarioData.ScenarioVersion = sc.SVer;
	    m_scenarioData.Name = sc.Name;
	    // IPA is on only when the field is exactly "1".
	    m_scenarioData.IPA = sc.IPA.Equals("1");
	    m_scenarioData.Player = sc.Player;
	    m_scenarioData.Config = sc.Config;
	    bool isBuildSucceed = true;
	    // One-based row number, used only in the debug build's error message.
	    int errLine = 1;
	    foreach (string str in sc.ScenarioList)
	    {
		ScenarioData.ScenarioDetails scenarioDetail = new ScenarioData.ScenarioDetails();
		// CSVの（,）区切りをリストに格納
		string[] rowInfo = str.Split(';');
		// データをセット
		scenarioDetail.Command = rowInfo[0];

		// The command is matched in upper case. Commands with no extractor keep only their
		// Command, and a row with too few fields throws IndexOutOfRange in its extractor.
		switch (scenarioDetail.Command.ToUpper())
		{
		    case "BACKGROUND":
			isBuildSucceed = ExtractBackgroundInfo(ref scenarioDetail, in rowInfo);
			break;
		    case "IMAGE":
			isBuildSucceed = ExtractImageInfo(ref scenarioDetail, in rowInfo);
			break;
		    case "INTRO":
			isBuildSucceed = ExtractIntroInfo(ref scenarioDetail, in rowInfo);
			break;
		    case "CHAR":
			isBuildSucceed = ExtractCharaInfo(ref scenarioDetail, in rowInfo);
			break;
		    case "SENTENCE":
			isBuildSucceed = ExtractSentenceInfo(ref scenarioDetail, in rowInfo);
			break;
		    case "RANDOMSENTENCE":
			isBuildSucceed = ExtractRondomSentenceInfo(ref scenarioDetail, in rowInfo);
			break;
		    case "LABEL":
			isBuildSucceed = ExtractLabelInfo(ref scenarioDetail, in rowInfo);
			break;
		    case "SWITCH":
			isBuildSucceed = ExtractSwitchInfo(ref scenarioDetail, in rowInfo);
			break;
		    case "GOTO":
			isBuildSucceed = ExtractGoToInfo(ref scenarioDetail, in rowInfo);
			break;
		    case "EFFECT":
			isBuildSucceed = ExtractEffectInfo(ref scenarioDetail, in rowInfo);
			break;
		    case "HELP":
			isBuildSucceed = ExtractHelpInfo(ref scenarioDetail, in rowInfo);
			break;
		    case "HELPSENTENCE":
			isBuildSucceed = ExtractHelpSentenceInfo(ref scenarioDetail, in rowInfo);
			break;
		    case "START":
		    case "END":
		    case "SPEAK":
		    case "RECORD":
		    case "NEXT":
		    case "SEND":
		    case "VOICE":
		    case "WAIT":
			break;
		    case "ChatGPTInit":
			break;
                    case "ChatGPTResultView":
                    break;
		}

		// Debug builds name the failing row and command; release builds show a generic load error.
		// Either way the popup's button goes to the home scene.
		if (!isBuildSucceed)
		{
		    string message = "";
		    if (PlayData.Instance.isDebugBuild)
		    {
			message = errLine.ToString() + "行目の " + scenarioDetail.Command + " に不備があります。";
		    }
		    else
		    {
			message = "シナリオデータの読込に失敗しました。";
		    }
		    PopupManager.ShowErrorPopup(message, () => { SceneChanger.LoadScene(SceneChanger.Scene.Home, SceneChanger.TransType.Loading); });
		    break;
		}

		// パースしたデータを保存
		m_scenarioData.ScenarioList.Add(scenarioDetail);
		errLine++;
	    }

	    // An empty script also returns to home, since ExecuteCommand would otherwise have nothing
	    // to run.
	    if (m_scenarioData.ScenarioList.Count == 0)
	    {
		PopupManager.ShowErrorPopup("シナリオデータの読込に失敗しました。", () => { SceneChanger.LoadScene(SceneChanger.Scene.Home, SceneChanger.TransType.Loading); });
		return;
	    }
	}

	/// <summary>
	/// Keeps a reference to the running enumerator in m_scenarioCoroutine.
	/// </summary>
	protected void StartCommandCoroutine()
	{
	    m_scenarioCoroutine = ExecuteCommand();
	    StartCoroutine(m_scenarioCoroutine);
	}

	/// <summary>
	/// True while a Send or ChatGPTInit command is still waiting for its async work.
	/// </summary>
	public bool GetSendEndFlag()
	{
	    return sendEndFlag;
	}

	public bool GetCharTurnFlag()
	{
	    return isCharTurn;
	}

	/// <summary>
	/// Runs the command list in order, yielding on each command that takes time. Count is read on
	/// every pass, so commands appended while the list runs are executed too. After each command it
	/// waits while the mic controller is stopped or its menu is open, which is how pause and the
	/// menu hold the lesson.
	/// </summary>
	public IEnumerator ExecuteCommand()
	{
	    // 指定したAPIが揃っていない場合はエラー表示
	    if (_isTargetApiError)
	    {
		string message = "ネットワークの接続がうまくいきませんでした。" + Environment.NewLine + "接続の良い環境でお試しいただくか、" + Environment.NewLine + "少し時間をおいてお試しください。";
		if (PlayData.Instance.isDebugBuild)
		{
		    message = "誤ったLLMが指定されています" + Environment.NewLine + message;
		}
		PopupManager.ShowErrorPopup(message, () =>
		{
		    PopupManager.ReleasePopup();
		    SceneChanger.LoadScene(SceneChanger.Scene.Boot, SceneChanger.TransType.Base);
		});
		yield break;
	    }

	    for (int i = 0; i < m_scenarioData.ScenarioList.Count; i++)
	    {
		m_scenarioDetails = m_scenarioData.ScenarioList[i];
		//デバッグ用情報確認
		Debug.Log(m_scenarioDetails.Command);

		// Each test compares names without regard to case. The tests are separate ifs, but command
		// names differ, so each entry matches at most one branch.
		if (ScenarioData.Command.BackGround.ToString().ToLower().Equals(m_scenarioDetails.Command.ToLower()))
		{
		    //バックグラウンド表示
		    Debug.Log("シナリオコマンド : BackGround");
		    CommandBackGround(m_scenarioDetails);
		}
		if (ScenarioData.Command.Start.ToString().ToLower().Equals(m_scenarioDetails.Command.ToLower()))
		{
		    Debug.Log("シナリオコマンド : Start");
		    yield return StartCoroutine(CommandStart());
		}
		if (ScenarioData.Command.Char.ToString().ToLower().Equals(m_scenarioDetails.Command.ToLower()))
		{
		    //キャラクター制御
		    m_scenarioDetails.Name = SetPlayCharName(PlayData.Instance.m_playCharacterID);
		    Debug.Log("シナリオコマンド : Char");
		    // The command's Name is replaced by the current character's name before dispatch.
		    // IsWait decides whether the character command blocks the list or runs alongside it.
		    if (m_scenarioDetails.IsWait)
		    {
			yield return StartCoroutine(CommandChar(m_scenarioDetails));
		    }
		    else
		    {
			StartCoroutine(CommandChar(m_scenarioDetails));
		    }
		}

		if (ScenarioData.Command.Sentence.ToString().ToLower().Equals(m_scenarioDetails.Command.ToLower()))
		{
		    //文章表示
		    Debug.Log("シナリオコマンド : Sentence");
		    yield return StartCoroutine(CommandSentence(m_scenarioDetails));
		}

		if (ScenarioData.Command.End.ToString().ToLower().Equals(m_scenarioDetails.Command.ToLower()))
		{
		    //自由英会話の終了
		    Debug.Log("シナリオコマンド : End");
		    yield return StartCoroutine(CommandEnd());
		}

		if ("Record".ToLower().Equals(m_scenarioDetails.Command.ToLower()))
		{
		    //自由英会話の録音部分
		    Debug.Log("シナリオコマンド : Recode");
		    yield return StartCoroutine(CommandRecord());
		}

		if ("Send".ToLower().Equals(m_scenarioDetails.Command.ToLower()))
		{
		    // 送信
		    Debug.Log("シナリオコマンド : Send");
		    // Both flags are raised before the async send starts, so the WaitUntil below cannot
		    // pass before CommandSend has finished and lowered sendEndFlag.
		    sendEndFlag = true;
                    isCharTurn = true;
		    CommandSend();

		    yield return new WaitUntil(() => sendEndFlag == false);

		}


		if ("VOICE".ToLower().Equals(m_scenarioDetails.Command.ToLower()))
		{
		    //AzureTTSで音声を再生するコマンド
		    Debug.Log("シナリオコマンド : Voice");
		    // Plays the reply held in textResult; CommandVoiceText then appends either the next
		    // turn or the ending sequence.
		    yield return CommandVoiceText();
		}

		if ("WAIT".ToLower().Equals(m_scenarioDetails.Command.ToLower()))
		{
                    Debug.Log("シナリオコマンド : Wait");

                    // waitFlag is reset first so the WaitUntil below blocks until CommandWait has
                    // finished its four seconds.
                    waitFlag = true;
                    yield return CommandWait();
                    yield return new WaitUntil(() => waitFlag == false);
                }


		if ("ChatGPTInit".ToLower().Equals(m_scenarioDetails.Command.ToLower()))
		{
		    //ChatGPTにのみ対応
		    Debug.Log("シナリオコマンド : ChatGPTInit");
		    // ChatGPTFirstConnection lowers sendEndFlag once the opening reply is available; on a
		    // network error it shows a popup and the flag stays raised.
		    sendEndFlag = true;
		    ChatGPTFirstConnection();

		    yield return new WaitUntil(() => sendEndFlag == false);
		}
                if ("ChatGPTResultView".ToLower().Equals(m_scenarioDetails.Command.ToLower()))
                {
                    Debug.Log("シナリオコマンド : ChatGPTResultView");
                    // Shows the reply and appends its Char, Voice and Char commands, then enables
                    // the speak bar for the coming turn.
                    yield return ChatGPTResultView();
                    m_micEventCtrl.EnableSpeakBar();
                }

		// A pause sets the mic controller to Stop; the list resumes only when the status changes
		// again.
		if (m_micEventCtrl.GetScenarioStatus() == EnvisionAITalkButtonController.Status.Stop)
		{
		    Debug.Log("シナリオコマンド : Stop");
		    yield return new WaitUntil(() => m_micEventCtrl.GetScenarioStatus() != EnvisionAITalkButtonController.Status.Stop);
		}

		// Records the status that held when the last command finished.
		m_beforeStatus = m_scenarioStatus;

		// Holds the lesson one frame at a time while the menu is open.
		while (m_micEventCtrl.getMenuOpen())
		{
		    yield return null;
		}
	    }

	    yield return null;
	}

	/// <summary>
	/// 背景コマンドの実行
	/// </summary>
	/// <param name="scenarioDetail"></param>
	private void CommandBackGround(ScenarioData.ScenarioDetails scenarioDetail)
	{
	    // The background entry is looked up by the command's Name; an unknown name skips the
	    // command.
	    ScenarioData.BackGround background = m_scenarioData.Config.BackGrounds.Find(x => x.Name.Equals(scenarioDetail.Name));
	    if (background == null)
	    {
		Debug.Log("指定された背景は存在しません。");
		return;
	    }
	    // Created under the story layout instance, which exists only after CommandStart has
	    // instantiated the main prefab.
	    GameObject bgObj = CreateTextureObject(TextureObjectType.BackGround, "BG_" + background.Name, background.FileName, transform.Find(@"Main/root_envision_aitalk_story_layout_root(Clone)").transform);
	    ScenarioData.Position pos = m_scenarioData.Config.Positions.Find(x => x.Name.Equals(scenarioDetail.Position));

	    if (pos != null)
	    {
		bgObj.transform.localPosition = new Vector2(pos.CenterX, pos.CenterY);
		bgObj.transform.localScale = new Vector2(pos.ScaleX, pos.ScaleY);
		bgObj.transform.SetSiblingIndex(pos.Depth);
	    }
	    else
	    {
		bgObj.transform.localPosition = new Vector3(0f, 0f, 0f);
		bgObj.transform.localScale = new Vector3(1f, 1f, 1f);
		bgObj.transform.SetSiblingIndex(0);
	    }

	    // The file-based texture is replaced by m_backGround with a fixed size of 750 by 422,
	    // anchored 456 units up.
	    bgObj.GetComponent<RawImage>().texture = m_backGround.texture;
	    RectTransform rt = bgObj.GetComponent<RectTransform>();
	    rt.sizeDelta = new Vector2(750,422);
	    rt.anchoredPosition = new Vector2(0, 456);
	}

	/// <summary>
	/// 画像コマンド実行（使われていないが残しておく）
	/// </summary>
	/// <param name="scenarioDetail"></param>
	/// <returns></returns>
	private IEnumerator CommandImage(ScenarioData.ScenarioDetails scenarioDetail)
	{
	    // Shows a configured image under the character container, or under the main object when
	    // that container is absent, and waits for its effect to finish.
	    ScenarioData.Image imgData = m_scenarioData.Config.Images.Find(x => x.Name.Equals(scenarioDetail.Name));

	    if (imgData == null)
	    {
		Debug.Log("指定された画像は存在しません。");
		yield break;
	    }

	    GameObject imgObj = CreateTextureObject(TextureObjectType.Image, "IMG_" + imgData.Name, imgData.FileName, (m_charImageObjects != null) ? m_charImageObjects.transform : m_mainObj.transform);

	    //画像演出
	    yield return StartCoroutine(TextureEffect(imgObj, scenarioDetail.Move, scenarioDetail.Effect, scenarioDetail.Position));
	}

	/// <summary>
	/// Returns the parent's child with the given name, or creates it with a RawImage sized to its
	/// texture. Calling it again with the same name reuses the object and skips the texture lookup.
	/// </summary>
	private GameObject CreateTextureObject(TextureObjectType inType, string name, string fileName, Transform parent)
	{
	    //親が設定されていなかったらこのクラスがアタッチされたGameObjectを親にする
	    if (parent == null)
	    {
		parent = transform;
	    }

	    GameObject textureObj = null;
	    // An existing object is returned unchanged, so a later call cannot swap its texture.
	    Transform target = parent.Find(name);
	    if (target == null)
	    {
		textureObj = new GameObject();
		textureObj.name = name;
		textureObj.transform.SetParent(parent);

		// 背景の場合
		Texture texture = null;
		switch (inType)
		{
		    case TextureObjectType.BackGround:
			texture = DataManager.Instance.GetScenarioTextureBackground(fileName);
			break;

		    // キャラクターの画像
		    case TextureObjectType.Image:
			//特殊問題用
			if (PlayData.Instance.isQuestDebug)
			{
			    texture = DataManager.Instance.GetScenarioTextureImageDebug(m_scenarioName, fileName, m_scenarioType);
			}
			else
			{
			    texture = DataManager.Instance.GetScenarioTextureImage(m_scenarioName, fileName, m_scenarioType);
			}
			break;

		    default:
			texture = DataManager.Instance.GetScenarioTextureBackground(fileName);
			break;
		}

		if (texture == null)
		{
		    Debug.Log("指定されたテクスチャは存在しません。");
		}

		var rawImage = textureObj.AddComponent<RawImage>();
		rawImage.texture = texture;
		RectTransform rt = textureObj.GetComponent<RectTransform>();
		// With no texture found, the RawImage stays at its default size and shows no texture.
		if (texture != null)
		{
		    rt.sizeDelta = new Vector2(texture.width, texture.height);
		}
	    }
	    else
	    {
		textureObj = target.gameObject;
	    }

	    return textureObj;
	}

	/// <summary>
	/// Animates an image by move type. In fades it in and may slide it from a screen edge to its
	/// position. Out fades it out, may slide it away, and destroys it. Move slides it to a new
	/// position's CenterX. Only the GoLeft and GoRight effects slide.
	/// </summary>
	public IEnumerator TextureEffect(GameObject imageObj, string imageMove, string imageEffect, string imagePosition)
	{
	    // An effect name not listed in Config.Effects falls back to "None".
	    string effect = m_scenarioData.Config.Effects.Find(x => x.Equals(imageEffect));
	    if (effect == null)
	    {
		effect = "None";
	    }

	    ScenarioData.Position pos = m_scenarioData.Config.Positions.Find(x => x.Name.Equals(imagePosition));
	    float moveSpeed = 0;
	    float startPos = 0;
	    float endPos = 0;

	    switch (imageMove)
	    {
		case "In":
		    //フェードイン
		    imageObj.gameObject.GetComponent<RawImage>().canvasRenderer.SetAlpha(0f);
		    imageObj.gameObject.GetComponent<RawImage>().CrossFadeAlpha(1, 0.5f, false);

		    if (pos != null)
		    {
			imageObj.transform.localScale = new Vector2(pos.ScaleX, pos.ScaleY);
			imageObj.transform.SetSiblingIndex(pos.Depth);
			endPos = pos.CenterX;

			switch (effect)
			{
			    case "GoLeft":
				//左から移動で開始
				startPos = GameObject.Find("uGuiCanvas").transform.GetComponent<RectTransform>().sizeDelta.x / 2;
				imageObj.transform.localPosition = new Vector2(startPos, pos.CenterY);
				moveSpeed = (Math.Abs(startPos) + Math.Abs(endPos)) / 10;
				while (startPos >= endPos)
				{
				    imageObj.transform.Translate(-moveSpeed, 0, 0);
				    startPos = imageObj.transform.localPosition.x;
				    yield return null;
				}

				break;

			    case "GoRight":
				//右から移動で開始
				startPos = GameObject.Find("uGuiCanvas").transform.GetComponent<RectTransform>().sizeDelta.x / 2 * (-1);
				imageObj.transform.localPosition = new Vector2(startPos, pos.CenterY);
				moveSpeed = (Math.Abs(startPos) + Math.Abs(endPos)) / 10;
				while (startPos < endPos)
				{
				    imageObj.transform.Translate(moveSpeed, 0, 0);
				    startPos = imageObj.transform.localPosition.x;
				    yield return null;
				}

				break;
			}

			// Snaps to the exact position so the last step of the slide cannot leave the image
			// past it.
			imageObj.transform.localPosition = new Vector2(pos.CenterX, pos.CenterY);
		    }

		    //完全に表示されるまで待つ
		    while (imageObj.gameObject.GetComponent<RawImage>().canvasRenderer.GetAlpha() < 1.0f)
		    {
			yield return null;
		    }

		    break;

		case "Out":

		    //フェードアウト
		    if (imageObj != null)
		    {
			imageObj.GetComponent<RawImage>().CrossFadeAlpha(0, 0.5f, false);

			// With effect None, it only waits for the fade. Other effects slide the image while it
			// fades, and Fade just waits as well.
			if (effect.Equals("None"))
			{
			    //完全に非表示になるまで待つ
			    while (imageObj.gameObject.GetComponent<RawImage>().canvasRenderer.GetAlpha() > 0.0f)
			    {
				yield return null;
			    }
			}
			else
			{
			    startPos = imageObj.transform.localPosition.x;
			    endPos = GameObject.Find("uGuiCanvas").transform.GetComponent<RectTransform>().sizeDelta.x / 2;
			    moveSpeed = (Math.Abs(startPos) + Math.Abs(endPos)) / 10;

			    while (imageObj.gameObject.GetComponent<RawImage>().canvasRenderer.GetAlpha() > 0.0f)
			    {
				//非表示演出を行う
				switch (effect)
				{
				    case "GoLeft":
					imageObj.transform.Translate(-moveSpeed, 0, 0);
					break;
				    case "GoRight":
					imageObj.transform.Translate(moveSpeed, 0, 0);
					break;
				    case "Fade":
				    default:
					break;
				}
				yield return null;
			    }
			}

			//背景画像を削除
			Destroy(imageObj.gameObject);
		    }
		    break;
		//移動
		case "Move":
		    if (imageObj != null)
		    {
			// A Move happens only when a position is found and the x differs; effects other than
			// GoLeft or GoRight leave the image where it is.
			if (pos != null && imageObj.transform.localPosition.x != pos.CenterX)
			{
			    startPos = imageObj.transform.localPosition.x;
			    endPos = pos.CenterX;
			    moveSpeed = (Math.Abs(startPos) + Math.Abs(endPos)) / 10;
			    switch (effect)
			    {
				case "GoLeft":
				    while (startPos >= endPos)
				    {
					imageObj.transform.Translate(-moveSpeed, 0, 0);
					startPos = imageObj.transform.localPosition.x;
					yield return null;
				    }
				    break;
				case "GoRight":
				    while (startPos < endPos)
				    {
					imageObj.transform.Translate(moveSpeed, 0, 0);
					startPos = imageObj.transform.localPosition.x;
					yield return null;
				    }
				    break;
			    }
			}
		    }
		    break;
		default:
		    break;
	    }

	    yield return null;
	}

	/// <summary>
	/// Shows a place title with the command's Japanese text behind a dark filter. It plays the
	/// title's wait animation and then its exit animation, and releases the title prefab
	/// afterwards.
	/// </summary>
	public virtual IEnumerator CommandIntro(ScenarioData.ScenarioDetails scenarioDetail)
	{
	    // テロップアニメ
	    var title = ResourceAccessor.GetPrefab("root_place_title_layout_root", transform.Find("Main"));

	    // 演出開始
	    titleText = title.GetComponentInChildren<Text>(true);
	    FontUpdate();
	    titleText.text = scenarioDetail.JapaneseText;
	    ToolSystem.Gfx.LayoutUGUIRuntime runtime = title.GetComponent<ToolSystem.Gfx.LayoutUGUIRuntime>();
	    yield return StartCoroutine(SetTexture(runtime, m_titleTexUVFilePack));

	    // テロップを目張りする
	    GameObject blackFilter = new GameObject();
	    blackFilter.transform.SetParent(title.transform, false);
	    blackFilter.name = "blackFilter";
	    var image = blackFilter.AddComponent<Image>();
	    image.color = new Color(0, 0, 0, 0.3f);

	    var rectTransform = blackFilter.GetComponent<RectTransform>();
	    rectTransform.anchorMin = new Vector2(0, 0);
	    rectTransform.anchorMax = new Vector2(1, 1);
	    rectTransform.offsetMin = new Vector2(0, 0);
	    rectTransform.offsetMax = new Vector2(0, 0);
	    // A first sibling is drawn first, so the 30% black filter sits behind the title's other
	    // parts.
	    blackFilter.transform.SetAsFirstSibling();

	    // 再生しているアニメーションが終わるまで待つ
	    ToolSystem.Gfx.AbsoluteLayout abs = runtime.Layout.Root;
	    //タイトルで止めておく
	    abs.StartAllAnimGoStop("st_wait_k01", "st_stop");
	    // StartAllAnimGoStop starts the animation; each loop waits until every part has stopped
	    // before the next step begins.
	    while (abs.IsPlayingAll())
            {
		yield return null;
            }
            //タイトルを退場
            abs.StartAllAnimGoStop("go_out", "st_out");
	    while (abs.IsPlayingAll())
	    {
		yield return null;
	    }

	    // Prefabを使用したので、解放を忘れない
	    ResourceAccessor.Clear("root_place_title_layout_root");
	    Destroy(title.gameObject);
	}

	/// <summary>
	/// テロップのタグ群にテクスチャを貼る
	/// </summary>
	/// <param name="runtime">ランタイム</param>
	protected IEnumerator SetTexture(ToolSystem.Gfx.LayoutUGUIRuntime runtime, ToolSystem.Gfx.TexUVFilePack texUVFilePack)
	{
	    // ランタイム初期化
	    runtime.Initialize(new ToolSystem.Gfx.TexUVListManager[] { texUVFilePack.CreateUvManager(), });

	    // 初期化完了以降
	    if (!runtime.IsReady)
	    {
		yield return null;
	    }

	    // 続いてテクスチャの関連付けをする
	    ToolSystem.Gfx.LayoutUGUIRuntime.TextureSet[] texSet;

	    // TextureUVの関連付けは、使っているTexUVを一回見る
	    texSet = runtime.CollectUseTextureSet(new[] { texUVFilePack });
	    runtime.PasteTexture(texSet);
	    runtime.IsUpdate = true;
	}

	/// <summary>
	/// フォント更新
	/// </summary>
	private void FontUpdate()
	{
	    // Lesson types other than role playing, interview and introduction leave the title font
	    // unchanged.
	    int fontScale = 0;
	    switch (PlayData.Instance.PlayGameInfo.isOrgCase)
	    {
		case WebApiManager.OrganizationLessonListResponse.ContentCase.ROLEPLAYING:
		    fontScale = Font_Ctr.FNSC_ROLE_PLAYING;
		    break;
		case WebApiManager.OrganizationLessonListResponse.ContentCase.INTERVIEW:
		    fontScale = Font_Ctr.FNSC_INTERVIEW;
		    break;
		case WebApiManager.OrganizationLessonListResponse.ContentCase.INTRODUCTION:
		    fontScale = Font_Ctr.FNSC_INTRODUCTION;
		    break;
		default:
		    return;
	    }
	    Font_Ctr.Instance.SetFontParam(titleText, fontScale, Font_Ctr.LOC_TITLE, Font_Ctr.FontType.AUTO);
	}

	private Text titleText;

	/// <summary>
	/// Builds the conversation screen: it instantiates the main prefab under Main, adds an
	/// AudioSource, and finds the text, choice and mic controllers. It starts the layout
	/// animations, makes the character container, and stops the recognizer. Every later command
	/// depends on m_mainObj and m_micEventCtrl set here.
	/// </summary>
	public virtual IEnumerator CommandStart()
	{
	    //生成
	    m_mainObj = Instantiate(m_mainPrefab);
	    GameObject mainRoot = transform.Find("Main").gameObject;
	    m_mainObj.transform.SetParent(mainRoot.transform, false);

	    m_audioSource = gameObject.AddComponent<AudioSource>();

	    m_textControl = m_mainObj.GetComponentInChildren<TextControl>(true);
	    m_choiceControl = m_mainObj.GetComponentInChildren<ChoiceControl>(true);
	    m_micEventCtrl = m_mainObj.GetComponent<EnvisionAITalkButtonController>();
	    // Play status lets ExecuteCommand pass its Stop check after each command.
	    m_micEventCtrl.SetStatus(EnvisionAITalkButtonController.Status.Play);

	    m_micEventCtrl.setSkipButtonEnable(false);
	    m_micEventCtrl.SpeekTextClear();

	    ToolSystem.Gfx.AbsoluteLayout al = m_mainObj.GetComponent<ToolSystem.Gfx.LayoutUGUIRuntime>().Layout.Root;
	    //下部選択肢が出たり消えたりする部分以外を再生しておく
	    for (int i = 0; i < al.viewCount; i++)
	    {
		// Starts every nested layout except the button set "tbl_btnset", which is shown and hidden
		// separately.
		if (al[i] is ToolSystem.Gfx.AbsoluteLayout && al[i].ID.Equals("tbl_btnset") == false)
		{
		    al[i].StartAnimGoStopFrame(2, 10);
		}
	    }
	    yield return new WaitForSeconds(0.5f);

	    // First sibling of the main object, so characters are drawn behind the rest of the screen.
	    m_charImageObjects = new GameObject();
	    m_charImageObjects.name = "charImageObjects";
	    m_charImageObjects.transform.SetParent(m_mainObj.transform, false);
	    m_charImageObjects.transform.SetAsFirstSibling();

	    yield return StopJulius();   //ここで止めておかないとScenarioDataの取得中になぜかジュリアスが起動してしまっている
	}
	/// <summary>
	/// Runs a Char command on the Live2D model named by scenarioDetail.Name, whose object is that
	/// name followed by "Render". In loads it once, then places and animates it. Out and Move drive
	/// CharMoveControl, and any other move value only changes the motion.
	/// </summary>
	private IEnumerator CommandChar(ScenarioData.ScenarioDetails scenarioDetail)
	    {
		Debug.LogWarning("キャラを開始します。");
		Transform charObj = m_charImageObjects.transform.Find(scenarioDetail.Name + "Render");

		string effect = m_scenarioData.Config.Effects.Find(x => x.Equals(scenarioDetail.Effect));
		float movePos = 0;

		switch (scenarioDetail.Move.ToUpper())
		{
		    // In acts only when the model is not on screen yet; a repeat In for the same name does
		    // nothing.
		    case "IN":
			if (charObj == null)
			{
			    GameObject modelObj = ModelManager.LoadAndCreateTexture(scenarioDetail.Name,"",false);

			    //キャラによってはモデルで見えなくなるので位置調整
			    GameObject live2dObject = ModelManager.GetLive2DObject(scenarioDetail.Name);

			    if (live2dObject != null)
			    {
				// Per-model vertical offsets on the Live2D object's local y.
				if (scenarioDetail.Name == "Geppetto")
				{
				    live2dObject.transform.localPosition = new Vector3(live2dObject.transform.localPosition.x, 0.9f, live2dObject.transform.localPosition.z);
				}
				else if (scenarioDetail.Name == "Daniel")
				{
				    live2dObject.transform.localPosition = new Vector3(live2dObject.transform.localPosition.x, 0.5f, live2dObject.transform.localPosition.z);
				}
				else if (scenarioDetail.Name == "John")
				{
				    live2dObject.transform.localPosition = new Vector3(live2dObject.transform.localPosition.x, -0.35f, live2dObject.transform.localPosition.z);
				}
			    }

			    // The offset step above tolerates a missing Live2D object, but a missing model
			    // shows an error and ends the In.
			    if (modelObj == null)
			    {
				PopupManager.ShowErrorPopup("Live2Dモデルのロードに失敗しました");
				break;
			    }

			    charObj = modelObj.transform;
			    if (m_charImageObjects != null)
			    {
				charObj.SetParent(m_charImageObjects.transform, true);
			    }
			    else
			    {
				charObj.SetParent(m_mainObj.transform, true);
			    }
			    charObj.SetSiblingIndex(0);
			    charObj.localPosition = new Vector3(0f, 0f, 0f);
			    charObj.localScale = new Vector3(1f, 1f, 1f);
			    CharMoveControl charMove = charObj.gameObject.AddComponent<CharMoveControl>();

			    //位置情報
			    ScenarioData.Position pos = m_scenarioData.Config.Positions.Find(x => x.Name.Equals(scenarioDetail.Position));
			    if (pos != null)
			    {
				movePos = pos.CenterX;
				// GoLeft starts half the model's width to the right and GoRight half to the left;
				// other effects start at CenterX.
				switch (effect.ToUpper())
				{
				    case "GOLEFT":
					movePos = charObj.GetComponent<RectTransform>().sizeDelta.x / 2;
					break;
				    case "GORIGHT":
					movePos = charObj.GetComponent<RectTransform>().sizeDelta.x / 2 * (-1);
					break;
				}

				// The model is placed 220 units above the position's CenterY.
				charObj.transform.localPosition = new Vector2(movePos, pos.CenterY + 220);
				charObj.transform.localScale = new Vector2(pos.ScaleX, pos.ScaleY);
				charObj.SetSiblingIndex(pos.Depth);

				// A slide is set up when the start differs from CenterX, and a Fade effect uses
				// the same mover. Otherwise the model just appears in place.
				if (movePos != pos.CenterX || (effect != null && effect.ToUpper().Equals("FADE")))
				{
				    //移動演出がある場合は停止しておく
				    charMove.SetMoveInfo(scenarioDetail.Name, CharMoveControl.InOut.In, charObj.localPosition.x, pos.CenterX);

				    if (scenarioDetail.IsWait)
				    {
					//立ち絵が歩いて登場する演出がある場合は待つ
					yield return StartCoroutine(charMove.MoveMonitoring());
				    }
				    else
				    {
					StartCoroutine(charMove.MoveMonitoring());
				    }

				    //ボイスを流す部下を変更する
				    m_micEventCtrl.SetCharacterName();
				}
			    }

			    // With no motion given, the model starts in F01W01.
			    if (!string.IsNullOrEmpty(scenarioDetail.Motion))
			    {
				if (!ModelManager.ChangeAnimation(scenarioDetail.Name, scenarioDetail.Motion))
				{
				    PopupManager.ShowErrorPopup("キャラのモーションが不正です。 " + scenarioDetail.Motion);
				}
			    }
			    else
			    {
				ModelManager.ChangeAnimation(scenarioDetail.Name, "F01W01");
			    }
			}

			break;

		    // 退場
		    case "OUT":
			if (charObj != null)
			{
			    if (!string.IsNullOrEmpty(scenarioDetail.Motion))
			    {
				ModelManager.ChangeAnimation(scenarioDetail.Name, scenarioDetail.Motion);
			    }

			    // GoLeft exits one full width to the left and GoRight one to the right; any other
			    // effect leaves the target x at 0.
			    switch (effect.ToUpper())
			    {
				case "GOLEFT":
				    movePos = charObj.GetComponent<RectTransform>().sizeDelta.x * (-1);
				    break;
				case "GORIGHT":
				    movePos = charObj.GetComponent<RectTransform>().sizeDelta.x;
				    break;
			    }

			    charObj.GetComponent<CharMoveControl>().SetMoveInfo(scenarioDetail.Name, CharMoveControl.InOut.Out, charObj.localPosition.x, movePos);

			    if (scenarioDetail.IsWait)
			    {
				//立ち絵が歩いて退場する演出がある場合は待つ
				yield return StartCoroutine(charObj.GetComponent<CharMoveControl>().MoveMonitoring());
			    }
			    else
			    {
				StartCoroutine(charObj.GetComponent<CharMoveControl>().MoveMonitoring());
			    }
			}

			break;

		    // 移動
		    case "MOVE":
			if (charObj != null)
			{
			    //位置情報
			    ScenarioData.Position pos = m_scenarioData.Config.Positions.Find(x => x.Name.Equals(scenarioDetail.Position));
			    if (pos != null)
			    {
			    //サイズ変更と深度変更
				charObj.transform.localScale = new Vector2(pos.ScaleX, pos.ScaleY);
				charObj.SetSiblingIndex(pos.Depth);

				//移動する場合
				if (charObj.localPosition.x != pos.CenterX)
				{
				    CharMoveControl charMove = charObj.GetComponent<CharMoveControl>();
				    charMove.SetMoveInfo(scenarioDetail.Name, CharMoveControl.InOut.Move, charObj.localPosition.x, pos.CenterX);

				    if (scenarioDetail.IsWait)
				    {
					yield return StartCoroutine(charMove.MoveMonitoring());
				    }
				    else
				    {
					StartCoroutine(charMove.MoveMonitoring());
				    }
				}
			    }

			    if (!string.IsNullOrEmpty(scenarioDetail.Motion))
			    {
				if (!ModelManager.ChangeAnimation(scenarioDetail.Name, scenarioDetail.Motion))
				{
				    PopupManager.ShowErrorPopup("キャラのモーションが不正です。 " + scenarioDetail.Motion);
				}
			    }
			}

			break;

		    // Char commands built at runtime have an empty Move, so they land here. Only the
		    // motion changes, and IsWait waits for that animation to end.
		    default:
			if (charObj != null)
			{
			    if (!string.IsNullOrEmpty(scenarioDetail.Motion))
			    {
				if (!ModelManager.ChangeAnimation(scenarioDetail.Name, scenarioDetail.Motion))
				{
				    PopupManager.ShowErrorPopup("キャラのモーションが不正です。 " + scenarioDetail.Motion);
				}
				else if (scenarioDetail.IsWait)
				{
				    //キャラクターのモーション変更後も待つ
				    yield return StartCoroutine(ModelManager.WaitAnimEnd());
				}
			    }
			}
			else
			{
			    PopupManager.ShowErrorPopup("キャラの移動制御が設定されていません。");
			}

			break;
		}

		Debug.LogWarning("キャラを終了します。");
	    }

	    /// <summary>
	    /// Shows one line of text. Unnamed or Player lines go to the lower talk text. Character
	    /// lines show the speaker's name and the English text above, or "SOUND ONLY" in Try mode.
	    /// It logs the line and holds two seconds, then waits for the speaker's movement if IsWait
	    /// is set.
	    /// </summary>
	    public virtual IEnumerator CommandSentence(ScenarioData.ScenarioDetails scenarioDetail)
	    {
		// 選択肢がない場合
		if (string.IsNullOrEmpty(scenarioDetail.Name) || "Player".Equals(scenarioDetail.Name))
		{
		    m_textControl.SetText(m_micEventCtrl.GetUnderTalkText(), scenarioDetail.JapaneseText);
		}
		else
		{
		    m_textControl.SetText(m_micEventCtrl.GetSpeekerText(), PlayData.GetCharName(scenarioDetail.Name));
		    if (!string.IsNullOrEmpty(scenarioDetail.EnglishText))
		    {
			if (PlayData.Instance.LPTMode == PlayData.LPT.Try)
			{
			    m_textControl.SetText(m_micEventCtrl.GetUpperTalkTextEn(), "SOUND ONLY");
			}
			else
			{
			    if (string.IsNullOrEmpty(scenarioDetail.JapaneseText))
			    {
				Debug.Log("CommandSentence(): 日本語なし");
			    }
			    m_textControl.SetText(m_micEventCtrl.GetUpperTalkTextEn(), scenarioDetail.EnglishText);
			}
		    }
		}

		// ログにシナリオの情報を追加する
		AddLog(scenarioDetail);

		yield return new WaitForSeconds(2f);

		if (scenarioDetail.IsWait)
		{
		    // Looks for the speaker directly under the main object, not under the character
		    // container.
		    Transform charTransform = m_mainObj.transform.Find(scenarioDetail.Name + "Render");
		    if (charTransform != null)
		    {
			yield return StartCoroutine(charTransform.GetComponent<CharMoveControl>().MoveMonitoring());
		    }
		}
	    }

	    /// <summary>
	    /// Takes one player utterance and returns once the mic controller reports an answer.
	    /// Automatic mode starts the recognizer and level meter unless a popup is open.
	    /// Push-to-talk mode lets the player control recording. Afterwards it stores the recognizer
	    /// result and starts this turn's phoneme record.
	    /// </summary>
	    public virtual IEnumerator CommandRecord()
	    {
		//ここで同じ処理を通すと2回処理をしてしまう（公開単語は1回しか処理しない
		m_micEventCtrl.IsEndRecordindg = false;

		string recognizedText = "";
		Debug.LogWarning("CommandRecord!");
		// The recognition switch decides the mode: automatic voice detection, or push-to-talk
		// through the mic controller.
		if (PlayData.Instance.isVoiceRecognitionSwitchingEnabled)
		{
		    if (!PopupManager.IsExistPopUp())
		    {
			Debug.LogWarning("★start auto");
			JuliusManager.Instance.StartJulius(false);
			StartCoroutine(m_micEventCtrl.MetaerGage());
			m_micEventCtrl.ChangeMicStatus(EnvisionAITalkButtonController.MicStatus.auto, _isReset);
			m_micEventCtrl.SetStatus(EnvisionAITalkButtonController.Status.Speak);
		    }
		    else
		    {
			m_micEventCtrl.SetStatus(EnvisionAITalkButtonController.Status.Stop);
		    }
		}
		else
		{
		    isRecording = false;
		    Debug.LogWarning("★start manual");
		    m_micEventCtrl.ChangeMicStatus(EnvisionAITalkButtonController.MicStatus.push, _isReset);
		    //SendButtonをeventTriggerからEventListnerに設定するに変更
		    m_micEventCtrl.SetStatus(EnvisionAITalkButtonController.Status.Speak);
		}
		// The reset request is used for one ChangeMicStatus call and then cleared.
		_isReset = false;
		// 音声入力の結果を受け取るまで待つ
		while (!m_micEventCtrl.IsAnswer)
		{
		    yield return null;
		}
		Debug.Log("Recording Success");

		juliusResult = JuliusManager.Instance.GetResult();

		if (juliusResult.isPass2.Count > 0)
		{
		    // Takes the first second-pass result, upper-cased and trimmed: " hello there " becomes
		    // "HELLO THERE".
		    recognizedText = juliusResult.isPass2[0].GetStrResult().ToUpper().TrimStart().TrimEnd();
		}
		Debug.Log("JuliusCheckForSayItDescribeThePictures:ユーザー発話文字列=" + recognizedText);

		phonemeInfo = new ChatGPTPhonemeInfo();
		// Part 2 marks a player record; AI replies use part 1.
		phonemeInfo.part = 2;

		//音素データが取れていない場合もあるので入れておく
		yield return juliusResult.GetPhoneme((string r) =>
		{
		    phonemeInfo.phoneme = r;
		});

		// ジュリアスの停止
		JuliusManager.Instance.Stop(false);

		// Cleared so the next Record command waits for a new answer.
		m_micEventCtrl.IsAnswer = false;
		yield return null;
	    }

	    /// <summary>
	    /// Turns the evaluation animator object off for a frame and on again, which restarts its
	    /// animation, showing the first evaluation sprite.
	    /// </summary>
	    private IEnumerator EvaluationValid(int score)
	    {
		m_evalOncemoreAnimator.gameObject.SetActive(false);
		yield return null;

		m_evalOncemoreImage.sprite = m_evalSpriteList[0];
		m_evalOncemoreAnimator.gameObject.SetActive(true);
	    }

	    public void setRecordingStatus(bool recording)
	    {
		this.isRecording = recording;
	    }

	    /// <summary>
	    /// Handles one player turn after recording. It sends the audio to speech-to-text and sends
	    /// the text to the chat model. With feedback on, it scores and translates the turn and adds
	    /// it to the log. It then queues the reply's commands and writes a backup. It is async
	    /// void: ExecuteCommand learns it has finished only when sendEndFlag goes false.
	    /// </summary>
	    public async void CommandSend()
	    {
		Debug.LogWarning("送信を開始します。");
		m_micEventCtrl.SetButtonInteractable(false);
		m_micEventCtrl.ChangeMicStatus(EnvisionAITalkButtonController.MicStatus.justawait, false);
		//================================
		// Whisperへの情報送信
		//================================
		//ファイル名取得
		string recordingFilePath = juliusResult.GetRecordingFilePath();
		Debug.LogWarning("CommandSend : init");
		// Each pass makes one attempt. A timeout goes back to the top and resends the same
		// recording; every other path ends in the break at the bottom.
		while (true)
		{
		try
		{
		    // WhisperAPIへ音声データを送信
		    string apiName = PlayData.Instance.GetApiNameSTT();
		    Debug.Log("WhisperAPI:" + apiName);

		    String result = await whisperConnection.RequestAsync(apiName, recordingFilePath, _translationPrompt);
		    
		    Debug.LogWarning("CommandSend : Whisper end");
		    // In debug Try mode every result is discarded and a new recording is queued without
		    // the waiting motion.
		    if (PlayData.Instance.isDebugBuild && PlayData.Instance.isAITalkTry)
		    {
			addRecordDetails(true);
			sendEndFlag = false;
			isCharTurn = false;
			_isReset = true;
			Debug.LogWarning("リトライ");
			break;
		    }
		    else
		    {
			// An empty transcript queues a retry motion, a new recording and a new send, then
			// releases ExecuteCommand.
			if(string.IsNullOrEmpty(result))
			{
			    addRetryRecordDetails();
			    _isReset = true;
			    isCharTurn = false;
			    sendEndFlag = false;
			    break;
			}
			if(_translationPrompt.Count > 0)
			{
			    // A transcript that equals the transcription prompt is replaced by a random
			    // user_speech entry, so an echoed prompt never reaches the chat model.
			    if (_translationPrompt.Contains(result) && _userSpeech.Count > 0)
			    {
				Debug.Log("プロンプトがそのまま返答になったので認識結果を変更");
				result = _userSpeech[UnityEngine.Random.Range(0, _userSpeech.Count)];
			    }
			}
			string voiceText = result;

			//NGワードが入っていたら置き換える
			if (chatGPTConnection.IsNgWordCheck(result))
			{
			    voiceText = "······";
			    m_ngwordContinuousNumber = (short)(m_ngwordContinuousNumber - 2);
			}
			Debug.Log("置換: " + voiceText);

			m_textControl.SetText(m_micEventCtrl.GetUnderTalkText(), voiceText);

			ScenarioData.ScenarioDetails scenarioDetail = new ScenarioData.ScenarioDetails();
			scenarioDetail.EnglishText = voiceText;
			scenarioDetail.Name = "Player";
			// The base64 audio travels with the log entry.
			scenarioDetail.convertingString = juliusResult.GetConvertWaveToBase64();

			Debug.LogWarning("CommandSend : User Text end");

			phonemeInfo.recognitionText = result;
			phonemeInfo.speechOrder = speechOrderCount;
			//音素情報とユーザー発話文字列が取れた後にチャットGPTに送る
			textResult = await chatGPTConnection.RequestAsync(result);
			Debug.LogWarning("CommandSend : ChatGPT end");

			//フィードバック

			int commandStarIndex = 0;

			ScenarioData.ScenarioDetails feedbackData = new ScenarioData.ScenarioDetails();



			if (isFeedback)
			{
			    Debug.Log("フィードバックを開始します");
			    if(chatGPTConnection.GetAllFeedbackData() != null)
			    {
				// An NG-word turn is logged with its flag set and gets no score, translation or
				// feedback entry.
				if(chatGPTConnection.IsNgWordCheck())
				{
				    scenarioDetail.isNGWord = true;
				    AddLog(scenarioDetail);
				}
				else
				{
				    //フィードバックデータを受け取る
				    //一個前のAIの発音データに翻訳を追加
				    string translationText = chatGPTConnection.GetFeedbackFetchKeyContentString("AI_JP");
				    // The previous AI line gets its translation here. Example: with 10 log entries
				    // and an offset of -2, entry 7 gets the text. The offset then returns to 0.
				    m_talkLogList[m_talkLogList.Count - 1+m_ngwordContinuousNumber].JapaneseText = translationText;
				    //ユーザ発話伝レコーダーの位置修正
				    m_ngwordContinuousNumber = 0;
				    Debug.Log("AIの英文に日本語訳を追加");
				    chatGPTAIPhonemeInfo.translationText = translationText;
				    //スコアデータ
				    scenarioDetail.grammarScore = chatGPTConnection.GetFeedbackFetchKeyContentint("SG");
				    // Each score counts at most 5 toward the session total, but the logged score
				    // keeps its raw value.
				    PlayData.Instance.AITalk_SG_Score += (scenarioDetail.grammarScore > 5 ? 5 : scenarioDetail.grammarScore);
				    scenarioDetail.contentScore = chatGPTConnection.GetFeedbackFetchKeyContentint("SC");
				    PlayData.Instance.AITalk_SC_Score += (scenarioDetail.contentScore > 5 ? 5 : scenarioDetail.contentScore);
				    Debug.Log("ユーザーの得点を追加");


				    //星の数で変化させるデータ
				    switch (scenarioDetail.contentScore + scenarioDetail.grammarScore)
				    {
					default:
					    commandStarIndex = scenarioDetail.contentScore + scenarioDetail.grammarScore < 0 ? 0 : 5;
					    break;
					case 7:
					case 8:
					    commandStarIndex = 4;
					    break;
					case 5:
					case 6:
					    commandStarIndex = 3;
					    break;
					case 3:
					case 4:
					    commandStarIndex = 2;
					    break;
					case 1:
					case 2:
					    commandStarIndex = 1;
					    break;
					case 0:
					    commandStarIndex = 0;
					    break;
				    }

				    if (PlayData.Instance.isDebugBuild)
				    {
					PlayData.Instance.DebugFeedBackLogList.Add(new ValueTuple<int, int>(scenarioDetail.contentScore, scenarioDetail.grammarScore));
					PlayData.Instance.FeedBackScoreLogLogUpdate();
				    }


				    // Strips section tags and the spaces after them: "[FB] Nice try" becomes "Nice
				    // try".
				    string tag = @"(\[E\]|\[C\]|\[FB\]|\[CR\]|\[CR_JP\]|\[OE\]|\[OE_JP\])\s*";

				    //フィードバックデータ
				    scenarioDetail.JapaneseText = Regex.Replace(chatGPTConnection.GetFeedbackFetchKeyContentString("U_JP"), tag, "");
				    //日本語訳で表示している記録もなのでそのまま入れる
				    AddLog(scenarioDetail);

				    //序文
				    feedbackData.feedBackText = chatGPTConnection.GetFeedbackFetchKeyContentString("FB");

				    //文法・会話のポイント
				    feedbackData.pointEnglishText = Regex.Replace(chatGPTConnection.GetFeedbackFetchKeyContentString("CR"), tag, "");
				    feedbackData.pointJapaneseText = Regex.Replace(chatGPTConnection.GetFeedbackFetchKeyContentString("CR_JP"), tag, "");
				    // Underscores are also removed from the Japanese point and advice texts.
				    feedbackData.pointJapaneseText = feedbackData.pointJapaneseText.Replace("_", "");
					//改善の手法
				    feedbackData.adviseEnglishText = Regex.Replace(chatGPTConnection.GetFeedbackFetchKeyContentString("OE"), tag, "");
				    feedbackData.adviseJapaneseText = Regex.Replace(chatGPTConnection.GetFeedbackFetchKeyContentString("OE_JP"), tag, "");
				    feedbackData.adviseJapaneseText = feedbackData.adviseJapaneseText.Replace("_", "");

				    feedbackData.Name = "Feedback";



				    Debug.Log("USER和訳:"+scenarioDetail.JapaneseText);
				    Debug.Log("AI和訳:"+translationText);
				    Debug.Log("星の数:"+commandStarIndex.ToString());
				    Debug.Log("SG結果:" + scenarioDetail.grammarScore.ToString());
				    Debug.Log("SC結果:" + scenarioDetail.contentScore.ToString());
				    Debug.Log("FB結果:" + feedbackData.feedBackText);
				    Debug.Log("CR結果:" + feedbackData.pointEnglishText);
				    Debug.Log("CRJP結果:" + feedbackData.pointJapaneseText);
				    Debug.Log("OE結果:" + feedbackData.adviseEnglishText);
				    Debug.Log("JP結果:" + feedbackData.adviseJapaneseText);

				    AddLog(feedbackData);
				}
			    }
			    else
			    {
				// With feedback on but no feedback data returned, the player line is logged as it
				// is.
				Debug.Log("ユーザーデータをそのまま入れる");
				AddLog(scenarioDetail);
			    }
			}
			else
			{
			    Debug.Log("FB無しで追加");
			    // Without feedback, the NG-word flag still comes from the chat connection's check.
			    scenarioDetail.isNGWord = chatGPTConnection.IsNgWordCheck();
			    AddLog(scenarioDetail);
			}

			// The previous AI reply's record is handed over now that it has its translation; the
			// player record follows it.
			PlayData.Instance.AddChatGPTPhonemeInfo(chatGPTAIPhonemeInfo);

			phonemeInfo.translationText = scenarioDetail.JapaneseText;
			phonemeInfo.isNgWord = scenarioDetail.isNGWord;
			phonemeInfo.sentenceScore = commandStarIndex;
			phonemeInfo.sentenceText = feedbackData.feedBackText;

			// Both advice entries are added even without feedback data, with empty texts and
			// whatever scores the connection returns.
			AddSentenceAdvice("文法・会話のポイント", feedbackData.pointEnglishText ?? "", feedbackData.pointJapaneseText ?? "", chatGPTConnection.GetFeedbackFetchKeyContentint("SG"), 5, true);
			AddSentenceAdvice("表現の幅を広げる", feedbackData.adviseEnglishText ?? "", feedbackData.adviseJapaneseText ?? "", chatGPTConnection.GetFeedbackFetchKeyContentint("SC"), 5, false);

			PlayData.Instance.AddChatGPTPhonemeInfo(phonemeInfo);

			// Player and AI records take consecutive numbers: a player record numbered 3 is
			// followed by an AI record numbered 4, and the next turn starts at 5.
			speechOrderCount++;
			chatGPTAIPhonemeInfo = new ChatGPTPhonemeInfo();
			chatGPTAIPhonemeInfo.part = 1;
			chatGPTAIPhonemeInfo.recognitionText = textResult.text;
			chatGPTAIPhonemeInfo.speechOrder = speechOrderCount;
			// A reply flagged isCheck is the last one, so its record is translated, if translation
			// is on, and handed over at once instead of waiting for another turn.
			if (textResult.isCheck)
			{
			    //許可を受けた後に翻訳データをもらう
			    if(isFeedbackJp)
			    {
				await chatGPTConnection.TranslationFeedbackResponseForExternal(textResult.text, PlayData.Instance.GetTalkFeedbackLLMModel(), PlayData.Instance.GetApiNameLLM());
				chatGPTAIPhonemeInfo.translationText = chatGPTConnection.GetFeedbackFetchKeyContentString("AI_JP");
			    }
			    PlayData.Instance.AddChatGPTPhonemeInfo(chatGPTAIPhonemeInfo);
			}
			speechOrderCount++;

			bool isEnd = textResult.isCheck;

			

			//感情を追加
			addEmotionDetails(textResult.emotion);

			m_micEventCtrl.SpeekUpperTextClear();
			m_textControl.SetText(m_micEventCtrl.GetSpeekerText(), PlayData.GetCharName(SetPlayCharName(PlayData.Instance.m_playCharacterID)));
			m_textControl.SetText(m_micEventCtrl.GetUpperTalkTextEn(), textResult.text);
			if (PlayData.Instance.isDebugBuild)
			{
			    m_textControl.SetText(m_micEventCtrl.GetEmotionText(), "emotion：" + textResult.emotion.ToString());
			}

			//ここで次の音声ファイル格納用に録音ファイルをクリアしておく
			JuliusManager.Instance.GetResult().ClearWaveFile();

			Debug.LogWarning("CommandSend : Live2D Text end");

			scenarioDetail = new ScenarioData.ScenarioDetails();
			scenarioDetail.EnglishText = textResult.text;
			scenarioDetail.Name = SetPlayCharName(PlayData.Instance.m_playCharacterID);

			//日本語訳も反映
			if(textResult.isCheck && isFeedbackJp)
			{
			    scenarioDetail.JapaneseText = chatGPTConnection.GetFeedbackFetchKeyContentString("AI_JP");
			}

			AddLog(scenarioDetail);

			// Saves the chat history, log, counter, part and end flag, so an interrupted session
			// resumes from this turn.
			PlayData.Instance.WriteBackUpData(chatGPTConnection.GetMessageList, m_talkLogList, chatGPTConnection.Count, chatGPTConnection.Part, PlayData.Instance.PlayGameInfo.smallItem.smallItemName, PlayData.Instance.m_playCharacterNameEn, isEnd, PlayData.Instance.bookName, PlayData.Instance.unitName, PlayData.Instance.charaIdList, PlayData.Instance.uuID);

			//シナリオを進める
			sendEndFlag = false;
		    }
		}
		catch (TimeoutException ex)
		{
		    Debug.LogError("Error Message: " + ex.Message);
		    // A timeout waits for the retry popup and then resends the same recording from the
		    // speech-to-text step.
		    await chatGPTConnection.ShowRetryPopupAsync();
		    // 再送信する
		    continue;
		}
		catch (Exception ex)
		{
		    Debug.Log("エラーに入りました");
		    bool isWait = true;
		    Debug.LogError("Error Message: " + ex.Message);
		    // Any other error shows a network popup whose button returns to the boot scene.
		    PopupManager.ShowErrorPopup("ネットワークの接続がうまくいきませんでした。" + Environment.NewLine + "接続の良い環境でお試しいただくか、" + Environment.NewLine + "少し時間をおいてお試しください。", () =>
		    {
			PopupManager.ReleasePopup();
			SceneChanger.LoadScene(SceneChanger.Scene.Boot, SceneChanger.TransType.Base);
		    });
		    while (isWait)
		    {
			await Task.Delay(100);
		    }
		}
		break;
		}
	    }

	    /// <summary>
	    /// Lowers voicePlaying after the clip's length rounded up to whole seconds, so a 2.3-second
	    /// clip releases after 3 seconds. The delay follows the time scale.
	    /// </summary>
	    public async void waitVoiceEnd()
	    {
		Debug.Log("Wait Time : " + Math.Ceiling(VoiceManager.GetPlayTime()).ToString());
		await UniTask.Delay(TimeSpan.FromSeconds((int)Math.Ceiling(VoiceManager.GetPlayTime())), ignoreTimeScale: false, PlayerLoopTiming.Update);
		voicePlaying = false;
		Debug.Log("Wait Time End");
	    }

	    /// <summary>
	    /// Speaks textResult in the current character's voice and waits for the timed end. If the
	    /// reply ends the lesson it appends the ending sequence; otherwise it queues the next
	    /// Record, waiting motion and Send.
	    /// </summary>
	    public virtual IEnumerator CommandVoiceText()
	    {
		m_micEventCtrl.SetButtonInteractable(false);
		m_micEventCtrl.ChangeMicStatus(EnvisionAITalkButtonController.MicStatus.justawait, false);

		bool result = false;
		AudioSource source = ModelManager.GetAudioSource(SetPlayCharName(PlayData.Instance.m_playCharacterID));
		voicePlaying = true;

		yield return VoiceManager.PlayVoice(SetPlayCharName(PlayData.Instance.m_playCharacterID), textResult.text, source, (bool res) =>
		{
		    result = res;
		});

		// Not awaited: it only lowers voicePlaying later, and the loop below polls that flag.
		waitVoiceEnd();
		//再生中
		do
		{
		    yield return null;
		} while (voicePlaying);

		if (!result)
		{
		    Debug.Log("AzureTTSで音声を再生できませんでした。");
		}
		else
		{
		    Debug.Log("AzureTTS 完了");
		}

		isCharTurn = false;
		// The lesson ends when the reply is flagged isCheck or a restored backup was already at
		// its end.
		if (textResult.isCheck || isEndCheck)
		{
		    Debug.Log("会話カウントを超えました。");
		    addEndDetail();

		    m_micEventCtrl.setTestFlag(true);
		    m_micEventCtrl.MicButtonSetValid(false);
		}
		else
		{
		    addRecordDetails(false);
		}

		yield return null;
	    }

	    //会話を終了してボタンを非アクティブ状態にする

	    public void DeActiveButton()
	    {
		m_micEventCtrl.EnvisionSetButtonInteractable(false);
		m_micEventCtrl.TalkButtonActive(false);
	    }

	    /// <summary>
	    /// Replays the last reply in the same way as CommandVoiceText but appends no commands, so
	    /// the lesson's flow is unchanged.
	    /// </summary>
	    public virtual IEnumerator CommandRepeatVoiceText()
	    {
		Debug.LogWarning("RepeatVoiceTextを開始します。");
		m_micEventCtrl.EnvisionSetButtonInteractable(false);
		m_micEventCtrl.TalkButtonActive(false);
		bool result = false;
		AudioSource source = ModelManager.GetAudioSource(SetPlayCharName(PlayData.Instance.m_playCharacterID));
		voicePlaying = true;
		yield return VoiceManager.PlayVoice(SetPlayCharName(PlayData.Instance.m_playCharacterID), textResult.text, source, (bool res) =>
		{
		    result = res;
		});

		waitVoiceEnd();
		//再生中
		do
		{
		    yield return null;
		} while (voicePlaying);

		if (!result)
		{
		    Debug.Log("AzureTTSで音声を再生できませんでした。");
		}
		else
		{
		    Debug.Log("AzureTTS 完了");
		}


		yield return null;
	    }

	    /// <summary>
	    /// Closes the session. It stops the recognizer, builds the end request with the phoneme
	    /// records and speech counts, and computes score and medal when feedback is on. It posts
	    /// the request and deletes the backup only if the post succeeded. It then frees resources,
	    /// reports the speech usage count and loads the result scene.
	    /// </summary>
	    public virtual IEnumerator CommandEnd()
	    {
		JuliusManager.Instance.Stop(false);

		//今回のプレイデータを取得
		PlayData.Instance.StudyEnd = studyEnd;

		//終了の確認通信
		WebApiManager.AiTalkGameEndApiRequest req = new WebApiManager.AiTalkGameEndApiRequest();
		//音素データを送る
		req.phoneameList = PlayData.Instance.GameResult.chatGPTPhonemeList;
		//発話回数
		req.speechCount = PlayData.Instance.AITalk_SpeechCount;
		//最大発話回数
		req.maxSpeech = PlayData.Instance.AITalk_MaxSpeech;

		req.uuid = PlayData.Instance.uuID;


		//フィードバックの有無
		if (isFeedback)
		{
		    // Each turn is worth up to 10 points, 5 for grammar and 5 for content. Example: 6
		    // turns with 45 points give 45 / 60 * 100 = 75, and 6 of 10 allowed turns is a speech
		    // ratio of 60.
		    req.totalScore = PlayData.Instance.AITalk_SC_Score + PlayData.Instance.AITalk_SG_Score;
		    float speechEndRatio = (float)req.speechCount / req.maxSpeech * 100f;

		    int score = req.totalScore;
		    float scoreRatio = score > 0 ? (float)score / (float)(req.speechCount * 10) * 100f : 0f;

		    int medal = 4;

		    req.totalScore = (int)Math.Floor(scoreRatio);
		    // The reported score is floored and capped at 100.
		    if(req.totalScore > 100)
		    {
			req.totalScore = 100;
		    }

		    Debug.LogWarning($"scoreRatio:{req.totalScore} speechRatio:{speechEndRatio} totalScore:{score} speechCount:{req.speechCount} score_sc:{PlayData.Instance.AITalk_SC_Score} score_sg:{PlayData.Instance.AITalk_SG_Score}");

		    // With at least half the allowed turns: 80 or more gives medal 1, 60 to 80 gives 2, 50
		    // to 60 gives 3, less gives 5. From 25 to 50 percent of the turns: a score ratio of 25
		    // or more gives 5, less gives 4. Below 25 percent the medal stays 4. The example above
		    // gets medal 2.
		    if (speechEndRatio >= 50)
		    {
			if (scoreRatio >= 80)
			{
			    //☆1
			    medal = 1;
			}
			else if (scoreRatio >= 60 && scoreRatio < 80)
			{
			    //☆2
			    medal = 2;
			}
			else if (scoreRatio >= 50 && scoreRatio < 60)
			{
			    //☆3
			    medal = 3;
			}
			else
			{
			    //☆5
			    medal = 5;//ハズレの☆なので変更しない方向性
			}
		    }
		    else if (speechEndRatio >= 25)
		    {
			if (scoreRatio >= 25)
			{
			    //☆5
			    medal = 5;
			}
			else
			{
			    //☆4
			    medal = 4;
			}
		    }



		    req.medal = medal;
		}
		else
		{
		    // Sessions without feedback always report 100 and medal 1.
		    req.totalScore = 100;
		    req.medal = 1;
		}


		if (req.phoneameList == null)
		{
		    Debug.Log("音素データがありません");
		}

		bool isError = false;
		yield return WebApiManager.Instance.AiTalkGameEnd(PlayData.Instance.isAffiliationID, PlayData.Instance.isTeachingMaterialsID, req, (WebApiManager.AiTalkGameEndResponse res, WebApiManager.ApiConnection apiRet) =>
		{
		}, (WebApiManager.Error error) =>
		{
		    isError = true;
		});

		// The session ID is cleared whether the post succeeded or not.
		PlayData.Instance.uuID = "";

		if (!isError)
		{
		    // On a failed post the backup stays, so the session can still be recovered later.
		    PlayData.Instance.DeleteBackUpData(PlayData.Instance.isAffiliationID, PlayData.Instance.isTeachingMaterialsID, PlayData.Instance.PlayGameInfo.smallItem.id);
		}

		//メモリ解放
		yield return StartCoroutine(Release());
		// Neither of these is awaited; the scene change below does not wait for the recognizer to
		// clear.
		StartCoroutine(SetDummyStudyEnd());

		StartCoroutine(WaitJuliusClear());

		//interviewはPlayの処理が短くなっているのでここで解決しない段階で情報を取ろうとするとエラーが発生する場合がある
		yield return WebApiManager.Instance.AzureTTSCounter((WebApiManager.AzureTTSCounterResponse res, WebApiManager.ApiConnection apiRet) =>
		{
		    AzureSpeechServiceManager.ClearCount();
		}, (WebApiManager.Error error) =>
		{
		});

		SceneChanger.LoadScene(SceneChanger.Scene.ResultORG, SceneChanger.TransType.EnvisionTalkEnd);
	    }

	    /// <summary>
	    /// The fixed pause in the ending sequence; it lowers waitFlag when the four seconds are
	    /// over.
	    /// </summary>
	    public IEnumerator CommandWait()
	    {
		yield return new WaitForSeconds(4);
		waitFlag = false;
	    }

	    /// <summary>
	    /// Supplies the opening reply for ChatGPTInit. A new session makes a request with no user
	    /// text. A recovered one rebuilds textResult from the last logged line and numbers its
	    /// record. Only success lowers sendEndFlag; an error shows a popup that returns to the boot
	    /// scene.
	    /// </summary>
	    public async void ChatGPTFirstConnection()
	    {
		try
		{
		    if (!_isRecovery)
		    {
			textResult = await chatGPTConnection.RequestAsync(null);
			chatGPTAIPhonemeInfo = new ChatGPTPhonemeInfo();
			chatGPTAIPhonemeInfo.part = 1;
			chatGPTAIPhonemeInfo.recognitionText = textResult.text;
		    }
		    else
		    {
			// The restored text comes from the last log entry, which is the AI line written just
			// before the backup was taken.
			ScenarioData.ScenarioDetails restoreData = m_talkLogList.Last();
			textResult = new ChatGPTConnection.ChatGPTReturnResponseModel();
			textResult.text = restoreData.EnglishText;
			chatGPTAIPhonemeInfo = new ChatGPTPhonemeInfo();
			chatGPTAIPhonemeInfo.part = 1;
			chatGPTAIPhonemeInfo.recognitionText = restoreData.EnglishText;
			chatGPTAIPhonemeInfo.speechOrder = speechOrderCount;
			speechOrderCount++;
		    }


		    sendEndFlag = false;
		}
		catch (Exception ex)
		{
		    Debug.LogError("Error Message: " + ex.Message);
		    PopupManager.ShowErrorPopup("ネットワークに接続できませんでした。", () =>
		    {
			PopupManager.ReleasePopup();
			SceneChanger.LoadScene(SceneChanger.Scene.Boot, SceneChanger.TransType.Base);
		    });
		}
	    }

	    /// <summary>
	    /// Shows the current reply with its speaker's name and queues its emotion, voice and idle
	    /// commands. It logs the reply unless it came from recovery. It then stops the recognizer
	    /// with status Stop and sets Play again before returning, so ExecuteCommand continues.
	    /// </summary>
	    public IEnumerator ChatGPTResultView()
	    {
		//感情
		//1:interest
		//2:joy
		//3:surprise
		//4:acceptance
		//5:apprehension
		//0:unknown
		addEmotionDetails(textResult.emotion);
		m_micEventCtrl.SpeekUpperTextClear();
		m_textControl.SetText(m_micEventCtrl.GetSpeekerText(), PlayData.GetCharName(SetPlayCharName(PlayData.Instance.m_playCharacterID)));
		m_textControl.SetText(m_micEventCtrl.GetUpperTalkTextEn(), textResult.text);
		if (PlayData.Instance.isDebugBuild)
		{
		    m_textControl.SetText(m_micEventCtrl.GetEmotionText(), "emotion：" + textResult.emotion.ToString());
		}


		//プレイしたシナリオに反映させないとログが残らない(復帰用データの読み取りをした場合は文字が取れていない)
		if (!_isRecovery)
		{
		    ScenarioData.ScenarioDetails aiDetails = new ScenarioData.ScenarioDetails();
		    aiDetails.EnglishText = textResult.text;
		    aiDetails.Name = SetPlayCharName(PlayData.Instance.m_playCharacterID);
		    AddLog(aiDetails);
		}

		m_micEventCtrl.SetStatus(EnvisionAITalkButtonController.Status.Stop);

		//画面が重なったりするのでここでストップしておく
		yield return StopJulius();
		//次のシナリオに進む許可
		m_micEventCtrl.SetStatus(EnvisionAITalkButtonController.Status.Play);
		yield return null;
	    }


	    /// <summary>
	    /// Fills the study-end record with middleItemName from PlayData.StudyEnd and fixed values
	    /// of 1 for the talk evaluation and the judgement.
	    /// </summary>
	    private IEnumerator SetDummyStudyEnd()
	    {
		studyEnd.middleItemName = PlayData.Instance.StudyEnd.middleItemName;
		studyEnd.talkEval = 1;
		studyEnd.judgement = 1;

		yield return null;
	    }

	    /// <summary>
	    /// Shows the quest-end animation in front of the other screen parts and releases its prefab
	    /// once it has stopped playing.
	    /// </summary>
	    private IEnumerator QuestEndEffect()
	    {
		//goodWorkオブジェクト
		var goodWork = ResourceAccessor.GetPrefab("root_quest_end_anim_layout_root", transform.Find("Main"));
		goodWork.transform.SetAsLastSibling();

		//終わるまで待つ
		while (goodWork.GetComponent<QuestEndAnimation>().IsPlaying())
		{
		    yield return null;
		}

		// Prefabを使用したので、解放を忘れない
		ResourceAccessor.Clear("root_quest_end_anim_layout_root");
	    }


	    /// <summary>
	    /// Frees popups, all Live2D models, the voice text files and the scenario bundle;
	    /// CommandEnd and Quit call it before leaving the scene.
	    /// </summary>
	    public IEnumerator Release()
	    {
		PopupManager.ReleasePopup();
	
		Debug.Log("ポップアップ破棄完了");

		ModelManager.AllUnLoadLive2DModel();
		Debug.Log("Live2Dモデル破棄完了");

		VoiceText.EndVoiceTextFile();

		Debug.Log("VoiceText終了");

		// シナリオJsonのAssetBundleをUnload
		DataManager.Instance.UnloadScenarioAssetBundle();
		Debug.Log("シナリオJsonのAssetBundleをUnload");

		yield return null;
	    }

	    /// <summary>
	    /// ログにシナリオの情報を追加する
	    /// </summary>
	    /// <param name="details">登録するシナリオ情報</param>
	    protected void AddLog(ScenarioData.ScenarioDetails details)
	    {
		// ログにデータを追加
		m_talkLogList.Add(details);
		// The same entry object goes into both lists, so later edits such as an added translation
		// show in both.
		PlayData.Instance.m_talkLogList.Add(details);
	    }

	    /// <summary>
	    /// 背景コマンドのデータを展開する
	    /// </summary>
	    /// <param name="detail">シナリオデータ</param>
	    /// <param name="rowInfo">展開用データ</param>
	    /// <returns>処理の成否</returns>
	    private bool ExtractBackgroundInfo(ref ScenarioData.ScenarioDetails detail, in string[] rowInfo)
	    {
		// Row layout: BackGround;Name;Position, for example "BackGround;back;BackGround".
		detail.Name = rowInfo[1];
		detail.Position = rowInfo[2];
		return true;
	    }

	    /// <summary>
	    /// 画像コマンドのデータを展開する
	    /// </summary>
	    /// <param name="detail">シナリオデータ</param>
	    /// <param name="rowInfo">展開用データ</param>
	    /// <returns>処理の成否</returns>
	    private bool ExtractImageInfo(ref ScenarioData.ScenarioDetails detail, in string[] rowInfo)
	    {
		// Row layout: Image;Name;Move;Effect;Position.
		detail.Name = rowInfo[1];
		detail.Move = rowInfo[2];
		detail.Effect = rowInfo[3];
		detail.Position = rowInfo[4];
		return true;
	    }

	    /// <summary>
	    /// イントロコマンドのデータを展開する
	    /// </summary>
	    /// <param name="detail">シナリオデータ</param>
	    /// <param name="rowInfo">展開用データ</param>
	    /// <returns>処理の成否</returns>
	    private bool ExtractIntroInfo(ref ScenarioData.ScenarioDetails detail, in string[] rowInfo)
	    {
		// Row layout: Intro;JapaneseText;Wait, where Wait "1" blocks.
		detail.JapaneseText = rowInfo[1];
		detail.IsWait = rowInfo[2].Equals("1");
		return true;
	    }

	    /// <summary>
	    /// キャラコマンドのデータを展開する
	    /// </summary>
	    /// <param name="detail">シナリオデータ</param>
	    /// <param name="rowInfo">展開用データ</param>
	    /// <returns>処理の成否</returns>
	    private bool ExtractCharaInfo(ref ScenarioData.ScenarioDetails detail, in string[] rowInfo)
	    {
		// Row layout: Char;Name;Motion;Move;Effect;Position;Wait.
		// "Char;EmmyTeacher;F01W01;In;Fade;Center;1" fades the model in at Center and blocks.
		detail.Name = rowInfo[1];
		detail.Motion = rowInfo[2];
		detail.Move = rowInfo[3];
		detail.Effect = rowInfo[4];
		detail.Position = rowInfo[5];
		detail.IsWait = rowInfo[6].Equals("1");

		return true;
	    }

	    /// <summary>
	    /// 文章コマンドのデータを展開する
	    /// </summary>
	    /// <param name="detail">シナリオデータ</param>
	    /// <param name="rowInfo">展開用データ</param>
	    /// <returns>処理の成否</returns>
	    private bool ExtractSentenceInfo(ref ScenarioData.ScenarioDetails detail, in string[] rowInfo)
	    {
		// Row layout: Sentence;Name;Japanese;English;VoiceText;JuliusText;Wait, with an optional
		// eighth field for a voice file.
		detail.Name = rowInfo[1];
		detail.JapaneseText = rowInfo[2];
		detail.EnglishText = rowInfo[3];
		detail.VoiceText = rowInfo[4];
		detail.JuliusText = rowInfo[5];
		detail.IsWait = rowInfo[6].Equals("1");
		if (rowInfo.Length >= 8)
		{
		    detail.VoiceFile = rowInfo[7];
		}

		return true;
	    }

            /// <summary>
            /// ランダム文章コマンドのデータを展開する
            /// </summary>
            /// <param name="detail">シナリオデータ</param>
            /// <param name="rowInfo">展開用データ</param>
            /// <returns>処理の成否</returns>
            private bool ExtractRondomSentenceInfo(ref ScenarioData.ScenarioDetails detail, in string[] rowInfo)
            {
                // Same as Sentence plus a percentage and a label. float.Parse follows the current
                // culture, and the voice file becomes the optional tenth field.
                detail.Name = rowInfo[1];
                detail.JapaneseText = rowInfo[2];
                detail.EnglishText = rowInfo[3];
                detail.VoiceText = rowInfo[4];
                detail.JuliusText = rowInfo[5];
                detail.IsWait = rowInfo[6].Equals("1");
                detail.Percentage = float.Parse(rowInfo[7]);
                detail.Label = rowInfo[8];
                if (rowInfo.Length >= 10)
                {
                    detail.VoiceFile = rowInfo[9];
                }

                return true;
            }

            /// <summary>
            /// ラベルコマンドのデータを展開する
            /// </summary>
            /// <param name="detail">シナリオデータ</param>
            /// <param name="rowInfo">展開用データ</param>
            /// <returns>処理の成否</returns>
            private bool ExtractLabelInfo(ref ScenarioData.ScenarioDetails detail, in string[] rowInfo)
	    {
		// Row layout: Label;Name.
		detail.Name = rowInfo[1];
		return true;
	    }

	    /// <summary>
	    /// 選択肢コマンドのデータを展開する
	    /// </summary>
	    /// <param name="detail">シナリオデータ</param>
	    /// <param name="rowInfo">展開用データ</param>
	    /// <returns>処理の成否</returns>
	    private bool ExtractSwitchInfo(ref ScenarioData.ScenarioDetails detail, in string[] rowInfo)
	    {
		// Row layout: Switch;Name;Hidden;Japanese;English;VoiceText;JuliusText;Label;Point;Random,
		// with an optional speech ID. A non-numeric point becomes 0, and "-" also turns off the
		// switch counter flag.
		detail.Name = rowInfo[1];
		detail.IsHidden = rowInfo[2].Equals("1");
		detail.JapaneseText = rowInfo[3];
		detail.EnglishText = rowInfo[4];
		detail.VoiceText = rowInfo[5];
		detail.JuliusText = rowInfo[6];
		detail.Label = rowInfo[7];
		detail.IsRandom = rowInfo[9].Equals("1");
		if (rowInfo.Length >= 11)
		{
		    detail.speechID = int.Parse(rowInfo[10]);
		}
		if (!int.TryParse(rowInfo[8], out detail.Point))
		{
		    detail.Point = 0;
		    if (rowInfo[8].Equals("-"))
		    {
			detail.addSwitchCntFlag = false;
		    }
		}
		return true;
	    }

	    /// <summary>
	    /// 移動コマンドのデータを展開する
	    /// </summary>
	    /// <param name="detail">シナリオデータ</param>
	    /// <param name="rowInfo">展開用データ</param>
	    /// <returns>処理の成否</returns>
	    private bool ExtractGoToInfo(ref ScenarioData.ScenarioDetails detail, in string[] rowInfo)
	    {
		// Row layout: GoTo;Label.
		detail.Label = rowInfo[1];
		return true;
	    }

	    /// <summary>
	    /// エフェクトコマンドのデータを展開する
	    /// </summary>
	    /// <param name="detail">シナリオデータ</param>
	    /// <param name="rowInfo">展開用データ</param>
	    /// <returns>処理の成否</returns>
	    private bool ExtractEffectInfo(ref ScenarioData.ScenarioDetails detail, in string[] rowInfo)
	    {
		// Row layout: Effect;Name;Wait.
		detail.Effect = rowInfo[1];
		detail.IsWait = rowInfo[2].Equals("1");
		return true;
	    }

	    /// <summary>
	    /// ヘルプコマンドのデータを展開する
	    /// </summary>
	    /// <param name="detail">シナリオデータ</param>
	    /// <param name="rowInfo">展開用データ</param>
	    /// <returns>処理の成否</returns>
	    private bool ExtractHelpInfo(ref ScenarioData.ScenarioDetails detail, in string[] rowInfo)
	    {
		// Row layout: Help;Name;Expression;Motion;Move.
		detail.Name = rowInfo[1];
		detail.Expression = rowInfo[2];
		detail.Motion = rowInfo[3];
		detail.Move = rowInfo[4];
		return true;
	    }

	    /// <summary>
	    /// ヘルプ用文章コマンドのデータを展開する
	    /// </summary>
	    /// <param name="detail">シナリオデータ</param>
	    /// <param name="rowInfo">展開用データ</param>
	    /// <returns>処理の成否</returns>
	    private bool ExtractHelpSentenceInfo(ref ScenarioData.ScenarioDetails detail, in string[] rowInfo)
	    {
		// The speaker is always the current character, whatever the row holds.
		detail.Name = SetPlayCharName(PlayData.Instance.m_playCharacterID);
		detail.JapaneseText = rowInfo[1];
		detail.IsWait = rowInfo[2].Equals("1");
		return true;
	    }


	    /// <summary>
	    /// 感情の数値によってアニメーション名を変化させる
	    /// </summary>
	    /// <param name="emotionIndex">感情</param>
	    /// <returns>キャラクターのファイル名</returns>
	    private string getEmotionMotion(int emotionIndex)
	    {
		// Maps the reply's emotion index to a motion file: 1 to F01M05, 2 to F02M03, 3 to F06M16,
		// 4 to F01M02, 5 to F06M09. Any other value, including 0 and -1, gives F01M01.
		string fileName;

		switch (emotionIndex)
		{
		    case 1:
			Debug.Log("emotion : Interest");
			fileName = "F01M05";
			break;
		    case 2:
			Debug.Log("emotion : Joy");
			fileName = "F02M03";
			break;
		    case 3:
			Debug.Log("emotion : Surprise");
			fileName = "F06M16";
			break;
		    case 4:
			Debug.Log("emotion : Acceptance");
			fileName = "F01M02";
			break;
		    case 5:
			Debug.Log("emotion : Apprehension");
			fileName = "F06M09";
			break;
		    case 0:
		    case -1:
		    default:
			Debug.Log("emotion : Default");
			fileName = "F01M01";
			break;
		};

		return fileName;
	    }

	//================================
	// ジュリアス制御関連
	//================================
	/// <summary>
	/// ジュリアス起動コルーチン
	/// </summary>
	/// <returns></returns>
	public IEnumerator startJulius()
	    {
		// Coroutine form of StartJulius: it starts recognition and the level meter, then ends
		// after one frame.
		JuliusManager.Instance.StartJulius(false);
		StartCoroutine(m_micEventCtrl.MetaerGage());
		Debug.Log("-- 音声入力受付開始 --");

		yield return null;
	    }


	    public IEnumerator StopJulius()
	    {
		// Acts only while the recognizer is started or recognising. Input is off until it returns
		// to Initialize, so taps made during the stop are ignored.
		if (JuliusManager.GetStatus() == JuliusManager.Status.Start || JuliusManager.GetStatus() == JuliusManager.Status.Recognition)
		{
		    m_eventSystem.enabled = false;
		    Debug.Log("■ Juliusを停止 ■");
		    JuliusManager.Instance.Stop(false);
		    //停止するまで待つ
		    while (JuliusManager.GetStatus() != JuliusManager.Status.Initialize)
		    {
			yield return null;
		    }
		    m_eventSystem.enabled = true;
		}

		yield return null;
	    }

	    /// <summary>
	    /// Opens the conversation log with m_talkLogList and waits until the log object is
	    /// destroyed. It then waits half a second and releases the prefab.
	    /// </summary>
	    public IEnumerator OpenLog()
	    {
		Debug.LogWarning("start OpenLog");
		var logObj = ResourceAccessor.GetPrefab("root_envision_quest_conv_log_layout_root", transform.Find("Main"));
		logObj.transform.SetAsLastSibling();
		logObj.transform.localPosition = new UnityEngine.Vector3(0f, 0f, 0f);
		logObj.transform.localScale = new UnityEngine.Vector3(1f, 1f, 1f);

		Debug.LogWarning("OpenLog : SetTexture");
		Debug.LogWarning("OpenLog : SetLogList");
		logObj.GetComponent<EnvisionLogControl>().SetLogList(m_talkLogList);

		while (logObj!=null)
		{
		    yield return null;
		}
		Debug.LogWarning("OpenLog : wait End");
		yield return new WaitForSeconds(0.5f);

		ResourceAccessor.Clear("root_envision_quest_conv_log_layout_root");
	    }

	    // ポーズ
	    public IEnumerator Pause(bool isPlaySE = true)
	    {

		// Stop status holds ExecuteCommand after its current command; the recognizer stops before
		// the optional button sound plays.
		m_micEventCtrl.SetStatus(EnvisionAITalkButtonController.Status.Stop);

		yield return StopJulius();
		if (isPlaySE)
		{
		    SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
		}
	    }

	    public void StartJulius()
	    {
		// Starts recognition and the level meter together, as CommandRecord does in automatic
		// mode.
		JuliusManager.Instance.StartJulius(false);
		StartCoroutine(m_micEventCtrl.MetaerGage());
		Debug.Log("-- 音声入力受付開始 --");
	    }


	    /// <summary>
	    /// Restores the mic controller after a pause. Speak status returns when a Record command is
	    /// current or push-to-talk is on. Recognition restarts only in automatic mode during a
	    /// Record; push-to-talk only gets its mic mode back.
	    /// </summary>
	    public void Resume()
	    {
		Debug.Log("Resumeで復帰");
		m_micEventCtrl.SetStatus();
		if ("Record".ToLower().Equals(m_scenarioDetails.Command.ToLower()) || !PlayData.Instance.isVoiceRecognitionSwitchingEnabled)
		{
		    m_micEventCtrl.SetStatus(EnvisionAITalkButtonController.Status.Speak);
		}
		// 音声入力中なら音声入力を再開する
		if (PlayData.Instance.isVoiceRecognitionSwitchingEnabled)
		{
		    if ("Record".ToLower().Equals(m_scenarioDetails.Command.ToLower()))
		    {
			StartJulius();
		    }
		}
		else
		{
		    m_micEventCtrl.ChangeMicStatus(EnvisionAITalkButtonController.MicStatus.push, false);
		}
	    }

	    /// <summary>
	    /// Queues the next turn: Record, then a waiting motion, then Send. With isOnceMore the
	    /// motion is left out, as used by the debug Try path.
	    /// </summary>
	    private void addRecordDetails( bool isOnceMore = false )
	    {
	ScenarioData.ScenarioDetails data = new ScenarioData.ScenarioDetails();
	    data.Command = "Record";
	    m_scenarioData.ScenarioList.Add(data);

	    if(!isOnceMore)
	    {
		data = new ScenarioData.ScenarioDetails();
		data.Command = "Char";
		data.Name = SetPlayCharName(PlayData.Instance.m_playCharacterID);

		//録音リトライまでにはF06M05を設定しておく
		data.Motion = "F06M05";

		data.Move = "";
		data.Effect = "";
		data.Position = "";
		data.IsWait = false;
		m_scenarioData.ScenarioList.Add(data);
		}

            data = new ScenarioData.ScenarioDetails();
	    data.Command = "Send";
	    m_scenarioData.ScenarioList.Add(data);
	}

	    /// <summary>
	    /// Queues a retry after an empty transcript: the retry motion, Record, the waiting motion
	    /// and Send. It lowers sendEndFlag so the current Send command ends.
	    /// </summary>
	    private void addRetryRecordDetails( )
	    {
		//もう一度録音してくださいにモーションを変更する
		ScenarioData.ScenarioDetails retryData = new ScenarioData.ScenarioDetails();
		retryData.Command = "Char";
		retryData.Name = SetPlayCharName(PlayData.Instance.m_playCharacterID);
		retryData.Motion = "F02W01";
		retryData.Move = "";
		retryData.Effect = "";
		retryData.Position = "";
		retryData.IsWait = false;
		m_scenarioData.ScenarioList.Add(retryData);

		//録音のやり直しを追加
		retryData = new ScenarioData.ScenarioDetails();
		retryData.Command = "Record";
		m_scenarioData.ScenarioList.Add(retryData);

				//録音リトライまでにはF06M05を設定しておく
		retryData = new ScenarioData.ScenarioDetails();
		retryData.Command = "Char";
		retryData.Name = SetPlayCharName(PlayData.Instance.m_playCharacterID);
		retryData.Motion = "F06M05";
		retryData.Move = "";
		retryData.Effect = "";
		retryData.Position = "";
		retryData.IsWait = false;
		m_scenarioData.ScenarioList.Add(retryData);

		//送信
		retryData = new ScenarioData.ScenarioDetails();
		retryData.Command = "Send";
		m_scenarioData.ScenarioList.Add(retryData);

		sendEndFlag = false;
	    }

	    private void addEmotionDetails( int emotionIndex )
	    {
	// Queues the reply's emotion motion, a Voice command and a Char command that returns the
	// character to F02W01; ChatGPTResultView and CommandSend call this for every reply.
	ScenarioData.ScenarioDetails emotionData = new ScenarioData.ScenarioDetails();
	    emotionData.Command = "Char";
	    emotionData.Name = SetPlayCharName(PlayData.Instance.m_playCharacterID);
	    emotionData.Motion = getEmotionMotion(emotionIndex);
	    emotionData.Move = "";
	    emotionData.Effect = "";
	    emotionData.Position = "";
	    emotionData.IsWait = false;
	    m_scenarioData.ScenarioList.Add(emotionData);

	    //Voice部分
	    emotionData = new ScenarioData.ScenarioDetails();
	    emotionData.Command = "Voice";
	    m_scenarioData.ScenarioList.Add(emotionData);

	    //待機モーションに戻す
	    emotionData = new ScenarioData.ScenarioDetails();
	    emotionData.Command = "Char";
	    emotionData.Name = SetPlayCharName(PlayData.Instance.m_playCharacterID);
	    emotionData.Motion = "F02W01";
	    emotionData.Move = "";
	    emotionData.Effect = "";
	    emotionData.Position = "";
	    emotionData.IsWait = false;
	    m_scenarioData.ScenarioList.Add(emotionData);
	    }

	    private void addEndDetail()
	    {
	//喋り終わるまで待ち受ける
	ScenarioData.ScenarioDetails emotionData = new ScenarioData.ScenarioDetails();
	    emotionData.Command = "Char";
	    emotionData.Name = SetPlayCharName(PlayData.Instance.m_playCharacterID);
	    emotionData.Motion = "F02M03";
	    emotionData.Move = "";
	    emotionData.Effect = "";
	    emotionData.Position = "";
	    emotionData.IsWait = true;
	    m_scenarioData.ScenarioList.Add(emotionData);

	    emotionData = new ScenarioData.ScenarioDetails();
	    emotionData.Command = "Wait";
	    m_scenarioData.ScenarioList.Add(emotionData);

	    emotionData = new ScenarioData.ScenarioDetails();
	    emotionData.Command = "Char";
	    emotionData.Name = SetPlayCharName(PlayData.Instance.m_playCharacterID);
	    emotionData.Motion = "F02W01";
	    emotionData.Move = "";
	    emotionData.Effect = "";
	    emotionData.Position = "";
	    emotionData.IsWait = false;
	    m_scenarioData.ScenarioList.Add(emotionData);

	    emotionData = new ScenarioData.ScenarioDetails();
	    emotionData.Command = "End";
	    m_scenarioData.ScenarioList.Add(emotionData);

	    }

	    /// <summary>
	    /// ポップアップが出ているかどうか
	    /// </summary>
	    /// <returns></returns>
	    public bool IsPopupExist()
	    {
		// True while a popup is open or a loaded resource with this name exists.
		return PopupManager.IsExistPopUp() || ResourceAccessor.Exist("root_quest_conv_log_layout_root");
	    }

	    public void QuitQuest()
	    {
		// Leaves the lesson without posting results or deleting the backup.
		StartCoroutine(Quit());
	    }

	    private IEnumerator Quit()
	    {
		JuliusManager.Instance.Stop(false);
		yield return StartCoroutine(Release());

		StartCoroutine(SetDummyStudyEnd());
		yield return null;

		// Sets the page flags that the home scene reads before it is loaded.
		PlayData.Instance.isPageTop = PlayData.Category.Non;
		PlayData.Instance.isPageTopORG = true;
		SceneChanger.LoadScene(SceneChanger.Scene.Home, SceneChanger.TransType.Loading);
	    }

	    /// <summary>
	    /// キャラIDをスクリプトコマンドにあるような名前に変換する
	    /// </summary>
	    /// <param name="charID"></param>
	    /// <returns></returns>
	    public string SetPlayCharName(int charID)
	    {
		string returnString;

		switch (charID)
		{
		    case 1:
			//アリシア・カー
			returnString = "Alicia";
			break;
		    case 2:
			//エミー
			returnString = "Emmy";
			break;
		    case 3:
			//ラルフ
			returnString = "Ralph";
			break;
		    case 4:
			//リンジー
			returnString = "Lindsey";
			break;
		    case 5:
			//ダニエル
			returnString = "Daniel";
			break;
		    case 6:
			//アリシア・カー
			returnString = "AliciaUniform";
			break;
		    case 7:
			//リンジー
			returnString = "LindseyCasual";
			break;
		    case 8:
			//テッド
			returnString = "Ted";
			break;
		    case 9:
			//エミー（先生）
			returnString = "EmmyTeacher";
			break;
		    case 10:
			//アリシアスーツ
			returnString = "AliciaSuit";
			break;
		    case 11:
			//エミー（ブラウン）
			returnString = "EmmyScarf";
			break;
		    case 12:
			//アリシア（ブルー）
			returnString = "AliciaScarf";
			break;
		    case 13:
			//ジョン
			returnString = "John";
			break;
		    case 14:
			returnString = "Geppetto";
			break;

		    default:
			returnString = "";
			break;
		}
		return returnString;
	    }

	    public IEnumerator WaitJuliusClear()
	    {
		// Clears the recognizer and waits until it reports Uninitialize.
		JuliusManager.Instance.Clear();

		//julius停止まで待つ
		while (JuliusManager.GetStatus() != JuliusManager.Status.Uninitialize)
		{
		    yield return null;
		}
		Debug.Log("Julius解放完了");
	    }

	    public string GetScenarioCommand()
	    {
		// Lower-cased so callers can compare it with lower-case literals.
		return m_scenarioDetails.Command.ToLower();
	    }


	///フィードバック用の評価追加
	private void AddSentenceAdvice(string title, string englishText, string japaneseText, int point, int maxPoint, bool isGrammar)
	{
	    // Adds one advice entry to the current player record. The grammar flag decides whether
	    // point and maximum fill the grammar fields or the content fields.
	    SentenceAIAdvice advice = new SentenceAIAdvice();

	    advice.adviceTitle = title;
	    advice.adviceEnglishText = englishText;
	    advice.adviceJapaneseText = japaneseText;

	    if (isGrammar)
	    {
		advice.grammarPoint = point;
		advice.grammarMaxPoint = maxPoint;
	    }
	    else
	    {
		advice.contentPoint = point;
		advice.contentMaxPoint = maxPoint;
	    }
	    //GrammarAndConversationAdvice 文法・会話のポイント
	    //WaysToExpand 表現の幅を広げる
	    phonemeInfo.SentenceAIAdvicesList.Add(advice);
	}

	/// <summary>
	/// Opening-stage settings from the prompt JSON: the prompt and the last question, both passed
	/// to the chat connection.
	/// </summary>
	[Serializable]
	public class First
	{
	    public string prompt;
	    public string last_question;
	}

	/// <summary>
	/// Second-stage settings. max_count is kept as a string and parsed with int.Parse in Start
	/// after commas are removed.
	/// </summary>
	[Serializable]
	public class Second
	{
	    public string prompt;
	    public string max_count;
	}

	/// <summary>
	/// Top-level prompt JSON. logit_bias is filled by hand after parsing, and speech_size keeps -1
	/// when the key is absent.
	/// </summary>
	[Serializable]
	public class LoadData
	{
	    public string defaultCharacter;
	    public First first;
	    public Second second;
	    public Dictionary<int, int> logit_bias;
	    public float temperature;
	    public string model = "";
	    public int speech_size = -1;
	}

	/// <summary>
	/// Prompt set for feedback or translation; a temperature of -1 means the key was absent, and
	/// Start replaces it with 1.
	/// </summary>
	[Serializable]
	public class FeedbackPrompt
	{
	    public string system_prompt;
	    public string user_prompt;
	    public float temperature = -1;
	}

	/// <summary>
	/// Transcription prompt text plus fallback utterances used when the speech-to-text result only
	/// repeats the prompt.
	/// </summary>
	[Serializable]
	public class TranscriptionPrompt
	{
	    public string prompt = "";
	    public List<string> user_speech;
	}

	/// <summary>
	/// Shape of the NG-word asset read in Start.
	/// </summary>
	[Serializable]
	public class ForbiddenWord
	{
	    public List<string> forbidden_word;
	}
}
}
