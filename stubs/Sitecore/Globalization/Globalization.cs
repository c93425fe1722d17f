// Stand-in for Sitecore CMS (Sitecore.Kernel): languages and UI texts (texts are returned as given).
using System;

namespace Sitecore.Globalization
{
    public class Language
    {
        private Language(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public static Language Parse(string name)
        {
            return new Language(name);
        }

        public override string ToString()
        {
            return Name;
        }
    }

    public static class Translate
    {
        /// <summary>
        /// Returns the key unchanged, unlike Sitecore, which looks up its translation.
        /// </summary>
        public static string Text(string key)
        {
            return key;
        }

        public static string TextByLanguage(string key, Language language)
        {
            return key;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class LocalizationTextsAttribute : Attribute
    {
        public string ModuleName { get; set; }
    }
}
