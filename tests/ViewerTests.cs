/*
 * Drives the whole viewer through MainForm as a user would: it starts the form in a copied content
 * folder, clicks its toolbar buttons, selects tree nodes and answers its dialogs. Private controls
 * and handlers are reached by reflection, by field and method name. The pages the form shows are
 * read from a BrowserRecorder put over the form's WebBrowser. Each test deletes the languages
 * saved in isolated storage before it starts and again after, so one test's Language choice never
 * reaches another's start. Tests run one at a time, since they share the current directory, the
 * registry, isolated storage and open forms.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using IXVEVO.Doc;
using IXVEVO.DocViewer;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IXVEVO.Tests
{
    /// <summary>
    /// The viewer's MainForm as Program.Main builds it, shown under Xvfb in a copy of the
    /// example content folder.
    /// </summary>
    public class ViewerTests : IDisposable
    {
        /// <summary>
        /// Made before the form, so MainForm starts in the copied folder.
        /// </summary>
        private readonly ContentFolder content = new ContentFolder();
        private MainForm form;
        private BrowserRecorder browser;

        public ViewerTests()
        {
            // A form that is never shown, built only to reach the store MainForm opens, so that
            // settings left by an earlier run are gone before Start.
            using (MainForm unshown = new MainForm(new string[0]))
                DeleteSettings(unshown);
        }

        public void Dispose()
        {
            form.Dispose();
            // The settings are written when the form closes, so they are deleted after the form is
            // gone.
            DeleteSettings(form);
            content.Dispose();
        }

        /// <summary>Deletes the saved languages from the store that MainForm opens.</summary>
        private static void DeleteSettings(MainForm owner)
        {
            IsolatedStorageFile store = Field<IsolatedStorageFile>(owner, "store");
            if (store.GetFileNames("HPDocViewerSettings.xml").Length > 0)
                store.DeleteFile("HPDocViewerSettings.xml");
        }

        private void Start(params string[] args)
        {
            form = new MainForm(args);
            // DoEvents lets the events queued by Show run before the test goes on.
            form.Show();
            Application.DoEvents();
            // Pages shown before this point are not recorded; Shown holds only pages handed to the
            // browser after Start.
            browser = new BrowserRecorder(Get<WebBrowser>("_browser"));
        }

        private static T Field<T>(object owner, string name)
        {
            // Reads a private field of the object's own runtime type; a wrong name throws, since
            // GetField then returns null.
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        private T Get<T>(string name)
        {
            return Field<T>(form, name);
        }

        private void Call(string method, params object[] args)
        {
            // Runs a private event handler directly; an exception from it arrives wrapped in
            // TargetInvocationException.
            typeof(MainForm).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, args);
        }

        private TreeView Tree { get { return Get<TreeView>("tree"); } }
        private TreeNode Manual { get { return Tree.Nodes[0].Nodes[0]; } }
        private string Shown { get { return browser.Page; } }

        private string[] Results(Func<Control, bool> which)
        {
            // Gives the texts of the search results panel's controls, filtered by the given test.
            return Get<FlowLayoutPanel>("InfoPnl").Controls.Cast<Control>().Where(which).Select(c => c.Text).ToArray();
        }

        private static void OnDialog<T>(Action<T> act) where T : Form
        {
            // A modal dialog blocks PerformClick until it closes. The timer is set up first, and
            // its ticks still run in the dialog's message loop, so the test can work the dialog
            // from there.
            Timer timer = new Timer();
            timer.Interval = 100;
            timer.Tick += delegate
            {
                T dialog = Application.OpenForms.OfType<T>().FirstOrDefault();
                if (dialog != null)
                {
                    // Disposed before acting, so the action runs once even if the dialog stays
                    // open.
                    timer.Dispose();
                    act(dialog);
                }
            };
            timer.Start();
        }

        /// <summary>Picks the two languages in the Language dialog and presses its OK; gives the list it showed.</summary>
        private object[] ChooseLanguages(LanguageCode primary, LanguageCode secondary)
        {
            LanguageCode[] codes = (LanguageCode[])Enum.GetValues(typeof(LanguageCode));
            object[] listed = null;
            OnDialog<LanguageForm>(dialog =>
            {
                ComboBox primaryBox = Field<ComboBox>(dialog, "PrimaryLanguageBox");
                listed = primaryBox.Items.Cast<object>().ToArray();
                // The positions in the enum's order are taken as positions in the box. A code not
                // in that order gives -1, which leaves the box with nothing selected.
                primaryBox.SelectedIndex = Array.IndexOf(codes, primary);
                Field<ComboBox>(dialog, "SecondaryLanguageBox").SelectedIndex = Array.IndexOf(codes, secondary);
                // The OK button is looked for among the children of the dialog's first control.
                dialog.Controls[0].Controls.OfType<Button>().Single(b => b.DialogResult == DialogResult.OK).PerformClick();
            });
            Get<ToolStripButton>("optionBtn").PerformClick();
            return listed;
        }

        [Fact]
        public void StartOpensTheWindowWithTheContentsTreeAndShowsTheFirstNode()
        {
            Start();

            Assert.Equal("User Guides", form.Text);
            Assert.Equal("images.logo_HP.png", Field<string>(Get<Control>("banner"), "_logo"));
            Assert.True(Get<ToolStripButton>("helpBtn").Owner.Visible);
            Assert.Equal("Printer Guides", Tree.Nodes[0].Text);
            Assert.Equal("Printer User Guide", Manual.Text);
            Assert.Equal(new[] { "Getting started", "Printing a page", "Cleaning & care" }, Manual.Nodes.Cast<TreeNode>().Select(n => n.Text));
            Assert.Equal("Loading paper", Manual.Nodes[0].Nodes[0].Text);
            Assert.Equal("Printer Specifications", Tree.Nodes[0].Nodes[1].Text);
            // At start the first top-level node is expected to be selected.
            Assert.Same(Tree.Nodes[0], Tree.SelectedNode);
        }

        [Fact]
        public void SelectingANodeShowsItsPageOrPageNotFound()
        {
            Start();

            Tree.SelectedNode = Manual;
            // Pages are shown by URL, so the recorder holds the file path of the manual's language
            // folder.
            Assert.EndsWith("/pguide/en_ww/userguide.html", Shown);
            Tree.SelectedNode = Tree.Nodes[0];
            // A category has no file: its page is HTML written into the browser, caught through
            // set_OuterHTML.
            Assert.Contains("<h2 class=\"NewHTMLPage\">Printer Guides</h2>", Shown);
            Tree.SelectedNode = Manual.Nodes[0].Nodes[0];
            Assert.EndsWith("/pguide/en_ww/paper.html", Shown);
            TreeNode pdf = Tree.Nodes[0].Nodes[1];
            Tree.SelectedNode = pdf;
            Assert.EndsWith("/pspec/00/specifications.pdf", Shown);

            Directory.Delete(Path.Combine(content.Path, "pspec"), true);
            // Selecting another node first makes the PDF node's selection a change, so the tree
            // raises its selection event again and the missing folder is noticed.
            Tree.SelectedNode = Manual;
            Tree.SelectedNode = pdf;
            Assert.EndsWith("/pagenotfound.htm", Shown);
        }

        [Fact]
        public void SearchListsThePagesHoldingAllTheWordsAndALinkOpensItsPage()
        {
            Start();
            ToolStripComboBox searchBox = Get<ToolStripComboBox>("searchBox");

            // Both words must be on the same page; only the care page is expected to hold them.
            searchBox.Text = "Printer care";
            Call("searchBox_KeyDown", searchBox, new KeyEventArgs(Keys.Return));
            Assert.Equal(new[] { "Cleaning & care" }, Results(c => c is LinkLabel));

            searchBox.Text = "paper";
            Get<ToolStripButton>("searchBtn").PerformClick();
            Assert.Equal(new[] { "Loading paper" }, Results(c => c is LinkLabel));

            // Index 0 is expected to hold the first search, Printer care. Picking it reruns that
            // search, replacing the paper results.
            searchBox.SelectedIndex = 0;
            LinkLabel link = Get<FlowLayoutPanel>("InfoPnl").Controls.OfType<LinkLabel>().Single();
            Assert.Equal("Cleaning & care", link.Text);

            Call("link_LinkClicked", link, new LinkLabelLinkClickedEventArgs(link.Links[0]));
            Assert.Equal("Cleaning & care", Tree.SelectedNode.Text);
            Assert.EndsWith("/pguide/en_ww/care.html", Shown);
            // Opening a result hides the results panel again.
            Assert.False(Get<FlowLayoutPanel>("InfoPnl").Visible);
        }

        [Fact]
        public void SearchWithoutAHitSaysNoMatchFound()
        {
            Start();
            ToolStripComboBox searchBox = Get<ToolStripComboBox>("searchBox");

            // A search whose words share no page and an empty search are both expected to show the
            // message and no links.
            foreach (string words in new[] { "paper printer", "" })
            {
                searchBox.Text = words;
                Get<ToolStripButton>("searchBtn").PerformClick();
                Assert.Empty(Results(c => c is LinkLabel));
                Assert.Contains("No match found.", Results(c => true));
            }
        }

        [Fact]
        public void BackForwardAndHomeMoveThroughPagesAndSearches()
        {
            Start();
            ToolStripButton back = Get<ToolStripButton>("backBtn"), forward = Get<ToolStripButton>("forwardBtn");
            Assert.False(back.Enabled);

            // History: two pages, then a search. Back walks from the search to the pages; forward
            // returns to the search.
            Tree.SelectedNode = Manual;
            Tree.SelectedNode = Manual.Nodes[1];
            Get<ToolStripComboBox>("searchBox").Text = "paper";
            Get<ToolStripButton>("searchBtn").PerformClick();
            Assert.True(back.Enabled);
            Assert.False(forward.Enabled);

            back.PerformClick();
            Assert.Same(Manual.Nodes[1], Tree.SelectedNode);
            back.PerformClick();
            Assert.Same(Manual, Tree.SelectedNode);
            Assert.True(forward.Enabled);

            forward.PerformClick();
            forward.PerformClick();
            // Going forward to the search leaves no node selected, shows the results panel again
            // and puts the words back in the box.
            Assert.Null(Tree.SelectedNode);
            Assert.True(Get<FlowLayoutPanel>("InfoPnl").Visible);
            Assert.Equal("paper", Get<ToolStripComboBox>("searchBox").Text);
            Assert.False(forward.Enabled);

            // Home selects the first top-level node and adds it to the history, so back is enabled
            // again.
            Get<ToolStripButton>("homeBtn").PerformClick();
            Assert.Same(Tree.Nodes[0], Tree.SelectedNode);
            Assert.True(back.Enabled);
        }

        [Fact]
        public void ChangingTheLanguageTranslatesTheWindowAndMirrorsItForArabic()
        {
            Start();

            object[] listed = ChooseLanguages(LanguageCode.french, LanguageCode.english);
            // One entry a LanguageCode, listed by the language's name rather than its code.
            Assert.Equal(Enum.GetValues(typeof(LanguageCode)).Length, listed.Length);
            Assert.Contains("français (France)", listed);
            Assert.Equal("Guides de l'utilisateur", form.Text);
            Assert.Equal("Précédent", Get<ToolStripButton>("backBtn").Text);
            Assert.Equal("Guides de l'imprimante", Tree.Nodes[0].Text);
            Assert.Equal("Guide de l'utilisateur de l'imprimante", Manual.Text);
            Assert.Equal(RightToLeft.No, form.RightToLeft);
            Tree.SelectedNode = Manual;
            // Manual pages now come from the french folder of the manual.
            Assert.EndsWith("/pguide/fr_ww/userguide.html", Shown);

            // Nothing picked in either box, as after typing free text: the languages stay as they were.
            ChooseLanguages((LanguageCode)0, (LanguageCode)0);
            Assert.Equal("Guides de l'utilisateur", form.Text);

            // A right-to-left language mirrors the form; the texts are expected in English, the
            // secondary language.
            ChooseLanguages(LanguageCode.arabic, LanguageCode.english);
            Assert.Equal(RightToLeft.Yes, form.RightToLeft);
            Assert.True(form.RightToLeftLayout);
            Assert.True(form.Mirrored);
            Assert.Equal("User Guides", form.Text);
        }

        [Fact]
        public void AboutShowsTitleVersionAssemblyAndCopyrightMirroredWithTheWindow()
        {
            Start();
            // Hebrew is chosen so that the About dialog is expected to follow the window's
            // right-to-left layout.
            ChooseLanguages(LanguageCode.hebrew, LanguageCode.english);
            string[] texts = null;
            RightToLeft layout = RightToLeft.Inherit;
            OnDialog<AboutForm>(about =>
            {
                // Empty texts are left out so that only the labels with content are compared.
                texts = about.Controls[0].Controls.Cast<Control>().Select(c => c.Text).Where(t => t != "").ToArray();
                layout = about.RightToLeft;
                about.Close();
            });

            Get<ToolStripButton>("helpBtn").PerformClick();

            AssemblyName viewer = typeof(MainForm).Assembly.GetName();
            Assert.Equal(new[] { "User Guides", "1.0.0.0", viewer.Name, viewer.Version.ToString(),
                "Copyright 2006 Velvito-Calmelix Development company, L P" }, texts);
            Assert.Equal(RightToLeft.Yes, layout);
        }

        [Fact]
        public void PrintHandsThePageToTheBrowser()
        {
            Start();
            // Mono's WebBrowser has no page engine: its Print throws, which shows the button reached it.
            Assert.Throws<NotImplementedException>(() => Get<ToolStripButton>("printBtn").PerformClick());
        }

        [Fact]
        public void TheLanguagesSavedAtCloseAreUsedAtTheNextStart()
        {
            Start();
            ChooseLanguages(LanguageCode.french, LanguageCode.german);
            // Closing the form saves the languages; the second Start is expected to read them
            // back.
            form.Close();

            Start();
            Translator translator = Get<Translator>("_translate");
            Assert.Equal(LanguageCode.french, translator.PrimaryLanguage);
            Assert.Equal(LanguageCode.german, translator.SecondaryLanguage);
            Assert.Equal("Guides de l'utilisateur", form.Text);
        }

        [Fact]
        public void ASolvorixMachineGetsItsLogo()
        {
            const string bios = @"HARDWARE\DESCRIPTION\System\BIOS";
            // Writes the BIOS manufacturer value that Helper.IsSolvorixBrand reads, and removes it
            // in finally so later tests see no such value.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(bios))
                key.SetValue("SystemManufacturer", "Solvorix Computers");
            try
            {
                Start();
                Assert.Equal("images.logo_PRITALIX.png", Field<string>(Get<Control>("banner"), "_logo"));
            }
            finally
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(bios, true))
                    key.DeleteValue("SystemManufacturer");
            }
        }

        [Fact]
        public void TheOtherArgumentFlipsTheChoiceOfAlternateDocuments()
        {
            // With an ALTID and its folder present, the default start is expected to read the
            // manual from the ALTID's folder.
            content.AddAlternateManual();

            Start();
            Assert.Equal("Alternate Guide", Manual.Text);
            // Disposed here because Start replaces form, and Dispose only disposes the last one.
            form.Dispose();

            // The argument is expected to turn the use of ALTIDs off, so the manual and its page
            // come from the ID's folder.
            Start("/mode=Others");
            Assert.Equal("Printer User Guide", Manual.Text);
            Tree.SelectedNode = Manual;
            Assert.EndsWith("/pguide/en_ww/userguide.html", Shown);
        }
    }
}
