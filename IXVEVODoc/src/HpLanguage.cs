/*
 * Maps the viewer's languages, given as Windows LCIDs, to the two names the content folders use
 * for them. CheetahExtension builds a folder name such as en_ww from the culture's two-letter
 * name, with special cases for Norwegian, Portuguese and Chinese. Code looks up a fixed
 * two-character code in a switch. Translator and Helper hold a LanguageCode and cast it to
 * SupportedLcid by value before calling either method, so the two enums must keep the same values.
 * Neither method keeps state: each result depends only on the LCID passed in and, for
 * CheetahExtension, on the cultures the machine knows.
 */
using System;
using System.Globalization;

namespace IXVEVO.Doc
{
    /// <summary>
    /// Values are Windows LCIDs, for example 0x0409 for english and 0x0816 for portuguese.
    /// </summary>
    public enum LanguageCode
    {
        /// <summary>
        /// Translator.UserInterfaceLanguage takes the UI culture's LCID as the primary language
        /// only when it equals one of these values, else english. A language added here also needs
        /// a SupportedLcid member of the same value, or the casts in Helper and Translator give a
        /// value with no name there.
        /// </summary>
        arabic = 0x0401,
        brazilian = 0x0416,
        chinese_simplified = 0x0804,
        /// <summary>
        /// Hong Kong has its own LCID but reads the same content as chinese_traditional: zh_tw from
        /// CheetahExtension and AB from Code.
        /// </summary>
        chinese_hong_kong = 0x0C04,
        chinese_traditional = 0x0404,
        czech = 0x0405,
        danish = 0x0406,
        dutch = 0x0413,
        english = 0x0409,
        finnish = 0x040B,
        french = 0x040C,
        german = 0x0407,
        greek = 0x0408,
        hebrew = 0x040D,
        hungarian = 0x040E,
        italian = 0x0410,
        japanese = 0x0411,
        korean = 0x0412,
        norwegian = 0x0414,
        polish = 0x0415,
        /// <summary>
        /// Portugal Portuguese has its own LCID, distinct from brazilian, and both methods below
        /// keep the two apart.
        /// </summary>
        portuguese = 0x0816,
        russian = 0x0419,
        slovenian = 0x0424,
        spanish = 0x0C0A,
        swedish = 0x041D,
        turkish = 0x041F,
        slovak = 0x041B,
        indonesian = 0x0421,
        bulgarian = 0x0402,
        estonian = 0x0425,
        croatian = 0x041a,
        latvian = 0x0426,
        lithuanian = 0x0427,
        romanian = 0x0418,
        serbian = 0x0c1a,
        thai = 0x041e
    }

    /// <summary>
    /// Holds the same names and values as LanguageCode, so the two enums can be cast to each other
    /// by value.
    /// </summary>
    public enum SupportedLcid
    {
        /// <summary>
        /// Code switches on these names, so a value cast from LanguageCode that has no name here
        /// falls through to 00.
        /// </summary>
        arabic = 0x0401,
        brazilian = 0x0416,
        chinese_simplified = 0x0804,
        chinese_hong_kong = 0x0C04,
        chinese_traditional = 0x0404,
        czech = 0x0405,
        danish = 0x0406,
        dutch = 0x0413,
        english = 0x0409,
        finnish = 0x040B,
        french = 0x040C,
        german = 0x0407,
        greek = 0x0408,
        hebrew = 0x040D,
        hungarian = 0x040E,
        italian = 0x0410,
        japanese = 0x0411,
        korean = 0x0412,
        norwegian = 0x0414,
        polish = 0x0415,
        portuguese = 0x0816,
        russian = 0x0419,
        slovenian = 0x0424,
        spanish = 0x0C0A,
        swedish = 0x041D,
        turkish = 0x041F,
        slovak = 0x041B,
        indonesian = 0x0421,
        bulgarian = 0x0402,
        estonian = 0x0425,
        croatian = 0x041a,
        latvian = 0x0426,
        lithuanian = 0x0427,
        romanian = 0x0418,
        serbian = 0x0c1a,
        thai = 0x041e
    }

