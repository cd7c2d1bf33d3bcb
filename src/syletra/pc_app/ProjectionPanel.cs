using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ScreenTimeMeterPc
{
    // The rows of the 長期換算 card: each period and its time at the current daily average.
    internal sealed class ProjectionPanel : Control
    {
        private List<ProjectionItem> items = new List<ProjectionItem>();

        public ProjectionPanel()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
        }

        public void SetSnapshot(UsageSnapshot snapshot)
        {
            items = ProjectionItem.Defaults(snapshot.AverageMinutesPerDay);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(Parent == null ? Color.White : Parent.BackColor);
            int rowHeight = Math.Max(1, Height / Math.Max(1, items.Count));
            using (var labelBrush = new SolidBrush(Color.FromArgb(104, 114, 117)))
            using (var valueBrush = new SolidBrush(Color.FromArgb(63, 69, 72)))
            using (var valueFont = new Font(Font, FontStyle.Bold))
            using (var left = new StringFormat { LineAlignment = StringAlignment.Center })
            using (var right = new StringFormat { Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Center })
            {
                for (int i = 0; i < items.Count; i++)
                {
                    var row = new Rectangle(0, i * rowHeight, Width, rowHeight);
                    e.Graphics.DrawString(items[i].Label, Font, labelBrush, row, left);
                    e.Graphics.DrawString(MainForm.FormatLongMinutes((int)Math.Round(items[i].Minutes)), valueFont, valueBrush, row, right);
                }
            }
        }
    }
}
