/*
 * A plain data class holding one public string field, uuid.
 */
namespace Project.Study.AITalk
{
	/// <summary>
	/// AI英会話の中断リクエスト（チケット返却）
	/// </summary>
	public class OrganizationChatgptCancelRequest
	{
		public string uuid;
	}
}
