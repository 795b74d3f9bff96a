// Stand-in for the BestHTTP package: only its LitJson mapper is called, handed on to the LitJson package.
namespace BestHTTP.JSON.LitJson
{
    /// <summary>Object to JSON text with the LitJson package.</summary>
    public static class JsonMapper
    {
        public static string ToJson(object obj) => global::LitJson.JsonMapper.ToJson(obj);
    }
}
