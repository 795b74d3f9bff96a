using System;
using System.Collections;
using System.IO;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using TelvaVex.Utils;
using UnityEngine;
using UnityEngine.Networking;

namespace Project.Common
{
    /// <summary>
    /// 音声再生: speaks text through the text-to-speech service and plays it on an AudioSource.
    /// </summary>
    public static class VoiceManager
    {
        private const int TIME_OUT = 10;
        private static float s_playTime;

        /// <summary>
        /// Length in seconds of the clip started last (0 when it failed).
        /// </summary>
        public static float GetPlayTime()
        {
            return s_playTime;
        }

        /// <summary>
        /// Scenario lines are spoken in the character's voice.
        /// </summary>
        public static IEnumerator PlayVoice(string gameId, string voiceFile, DataManager.ScenarioType scenarioType, string charName, string text, AudioSource source, Action<bool> onDone)
        {
            return PlayVoice(charName, text, source, onDone);
        }

        /// <summary>
        /// Gets the speech WAV (cached, or from the service), starts it on source and reports
        /// whether it plays. It returns once playback has started.
        /// </summary>
        public static IEnumerator PlayVoice(string actor, string text, AudioSource source, Action<bool> onDone = null)
        {
            s_playTime = 0f;
            if (source == null || string.IsNullOrEmpty(text))
            {
                onDone?.Invoke(false);
                yield break;
            }

            string path = AzureSpeechServiceManager.GetVoiceFilePath(actor, text);
            if (!File.Exists(path))
            {
                string ssml = "<speak version=\"1.0\" xml:lang=\"en-US\"><voice name=\"" + SecurityElement.Escape(actor) + "\">" + SecurityElement.Escape(text) + "</voice></speak>";
                using (UnityWebRequest req = new UnityWebRequest(AzureSpeechServiceManager.TTS_URL, "POST"))
                {
                    req.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(ssml));
                    req.downloadHandler = new DownloadHandlerBuffer();
                    req.SetRequestHeader("Ocp-Apim-Subscription-Key", AzureSpeechServiceManager.Key);
                    req.SetRequestHeader("Content-Type", "application/ssml+xml");
                    req.SetRequestHeader("X-Microsoft-OutputFormat", "riff-24khz-16bit-mono-pcm");
                    req.timeout = TIME_OUT;
                    yield return req.SendWebRequest();
                    if (req.error != null)
                    {
                        Debug.LogWarning("AzureTTS : " + req.error);
                        onDone?.Invoke(false);
                        yield break;
                    }
                    AzureSpeechServiceManager.ConnectCount++;
                    AzureSpeechServiceManager.WordNumCount += text.Length;
                    File.WriteAllBytes(path, req.downloadHandler.data);
                }
            }

            AudioClip clip = null;
            using (UnityWebRequest www = UnityWebRequestMultimedia.GetAudioClip("file://" + path, AudioType.WAV))
            {
                yield return www.SendWebRequest();
                if (www.error == null)
                {
                    clip = DownloadHandlerAudioClip.GetContent(www);
                }
            }
            if (clip == null)
            {
                onDone?.Invoke(false);
                yield break;
            }
            s_playTime = clip.length;
            source.PlayOneShot(clip, 1.0f);
            onDone?.Invoke(true);
        }
    }

    /// <summary>
    /// AzureTTSの設定と利用回数 (sent by WebApiManager.AzureTTSCounter).
    /// </summary>
    public static class AzureSpeechServiceManager
    {
        public const string TTS_URL = "https://tts-resource.cognitiveservices.example/cognitiveservices/v1";
        public static int ConnectCount;
        public static int WordNumCount;
        private static string s_key;

        private static string Folder
        {
            get { return Path.Combine(Application.temporaryCachePath, "AITalkTTS"); }
        }

        /// <summary>
        /// The speech key handed out at login, read by SetSetting on first use.
        /// </summary>
        internal static string Key
        {
            get
            {
                if (s_key == null)
                {
                    SetSetting();
                }
                return s_key;
            }
        }

        public static void SetSetting()
        {
            s_key = DecryptKey(PlayData.Instance.accountLoginResponseData.encryptedAzureApiKey);
        }

        /// <summary>
        /// Decrypts a service key from the login data with the AES key asset.
        /// </summary>
        internal static string DecryptKey(string encrypted)
        {
            TextAsset aesAsset = DataManager.Instance.GetChatGPTAESKey();
            if (string.IsNullOrEmpty(encrypted) || aesAsset == null)
            {
                return "";
            }
            ChatGPTConnection.AESKey aes = JsonUtility.FromJson<ChatGPTConnection.AESKey>(aesAsset.ToString());
            return AES.MyDecrypt(encrypted, Encoding.UTF8.GetBytes(aes.key), Encoding.UTF8.GetBytes(aes.iv));
        }

        internal static string GetVoiceFilePath(string actor, string text)
        {
            Directory.CreateDirectory(Folder);
            string hash = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(actor + "\n" + text)));
            return Path.Combine(Folder, hash + ".wav");
        }

        public static void ClearCount()
        {
            ConnectCount = 0;
            WordNumCount = 0;
        }

        /// <summary>
        /// Removes the speech files made for the AI talk.
        /// </summary>
        public static void DeleteAITalkFiles()
        {
            if (Directory.Exists(Folder))
            {
                Directory.Delete(Folder, true);
            }
        }
    }

    /// <summary>
    /// VoiceText (the offline voice engine) state; the engine itself is not rebuilt.
    /// </summary>
    public static class VoiceText
    {
        public static bool VoiccTextInitStartText;
        public static bool VoiccTextInitStartTextStatus;
        public static string ErrorMessage = "";

        public static bool LoadVoiceDB()
        {
            return true;
        }

        public static void EndVoiceTextFile()
        {
            VoiccTextInitStartText = false;
            VoiccTextInitStartTextStatus = false;
        }
    }
}
