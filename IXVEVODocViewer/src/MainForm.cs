/*
 * Hosts a user-guide viewer with a table-of-contents tree on the left and, on the right, either a
 * web browser or a search-results panel. The constructor restores the chosen languages from
 * isolated storage and builds the toolbar, tree and browser. It then calls SetTexts, which loads
 * the first *.toc file into the tree and indexes its html and pdf nodes by KeyReference. Selecting
 * a tree node drives everything: tree_BeforeSelect records history, ShowNode points the browser at
 * the node's file, and FindTreeNode maps browser or link URLs back to tree nodes through that
 * index. Back and forward use two stacks of tree nodes rather than the browser's own history, with
 * a pseudo-node named "*search*" standing for a results page.
 */
namespace IXVEVO.DocViewer
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Printing;
    using System.IO;
    using System.IO.IsolatedStorage;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;
    using System.Security.Permissions;
    using System.Text.RegularExpressions;
    using System.Windows.Forms;
    using System.Xml.Serialization;
    using IXVEVO.Doc;

    /// <summary>
    /// DocViewer Form
    /// </summary>
    [PermissionSetAttribute(SecurityAction.Demand, Name = "FullTrust")]
    public class MainForm : Form
    {
        #region APIs
        [System.Runtime.InteropServices.DllImport("User32", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        private static extern int GetWindowLong(IntPtr hWnd, int Index);

        [System.Runtime.InteropServices.DllImport("User32", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        private static extern int SetWindowLong(IntPtr hWnd, int Index, int Value);

        /// <summary>
        /// Style bit that stops the native tree control from showing tooltips; SetTexts ORs it into
        /// the GWL_STYLE value (the window-style index) for right-to-left languages.
        /// </summary>
        private const int TVS_NOTOOLTIPS = 128;
        private const int GWL_STYLE = -16;
        #endregion

        /// <summary>
        /// Set by SetTexts to true when the primary language is Arabic or Hebrew, and passed to the
        /// language and about dialogs so they match the form's direction.
        /// </summary>
        private bool _mirrored = false;

        public bool Mirrored
        {
            get
            {
                return _mirrored;
            }
            set
            {
                _mirrored = value;
            }
        }

        #region variables

        /// <summary>
        /// Settings file in the per-user, per-assembly isolated store; the constructor reads it and
        /// MainForm_FormClosing overwrites it.
        /// </summary>
        private const string settingsFileName = "HPDocViewerSettings.xml";
        private const string titleStr = "User Guides";

        private Translator _translate;
        private WebBrowser _browser;
        private ToolStripButton backBtn;
        private ToolStripButton forwardBtn;
        private ToolStripButton printBtn;
        private ToolStripButton homeBtn;
        private ToolStripButton searchBtn;
        private ToolStripButton helpBtn;
        private ToolStripComboBox searchBox;
        private ToolStripLabel searchLbl;
        private ToolStripButton optionBtn;
        private HpBanner banner;
        private SplitContainer split;
        private TreeView tree;
        private DocViewerTableOfContents toc;
        private IsolatedStorageFile store;
        private DocViewerSettings settings;
        private XmlSerializer serializer;
        private System.Uri baseUri;
        /// <summary>
        /// Maps each html or pdf document's KeyReference to its tree node; SetTexts rebuilds it,
        /// and it turns browser and search-result URLs back into tree selections.
        /// </summary>
        private Dictionary<KeyReference, TreeNode> keyrefTreeNode;

        private FlowLayoutPanel InfoPnl;
        private string version;
        /// <summary>
        /// Makes ShowNode prefer ALTID over ID for cheetah documents, and is handed to the table of
        /// contents as ALTEntry.
        /// </summary>
        private bool isALT;
        /// <summary>
        /// Node now shown, or a fresh "*search*" pseudo-node after a search; SetTexts sets it to
        /// null so the first selection after a reload is not pushed to history.
        /// </summary>
        private TreeNode currentNode;
        /// <summary>
        /// Nodes to return to; Back pops from here and pushes the node being left onto
        /// forwardStack.
        /// </summary>
        private Stack<TreeNode> backStack;  // for web history only
        private Stack<TreeNode> forwardStack;   // for web history only
        /// <summary>
        /// Set by the Back and Forward handlers while they reselect a node, so PopulateStack does
        /// not record that move as new navigation.
        /// </summary>
        private bool backBtnClicked;
        private bool forwardBtnClicked;

        #endregion

        public MainForm(string[] args)
        {
            // Any failure to open or deserialize the stored settings falls back to default
            // settings below.
            store = IsolatedStorageFile.GetUserStoreForAssembly();
            string[] filenames = store.GetFileNames(settingsFileName);
            settings = null;
            serializer = new XmlSerializer(typeof(DocViewerSettings));

            if (filenames.Length > 0)
            {
                IsolatedStorageFileStream input = null;
                try
                {
                    input = new IsolatedStorageFileStream(settingsFileName, FileMode.Open, FileAccess.Read, store);
                    // A file holding some other root type gives null through 'as' and is handled
                    // like a missing file.
                    settings = serializer.Deserialize(input) as DocViewerSettings;
                }
                catch
                {
                    settings = null;
                }
                finally
                {
                    if (input != null)
                    {
                        input.Dispose();
                    }
                }
            }

            string strtransPath = Helper.GetCurrentDirectory() + "\\translations";
            if (settings == null)
            {
                settings = new DocViewerSettings();
                _translate = new Translator(new DirectoryInfo(strtransPath));
            }
            else
            {
                // The stored language codes are used only when neither equals the invariant
                // culture's LCID; otherwise the Translator is built from the translations folder
                // alone.
                if (settings.PrimaryLanguageCode == (LanguageCode)System.Globalization.CultureInfo.InvariantCulture.LCID)  // Locale Independed returned as language code 'xa0000'
                {
                    _translate = new Translator(new DirectoryInfo(strtransPath));
                }
                else
                {
                    if (settings.SecondaryLanguageCode == (LanguageCode)System.Globalization.CultureInfo.InvariantCulture.LCID)  // Locale Independed returned as language code 'xa0000'
                    {
                        _translate = new Translator(new DirectoryInfo(strtransPath));
                    }
                    else
                    {
                        _translate = new Translator(new DirectoryInfo(strtransPath), settings.PrimaryLanguageCode, settings.SecondaryLanguageCode);
                    }
                }
            }

            bool isComScreen = Helper.IsSolvorixBrand();
            bool isVista = Helper.IsVista();
            // isALT is true unless the build is the non-Solvorix brand on Vista.
            if (isComScreen || (!isComScreen && !isVista))
            {
                this.isALT = true;
            }
            else
            {
                this.isALT = false;
            }

            bool others = false;
            // Splits an argument on a leading '-' or '--', a leading '/', '=' or ':', into at most
            // three parts; for example "--others=1" gives "", "others" and "1".
            Regex re = new Regex("^-{1,2}|^/|=|:", RegexOptions.IgnoreCase | RegexOptions.Compiled);
            string[] parts;
            foreach (string option in args)
            {
                if (others)
                {
                    break;
                }

                parts = re.Split(option, 3);

                foreach (string part in parts)
                {
                    // Substring test, so any part containing "other" in any case, such as
                    // "/Another", counts; the first such argument ends both loops.
                    if (part.ToLower().Contains("other"))
                    {
                        others = true;
                        break;
                    }
                }
            }

            // The switch inverts whatever isALT the brand and Helper.IsVista checks chose, and it
            // flips the choice only once, however many arguments name it.
            if (others)
            {
                if (this.isALT)
                {
                    this.isALT = false;
                }
                else
                {
                    this.isALT = true;
                }
            }

            this.Height = 800;
            this.Width = 1000;

            Icon = new Icon(this.GetType(), "images.User Guides.ico");

            // SplitContainer
            split = new SplitContainer();  // do not pass splitter, or split container will default to interior one.
            split.Parent = this;
            split.Dock = DockStyle.Fill;

            split.SplitterDistance = 300;
            split.SplitterWidth = 3;

            split.BackColor = Color.LightGray;
            split.Panel1.BackColor = Color.White;
            split.Panel2.BackColor = Color.White;

            // Banner
            if (isComScreen)
            {
                banner = new HpBanner("images.logo_PRITALIX.png");
            }
            else
            {
                banner = new HpBanner("images.logo_HP.png");
            }

            banner.Parent = this;
            banner.Dock = DockStyle.Top;
            banner.Font = new Font("Arial", 28);

            // Buttonbar
            ToolStrip toolbar = new ToolStrip();
            toolbar.Parent = this;
            toolbar.GripStyle = ToolStripGripStyle.Hidden;

            // Back
            backBtn = new ToolStripButton(_translate["Back"], new Bitmap(this.GetType(), "images.left.png"));
            backBtn.TextImageRelation = TextImageRelation.ImageBeforeText;
            backBtn.Click += new EventHandler(backBtn_Click);
            // Back and Forward start disabled; after this, the history stacks decide their state,
            // not the browser.
            backBtn.Enabled = false;
            toolbar.Items.Add(backBtn);

            // Forward
            forwardBtn = new ToolStripButton(_translate["Forward"], new Bitmap(this.GetType(), "images.right.png"));
            forwardBtn.DisplayStyle = ToolStripItemDisplayStyle.Image;
            forwardBtn.TextImageRelation = TextImageRelation.ImageAboveText;
            forwardBtn.Click += new EventHandler(forwardBtn_Click);
            forwardBtn.Enabled = false;
            toolbar.Items.Add(forwardBtn);

            // HOME
            homeBtn = new ToolStripButton(_translate["Home"], new Bitmap(this.GetType(), "images.home.png"));
            homeBtn.DisplayStyle = ToolStripItemDisplayStyle.Image;
            homeBtn.TextImageRelation = TextImageRelation.ImageAboveText;
            homeBtn.Click += new EventHandler(homeBtn_Click);
            toolbar.Items.Add(homeBtn);

            ToolStripSeparator seperator1 = new ToolStripSeparator();
            seperator1.AutoSize = false;
            seperator1.Width = 20;
            toolbar.Items.Add(seperator1);

            // Search
            searchLbl = new ToolStripLabel(_translate["Search"]);
            searchLbl.Visible = false;
            toolbar.Items.Add(searchLbl);

            searchBox = new ToolStripComboBox();
            searchBox.Width = 240;
            searchBox.AutoSize = false;
            searchBox.Visible = true;
            // Both Enter and picking a remembered entry from the dropdown run the search.
            searchBox.KeyDown += new KeyEventHandler(searchBox_KeyDown);
            searchBox.SelectedIndexChanged += new EventHandler(searchBox_SelectedIndexChanged);
            toolbar.Items.Add(searchBox);

            searchBtn = new ToolStripButton(_translate["Begin Search"], new Bitmap(this.GetType(), "images.scan.png"));
            searchBtn.DisplayStyle = ToolStripItemDisplayStyle.Image;
            searchBtn.Visible = true;
            searchBtn.Enabled = true;
            searchBtn.Click += new EventHandler(searchBtn_Click);
            toolbar.Items.Add(searchBtn);

            ToolStripSeparator seperator2 = new ToolStripSeparator();
            seperator2.AutoSize = true;
            toolbar.Items.Add(seperator2);

            // Language
            optionBtn = new ToolStripButton(_translate["Language"], new Bitmap(this.GetType(), "images.settings.png"));
            optionBtn.TextImageRelation = TextImageRelation.ImageAboveText;
            optionBtn.Visible = true;
            optionBtn.Click += new EventHandler(optionBtn_Click);
            toolbar.Items.Add(optionBtn);

            ToolStripSeparator seperator3 = new ToolStripSeparator();
            seperator3.AutoSize = true;
            toolbar.Items.Add(seperator3);

            // Print
            printBtn = new ToolStripButton(_translate["Print"], new Bitmap(this.GetType(), "images.PrintHS.png"));
            printBtn.DisplayStyle = ToolStripItemDisplayStyle.Image;
            printBtn.Click += new EventHandler(printBtn_Click);
            toolbar.Items.Add(printBtn);

            // Help
            helpBtn = new ToolStripButton(_translate["Help"], new Bitmap(this.GetType(), "images.help.ico"));
            helpBtn.DisplayStyle = ToolStripItemDisplayStyle.Image;
            helpBtn.TextImageRelation = TextImageRelation.ImageAboveText;
            helpBtn.Click += new EventHandler(helpBtn_Click);
            toolbar.Items.Add(helpBtn);

            // Treeview
            tree = new TreeView();
            tree.Parent = split.Panel1;
            tree.ForeColor = Color.Black;
            tree.BackColor = Color.White;
            tree.Dock = DockStyle.Fill;
            tree.HideSelection = false;
            tree.ShowNodeToolTips = true;
            // History is recorded and the page loaded in BeforeSelect, so currentNode still holds
            // the node being left when PopulateStack runs.
            tree.BeforeSelect += new TreeViewCancelEventHandler(tree_BeforeSelect);

            // FlowLayout for search result
            InfoPnl = new FlowLayoutPanel();
            InfoPnl.Parent = split.Panel2;
            InfoPnl.Dock = DockStyle.Fill;
            InfoPnl.BackColor = Color.White;
            InfoPnl.AutoScroll = true;
            InfoPnl.Padding = new Padding(5);
            InfoPnl.ForeColor = Color.Gray;

            // The results panel shares Panel2 with the browser; its Visible flag decides which of
            // the two is seen.
            InfoPnl.Visible = false;

            // WebBrowser
            _browser = new WebBrowser();
            _browser.Parent = split.Panel2;
            _browser.Dock = DockStyle.Fill;
            // Browser history events only trigger a refresh; the handlers read the node stacks,
            // not the browser's history.
            _browser.CanGoBackChanged += new EventHandler(browser_CanGoBackChanged);
            _browser.CanGoForwardChanged += new EventHandler(browser_CanGoForwardChanged);
            _browser.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(browser_DocumentCompleted);

            FormClosing += new FormClosingEventHandler(MainForm_FormClosing);

            // The stacks must exist before SetTexts, which clears them; SetTexts also throws out
            // of the constructor when no *.toc file is found.
            backStack = new Stack<TreeNode>();
            forwardStack = new Stack<TreeNode>();

            SetTexts(false);
        }

        void browser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            try
            {
                string url = _browser.Url.ToString();

                // Only local file URLs are mapped back to a tree node, so links followed inside a
                // page move the tree selection too; URLs that are not indexed throw, and the catch
                // swallows the error.
                if (url.IndexOf("file") >= 0)
                {
                    GoNode(this.FindTreeNode(url));
                }
            }
            catch
            {
                // dummy catch in case of exception from unknow page
            }
        }

        private TreeNode FindTreeNode(string url)
        {
            Regex r = new Regex(@"[\\(),/]+");
            string[] temp = r.Split(url);
            KeyReference keyref;
            keyref.ID = temp[temp.Length - 3];
            keyref.File = temp[temp.Length - 1];

            // Throws KeyNotFoundException when the pair is not indexed; a URL with fewer than
            // three parts already throws on the array index above.
            TreeNode node = keyrefTreeNode[keyref];

            return node;
        }

        private void optionBtn_Click(object sender, EventArgs e)
        {
            // load the options dialog
            LanguageForm frmOptions = new LanguageForm(_translate["Language"], _translate["Primary language"], _translate["Secondary language"], (int)_translate.PrimaryLanguage, (int)_translate.SecondaryLanguage, Mirrored);

            if (frmOptions.ShowDialog(this) == DialogResult.OK)
            {
                bool changed = false;

                if ((int)_translate.PrimaryLanguage != frmOptions.PrimaryLanguageCode)
                {
                    changed = true;
                    _translate.PrimaryLanguage = (LanguageCode)frmOptions.PrimaryLanguageCode;
                }

                if ((int)_translate.SecondaryLanguage != frmOptions.SecondaryLanguageCode)
                {
                    changed = true;
                    _translate.SecondaryLanguage = (LanguageCode)frmOptions.SecondaryLanguageCode;
                }

                // Texts are rebuilt only when a language really changed; SetTexts(false) also
                // clears history and reloads the tree in the new language.
                if (changed)
                {
                    SetTexts(false);
                }
            }

            frmOptions.Dispose();
        }

        private void searchBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.ShowSearchResults(searchBox.Text);
        }

        private void searchBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                // The search text is remembered once in the dropdown so that selecting it later
                // reruns the search.
                if (!searchBox.Items.Contains(searchBox.Text))
                {
                    searchBox.Items.Add(searchBox.Text);
                }

                this.ShowSearchResults(searchBox.Text);
            }
        }

        private void searchBtn_Click(object sender, EventArgs e)
        {
            if (!searchBox.Items.Contains(searchBox.Text))
            {
                searchBox.Items.Add(searchBox.Text);
            }

            this.ShowSearchResults(searchBox.Text);
        }

        private void browser_CanGoForwardChanged(object sender, EventArgs e)
        {
            // Also called directly, with null arguments, whenever a stack changes; only the stack
            // count is read.
            if (forwardStack.Count < 1)
            {
                forwardBtn.Enabled = false;
            }
            else
            {
                forwardBtn.Enabled = true;
            }
        }

        private void browser_CanGoBackChanged(object sender, EventArgs e)
        {
            if (backStack.Count < 1)
            {
                backBtn.Enabled = false;
            }
            else
            {
                backBtn.Enabled = true;
            }
        }

        private void forwardBtn_Click(object sender, EventArgs e)
        {
            try
            {
                forwardBtnClicked = true;
                // Pop comes before the push, so an empty stack throws before currentNode moves,
                // and both stacks stay as they were.
                TreeNode forwardNode = forwardStack.Pop();
                backStack.Push(currentNode);

                // GoNode reselects the node; the flag set above keeps tree_BeforeSelect from
                // pushing it as fresh navigation.
                GoNode(forwardNode);

                forwardBtnClicked = false;
            }
            catch
            { }  // stack of empty, no operation
            finally
            {
                // Runs both on success and on an empty stack, so the buttons match the stack
                // counts.
                this.browser_CanGoForwardChanged(sender, e);
                this.browser_CanGoBackChanged(sender, e);
            }
        }

        private void backBtn_Click(object sender, EventArgs e)
        {
            try
            {
                backBtnClicked = true;
                TreeNode backNode = backStack.Pop();
                // Mirror of forwardBtn_Click: the node being left goes onto forwardStack instead.
                forwardStack.Push(currentNode);

                GoNode(backNode);

                backBtnClicked = false;
            }
            catch
            { }  // stack of empty, no operation
            finally
            {
                this.browser_CanGoForwardChanged(sender, e);
                this.browser_CanGoBackChanged(sender, e);
            }
        }

        private void GoNode(TreeNode node)
        {
            // A "*search*" pseudo-node restores the search text and shows the results panel as
            // last filled; the search is not rerun, and currentNode becomes a new pseudo-node
            // carrying that text.
            if (node.Name == "*search*")
            {
                searchBox.Text = node.Text;
                InfoPnl.Visible = true;
                currentNode = new TreeNode();
                currentNode.Name = "*search*";
                currentNode.Text = searchBox.Text;
                tree.SelectedNode = null;
                _browser.Focus();
            }
            else
            {
                // Setting SelectedNode fires tree_BeforeSelect, which records history and loads
                // the node's page.
                tree.SelectedNode = node;
                InfoPnl.Visible = false;
            }
        }

        private void tree_BeforeSelect(Object sender, TreeViewCancelEventArgs e)
        {
            // Must run before currentNode is replaced, so the page being left is what goes onto
            // the back stack.
            this.PopulateStack();

            // Nodes whose Tag is not a DocumentNode give null, and ShowNode then only hides the
            // results panel.
            DocumentNode docNode = e.Node.Tag as DocumentNode;
            currentNode = e.Node;

            ShowNode(docNode);
        }

        private void ShowNode(DocumentNode docNode)
        {
            string strStartPath = Helper.GetCurrentDirectory();
            string url = null, localizedPath = null, id = null;
            InfoPnl.Visible = false;

            try
            {
                if (docNode != null)
                {
                    switch (docNode.Type)
                    {
                        case DocumentType.cheetah:
                            {
                                // ALTID wins only when isALT is set and ALTID is non-empty;
                                // otherwise ID is used.
                                if (isALT && (docNode.ALTID != null && docNode.ALTID != ""))
                                {
                                    id = docNode.ALTID;
                                }
                                else
                                {
                                    id = docNode.ID;
                                }
                                localizedPath = Helper.GetEntryLangStr(id, _translate.PrimaryLanguage, _translate.SecondaryLanguage);
                                url = strStartPath + "\\" + id + "\\" + localizedPath + "\\userguide.html";
                                _browser.Url = new Uri(url);
                                break;
                            }
                        case DocumentType.html:
                            {
                                // Html pages live under their category folder as
                                // <start>\<Category>\<language folder>\<ID>; FindTreeNode splits
                                // this layout back into ID=Category and File=ID.
                                localizedPath = Helper.GetEntryLangStr(docNode.Category, _translate.PrimaryLanguage, _translate.SecondaryLanguage);
                                url = strStartPath + "\\" + docNode.Category + "\\" + localizedPath + "\\" + docNode.ID;
                                _browser.Url = new Uri(url);
                                break;
                            }
                        case DocumentType.category:
                            {
                                // Category nodes have no file; a generated page showing the
                                // category name is shown instead.
                                this.CreateCategoryPage(docNode.Name);
                                break;
                            }
                        case DocumentType.pdf:
                            {
                                string pdfPath = Helper.GetPdfFile(docNode.ID, _translate.PrimaryLanguage, _translate.SecondaryLanguage);
                                _browser.Url = new Uri(pdfPath);
                                break;
                            }
                        default:
                            break;
                    }
                }
            }
            catch
            {
                // Any failure in building the path or Uri shows pagenotfound.htm under baseUri,
                // which SetTexts sets to the startup directory.
                _browser.Url = new Uri(baseUri + "\\pagenotfound.htm");
            }
        }

        private void AddLinkControl(string url, string text)
        {
            // The whole label text is one link carrying the target URL as LinkData; the flow break
            // puts each result on its own line.
            LinkLabel link = new LinkLabel();
            link.Text = text;
            link.AutoSize = true;
            link.Font = new Font("Arial", 12, FontStyle.Regular);
            link.Links.Add(0, link.Text.Length, url);
            link.Padding = new Padding(6);
            link.DisabledLinkColor = Color.Red;
            link.VisitedLinkColor = Color.Blue;
            link.LinkBehavior = LinkBehavior.HoverUnderline;
            link.LinkColor = Color.Navy;

            link.LinkClicked += new LinkLabelLinkClickedEventHandler(link_LinkClicked);
            InfoPnl.Controls.Add(link);
            InfoPnl.SetFlowBreak(link, true);
        }

        private void link_LinkClicked(Object sender, LinkLabelLinkClickedEventArgs e)
        {
            InfoPnl.Visible = false;
            // LinkData is the URL built in ShowSearchResults; FindTreeNode splits it into the same
            // KeyReference, and GoNode selects that node, which loads the page.
            string url = e.Link.LinkData as string;

            if (url != null)
            {
                GoNode(this.FindTreeNode(url));
            }
        }

        private void SetTexts(bool treeOnly)
        {
            // clear web history
            backStack.Clear();
            forwardStack.Clear();
            // Called with nulls to disable both buttons now that the stacks are empty.
            browser_CanGoForwardChanged(null, null);
            browser_CanGoBackChanged(null, null);
            
            // Clearing currentNode first means the first-node selection below is not pushed onto
            // the back stack.
            currentNode = null;
            tree.SelectedNode = null;
            _browser.Focus();

            // With treeOnly false, the window title, banner and toolbar are also retranslated; the
            // tree and history are reset either way.
            if (!treeOnly)
            {
                // set title, banner, buttons
                this.Text = _translate[titleStr];
                this.Name = _translate[titleStr];
                banner.Text = _translate[titleStr];
                banner.Refresh();
                backBtn.Text = _translate["Back"];
                forwardBtn.Text = _translate["Forward"];
                printBtn.Text = _translate["Print"];
                homeBtn.Text = _translate["Home"];
                optionBtn.Text = _translate["Language"];
                searchBtn.Text = _translate["Begin Search"];
                helpBtn.Text = _translate["Help"];
                searchBox.Text = _translate["Enter key word"];
                searchLbl.Text = _translate["Search"];
                optionBtn.ToolTipText = _translate["Choose your language."];
            }

            // check current local to determing its left to right writing system
            Bitmap backward = new Bitmap(this.GetType(), "images.left.png");
            Bitmap forward = new Bitmap(this.GetType(), "images.right.png");
            int value;

            // Keep the tooltips same regardless of WS
            // http://support.microsoft.com/kb/308391
            if (_translate.PrimaryLanguage == LanguageCode.arabic || _translate.PrimaryLanguage == LanguageCode.hebrew)
            {
                this.RightToLeft = RightToLeft.Yes;
                this.RightToLeftLayout = true;
                this.tree.RightToLeftLayout = true;
                this.Mirrored = true;
                backBtn.Image = forward;
                forwardBtn.Image = backward;

                tree.ShowNodeToolTips = false;
                // Reads the tree's current window style and ORs in TVS_NOTOOLTIPS, keeping its
                // other style bits.
                value = GetWindowLong(this.tree.Handle, GWL_STYLE);
                SetWindowLong(this.tree.Handle, GWL_STYLE, value | TVS_NOTOOLTIPS);

            }
            else
            {
                this.RightToLeft = RightToLeft.No;
                this.RightToLeftLayout = false;
                this.tree.RightToLeftLayout = false;
                this.Mirrored = false;
                backBtn.Image = backward;
                forwardBtn.Image = forward;

                tree.ShowNodeToolTips = true;
            }

            // Chinese, Japanese and Korean primary languages get a different tree font at the same
            // 16-point size.
            switch (_translate.PrimaryLanguage)
            {
                case LanguageCode.chinese_traditional:
                case LanguageCode.japanese:
                case LanguageCode.korean:
                case LanguageCode.chinese_simplified:
                case LanguageCode.chinese_hong_kong:
                    tree.Font = new Font("MS Sans Serif", 16);
                    break;
                default:
                    tree.Font = new Font("Arial", 16);
                    break;
            }

            // set the location root directory
            baseUri = new System.Uri(Helper.GetCurrentDirectory() + "\\");

            // find TOC file
            string strStartPath = Helper.GetCurrentDirectory();
            // Only the first file returned by Directory.GetFiles is loaded.
            string[] tocs = Directory.GetFiles(strStartPath, "*.toc");

            // tree nodes
            if (tocs.Length > 0)
            {
                toc = new DocViewerTableOfContents(_translate);
                toc.ALTEntry = isALT;
                toc.Load(tocs[0]);
                // The version is the seven characters after the first two of the TOC file name;
                // for "ab1234567.toc" that is "1234567". A name shorter than nine characters
                // throws.
                this.version = Path.GetFileName(tocs[0]).Substring(2, 7);
            }
            else
            {
                throw new System.Exception("Table of Contents file not found");
            }

            tree.Nodes.Clear();
            tree.Nodes.AddRange(toc.ToTreeNodeArray());
            InfoPnl.Visible = true;

            // select first node
            tree.SelectedNode = tree.Nodes[0];

            // The index is rebuilt after the tree is refilled, so it points at the new nodes.
            keyrefTreeNode = new Dictionary<KeyReference, TreeNode>();
            CreateKeyRefTreeNodeIndex(tree.Nodes);
        }

        private void CreateKeyRefTreeNodeIndex(TreeNodeCollection treeNodes)
        {
            // Depth-first walk over every level. Html nodes are keyed ID=Category and File=ID,
            // matching FindTreeNode's split of a page URL, while pdf nodes are keyed File=Category
            // and ID=ID. Dictionary.Add throws ArgumentException on a duplicate pair.
            foreach (TreeNode node in treeNodes)
            {
                DocumentNode docNode = node.Tag as DocumentNode;

                if (docNode != null)
                {
                    if (docNode.Type == DocumentType.html)
                    {
                        KeyReference keyref;
                        keyref.File = docNode.ID;
                        keyref.ID = docNode.Category;
                        keyrefTreeNode.Add(keyref, node);
                    }
                    else if (docNode.Type == DocumentType.pdf)
                    {
                        KeyReference keyref;
                        keyref.File = docNode.Category;
                        keyref.ID = docNode.ID;
                        keyrefTreeNode.Add(keyref, node);
                    }
                }

                CreateKeyRefTreeNodeIndex(node.Nodes);
            }
        }

        private void printBtn_Click(object sender, EventArgs e)
        {
            // Prints the document in the browser; the search-results panel is a separate control
            // and is not printed.
            _browser.Print();
        }

        private void homeBtn_Click(object sender, EventArgs e)
        {
            InfoPnl.Visible = false;
            tree.SelectedNode = tree.Nodes[0];
        }

        private void helpBtn_Click(object sender, EventArgs e)
        {
            // The version shown comes from the TOC file name read in SetTexts; Mirrored lets the
            // dialog follow the form's direction.
            AboutForm pane = new AboutForm(_translate[titleStr], this.version, _translate["Copyright 2006 Velvito-Calmelix Development company, L P"], Mirrored);
            pane.ShowDialog(this);
            pane.Dispose();
        }

        private void CreateCategoryPage(string categ)
        {
            // The category name goes into the middle heading of a fixed page between blank
            // headings; the page is set as DocumentText, so no file is loaded.
            _browser.DocumentText = "<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=unicode\"><style>.NewHTMLPage{ color: #3366CC;font-size: 24px; font-style: normal; font-weight: bold;margin-left: 0em; margin-top: 0.5em; margin-bottom: 0.5em;text-align: center; text-indent: 0em; text-decoration: none;white-space: normal }table, caption, tr, th, td, ol, ul, h1, h2, h3, h4, h5, p, div{ color: #000000;font-family: Verdana, Arial, Helvetica, sans-serif;font-size: 12px }.Body{ color: #000000;font-size: 12px; font-style: normal; font-weight: normal;margin-left: 0em; margin-top: 1em; margin-bottom: 1em;text-indent: 0em; text-decoration: none;white-space: normal }</style><title></title></head><body link=\"#3366CC\" vlink=\"#9999CC\" text=\"#000000\" alink=\"#0000CC\" bgcolor=\"#FFFFFF\" dir=\"ltr\"><div style=\"padding:1pt\"><table bgcolor=\"#003399\" width=\"100%\"><tr><td><div align=\"right\"><table bgcolor=\"#003399\" border=\"0\"><tr><td></td></tr></table></div><div align=\"left\"><table bgcolor=\"#003399\"><tr><td></td><td>\u00A0\u00A0\u00A0</td><td></td></tr></table></div></td></tr></table><hr><h2 class=\"NewHTMLPage\">\u00A0</h2><h2 class=\"NewHTMLPage\">" + categ + "</h2><h2 class=\"NewHTMLPage\">\u00A0</h2><h2 class=\"NewHTMLPage\">\u00A0</h2> <h2 class=\"NewHTMLPage\"></h2><h2 class=\"NewHTMLPage\">\u00A0</h2><hr><table border=\"0\" cellspacing=\"0\" cellpadding=\"0\" align=\"right\"><tr><td align=\"right\"><br></td></tr> </table></div></body></html>";
        }

        private void ShowSearchResults(string keywords)
        {
            // PopulateStack runs first, so the page being left goes onto the back stack before the
            // results replace it.
            PopulateStack();

            InfoPnl.Visible = true;
            InfoPnl.Controls.Clear();

            Label label1 = new Label();
            label1.Text = _translate["Search Results"];
            label1.ForeColor = Color.Black;
            label1.AutoSize = true;
            label1.Font = new Font("Arial", 16, FontStyle.Bold);
            label1.Anchor = AnchorStyles.Left;
            InfoPnl.Controls.Add(label1);
            InfoPnl.SetFlowBreak(label1, true);

            // Keywords are lowercased before the cheetah index is searched; both null and an empty
            // array show the no-match label.
            KeyReference[] results = toc.CheetahIndexes.Search(keywords.ToLower());

            if (results == null || results.Length <= 0)
            {
                Label label2 = new Label();
                label2.Text = _translate["No match found."];
                label2.ForeColor = Color.Black;
                label2.AutoSize = true;
                label2.Font = new Font("Arial", 12, FontStyle.Bold);
                label2.Anchor = AnchorStyles.Left;
                InfoPnl.Controls.Add(label2);
                InfoPnl.SetFlowBreak(label2, true);
            }

            string strStartPath = Helper.GetCurrentDirectory();
            string url = null, localizedPath = null;

            if (results != null)
            {
                foreach (KeyReference keyref in results)
                {
                    localizedPath = Helper.GetEntryLangStr(keyref.ID, _translate.PrimaryLanguage, _translate.SecondaryLanguage);
                    // The link URL follows the <start>\<ID>\<folder>\<File> layout that
                    // FindTreeNode splits back into this KeyReference when the link is clicked.
                    url = strStartPath + "\\" + keyref.ID + "\\" + localizedPath + "\\" + keyref.File;
                    // Each result must be in the index, or KeyNotFoundException is thrown; the
                    // link is labelled with the tree node's text.
                    TreeNode node = keyrefTreeNode[keyref];
                    this.AddLinkControl(url, node.Text);
                }

                Label label3 = new Label();
                label3.Text = "";
                label3.ForeColor = Color.Black;
                label3.AutoSize = true;
                label3.Font = new Font("Arial", 12, FontStyle.Bold);
                InfoPnl.Controls.Add(label3);
                InfoPnl.SetFlowBreak(label3, true);
            }

            // The search becomes a "*search*" pseudo-node holding the search text, so Back and
            // Forward can return to these results through GoNode.
            currentNode = new TreeNode();
            currentNode.Name = "*search*";
            currentNode.Text = searchBox.Text;
            tree.SelectedNode = null;
            _browser.Focus();
        }

        private void PopulateStack()
        {
            // Records a fresh move by pushing the page being left and clearing forward history.
            // For example, after A, B, C and Back to B (back [A], forward [C]), choosing D pushes
            // B and drops C. Moves made by Back and Forward are skipped through the flags.
            if (!backBtnClicked && !forwardBtnClicked)  // move only from other belongings
            {
                if (!(currentNode == null))  // avoid null node in the back or forward stack
                {
                    backStack.Push(currentNode);
                    forwardStack.Clear();

                    this.browser_CanGoForwardChanged(null, null);
                    this.browser_CanGoBackChanged(null, null);
                    backBtnClicked = false;
                    forwardBtnClicked = false;
                }
            }
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Stores the current languages; FileMode.Create replaces any earlier file, and the
            // constructor reads it on the next start.
            settings.PrimaryLanguageCode = _translate.PrimaryLanguage;
            settings.SecondaryLanguageCode = _translate.SecondaryLanguage;

            using (IsolatedStorageFileStream output = new IsolatedStorageFileStream(settingsFileName, FileMode.Create, FileAccess.Write, store))
            {
                serializer.Serialize(output, settings);
            }

            _browser.Dispose();
            this.Dispose();
        }
    }
}
