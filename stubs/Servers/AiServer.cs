// Stand-in for the AI services: LLM chat completions (OpenAI and Azure paths), speech-to-text
// (audio transcriptions) and text-to-speech. Every reply is computed from its request.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIn
{
    public sealed class AiServer : HttpStandIn
    {
        /// <summary>Words the service's content filter refuses in the learner's line.</summary>
        static readonly string[] Filtered = { "kill", "gun", "bomb", "drugs" };

        /// <summary>English → Japanese, longest first: phrases, then words ("" drops the word).</summary>
        static readonly (string En, string Ja)[] Table = ("hello=こんにちは|nice to meet you=はじめまして|good question=いい質問ですね|i like that, too=私もそれが好きです"
            + "|i see=なるほど|that's ok=大丈夫ですよ|oh=へえ|that sounds nice=いいですね|thank you for chatting with me=話してくれてありがとう"
            + "|what did you do last weekend=先週末は何をしましたか|what are you going to do next weekend=来週末は何をする予定ですか"
            + "|who are you going with=誰と行きますか|why do you like it=どうしてそれが好きなのですか|what else would you like to talk about=ほかに何を話したいですか"
            + "|great job=よくできました|your answer is clear and rich=答えが分かりやすく、内容も豊かです|good job=いいですね"
            + "|your answer is easy to understand=答えが分かりやすいです|nice try=よく頑張りました|say a little more next time=次はもう少し話してみましょう"
            + "|try to add when, where or with whom=いつ、どこで、誰となのかを足してみましょう|try to add how you felt about it=どう感じたかを足してみましょう"
            + "|i=私|you=あなた|my=私の|we=私たち|went=行きました|go=行く|park=公園|sister=姉|brother=兄|friend=友達|friends=友達|family=家族"
            + "|weekend=週末|like=好き|played=遊びました|soccer=サッカー|movie=映画|watched=見ました|ate=食べました|fun=楽しい|home=家"
            + "|shopping=買い物|yes=はい|no=いいえ|and=そして|with=と一緒に|the=|a=|to=")
            .Split('|').Select(e => e.Split('=')).Select(e => (e[0], e[1])).OrderByDescending(e => e.Item1.Length).ToArray();

        readonly GameServer game;

        /// <summary>The body of each chat completion request received, in order.</summary>
        public readonly List<JObject> Chats = new List<JObject>();

        public AiServer(GameServer game) { this.game = game; }

        protected override Response Handle(Request request)
        {
            string key = request.Headers["api-key"] ?? request.Headers["Ocp-Apim-Subscription-Key"] ?? Regex.Replace(request.Headers["Authorization"] ?? "", "^Bearer ", "");
            if (!game.IsIssuedKey(key)) return Error(401, "401", "Access denied due to invalid subscription key.");
            if (request.Path.EndsWith("/chat/completions"))
            {
                JObject body = JObject.Parse(request.Text);
                lock (Chats) Chats.Add(body);
                return Chat(body);
            }
            if (request.Path.EndsWith("/audio/transcriptions")) return Transcribe(request.Body);
            if (request.Path == "/cognitiveservices/v1") return Speak(request.Text);
            return Error(404, "404", "Resource not found.");
        }

        /// <summary>A chat completion. The learner's lines are one line each; a last user message of
        /// several lines is a prompt: a translation when it asks for Japanese, feedback when it asks
        /// for the "SG" score. Else the tutor's next line.</summary>
        static Response Chat(JObject body)
        {
            List<JToken> messages = body["messages"].ToList();
            string system = (string)messages.FirstOrDefault(m => (string)m["role"] == "system")?["content"] ?? "";
            string line = (string)messages.LastOrDefault(m => (string)m["role"] == "user")?["content"];
            if (Words(line).Any(w => Filtered.Contains(w.ToLowerInvariant())))
                return Error(400, "content_filter", "The response was filtered due to the prompt triggering the content management policy.");
            bool isPrompt = line != null && line.Contains('\n');
            string content = isPrompt && line.Contains("Japanese") ? Translate(line)
                : isPrompt && line.Contains("\"SG\"") ? Feedback(line)
                : Tutor(system, messages, line);
            return Response.Json(new
            {
                id = "chatcmpl-" + Guid.NewGuid().ToString("N"),
                @object = "chat.completion",
                created = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
                model = (string)body["model"],
                choices = new[] { new { index = 0, finish_reason = "stop", message = new { role = "assistant", content } } },
            });
        }

        /// <summary>Reacts to the learner's line, then asks the first of the prompt's "Q: " questions
        /// not asked yet; JSON with an emotion when the prompt asks for one.</summary>
        static string Tutor(string system, List<JToken> messages, string line)
        {
            string asked = string.Join("\n", messages.Where(m => (string)m["role"] == "assistant").Select(m => (string)m["content"]));
            string question = Regex.Matches(system, @"^Q: (.+)$", RegexOptions.Multiline).Select(m => m.Groups[1].Value.Trim())
                .FirstOrDefault(q => !asked.Contains(q)) ?? "What else would you like to talk about?";
            string[] words = Words(line);
            string longest = words.OrderByDescending(w => w.Length).FirstOrDefault();
            (string reaction, int emotion) = line == null ? ("Hello! Nice to meet you.", 2)
                : line.Contains('?') ? ("Good question! I like that, too.", 1)
                : words.Any(w => w == "not" || w == "no" || w.EndsWith("n't")) ? ("I see. That's OK.", 4)
                : longest != null ? ("Oh, " + longest + ". That sounds nice!", 2) : ("I see.", 0);
            string text = reaction + " " + question;
            return system.Contains("\"emotion\"") ? JsonConvert.SerializeObject(new { text, emotion }) : text;
        }

        /// <summary>Scores the prompt's "Learner: " line (grammar SG: what a correction changes and
        /// shortness cost; content SC: words / 2, at most 5) and answers the keys the prompt names.</summary>
        static string Feedback(string prompt)
        {
            string line = Regex.Match(prompt, @"^Learner: (.*)$", RegexOptions.Multiline).Groups[1].Value.Trim();
            int words = Words(line).Length;
            string fixedLine = Regex.Replace(line, @"\bi\b", "I");
            fixedLine = fixedLine.Length > 0 ? char.ToUpperInvariant(fixedLine[0]) + fixedLine.Substring(1) : "";
            fixedLine += Regex.IsMatch(fixedLine, @"[.!?]$") ? "" : ".";
            int sg = Math.Clamp(5 - (line == fixedLine ? 0 : 1) - (words < 3 ? 2 : 0), 0, 5), sc = Math.Min(words / 2, 5);
            var all = new Dictionary<string, object>
            {
                ["SG"] = sg,
                ["SC"] = sc,
                ["FB"] = sg + sc >= 8 ? "Great job! Your answer is clear and rich." : sg + sc >= 5 ? "Good job! Your answer is easy to understand." : "Nice try! Say a little more next time.",
                ["CR"] = line == fixedLine ? "" : fixedLine,
                ["OE"] = words < 6 ? "Try to add when, where or with whom." : sc < 5 ? "Try to add how you felt about it." : "",
            };
            return JsonConvert.SerializeObject(all.Where(e => prompt.Contains("\"" + e.Key + "\"")).ToDictionary(e => e.Key, e => e.Value));
        }

        /// <summary>Each "KEY: text" line of the prompt, in Japanese under its key.</summary>
        static string Translate(string prompt)
        {
            return JsonConvert.SerializeObject(Regex.Matches(prompt, @"^([A-Z]+): (.*)$", RegexOptions.Multiline)
                .ToDictionary(m => m.Groups[1].Value, m => Japanese(m.Groups[2].Value.Trim())));
        }

        /// <summary>A word-for-word rendering; a tutor line kept as JSON gives its text.</summary>
        static string Japanese(string english)
        {
            if (english.StartsWith("{")) english = (string)JObject.Parse(english)["text"];
            if (english.Length == 0) return "";
            string s = " " + english.ToLowerInvariant() + " ";
            foreach (var (en, ja) in Table) s = Regex.Replace(s, @"(?<=[\s,.!?])" + Regex.Escape(en) + @"(?=[\s,.!?])", ja);
            s = s.Replace('.', '。').Replace('!', '！').Replace('?', '？').Replace(',', '、');
            s = Regex.Replace(s, @"\s+(?=[^\x00-\x7F])|(?<=[^\x00-\x7F])\s+", "").Trim();
            return Regex.IsMatch(s, @"\p{IsHiragana}|\p{IsKatakana}|\p{IsCJKUnifiedIdeographs}") ? s : s + "（訳）";
        }

        /// <summary>The transcript is the text of the uploaded WAV's LIST/INFO ICMT chunk ("" without one).</summary>
        static Response Transcribe(byte[] body)
        {
            int at = body.AsSpan().IndexOf(Encoding.ASCII.GetBytes("WAVE"));
            if (at < 0) return Error(400, "invalid_file", "The file is not a WAV recording.");
            string text = "";
            for (at += 4; at + 8 <= body.Length;)
            {
                string id = Encoding.ASCII.GetString(body, at, 4);
                int size = BitConverter.ToInt32(body, at + 4);
                if (size < 0) break;
                if (id == "ICMT")
                {
                    text = Encoding.UTF8.GetString(body, at + 8, size).TrimEnd('\0');
                    break;
                }
                at += id == "LIST" ? 12 : 8 + size + (size & 1);
            }
            return Response.Json(new { text });
        }

        /// <summary>A silent 24 kHz WAV of the SSML's text: 0.3 s plus 0.06 s a character.</summary>
        static Response Speak(string ssml)
        {
            string text = WebUtility.HtmlDecode(Regex.Replace(ssml, "<[^>]*>", "")).Trim();
            if (text.Length == 0) return Error(400, "400", "There is no text to speak.");
            const int rate = 24000;
            int size = (int)(rate * (0.3 + 0.06 * text.Length)) * 2;
            var wav = new MemoryStream();
            var w = new BinaryWriter(wav);
            w.Write(Encoding.ASCII.GetBytes("RIFF"));
            w.Write(36 + size);
            w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
            w.Write(16);
            w.Write((short)1);
            w.Write((short)1);
            w.Write(rate);
            w.Write(rate * 2);
            w.Write((short)2);
            w.Write((short)16);
            w.Write(Encoding.ASCII.GetBytes("data"));
            w.Write(size);
            w.Write(new byte[size]);
            return new Response { ContentType = "audio/wav", Body = wav.ToArray() };
        }

        static string[] Words(string s) => Regex.Matches(s ?? "", "[A-Za-z']+").Select(m => m.Value).ToArray();

        /// <summary>The services' error body: {"error":{"code","message","status"}}.</summary>
        static Response Error(int status, string code, string message)
            => Response.Json(new { error = new { code, message, status } }, status);
    }
}
