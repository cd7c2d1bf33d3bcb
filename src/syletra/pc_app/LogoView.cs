using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace ScreenTimeMeterPc
{
    // The logo at the top of the sidebar in its plainest form (no logo art ships):
    // a dark badge with white clock hands and an orange usage ring, like the help text's icon.
    internal sealed class LogoView : Control
    {
        public LogoView()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.Clear(Parent == null ? BackColor : Parent.BackColor);
            g.SmoothingMode = SmoothingMode.AntiAlias;
            int side = Math.Min(Width, Height) - 6;
            var badge = new Rectangle((Width - side) / 2, (Height - side) / 2, side, side);
            int x = badge.Left + side / 2;
            int y = badge.Top + side / 2;
            using (var brush = new SolidBrush(Color.FromArgb(40, 44, 46)))
            using (var ring = new Pen(Color.FromArgb(244, 184, 96), 4f))
            using (var hands = new Pen(Color.White, 2.5f))
            {
                g.FillEllipse(brush, badge);
                badge.Inflate(-4, -4);
                g.DrawArc(ring, badge, -90, 270);
                g.DrawLines(hands, new[] { new Point(x, y - side / 4), new Point(x, y), new Point(x + side / 5, y) });
            }
        }
    }
}
