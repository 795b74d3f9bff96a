/*
 * Declares the reply and request shapes of the web API, plus one shared reader that turns a
 * successful ApiResult into them. Every ParseResult goes through Parse, which takes the reply's
 * data object and deserializes it with Newtonsoft. Types that name a key also require that key to
 * be present, which keeps an empty or unrelated data object from passing as a valid reply. Types
 * with no fields come from ApiResponse and accept any data object. Ticket replies also write their
 * counts into PlayData through ApplyTickets.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Project.Common {

	/// <summary>
	/// Web-APIのレスポンス・リクエストの型
	/// </summary>
	public partial class WebApiManager
	{
		/// <summary>
		/// Reads the reply's "data" object into T. Null when the call failed, the body is not JSON
		/// or "data" lacks the defining key.
		/// </summary>
		private static T Parse<T>(ApiResult apiResult, string key = null) where T : class
		{
			// A failed call never reaches the JSON, so a status NG reply that Connect judged a
			// failure yields null here.
			if (apiResult == null || !apiResult.isSuccess) return null;
			try
			{
				// as JObject turns a missing data entry, or one that is an array or a scalar, into
				// null instead of throwing.
				var data = JObject.Parse(apiResult.json)["data"] as JObject;
				// The key check is an exact-name lookup; for example, data {} with key uuid
				// returns null, while ToObject fills only the fields it finds and leaves the rest
				// at their defaults.
				if (data == null || (key != null && data[key] == null)) return null;
				return data.ToObject<T>();
			}
			catch (JsonException)
			{
				return null;
			}
		}

		/// <summary>Replies with no field the client reads.</summary>
		public class ApiResponse<T> where T : class
		{
			/// <summary>
			/// No key is given, so any data object, even an empty one, parses to an instance.
			/// </summary>
			public static T ParseResult(ApiResult apiResult) => Parse<T>(apiResult);
		}

		/// <summary>
		/// Each type passes itself as T, so its inherited ParseResult returns its own type.
		/// </summary>
		public class AccountLogoutResponse : ApiResponse<AccountLogoutResponse> { }
		public class AccountPasswordResponse : ApiResponse<AccountPasswordResponse> { }
		public class AdmincmdCheatResponse : ApiResponse<AdmincmdCheatResponse> { }
		public class AiTalkGameEndResponse : ApiResponse<AiTalkGameEndResponse> { }
		public class AuthAgreeResponse : ApiResponse<AuthAgreeResponse> { }
		public class AuthContinueResponse : ApiResponse<AuthContinueResponse> { }
		public class AuthLoginResponse : ApiResponse<AuthLoginResponse> { }
		public class AuthMigrateChkResponse : ApiResponse<AuthMigrateChkResponse> { }
		public class AuthMigrationResponse : ApiResponse<AuthMigrationResponse> { }
		public class AuthRegistResponse : ApiResponse<AuthRegistResponse> { }
		public class AuthStartResponse : ApiResponse<AuthStartResponse> { }
		public class BillingMicrosoftStoreTokenResponse : ApiResponse<BillingMicrosoftStoreTokenResponse> { }
		public class BillingListResponse : ApiResponse<BillingListResponse> { }
		public class BillingPurchaseAndroidResponse : ApiResponse<BillingPurchaseAndroidResponse> { }
		public class BillingPurchaseiOSResponse : ApiResponse<BillingPurchaseiOSResponse> { }
		public class BillingPurchaseMicrosoftStoreResponse : ApiResponse<BillingPurchaseMicrosoftStoreResponse> { }
		public class CollaborationCollabolistResponse : ApiResponse<CollaborationCollabolistResponse> { }
		public class CollaborationEndResponse : ApiResponse<CollaborationEndResponse> { }
		public class CollaborationRetireResponse : ApiResponse<CollaborationRetireResponse> { }
		public class CollaborationStartResponse : ApiResponse<CollaborationStartResponse> { }
		public class CollaborationTopiclistResponse : ApiResponse<CollaborationTopiclistResponse> { }
		public class AzureTTSCounterResponse : ApiResponse<AzureTTSCounterResponse> { }
		public class OrganizationLoginResponse { }
		public class OrganizationLoginResponse2 { }
		public class OrganizationLoginAddUnitListResponse
		{
			public class TeachingMaterialClass { }
		}
		public class OrganizationLoginAddUnitListResponse2 { }
		public class HomeShopResponse
		{
			public class NotificationData { }
		}

		/// <summary>
		/// ログイン情報。APIキーはAESで暗号化されている
		/// </summary>
		public class AccountLoginResponse
		{
			public int organizationID;
			public string encryptedApiKey;
			public string encryptedAzureOpenApiKey;
			public string encryptedAzureApiKey;
			public string ModelLLM;
			public string ModelSTT;
			public string TalkFeedbackModelLLM;
			public string ModelNameLLM;
			public string ModelNameSTT;
			public string TalkFeedbackModelNameLLM;
			public List<Affiliation> affiliationList;

			public class Affiliation
			{
				public int id;
				public string affiliationName;
				public List<TeachingMaterialClass> teachingMaterialClassList;
			}

			public class TeachingMaterialClass
			{
				public int teachingMaterialID;
				public string teachingMaterialName;
			}

			/// <summary>
			/// organizationID is the key that marks a login reply.
			/// </summary>
			public static AccountLoginResponse ParseResult(ApiResult apiResult) => Parse<AccountLoginResponse>(apiResult, "organizationID");
		}

		/// <summary>会員登録も同じログイン情報を返す</summary>
		public class AccountRegistResponse : AccountLoginResponse { }

		/// <summary>
		/// 残りチケット数。レッスン開始で消費し、中断で返却される
		/// </summary>
		public class TicketResponse
		{
			public int remainingTicket;
			public int exTicket;

			/// <summary>
			/// Overwrites both counts in PlayData with the reply's values rather than adding to
			/// them.
			/// </summary>
			public void ApplyTickets()
			{
				PlayData.Instance.remainingTicket = remainingTicket;
				PlayData.Instance.exTicket = exTicket;
			}
		}

		public class OrganizationStartResponse : TicketResponse
		{
			/// <summary>このプレイのID。AI英会話ではPlayData.uuIDになる</summary>
			public string uuid;

			/// <summary>
			/// Keyed on uuid, so a reply without a play ID parses to null even if ticket counts are
			/// present.
			/// </summary>
			public static OrganizationStartResponse ParseResult(ApiResult apiResult) => Parse<OrganizationStartResponse>(apiResult, "uuid");
		}

		public class AiTalkCancelResponse : TicketResponse
		{
			/// <summary>
			/// Keyed on remainingTicket, so exTicket may be absent and then reads as 0.
			/// </summary>
			public static AiTalkCancelResponse ParseResult(ApiResult apiResult) => Parse<AiTalkCancelResponse>(apiResult, "remainingTicket");
		}

		public class MaterialUnitListResponse
		{
			public List<UnitData> unitDatas = new List<UnitData>();

			public class UnitData
			{
				public int unitId;
				public string unitTitle;
			}

			/// <summary>
			/// Keyed on unitDatas, so a reply without the list parses to null rather than to an
			/// empty list.
			/// </summary>
			public static MaterialUnitListResponse ParseResult(ApiResult apiResult) => Parse<MaterialUnitListResponse>(apiResult, "unitDatas");
		}

		/// <summary>
		/// マイク設定
		/// </summary>
		public class SettingResponse
		{
			/// <summary>true: 自動, false: 押して話す</summary>
			public bool isVoiceRecognitionSwitchingEnabled;

			/// <summary>
			/// Keyed on the setting itself, so a reply that omits it cannot silently read as false.
			/// </summary>
			public static SettingResponse ParseResult(ApiResult apiResult) => Parse<SettingResponse>(apiResult, "isVoiceRecognitionSwitchingEnabled");
		}

		/// <summary>
		/// AI英会話の会話終了APIのリクエスト
		/// </summary>
		public class AiTalkGameEndApiRequest
		{
			public int nEvaluation;
			public int nJudgement;
			public int lpt;
			/// <summary>
			/// phoneameList is untyped, like the phoneme lists in the play records.
			/// </summary>
			public List<object[]> phoneameList;
			public int medal;
			public int speechCount;
			public int maxSpeech;
			public int totalScore;
			public string uuid;
		}

		public class OrganizationLessonListResponse
		{
			public enum ContentCase
			{
				/// <summary>
				/// Numbering starts at 1, so READING is 2 and AITALK is 19; 0 is not a member, and
				/// inserting a member shifts every value after it.
				/// </summary>
				INTRODUCTION = 1,
				READING,
				PICTURE,
				NUMBER,
				PRONUNCIATION,
				GIVEEXAMPLE,
				TRANSLATION_Words,
				TRANSLATION_Sentences,
				TOEICQUIZ1,
				TOEICQUIZ2,
				SENTENCESCRAMBLE,
				PHONICSFESTIVAL,
				LIGHTNING,
				SIMULATION,
				ROLEPLAYING,
				INTERVIEW,
				PRACTICE,
				VARIATION,
				AITALK,
			}

			public class LessonList
			{
				public List<ContentList> contens;
			}

			public class ContentList
			{
				public int contentID;
				public string title;
				public int lpt;
				public int mode;
				/// <summary>
				/// contentCase, here and in VariationContentList, is a plain int rather than
				/// ContentCase.
				/// </summary>
				public int contentCase;
				public int exContents;
				public List<ContentCharacterList> characterList;
				/// <summary>
				/// Each content may carry variations with their own id, lpt, mode and case.
				/// </summary>
				public List<VariationContentList> variationContentLists;
			}

			public class VariationContentList
			{
				public int contentID;
				public int lpt;
				public int mode;
				public int contentCase;
				public int exContents;
			}

			public class ContentCharacterList
			{
				public int characterId;
				public string characterNameEn;
				public string characterNameJp;
			}
		}
	}
}
