namespace Project.Common
{
	/// <summary>
	/// Web-APIの応答（第2版）。ChatGPTConnectionが using static で取り込む
	/// </summary>
	public static class WebApiResponseV2
	{
	}
}
