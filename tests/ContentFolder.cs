using System;
using System.IO;

namespace IXVEVO.Tests
{
    /// <summary>
    /// A copy of the example content folder in a temporary folder, made the current directory as the
    /// viewer is started in it; deleted again on Dispose.
    /// </summary>
    public sealed class ContentFolder : IDisposable
    {
        private readonly string previous = Directory.GetCurrentDirectory();

        public readonly string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ixvevo-" + Guid.NewGuid().ToString("N"));

        public ContentFolder()
        {
            string example = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(System.IO.Path.Combine(example, "example")))
            {
                example = System.IO.Path.GetDirectoryName(example.TrimEnd('/', '\\'));
            }
            Copy(System.IO.Path.Combine(example, "example"), Path);
            Directory.SetCurrentDirectory(Path);
        }

        public static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
                File.Copy(file, System.IO.Path.Combine(to, System.IO.Path.GetFileName(file)));
            foreach (string folder in Directory.GetDirectories(from))
                Copy(folder, System.IO.Path.Combine(to, System.IO.Path.GetFileName(folder)));
        }

        /// <summary>Writes a file below the folder, making its folders.</summary>
        public string Write(string relativePath, string text)
        {
            string file = System.IO.Path.Combine(Path, relativePath);
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file));
            File.WriteAllText(file, text);
            return file;
        }

        /// <summary>Gives the example manual an ALTID whose folder holds a copy titled "Alternate Guide".</summary>
        public void AddAlternateManual()
        {
            string toc = System.IO.Path.Combine(Path, "ug1.0.0.0.toc");
            File.WriteAllText(toc, File.ReadAllText(toc).Replace("<ID>pguide</ID>", "<ID>pguide</ID><ALTID>pguide_alt</ALTID>"));
            Copy(System.IO.Path.Combine(Path, "pguide"), System.IO.Path.Combine(Path, "pguide_alt"));
            Write("pguide_alt/en_ww/userguide.html", "<h2 class=\"title\">Alternate Guide<a name=\"top\"></a></h2>\n");
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(previous);
            Directory.Delete(Path, true);
        }
    }
}
