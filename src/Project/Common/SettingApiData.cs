/*
 * Loads and saves the microphone setting through the setting API, and writes the value the server
 * returns into PlayData.
 */
using System.Collections;
using UnityEngine;
using Newtonsoft.Json;
using static Project.Common.WebApiManager;

namespace Project.Common
{
	/// <summary>
	/// マイク設定（自動／押して話す）をサーバーと同期する
	/// </summary>
	public class SettingApiData : MonoBehaviour
	{
		/// <summary>最後に受け取った設定。失敗時はnull</summary>
		public SettingResponse isSettingResponse = null;

		/// <summary>サーバーの設定をPlayDataに読み込む</summary>
		public IEnumerator SettingLoad()
		{
			yield return Send("load", new { });
		}

		/// <summary>PlayDataの設定をサーバーに保存する</summary>
		public IEnumerator SettingSave()
		{
			yield return Send("save", new
			{
				isVoiceRecognitionSwitchingEnabled = PlayData.Instance.isVoiceRecognitionSwitchingEnabled,
			});
		}

		private IEnumerator Send(string action, object o)
		{
			ApiResult apiResult = null;
			// With every flag on, a network failure is resent once, the session ID is sent, and NG
			// or cheat replies fail; with no handler, a failure shows the error popup.
			yield return WebApiManager.Instance.Connect($"{ g_ServerUri }/api/setting/{action}"
				, JsonConvert.SerializeObject(o)
				, true, true, true, true, true, true, true
				, (ret, apiRet) => apiResult = ret
				, new ErrorHandler(null));
			// On any failure this is null and PlayData keeps its value; after a save, the server's
			// reply, not the sent value, lands in PlayData.
			isSettingResponse = SettingResponse.ParseResult(apiResult);
			if (isSettingResponse != null)
			{
				PlayData.Instance.isVoiceRecognitionSwitchingEnabled = isSettingResponse.isVoiceRecognitionSwitchingEnabled;
			}
		}
	}
}
