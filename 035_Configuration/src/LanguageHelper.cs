using System.Collections.Generic;

namespace Configuration
{
    /// <summary>
    /// The texts of the current language, by key. A program fills it from its language resources at
    /// start; a key without a text reads as itself.
    /// </summary>
    public static class LanguageHelper
    {
        public static LanguageResource LanguageResource { get; } = new LanguageResource();
    }

    public class LanguageResource
    {
        private readonly Dictionary<string, string> _Texts = new Dictionary<string, string>();

        public string this[string key]
        {
            get { return _Texts.TryGetValue(key, out string text) ? text : key; }
            set { _Texts[key] = value; }
        }
    }
}
