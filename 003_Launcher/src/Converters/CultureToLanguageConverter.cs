/*
 * Turns a language code into display text: if the converter parameter is a non-empty list of
 * languages, the entry whose LauncherCode matches the code supplies its Name; otherwise the code
 * is title-cased with the binding culture.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using Launcher.Entity;
using System.Collections.Generic;
using System.Linq;

namespace Launcher.Converters
{
    [ValueConversion(typeof(string), typeof(string))]
    public class CultureToLanguageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string text = (string)value;

            if (parameter != null)
            {
                if (parameter is List<LanguageInfo> languages && languages.Count > 0)
                {
                    // Matching is an exact, case-sensitive string comparison, and the first match
                    // wins.
                    LanguageInfo language = languages.FirstOrDefault(x => x.LauncherCode == text);
                    if(language == null)
                    {
                        TextInfo cultInfo = culture.TextInfo;
                        // Lowering first matters because ToTitleCase leaves all-uppercase words as
                        // they are; for example "ENGLISH" becomes "english" and then "English".
                        return cultInfo.ToTitleCase(cultInfo.ToLower(text));
                    }
                    else
                    {
                        return language.Name;
                    }
                }
            }

            TextInfo culturInfo = culture.TextInfo;
            return culturInfo.ToTitleCase(culturInfo.ToLower(text));
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }


    }
}
