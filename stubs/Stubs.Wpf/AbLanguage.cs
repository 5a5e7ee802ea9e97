// Stand-in for the AbLanguage library's Language: translations are the strings of the running
// application's resources (the string table merged into App.xaml), looked up by key.
using System;
using System.Globalization;
using System.Windows;
using AbLanguage.Interface;
using AbLanguage.Model;

namespace AbLanguage
{
    public class Language : ILanguage
    {
        /// <summary>
        /// The application ships one string table, in English.
        /// </summary>
        public LanguageMeta SelectedLanguage { get; } = new LanguageMeta(CultureInfo.GetCultureInfo("en"));

        public bool IsGermanSelected => SelectedLanguage.CultureInfo.TwoLetterISOLanguageName == "de";

        public event Action<LanguageMeta> LanguageChanged;

        /// <summary>
        /// The resource string under the key, or the key itself when there is none.
        /// </summary>
        public string GetTranslation(string key)
        {
            return Application.Current?.TryFindResource(key) as string ?? key;
        }
    }
}
