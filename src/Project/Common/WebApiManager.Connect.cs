/*
 * Sends JSON POST requests to the game server as coroutines and turns the replies into results,
 * errors and popups. Every API method serializes an anonymous object, waits on Connect, and hands
 * the ApiResult to a response type's ParseResult. Connect builds the request, resends once on a
 * network failure if asked, reads status and session_id from the reply, and judges success from
 * the status and the isNG and isCheatWarning flags. It then runs the error handler or an error
 * popup before calling onComplete. The session ID and the request counter are shared by all calls.
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Project.Study.AITalk;

namespace Project.Common {

	/// <summary>
	/// Web-API関連のクラス（通信部）
	/// </summary>
	public partial class WebApiManager
	{
		public enum ConnectionType { Development, Staging, StagingOld, Production, ProductionOld }

		/// <summary>Reply status: 0 OK, 1 NG (refused), 2 cheat warning; any other value is an error.</summary>
		public const int STATUS_OK = 0, STATUS_NG = 1, STATUS_CHEAT = 2;
		public const int ERROR_CODE_NETWORK = -1, ERROR_CODE_UNKNOWN = -2;
		public const string ERROR_UNKNOWN = "通信エラーが発生しました。";
		private const int TIME_OUT = 30;

		private static WebApiManager instance = null;
		public static WebApiManager Instance
		{
			get
			{
				if (instance == null)
				{
					// Reuses a manager already in the scene; otherwise it makes one that survives
					// scene loads.
					instance = FindObjectOfType(typeof(WebApiManager)) as WebApiManager;
					if (instance == null)
					{
						GameObject obj = new GameObject("WebApiManager");
						DontDestroyOnLoad(obj);
						instance = obj.AddComponent<WebApiManager>();
					}
				}
				return instance;
			}
		}

		public static string g_ServerUri
		{
			get
			{
				switch (PlayData.Instance.isConnectionType)
				{
					case ConnectionType.Development: return "https://dev-api.lesson.example";
					case ConnectionType.Staging:
					case ConnectionType.StagingOld: return "https://stg-api.lesson.example";
					// Production, ProductionOld and any other value use the default server.
					default: return "https://api.lesson.example";
				}
			}
		}

		/// <summary>AiTalkGameEnd prunes the talk log when the body reaches _postSizeLimit bytes, down to _postSizePrune.</summary>
		private int _postSizeLimit = 3 * 1024 * 1024;
		private int _postSizePrune = 2 * 1024 * 1024;
		/// <summary>
		/// Counts Connect calls since InitReqCnt; each call takes the next number once, so a resend
		/// carries the same X-Request-Count.
		/// </summary>
		private int _reqCnt = 0;

		public class ApiResult
		{
			public bool isSuccess;
			public int status = -1;
			/// <summary>The whole reply body.</summary>
			public string json;
		}

		public class ApiConnection
		{
			public int reqCnt;
		}

		public class Error
		{
			public int code;
			public string message;
		}

		public class ErrorHandler
		{
			private readonly Action<Error> handler;
			public ErrorHandler(Action<Error> handler) { this.handler = handler; }
			/// <summary>False when no handler was given.</summary>
			public bool Invoke(Error error)
			{
				handler?.Invoke(error);
				return handler != null;
			}
		}

		public void InitReqCnt()
		{
			_reqCnt = 0;
		}

		/// <summary>
		/// エラーポップアップを表示し、閉じられるまで待つ
		/// </summary>
		public IEnumerator ShowErrorPopup(string message)
		{
			bool closed = false;
			PopupManager.ShowErrorPopup(message, () =>
			{
				// ReleasePopup closes every popup, not only this error popup, before the wait
				// ends.
				PopupManager.ReleasePopup();
				closed = true;
			});
			while (!closed) yield return null;
		}

		public IEnumerator Connect(string url, string json, bool isRetry, bool isSound, bool isSync, bool isOK, bool isNG, bool isError, bool isCheatWarning, Action<ApiResult, ApiConnection> onComplete, Action<Error> errorHandler)
		{
			// Wraps the bare delegate; a null delegate makes an ErrorHandler whose Invoke returns
			// false, which lets the popup path run.
			return Connect(url, json, isRetry, isSound, isSync, isOK, isNG, isError, isCheatWarning, onComplete, new ErrorHandler(errorHandler));
		}

		/// <summary>
		/// POSTで通信する。isRetry: 通信失敗時に1回再送, isSync: セッションIDを送る, isNG: NG応答を失敗とする,
		/// isError: エラー処理が無い時にポップアップ, isCheatWarning: チート警告を失敗とする。isSound, isOK はこの版では使わない。
		/// </summary>
		public IEnumerator Connect(string url, string json, bool isRetry, bool isSound, bool isSync, bool isOK, bool isNG, bool isError, bool isCheatWarning, Action<ApiResult, ApiConnection> onComplete, ErrorHandler errorHandler)
		{
			var connection = new ApiConnection { reqCnt = ++_reqCnt };
			var result = new ApiResult();
			Error error = null;
			// The loop makes at most two passes. A network error on the first pass with isRetry
			// set continues to a fresh request; every other outcome reaches the break.
			for (int i = 0; ; i++)
			{
				using (var www = new UnityWebRequest(url, "POST"))
				{
					www.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(json));
					www.downloadHandler = new DownloadHandlerBuffer();
					www.SetRequestHeader("Content-Type", "application/json");
					www.SetRequestHeader("X-Request-Count", connection.reqCnt.ToString());
					string sessionId = PlayData.Instance.SessionId;
					// Skipped for calls such as login that pass isSync false, and whenever no
					// session ID is held yet.
					if (isSync && !string.IsNullOrEmpty(sessionId))
					{
						www.SetRequestHeader("X-Session-Id", sessionId);
					}
					www.timeout = TIME_OUT;
					yield return www.SendWebRequest();
					if (www.error != null)
					{
						// continue leaves the using block, so the failed request is disposed
						// before the next one is built.
						if (isRetry && i == 0) continue;
						error = new Error { code = ERROR_CODE_NETWORK, message = www.error };
					}
					else
					{
						result.json = www.downloadHandler.text;
					}
				}
				break;
			}

			if (error == null)
			{
				JObject body = null;
				// Invalid JSON, and JSON whose top level is not an object, both end here with body
				// null.
				try { body = JObject.Parse(result.json); } catch (JsonException) { }
				if (body == null)
				{
					error = new Error { code = ERROR_CODE_UNKNOWN, message = ERROR_UNKNOWN };
				}
				else
				{
					// A missing status reads as -1, which never counts as success.
					result.status = (int?)body["status"] ?? -1;
					string newSessionId = (string)body["session_id"];
					// A new session ID in any reply, even a failed one, replaces the stored one.
					if (!string.IsNullOrEmpty(newSessionId)) PlayData.Instance.SessionId = newSessionId;
					// For example, status 1 with isNG false counts as success, and status 2 with
					// isCheatWarning true fails; any status other than 0, 1 or 2 fails.
					result.isSuccess = result.status == STATUS_OK || (result.status == STATUS_NG && !isNG) || (result.status == STATUS_CHEAT && !isCheatWarning);
					if (!result.isSuccess)
					{
						error = new Error { code = (int?)body["error_code"] ?? ERROR_CODE_UNKNOWN, message = (string)body["message"] ?? ERROR_UNKNOWN };
					}
				}
			}

			if (error != null)
			{
				Debug.LogWarning($"API error {url}: {error.code} {error.message}");
				// A handler that exists takes the error and suppresses the popup, and the popup
				// also needs isError. The coroutine waits for the popup to close before going on.
				if ((errorHandler == null || !errorHandler.Invoke(error)) && isError)
				{
					yield return ShowErrorPopup(error.message);
				}
			}
			// Called on failure too, with isSuccess false, so callers find out through ParseResult
			// returning null.
			onComplete?.Invoke(result, connection);
		}

		/// <summary>
		/// アカウントログイン（ログイン情報とセッションIDを保持する）
		/// </summary>
		public IEnumerator AccountLogin(string loginId, string pw, string affiliationCode, string code, Action<AccountLoginResponse, ApiConnection> result = null, Action<Error> errorHandler = null)
		{
			// Login starts the request count again from 1.
			InitReqCnt();
			var o = new
			{
				login_id = loginId,
				pw = pw,
				affiliation_code = affiliationCode,
				organization_code = code,
			};
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			// isSync false sends no session ID, and isCheatWarning false lets a status 2 reply
			// count as success.
			yield return Connect($"{ g_ServerUri }/api/account/login"
				, JsonConvert.SerializeObject(o)
				, true
				, true
				, false
				, false
				, true
				, true
				, false
				, (ret, apiRet) =>
				{
					apiResult = ret;
					apiConnection = apiRet;
				}
				, new ErrorHandler(errorHandler));
			var response = AccountLoginResponse.ParseResult(apiResult);
			if (response != null)
			{
				PlayData.Instance.accountLoginResponseData = response;
				// AccountLogout logs in again with these when the session ID is lost
				PlayData.Instance.LoginId = loginId;
				PlayData.Instance.OrganizationCode = code;
			}
			// Called even when login failed, with a null response.
			result?.Invoke(response, apiConnection);
		}

		/// <summary>
		/// AI英会話の中断（チケット返却）
		/// </summary>
		public IEnumerator AiTalkCancel(OrganizationChatgptCancelRequest request, Action<AiTalkCancelResponse, ApiConnection> result, Action<Error> errorHandler = null)
		{
			var o = new
			{
				uuid = request.uuid,
			};
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return Connect($"{ g_ServerUri }/api/organization/chatgpt_cancel"
				, JsonConvert.SerializeObject(o)
				, true
				, true
				, true
				, true
				, true
				, true
				, true
				, (ret, apiRet) =>
				{
					apiResult = ret;
					apiConnection = apiRet;
				}
				, new ErrorHandler(errorHandler));
			var response = AiTalkCancelResponse.ParseResult(apiResult);
			if (response != null)
			{
				// The returned ticket counts are written into PlayData before the caller hears of
				// them.
				response.ApplyTickets();
				// Only a parsed reply reaches the caller; on failure, the caller learns of it
				// through errorHandler or the popup.
				result?.Invoke(response, apiConnection);
			}
		}

		/// <summary>
		/// 教材のユニット一覧
		/// </summary>
		public IEnumerator MaterialUnitList(int materialId, int affiliationId, Action<MaterialUnitListResponse, ApiConnection> result, Action<Error> errorHandler = null)
		{
			var o = new
			{
				material_id = materialId,
				affiliation_id = affiliationId,
			};
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return Connect($"{ g_ServerUri }/api/organization/material_unit_list"
				, JsonConvert.SerializeObject(o)
				, true
				, true
				, true
				, true
				, true
				, true
				, true
				, (ret, apiRet) =>
				{
					apiResult = ret;
					apiConnection = apiRet;
				}
				, new ErrorHandler(errorHandler));
			var response = MaterialUnitListResponse.ParseResult(apiResult);
			if (response != null)
			{
				result?.Invoke(response, apiConnection);
			}
		}
	}
}
