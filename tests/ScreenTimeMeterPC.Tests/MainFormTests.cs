using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace ScreenTimeMeterPc.Tests
{
    public class MainFormTests
    {
        private const string RunKey = @"Software\Microsoft\Windows\CurrentVersion\Run";

        // Today 60 min and 9 days ago 60 min (12 min/day over 10 days); a day past 365 days is dropped.
        private static string SeedTwoDays()
        {
            string folder = Ui.NewDataFolder();
            File.WriteAllLines(Path.Combine(folder, "usage.txt"), new[]
            {
                "day\t" + Ui.Day(400) + "\teditor\t3600",
                "day\t" + Ui.Day(9) + "\teditor\t3600",
                "day\t" + Ui.Day(0) + "\teditor\t3600",
                "label\teditor\tEditor"
            });
            return folder;
        }

        private static string[] Row(DataGridView grid, int index)
        {
            return grid.Rows[index].Cells.Cast<DataGridViewCell>().Select(x => Convert.ToString(x.Value)).ToArray();
        }

        [Fact]
        public void StartOpensDashboardWithStoredNumbersAndTrayStartShowsOnlyTheOverlay()
        {
            string folder = SeedTwoDays();
            MainForm form = Ui.Start(false);
            Assert.True(Ui.IsOnScreen(form));
            Assert.Equal(ViewMode.Dashboard, Ui.Get<ViewMode>(form, "currentView"));
            Assert.Equal("60分", Ui.Get<Label>(form, "todayValueLabel").Text);
            Assert.Equal("1.0時間", Ui.Get<Label>(form, "todayHoursLabel").Text);
            Assert.Equal("記録開始後の平均: 12.0分/日", Ui.Get<Label>(form, "averageLabel").Text);
            Assert.Equal("保存先: " + folder, Ui.Get<Label>(form, "statusLabel").Text);
            Assert.Equal(new[] { "Editor", "1.0時間", "100%" }, Row(Ui.Get<DataGridView>(form, "detailGrid"), 0));
            Ui.Exit(form);

            MainForm tray = Ui.Start(true);
            Assert.False(tray.Visible || Ui.IsOnScreen(tray));
            Assert.True(Ui.IsOnScreen(Ui.Get<OverlayForm>(tray, "overlayForm")));
            Ui.Exit(tray);
        }

        [Fact]
        public void HistoryListsKeptDaysNewestFirstAndProjectionUsesTheAverage()
        {
            SeedTwoDays();
            MainForm form = Ui.Start(false);
            Ui.Call(form, "ShowHistory");
            DataGridView history = Ui.Get<DataGridView>(form, "historyGrid");
            Assert.Equal(2, history.Rows.Count);
            Assert.Equal(new[] { Ui.Day(0), "1.0時間" }, Row(history, 0));
            Assert.Equal(new[] { Ui.Day(9), "1.0時間" }, Row(history, 1));

            Ui.Call(form, "ShowProjection");
            DataGridView projection = Ui.Get<DataGridView>(form, "projectionGrid");
            Assert.Equal(new[] { "1週間", "1か月", "1年", "10年", "50年", "100年" }, projection.Rows.Cast<DataGridViewRow>().Select(x => x.Cells[0].Value));
            Assert.Equal(new[] { "1週間", "1.4時間", "12.0分/日" }, Row(projection, 0));
            Assert.Equal(new[] { "100年", "304.2日", "12.0分/日" }, Row(projection, 5));
            Ui.Exit(form);
        }

        [Fact]
        public void TickingExcludeTakesTheAppOutOfTotalsAndIsSaved()
        {
            string folder = Ui.NewDataFolder();
            File.WriteAllLines(Path.Combine(folder, "usage.txt"), new[]
            {
                "day\t" + Ui.Day(0) + "\tbrowser\t600",
                "day\t" + Ui.Day(0) + "\teditor\t1800",
                "label\teditor\tEditor",
                "label\tbrowser\tBrowser"
            });
            MainForm form = Ui.Start(false);
            Ui.Call(form, "ShowDetails");
            DataGridView grid = Ui.Get<DataGridView>(form, "detailGrid");
            Assert.Equal(new[] { "Editor", "30分", "75%", "False" }, Row(grid, 0));
            Assert.Equal(new[] { "Browser", "10分", "25%", "False" }, Row(grid, 1));

            Ui.Click(grid, grid.GetCellDisplayRectangle(3, 1, false));
            Assert.Equal(new[] { "Editor", "30分", "100%", "False" }, Row(grid, 0));
            Assert.Equal(new[] { "Browser", "10分", "-", "True" }, Row(grid, 1));
            UsageSnapshot snapshot = new UsageStore().GetSnapshot();
            Assert.Equal(30, snapshot.TodayMinutes);
            Assert.Equal(30.0, snapshot.AverageMinutesPerDay, 3);
            Ui.Exit(form);
        }

        [Fact]
        public void ClosingHidesToTrayAndExitSavesForTheNextStart()
        {
            Ui.NewDataFolder();
            MainForm form = Ui.Start(false);
            form.Close();
            Ui.Pump(100);
            Assert.False(form.Visible || Ui.IsOnScreen(form));
            Assert.True(Ui.Get<Timer>(form, "captureTimer").Enabled);
            UsageStore store = Ui.Get<UsageStore>(form, "store");
            for (int i = 0; i < 150; i++)
            {
                store.AddSecond(new ActiveSample(1, "editor", "Editor"));
            }

            Ui.TrayItem(form, "画面を表示");
            Assert.True(Ui.IsOnScreen(form));
            Assert.Equal("Screen Time Meter PC - 今日 0時間2分", Ui.Get<NotifyIcon>(form, "trayIcon").Text);
            Ui.TrayItem(form, "終了");
            Assert.True(form.IsDisposed);

            MainForm next = Ui.Start(false);
            Assert.Equal("2分", Ui.Get<Label>(next, "todayValueLabel").Text);
            Ui.Exit(next);
        }

        [Fact]
        public void EachSecondRecordsTheFocusedProcessButNotItsOwnWindows()
        {
            Ui.NewDataFolder();
            MainForm form = Ui.Start(false);
            ForegroundTracker tracker = Ui.Get<ForegroundTracker>(form, "tracker");
            UsageStore store = Ui.Get<UsageStore>(form, "store");
            using (Process message = Process.Start(new ProcessStartInfo("xmessage", "-title stm-focus focus") { UseShellExecute = false }))
            {
                try
                {
                    Ui.XDoTool("search --sync --name ^stm-focus$ windowfocus --sync");
                    ActiveSample sample = tracker.GetActiveSample();
                    Assert.Equal(message.Id, sample.ProcessId);
                    Assert.Equal("xmessage", sample.Key);
                    Ui.Pump(2500);
                    Assert.True(store.GetTodayAppUsages().Single(x => x.Key == "xmessage").Seconds >= 1);
                    Assert.Equal("現在: xmessage", Ui.Get<Label>(form, "activeLabel").Text);

                    Ui.XDoTool("windowfocus --sync " + form.Handle);
                    Assert.Equal(Process.GetCurrentProcess().Id, tracker.GetActiveSample().ProcessId);
                    int seconds = store.GetTodayAppUsages().Sum(x => x.Seconds);
                    Ui.Pump(2500);
                    Assert.Equal(seconds, store.GetTodayAppUsages().Sum(x => x.Seconds));
                }
                finally
                {
                    message.Kill();
                }
            }
            Ui.Exit(form);
        }

        [Fact]
        public void SidebarButtonsOpenTheirPagesAndRunTheirActions()
        {
            Ui.NewDataFolder();
            MainForm form = Ui.Start(false);
            var buttons = new System.Collections.Generic.Dictionary<IconKind, IconButton>();
            var controls = new System.Collections.Generic.Queue<Control>(new Control[] { form });
            while (controls.Count > 0)
            {
                Control control = controls.Dequeue();
                foreach (Control child in control.Controls)
                {
                    controls.Enqueue(child);
                }
                if (control is IconButton)
                {
                    buttons[((IconButton)control).Icon] = (IconButton)control;
                }
            }

            Ui.Click(buttons[IconKind.List]);
            Assert.Equal(ViewMode.Details, Ui.Get<ViewMode>(form, "currentView"));
            Ui.Click(buttons[IconKind.Clock]);
            Assert.Equal(ViewMode.History, Ui.Get<ViewMode>(form, "currentView"));
            Ui.Click(buttons[IconKind.Chart]);
            Assert.Equal(ViewMode.Projection, Ui.Get<ViewMode>(form, "currentView"));
            Ui.Click(buttons[IconKind.Home]);
            Assert.Equal(ViewMode.Dashboard, Ui.Get<ViewMode>(form, "currentView"));
            Ui.Click(buttons[IconKind.Window]);
            Assert.NotNull(Ui.Get<OverlayForm>(form, "overlayForm"));
            Ui.Click(buttons[IconKind.Window]);
            Assert.Null(Ui.Get<OverlayForm>(form, "overlayForm"));
            Assert.True(Ui.ClickThroughDialog(buttons[IconKind.Help], "操作説明"));

            // PC起動時の自動起動 writes and removes the Run value; the user's own value is put back.
            ToolStripMenuItem trayItem = Ui.Get<ToolStripMenuItem>(form, "startupTrayItem");
            object original = Registry.CurrentUser.CreateSubKey(RunKey).GetValue("ScreenTimeMeterPC");
            try
            {
                Registry.CurrentUser.CreateSubKey(RunKey).DeleteValue("ScreenTimeMeterPC", false);
                Assert.True(Ui.ClickThroughDialog(buttons[IconKind.Startup], "自動起動"));
                Assert.Equal("\"" + Application.ExecutablePath + "\" --tray", Registry.CurrentUser.OpenSubKey(RunKey).GetValue("ScreenTimeMeterPC"));
                Assert.True(trayItem.Checked);
                Assert.True(Ui.ClickThroughDialog(buttons[IconKind.Startup], "自動起動"));
                Assert.Null(Registry.CurrentUser.OpenSubKey(RunKey).GetValue("ScreenTimeMeterPC"));
                Assert.False(trayItem.Checked);
            }
            finally
            {
                RegistryKey key = Registry.CurrentUser.CreateSubKey(RunKey);
                if (original != null)
                {
                    key.SetValue("ScreenTimeMeterPC", original);
                }
                else
                {
                    key.DeleteValue("ScreenTimeMeterPC", false);
                }
            }
            Ui.Exit(form);
        }

        [Fact]
        public void OverlayShowsTodayAndAverageAsHoursAndMinutesAndToggles()
        {
            string folder = Ui.NewDataFolder();
            File.WriteAllLines(Path.Combine(folder, "usage.txt"), new[] { "day\t" + Ui.Day(4) + "\teditor\t4500", "day\t" + Ui.Day(0) + "\teditor\t7500" });
            MainForm form = Ui.Start(false);
            Ui.TrayItem(form, "常時表示の切替");
            OverlayForm overlay = Ui.Get<OverlayForm>(form, "overlayForm");
            Assert.True(overlay.Visible && overlay.TopMost && !overlay.ShowInTaskbar);
            Assert.Equal(FormBorderStyle.None, overlay.FormBorderStyle);
            Color key = overlay.TransparencyKey;
            Assert.Equal(overlay.BackColor, key);
            Assert.False(key.R > key.G + 32 && key.B > key.G + 32, "purple key colour");
            Assert.Equal("今日 2時間5分", Ui.Get<string>(overlay, "todayText"));
            Assert.Equal("平均 0時間40分", Ui.Get<string>(overlay, "averageText"));
            Ui.TrayItem(form, "常時表示の切替");
            Assert.True(overlay.IsDisposed);
            Assert.Null(Ui.Get<OverlayForm>(form, "overlayForm"));
            Ui.Exit(form);
        }

        [Fact]
        public void OverlayDragAndSizeAreSavedAndRestored()
        {
            string path = Path.Combine(Ui.NewDataFolder(), "overlay-position.txt");
            MainForm form = Ui.Start(false);
            Ui.TrayItem(form, "常時表示の切替");
            OverlayForm overlay = Ui.Get<OverlayForm>(form, "overlayForm");
            Rectangle area = Screen.FromControl(overlay).WorkingArea;
            Assert.Equal(new Point(area.Left + 80, area.Top + 96), overlay.Location);

            Point grip = overlay.PointToScreen(new Point(20, 20));
            Ui.XDoTool(string.Format("mousemove {0} {1} mousedown 1 mousemove {2} {3} mouseup 1", grip.X, grip.Y, grip.X + 60, grip.Y + 40));
            Point moved = new Point(area.Left + 140, area.Top + 136);
            Assert.Equal(moved, overlay.Location);
            Assert.Equal(new[] { "v2", Screen.FromControl(overlay).DeviceName, "140", "136", "1.00" }, Ui.ReadFields(path));

            for (int i = 0; i < 20; i++)
            {
                Ui.TrayItem(form, "常時表示を大きく");
            }
            float largest = overlay.ScaleFactor;
            Assert.Equal(OverlayForm.ClampScale(100f), largest);
            Assert.Equal(OverlayForm.GetSizeForScale(largest), overlay.Size);
            for (int i = 0; i < 30; i++)
            {
                Ui.TrayItem(form, "常時表示を小さく");
            }
            Assert.Equal(OverlayForm.ClampScale(0f), overlay.ScaleFactor);
            Assert.True(OverlayForm.ClampScale(0f) < 1f && largest > 1f);
            Ui.TrayItem(form, "常時表示を大きく");
            string savedScale = Ui.ReadFields(path)[4];
            Assert.Equal(OverlayForm.ClampScale(0f) + 0.1f, float.Parse(savedScale), 2);
            Ui.Exit(form);

            MainForm next = Ui.Start(false);
            Ui.TrayItem(next, "常時表示の切替");
            overlay = Ui.Get<OverlayForm>(next, "overlayForm");
            Assert.Equal(moved, overlay.Location);
            Assert.Equal(float.Parse(savedScale), overlay.ScaleFactor, 2);
            Ui.TrayItem(next, "常時表示サイズを初期値へ戻す");
            Ui.TrayItem(next, "常時表示を初期位置へ戻す");
            Assert.Equal(new Point(area.Left + 80, area.Top + 96), overlay.Location);
            Assert.Equal(new[] { "80", "96", "1.00" }, Ui.ReadFields(path).Skip(2));
            Ui.Exit(next);

            File.WriteAllText(path, "300,200");
            MainForm old = Ui.Start(false);
            Ui.TrayItem(old, "常時表示の切替");
            Assert.Equal(new Point(300, 200), Ui.Get<OverlayForm>(old, "overlayForm").Location);
            Ui.Exit(old);
        }
    }
}