    /// <summary>
    /// Holds no state; both methods are static.
    /// </summary>
    public class HpLanguage
    {
        /// <summary>
        /// The extension of the directory where cheetah help files are located.
        /// e.g en_ww, fr_ww, it_ww, etc
        /// iso 639-1 with two letters
        /// </summary>
        /// <returns></returns>
        public static string CheetahExtension(SupportedLcid lcid)
        {
            string cheetahExtension = null;
            // CultureInfo throws if the LCID is not supported on the machine.
            CultureInfo cultureInfo = new CultureInfo((int)lcid);
            // The folder name is built from the first two letters of the culture name. For 0x040C,
            // "fr-FR" gives "fr" and then "fr_ww".
            string cultureName = cultureInfo.Name.Substring(0, 2);

            // Only the language part of the culture name is switched on, so any split by region,
            // as for pt and zh, has to be made from lcid itself. For 0x0C04 the name starts with
            // zh, lcid is not chinese_simplified, and the result is zh_tw.
            switch (cultureName)
            {
                // Norwegian Bokmål reports "nb", but its folder uses "no".
                case "nb":
                    cheetahExtension = "no_ww";
                    break;
                case "pt":
                    // Brazilian gets "pt_ww" and Portugal Portuguese gets "pt_pt".
                    cheetahExtension = cultureName + (lcid.Equals(SupportedLcid.brazilian) ?  "_ww" : "_pt");
                    break;
                case "zh":
                    // Simplified Chinese gets "zh_cn". Both Hong Kong and Traditional get "zh_tw".
                    cheetahExtension = cultureName + (lcid == SupportedLcid.chinese_simplified ? "_cn" : "_tw");
                    break;
                default:
                    // For english, 0x0409 gives en-US, then en and then en_ww, the same name
                    // Helper.GetEntryLangStr falls back to when neither language folder exists.
                    cheetahExtension = cultureName + "_ww";
                    break;
            }
            // Every branch of the switch assigns, so null is never returned. The value names a
            // language folder under a manual's entry in Helper and, with .txt added, a
            // translations file in Translator, so changing a mapping moves both.
            return cheetahExtension;
        }

        /// <summary>
        /// LanguageCode used in ED/zipped product documentation folders
        /// </summary>
        /// <param name="lcid">language id</param>
        /// <returns></returns>
        public static string Code(SupportedLcid lcid)
        {
            // Any LCID not listed below falls back to "00", the same code as english.
            string languageCode = "00";
            // Unlike CheetahExtension, no CultureInfo is built, so the result does not depend on
            // the cultures installed on the machine.
            switch (lcid)
            {
                case SupportedLcid.arabic:
                    languageCode = "17";
                    break;
                case SupportedLcid.chinese_simplified:
                    languageCode = "AA";
                    break;
                // Hong Kong shares the Traditional Chinese code.
                case SupportedLcid.chinese_traditional:
                case SupportedLcid.chinese_hong_kong:
                    languageCode = "AB";
                    break;
                case SupportedLcid.czech:
                    languageCode = "22";
                    break;
                case SupportedLcid.danish:
                    languageCode = "08";
                    break;
                case SupportedLcid.dutch:
                    languageCode = "33";
                    break;
                case SupportedLcid.english:
                    languageCode = "00";
                    break;
                case SupportedLcid.finnish:
                    languageCode = "35";
                    break;
                case SupportedLcid.french:
                    languageCode = "05";
                    break;
                case SupportedLcid.german:
                    languageCode = "04";
                    break;
                case SupportedLcid.greek:
                    languageCode = "15";
                    break;
                case SupportedLcid.hebrew:
                    languageCode = "BB";
                    break;
                case SupportedLcid.hungarian:
                    languageCode = "21";
                    break;
                case SupportedLcid.italian:
                    languageCode = "06";
                    break;
                case SupportedLcid.japanese:
                    languageCode = "29";
                    break;
                case SupportedLcid.korean:
                    languageCode = "AD";
                    break;
                case SupportedLcid.norwegian:
                    languageCode = "09";
                    break;
                case SupportedLcid.polish:
                    languageCode = "24";
                    break;
                case SupportedLcid.portuguese:
                    languageCode = "13";
                    break;
                // Brazilian and Portugal Portuguese get separate codes here, 20 and 13, just as
                // CheetahExtension gives them pt_ww and pt_pt.
                case SupportedLcid.brazilian:
                    languageCode = "20";
                    break;
                case SupportedLcid.russian:
                    languageCode = "25";
                    break;
                case SupportedLcid.slovak:
                    languageCode = "23";
                    break;
                case SupportedLcid.slovenian:
                    languageCode = "BA";
                    break;
                case SupportedLcid.spanish:
                    languageCode = "16";
                    break;
                case SupportedLcid.swedish:
                    languageCode = "10";
                    break;
                case SupportedLcid.turkish:
                    languageCode = "14";
                    break;
                case SupportedLcid.indonesian:
                    languageCode = "ID";
                    break;
                case SupportedLcid.bulgarian:
                    languageCode = "26";
                    break;
                case SupportedLcid.croatian:
                    languageCode = "BC";
                    break;
                case SupportedLcid.estonian:
                    languageCode = "E4";
                    break;
                case SupportedLcid.latvian:
                    languageCode = "E1";
                    break;
                case SupportedLcid.lithuanian:
                    languageCode = "E2";
                    break;
                case SupportedLcid.serbian:
                    languageCode = "E3";
                    break;
                case SupportedLcid.romanian:
                    languageCode = "27";
                    break;
                case SupportedLcid.thai:
                    languageCode = "28";
                    break;
            }
            // Helper.GetPdfFile uses the code as a folder name below the entry and tests it with
            // Directory.Exists, so it has to match the folder's name as spelled on disk. Because
            // 00 is also that method's last fallback, a language without its own folder ends up
            // reading the 00 folder's PDF.
            return languageCode;
        }
    }
}
