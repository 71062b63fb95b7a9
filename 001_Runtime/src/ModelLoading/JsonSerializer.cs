using Newtonsoft.Json;

namespace ModelLoading
{
    /// <summary>Reads the model's JSON into its classes (public fields, dictionaries included).</summary>
    internal static class JsonSerializer
    {
        public static T FromJson<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
