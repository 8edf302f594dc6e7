/*
 * Paints a 68-pixel header strip: a grey-to-white horizontal gradient, a stretched banner image on
 * the right, the caller's logo resource on the left, and the control's Text centred vertically
 * just after the logo. Every image is reloaded from embedded resources on each paint and disposed
 * at the end, and any resize triggers a full repaint.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace IXVEVO.DocViewer
{
    class HpBanner : Panel
    {
        private string _logo;
        public HpBanner(string logo)
        {
            // The fixed height is also the height the banner and logo images are stretched to in
            // OnPaint.
            this.Height = 68;
            _logo = logo;
        }

        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                base.Text = value;
            }
        }

        public override System.Drawing.Font Font
        {
            get
            {
                return base.Font;
            }
            set
            {
                base.Font = value;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.Default;
            Rectangle rect = this.ClientRectangle;
            // The gradient stops 400 pixels short of the right edge when the strip is wider than
            // 400; e.g. at 1000 pixels wide it covers x 0 to 600, while narrower strips get it
            // across their full width.
            if (rect.Width > 400)
                rect.Width -= 400;
            LinearGradientBrush b = new LinearGradientBrush(rect, Color.FromArgb(0xbd, 0xbe, 0xbf), Color.White, LinearGradientMode.Horizontal);
			g.FillRectangle(b, rect);

            // Resources are looked up relative to this type's namespace; the logo name given to
            // the constructor is resolved the same way.
            Bitmap m = new Bitmap(GetType(), "images.ba_systinfo.png");


            //Resize the drawing image to suite the screen resolution
            Bitmap mResize = new Bitmap(m, new Size(468, this.Height));
            // With no argument, MakeTransparent treats the bitmap's lower-left pixel colour as the
            // transparent colour.
            mResize.MakeTransparent();
            g.DrawImage(mResize, new Point(this.ClientRectangle.Width - mResize.Width, 0));

            Bitmap IXVEVO = new Bitmap(GetType(), _logo);
            //Resize the drawing image to suite the screen resolution
            Bitmap HPResize = new Bitmap(IXVEVO, new Size(80, this.Height));
            g.DrawImage(HPResize, new Point(0, 0));
            
            // Text starts at x 80, right after the 80-pixel logo, in a box 10 pixels wider than
            // its measured width.
            Rectangle RenderRect = new Rectangle(80, 0, (int)g.MeasureString(Text, Font).Width + 10, this.Height);
            StringFormat Format = new StringFormat();
            Format.Alignment = StringAlignment.Near;
            Format.LineAlignment = StringAlignment.Center;
            g.DrawString(Text, Font, Brushes.Black, RenderRect, Format);

            b.Dispose();
            m.Dispose();
            mResize.Dispose();
            IXVEVO.Dispose();
            HPResize.Dispose();
            Format.Dispose();
        }

        protected override void OnResize(EventArgs eventargs)
        {
            base.OnResize(eventargs);
            // Invalidating the whole client area matters because the gradient width and banner
            // position both depend on the current width.
            Invalidate(ClientRectangle);
        }
    }
}
