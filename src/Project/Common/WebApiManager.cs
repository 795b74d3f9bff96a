/*
 * Wraps server endpoints of the app's Web API as Unity coroutines on the partial WebApiManager
 * MonoBehaviour: account logout, password change and registration, admin commands, authentication
 * and migration, billing receipts, collaboration quests, the AI conversation end report and a
 * speech-synthesis usage counter. Most methods build an anonymous request object, serialize it to
 * JSON, and yield on Connect with a URL built from g_ServerUri, seven boolean flags and a
 * completion lambda. The lambda stores the ApiResult and ApiConnection in locals. Those locals are
 * then passed to the matching response type's ParseResult, and the parsed response goes to the
 * caller's callback together with the connection. Nothing is sent until the returned enumerator is
 * advanced, so callers must start these methods as coroutines or yield on them.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Networking;
using BestHTTP;
using BestHTTP.JSON.LitJson;
using Newtonsoft.Json;

namespace Project.Common {

	/// <summary>
	/// Web-API関連のクラス
	/// </summary>
	public partial class WebApiManager :MonoBehaviour
	{
		/// <summary>
		/// ログアウト
		/// </summary>
		public IEnumerator AccountLogout(System.Action<AccountLogoutResponse, ApiConnection> result, System.Action<Error> errorHandler = null)
		{
			// HTTP-Request・POSTパラメータの作成
			var o = new
			{
			};
			// apiResult and apiConnection stay null unless Connect invokes the completion lambda,
			// so ParseResult and the callback see either what the lambda captured or null.
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			// The empty anonymous object gives a request with no body fields. This call differs
			// from most in this file by passing false as the last flag, the one labelled
			// isCheatWarning in AccountDeleteApi.
			yield return Connect($"{ g_ServerUri }/api/account/logout"
				, JsonMapper.ToJson(o)
				, true
				, true
				, true
				, true
				, true

				, true
				, false
				, (ret, apiRet) =>
				{
					apiResult = ret;
					apiConnection = apiRet;
				}
				, new ErrorHandler(errorHandler));
			// ParseResult runs only after the yield completes, so it sees the last values assigned
			// by the completion lambda.
			var response = AccountLogoutResponse.ParseResult(apiResult);
			result?.Invoke(response, apiConnection);
			yield break;
		}

		/// <summary>
		/// ログアウト
		/// ウイルススキャン等のセキュリティチェックが走ると、端末とサーバーでセッションIDの同期が取れなくなり
		/// ログアウトAPIが失敗に終わることがあるので、そうなった場合はセッションをログインした時のものに置き換えて再度ログインする必要があるので、実装している
		/// </summary>
		public IEnumerator AccountLogout(System.Action success, System.Action<Error> errorHandler = null)
		{
			// When no session ID is held, a login is performed and awaited first, so the logout
			// request that follows goes out only after it. AccountLogin receives the stored login
			// ID, two empty strings and the organization code.
			if (string.IsNullOrEmpty(PlayData.Instance.SessionId))
			{
				//セッションIDがなかったら、ログインしておく
				string code = PlayData.Instance.OrganizationCode;
				string loginId = PlayData.Instance.LoginId;
				yield return AccountLogin(loginId, "", "", code);
			}
			// HTTP-Request・POSTパラメータの作成
			var o = new
			{
			};
			// After the optional login, the request is identical to the one in the first overload,
			// including the false last flag.
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return Connect($"{ g_ServerUri }/api/account/logout"
			   , JsonMapper.ToJson(o)
			   , true
			   , true
			   , true
			   , true
			   , true

			   , true
			   , false
			   , (ret, apiRet) =>
			   {
				   apiResult = ret;
				   apiConnection = apiRet;
			   }
			   , new ErrorHandler(errorHandler));
			var response = AccountLogoutResponse.ParseResult(apiResult);
			// The parsed response is not passed on. success takes no arguments and is invoked once
			// Connect yields back, whatever apiResult holds, so a caller that needs failure
			// details must rely on errorHandler.
			success?.Invoke();
			yield break;
		}

		/// <summary>
		/// パスワード変更
		/// </summary>
		public IEnumerator AccountPassword(string password, System.Action<AccountPasswordResponse, ApiConnection> result, System.Action<Error> errorHandler = null)
		{
			// HTTP-Request・POSTパラメータの作成
			var o = new
			{
				pw = password,
			};
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			// The new password is sent as the pw field, and all seven flags are true here.
			yield return Connect($"{ g_ServerUri }/api/account/change_password"
				, JsonMapper.ToJson(o)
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
			var response = AccountPasswordResponse.ParseResult(apiResult);
			// The popup is awaited only when the transport reports success but ParseResult returns
			// null. With a null apiResult or a failed call the popup is skipped. In every path
			// that reaches this point, the callback below still runs, possibly with a null
			// response.
			if (apiResult != null && apiResult.isSuccess && response == null)
			{
				// 通信結果が成功の場合
				// apiResult.isSuccess	通信結果(true:成功、false:失敗)
				// response 			アカウント関連のWebApiの場合、ステータス毎にレスポンスの型が異なるため、解析した結果が定型データでない場合に返ってくる。setProduction用の解析結果。解析不能な場合はnullが代入される。

				// ここに respone が 解析不能ことへの対応を記入
				yield return ShowErrorPopup(ERROR_UNKNOWN);
			}

			result?.Invoke(response, apiConnection);
			yield break;
		}


		/// <summary>
		/// 会員登録
		/// </summary>
		public IEnumerator AccountRegist(int inAppVersion, int inDataVersion, string inPushToken, string pw, int termNum, System.Action<AccountLoginResponse, ApiConnection> result, System.Action<Error> errorHandler = null)
		{
			// InitReqCnt is called before the request only in the registration, continue, login,
			// migration check, start and delete methods; the other methods here do not call it.
			InitReqCnt();
			// HTTP-Request・POSTパラメータの作成
			var o = new
			{
				app_ver = inAppVersion,
				dt_ver = inDataVersion,
				push_token_apns = inPushToken,
				pw = pw,
				term_num = termNum, //利用規約バージョン
			};
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			// Unlike most calls here, the third, fourth and last flags are false. AccountDeleteApi
			// labels these three positions isSync, isOK and isCheatWarning.
			yield return Connect($"{ g_ServerUri }/api/account/regist"
				, JsonMapper.ToJson(o)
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
			// The body is parsed with AccountRegistResponse.ParseResult, but the callback is typed
			// to take AccountLoginResponse, so that parser's return type must be assignable to
			// AccountLoginResponse for this to compile.
			var response = AccountRegistResponse.ParseResult(apiResult);
			result?.Invoke(response, apiConnection);
			yield break;
		}

		/// <summary>
		/// 運営向けチート
		/// </summary>

		public IEnumerator AdmincmdCheat(string inCommand, System.Action<AdmincmdCheatResponse, ApiConnection> result, System.Action<Error> errorHandler = null)
		{
			// HTTP-Request・POSTパラメータの作成
			var o = new
			{
				command = inCommand,
			};
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			// The caller's command string is sent unchanged as the command field, with all flags
			// true.
			yield return Connect($"{ g_ServerUri }/api/admincmd/cheat"
				, JsonMapper.ToJson(o)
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
			var response = AdmincmdCheatResponse.ParseResult(apiResult);
			result?.Invoke(response, apiConnection);
			yield break;
		}

		/// <summary>
		/// AI英会話の会話終了
		/// </summary>
		public IEnumerator AiTalkGameEnd(int classRoomId, int materialId, AiTalkGameEndApiRequest request, System.Action<AiTalkGameEndResponse, ApiConnection> result, System.Action<Error> errorHandler = null)
		{
			//PlayDataから、その他のパラメータを使って送信してみる
			var o = new
			{
				group_id = (int)PlayData.Instance.PlayGameInfo.isOrgCase,
				play_game_id = PlayData.Instance.PlayGameId,
				n_evaluation = request.nEvaluation,
				n_judgement = request.nJudgement,
				lpt = request.lpt,
				phoneameList = request.phoneameList,
				class_room_id = classRoomId,
				material_id = materialId,
				medal = request.medal,
				speechCount = request.speechCount,
				maxSpeech = request.maxSpeech,
				totalScore = request.totalScore,
				uuid = request.uuid
			};

			//サーバから取得した制限サイズを加味して送信ログを調整した上で送信する
			//まずは現在のログのサイズを調べる
			string postJson = Newtonsoft.Json.JsonConvert.SerializeObject(o);
			// GetByteCount measures the UTF-8 size of the serialized body, and this size is what
			// the limits below are compared against; a multi-byte character counts as more than
			// one byte.
			int post_size = System.Text.Encoding.UTF8.GetByteCount(postJson);

			//サーバからの制限数が取得出来ていれば制限をかける
			if (PlayData.Instance.AITalk_SpeechSize > -1)
			{
				// The server value is multiplied by 1024 * 1024, and the same result is used for
				// both the trigger limit and the pruning target; for example, a value of 2 gives
				// 2,097,152 bytes. When the value is -1 or lower, both fields keep whatever they
				// held before.
				int sizeLimitBytes = PlayData.Instance.AITalk_SpeechSize * 1024 * 1024;
				_postSizeLimit = sizeLimitBytes;
				_postSizePrune = sizeLimitBytes;
			}

			// These logs report the limit, the target the pruning loop aims for, and the measured
			// body size.
			Debug.Log(string.Format("サイズ上限: {0} この値まで削る: {1}", _postSizeLimit, _postSizePrune));
			Debug.Log(string.Format("バイト数: {0}", post_size));
			//制限値を超えているうちは、ユーザ音声のログを消して制限値に近づける
			if (post_size >= _postSizeLimit)
			{
				// Pruning happens only when the body reaches the limit and phoneameList is a
				// List<object[]>. Otherwise postJson is sent as first serialized, even if it is
				// oversized.
				Debug.Log("ポストサイズが上限を超えました");
				//会話履歴のリストは[1][1]。2番目の要素が会話履歴のリスト
				if (o.phoneameList is List<object[]> talkHistoryList)
				{
					// The anonymous object holds a reference to this list, so the entries blanked
					// below change what the second SerializeObject call writes.
					Debug.Log("会話履歴数 :" + talkHistoryList.Count.ToString());
					// j counts back from the end: j = 1 reads the last entry, j = 2 the one before
					// it, and so on down to the first entry.
					int j = 1;
					//順番が2→ユーザ音声の順でログを消していく。順番が1のAI音声は削らない
					int turnType = 0;

					// Each pass blanks at most one entry. The loop ends when the estimated size
					// drops below the target, or through the bound check below. Example: the
					// target is 2,097,152 bytes and the body is 2,100,000 bytes, and the last
					// entry is type 2 with 5,000 characters of text; one pass brings the estimate
					// to 2,095,000 and the loop stops.
					while (post_size >= _postSizePrune)
					{
						//会話履歴のリストを最後尾から順番に見る
						turnType = System.Convert.ToInt32(talkHistoryList[talkHistoryList.Count - j][0]);
						Debug.Log("順番 :" + turnType.ToString());
						// Only entries whose first element converts to 2 are blanked. Entries of
						// type 1, or any other value, are passed over but still advance j.
						if (turnType == 2)
						{
							//2つ目の要素の文字数を調べると、ユーザ音声のサイズ近似値が分かる
							int userVoiceLength = talkHistoryList[talkHistoryList.Count - j][1].ToString().Length;
							Debug.Log(string.Format("削るバイト数 :{0}", userVoiceLength));
							//サイズが削ったので減る
							post_size -= userVoiceLength;
							//データを削る
							talkHistoryList[talkHistoryList.Count - j][1] = "";
							Debug.Log(string.Format("削った後のバイト数 :{0}", post_size));
						}
						// The bound check follows the increment. With 30 entries, the loop reads
						// indices 29 down to 0 and then stops, even if the estimate is still above
						// the target.
						j++;
						//会話履歴のリスト数まで は見られるようにカウントしておく。多くても30個くらい
						if (j > talkHistoryList.Count)
						{
							Debug.Log("ループの最大数に達したのでループを終了します");
							//念のためこちらでもループの抜けを画策しておく。
							break;
						}
					}
					//会話履歴のリストを書き換える
					postJson = Newtonsoft.Json.JsonConvert.SerializeObject(o); //再度変換する
				}

			}

			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			// The endpoint receives postJson: the re-serialized, pruned body when pruning ran, and
			// the first serialization otherwise.
			yield return Connect($"{ g_ServerUri }/api/organization/chatgpt_end"
				, postJson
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

			//ai 英会話の会話終了APIの通信後、その時のリクエストパラメータを保持しておく
			PlayData.Instance.AiTalkGameEndApiRequest = request;


			// The request was stored in PlayData just above, before the result is parsed and
			// without regard to whether the call succeeded.
			var response = AiTalkGameEndResponse.ParseResult(apiResult);
			if (apiResult != null && apiResult.isSuccess && response == null)
			{
				// 通信結果が成功の場合
				// apiResult.isSuccess	通信結果(true:成功、false:失敗)
				// response 			アカウント関連のWebApiの場合、ステータス毎にレスポンスの型が異なるため、解析した結果が定型データでない場合に返ってくる。setProduction用の解析結果。解析不能な場合はnullが代入される。

				// ここに respone が 解析不能ことへの対応を記入
				yield return ShowErrorPopup(ERROR_UNKNOWN);
			}

			// The callback runs only after the ShowErrorPopup coroutine, when started, has
			// finished, because that coroutine is awaited first.
			result?.Invoke(response, apiConnection);
			yield break;
		}

		//アカウント削除API
		public IEnumerator AccountDeleteApi(System.Action _deleteComplateCallback, System.Action<Error> _deleteErrorCallback)
		{
			// HTTP-Request・POSTパラメータの作成
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			// InitReqCnt is reached through Instance here, while the other methods call it
			// directly on this object.
			Instance.InitReqCnt();
			var o = new
			{
				user_code = PlayData.Instance.UserCode,
			};
			// Unlike the other methods, the error argument is a lambda rather than an ErrorHandler
			// built from an optional delegate. The flags are labelled inline, and all seven are
			// true.
			yield return Connect($"{g_ServerUri}/api/auth/delete_account",
			  JsonMapper.ToJson(o),
			  true, //isRetry
			  true, //isSound
			  true, //isSync
			  true, //isOK
			  true, //isNG
			  true, //isError
			  true, //isCheatWarning
				  (ret, apiRet) => { apiResult = ret; apiConnection = apiRet; },//comp
			   (Error error) => //error
			   {
				   // _deleteErrorCallback is invoked without a null check, so callers must supply
				   // it. The completion callback below runs only when isSuccess is true, so a
				   // failed call does not invoke _deleteComplateCallback.
				   _deleteErrorCallback(error);
			   });
			// apiResult is not null-checked here, so if the completion lambda never ran, this line
			// throws.
			if (apiResult.isSuccess == true)
				_deleteComplateCallback();

		}



		/// <summary>
		/// 規約同意
		/// </summary>
		public IEnumerator AuthAgree(int inVersion, System.Action<AuthAgreeResponse, ApiConnection> result, System.Action<Error> errorHandler = null)
		{
			// HTTP-Request・POSTパラメータの作成
			var o = new
			{
				version = inVersion,
			};
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			// The caller's terms version is sent as version, with all flags true.
			yield return Connect($"{ g_ServerUri }/api/auth/agreement"
				, JsonMapper.ToJson(o)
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
			var response = AuthAgreeResponse.ParseResult(apiResult);
			result?.Invoke(response, apiConnection);
			yield break;
		}



		/// <summary>
		/// 続行
		/// </summary>
		public IEnumerator AuthContinue(string inLoginId, int inAppVersion, int inDataVersion, string inPushToken, System.Action<AuthContinueResponse, ApiConnection> result, System.Action<Error> errorHandler = null)
		{
			InitReqCnt();
			// HTTP-Request・POSTパラメータの作成
			var o = new
			{
				login_id = inLoginId,
				app_ver = inAppVersion,
				dt_ver = inDataVersion,
				push_token_apns = inPushToken,
			};
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			// Only the third flag is false here, whereas login, start and the migration check also
			// pass false for the fourth.
			yield return Connect($"{ g_ServerUri }/api/auth/continue"
				, JsonMapper.ToJson(o)
				, true
				, true
				, false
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
			var response = AuthContinueResponse.ParseResult(apiResult);
			result?.Invoke(response, apiConnection);
			yield break;
		}

		/// <summary>
		/// ログイン
		/// </summary>

		public IEnumerator AuthLogin(string inLoginId, int inAppVersion, int inDataVersion, string inPushToken, System.Action<AuthLoginResponse, ApiConnection> result, System.Action<Error> errorHandler = null)
		{
			InitReqCnt();
			// HTTP-Request・POSTパラメータの作成
			var o = new
			{
				login_id = inLoginId,
				app_ver = inAppVersion,
				dt_ver = inDataVersion,
				push_token_apns = inPushToken,
			};
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			// The third and fourth flags are false, as in AuthStart, AuthMigrateChk and
			// AuthMigration.
			yield return Connect($"{ g_ServerUri }/api/auth/login"
				, JsonMapper.ToJson(o)
				, true
				, true
				, false
				, false
				, true

				, true
				, true
				, (ret, apiRet) =>
				{
					apiResult = ret;
					apiConnection = apiRet;
				}
				, new ErrorHandler(errorHandler));
			var response = AuthLoginResponse.ParseResult(apiResult);
			result?.Invoke(response, apiConnection);
			yield break;
		}

		/// <summary>
		/// 移行ユーザー確認
		/// </summary>
		public IEnumerator AuthMigrateChk(string inUserCode, string inPassWord, System.Action<AuthMigrateChkResponse, ApiConnection> result, System.Action<Error> errorHandler = null)
		{
			InitReqCnt();
			// HTTP-Request・POSTパラメータの作成
			var o = new
			{
				user_code = inUserCode,
				pw = inPassWord,
			};
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return Connect($"{ g_ServerUri }/api/auth/migrate_chk"
				, JsonMapper.ToJson(o)
				, true
				, true
				, false
				, false
				, true

				, true
				, true
				, (ret, apiRet) =>
				{
					apiResult = ret;
					apiConnection = apiRet;
				}
				, new ErrorHandler(errorHandler));
			var response = AuthMigrateChkResponse.ParseResult(apiResult);
			result?.Invoke(response, apiConnection);
			yield break;
		}

		/// <summary>
		/// 移行処理
		/// </summary>
		public IEnumerator AuthMigration(string inUserCode, string inPassWord, System.Action<AuthMigrationResponse, ApiConnection> result, System.Action<Error> errorHandler = null)
		{
			// HTTP-Request・POSTパラメータの作成
			var o = new
			{
				user_code = inUserCode,
				pw = inPassWord,
			};
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return Connect($"{ g_ServerUri }/api/auth/migration"
				, JsonMapper.ToJson(o)
				, true
				, true
				, false
				, false
				, true

				, true
				, true
				, (ret, apiRet) =>
				{
					apiResult = ret;
					apiConnection = apiRet;
				}
				, new ErrorHandler(errorHandler));
			var response = AuthMigrationResponse.ParseResult(apiResult);
			result?.Invoke(response, apiConnection);
			yield break;
		}

		/// <summary>
		/// ユーザー登録
		/// </summary>
		public IEnumerator AuthRegist(string inName, System.Action<AuthRegistResponse, ApiConnection> result, System.Action<Error> errorHandler = null)
		{
			// HTTP-Request・POSTパラメータの作成
			var o = new
			{
				name = inName,
			};
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			// This method sends only a name, with all flags true, unlike AccountRegist, which
			// sends versions, a token, a password and the terms number with three flags false.
			yield return Connect($"{ g_ServerUri }/api/auth/regist"
				, JsonMapper.ToJson(o)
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
			var response = AuthRegistResponse.ParseResult(apiResult);
			result?.Invoke(response, apiConnection);
			yield break;
		}

		/// <summary>
		/// 起動
		/// </summary>
		/// <param name="inAppVersion">アプリバージョン</param>
		/// <param name="inDataVersion">データバージョン</param>
		/// <param name="result">結果</param>
		/// <param name="errorHandler">エラー処理</param>

		public IEnumerator AuthStart(int inAppVersion, int inDataVersion, string inPushToken, System.Action<AuthStartResponse, ApiConnection> result, System.Action<Error> errorHandler = null)
		{
			// HTTP-Request・POSTパラメータの作成
			var o = new
			{
				app_ver = inAppVersion,
				data_ver = inDataVersion,
				push_token_apns = inPushToken,
			};
			// InitReqCnt runs here after the request object is built but before Connect. The data
			// version goes out as data_ver, whereas the other methods in this file send dt_ver.
			InitReqCnt();
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return Connect($"{ g_ServerUri }/api/auth/start"
				, JsonMapper.ToJson(o)
				, true
				, true
				, false
				, false
				, true

				, true
				, true
				, (ret, apiRet) =>
				{
					apiResult = ret;
					apiConnection = apiRet;
				}
				, new ErrorHandler(errorHandler));
			var response = AuthStartResponse.ParseResult(apiResult);
			result?.Invoke(response, apiConnection);
			yield break;
		}

		/// <summary>
		/// MSストアのシークレットトークンの取得
		/// </summary>
		public IEnumerator BillingAzureAdToken(System.Action<BillingMicrosoftStoreTokenResponse, ApiConnection> result, System.Action<Error> errorHandler = null)
		{
			// HTTP-Request・POSTパラメータの作成
			var o = new
			{
			};
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			// No body fields are sent; the token, if any, comes back through
			// BillingMicrosoftStoreTokenResponse.ParseResult.
			yield return Connect($"{ g_ServerUri }/api/billing/make_azuread_token"
				, JsonMapper.ToJson(o)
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
			var response = BillingMicrosoftStoreTokenResponse.ParseResult(apiResult);
			result?.Invoke(response, apiConnection);
			yield break;
		}



		/// <summary>
		/// 購入リストAPI
		/// </summary>
		public IEnumerator BillingList(System.Action<BillingListResponse, ApiConnection> result, System.Action<Error> errorHandler = null)
		{
			// HTTP-Request・POSTパラメータの作成
			var o = new
			{
			};
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return Connect($"{ g_ServerUri }/api/billing/list"
				, JsonMapper.ToJson(o)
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
			var response = BillingListResponse.ParseResult(apiResult);
			result?.Invoke(response, apiConnection);
			yield break;
		}

		/// <summary>
		/// 購入レシート送信
		/// </summary>
		public IEnumerator BillingPurchaseAndroid(string inReceipt, string inSignature, System.Action<BillingPurchaseAndroidResponse, ApiConnection> result, System.Action<Error> errorHandler = null)
		{
			// HTTP-Request・POSTパラメータの作成
			var o = new
			{
				receipt = inReceipt,
				signature = inSignature,
			};
			// Android purchases send both the receipt and its signature, while the iOS and
			// Microsoft Store methods below send only the receipt.
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return Connect($"{ g_ServerUri }/api/billing/purchase_android"
				, JsonMapper.ToJson(o)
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
			var response = BillingPurchaseAndroidResponse.ParseResult(apiResult);
			result?.Invoke(response, apiConnection);
			yield break;
		}


		/// <summary>
		/// 購入レシート送信
		/// </summary>
		public IEnumerator BillingPurchaseiOS(string inReceipt, System.Action<BillingPurchaseiOSResponse, ApiConnection> result, System.Action<Error> errorHandler = null)
		{
			// HTTP-Request・POSTパラメータの作成
			var o = new
			{
				receipt = inReceipt,
			};
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return Connect($"{ g_ServerUri }/api/billing/purchase_ios"
				, JsonMapper.ToJson(o)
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
			var response = BillingPurchaseiOSResponse.ParseResult(apiResult);
			result?.Invoke(response, apiConnection);
			yield break;
		}


		/// <summary>
		/// 購入レシート送信
		/// </summary>
		public IEnumerator BillingPurchaseMicrosoftStore(string inReceipt, System.Action<BillingPurchaseMicrosoftStoreResponse, ApiConnection> result, System.Action<Error> errorHandler = null)
		{
			// HTTP-Request・POSTパラメータの作成
			var o = new
			{
				receipt = inReceipt,
			};
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return Connect($"{ g_ServerUri }/api/billing/purchase_microsoft"
				, JsonMapper.ToJson(o)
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
			var response = BillingPurchaseMicrosoftStoreResponse.ParseResult(apiResult);
			result?.Invoke(response, apiConnection);
			yield break;
		}

		/// <summary>
		/// コラボイベントリスト
		/// </summary>
		public IEnumerator CollaborationCollabolist(int inGenre, System.Action<CollaborationCollabolistResponse, ApiConnection> result, System.Action<Error> errorHandler = null)
		{
			// HTTP-Request・POSTパラメータの作成
			var o = new
			{
				genre = inGenre,   // ジャンル
			};
			// The genre value is passed through unchanged as genre.
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return Connect($"{ g_ServerUri }/api/collaboration/collabo_list"
				, JsonMapper.ToJson(o)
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
			var response = CollaborationCollabolistResponse.ParseResult(apiResult);
			result?.Invoke(response, apiConnection);
			yield break;
		}

		/// <summary>
		/// コラボレーション終了
		/// </summary>
		public IEnumerator CollaborationEnd(QuestEndRequest request, System.Action<CollaborationEndResponse, ApiConnection> result, System.Action<Error> errorHandler = null)
		{
			// HTTP-Request・POSTパラメータの作成
			var o = new
			{
				id = PlayData.Instance.PlayGameId, // プレーしているゲームID
				lpt = request.lpt,  // 学習時間(Start-End間での時間 ミリ秒)
				skipPart = request.skipPart, // スキップした章始番号(Setter毎に１つ､複数の場合は、[1,2]でデータ記録)
				pronunciation = request.pronunciation, //発音スコア
				impression = request.impression, //印象度スコア
				fluency = request.fluency, //流暢さスコア
				talkScore = request.talkScore, //トークランキングスコア
				phonemeList = request.phonemeList, //AI発音辞書を利用して音素分析したログ
				errorList = request.errorList //AI発音辞書を利用して音素分析して、何かしらの問題があった場合にテキストを記録
			};
			// The game ID comes from PlayData rather than from request, so PlayData.PlayGameId
			// must hold the current game before this call.
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return Connect($"{ g_ServerUri }/api/collaboration/end"
				, JsonMapper.ToJson(o)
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
			var response = CollaborationEndResponse.ParseResult(apiResult);
			result?.Invoke(response, apiConnection);
			yield break;
		}

		/// <summary>
		/// コラボレーション途中リタイア
		/// </summary>
		public IEnumerator CollaborationRetire(RetireRequest collaborationRetire, System.Action<CollaborationRetireResponse, ApiConnection> result, System.Action<Error> errorHandler = null)
		{
			// HTTP-Request・POSTパラメータの作成
			var o = new
			{
				id = collaborationRetire.id, // プレーしているゲームID
				lpt = collaborationRetire.lpt,  // 学習時間(Start-End間での時間 ミリ秒)
				retirePart = collaborationRetire.retirePart, // リタイアした章始番号(Setter毎に１つ)
				failedList = collaborationRetire.failedList// 連続失敗リスト
			};
			// Unlike CollaborationEnd, this method takes the game ID from the request object.
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return Connect($"{ g_ServerUri }/api/collaboration/retire"
				, JsonMapper.ToJson(o)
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
			var response = CollaborationRetireResponse.ParseResult(apiResult);
			result?.Invoke(response, apiConnection);
			yield break;
		}

		/// <summary>
		/// コラボレーション開始
		/// </summary>
		public IEnumerator CollaborationStart(int questId, System.Action<CollaborationStartResponse, ApiConnection> result, System.Action<Error> errorHandler = null)
		{
			// HTTP-Request・POSTパラメータの作成
			var o = new
			{
				quest_id = questId,
			};
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return Connect($"{ g_ServerUri }/api/collaboration/start"
				, JsonMapper.ToJson(o)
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
			var response = CollaborationStartResponse.ParseResult(apiResult);
			result?.Invoke(response, apiConnection);
			yield break;
		}

		/// <summary>
		/// テーマリスト
		/// </summary>

		public IEnumerator CollaborationTopiclist(int collaboId, System.Action<CollaborationTopiclistResponse, ApiConnection> result, System.Action<Error> errorHandler = null)
		{
			// HTTP-Request・POSTパラメータの作成
			var o = new
			{
				collabo_id = collaboId,   // コラボクエストID
			};
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return Connect($"{ g_ServerUri }/api/collaboration/topic_list"
				, JsonMapper.ToJson(o)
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
			var response = CollaborationTopiclistResponse.ParseResult(apiResult);
			// Only this method, AccountPassword, AiTalkGameEnd and AzureTTSCounter check for a
			// successful call whose body could not be parsed; the other methods pass such a null
			// response straight to the callback.
			if (apiResult != null && apiResult.isSuccess && response == null)
			{
				// 通信結果が成功の場合
				// apiResult.isSuccess	通信結果(true:成功、false:失敗)
				// response 			アカウント関連のWebApiの場合、ステータス毎にレスポンスの型が異なるため、解析した結果が定型データでない場合に返ってくる。setProduction用の解析結果。解析不能な場合はnullが代入される。

				// ここに respone が 解析不能ことへの対応を記入
				yield return ShowErrorPopup(ERROR_UNKNOWN);
			}
			result?.Invoke(response, apiConnection);
			yield break;
		}



		/// <summary>
		/// AzureTTS処理をした回数、何文字送信したかを送るAPI
		/// AzureTTSのコストを抑えつつ、不正利用検知
		/// </summary>
		public IEnumerator AzureTTSCounter(System.Action<AzureTTSCounterResponse, ApiConnection> result, System.Action<Error> errorHandler = null)
		{
			//一回も処理をしていなかったら処理をスルー
			if (AzureSpeechServiceManager.ConnectCount == 0 || AzureSpeechServiceManager.WordNumCount == 0)
			{
				// If either counter is zero, the coroutine ends before any request is made, and
				// neither result nor errorHandler is invoked, so a caller waiting on result must
				// also handle finishing without a callback.
				Debug.Log("AzureTTSの不正利用検知用：AzureTTS未使用なので通信スキップ");
				Debug.Log("AzureTTSの不正利用検知用：----------------------");
				yield break;
			}

			// The counters are only read in this method; nothing here resets them after they are
			// sent.
			Debug.Log("AzureTTSの不正利用検知用：通信回数数合計：" + AzureSpeechServiceManager.ConnectCount);
			Debug.Log("AzureTTSの不正利用検知用：文字数合計：" + AzureSpeechServiceManager.WordNumCount);
			// HTTP-Request・POSTパラメータの作成
			var o = new
			{
				connect_count = AzureSpeechServiceManager.ConnectCount,
				char_count = AzureSpeechServiceManager.WordNumCount
			};
			ApiResult apiResult = null;
			ApiConnection apiConnection = null;
			yield return Connect($"{ g_ServerUri }/api/organization/azuretts_counter"
				, JsonMapper.ToJson(o)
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
			// The response is parsed from whatever the completion lambda stored, and the popup
			// check below treats a null parse of a successful call as an unknown error.
			var response = AzureTTSCounterResponse.ParseResult(apiResult);
			if (apiResult != null && apiResult.isSuccess && response == null)
			{
				// 通信結果が成功の場合
				// apiResult.isSuccess	通信結果(true:成功、false:失敗)
				// response 			アカウント関連のWebApiの場合、ステータス毎にレスポンスの型が異なるため、解析した結果が定型データでない場合に返ってくる。setProduction用の解析結果。解析不能な場合はnullが代入される。

				// ここに respone が 解析不能ことへの対応を記入
				yield return ShowErrorPopup(ERROR_UNKNOWN);
			}
			result?.Invoke(response, apiConnection);


			Debug.Log("AzureTTSの不正利用検知用：----------------------");
			yield break;
		}

	}
}
