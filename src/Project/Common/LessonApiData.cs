/*
 * Coroutine that starts an organisation lesson on the server: it posts the lesson ids and the
 * player's affiliation, material and character, then parses the reply. On success it applies the
 * tickets and, for AI talk lessons, keeps the uuid in PlayData. Callers yield LessonStart and then
 * read isOrganizationStartResponse.
 */
using System.Collections;
using UnityEngine;
using Newtonsoft.Json;
using static Project.Common.WebApiManager;

namespace Project.Common
{
	/// <summary>
	/// 団体レッスンの開始通信。開始するとチケットを1枚消費する
	/// </summary>
	public class LessonApiData : MonoBehaviour
	{
		/// <summary>開始に成功した時の応答。失敗時はnull</summary>
		public OrganizationStartResponse isOrganizationStartResponse = null;

		public IEnumerator LessonStart(int contentCase, int id)
		{
			// Cleared first so that a failed start never leaves an earlier response behind.
			isOrganizationStartResponse = null;
			var o = new
			{
				group_id = contentCase,
				content_id = id,
				affiliation_id = PlayData.Instance.isAffiliationID,
				teaching_material_id = PlayData.Instance.isTeachingMaterialsID,
				character_id = PlayData.Instance.m_playCharacterID,
			};
			ApiResult apiResult = null;
			yield return WebApiManager.Instance.Connect($"{ g_ServerUri }/api/organization/start"
				, JsonConvert.SerializeObject(o)
				, true, true, true, true, true, true, true
				, (ret, apiRet) => apiResult = ret
				, new ErrorHandler(null));
			var response = OrganizationStartResponse.ParseResult(apiResult);
			if (response == null)
			{
				yield break;
			}
			response.ApplyTickets();
			if (contentCase == (int)OrganizationLessonListResponse.ContentCase.AITALK)
			{
				PlayData.Instance.uuID = response.uuid;
			}
			isOrganizationStartResponse = response;
		}
	}
}
