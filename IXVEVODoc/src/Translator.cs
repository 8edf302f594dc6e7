using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace IXVEVO.Doc
{
    /// <summary>
    /// Looks the program's English texts up in translations\&lt;cheetah extension&gt;.txt, one
    /// "English text=translated text" a line, for the primary language, then the secondary one.
    /// </summary>
    public class Translator
    {
        private DirectoryInfo translations;
        private LanguageCode primaryLanguage;
        private LanguageCode secondaryLanguage;
        private Dictionary<string, string> primaryTexts;
        private Dictionary<string, string> secondaryTexts;

        /// <summary>
        /// The primary language is the user interface's where it is one of LanguageCode, else english;
        /// the secondary language is english.
        /// </summary>
        public Translator(DirectoryInfo translations)
            : this(translations, UserInterfaceLanguage(), LanguageCode.english)
        {
        }

        public Translator(DirectoryInfo translations, LanguageCode primary, LanguageCode secondary)
        {
            this.translations = translations;
            PrimaryLanguage = primary;
            SecondaryLanguage = secondary;
        }

        public LanguageCode PrimaryLanguage
        {
            get { return primaryLanguage; }
            set
            {
                primaryLanguage = value;
                primaryTexts = ReadTexts(value);
            }
        }

        public LanguageCode SecondaryLanguage
        {
            get { return secondaryLanguage; }
            set
            {
                secondaryLanguage = value;
                secondaryTexts = ReadTexts(value);
            }
        }

        /// <summary>
        /// The text in the primary language, else in the secondary one, else as given.
        /// </summary>
        public string this[string text]
        {
            get
            {
                string translated;
                if (primaryTexts.TryGetValue(text, out translated) || secondaryTexts.TryGetValue(text, out translated))
                {
                    return translated;
                }
                return text;
            }
        }

        private static LanguageCode UserInterfaceLanguage()
        {
            int lcid = CultureInfo.CurrentUICulture.LCID;
            return Enum.IsDefined(typeof(LanguageCode), lcid) ? (LanguageCode)lcid : LanguageCode.english;
        }

        private Dictionary<string, string> ReadTexts(LanguageCode language)
        {
            Dictionary<string, string> texts = new Dictionary<string, string>();
            string file = Path.Combine(translations.FullName, HpLanguage.CheetahExtension((SupportedLcid)language) + ".txt");
            if (File.Exists(file))
            {
                foreach (string line in File.ReadAllLines(file, Encoding.UTF8))
                {
                    int separator = line.IndexOf('=');
                    if (separator > 0)
                    {
                        texts[line.Substring(0, separator)] = line.Substring(separator + 1);
                    }
                }
            }
            return texts;
        }
    }
}
