/*
 * Sends a running conversation to a chat-completion endpoint and, for each user turn, can run a
 * feedback pass and a translation pass over it. The constructor decrypts the API keys, builds the
 * request headers, loads the forbidden-word list and the filter replies, and seeds the message
 * list with the first system prompt. RequestAsync appends the user turn and posts the whole
 * history. It then checks for forbidden words and may call EnglishFeedbackResponse and
 * TranslationFeedbackResponse, which both send through ApiSend. When a reply contains
 * lastQuestion, the system prompt is swapped for the second one and part becomes 1, so later
 * requests also carry logit_bias. The fields retryCount and dataMissingRetryCount are shared by
 * all these methods, and each success resets them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Text;
using SuperJsonOutput;
using TelvaVex.Utils;
using TelvaVex.JsonObj;
using TelvaVex.Const;
using TelvaVex.Network;
using BestHTTP;
using UnityEngine;
using UnityEngine.UI;
using Envision.WebServer.Common.Consts;
using UnityEngine.Networking;
using Cysharp.Threading.Tasks;
using UnityEngine.Assertions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Text.RegularExpressions;
using Project.Common;
using System.Collections;
using Project.Study.AITalk;
using static Envision_PopupController;
using static Project.Common.WebApiManager;
using System.Text.RegularExpressions;
using static Project.Common.WebApiResponseV2;

public class ChatGPTConnection : MonoBehaviour
{
    //流れ
    // Part を 0 に設定
    // （リクエスト）firstPromptMessage ＋ 今まで話した分   ----→   （レスポンス）テキスト＋終了かどうか
    // lastQuestion を返したら、 Partを 1に設定← メソッド内で行う
    // （リクエスト）secondPromptMessage ＋ 今まで話した分  ----→   （レスポンス）テキスト＋終了かどうか
    // 設定回数に達したら終了する
    //
    // secondPromptMessage・・・ここ以降は、logitBiasを入れる

    #region 変数

    [Serializable]
    public class ChatGPTMessageModel
    {
        /// <summary>
        /// Holds "system" for prompts and "user" for player turns; assistant messages keep whatever
        /// role the reply carried.
        /// </summary>
        public string role;
        public string content;
    }

    [Serializable]
    public class ChatGPTCompletionRequestModel
    {
        public string model;
        public List<ChatGPTMessageModel> messages;
        public float temperature;
        /// <summary>
        /// Maps token ids to bias values. It stays null while part is 0, and the serializer
        /// settings used here then leave it out of the JSON.
        /// </summary>
        public Dictionary<int, int> logit_bias;
    }


    [Serializable]
    public class ChatGPTResponseModel
    {
        public string id;
        /// <summary>
        /// Prefixed with @ because object is a C# keyword; the JSON field name stays "object".
        /// </summary>
        public string @object;
        public int created;
        public Choice[] choices;
        public Usage usage;

        [Serializable]
        public class Choice
        {
            public int index;
            public string finish_reason;
            public ChatGPTMessageModel message;
        }

        [Serializable]
        public class Usage
        {
            public int prompt_tokens;
            public int completion_tokens;
            public int total_tokens;
        }
    }

    [Serializable]
    public class ChatGPTReturnResponseModel
    {
        public string text;
        public bool isCheck;
        /// <summary>
        /// Stays -1 when the reply carries no emotion; RequestAsync sets 10 for turns blocked by
        /// the filter.
        /// </summary>
        public int emotion = -1;

    }

    [Serializable]
    public class ContentsFilterMessage
    {
        /// <summary>
        /// One of these lines is picked at random as the character's reply when a turn is blocked.
        /// </summary>
        public List<string> error_messages;
    }

    [Serializable]
    public class AESKey
    { 
        /// <summary>
        /// Key and IV arrive as strings and are turned into UTF-8 bytes before AES.MyDecrypt uses
        /// them.
        /// </summary>
        public string key;
        public string iv;
    }

    [Serializable]
    public class ForbiddenWord
    {
        /// <summary>
        /// The entries are joined with "|" into one regex alternation by IsNgWordCheck(string).
        /// </summary>
        public List<string> forbidden_word;
    }

    private readonly string _encryptedApiKey = "";

    private string _apiKey = "";
    /// <summary>
    /// Allows up to five attempts per request (counts 0 through 4) before the retry popup is shown.
    /// </summary>
    private readonly int MAX_RETRIES = 4;
    /// <summary>
    /// Applied to UnityWebRequest.timeout, which is measured in seconds.
    /// </summary>
    private readonly int TIME_OUT = 5;
    /// <summary>
    /// With a value of 1, a feedback or translation reply with missing keys is requested at most
    /// twice before InterruptionPopup.
    /// </summary>
    private readonly int DATA_MISSING_MAX_RETRIES = 1;
    /// <summary>
    /// Shared by RequestAsync, ApiSend and the feedback methods. Each success sets it back to 0 so
    /// the next request starts with a full budget.
    /// </summary>
    private int retryCount = 0;
    private int dataMissingRetryCount = 0;
    private ChatGPTMessageModel firstPromptMessage;
    /// <summary>
    /// When a reply contains this text, the conversation moves to the second prompt.
    /// </summary>
    public string lastQuestion;
    private ChatGPTMessageModel secondPromptMessage;
    /// <summary>
    /// Hands out the live list itself, so changes made by callers change the history that the next
    /// request sends.
    /// </summary>
    public List<ChatGPTMessageModel> GetMessageList
    {
        get { return _messageList; }
        set { _messageList = value; }
    }

    private List<ChatGPTMessageModel> _messageList = new List<ChatGPTMessageModel>();

    private string _model = "";

    /// <summary>
    /// isCheckFinish compares the user-turn counter against this limit.
    /// </summary>
    public int maxCount;

    public Dictionary<int, int> logitBias;

    /// <summary>
    /// Only 0 and 1 produce a request body; 1 adds logitBias.
    /// </summary>
    public int Part
    {
        get {  return part; }
        set { part = value; }
    }
    /// <summary>
    /// Counts user turns sent with a message; RequestAsync increments it before each such request.
    /// </summary>
    public int Count
    {
        get { return _count; }
        set { _count = value; }
    }

    [SerializeField] public int part;
    private string _feedbackData = "";
    private string _feedbackJPData = "";
    private string _feedbackSystemPrompt = "";
    private string _feedbackUserPrompt = "";
    private string _feedbackUserPromptJP = "";
    public float _temperature;
    /// <summary>
    /// Stays null when no forbidden-word asset is present, and the local word check then always
    /// passes.
    /// </summary>
    ForbiddenWord _forbiddenWord = null;
    int _count = 0;
    ContentsFilterMessage _contentsFilterMessage = null;  
    float _promptTemperature = 0f;
    float _promptJPTemperature = 0f;
    /// <summary>
    /// Holds the blocked flag of the most recent RequestAsync and is read through IsNgWordCheck().
    /// </summary>
    private bool _isNgWordCheck = false;

    /// <summary>
    /// Holds parsed feedback keys such as SG, SC, FB, CR and OE, plus the _JP keys that the
    /// translation pass adds. It is replaced at the start of every RequestAsync.
    /// </summary>
    Dictionary<string, string> _allFeedbackData = new Dictionary<string, string>();
    Dictionary<string, string> _feedbackTranslationData = new Dictionary<string, string>();
    /// <summary>
    /// Headers for the main chat request.
    /// </summary>
    Dictionary<string, string> _headers = new Dictionary<string, string>();
    /// <summary>
    /// Headers for the feedback requests. They stay empty unless a feedback prompt was given to the
    /// constructor.
    /// </summary>
    Dictionary<string, string> _feedbackHeaders = new Dictionary<string, string>();
    #endregion

    #region 初期処理

    public ChatGPTConnection(string first_prompt, string second_prompt, string last_question, Dictionary<int, int> logit_bias, int max_count, float temperature, string model = "", EnvisionAITalkMainController.FeedbackPrompt feedback_prompt = null, EnvisionAITalkMainController.FeedbackPrompt feedback_prompt_jp = null)
    {
       //APIKey

        _encryptedApiKey = GetResponse();
       
        // The first prompt sits at index 0 of the history; setSecondPrompt later replaces exactly
        // that slot.
        firstPromptMessage = new ChatGPTMessageModel()
        {
            role = "system",
            content = first_prompt
            
        };

        secondPromptMessage = new ChatGPTMessageModel
        {
            role = "system",
            content = second_prompt
        };

        _messageList.Add(firstPromptMessage);
        lastQuestion = last_question;
        maxCount = max_count;
        // Sent only after part switches to 1.
        logitBias = logit_bias;
       

       

        _temperature = temperature;

        // The key material for the main API key is read as JSON into the key and iv fields.
        AESKey aes_key = JsonUtility.FromJson<AESKey>(DataManager.Instance.GetChatGPTAESKey().ToString());
        TextAsset contentsFilterText = DataManager.Instance.GeAzureContentsFilter();

        // Without this asset, blocked turns fall back to an empty reply text.
        if (contentsFilterText != null)
        {
            _contentsFilterMessage = JsonConvert.DeserializeObject<ContentsFilterMessage>(contentsFilterText.ToString());
        }

        var aeskey = aes_key.key;
        var aesIv = aes_key.iv;

        byte[] key = System.Text.Encoding.UTF8.GetBytes(aeskey);
        byte[] iv = System.Text.Encoding.UTF8.GetBytes(aesIv);

        // Decrypts whichever encrypted key GetResponse picked for the configured model type.
        _apiKey = AES.MyDecrypt(_encryptedApiKey, key, iv);

        _model = PlayData.Instance.GetLLMModel();
        _count = 0;

        

        Debug.Log("モデル:" + _model);

        // The forbidden-word list is optional.
        TextAsset tx_ng_word = DataManager.Instance.GetNGWord();
        if (tx_ng_word != null)
        {
            _forbiddenWord = JsonConvert.DeserializeObject<ForbiddenWord>(tx_ng_word.ToString());
        }
        else
        {
            _forbiddenWord = null;
        }

        // Every main request carries the decrypted key as a Bearer token.
        _headers = new Dictionary<string, string>
        {
            { "Authorization", "Bearer " + _apiKey },
            {"Content-type", "application/json; charset=utf-8" },
            {"X-Slack-No-Retry", "1" }
        };

        // Either prompt alone is enough to build feedback headers. The English pass still runs
        // only when the system prompt is set, as RequestAsync checks.
        bool hasFeedbackPrompt = false;
        if (feedback_prompt != null)
        {
            _feedbackSystemPrompt = feedback_prompt.system_prompt;
            _feedbackUserPrompt = feedback_prompt.user_prompt;
            _promptTemperature = feedback_prompt.temperature;
            hasFeedbackPrompt = true;
        }

        if (feedback_prompt_jp != null)
        {
            _feedbackUserPromptJP = feedback_prompt_jp.user_prompt;
            _promptJPTemperature = feedback_prompt_jp.temperature;
            hasFeedbackPrompt = true;
        }

        if (hasFeedbackPrompt) 
        {
            // The feedback key is chosen by its own model-type setting and decrypted with a
            // separate AES key, so feedback can use a different provider than the chat.
            string feedback_response = GetFeedBackResponse();
            AESKey feedbackAesKey = JsonUtility.FromJson<AESKey>(DataManager.Instance.GetTalkFeedbackAESKey().ToString());

            aeskey = feedbackAesKey.key;
            aesIv = feedbackAesKey.iv;

            key = System.Text.Encoding.UTF8.GetBytes(aeskey);
            iv = System.Text.Encoding.UTF8.GetBytes(aesIv);

            string _feedbackApiKey = AES.MyDecrypt(feedback_response, key, iv);

            _feedbackHeaders = new Dictionary<string, string>
            {
                { "Authorization", "Bearer " + _feedbackApiKey },
                {"Content-type", "application/json; charset=utf-8" },
                {"X-Slack-No-Retry", "1" }
            };

        }

        // Debug Log

        Debug.Log("FBsystem:" + _feedbackSystemPrompt);
            Debug.Log("FBUser" + _feedbackUserPrompt);
            Debug.Log("FBTemperature" + _promptTemperature.ToString());
            Debug.Log("FBUserJp" + _feedbackUserPromptJP);
            Debug.Log("FBTemperatureJp" + _promptJPTemperature.ToString());


        // Publishes the turn limit for other screens.
        PlayData.Instance.AITalk_MaxSpeech = max_count;
    }

    #endregion

    #region 通常のチャット
    /// <summary>
    /// Produces the character's next line. It appends the user turn, posts the full history, then
    /// either returns a canned filter reply or parses the assistant message. In both cases it
    /// checks for lastQuestion and the turn limit.
    /// </summary>
    public async UniTask<ChatGPTReturnResponseModel> RequestAsync(
        string userMessage = null)
    {
        var feedbackAPI = PlayData.Instance.GetApiNameLLM();
        Debug.LogWarning("API:" + feedbackAPI);

        // Clears the per-turn state so that stale feedback from the previous turn cannot be read
        // after this call.
        _feedbackData = "";
        _feedbackJPData = "";
        _isNgWordCheck = false;
        _allFeedbackData = new Dictionary<string, string>();
        _feedbackTranslationData = new Dictionary<string, string>();
        dataMissingRetryCount = 0;

        // A null message sends the history without a new user turn, for example to get the opening
        // line. It neither counts toward maxCount nor increments _count.
        if (userMessage != null)
        {
            _count++;
            _messageList.Add(new ChatGPTMessageModel()
            {
                role = "user",
                content = userMessage
            });
        }

        ChatGPTCompletionRequestModel completionRequest = null;

        // Before the last question has been asked, the request has no logit_bias.
        if (part == 0)
        {
            completionRequest = new ChatGPTCompletionRequestModel()
            {
                model = _model,
                messages = _messageList,
                temperature = _temperature
            };
        }
        else if (part == 1)
        {
            completionRequest = new ChatGPTCompletionRequestModel()
            {
                model = _model,
                messages = _messageList,
                temperature = _temperature,
                logit_bias = logitBias
            };
        }

        // JsonUtility does not serialize Dictionary fields, so the body is written by Json.NET,
        // which sends logit_bias and leaves it out while it is null.
        var bodyJson = JsonConvert.SerializeObject(completionRequest, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });

        Debug.Log("自分: " + userMessage);
        Debug.Log("モデル:" + _model);

        bool isNgWordCheck = false;

        string text = "";
        string data = "";
        // A retry popup that is accepted sets the count back to 0, so this loop can run any number
        // of rounds.
        while (retryCount <= MAX_RETRIES)
        {
            // A fresh request object is built for each attempt and disposed when the block ends.
            using (UnityWebRequest webRequest = new UnityWebRequest(feedbackAPI, "POST"))
            {
                webRequest.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(bodyJson));
                webRequest.downloadHandler = new DownloadHandlerBuffer();

                foreach (KeyValuePair<string, string> kvp in _headers)
                {
                    webRequest.SetRequestHeader(kvp.Key, kvp.Value);
                }

                webRequest.timeout = TIME_OUT;

                try
                {
                    // Network and HTTP errors reach the catch block as exceptions.
                    await webRequest.SendWebRequest().ToUniTask();

                    // In debug builds, state 2 forces the retry path for the character reply.
                    if (PlayData.Instance.isDebugBuild)
                    {
                        if (PlayData.Instance.raiseExceptionCurrentState == 2)
                        {
                            Debug.Log("キャラ発話をリトライ");
                            throw new TimeoutException("デバッグでキャラ発話生成をタイムアウトさせました");
                        }
                    }
                }
                catch (Exception e)
                {
                    Debug.Log(e.Message);

                    // A content-filter error in the exception text marks the turn as blocked
                    // instead of retrying it.
                    if (e.Message.Contains("\"error\"") && e.Message.Contains("\"code\":\"content_filter\""))
                    {
                        isNgWordCheck = true;
                    }
                    else
                    {
                        // For example, a fifth consecutive failure makes retryCount 5, which
                        // exceeds MAX_RETRIES, so the popup is shown.
                        retryCount++;
                        if (retryCount <= MAX_RETRIES)
                        {
                            continue;
                        }

                        Debug.LogError("Error Messege: " + e.Message);
                        if (await ShowRetryPopupAsync())
                        {
                            retryCount = 0;
                            continue;
                        }
                    }
                }

                // The attempt counter is reset so the feedback requests that follow start fresh.
                retryCount = 0;

                // A turn the server has not flagged is still checked locally against the
                // forbidden-word list.
                if (isNgWordCheck == false)
                {
                    isNgWordCheck = IsNgWordCheck(userMessage);
                }

                _isNgWordCheck = isNgWordCheck;

                text = webRequest.downloadHandler.text;
                data = text;

                // The raw response body is handed to PlayData.
                PlayData.Instance.FeedbackResponseUpdate(text);

                Debug.Log("AIの返答" + text);

                // Only unblocked turns with text count as speech.
                if (!isNgWordCheck && !string.IsNullOrEmpty(userMessage))
                {
                    PlayData.Instance.AITalk_SpeechCount += 1;
                }

                break;
            }
        }

        // Feedback runs only for a real, unblocked user turn and only when a feedback system
        // prompt exists.
        if (!string.IsNullOrEmpty(userMessage) &&  !isNgWordCheck &&  !string.IsNullOrEmpty(_feedbackSystemPrompt))
        {
            var feedbackModel = PlayData.Instance.GetTalkFeedbackLLMModel();

            if (!string.IsNullOrEmpty(_feedbackUserPrompt))
            {
                await EnglishFeedbackResponse(userMessage, feedbackModel, feedbackAPI, _feedbackHeaders);
            }

            // Translation needs the English feedback, so it is skipped when that pass produced
            // nothing.
            if (!string.IsNullOrEmpty(_feedbackUserPromptJP) && !string.IsNullOrEmpty(_feedbackData))
            {
                await TranslationFeedbackResponse(userMessage, feedbackModel, feedbackAPI, _feedbackHeaders);
            }
        }

        // Blocked path: the user message is dropped from the history, and a filter reply is
        // returned with emotion 10. That reply is not added to the history.
        if (isNgWordCheck)
        {
            Debug.Log("禁止語句を発言");
            _messageList.RemoveAt(_messageList.Count - 1);
            List<string> errorMessage = new List<string>();
            int random = 0;
            if (_contentsFilterMessage != null)
            {
                errorMessage = _contentsFilterMessage.error_messages;
                // Random.Range with int arguments excludes the upper bound, so three messages give
                // an index from 0 to 2.
                random = UnityEngine.Random.Range(0, _contentsFilterMessage.error_messages.Count);
            }
            
            // With no usable list, a single empty string keeps the index valid.
            if (errorMessage == null || errorMessage.Count == 0)
            {
                errorMessage = new List<string> { "" };
                random = 0;
            }

            Debug.Log("ChatGPT: " + errorMessage[random]);

            
            // The canned reply still goes through the last-question and turn-limit checks.
            changePromptIfLastQuestion(errorMessage[random]);
            bool isCheck = isCheckFinish(errorMessage[random]);
            string resText = getResponseText(isCheck, errorMessage[random]);
            return new ChatGPTReturnResponseModel()
            {
                text = resText,
                isCheck = isCheck,
                emotion = 10
            };
            
        }

        ChatGPTResponseModel responseJson;
        // The assistant content is itself JSON escaped inside the response body. A body containing
        // \"emotion\": therefore means the content is an object such as
        // {"emotion":"3","text":"Hello"}.
        if (data.Contains("\\\"emotion\\\":"))
        {
            responseJson = JsonUtility.FromJson<ChatGPTResponseModel>(data);
            Debug.Log("ChatGPT: " + responseJson.choices[0].message.content);
            // The inner content is parsed again to read emotion and text separately.
            JObject jsonObject = JObject.Parse(responseJson.choices[0].message.content);
            string emotion = jsonObject["emotion"].ToString();
            string resText = jsonObject["text"].ToString();
            // The full JSON content is stored in the history, not just the text, so the model
            // keeps seeing its own format.
            _messageList.Add(
                new ChatGPTMessageModel()
                {
                    role = responseJson.choices[0].message.role,
                    content = responseJson.choices[0].message.content
                }
             );

            // The check uses only the text part, without the emotion wrapper.
            changePromptIfLastQuestion(resText);
            bool isCheck = isCheckFinish(resText);
            var replyText = getResponseText(isCheck, resText);
            
            Debug.Log("レスポンス:" + replyText);
            
            return new ChatGPTReturnResponseModel()
            {
                text = replyText,
                isCheck = isCheck,
                emotion = int.Parse(emotion)
            };
        }
        else
        {
            // Plain-text reply: the message object is added to the history as received.
            responseJson = JsonUtility.FromJson<ChatGPTResponseModel>(data);
            Debug.Log("ChatGPT: " + responseJson.choices[0].message.content);
            _messageList.Add(responseJson.choices[0].message);

            changePromptIfLastQuestion(responseJson.choices[0].message.content);
            bool isCheck = isCheckFinish(responseJson.choices[0].message.content);
            var replyText = getResponseText(isCheck, responseJson.choices[0].message.content);
            return new ChatGPTReturnResponseModel()
            {
                text = replyText,
                isCheck = isCheck,
            };
        }
        
    }


    #endregion

    #region 終了処理
    //終了処理
    public async UniTask InterruptionPopup()
    {
        // Offers to return the ticket. Its callback cancels the session on the server using
        // PlayData's uuID.
        Debug.Log("チケット返却ポップアップの表示");
        PopupManager.ShowErrorPopup("システムで一時的な問題が発生いたしました。" + Environment.NewLine + "チケットをお返しいたしますので、" + Environment.NewLine + "恐れ入りますが再度お試しください。", async delegate
         {
             PopupManager.ReleasePopup();
             // The server identifies the session to cancel by this uuid.
             OrganizationChatgptCancelRequest request = new OrganizationChatgptCancelRequest()
             {
                 uuid = PlayData.Instance.uuID
             };
             await WebApiManager.Instance.AiTalkCancel(request, (res, apiRet) =>
             {
                 UnityEngine.Debug.Log("正常にレスポンスが返ってきました");
                 //未送信の発話情報を削除する
                 PlayData.Instance.DeleteBackUpData(PlayData.Instance.isAffiliationID, PlayData.Instance.isTeachingMaterialsID, PlayData.Instance.PlayGameInfo.smallItem.id);
                 // データを初期化する
                 PlayData.Instance.uuID = "";
                 // After a successful cancel, the backup is deleted and the uuid cleared, then the
                 // study home scene loads.
                 SceneChanger.LoadScene(SceneChanger.Scene.StudyHome, SceneChanger.TransType.Loading);
             }, (WebApiManager.Error error) =>
             {
                 // The ticket could not be returned: the app starts over, as after other network errors.
                 PopupManager.ShowErrorPopup(WebApiManager.ERROR_UNKNOWN, () =>
                 {
                     PopupManager.ReleasePopup();
                     SceneChanger.LoadScene(SceneChanger.Scene.Boot, SceneChanger.TransType.Base);
                 });
             });
         }
        );

        // The endless wait keeps every caller suspended, so the conversation cannot continue after
        // this popup. The cancel callbacks' scene changes are what end it.
        while (true)
        {
            await Task.Delay(100);
        }       
    }
    #endregion

    #region プロンプト

    /// <summary>
    /// Returns true once the user-turn count reaches maxCount. For example, with maxCount 5, the
    /// fifth user turn returns true.
    /// </summary>
    private bool isCheckFinish(string currentMessage)
    {
        // 会話の最大数が超えている場合は trueを返す
        if (_count >= maxCount)
        {
            return true;
        }

        return false;
    }

    private string getResponseText(bool isCheck, string text)
    {
        if (isCheck)
        {
            // Looks at the most recent user message only.
            if (_messageList.Last(item => item.role == "user").content.Contains("?"))
            {
                if (text.Contains("?"))
                {
                    int index = 0;
                    // Whichever of '.' or '!' appears later marks the end of the kept text, which
                    // drops a trailing question.
                    if (text.LastIndexOf(".") > text.LastIndexOf("!"))
                    {
                        index = text.LastIndexOf(".");
                    }
                    else
                    {
                        index = text.LastIndexOf("!");
                    }

                    text = text.Substring(0, index + 1);
                }


                return text + " Thank you for chatting with me!";
            }

            return "Thank you for chatting with me!";
        }

        return text;
    }

    /// <summary>
    /// Replaces only the system prompt at index 0; the rest of the history is kept.
    /// </summary>
    public void setSecondPrompt()
    {
        _messageList.RemoveAt(0);
        _messageList.Insert(0, secondPromptMessage);
    }

    /// <summary>
    /// Uses a case-sensitive substring match, and the swap can repeat if a later reply contains the
    /// text again.
    /// </summary>
    private void changePromptIfLastQuestion(string currentMessage)
    {
        if (currentMessage.Contains(lastQuestion))
        {
            setSecondPrompt();
            part = 1;
        }
    }

    /// <summary>
    /// Picks the encrypted key from the login data by model type. CLAUDE and unknown types give an
    /// empty string.
    /// </summary>
    public string GetResponse()
    {

        switch (PlayData.Instance.GetLLMType())
        {
            case PlayData.LLMMODEL.OPENAI:
                return PlayData.Instance.accountLoginResponseData.encryptedApiKey;
            case PlayData.LLMMODEL.AZURE:
                return PlayData.Instance.accountLoginResponseData.encryptedAzureOpenApiKey;
            case PlayData.LLMMODEL.CLAUDE:
                return "";
            default:
                return "";
        }

    }

    /// <summary>
    /// Same selection as GetResponse, but driven by the feedback model type.
    /// </summary>
    public string GetFeedBackResponse()
    {

        switch (PlayData.Instance.GetTalkFeedBackLLMType())
        {
            case PlayData.TalkFeedBackLLMMODEL.OPENAI:
                return PlayData.Instance.accountLoginResponseData.encryptedApiKey;
            case PlayData.TalkFeedBackLLMMODEL.AZURE:
                return PlayData.Instance.accountLoginResponseData.encryptedAzureOpenApiKey;
            case PlayData.TalkFeedBackLLMMODEL.CLAUDE:
                return "";
            default:
                return "";
        }

    }

    /// <summary>
    /// Gets English feedback on the user turn by reusing the whole history. It puts the feedback
    /// system prompt in slot 0 and a filled template in the last (user) slot, sends, and restores
    /// both slots once the reply has SG, SC and FB.
    /// </summary>
    private async UniTask EnglishFeedbackResponse(string userMessage, string feedBackModle, string apiUrl,
        Dictionary<string, string> headers)
    {

        dataMissingRetryCount = 0;

        // プロンプト差し替え
        string currentInfo = _messageList[0].content;
        Debug.Log("変更前のプロンプト" + _messageList[0].content);
        // The history object itself is changed here, so the original prompt must be put back
        // before the next chat request.
        _messageList[0].content = _feedbackSystemPrompt;

        if (PlayData.Instance.isDebugBuild)
        {
            for (int i = 0; i < _messageList.Count; i++) 
            {
                Debug.Log("現在の中身" + _messageList[i].content);
            }

        }

        var feedBackUser = _feedbackUserPrompt;
        var feedBack_AI_User = "";
        var feedBack_AI_Player_User = "";

        // The reply to this turn has not been added yet, so Count-2 is the message before the user
        // turn: the previous assistant line, or the system prompt on the first turn.
        feedBack_AI_User = feedBackUser.Replace("_AI_SPEECH_TEXT_", _messageList[_messageList.Count - 2].content);

        Debug.Log("AI置換" + feedBack_AI_User);

        feedBack_AI_Player_User = feedBack_AI_User.Replace("_USER_SPEECH_TEXT_", userMessage);

        Debug.Log("プレイヤー置換" + feedBack_AI_Player_User);

        // The last entry is the user turn that RequestAsync just added.
        _messageList[_messageList.Count - 1].content = feedBack_AI_Player_User;

        // At most two attempts, since DATA_MISSING_MAX_RETRIES is 1.
        while (dataMissingRetryCount <= DATA_MISSING_MAX_RETRIES)
        {
            try
            {
                _feedbackData = await ApiSend(userMessage, feedBackModle, _messageList, _promptTemperature, apiUrl, headers);

                Debug.Log("フィードバックの中身" + _feedbackData);
                // ConvertingDictionary throws KeyNotFoundException on unparsable content, which
                // lands in the same retry branch as missing keys.
                _allFeedbackData = ConvertingDictionary(_feedbackData);

                if (PlayData.Instance.isDebugBuild)
                {
                    DebugResponse(_allFeedbackData);
                }

                // The same exception type is used for missing keys so both cases share the retry
                // branch.
                if (!IsNotMissingFeedback())
                {
                    Debug.Log("必要なデータが足りません");
                    throw new KeyNotFoundException("必要なデータが欠損しています");
                }

                // Slot 0 and the user slot are restored only on this success path.
                _messageList[0].content = currentInfo;
                _messageList[_messageList.Count - 1].content = userMessage; //オリジナルのプロンプトに戻してる

                Debug.Log("元に戻しました" + _messageList[_messageList.Count - 1].content);

                retryCount = 0;
                break;
            }
            catch (KeyNotFoundException ex)
            {
                dataMissingRetryCount++;
                if (dataMissingRetryCount <= DATA_MISSING_MAX_RETRIES)
                {
                    Debug.Log("再度");
                    _allFeedbackData = new Dictionary<string, string>();
                    retryCount = 0;
                }
                else
                {
                    // InterruptionPopup waits forever, so this call does not return.
                    await InterruptionPopup();
                }
            }
        }

    }

    /// <summary>
    /// Translates the English feedback into Japanese. It builds a separate two-message request from
    /// the JP template, so the chat history is left alone, and merges the results into
    /// _allFeedbackData under _JP keys.
    /// </summary>
    private async UniTask TranslationFeedbackResponse(string userMessage, string feedBackModle, string apiUrl,
        Dictionary<string, string> headers)
    {

        // Any missing input skips translation silently.
        if (string.IsNullOrEmpty(userMessage)
        || string.IsNullOrEmpty(feedBackModle)
        || string.IsNullOrEmpty(apiUrl)
        || headers == null)
        {
            return;
        }

        dataMissingRetryCount = 0;

        List<ChatGPTMessageModel> _feedBackMessageList = new List<ChatGPTMessageModel>();

        _feedBackMessageList.Add(new ChatGPTMessageModel() {
            role = "system",
            content = _feedbackSystemPrompt
        });


        // The template placeholders are filled with the previous assistant line (Count-2, since
        // the reply is not added yet) and the user text.
        string feedBackUserJP = _feedbackUserPromptJP.Replace("__AI_TEXT__", _messageList[_messageList.Count - 2].content)
            .Replace("__USER_TEXT__", userMessage);

        // FB is known to exist because IsNotMissingFeedback passed before this method runs.
        feedBackUserJP = feedBackUserJP.Replace("__FB_TEXT__", _allFeedbackData["FB"] ?? "");

        // CR and OE are optional keys and are only substituted when the English pass produced
        // them.
        if (_allFeedbackData.ContainsKey("CR"))
        {
            feedBackUserJP = feedBackUserJP.Replace("__CR_TEXT__", _allFeedbackData["CR"] ?? "");
            
        }

        if (_allFeedbackData.ContainsKey("OE"))
        {
            feedBackUserJP = feedBackUserJP.Replace("__OE_TEXT__", _allFeedbackData["OE"] ?? "");
        }

        Debug.Log("FB:" + feedBackUserJP);

        _feedBackMessageList.Add(new ChatGPTMessageModel()
        {
            role = "user",
            content = feedBackUserJP
        }
        );

        while (dataMissingRetryCount <= DATA_MISSING_MAX_RETRIES)
        {
            try
            {
                _feedbackJPData = await ApiSend(userMessage, feedBackModle, _feedBackMessageList, _promptJPTemperature, apiUrl, headers);

                // An empty result, after the user gave up in the retry popup, skips the merge but
                // still leaves the loop.
                if (!string.IsNullOrEmpty(_feedbackJPData))
                {
                    _feedbackTranslationData = ConvertingDictionary(_feedbackJPData);

                    if (PlayData.Instance.isDebugBuild)
                    {
                        DebugResponse(_feedbackTranslationData);
                    }

                    // Requires Japanese text in FB and in every non-empty CR or OE translation.
                    if (!IsNotMissingTranslation())
                    {
                        Debug.Log("必要なデータが足りません");
                        throw new KeyNotFoundException("必要なデータが欠損しています");
                    }

                    if (_allFeedbackData.ContainsKey("U_JP"))
                    {
                        // Translations are stored under _JP keys beside the English values, except
                        // FB, which is overwritten with its Japanese text below.
                        _allFeedbackData["U_JP"] = _feedbackTranslationData["USER"] ?? "";
                    }
                    else
                    {
                        _allFeedbackData.Add("U_JP", _feedbackTranslationData["USER"] ?? "");
                    }

                    if (_allFeedbackData.ContainsKey("AI_JP"))
                    {
                        _allFeedbackData["AI_JP"] = _feedbackTranslationData["AI"] ?? "";
                    }
                    else
                    {
                        _allFeedbackData.Add("AI_JP", _feedbackTranslationData["AI"] ?? "");
                    }

                    _allFeedbackData["FB"] = _feedbackTranslationData["FB"] ?? "";

                    // CR_JP is stored only when both the English CR and its translation are
                    // non-empty.
                    if (_allFeedbackData.ContainsKey("CR") && !string.IsNullOrEmpty(_allFeedbackData["CR"]))
                    {
                        var val = _feedbackTranslationData.TryGetValue("CR", out var v) ? v : "";

                        if (!string.IsNullOrEmpty(val))
                        {
                            if (!_allFeedbackData.ContainsKey("CR_JP"))
                            {
                                _allFeedbackData.Add("CR_JP", val);
                            }
                            else
                            {
                                _allFeedbackData["CR_JP"] = val;
                            }
                        }
   
                    }


                    // OE follows the same rule as CR.
                    if (_allFeedbackData.ContainsKey("OE") && !string.IsNullOrEmpty(_allFeedbackData["OE"]))
                    {
                        var val = _feedbackTranslationData.TryGetValue("OE", out var v) ? v : "";

                        if (!string.IsNullOrEmpty(val)) 
                        {
                            if (!_allFeedbackData.ContainsKey("OE_JP"))
                            {
                                _allFeedbackData.Add("OE_JP", val);
                            }
                            else
                            {
                                _allFeedbackData["OE_JP"] = val;
                            }
                        }
                    }
                }

                retryCount = 0;
                break;
            }
            catch (KeyNotFoundException ex)
            {
                dataMissingRetryCount++;
                if (dataMissingRetryCount <= DATA_MISSING_MAX_RETRIES)
                {
                    Debug.Log("再度");
                    retryCount = 0;
                }
                else
                {
                    await InterruptionPopup();
                }
            }

        }    
    }

    /// <summary>
    /// Translates one arbitrary message by putting it in the AI, USER and FB slots of the JP
    /// template with CR and OE blank. Only the AI translation is kept, as AI_JP.
    /// </summary>
    public async UniTask TranslationFeedbackResponseForExternal(string message, string feedBackModle, string apiUrl)
    {

        if (string.IsNullOrEmpty(message)
        || string.IsNullOrEmpty(feedBackModle)
        || string.IsNullOrEmpty(apiUrl))
        {
            return;
        }

        dataMissingRetryCount = 0;

        List<ChatGPTMessageModel> _feedBackMessageList = new List<ChatGPTMessageModel>();

        _feedBackMessageList.Add(new ChatGPTMessageModel()
        {
            role = "system",
            content = _feedbackSystemPrompt
        });


        string feedBackUserJP = _feedbackUserPromptJP.Replace("__AI_TEXT__", message)
            .Replace("__USER_TEXT__", message)
            .Replace("__FB_TEXT__", message)
            .Replace("__CR_TEXT__", "")
            .Replace("__OE_TEXT__", "");
        Debug.Log("FB:" + feedBackUserJP);

        _feedBackMessageList.Add(new ChatGPTMessageModel()
        {
            role = "user",
            content = feedBackUserJP
        }
        );

        while (dataMissingRetryCount <= DATA_MISSING_MAX_RETRIES)
        {
            try
            {
                // Unlike the in-turn translation, this request sends the main chat headers.
                _feedbackJPData = await ApiSend(message, feedBackModle, _feedBackMessageList, _promptJPTemperature, apiUrl, _headers);

                if (!string.IsNullOrEmpty(_feedbackJPData))
                {
                    _feedbackTranslationData = ConvertingDictionary(_feedbackJPData);
                    // A missing, empty or non-Japanese AI value counts as missing data and
                    // triggers the retry.
                    if (_feedbackTranslationData.ContainsKey("AI")
                    && !string.IsNullOrEmpty(_feedbackTranslationData["AI"])
                    && IsContainJapanese(_feedbackTranslationData["AI"]))
                    {
                        if (_allFeedbackData.ContainsKey("AI_JP"))
                        {
                            _allFeedbackData["AI_JP"] = _feedbackTranslationData["AI"] ?? "";
                        }
                        else
                        {
                            _allFeedbackData.Add("AI_JP", _feedbackTranslationData["AI"] ?? "");
                        }
                    }
                    else
                    {
                        Debug.Log("必要なデータが足りません");
                        throw new KeyNotFoundException("必要なデータが欠損しています");
                    }
                }
                retryCount = 0;
                break;
            }
            catch (KeyNotFoundException ex)
            {
                dataMissingRetryCount++;
                if (dataMissingRetryCount <= DATA_MISSING_MAX_RETRIES)
                {
                    Debug.Log("再度");
                    retryCount = 0;
                }
                else
                {
                    await InterruptionPopup();
                }
            }

        }
    }

    /// <summary>
    /// Posts a feedback or translation request and returns the raw response body, or an empty
    /// string if the user cancels at the retry popup. It shares retryCount with RequestAsync.
    /// </summary>
    private async UniTask<string> ApiSend(string userMessage, string feedBackModle, List<ChatGPTMessageModel> messages, 
        float temperature, string apiUrl, Dictionary<string, string> headers)
    {

        Debug.Log("FBモデル:" + feedBackModle);

        ChatGPTCompletionRequestModel completionRequest = new ChatGPTCompletionRequestModel();

        // The part of the main conversation also decides whether feedback requests carry
        // logit_bias.
        if (this.part == 0)
        {
            completionRequest = new ChatGPTCompletionRequestModel()
            {
                model = string.IsNullOrEmpty(feedBackModle) ? this._model : feedBackModle,
                messages = messages,
                temperature = temperature
            };
        }
        else if (this.part == 1)
        {
            completionRequest = new ChatGPTCompletionRequestModel()
            {
                model = string.IsNullOrEmpty(feedBackModle) ? this._model : feedBackModle,
                messages = messages,
                temperature = temperature,
                logit_bias = this.logitBias
            };
        }

        var bodyJson = JsonConvert.SerializeObject(completionRequest, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });

        // A configured feedback endpoint overrides the URL the caller passed in.
        var talkFeedbackAPI = PlayData.Instance.GetTalkFeedbackApiNameLLM();
        if (!string.IsNullOrEmpty(talkFeedbackAPI))
        {
            apiUrl = talkFeedbackAPI;
        }

        Debug.LogWarning("API:" + apiUrl);
        Debug.LogWarning("model:" + completionRequest.model);
        Debug.LogWarning("フィードバック：" + bodyJson);

        string text = "";

        UnityWebRequest webRequest = null;

        // Attempts stop after MAX_RETRIES + 1 failures. Then the popup decides between starting
        // over with retryCount 0 or breaking out with an empty result.
        while (retryCount <= MAX_RETRIES)
        {
            using (webRequest = new UnityWebRequest(apiUrl, "POST"))
            {
                webRequest.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(bodyJson));
                webRequest.downloadHandler = new DownloadHandlerBuffer();

                foreach (KeyValuePair<string, string> kvp in headers)
                {
                    webRequest.SetRequestHeader(kvp.Key, kvp.Value);
                }

                webRequest.timeout = TIME_OUT;

                try
                {

                    await webRequest.SendWebRequest().ToUniTask();

                    // In debug builds, states 3 and 4 simulate timeouts for the feedback and
                    // translation requests.
                    if (PlayData.Instance.isDebugBuild)
                    {
                        if (PlayData.Instance.raiseExceptionCurrentState == 3)
                        {
                            Debug.Log("FBをリトライ");
                            throw new TimeoutException("デバッグでFBをタイムアウトさせました");
                        }

                        if (PlayData.Instance.raiseExceptionCurrentState == 4)
                        {
                            Debug.Log("翻訳をリトライ");
                            throw new TimeoutException("デバッグでFBの翻訳をタイムアウトさせました");
                        }
                    }

                    Debug.Log("ダウンロードハンドラー" + webRequest.downloadHandler);
                    // The body is decoded from raw bytes as UTF-8.
                    text = Encoding.UTF8.GetString(webRequest.downloadHandler.data);
                    Debug.Log("FBの中身: " + text);

                    break;
                }
                catch (Exception e)
                {
                    Debug.Log("catchでダウンロードハンドラー" + webRequest.downloadHandler);
                    Debug.LogWarning("エラーメッセージ：" + e);
                    retryCount++;
                    if (retryCount > MAX_RETRIES)
                    {
                        Debug.LogError("Error Messege: " + e.Message);
                        if (await ShowRetryPopupAsync() == false)
                        {
                            break;
                        }
                        retryCount = 0;
                    }
                }
            }

        }

        // An empty string here means every attempt failed and the user declined to retry.
        return text;
    }

    /// <summary>
    /// Reads choices[0].message.content from the response and turns that text into a string
    /// dictionary. It returns null for empty input and throws KeyNotFoundException when the content
    /// cannot be parsed either way.
    /// </summary>
    private Dictionary<string, string> ConvertingDictionary(string feedbackStr)
    {

        if (string.IsNullOrEmpty(feedbackStr))
        {
            return null;
        }

        JObject feedbackDataObject = JObject.Parse(feedbackStr);

        string strDataObject = "";

        try
        {
            // Each null-conditional step yields null instead of throwing when part of the path is
            // missing.
            strDataObject = (string)feedbackDataObject["choices"]?[0]?["message"]?["content"];

            Debug.Log("摘出確認" + strDataObject);

            Dictionary<string, string> dic;
            try
            {
                // The strict path needs the content to be a single JSON object whose values are
                // all strings.
                dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(strDataObject)
                .ToDictionary(kv => kv.Key, kv => kv.Value);

                return dic;
            }
            catch
            {
                // This fallback runs when the content is not a flat JSON object of strings. It
                // strips every brace, splits on `,"`, and splits each piece at its first `:` into
                // key and value, with quotes removed. For example, `{"SG":"Good","SC":"3"}`
                // becomes the pieces `"SG":"Good"` and `SC":"3"`, which give SG=Good and SC=3.
                string[] removeStrings = { "{", "}" };
                foreach (var removeString in removeStrings)
                {
                    strDataObject = strDataObject.Replace(removeString, "");
                }

                // ","の後にダブルコーテーションで区切る
                string[] strDataArray = strDataObject.Split(",\"");

                // Splitting with a limit of 2 keeps any colons inside the value, so "FB":"Note:
                // good" gives FB = Note: good.
                dic = strDataArray.ToDictionary(x => x.Split(":")[0].Replace("\"", "").Trim(), y => y.Split(":", 2)[1].Replace("\"", "").Trim());

                return dic;
            }

        }
        catch (Exception ex)
        {
            // Every failure becomes KeyNotFoundException, so the callers' data-missing retry
            // handles it.
            throw new KeyNotFoundException("必要なデータが欠損しています");
        }

    }

    /// <summary>
    /// Reports whether the latest turn was blocked, either by the filter error or by the local word
    /// list.
    /// </summary>
    public bool IsNgWordCheck()
    {
        return _isNgWordCheck;
    }

    /// <summary>
    /// Returns the live dictionary, which the next RequestAsync replaces.
    /// </summary>
    public Dictionary<string, string> GetAllFeedbackData()
    {
        return _allFeedbackData;
    }

    /// <summary>
    /// Returns an empty string for an absent or null key.
    /// </summary>
    public string GetFeedbackFetchKeyContentString(string keyName)
    {
        if (_allFeedbackData.ContainsKey(keyName) && _allFeedbackData[keyName] != null)
        {
            return _allFeedbackData[keyName];
        }

        return "";
    }

    /// <summary>
    /// Removes all whitespace before parsing, so " 8 " gives 8. A non-numeric value throws
    /// FormatException.
    /// </summary>
    public int GetFeedbackFetchKeyContentint(string keyName)
    {
        if (_allFeedbackData.ContainsKey(keyName) && _allFeedbackData[keyName] != null)
        {
            return int.Parse(Regex.Replace(_allFeedbackData[keyName], @"\s+", ""));
        }


        return 0;
    }

    /// <summary>
    /// Checks each space-separated word, lowercased and with trailing , . ? ! removed, for a
    /// whole-word match against the list. For example, "Badword!!" is compared as "badword".
    /// </summary>
    public bool IsNgWordCheck(string message)
    {
        if (string.IsNullOrEmpty(message)) 
        {
            return false;
        }
        
        if (_forbiddenWord != null && _forbiddenWord.forbidden_word.Count > 0)
        {
            string[] words = message.Split(" ");
            var pattern = String.Join("|", _forbiddenWord.forbidden_word);

            Debug.Log("NGワード一覧: " + pattern);

            for (int i = 0; i < words.Length; i++)
            {
                var word = words[i].ToLower();

                //末尾のカンマとピリオドを除去
                if (Regex.IsMatch(word, @"[,.?!]+$"))
                {
                    word = Regex.Replace(word, @"[,.?!]+$", "");
                }

                // The anchors make the whole word match an entry, so a forbidden word inside a
                // longer word does not count.
                bool isNG = Regex.IsMatch(word, "^(" + pattern + ")$");

                if (isNG)
                {
                    Debug.Log("NGWordの完全一致を検知");
                    return true;
                }

            }
        }

        return false;
    }

    /// <summary>
    /// True if any character is hiragana, katakana or a CJK ideograph; for example, "OK です" is
    /// true.
    /// </summary>
    private bool IsContainJapanese(string message)
    {
        if (string.IsNullOrEmpty(message))
        {
            return false;
        }

        string pattern = @"[\p{IsHiragana}\p{IsKatakana}\p{IsCJKUnifiedIdeographs}]";

        return Regex.IsMatch(message, pattern);
    }

    /// <summary>
    /// リトライポップアップの表示＆結果取得
    /// </summary>
    /// <returns>リトライを選択した場合はtrue、中断を選択場合fals</returns>
    public async UniTask<bool> ShowRetryPopupAsync()
    {

        // Only the retry button sets these flags.
        bool isContinue = false;
        bool isPushOKBtn = false;

        string message = "接続が混雑しているようです。" + Environment.NewLine +
                         "少し時間をおいてから再度お試しください。";

        var pop = PopupManager.GetEnvision_OkCancelMiddleBluePopup().GetComponent<Envision_PopupController>();
        // The black filter behind the popup is set not to close it.
        pop.SetBlackFilterNotClose();
        pop.DataRepair("通知", null, message, delegate
        {
            pop.Release();
            isContinue = true;
            isPushOKBtn = true;
        }, delegate
        {
            // Cancel releases the popup and loads the study home scene without setting
            // isPushOKBtn, so the awaiting caller stays suspended while the scene changes.
            pop.Release();
            SceneChanger.LoadScene(SceneChanger.Scene.StudyHome, SceneChanger.TransType.Loading);
        }, "リトライ", "中断");

        // The popup's callbacks are bridged into the async flow by polling every 100 ms.
        while (!isPushOKBtn)
        {
            await Task.Delay(100);
        }

        return isContinue;
    }

    /// <summary>
    /// ユリウスの解放を待つコルーチン
    /// </summary>
    /// <returns></returns>
    public IEnumerator WaitJuliusClear() 
    {
        // Must run as a coroutine. It starts the clear, then yields one frame at a time until the
        // status reports NotConnected.
        Project.Common.JuliusManager.Instance.Clear();
        while (Project.Common.JuliusManager.GetStatus() != Project.Common.JuliusManager.JuliusStatus.NotConnected) yield return null;
        Debug.Log("Julius解放完了");
    }

    /// <summary>
    /// The English feedback must contain the SG, SC and FB keys; their values may be empty.
    /// </summary>
    private bool IsNotMissingFeedback()
    {
        if (!_allFeedbackData.ContainsKey("SG")
        || !_allFeedbackData.ContainsKey("SC")
        || !_allFeedbackData.ContainsKey("FB"))
        {
            return false;
        }
       
        return true;
    }

    /// <summary>
    /// Accepts a translation only if FB is present and contains Japanese. CR and OE need a Japanese
    /// translation only when their English value is non-empty.
    /// </summary>
    private bool IsNotMissingTranslation()
    {
        if (!_allFeedbackData.ContainsKey("FB")
        || !_feedbackTranslationData.ContainsKey("FB")
        || string.IsNullOrEmpty(_feedbackTranslationData["FB"]))
        {
            return false;
        }

        // FBにJP文字列が含まれていない
        string jpFB = _feedbackTranslationData["FB"];

        Debug.Log("FBの訳：" + jpFB);

        if (!IsContainJapanese(jpFB))
        {
            Debug.Log("FBに日本語が含まれていません");
            return false;
        }

        string[] keyNames = { "CR", "OE" };

        foreach (var keyName in keyNames)
        {
            if (_allFeedbackData.ContainsKey(keyName))
            {
                Debug.Log("Keyは：" + keyName);
                var enStr = _allFeedbackData[keyName];
                var jpStr = _feedbackTranslationData.ContainsKey(keyName) ? _feedbackTranslationData[keyName] : "";

                Debug.Log("英文は：" + enStr);
                Debug.Log("訳は：" + jpStr);

                if (!string.IsNullOrEmpty(enStr))
                {
                    if (string.IsNullOrEmpty(jpStr))
                    {
                        return false;
                    }

                    if (!IsContainJapanese(jpStr))
                    {
                        return false;
                    }
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Debug hook: state 5 deletes FB from the parsed data to force the missing-data retry.
    /// </summary>
    private void DebugResponse(Dictionary<string, string> feedbackData = null)
    {
        int debugStatus = PlayData.Instance.raiseExceptionCurrentState;

        switch (debugStatus)
        {
            case 5:
                //FBの欠損を生成
                if (feedbackData != null && feedbackData.ContainsKey("FB"))
                {
                    feedbackData.Remove("FB");
                }
                break;
        }
    }
    #endregion
}
