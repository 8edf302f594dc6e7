/*
 * Builds a fixed-size modal dialog in which the user picks a primary and a secondary language from
 * two identical combo lists, one entry per LanguageCode value, each shown by its native name. The
 * constructor fills both lists in Enum.GetValues order and pre-sets each box's text from the
 * identifiers passed in. After the dialog closes, the caller reads PrimaryLanguageCode and
 * SecondaryLanguageCode, which turn the selected index back into an enum value. Ok closes the
 * dialog with DialogResult.OK and Cancel closes it with DialogResult.No.
 */
using System;
using System.Windows.Forms;
using IXVEVO.Doc;
using System.Drawing;
using System.Security.Permissions;


namespace IXVEVO.DocViewer
{
    /// <summary>
    /// Form to display the Language display for selecting Primary language and secondary language.
    /// </summary>
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    public class LanguageForm : Form
    {
        private Label primaryLangLbl;
        private Label secondaryLangLbl;

        /// <summary>
        /// Both boxes hold the same items in the same order, and the code properties depend on that
        /// order matching Enum.GetValues.
        /// </summary>
        private ComboBox PrimaryLanguageBox;
        private ComboBox SecondaryLanguageBox;

        // The culture identifiers passed in, kept while nothing is selected in their box.
        private int primaryLanguageID;
        private int secondaryLanguageID;

        public int PrimaryLanguageCode
        {
            get
            { 
                // Relies on the combo items being added in Enum.GetValues order, so an index maps
                // back to its enum value. When nothing is selected (free text, or an ID outside the
                // enum), the language passed in stays.
                if (PrimaryLanguageBox.SelectedIndex < 0) return primaryLanguageID;
                LanguageCode[] LanguageCodes = (LanguageCode[])Enum.GetValues(typeof(LanguageCode));
                return (int)LanguageCodes[PrimaryLanguageBox.SelectedIndex];                
            }
        }

        /// <summary>
        /// Follows the same index-to-enum mapping and fallback as PrimaryLanguageCode, applied to
        /// the secondary box.
        /// </summary>
        public int SecondaryLanguageCode
        {
            get 
            {
                 if (SecondaryLanguageBox.SelectedIndex < 0) return secondaryLanguageID;
                 LanguageCode[] LanguageCodes = (LanguageCode[])Enum.GetValues(typeof(LanguageCode));
                 return (int)LanguageCodes[SecondaryLanguageBox.SelectedIndex];
            }
        }

        /// <summary>
        /// primLangID and secLangID are culture identifiers. They are stored so the code properties
        /// can fall back to them, and they pick the text each box starts with. When mirrored is
        /// true, the form is laid out right to left.
        /// </summary>
        public LanguageForm(string title, string primLangLabel, string secLangLabel, int primLangID, int secLangID, bool mirrored)
        {
            this.Text = title;
            primaryLanguageID = primLangID;
            secondaryLanguageID = secLangID;
            // GrowAndShrink lets the form size itself to the table, and the fixed dialog border
            // stops the user from resizing it.
            this.AutoSize = true;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.CenterToScreen();

            TableLayoutPanel tableLayoutPanel = new TableLayoutPanel();
            tableLayoutPanel.Parent = this;
            tableLayoutPanel.AutoSize = true;
            tableLayoutPanel.CellBorderStyle = TableLayoutPanelCellBorderStyle.None;
            // Controls fill the cells in the order they are parented, row by row: both labels each
            // paired with their box, then two blank fillers as a spacer row, then Ok and Cancel.
            tableLayoutPanel.ColumnCount = 2;
            tableLayoutPanel.RowCount = 4;
            tableLayoutPanel.Padding = new Padding(this.Font.Height);
            // Layout is held until ResumeLayout at the end of the constructor, so the table is
            // arranged once after every control and item is in place.
            tableLayoutPanel.SuspendLayout();

            primaryLangLbl = new Label();
            primaryLangLbl.Text = primLangLabel;
            primaryLangLbl.AutoSize = true;
            primaryLangLbl.Parent = tableLayoutPanel;
            primaryLangLbl.Anchor = AnchorStyles.Left;
            primaryLangLbl.Font = new Font("Arial", 10, FontStyle.Regular);
            

            PrimaryLanguageBox = new ComboBox(); // Primary Language combo box
            PrimaryLanguageBox.AutoSize = false;
            PrimaryLanguageBox.Width = 240;
            PrimaryLanguageBox.Parent = tableLayoutPanel;


            secondaryLangLbl = new Label();
            secondaryLangLbl.Text = secLangLabel;
            secondaryLangLbl.AutoSize = true;
            secondaryLangLbl.Parent = tableLayoutPanel;
            secondaryLangLbl.Anchor = AnchorStyles.Left;
            secondaryLangLbl.Font = new Font("Arial", 10, FontStyle.Regular);


            SecondaryLanguageBox = new ComboBox(); // Secondary Language combo box
            SecondaryLanguageBox.AutoSize = false;
            SecondaryLanguageBox.Width = 240;
            SecondaryLanguageBox.Parent = tableLayoutPanel;

            secondaryLangLbl.Location = new Point(PrimaryLanguageBox.Location.X, SecondaryLanguageBox.Location.Y);

            Label filler = new Label();
            filler.Parent = tableLayoutPanel;
            filler.AutoSize = true;
            filler.Anchor = AnchorStyles.None;
            filler.Text = "";
            filler.Font = new Font("Arial", 10, FontStyle.Regular);
            // Integer division gives a third of the form's font height; a font height of 13 gives
            // a margin of 4.
            filler.Margin = new Padding(this.Font.Height / 3);

            filler = new Label();
            filler.Parent = tableLayoutPanel;
            filler.AutoSize = true;
            filler.Anchor = AnchorStyles.None;
            filler.Text = "";
            filler.Font = new Font("Arial", 10, FontStyle.Regular);
            filler.Margin = new Padding(this.Font.Height / 3);

            Button OkayButton = new Button();
            OkayButton.Text = "Ok";
            OkayButton.AutoSize = true;
            OkayButton.Parent = tableLayoutPanel;
            OkayButton.Anchor = AnchorStyles.Right;
            OkayButton.DialogResult = DialogResult.OK;
            Button CancelButton = new Button();
            CancelButton.Text = "Cancel";
            CancelButton.AutoSize = true;
            CancelButton.Parent = tableLayoutPanel;
            // Cancel reports DialogResult.No, not DialogResult.Cancel, so a caller that checks
            // only for OK treats it as not accepted.
            CancelButton.DialogResult = DialogResult.No;
            CancelButton.Anchor = AnchorStyles.Left;

            // A language whose culture the runtime lacks is listed by its LanguageCode name, so every
            // enum value keeps its place in the list.
            foreach (LanguageCode LangCode in Enum.GetValues(typeof(LanguageCode)))
            {
                PrimaryLanguageBox.Items.Add(NativeName((int)LangCode));
                SecondaryLanguageBox.Items.Add(NativeName((int)LangCode));

            }

            // These strings come from the same NativeName call used to fill the lists, so a known
            // identifier shows the text of its own entry.
            PrimaryLanguageBox.Text = NativeName(primLangID);
            SecondaryLanguageBox.Text = NativeName(secLangID);

            // RightToLeft alone reverses text direction; RightToLeftLayout also mirrors where the
            // controls are placed.
            if (mirrored)
            {
                this.RightToLeft = RightToLeft.Yes;
                this.RightToLeftLayout = true;
            }
            else
            {
                this.RightToLeft = RightToLeft.No;
                this.RightToLeftLayout = false;
            }

            tableLayoutPanel.ResumeLayout();
        }

        /// <summary>
        /// Returns the culture's name in its own language. For an identifier the runtime cannot
        /// resolve, it returns the LanguageCode name instead, or just the number when the enum
        /// defines no member for it.
        /// </summary>
        private static string NativeName(int lcid)
        {
            try
            {
                return new System.Globalization.CultureInfo(lcid).NativeName;
            }
            catch (System.Globalization.CultureNotFoundException)
            {
                return ((LanguageCode)lcid).ToString();
            }
        }

    }
}
