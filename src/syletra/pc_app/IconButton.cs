using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace ScreenTimeMeterPc
{
    // A sidebar button painted by hand: a rounded square in BaseColor with a plain glyph, darker on hover.
    internal sealed class IconButton : Control
    {
        private static readonly Color GlyphColor = Color.FromArgb(63, 69, 72);
        private bool hover;

        public IconButton()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
            Cursor = Cursors.Hand;
        }

        public IconKind Icon { get; set; }

        public Color BaseColor { get; set; }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            hover = true;
            Invalidate();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            hover = false;
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.Clear(Parent == null ? BackColor : Parent.BackColor);
            g.SmoothingMode = SmoothingMode.AntiAlias;
            int side = Math.Min(Width, Height) - 1;
            var square = new Rectangle((Width - side) / 2, (Height - side) / 2, side, side);
            Color fill = hover ? ControlPaint.Dark(BaseColor, 0.05f) : BaseColor;
            using (GraphicsPath path = RoundedPanel.CreatePath(square, 10))
            using (var brush = new SolidBrush(fill))
            {
                g.FillPath(brush, path);
            }

            int u = side / 8;
            int x = square.Left + side / 2;
            int y = square.Top + side / 2;
            using (var pen = new Pen(GlyphColor, 2.2f))
            using (var brush = new SolidBrush(GlyphColor))
            {
                switch (Icon)
                {
                    case IconKind.Home:
                        g.DrawLines(pen, new[] { new Point(x - 3 * u, y), new Point(x, y - 3 * u), new Point(x + 3 * u, y) });
                        g.DrawRectangle(pen, x - 2 * u, y, 4 * u, 2 * u + u / 2);
                        break;
                    case IconKind.List:
                        for (int i = -1; i <= 1; i++)
                        {
                            g.FillEllipse(brush, x - 3 * u, y + i * 2 * u - 2, 4, 4);
                            g.DrawLine(pen, x - 2 * u, y + i * 2 * u, x + 3 * u, y + i * 2 * u);
                        }
                        break;
                    case IconKind.Clock:
                        g.DrawEllipse(pen, x - 3 * u, y - 3 * u, 6 * u, 6 * u);
                        g.DrawLines(pen, new[] { new Point(x, y - 2 * u), new Point(x, y), new Point(x + u + u / 2, y + u) });
                        break;
                    case IconKind.Chart:
                        g.FillRectangle(brush, x - 3 * u, y, u + u / 2, 3 * u);
                        g.FillRectangle(brush, x - u + u / 4, y - 2 * u, u + u / 2, 5 * u);
                        g.FillRectangle(brush, x + u + u / 2, y - u, u + u / 2, 4 * u);
                        break;
                    case IconKind.Window:
                        g.DrawRectangle(pen, x - 3 * u, y - 2 * u - u / 2, 6 * u, 5 * u);
                        g.DrawLine(pen, x - 3 * u, y - u, x + 3 * u, y - u);
                        break;
                    case IconKind.Help:
                        using (var font = new Font(FontFamily.GenericSansSerif, 3 * u, FontStyle.Bold, GraphicsUnit.Pixel))
                        using (var format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
                        {
                            g.DrawString("?", font, brush, square, format);
                        }
                        break;
                    case IconKind.Startup:
                        g.DrawArc(pen, x - 3 * u, y - 2 * u - u / 2, 6 * u, 6 * u, -50, 280);
                        g.DrawLine(pen, x, y - 3 * u, x, y);
                        break;
                }
            }
        }
    }
}
