namespace MiroRix.Utils
{
    /// <summary>
    /// JSON text to and from Hashtable/ArrayList trees, handed on to MiniJSON.
    /// </summary>
    public static class WhyMiniJSON
    {
        public static string Serialize(object obj)
        {
            return MiniJSON.jsonEncode(obj);
        }

        public static object Deserialize(string json)
        {
            return MiniJSON.jsonDecode(json);
        }
    }
}
