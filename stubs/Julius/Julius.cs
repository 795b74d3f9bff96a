// Stand-in for the native Julius speech recogniser: it "records" what the host feeds it through
// JuliusManager.Speak and writes the recording as a silent WAV carrying the uttered text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace Project.Common
{
    public class JuliusManager
    {
        public enum Status { Uninitialize, Initialize, Start, Recognition }

        /// <summary>Connection states of the recogniser; NotConnected is the released one.</summary>
        public static class JuliusStatus
        {
            public const Status NotConnected = Status.Uninitialize;
        }

        static Status status;
        public static JuliusManager Instance { get; } = new JuliusManager();

        public static Status GetStatus() => status;

        public void Initialize()
        {
            if (status == Status.Uninitialize) status = Status.Initialize;
        }

        /// <summary>Sets the silence that ends an utterance; fed utterances are whole already.</summary>
        public void ChangeTailmargin(bool isAuto) { }

        /// <summary>Sets rejection of long input; fed utterances are never rejected.</summary>
        public void ChangeRejectLongAI(bool isAuto) { }

        /// <summary>Opens the mic for a new utterance; the last result is dropped.</summary>
        public void StartJulius(bool isRestart)
        {
            if (status == Status.Uninitialize) return;
            JuliusResult.GetInstance().isPass2.Clear();
            status = Status.Start;
        }

        public void Stop(bool isClear)
        {
            if (status != Status.Uninitialize) status = Status.Initialize;
        }

        /// <summary>Releases the recogniser.</summary>
        public void Clear() => status = Status.Uninitialize;

        public JuliusResult GetResult() => JuliusResult.GetInstance();

        /// <summary>
        /// Stand-in only: the learner says text into the open mic. The recording is written, the
        /// text becomes the result and the status turns to Recognition. False when the mic is closed.
        /// </summary>
        public static bool Speak(string text)
        {
            if (status != Status.Start && status != Status.Recognition) return false;
            JuliusResult.GetInstance().Record(text ?? "");
            status = Status.Recognition;
            return true;
        }
    }

    public class JuliusResult
    {
        /// <summary>One second-pass hypothesis.</summary>
        public class Pass2
        {
            readonly string text;
            public Pass2(string text) { this.text = text; }
            public string GetStrResult() => text;
        }

        const int Rate = 16000;
        static readonly JuliusResult instance = new JuliusResult();
        public List<Pass2> isPass2 = new List<Pass2>();
        string waveBase64 = "";

        public static JuliusResult GetInstance() => instance;

        public string GetRecordingFilePath() => Path.Combine(Application.temporaryCachePath, "julius_recording.wav");

        public void ClearWaveFile()
        {
            if (File.Exists(GetRecordingFilePath())) File.Delete(GetRecordingFilePath());
        }

        public string GetConvertWaveToBase64() => waveBase64;

        public void ClearConvertWaveToBase64() => waveBase64 = "";

        /// <summary>Writes a recording kept as base64 back to the recording file.</summary>
        public void ConvertBase64ToWav(string base64) => WriteRecording(Convert.FromBase64String(base64 ?? ""));

        /// <summary>The phonemes of the last result: the stand-in knows only its words.</summary>
        public IEnumerator GetPhoneme(Action<string> callback)
        {
            callback(isPass2.Count > 0 ? isPass2[0].GetStrResult().ToLower() : "");
            yield break;
        }

        /// <summary>Silent 16 kHz mono PCM, 0.5 s plus 0.07 s a character, text in a LIST/INFO ICMT chunk.</summary>
        internal void Record(string text)
        {
            byte[] comment = text.Length > 0 ? Encoding.UTF8.GetBytes(text + "\0") : new byte[0];
            int pad = comment.Length % 2;
            int listSize = comment.Length > 0 ? 12 + comment.Length + pad : 0;
            int dataSize = (int)(Rate * (0.5 + 0.07 * text.Length)) * 2;
            var stream = new MemoryStream();
            using (var w = new BinaryWriter(stream))
            {
                w.Write(Encoding.ASCII.GetBytes("RIFF"));
                w.Write(4 + 24 + (listSize > 0 ? 8 + listSize : 0) + 8 + dataSize);
                w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
                w.Write(16);
                w.Write((short)1);
                w.Write((short)1);
                w.Write(Rate);
                w.Write(Rate * 2);
                w.Write((short)2);
                w.Write((short)16);
                if (listSize > 0)
                {
                    w.Write(Encoding.ASCII.GetBytes("LIST"));
                    w.Write(listSize);
                    w.Write(Encoding.ASCII.GetBytes("INFOICMT"));
                    w.Write(comment.Length);
                    w.Write(comment);
                    w.Write(new byte[pad]);
                }
                w.Write(Encoding.ASCII.GetBytes("data"));
                w.Write(dataSize);
                w.Write(new byte[dataSize]);
            }
            byte[] wav = stream.ToArray();
            WriteRecording(wav);
            waveBase64 = Convert.ToBase64String(wav);
            isPass2.Clear();
            isPass2.Add(new Pass2(text));
        }

        void WriteRecording(byte[] wav)
        {
            Directory.CreateDirectory(Application.temporaryCachePath);
            File.WriteAllBytes(GetRecordingFilePath(), wav);
        }
    }
}
