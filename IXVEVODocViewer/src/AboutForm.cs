using System;
using System.Drawing;
using System.Windows.Forms;
using System.Security.Permissions;
using System.Reflection;

namespace IXVEVO.DocViewer
{
	[PermissionSet(SecurityAction.Demand, Name="FullTrust")]
	public class AboutForm : Form
	{
		/// <summary>
		/// All labels are added to one auto-sizing flow panel, and the form grows or shrinks around
		/// it, so the dialog's size comes from the label texts rather than fixed coordinates.
		/// </summary>
		public AboutForm(string title, string version, string copyRight, bool mirrored)
		{
			Text                                = title;
			AutoSize							= true;
			this.AutoSizeMode					= AutoSizeMode.GrowAndShrink;
			FormBorderStyle						= FormBorderStyle.FixedDialog;
			CenterToScreen();

			FlowLayoutPanel flowPanel			= new FlowLayoutPanel();
			flowPanel.Parent					= this;
			flowPanel.AutoSize					= true;
			flowPanel.FlowDirection				= FlowDirection.TopDown;

			// An empty label with a small font only adds vertical gap between the title block and
			// the assembly block.
			Label space							= new Label();
			space.Parent						= flowPanel;
			space.AutoSize						= true;
			space.Anchor						= AnchorStyles.None;
			space.Text							= "";
			space.Font							= new Font("Arial", 6, FontStyle.Regular);
			// Font here is the form's font, not the label's, so the margin is one fifth of the
			// form font's height on every side.
			space.Margin						= new Padding(Font.Height / 5);

			Label lblTitle						= new Label();
			lblTitle.Parent						= flowPanel;
			lblTitle.AutoSize					= true;
			lblTitle.Anchor						= AnchorStyles.None;
			lblTitle.Text						= title;
			lblTitle.Font						= new Font("Arial", 10, FontStyle.Regular);

			Label lblVersion					= new Label();
			lblVersion.Parent					= flowPanel;
			lblVersion.AutoSize					= true;
			lblVersion.Anchor					= AnchorStyles.None;
			lblVersion.Text						= version;
			lblVersion.Font						= new Font("Arial", 10, FontStyle.Regular);

			space								= new Label();
			space.Parent						= flowPanel;
			space.AutoSize						= true;
			space.Anchor						= AnchorStyles.None;
			space.Text							= "";
			space.Font							= new Font("Arial", 6, FontStyle.Regular);
			space.Margin						= new Padding(Font.Height / 5);

			// The name and version come from the assembly running this code, so they can differ
			// from the title and version strings passed in.
			Assembly asm						= Assembly.GetExecutingAssembly();
	        AssemblyName asmName		        = asm.GetName();

			Label lblAsmName					= new Label();
			lblAsmName.Parent					= flowPanel;
			lblAsmName.AutoSize					= true;
			lblAsmName.Anchor					= AnchorStyles.None;
			lblAsmName.Text						= asmName.Name;
			lblAsmName.Font						= new Font("Arial", 10, FontStyle.Regular);

			Label lblAsmVersion					= new Label();
			lblAsmVersion.Parent				= flowPanel;
			lblAsmVersion.AutoSize				= true;
			lblAsmVersion.Anchor				= AnchorStyles.None;
			lblAsmVersion.Text                  = asmName.Version.ToString();
			lblAsmVersion.Font					= new Font("Arial", 10, FontStyle.Regular);

			Label lblCopyright					= new Label();
			lblCopyright.Parent					= flowPanel;
			lblCopyright.AutoSize				= true;
			lblCopyright.Anchor					= AnchorStyles.None;
			lblCopyright.Margin					= new Padding(Font.Height + Font.Height);
			lblCopyright.Text					= copyRight;
			lblCopyright.Font					= new Font("Arial", 10, FontStyle.Regular);

			if (mirrored)
			{
				this.RightToLeft						= RightToLeft.Yes;
				this.RightToLeftLayout					= true;
			}
			else
			{
				this.RightToLeft						= RightToLeft.No;
				this.RightToLeftLayout					= true;
			}
		}
	}
}
