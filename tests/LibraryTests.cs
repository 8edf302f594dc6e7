/*
 * Tests the document library directly, without the viewer's window: BuildInfo's reading of a build
 * sheet, CheetahTableOfContents and CheetahIndex on hand-written help files, HpLanguage, Helper's
 * language-folder choice and Translator. xUnit makes a new instance for every test, so each test
 * gets its own ContentFolder, which copies the example content and makes it the current directory.
 * Helper's lookups resolve entry folders against that directory, so they see the copy. Dispose
 * restores the previous directory and deletes the copy.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using IXVEVO.Doc;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Xunit;

namespace IXVEVO.Tests
{
    /// <summary>
    /// The library as the viewer and the build step call it.
    /// </summary>
    public class LibraryTests : IDisposable
    {
        /// <summary>
        /// A fresh copy for every test, so files one test writes or deletes never reach another.
        /// </summary>
        private readonly ContentFolder content = new ContentFolder();

        public void Dispose()
        {
            content.Dispose();
        }

        /// <summary>
        /// The header row BuildSheet writes; a sheet built with fewer columns takes only the first
        /// ones, so 6 drops ALT_Entry.
        /// </summary>
        private static readonly string[] Columns = { "Title", "Mouse_Over", "Keywords", "Category", "Entry", "Entry_Type", "ALT_Entry" };

        /// <summary>Writes a build sheet whose range "hp", from B2, holds the columns and the rows.</summary>
        private FileInfo BuildSheet(int columns, params string[][] rows)
        {
            HSSFWorkbook book = new HSSFWorkbook();
            ISheet sheet = book.CreateSheet("Pages");
            for (int r = 0; r <= rows.Length; r++)
            {
                // Sheet rows and cells are zero-based, so row r + 1 and cell c + 1 put the header
                // in B2.
                IRow row = sheet.CreateRow(r + 1);
                for (int c = 0; c < columns; c++)
                    row.CreateCell(c + 1).SetCellValue(r == 0 ? Columns[c] : rows[r - 1][c]);
            }
            IName range = book.CreateName();
            range.NameName = "hp";
            // For 7 columns and 4 rows the range is Pages!$B$2:$H$6: 'B' + 6 is 'H', and 4 data
            // rows below the header end on row 6.
            range.RefersToFormula = "Pages!$B$2:$" + (char)('B' + columns - 1) + "$" + (rows.Length + 2);
            string file = Path.Combine(content.Path, "build.xls");
            using (FileStream stream = File.Create(file))
                book.Write(stream);
            return new FileInfo(file);
        }

        /// <summary>
        /// Category and PDF are not lower case, and the test expects them still to be taken as
        /// types. The Setup row's Category names the Guides row's Entry, and User Guide sits under
        /// Setup.
        /// </summary>
        private static readonly string[][] Rows =
        {
            new[] { "Guides", "All guides", "", "", "guides", "category", "shared" },
            new[] { "Setup", "Setting up", "", "guides", "setup", "Category", "" },
            new[] { "User Guide", "How to", "use", "setup", "pguide", "xml", "" },
            new[] { "Specs", "Data", "", "guides", "spec", "PDF", "pspec2" },
        };

        [Fact]
        public void BuildInfoReadsTheSheetIntoContentsAndEntryLists()
        {
            BuildInfo info = new BuildInfo();
            info.Load(BuildSheet(7, Rows));

            // Single checks that Guides, the only row without a Category, is the only top-level
            // node.
            TreeNode guides = info.TableOfContents.ToTreeNodeArray().Single();
            Assert.Equal(new[] { "Setup", "Specs" }, guides.Nodes.Cast<TreeNode>().Select(n => n.Text));
            DocumentNode manual = (DocumentNode)guides.Nodes[0].Nodes[0].Tag;
            Assert.Equal(DocumentType.cheetah, manual.Type);
            Assert.Equal("How to", guides.Nodes[0].Nodes[0].ToolTipText);
            // The expected IDs lack the sheet's leading letter: ALT_Entry pspec2 gives ALTID
            // spec2, and Entry pguide gives the cheetah entry guide.
            Assert.Equal("spec2", ((DocumentNode)guides.Nodes[1].Tag).ALTID);
            Assert.Equal(new[] { "guide" }, info.CheetahEntries);
            Assert.Equal(new[] { "spec", "spec2" }, info.PdfEntries);

            // Loading a second sheet is expected to replace the lists, not add to them. Without
            // the ALT_Entry column, spec2 drops out and the PDF node has no ALTID.
            info.Load(BuildSheet(6, Rows));
            Assert.Equal(new[] { "spec" }, info.PdfEntries);
            Assert.Null(((DocumentNode)info.TableOfContents.ToTreeNodeArray()[0].Nodes[1].Tag).ALTID);
        }

        [Fact]
        public void BuildInfoFailsWithTheRowNumberOfABadRow()
        {
            // The htm type is not one BuildInfo knows. The expected row number counts data rows
            // only: the bad row is the second below the header.
            Exception badType = Assert.Throws<Exception>(() => new BuildInfo().Load(BuildSheet(7, Rows[0], new[] { "Page", "", "", "guides", "page", "htm", "" })));
            Assert.Equal("Entry Type not defined. at row 2", badType.Message);

            // Rows[2] has the Category setup, but without Rows[1] no setup category exists. Its
            // row is the third data row.
            Exception badCategory = Assert.Throws<Exception>(() => new BuildInfo().Load(BuildSheet(7, Rows[0], Rows[3], Rows[2])));
            Assert.EndsWith(" at row 3", badCategory.Message);
        }

        [Fact]
        public void ContentsReadAManualsTreeTitledFromItsUserGuide()
        {
            string hhc = Path.Combine(content.Path, "m1", "htmltoc.hhc");
            Directory.CreateDirectory(Path.GetDirectoryName(hhc));
            string entry = "<li><object type=\"text/sitemap\"><param name=\"Name\" value=\"{0}\"><param name=\"Local\" value=\"{1}\"></object>\n";
            // The hhc is written as UTF-16 with a byte-order mark, so it is read only if
            // Helper.GetEncoding's check finds the mark. Top, the entry for userguide.html,
            // becomes the manual itself, and the entries nested one list deeper become its child
            // nodes.
            File.WriteAllText(hhc, "<html>\n<ul>\n" + string.Format(entry, "Top", "userguide.html") + "<ul>\n" +
                string.Format(entry, "Überblick &amp; Start", "start.html") + "<ul>\n" + string.Format(entry, "Deeper", "deep.html") +
                "</ul>\n" + string.Format(entry, "Second", "second.html") + "</ul>\n</ul>\n</html>\n", Encoding.Unicode);
            string userGuide = Path.Combine(content.Path, "m1", "userguide.html");
            // The manual's title comes from the h2 of class title, with &eacute; decoded; it wins
            // over the hhc's Top.
            File.WriteAllText(userGuide, "<html>\n<h2 class=\"title\">Caf&eacute; Guide<a name=\"top\"></a></h2>\n</html>\n", Encoding.Unicode);

            CheetahTableOfContents contents = new CheetahTableOfContents("m1", hhc);
            Assert.Equal("Café Guide", contents.Node.Name);
            Assert.Equal(new[] { "Überblick & Start", "Second" }, contents.Node.Nodes.Select(n => n.Name));
            DocumentNode deeper = contents.Node.Nodes[0].Nodes.Single();
            // A page node takes its Local file as ID and the manual's ID as Category.
            Assert.Equal(new[] { "Deeper", "deep.html", "m1" }, new[] { deeper.Name, deeper.ID, deeper.Category });
            Assert.Equal(DocumentType.html, deeper.Type);

            // Written without a byte-order mark and with an anchor before the h2, the title must
            // still be found.
            File.WriteAllText(userGuide, "<div><a name=\"top\"></a><h2 class=\"title\">Boxed Guide<a name=\"title\"></a></h2></div>\n");
            Assert.Equal("Boxed Guide", new CheetahTableOfContents("m1", hhc).Node.Name);

            // With no userguide.html, the name falls back to the hhc's top entry.
            File.Delete(userGuide);
            Assert.Equal("Top", new CheetahTableOfContents("m1", hhc).Node.Name);
        }

        [Fact]
        public void IndexFindsThePagesHoldingAllTheWordsOfMergedManuals()
        {
            string hhk = content.Write("htmlindex.hhk", "<html><ul>\n" +
                "<li><object type=\"text/sitemap\"><param name=\"Name\" value=\"Paper Jam (tray 2)\"><param name=\"Local\" value=\"Jam.html\"></object>\n" +
                "<li><object type=\"text/sitemap\"><param name=\"Name\" value=\"paper size\"><param name=\"Local\" value=\"size.html\"></object>\n</ul></html>");
            CheetahIndex index = CheetahIndex.GetCheetahIndex(hhk, "a");
            CheetahIndex other = new CheetahIndex();
            // KeyReference is a struct, so its fields can be set without new.
            KeyReference clear;
            clear.File = "clear.html";
            clear.ID = "b";
            CheetahIndex.Add(other, "jam, clearing", clear);
            CheetahIndex.Merge(index, other);

            // Index words are matched without regard to case, and files come back lower-cased:
            // Jam.html is found as jam.html.
            KeyReference jam = index.Search("paper jam").Single();
            Assert.Equal("jam.html", jam.File);
            Assert.Equal("a", jam.ID);
            // Merge keeps the pages of both indexes, and the first index's hit comes first.
            Assert.Equal(new[] { "jam.html", "clear.html" }, index.Search("jam").Select(k => k.File));
            Assert.Equal("jam.html", index.Search("tray").Single().File);
            // Both words are indexed but on different pages: the result is empty, not null.
            Assert.Empty(index.Search("size clearing"));
            // A word missing from the index gives null.
            Assert.Null(index.Search("paper toner"));
            // The 2 of "(tray 2)" is expected not to be indexed, while tray, stripped of its
            // parenthesis, is.
            Assert.Null(index.Search("2"));

            content.Write("bad.hhk", "<object type=\"text/sitemap\"><param name=\"ImageType\" value=\"Folder\"></object>");
            // An entry with neither Name nor Local is expected to make reading the index fail.
            Assert.Throws<Exception>(() => CheetahIndex.GetCheetahIndex(Path.Combine(content.Path, "bad.hhk"), "a"));
        }

        [Fact]
        public void LanguagesGiveTheirHelpFolderAndDocumentCode()
        {
            // CheetahExtension gives the manual language folders that GetEntryLangStr and
            // Translator's file names use.
            Assert.Equal("fr_ww", HpLanguage.CheetahExtension(SupportedLcid.french));
            Assert.Equal("no_ww", HpLanguage.CheetahExtension(SupportedLcid.norwegian));
            Assert.Equal("pt_ww", HpLanguage.CheetahExtension(SupportedLcid.brazilian));
            Assert.Equal("pt_pt", HpLanguage.CheetahExtension(SupportedLcid.portuguese));
            Assert.Equal("zh_cn", HpLanguage.CheetahExtension(SupportedLcid.chinese_simplified));
            Assert.Equal("zh_tw", HpLanguage.CheetahExtension(SupportedLcid.chinese_hong_kong));
            // Code gives the PDF language folders that GetPdfFile looks in.
            Assert.Equal("05", HpLanguage.Code(SupportedLcid.french));
            Assert.Equal("AB", HpLanguage.Code(SupportedLcid.chinese_hong_kong));
            Assert.Equal("00", HpLanguage.Code(SupportedLcid.english));
        }

        [Fact]
        public void LanguageFoldersFollowThePrimaryThenTheSecondaryLanguage()
        {
            // The example's pguide has a fr_ww folder but none for german or italian, so french
            // wins in either order, and en_ww is used when neither exists.
            Assert.Equal("fr_ww", Helper.GetEntryLangStr("pguide", LanguageCode.french, LanguageCode.german));
            Assert.Equal("fr_ww", Helper.GetEntryLangStr("pguide", LanguageCode.german, LanguageCode.french));
            Assert.Equal("en_ww", Helper.GetEntryLangStr("pguide", LanguageCode.german, LanguageCode.italian));

            // Only the folder written here exists, so it is found whether its language is primary
            // or secondary. Otherwise the 00 fallback holds the example's specifications.pdf.
            string german = content.Write("pspec/04/spezifikation.pdf", "%PDF-1.4");
            Assert.Equal(german, Helper.GetPdfFile("pspec", LanguageCode.german, LanguageCode.french));
            Assert.Equal(german, Helper.GetPdfFile("pspec", LanguageCode.french, LanguageCode.german));
            Assert.EndsWith("specifications.pdf", Helper.GetPdfFile("pspec", LanguageCode.french, LanguageCode.italian));
            // An empty folder for french is now picked first because it exists, even though it
            // holds no PDF, so no fallback is tried and the lookup throws.
            Directory.CreateDirectory(Path.Combine(content.Path, "pspec", "05"));
            Assert.Throws<FileNotFoundException>(() => Helper.GetPdfFile("pspec", LanguageCode.french, LanguageCode.german));
        }

        [Fact]
        public void TranslatorTakesThePrimaryThenTheSecondaryLanguageThenTheText()
        {
            // Only a German file is written here. The French texts come from the example content's
            // translations folder.
            content.Write("translations/de_ww.txt", "Back=Zurück\nZoom=Vergrößern\n");
            Translator translator = new Translator(new DirectoryInfo(Path.Combine(content.Path, "translations")), LanguageCode.french, LanguageCode.german);

            Assert.Equal("Précédent", translator["Back"]);
            // Zoom is missing from the French texts, so the secondary German one is used.
            Assert.Equal("Vergrößern", translator["Zoom"]);
            Assert.Equal("Unknown", translator["Unknown"]);
            // The setter rereads the texts at once. No Italian file means an empty dictionary, so
            // every lookup passes on to German.
            translator.PrimaryLanguage = LanguageCode.italian;
            Assert.Equal("Zurück", translator["Back"]);
        }
    }
}
