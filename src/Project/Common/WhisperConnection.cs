/*
 * Turns a recorded WAV file into text through an HTTP speech-to-text service. The constructor
 * decrypts the service key once. Each RequestAsync call builds the upload body by hand in a
 * MemoryStream, posts it with that key as a bearer token, and reads the "text" member of the JSON
 * reply.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Networking;

namespace Project.Common
{
    /// <summary>
    /// 音声認識API (speech-to-text) 接続
    /// </summary>
    public class WhisperConnection
    {
        private const int TIME_OUT = 30;
        private readonly string _apiKey;

        public WhisperConnection()
        {
            // The key follows the STT model type, as PlayData.GetApiSTTKey chooses it.
            _apiKey = AzureSpeechServiceManager.DecryptKey(PlayData.Instance.GetApiSTTKey());
        }

        /// <summary>
        /// Posts the WAV as multipart/form-data (model, prompt, file) and returns the transcript,
        /// "" when there is none. A timeout throws TimeoutException so the caller can resend.
        /// </summary>
        public async UniTask<string> RequestAsync(string apiUrl, string wavPath, List<string> promptList)
        {
            // A missing path or an empty path sends nothing, and the caller gets the same "" it
            // gets for an empty transcript.
            if (string.IsNullOrEmpty(wavPath) || !File.Exists(wavPath))
            {
                Debug.LogWarning("録音ファイルがありません : " + wavPath);
                return "";
            }

            string boundary = "----" + Guid.NewGuid().ToString("N");
            MemoryStream body = new MemoryStream();
            // Both helpers append UTF-8 bytes to the shared body, so the parts land in exactly the
            // order they are called: model, prompt, file, then the closing delimiter.
            void Write(string s)
            {
                byte[] b = Encoding.UTF8.GetBytes(s);
                body.Write(b, 0, b.Length);
            }
            void Field(string name, string value)
            {
                Write("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + name + "\"\r\n\r\n" + value + "\r\n");
            }

            Field("model", PlayData.Instance.GetSTTModel());
            if (promptList != null && promptList.Count > 0)
            {
                // Entries are joined with single spaces, so ["Tokyo", "Osaka"] becomes "Tokyo
                // Osaka".
                Field("prompt", string.Join(" ", promptList));
            }
            Write("--" + boundary + "\r\nContent-Disposition: form-data; name=\"file\"; filename=\"" + Path.GetFileName(wavPath) + "\"\r\nContent-Type: audio/wav\r\n\r\n");
            byte[] wav = File.ReadAllBytes(wavPath);
            body.Write(wav, 0, wav.Length);
            Write("\r\n--" + boundary + "--\r\n");

            using (UnityWebRequest req = new UnityWebRequest(apiUrl, "POST"))
            {
                req.uploadHandler = new UploadHandlerRaw(body.ToArray());
                req.downloadHandler = new DownloadHandlerBuffer();
                req.SetRequestHeader("Authorization", "Bearer " + _apiKey);
                req.SetRequestHeader("Content-Type", "multipart/form-data; boundary=" + boundary);
                // UnityWebRequest.timeout counts whole seconds, so the request gives up after 30
                // seconds.
                req.timeout = TIME_OUT;
                try
                {
                    // A failure is rethrown unchanged unless its text contains "timeout" in any
                    // letter case. That text is req.error, or the exception message when req.error
                    // is null. Those failures become TimeoutException.
                    await req.SendWebRequest().ToUniTask();
                }
                catch (Exception e) when (!(e is TimeoutException) && (req.error ?? e.Message).IndexOf("timeout", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    throw new TimeoutException(e.Message);
                }
                // A reply without "text" gives null and so "". A reply that is not a JSON object
                // makes JObject.Parse throw to the caller.
                string text = (string)JObject.Parse(req.downloadHandler.text)["text"];
                Debug.Log("STT : " + text);
                return text == null ? "" : text.Trim();
            }
        }
    }
}
