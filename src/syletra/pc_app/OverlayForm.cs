using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace ScreenTimeMeterPc
{
    // The always-on-top overlay: today and the average as 0時間0分, white text with a black outline
    // on a transparent background, dragged with the left mouse button.
    internal sealed class OverlayForm : Form
    {
        private static readonly Size BaseSize = new Size(240, 84);
        private const float MinScale = 0.6f;
        private const float MaxScale = 2.0f;

        // Near-black key: antialiased edges blend into the black outline instead of showing purple.
        private static readonly Color KeyColor = Color.FromArgb(12, 12, 12);

        private string todayText = string.Empty;
        private string averageText = string.Empty;
        private bool dragging;
        private Point dragStart;

        public OverlayForm(Point location, float scale)
        {
            FormBorderStyle = FormBorderStyle.None;
            TopMost = true;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            BackColor = KeyColor;
            TransparencyKey = KeyColor;
            DoubleBuffered = true;
            Text = "Screen Time Meter PC";
            ScaleFactor = ClampScale(scale);
            Size = GetSizeForScale(ScaleFactor);
            Location = location;
        }

        public event EventHandler PositionCommitted;

        public float ScaleFactor { get; private set; }

        public static float ClampScale(float scale)
        {
            return Math.Max(MinScale, Math.Min(MaxScale, scale));
        }

        public static Size GetSizeForScale(float scale)
        {
            float clamped = ClampScale(scale);
            return new Size((int)Math.Round(BaseSize.Width * clamped), (int)Math.Round(BaseSize.Height * clamped));
        }

        public void SetScale(float scale)
        {
            ScaleFactor = ClampScale(scale);
            Size = GetSizeForScale(ScaleFactor);
            Invalidate();
        }

        public void UpdateSnapshot(UsageSnapshot snapshot)
        {
            todayText = "今日 " + TimeText.FormatHoursMinutes(snapshot.TodayMinutes);
            averageText = "平均 " + TimeText.FormatHoursMinutes((int)Math.Round(snapshot.AverageMinutesPerDay));
            Invalidate();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Left)
            {
                dragging = true;
                dragStart = e.Location;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (dragging)
            {
                Location = new Point(Left + e.X - dragStart.X, Top + e.Y - dragStart.Y);
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (dragging)
            {
                dragging = false;
                if (PositionCommitted != null)
                {
                    PositionCommitted(this, EventArgs.Empty);
                }
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(KeyColor);
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            float emSize = 24f * ScaleFactor;
            using (var path = new GraphicsPath())
            using (var outline = new Pen(Color.Black, 4f * ScaleFactor) { LineJoin = LineJoin.Round })
            {
                path.AddString(todayText, Font.FontFamily, (int)FontStyle.Bold, emSize, new PointF(8 * ScaleFactor, 6 * ScaleFactor), StringFormat.GenericDefault);
                path.AddString(averageText, Font.FontFamily, (int)FontStyle.Bold, emSize, new PointF(8 * ScaleFactor, 44 * ScaleFactor), StringFormat.GenericDefault);
                e.Graphics.DrawPath(outline, path);
                e.Graphics.FillPath(Brushes.White, path);
            }
        }
    }
}
