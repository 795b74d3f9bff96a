// Stand-in for the game's web API server: accounts, sessions, tickets, lessons and settings kept
// in memory, purchases always refused, each reply in the envelope {status, session_id, error_code, message, data}.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIn
{
    public sealed class GameServer : HttpStandIn
    {
        const int OK = 0, NG = 1, ERROR = 9;
        const int TermsVersion = 2;

        sealed class Account
        {
            public string LoginId, Password, Code, Model, Name = "";
            public int OrganizationId, Tickets, ExTickets, AgreedTerms;
            public int[] Affiliations = new int[0];
            public bool VoiceAuto = true;
        }

        /// <summary>Teaching materials: id → name and unit titles (unit id = material id * 100 + number).</summary>
        static readonly Dictionary<int, (string Name, string[] Units)> Materials = new Dictionary<int, (string, string[])>
        {
            [10] = ("English Communication", new[] { "Unit 1 Greetings", "Unit 2 Shopping", "Unit 3 My Weekend" }),
            [20] = ("Business English", new[] { "Unit 1 Meetings", "Unit 2 Phone Calls" }),
        };

        /// <summary>Affiliations (classes): id → name and the materials they study.</summary>
        static readonly Dictionary<int, (string Name, int[] Materials)> Affiliations = new Dictionary<int, (string, int[])>
        {
            [1] = ("Class 1-A", new[] { 10, 20 }),
            [2] = ("Class 1-B", new[] { 10 }),
        };

        /// <summary>Collaboration events: id → genre, title and their quest ids.</summary>
        static readonly Dictionary<int, (int Genre, string Title, int[] Quests)> Collabos = new Dictionary<int, (int, string, int[])>
        {
            [1] = (1, "Summer Festival", new[] { 111, 112 }),
            [2] = (2, "Space Week", new[] { 121 }),
        };

        readonly List<Account> accounts = new List<Account>
        {
            new Account { LoginId = "student01", Password = "pass01", Code = "ORG001", OrganizationId = 1, Model = "AZURE", Tickets = 20, ExTickets = 2, Affiliations = new[] { 1 } },
            new Account { LoginId = "student02", Password = "pass02", Code = "ORG002", OrganizationId = 2, Model = "OPENAI", Tickets = 0, ExTickets = 1, Affiliations = new[] { 2 } },
        };
        readonly Dictionary<string, Account> sessions = new Dictionary<string, Account>();
        /// <summary>Started lessons: uuid → account and whether an extra ticket paid for it.</summary>
        readonly Dictionary<string, (Account Account, bool Ex)> lessons = new Dictionary<string, (Account, bool)>();
        readonly Dictionary<int, Account> plays = new Dictionary<int, Account>();
        readonly string openAiKey = "sk-" + NewId(), azureOpenAiKey = NewId(), azureKey = NewId();
        readonly byte[] aesKey, aesIv;
        int nextPlayId = 1, ttsConnects, ttsChars;

        /// <summary>The body of the last AI-talk end request received.</summary>
        public JObject LastAiTalkEnd { get; private set; }

        public GameServer()
        {
            var aes = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", "Resources", "Data", "chatgpt_aes_key.json")));
            aesKey = Encoding.UTF8.GetBytes((string)aes["key"]);
            aesIv = Encoding.UTF8.GetBytes((string)aes["iv"]);
        }

        /// <summary>True for a plain API key that this server's logins hand out.</summary>
        public bool IsIssuedKey(string plainKey) => plainKey == openAiKey || plainKey == azureOpenAiKey || plainKey == azureKey;

        protected override Response Handle(Request request)
        {
            JObject body;
            try { body = JObject.Parse(request.Text); }
            catch (JsonException) { return Fail(ERROR, 400, "リクエストを読めませんでした。"); }
            lock (accounts)
            {
                switch (request.Path)
                {
                    case "/api/account/login": return Login(body);
                    case "/api/account/regist": return Regist(body);
                    case "/api/auth/start": return Reply(new { app_ver = (int?)body["app_ver"], term_version = TermsVersion });
                    case "/api/auth/login":
                    case "/api/auth/continue": return ByLoginId((string)body["login_id"], null, true);
                    case "/api/auth/migrate_chk": return ByLoginId((string)body["user_code"], (string)body["pw"], false);
                    case "/api/auth/migration": return ByLoginId((string)body["user_code"], (string)body["pw"], true);
                }
                string sessionId = request.Headers["X-Session-Id"] ?? "";
                if (!sessions.TryGetValue(sessionId, out Account account))
                    return Fail(ERROR, 401, "セッションが切れました。再度ログインしてください。");
                switch (request.Path)
                {
                    case "/api/account/logout":
                        sessions.Remove(sessionId);
                        return Reply(new { });
                    case "/api/account/change_password":
                        account.Password = (string)body["pw"];
                        return Reply(new { });
                    case "/api/auth/delete_account":
                        accounts.Remove(account);
                        foreach (var s in sessions.Where(s => s.Value == account).ToList()) sessions.Remove(s.Key);
                        return Reply(new { });
                    case "/api/auth/agreement":
                        account.AgreedTerms = (int)body["version"];
                        return Reply(new { version = account.AgreedTerms });
                    case "/api/auth/regist":
                        account.Name = (string)body["name"];
                        return Reply(new { name = account.Name });
                    case "/api/admincmd/cheat": return Cheat(account, (string)body["command"]);
                    case "/api/billing/make_azuread_token": return Reply(new { token = NewId() });
                    case "/api/billing/list": return Reply(new { purchases = new string[0] });
                    case "/api/billing/purchase_android":
                    case "/api/billing/purchase_ios":
                    case "/api/billing/purchase_microsoft":
                        // No payment is ever made here: every purchase is refused.
                        return Fail(NG, 402, "購入を確認できませんでした。");
                    case "/api/collaboration/collabo_list":
                        int genre = (int)body["genre"];
                        return Reply(new { collaboList = Collabos.Where(c => c.Value.Genre == genre).Select(c => new { id = c.Key, title = c.Value.Title }) });
                    case "/api/collaboration/topic_list":
                        return Collabos.TryGetValue((int)body["collabo_id"], out var collabo)
                            ? Reply(new { questList = collabo.Quests })
                            : Fail(NG, 404, "イベントが見つかりません。");
                    case "/api/collaboration/start":
                        if (!Collabos.Values.Any(c => c.Quests.Contains((int)body["quest_id"]))) return Fail(NG, 404, "クエストが見つかりません。");
                        plays[nextPlayId] = account;
                        return Reply(new { play_game_id = nextPlayId++ });
                    case "/api/collaboration/end":
                    case "/api/collaboration/retire":
                        int playId = (int)body["id"];
                        return plays.TryGetValue(playId, out Account player) && player == account && plays.Remove(playId)
                            ? Reply(new { id = playId })
                            : Fail(NG, 404, "プレイが見つかりません。");
                    case "/api/organization/start": return LessonStart(account, body);
                    case "/api/organization/chatgpt_cancel": return LessonCancel(account, (string)body["uuid"]);
                    case "/api/organization/chatgpt_end":
                        LastAiTalkEnd = body;
                        string uuid = (string)body["uuid"] ?? "";
                        return lessons.TryGetValue(uuid, out var lesson) && lesson.Account == account && lessons.Remove(uuid)
                            ? Reply(new { uuid, totalScore = (int?)body["totalScore"] })
                            : Fail(NG, 404, "レッスンが見つかりません。");
                    case "/api/organization/azuretts_counter":
                        ttsConnects += (int)body["connect_count"];
                        ttsChars += (int)body["char_count"];
                        return Reply(new { connect_count = ttsConnects, char_count = ttsChars });
                    case "/api/organization/material_unit_list": return Units(account, (int)body["material_id"], (int)body["affiliation_id"]);
                    case "/api/setting/save":
                        account.VoiceAuto = (bool?)body["isVoiceRecognitionSwitchingEnabled"] ?? account.VoiceAuto;
                        return Reply(new { isVoiceRecognitionSwitchingEnabled = account.VoiceAuto });
                    case "/api/setting/load": return Reply(new { isVoiceRecognitionSwitchingEnabled = account.VoiceAuto });
                }
                return Fail(ERROR, 404, "APIが見つかりません。", 404);
            }
        }

        /// <summary>
        /// Login with login ID, password and organization code. An empty password is taken only
        /// while the account still has a session: the app logs in again when it lost its session ID.
        /// </summary>
        Response Login(JObject body)
        {
            string pw = (string)body["pw"] ?? "";
            Account account = accounts.FirstOrDefault(a => a.LoginId == (string)body["login_id"] && a.Code == (string)body["organization_code"]);
            if (account == null || pw != account.Password && (pw != "" || !sessions.ContainsValue(account)))
                return Fail(NG, 403, "ログインID、パスワードまたは団体コードが正しくありません。");
            return Reply(LoginData(account), NewSession(account));
        }

        Response Regist(JObject body)
        {
            var account = new Account { LoginId = "user" + (accounts.Count + 1), Password = (string)body["pw"], Code = "", Model = "AZURE", AgreedTerms = (int?)body["term_num"] ?? 0 };
            accounts.Add(account);
            JObject data = JObject.FromObject(LoginData(account));
            data["login_id"] = account.LoginId;
            return Reply(data, NewSession(account));
        }

        /// <summary>Finds the account by login ID (and password when given); with session, starts one.</summary>
        Response ByLoginId(string loginId, string pw, bool session)
        {
            Account account = accounts.FirstOrDefault(a => a.LoginId == loginId && (pw == null || a.Password == pw));
            if (account == null) return Fail(NG, 404, "アカウントが見つかりません。");
            return Reply(new { login_id = loginId, name = account.Name }, session ? NewSession(account) : null);
        }

        object LoginData(Account a)
        {
            bool openAi = a.Model == "OPENAI";
            return new
            {
                organizationID = a.OrganizationId,
                encryptedApiKey = Encrypt(openAiKey),
                encryptedAzureOpenApiKey = Encrypt(azureOpenAiKey),
                encryptedAzureApiKey = Encrypt(azureKey),
                ModelLLM = a.Model,
                ModelSTT = a.Model,
                TalkFeedbackModelLLM = a.Model,
                ModelNameLLM = "gpt-4o-mini",
                ModelNameSTT = openAi ? "whisper-1" : "whisper",
                TalkFeedbackModelNameLLM = "gpt-4o-mini",
                affiliationList = a.Affiliations.Select(id => new
                {
                    id,
                    affiliationName = Affiliations[id].Name,
                    teachingMaterialClassList = Affiliations[id].Materials.Select(m => new { teachingMaterialID = m, teachingMaterialName = Materials[m].Name }),
                }),
            };
        }

        /// <summary>Starting a lesson spends a regular ticket, or an extra one when none is left.</summary>
        Response LessonStart(Account account, JObject body)
        {
            bool ex = account.Tickets <= 0;
            if (ex && account.ExTickets <= 0) return Fail(NG, 409, "チケットが足りません。");
            if (ex) account.ExTickets--;
            else account.Tickets--;
            string uuid = Guid.NewGuid().ToString();
            lessons[uuid] = (account, ex);
            return Reply(new { uuid, content_id = (int?)body["content_id"], remainingTicket = account.Tickets, exTicket = account.ExTickets });
        }

        /// <summary>Cancelling a started lesson gives its ticket back.</summary>
        Response LessonCancel(Account account, string uuid)
        {
            if (uuid == null || !lessons.TryGetValue(uuid, out var lesson) || lesson.Account != account)
                return Fail(NG, 404, "レッスンが見つかりません。");
            lessons.Remove(uuid);
            if (lesson.Ex) account.ExTickets++;
            else account.Tickets++;
            return Reply(new { remainingTicket = account.Tickets, exTicket = account.ExTickets });
        }

        Response Units(Account account, int materialId, int affiliationId)
        {
            if (!account.Affiliations.Contains(affiliationId) || !Affiliations[affiliationId].Materials.Contains(materialId))
                return Fail(NG, 404, "教材が見つかりません。");
            return Reply(new { unitDatas = Materials[materialId].Units.Select((title, i) => new { unitId = materialId * 100 + i + 1, unitTitle = title }) });
        }

        /// <summary>Operator commands: "ticket N" and "exticket N" set the account's tickets.</summary>
        Response Cheat(Account account, string command)
        {
            string[] words = (command ?? "").Split(' ');
            if (words.Length != 2 || !int.TryParse(words[1], out int n) || words[0] != "ticket" && words[0] != "exticket")
                return Fail(NG, 400, "不明なコマンドです。");
            if (words[0] == "ticket") account.Tickets = n;
            else account.ExTickets = n;
            return Reply(new { remainingTicket = account.Tickets, exTicket = account.ExTickets });
        }

        string NewSession(Account account)
        {
            foreach (var s in sessions.Where(s => s.Value == account).ToList()) sessions.Remove(s.Key);
            string id = NewId();
            sessions[id] = account;
            return id;
        }

        string Encrypt(string plain)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = aesKey;
                return Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(plain), aesIv));
            }
        }

        static string NewId() => Guid.NewGuid().ToString("N");

        static Response Reply(object data, string sessionId = null)
            => Response.Json(new { status = OK, session_id = sessionId, error_code = 0, message = "", data });

        static Response Fail(int status, int code, string message, int http = 200)
            => Response.Json(new { status, error_code = code, message, data = new { } }, http);
    }
}
