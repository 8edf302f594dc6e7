using System;
using System.IO;
using System.Net;
using System.Text;
using Microsoft.Win32;

namespace IXVEVO.Doc
{
    public static class Helper
    {
        /// <summary>
        /// The encoding that the file's byte-order mark names, else the system's default.
        /// </summary>
        public static Encoding GetEncoding(string file)
        {
            byte[] bom = new byte[3];
            using (FileStream stream = new FileStream(file, FileMode.Open, FileAccess.Read))
            {
                stream.Read(bom, 0, 3);
            }
            if (bom[0] == 0xEF && bom[1] == 0xBB && bom[2] == 0xBF)
                return Encoding.UTF8;
            if (bom[0] == 0xFF && bom[1] == 0xFE)
                return Encoding.Unicode;
            if (bom[0] == 0xFE && bom[1] == 0xFF)
                return Encoding.BigEndianUnicode;
            return Encoding.Default;
        }

        /// <summary>
        /// Replaces HTML character references such as &amp;amp; and &amp;#233; by their characters.
        /// </summary>
        public static string ReplaceEscapeCodes(string text)
        {
            return WebUtility.HtmlDecode(text);
        }

        /// <summary>
        /// The folder the program was started in, which holds the documents.
        /// </summary>
        public static string GetCurrentDirectory()
        {
            return Directory.GetCurrentDirectory();
        }

        /// <summary>
        /// True where the BIOS names Solvorix as the machine's manufacturer.
        /// </summary>
        public static bool IsSolvorixBrand()
        {
            using (RegistryKey bios = Registry.LocalMachine.OpenSubKey(@"HARDWARE\DESCRIPTION\System\BIOS"))
            {
                string manufacturer = bios == null ? null : bios.GetValue("SystemManufacturer") as string;
                return manufacturer != null && manufacturer.Contains("Solvorix");
            }
        }

        public static bool IsVista()
        {
            OperatingSystem os = Environment.OSVersion;
            return os.Platform == PlatformID.Win32NT && os.Version.Major == 6 && os.Version.Minor == 0;
        }

        /// <summary>
        /// The language folder of an entry: the primary language's where the entry has it, else the
        /// secondary's, else en_ww.
        /// </summary>
        public static string GetEntryLangStr(string id, LanguageCode primary, LanguageCode secondary)
        {
            return PickFolder(id, HpLanguage.CheetahExtension((SupportedLcid)primary),
                HpLanguage.CheetahExtension((SupportedLcid)secondary), "en_ww");
        }

        /// <summary>
        /// The full path of the first PDF in the entry's folder for the primary language's code, else
        /// the secondary's, else 00.
        /// </summary>
        public static string GetPdfFile(string id, LanguageCode primary, LanguageCode secondary)
        {
            string folder = Path.Combine(Path.Combine(GetCurrentDirectory(), id),
                PickFolder(id, HpLanguage.Code((SupportedLcid)primary), HpLanguage.Code((SupportedLcid)secondary), "00"));
            string[] pdfFiles = Directory.GetFiles(folder, "*.pdf");
            if (pdfFiles.Length == 0)
            {
                throw new FileNotFoundException("No PDF document in " + folder);
            }
            return pdfFiles[0];
        }

        private static string PickFolder(string id, string primary, string secondary, string fallback)
        {
            string entry = Path.Combine(GetCurrentDirectory(), id);
            if (Directory.Exists(Path.Combine(entry, primary)))
                return primary;
            if (Directory.Exists(Path.Combine(entry, secondary)))
                return secondary;
            return fallback;
        }
    }
}
