// Stand-in for the AbLanguage library's interface and model (the translation service); the
// implementation over the application's resources is AbLanguage.Language in Stubs.Wpf.
using System;
using System.Globalization;
using AbLanguage.Model;

namespace AbLanguage.Model
{
    public class LanguageMeta
    {
        public LanguageMeta(CultureInfo cultureInfo)
        {
            CultureInfo = cultureInfo;
        }

        public CultureInfo CultureInfo { get; }
    }
}

namespace AbLanguage.Interface
{
    public interface ILanguage
    {
        LanguageMeta SelectedLanguage { get; }

        bool IsGermanSelected { get; }

        event Action<LanguageMeta> LanguageChanged;

        /// <summary>
        /// The text stored under the key.
        /// </summary>
        string GetTranslation(string key);
    }
}
