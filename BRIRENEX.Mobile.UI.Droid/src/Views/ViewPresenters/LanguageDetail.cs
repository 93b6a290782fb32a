/*
 * Turns the device's default locale into one of eight culture codes (en, de, es, fr, it, pt,
 * pt-BR, zh), falling back to en, then formats it with .NET CultureInfo. GetLanguage returns the
 * culture name and its English name joined by " - ", and GetAppLanguage returns only the culture
 * name. Both methods repeat the same mapping, so a change to one must be made in the other.
 */
using System;

using Java.Util;
using BRIRENEX.Mobile.Interfaces;
using Xamarin.Essentials;

namespace BRIRENEX.Mobile.UI.Droid.Views.ViewPresenters
{
    public class LanguageDetail : ILanguageDetail
    {
        public string GetLanguage() 
        {
            // The display language is given in the locale's own language, such as "Deutsch" or
            // "español", and the switch below matches those exact, case-sensitive strings.
            string languageCode = Java.Util.Locale.Default.GetDisplayLanguage(Java.Util.Locale.Default);
            string languageName = Java.Util.Locale.Default.GetDisplayName(Java.Util.Locale.Default);
            string english = "en";
            string deutsch = "de";
            string spanish = "es";
            string french = "fr";
            string italian = "it";
            string portuguese = "pt";
            string portuguese_Brazil = "pt-BR";
            string chinese = "zh";
            switch (languageCode)
            {
                case "English":
                    languageCode = english;
                    break;
                case "Deutsch":
                    languageCode = deutsch;
                    break;
                case "español":
                    languageCode = spanish;
                    break;
                case "français":
                    languageCode = french;
                    break;
                case "italiano":
                    languageCode = italian;
                    break;
                case "português":
                    // The full display name separates Brazil: "português (Brasil)" gives pt-BR,
                    // and any other Portuguese name gives pt.
                    if (languageName == "português (Brasil)")
                    {
                        languageCode = portuguese_Brazil;
                    }
                    else 
                    {
                        languageCode = portuguese;
                    }
                    break;
                case "中文":
                    languageCode = chinese;
                    break;
                // Any language not listed falls back to English.
                default:
                    languageCode = english;
                    break;
            }
            // Example: "de" gives "de - German" and "pt-BR" gives "pt-BR - Portuguese (Brazil)".
            var langCulture = System.Globalization.CultureInfo.GetCultureInfo(languageCode);
            System.Text.StringBuilder culture = new System.Text.StringBuilder();
            culture.Append(langCulture.Name + " - ");
            culture.Append(langCulture.EnglishName);
            return culture.ToString();
        }

        public string GetAppLanguage() 
        {
            string languageCode = Java.Util.Locale.Default.GetDisplayLanguage(Java.Util.Locale.Default);
            string languageName = Java.Util.Locale.Default.GetDisplayName(Java.Util.Locale.Default);
            string english = "en";
            string deutsch = "de";
            string spanish = "es";
            string french = "fr";
            string italian = "it";
            string portuguese = "pt";
            string portuguese_Brazil = "pt-BR";
            string chinese = "zh";
            switch (languageCode)
            {
                case "English":
                    languageCode = english;
                    break;
                case "Deutsch":
                    languageCode = deutsch;
                    break;
                case "español":
                    languageCode = spanish;
                    break;
                case "français":
                    languageCode = french;
                    break;
                case "italiano":
                    languageCode = italian;
                    break;
                case "português":
                    if (languageName == "português (Brasil)")
                    {
                        languageCode = portuguese_Brazil;
                    }
                    else
                    {
                        languageCode = portuguese;
                    }
                    break;
                case "中文":
                    languageCode = chinese;
                    break;
                default:
                    languageCode = english;
                    break;
            }
            var langCulture = System.Globalization.CultureInfo.GetCultureInfo(languageCode);
            // CultureInfo.ToString returns the culture name, such as "pt-BR".
            return langCulture.ToString();
        }
    }
}
