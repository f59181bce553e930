// Stand-in for I2 Localization's LocalizationManager (namespace I2.Loc), English only. The terms come from
// one file, Resources/I2Languages.json beside the program (src/Resources/I2Languages.json, copied to the
// output): a flat JSON object of term -> text. An unknown term gives the term itself.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        private static readonly Lazy<Dictionary<string, string>> terms = new Lazy<Dictionary<string, string>>(Load);

        /// <summary>Kept as set; the stand-in has only the English terms.</summary>
        public static string CurrentLanguage { get; set; } = "English";

        public static string GetTranslation(string term)
        {
            if (string.IsNullOrEmpty(term)) return string.Empty;
            string text;
            return terms.Value.TryGetValue(term, out text) ? text : term;
        }

        private static Dictionary<string, string> Load()
        {
            string path = Path.Combine(AppContext.BaseDirectory, "Resources", "I2Languages.json");
            try
            {
                return JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path));
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError("I2 terms not loaded from " + path + ": " + e.Message);
                return new Dictionary<string, string>();
            }
        }
    }
}
