/*
 * Runs the main window of a tray-resident screen-time meter. A one-second timer asks
 * ForegroundTracker for the foreground sample, drops samples that are null or come from this
 * process, and passes the rest to UsageStore. A fifteen-second timer redraws whichever view
 * currentView names. Each sidebar button rebuilds contentPanel from scratch and fills its grids
 * from store data, so the view fields always point at the most recently built controls. Closing
 * only hides the window unless exitRequested is set or Windows is shutting down; PrepareForExit
 * then stops the timers, closes the overlay, removes the tray icon and saves the store once. The
 * optional OverlayForm gets a fresh snapshot after each counted sample, and its position and scale
 * are kept in a tab-separated file relative to the working area of the monitor it sits on.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace ScreenTimeMeterPc
{
    /// <summary>
    /// Owns the store, the tracker, both timers, the tray icon and the overlay for the whole
    /// process lifetime, so hiding the window never stops recording.
    /// </summary>
    internal sealed class MainForm : Form
    {
        /// <summary>
        /// Shared palette used by the layout builders, the cards and the grid styling.
        /// </summary>
        private static readonly Color ColorBg = Color.White;
        private static readonly Color ColorPanelBlue = Color.FromArgb(243, 250, 252);
        private static readonly Color ColorHeadingBlue = Color.FromArgb(134, 196, 211);
        private static readonly Color ColorButtonBlue = Color.FromArgb(189, 228, 236);
        private static readonly Color ColorButtonOrange = Color.FromArgb(244, 184, 96);
        private static readonly Color ColorButtonGreen = Color.FromArgb(187, 222, 202);
        private static readonly Color ColorButtonPink = Color.FromArgb(239, 197, 211);
        private static readonly Color ColorButtonCream = Color.FromArgb(246, 232, 176);
        private static readonly Color ColorText = Color.FromArgb(63, 69, 72);
        private static readonly Color ColorMuted = Color.FromArgb(104, 114, 117);
        private static readonly Color ColorBorder = Color.FromArgb(223, 232, 235);
        private static readonly Color ColorAccentOrange = Color.FromArgb(244, 184, 96);

        /// <summary>
        /// Per-user Run key that Windows reads at logon; the value under StartupValueName holds the
        /// command line that is launched.
        /// </summary>
        private const string StartupRegistryPath = @"Software\Microsoft\Windows\CurrentVersion\Run";
        private const string StartupValueName = "ScreenTimeMeterPC";

        /// <summary>
        /// The single usage store. Every view, the overlay and the tray text read their numbers
        /// from it. It is saved when an exclusion changes and during PrepareForExit.
        /// </summary>
        private readonly UsageStore store;
        private readonly ForegroundTracker tracker;
        private readonly Timer captureTimer;
        private readonly Timer refreshTimer;
        private readonly ToolTip toolTip;
        private readonly NotifyIcon trayIcon;
        /// <summary>
        /// Set from the constructor argument. OnShown uses it to go straight to the tray and open
        /// the overlay instead of showing the window.
        /// </summary>
        private readonly bool startHidden;
        /// <summary>
        /// Gate checked by OnFormClosing: while false, a close request is cancelled and the window
        /// is only hidden.
        /// </summary>
        private bool exitRequested;
        /// <summary>
        /// Makes PrepareForExit run its cleanup once, because both SessionEnding and OnFormClosing
        /// can reach it during the same shutdown.
        /// </summary>
        private bool cleanupDone;
        /// <summary>
        /// Limits the "still running in the tray" balloon to the first explicit hide of this run.
        /// </summary>
        private bool trayTipShown;
        /// <summary>
        /// Kept so its checkmark can be resynced from the registry after each toggle.
        /// </summary>
        private ToolStripMenuItem startupTrayItem;

        /// <summary>
        /// Path of the overlay position file, built from the store's data directory.
        /// </summary>
        private readonly string overlayPositionPath;
        /// <summary>
        /// Host for the current page. Each Show* method clears it and adds a newly built layout.
        /// </summary>
        private Panel contentPanel;
        /// <summary>
        /// These label and grid fields are reassigned whenever their page is rebuilt. After a view
        /// switch they still point at controls that are no longer shown, so refreshes are routed
        /// through currentView rather than through these fields alone.
        /// </summary>
        private Label todayValueLabel;
        private Label todayHoursLabel;
        private Label averageLabel;
        private Label activeLabel;
        private Label statusLabel;
        private ProjectionPanel projectionPanel;
        private DataGridView detailGrid;
        private DataGridView historyGrid;
        private DataGridView projectionGrid;
        /// <summary>
        /// Null whenever no overlay is open; the FormClosed handler attached in ShowOverlay resets
        /// it.
        /// </summary>
        private OverlayForm overlayForm;
        /// <summary>
        /// Chooses which Refresh* method the refresh timer and ShowMainWindow call.
        /// </summary>
        private ViewMode currentView;

        public MainForm(bool startHidden)
        {
            this.startHidden = startHidden;
            store = new UsageStore();
            // The store must exist first because the overlay file lives in its data directory.
            overlayPositionPath = Path.Combine(store.DataDirectory, "overlay-position.txt");
            tracker = new ForegroundTracker();
            toolTip = new ToolTip();
            captureTimer = new Timer();
            refreshTimer = new Timer();
            trayIcon = new NotifyIcon();

            Text = "Screen Time Meter PC";
            MinimumSize = new Size(920, 680);
            Size = new Size(1040, 740);
            StartPosition = FormStartPosition.CenterScreen;
            BackColor = ColorBg;
            Font = new Font("Yu Gothic UI", 10.0f, FontStyle.Regular);
            // Icon is set before ConfigureTrayIcon because the tray icon and the overlay copy this
            // form's Icon.
            Icon = AssetLoader.LoadIcon();

            ConfigureTrayIcon();
            BuildLayout();
            // BuildLayout must come before this because ShowDashboard fills contentPanel, which
            // BuildLayout creates.
            ShowDashboard();

            // Each tick makes one AddSecond call for the sampled window. A late or skipped tick is
            // not made up, so recorded time follows the number of ticks rather than wall-clock
            // time.
            captureTimer.Interval = 1000;
            captureTimer.Tick += (sender, args) => CaptureActiveWindow();
            captureTimer.Start();

            // Every 15 s the current view is redrawn. The dashboard also refreshes on each counted
            // capture tick, so this timer mainly keeps the details, history and projection pages
            // current.
            refreshTimer.Interval = 15000;
            refreshTimer.Tick += (sender, args) => RefreshCurrentView();
            refreshTimer.Start();

            // SessionEnding is a static event. PrepareForExit removes the handler so the static
            // event does not keep a reference to this form after exit.
            Microsoft.Win32.SystemEvents.SessionEnding += OnSessionEnding;
        }

        /// <summary>
        /// Hiding is done here instead of in the constructor because the form is only visible once
        /// it has been shown. Passing false skips the balloon on an automatic tray start.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            if (startHidden)
            {
                HideToTray(false);
                ShowOverlay();
            }
        }

        /// <summary>
        /// Shutdown and Task Manager closes are treated as real exits so the app does not block
        /// them. Any other close reason, including the title-bar close button, is cancelled and
        /// turned into HideToTray unless ExitApplication has set exitRequested.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.WindowsShutDown || e.CloseReason == CloseReason.TaskManagerClosing)
            {
                exitRequested = true;
            }

            if (!exitRequested)
            {
                e.Cancel = true;
                HideToTray();
                return;
            }

            // Cleanup runs before the base call so the store is saved while the form is still
            // intact.
            PrepareForExit();
            base.OnFormClosing(e);
        }

        /// <summary>
        /// Sets the exit flag and saves as soon as the session is ending, which may be before the
        /// form receives its closing event. The later OnFormClosing call then passes through, and
        /// its PrepareForExit call returns at once.
        /// </summary>
        private void OnSessionEnding(object sender, Microsoft.Win32.SessionEndingEventArgs e)
        {
            exitRequested = true;
            PrepareForExit();
        }

        /// <summary>
        /// Stops the timers first so no sample is added after the save. It then closes the overlay,
        /// hides and disposes the tray icon so no stale icon stays in the notification area, saves
        /// the store and detaches the static event handler.
        /// </summary>
        private void PrepareForExit()
        {
            if (cleanupDone)
            {
                return;
            }

            cleanupDone = true;
            captureTimer.Stop();
            refreshTimer.Stop();

            if (overlayForm != null && !overlayForm.IsDisposed)
            {
                overlayForm.Close();
            }

            trayIcon.Visible = false;
            trayIcon.Dispose();
            store.Save();
            Microsoft.Win32.SystemEvents.SessionEnding -= OnSessionEnding;
        }

        /// <summary>
        /// Minimizing behaves like closing: the window leaves the taskbar and the app keeps
        /// recording in the tray.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (WindowState == FormWindowState.Minimized)
            {
                HideToTray();
            }
        }

        /// <summary>
        /// Builds the tray menu. Its items call the same handlers as the sidebar, plus the overlay
        /// position and scale commands, which move the scale in steps of 0.10.
        /// </summary>
        private void ConfigureTrayIcon()
        {
            var menu = new ContextMenuStrip();
            menu.Font = new Font("Yu Gothic UI", 9.5f, FontStyle.Regular);
            menu.Items.Add("画面を表示", null, (sender, args) => ShowMainWindow());
            menu.Items.Add("常時表示の切替", null, (sender, args) => ToggleOverlay());
            menu.Items.Add("常時表示を初期位置へ戻す", null, (sender, args) => ResetOverlayLocation());
            menu.Items.Add("常時表示を大きく", null, (sender, args) => ChangeOverlayScale(0.10f));
            menu.Items.Add("常時表示を小さく", null, (sender, args) => ChangeOverlayScale(-0.10f));
            menu.Items.Add("常時表示サイズを初期値へ戻す", null, (sender, args) => ResetOverlayScale());
            menu.Items.Add("操作説明", null, (sender, args) => ShowHelpDialog());
            startupTrayItem = new ToolStripMenuItem("PC起動時に自動起動", null, (sender, args) => ToggleStartup());
            // The checkmark is not flipped by the click itself. ToggleStartup rewrites the
            // registry and UpdateStartupMenuState then reads it back, so the check always reflects
            // the stored value.
            startupTrayItem.CheckOnClick = false;
            menu.Items.Add(startupTrayItem);
            menu.Items.Add(new ToolStripSeparator());
            menu.Items.Add("終了", null, (sender, args) => ExitApplication());

            trayIcon.Icon = Icon;
            trayIcon.Text = "Screen Time Meter PC";
            trayIcon.ContextMenuStrip = menu;
            trayIcon.Visible = true;
            // Double-clicking the tray icon is the main way to bring the hidden window back.
            trayIcon.DoubleClick += (sender, args) => ShowMainWindow();
            UpdateStartupMenuState();
        }

        private void HideToTray()
        {
            HideToTray(true);
        }

        /// <summary>
        /// Removes the window from the taskbar before hiding it. The balloon shows for 1800 ms and
        /// is shown at most once per run, and only when showTip is true.
        /// </summary>
        private void HideToTray(bool showTip)
        {
            ShowInTaskbar = false;
            Hide();
            if (showTip && !trayTipShown)
            {
                trayIcon.BalloonTipTitle = "Screen Time Meter PC";
                trayIcon.BalloonTipText = "記録を続けながらシステムトレイに常駐しています。";
                trayIcon.ShowBalloonTip(1800);
                trayTipShown = true;
            }
        }

        /// <summary>
        /// Restores from both the hidden and minimized states, then refreshes the view so pages
        /// other than the dashboard do not show data up to 15 s old.
        /// </summary>
        private void ShowMainWindow()
        {
            ShowInTaskbar = true;
            Show();
            WindowState = FormWindowState.Normal;
            Activate();
            RefreshCurrentView();
        }

        /// <summary>
        /// Sets the flag before Close so that OnFormClosing lets the close go through and runs
        /// PrepareForExit.
        /// </summary>
        private void ExitApplication()
        {
            exitRequested = true;
            Close();
        }

        /// <summary>
        /// The new state is the opposite of what the registry currently holds, not of the menu
        /// checkmark. If writing fails, the exception is shown in a warning box, and the menu state
        /// is left as it was because the throw skips UpdateStartupMenuState.
        /// </summary>
        private void ToggleStartup()
        {
            bool enabled = !IsStartupEnabled();
            try
            {
                SetStartupEnabled(enabled);
                MessageBox.Show(enabled
                    ? "PC起動時の自動起動をONにしました。\n次回からシステムトレイに常駐して記録を開始します。"
                    : "PC起動時の自動起動をOFFにしました。",
                    "自動起動", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show("自動起動設定を変更できませんでした。\n" + ex.Message,
                    "自動起動", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Any non-blank string under the value name counts as enabled, whatever path it contains.
        /// A missing key, a missing value or a non-string value all give false.
        /// </summary>
        private bool IsStartupEnabled()
        {
            using (var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(StartupRegistryPath, false))
            {
                string value = key == null ? null : key.GetValue(StartupValueName) as string;
                return !string.IsNullOrWhiteSpace(value);
            }
        }

        private void SetStartupEnabled(bool enabled)
        {
            // Opens the Run key for writing and creates it if it does not exist. A null key after
            // both attempts becomes an exception, which ToggleStartup reports to the user.
            using (var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(StartupRegistryPath, true)
                ?? Microsoft.Win32.Registry.CurrentUser.CreateSubKey(StartupRegistryPath))
            {
                if (key == null)
                {
                    throw new InvalidOperationException("Windowsの自動起動設定を開けませんでした。");
                }

                if (enabled)
                {
                    // The executable path is quoted so that paths with spaces survive. The --tray
                    // argument is passed on the command line that Windows runs at logon.
                    key.SetValue(StartupValueName, "\"" + Application.ExecutablePath + "\" --tray", Microsoft.Win32.RegistryValueKind.String);
                }
                else
                {
                    // The false argument means no exception is thrown when the value is already
                    // absent.
                    key.DeleteValue(StartupValueName, false);
                }
            }

            UpdateStartupMenuState();
        }

        private void UpdateStartupMenuState()
        {
            if (startupTrayItem != null)
            {
                startupTrayItem.Checked = IsStartupEnabled();
            }
        }

        /// <summary>
        /// Builds the fixed shell: a 112-pixel sidebar column and a content column that takes the
        /// rest. The sidebar stacks the logo, seven icon buttons, a stretching filler row and a
        /// 74-pixel footer label.
        /// </summary>
        private void BuildLayout()
        {
            Controls.Clear();
            var root = new TableLayoutPanel();
            root.Dock = DockStyle.Fill;
            root.BackColor = ColorBg;
            root.ColumnCount = 2;
            root.RowCount = 1;
            root.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 112));
            root.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            Controls.Add(root);

            var sidebar = new Panel();
            sidebar.Dock = DockStyle.Fill;
            sidebar.BackColor = Color.FromArgb(58, 63, 66);
            sidebar.Padding = new Padding(14, 16, 14, 14);
            root.Controls.Add(sidebar, 0, 0);

            var menu = new TableLayoutPanel();
            menu.Dock = DockStyle.Fill;
            menu.ColumnCount = 1;
            menu.RowCount = 10;
            // Rows 0 to 7 get 58 pixels each, one for the logo and seven for the buttons. Row 8
            // absorbs the spare height so the footer in row 9 stays at the bottom.
            for (int i = 0; i < 8; i++)
            {
                menu.RowStyles.Add(new RowStyle(SizeType.Absolute, 58));
            }
            menu.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
            menu.RowStyles.Add(new RowStyle(SizeType.Absolute, 74));
            sidebar.Controls.Add(menu);

            var logo = new LogoView();
            logo.Dock = DockStyle.Fill;
            menu.Controls.Add(logo, 0, 0);

            AddMenuButton(menu, 1, IconKind.Home, ColorButtonBlue, "メイン", ShowDashboard);
            AddMenuButton(menu, 2, IconKind.List, ColorButtonGreen, "今日の詳細", ShowDetails);
            AddMenuButton(menu, 3, IconKind.Clock, ColorButtonPink, "履歴", ShowHistory);
            AddMenuButton(menu, 4, IconKind.Chart, ColorButtonCream, "平均時間", ShowProjection);
            AddMenuButton(menu, 5, IconKind.Window, ColorButtonOrange, "常時表示", ToggleOverlay);
            AddMenuButton(menu, 6, IconKind.Help, Color.White, "操作説明", ShowHelpDialog);
            AddMenuButton(menu, 7, IconKind.Startup, ColorButtonBlue, "PC起動時の自動起動", ToggleStartup);

            var version = new Label();
            version.Dock = DockStyle.Fill;
            version.ForeColor = Color.White;
            version.BackColor = Color.Transparent;
            version.TextAlign = ContentAlignment.BottomCenter;
            version.Font = new Font(Font.FontFamily, 9.5f, FontStyle.Bold);
            version.Text = "Ver.\nVer.0.25";
            menu.Controls.Add(version, 0, 9);

            contentPanel = new Panel();
            contentPanel.Dock = DockStyle.Fill;
            contentPanel.BackColor = ColorBg;
            contentPanel.Padding = new Padding(24, 26, 24, 22);
            root.Controls.Add(contentPanel, 1, 0);
        }

        /// <summary>
        /// Creates an icon-only button whose tooltip carries the caption text; the button's click
        /// handler just calls the given action.
        /// </summary>
        private void AddMenuButton(TableLayoutPanel layout, int row, IconKind kind, Color color, string tip, Action action)
        {
            var button = new IconButton();
            button.Dock = DockStyle.Fill;
            button.Margin = new Padding(0, 4, 0, 4);
            button.Icon = kind;
            button.BaseColor = color;
            button.Click += (sender, args) => action();
            toolTip.SetToolTip(button, tip);
            layout.Controls.Add(button, 0, row);
        }

        /// <summary>
        /// Rebuilds the dashboard. The layout has a heading row, two proportional card rows split
        /// 52/48, and a 64-pixel status row; the columns are split 55/45. It ends with
        /// RefreshDashboard so the new labels are filled at once.
        /// </summary>
        private void ShowDashboard()
        {
            currentView = ViewMode.Dashboard;
            contentPanel.Controls.Clear();

            var layout = new TableLayoutPanel();
            layout.Dock = DockStyle.Fill;
            layout.BackColor = ColorBg;
            layout.ColumnCount = 2;
            layout.RowCount = 4;
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 55));
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 45));
            layout.RowStyles.Add(new RowStyle(SizeType.Absolute, 132)); // heading height
            layout.RowStyles.Add(new RowStyle(SizeType.Percent, 52));
            layout.RowStyles.Add(new RowStyle(SizeType.Percent, 48));
            layout.RowStyles.Add(new RowStyle(SizeType.Absolute, 64));
            contentPanel.Controls.Add(layout);

            // Header with heading and description
            var heading = new Panel();
            heading.Dock = DockStyle.Fill;
            heading.BackColor = ColorBg;
            layout.Controls.Add(heading, 0, 0);
            // The heading spans both columns so the title can use the full content width.
            layout.SetColumnSpan(heading, 2);

            var title = new Label();
            title.AutoSize = false;
            title.Dock = DockStyle.Top;
            title.Height = 58;
            title.Text = "Screen Time Meter";
            title.ForeColor = ColorHeadingBlue;
            title.Font = new Font(Font.FontFamily, 25f, FontStyle.Bold);
            title.TextAlign = ContentAlignment.MiddleLeft;
            heading.Controls.Add(title);

            var subtitle = new Label();
            subtitle.AutoSize = false;
            subtitle.Dock = DockStyle.Top;
            subtitle.Height = 42;
            subtitle.Text = "Windowsのアクティブ時間を1秒ごとに記録し、今日のスクリーン時間を常時確認できます。";
            subtitle.ForeColor = ColorMuted;
            subtitle.TextAlign = ContentAlignment.MiddleLeft;
            heading.Controls.Add(subtitle);

            // Left column: Today card
            var todayCard = Card();
            todayCard.Margin = new Padding(0, 0, 14, 14);
            layout.Controls.Add(todayCard, 0, 1);

            todayCard.Controls.Add(SmallTitle("今日"));
            todayValueLabel = new Label();
            todayValueLabel.Dock = DockStyle.Top;
            todayValueLabel.Height = 104;
            todayValueLabel.ForeColor = ColorText;
            todayValueLabel.Font = new Font(Font.FontFamily, 42f, FontStyle.Bold);
            todayValueLabel.TextAlign = ContentAlignment.MiddleCenter;
            todayCard.Controls.Add(todayValueLabel);

            // BodyLabel defaults to a height of 80, so each label here sets its own height to fit
            // its single line.
            todayHoursLabel = BodyLabel("", ColorHeadingBlue, true);
            todayHoursLabel.TextAlign = ContentAlignment.MiddleCenter;
            todayHoursLabel.Height = 34;
            todayCard.Controls.Add(todayHoursLabel);

            averageLabel = BodyLabel("", ColorMuted, false);
            averageLabel.TextAlign = ContentAlignment.MiddleCenter;
            averageLabel.Height = 36;
            todayCard.Controls.Add(averageLabel);

            activeLabel = BodyLabel("", ColorMuted, false);
            // The current-app label fills the space left in the card below the fixed-height
            // labels.
            activeLabel.Dock = DockStyle.Fill;
            activeLabel.TextAlign = ContentAlignment.TopCenter;
            todayCard.Controls.Add(activeLabel);

            // Right column: Projection card
            var projectionCard = Card();
            projectionCard.Margin = new Padding(0, 0, 0, 14);
            layout.Controls.Add(projectionCard, 1, 1);

            projectionCard.Controls.Add(SmallTitle("長期換算"));
            projectionPanel = new ProjectionPanel();
            projectionPanel.Dock = DockStyle.Fill;
            projectionCard.Controls.Add(projectionPanel);

            // Left column: info card
            var infoCard = Card(ColorPanelBlue);
            infoCard.Margin = new Padding(0, 0, 14, 14);
            layout.Controls.Add(infoCard, 0, 2);
            infoCard.Controls.Add(SmallTitle("PC版の計測方法"));
            var infoText = BodyLabel("前面にあるウィンドウのプロセスを記録します。自分自身の画面は自動で除外し、詳細画面でアプリごとの除外も切り替えられます。スマホ本体の履歴はPCから直接取得できないため、PC版はWindows利用時間の常時表示アプリとして動作します。", ColorText, false);
            infoText.Dock = DockStyle.Fill;
            infoCard.Controls.Add(infoText);

            // Right column: top apps card
            var listCard = Card();
            listCard.Margin = new Padding(0, 0, 0, 14);
            layout.Controls.Add(listCard, 1, 2);
            listCard.Controls.Add(SmallTitle("上位アプリ"));
            // The dashboard's top-apps list reuses the detailGrid field but gets no click handler,
            // so exclusions can only be changed on the details page.
            detailGrid = CreateGrid();
            detailGrid.Dock = DockStyle.Fill;
            listCard.Controls.Add(detailGrid);

            // Starts as a placeholder; RefreshDashboard replaces it with the data directory path.
            statusLabel = new Label();
            statusLabel.Dock = DockStyle.Fill;
            statusLabel.ForeColor = ColorMuted;
            statusLabel.TextAlign = ContentAlignment.MiddleLeft;
            statusLabel.Text = "記録中";
            layout.Controls.Add(statusLabel, 0, 3);
            layout.SetColumnSpan(statusLabel, 2);

            RefreshDashboard();
        }

        /// <summary>
        /// The details page is the only place where the exclusion checkbox column is editable and
        /// where the click handler is attached.
        /// </summary>
        private void ShowDetails()
        {
            currentView = ViewMode.Details;
            contentPanel.Controls.Clear();
            TableLayoutPanel layout = PageShell("今日の詳細", "アプリごとの前面表示時間です。除外を切り替えると、今日の合計と平均から外れます。");
            detailGrid = CreateGrid();
            detailGrid.Dock = DockStyle.Fill;
            // CellContentClick fires on the checkbox itself, which lets the handler act on one
            // click without waiting for the edit to be committed.
            detailGrid.CellContentClick += DetailGridCellContentClick;
            layout.Controls.Add(detailGrid, 0, 1);
            RefreshDetails();
        }

        private void ShowHistory()
        {
            currentView = ViewMode.History;
            contentPanel.Controls.Clear();
            // The history page shows one row per stored day, newest first.
            TableLayoutPanel layout = PageShell("履歴", "直近365日分の日別スクリーン時間を保存します。");
            historyGrid = CreateGrid();
            historyGrid.Dock = DockStyle.Fill;
            layout.Controls.Add(historyGrid, 0, 1);
            RefreshHistory();
        }

        private void ShowProjection()
        {
            currentView = ViewMode.Projection;
            contentPanel.Controls.Clear();
            TableLayoutPanel layout = PageShell("平均時間", "現在の1日平均を使い、長期でどれくらいの時間になるかを換算します。");
            projectionGrid = CreateGrid();
            projectionGrid.Dock = DockStyle.Fill;
            layout.Controls.Add(projectionGrid, 0, 1);
            RefreshProjection();
        }

        /// <summary>
        /// Adds a two-row page (a 128-pixel heading and a body that fills the rest) to contentPanel
        /// and returns it. Callers place their grid in row 1 and must clear contentPanel before
        /// calling.
        /// </summary>
        private TableLayoutPanel PageShell(string titleText, string subtitleText)
        {
            var layout = new TableLayoutPanel();
            layout.Dock = DockStyle.Fill;
            layout.BackColor = ColorBg;
            layout.ColumnCount = 1;
            layout.RowCount = 2;
            layout.RowStyles.Add(new RowStyle(SizeType.Absolute, 128));
            layout.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
            contentPanel.Controls.Add(layout);

            var heading = new Panel();
            heading.Dock = DockStyle.Fill;
            heading.BackColor = ColorBg;
            layout.Controls.Add(heading, 0, 0);

            var title = new Label();
            title.Dock = DockStyle.Top;
            title.Height = 58;
            title.Text = titleText;
            title.ForeColor = ColorHeadingBlue;
            title.Font = new Font(Font.FontFamily, 25f, FontStyle.Bold);
            heading.Controls.Add(title);

            var subtitle = new Label();
            subtitle.Dock = DockStyle.Top;
            subtitle.Height = 42;
            subtitle.Text = subtitleText;
            subtitle.ForeColor = ColorMuted;
            subtitle.TextAlign = ContentAlignment.MiddleLeft;
            heading.Controls.Add(subtitle);

            return layout;
        }

        private Panel Card()
        {
            return Card(Color.White);
        }

        /// <summary>
        /// Cards are rounded panels with uniform inner padding; the white overload is used for
        /// every card except the information card.
        /// </summary>
        private Panel Card(Color backColor)
        {
            return new RoundedPanel { Dock = DockStyle.Fill, BackColor = backColor, Padding = new Padding(18, 16, 18, 16) };
        }

        private Label SmallTitle(string text)
        {
            return new Label
            {
                Dock = DockStyle.Top,
                Height = 32,
                Text = text,
                ForeColor = ColorHeadingBlue,
                Font = new Font(Font.FontFamily, 16f, FontStyle.Bold),
                TextAlign = ContentAlignment.MiddleLeft
            };
        }

        /// <summary>
        /// Returns a fixed-height label of 80 pixels with wrapping text; callers override the
        /// height or docking when their text needs different space.
        /// </summary>
        private Label BodyLabel(string text, Color color, bool bold)
        {
            return new Label
            {
                Dock = DockStyle.Top,
                Text = text,
                ForeColor = color,
                Font = new Font(Font.FontFamily, 10.5f, bold ? FontStyle.Bold : FontStyle.Regular),
                AutoEllipsis = false,
                AutoSize = false,
                Height = 80
            };
        }

        /// <summary>
        /// Every grid starts read-only with fill-sized columns and full-row selection.
        /// FillDetailGrid switches ReadOnly off only when it adds the exclusion column.
        /// </summary>
        private DataGridView CreateGrid()
        {
            return new DataGridView
            {
                BackgroundColor = Color.White,
                BorderStyle = BorderStyle.None,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                AllowUserToResizeRows = false,
                RowHeadersVisible = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                MultiSelect = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
                ColumnHeadersHeight = 36,
                RowTemplate = { Height = 34 },
                EnableHeadersVisualStyles = false,
                ColumnHeadersDefaultCellStyle =
                {
                    BackColor = ColorPanelBlue,
                    ForeColor = ColorText,
                    Font = new Font(Font.FontFamily, 10f, FontStyle.Bold)
                },
                DefaultCellStyle =
                {
                    ForeColor = ColorText,
                    SelectionBackColor = Color.FromArgb(229, 244, 247),
                    SelectionForeColor = ColorText
                },
                GridColor = ColorBorder,
                ReadOnly = true
            };
        }

        /// <summary>
        /// Ignores header clicks (row index −1) and clicks outside the Excluded column. The store
        /// key comes from the row Tag set by FillDetailGrid, not from the visible label.
        /// </summary>
        private void DetailGridCellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || detailGrid == null || detailGrid.Columns[e.ColumnIndex].Name != "Excluded")
            {
                return;
            }

            var row = detailGrid.Rows[e.RowIndex];
            string key = row.Tag as string;
            if (string.IsNullOrEmpty(key))
            {
                return;
            }

            // The store, not the checkbox cell, is the source of truth. The flag is flipped there,
            // saved at once, and the grid is rebuilt, so the checkbox shown after the click is
            // read back from the store.
            bool current = store.IsExcluded(key);
            store.SetExcluded(key, !current);
            store.Save();
            RefreshDetails();
            // Exclusions change today's total, so the overlay and tray tooltip are updated as
            // well.
            if (overlayForm != null && !overlayForm.IsDisposed)
            {
                overlayForm.UpdateSnapshot(store.GetSnapshot());
            }
            UpdateTrayText();
        }

        /// <summary>
        /// Runs once per capture tick. A null sample records nothing, and samples from this process
        /// are dropped so that time spent looking at the meter itself is not counted.
        /// </summary>
        private void CaptureActiveWindow()
        {
            ActiveSample sample = tracker.GetActiveSample();
            if (sample == null)
            {
                return;
            }

            if (sample.ProcessId == Process.GetCurrentProcess().Id)
            {
                return;
            }

            store.AddSecond(sample);
            // Only the dashboard is refreshed every second, even while the window is hidden; the
            // other pages wait for the 15-second timer.
            if (currentView == ViewMode.Dashboard)
            {
                RefreshDashboard();
            }
            if (overlayForm != null && !overlayForm.IsDisposed)
            {
                overlayForm.UpdateSnapshot(store.GetSnapshot());
            }
        }

        /// <summary>
        /// Dispatches on currentView so only the page currently on screen is refilled.
        /// </summary>
        private void RefreshCurrentView()
        {
            if (currentView == ViewMode.Dashboard)
            {
                RefreshDashboard();
            }
            else if (currentView == ViewMode.Details)
            {
                RefreshDetails();
            }
            else if (currentView == ViewMode.History)
            {
                RefreshHistory();
            }
            else if (currentView == ViewMode.Projection)
            {
                RefreshProjection();
            }
        }

        /// <summary>
        /// Fills the dashboard from one snapshot. For example, TodayMinutes = 95 shows "95分" and
        /// 95/60 = 1.583, rounded to "1.6時間". The top-apps grid is limited to 6 rows and has no
        /// checkbox column.
        /// </summary>
        private void RefreshDashboard()
        {
            UsageSnapshot snapshot = store.GetSnapshot();
            todayValueLabel.Text = string.Format("{0}分", snapshot.TodayMinutes);
            todayHoursLabel.Text = string.Format("{0:0.0}時間", snapshot.TodayMinutes / 60.0);
            averageLabel.Text = string.Format("記録開始後の平均: {0:0.0}分/日", snapshot.AverageMinutesPerDay);
            activeLabel.Text = "現在: " + tracker.LastActiveLabel;
            projectionPanel.SetSnapshot(snapshot);
            FillDetailGrid(detailGrid, 6, false);
            if (statusLabel != null)
            {
                statusLabel.Text = "保存先: " + store.DataDirectory;
            }
            UpdateTrayText(snapshot);
        }

        private void RefreshDetails()
        {
            FillDetailGrid(detailGrid, 0, true);
        }

        /// <summary>
        /// Columns are rebuilt on every call, so the grid can be refilled repeatedly without
        /// duplicating headers. Rows are sorted descending by DateKey, and each day's minutes go
        /// through FormatLongMinutes.
        /// </summary>
        private void RefreshHistory()
        {
            historyGrid.Columns.Clear();
            historyGrid.Rows.Clear();
            historyGrid.Columns.Add("Date", "日付");
            historyGrid.Columns.Add("Minutes", "時間");
            foreach (var item in store.GetHistory().OrderByDescending(x => x.DateKey))
            {
                historyGrid.Rows.Add(item.DateKey, FormatLongMinutes(item.Minutes));
            }
        }

        /// <summary>
        /// Each default projection is derived from the current daily average. Its minutes are
        /// rounded to a whole number before formatting; for example, 8400.6 becomes 8401, which is
        /// 140.0 hours, or 5.83 days, shown as "5.8日". The source column repeats the average used.
        /// </summary>
        private void RefreshProjection()
        {
            projectionGrid.Columns.Clear();
            projectionGrid.Rows.Clear();
            projectionGrid.Columns.Add("Range", "期間");
            projectionGrid.Columns.Add("Minutes", "換算時間");
            projectionGrid.Columns.Add("Source", "基準");
            UsageSnapshot snapshot = store.GetSnapshot();
            foreach (ProjectionItem item in ProjectionItem.Defaults(snapshot.AverageMinutesPerDay))
            {
                projectionGrid.Rows.Add(item.Label, FormatLongMinutes((int)Math.Round(item.Minutes)), string.Format("{0:0.0}分/日", snapshot.AverageMinutesPerDay));
            }
        }

        /// <summary>
        /// Clears and rebuilds the columns and rows of the given grid from today's per-app usage.
        /// maxRows of 0 means no limit, and editableExclude adds the checkbox column and makes the
        /// grid writable.
        /// </summary>
        private void FillDetailGrid(DataGridView grid, int maxRows, bool editableExclude)
        {
            if (grid == null)
            {
                return;
            }

            // Clearing the current cell first ends any cell edit before the columns holding it are
            // removed.
            grid.CurrentCell = null;
            grid.Columns.Clear();
            grid.Rows.Clear();
            grid.Columns.Add("App", "アプリ");
            grid.Columns.Add("Time", "時間");
            grid.Columns.Add("Share", "割合");
            if (editableExclude)
            {
                var columnExcluded = new DataGridViewCheckBoxColumn();
                columnExcluded.Name = "Excluded";
                columnExcluded.HeaderText = "除外";
                columnExcluded.FillWeight = 34;
                columnExcluded.ReadOnly = false;
                grid.Columns.Add(columnExcluded);
                grid.ReadOnly = false;
            }
            else
            {
                grid.ReadOnly = true;
            }

            grid.Columns[0].FillWeight = 140;
            grid.Columns[1].FillWeight = 48;
            grid.Columns[2].FillWeight = 42;

            List<AppUsage> usages = store.GetTodayAppUsages();
            // The included total is summed over all apps before the row limit is applied. On the
            // dashboard, the shares of the top 6 rows are therefore shares of the whole day and
            // may add up to less than 100%.
            int included = usages.Where(x => !store.IsExcluded(x.Key)).Sum(x => x.Seconds);
            if (maxRows > 0)
            {
                usages = usages.Take(maxRows).ToList();
            }

            foreach (var usage in usages)
            {
                // Math.Round rounds halves to even by default: 90 s is 1.5 minutes and becomes 2,
                // while 150 s is 2.5 minutes and also becomes 2. Anything under 30 s shows as
                // "0分".
                int minutes = (int)Math.Round(usage.Seconds / 60.0);
                // An excluded app, or a day with no included time, shows "-". Otherwise, for
                // example, 900 s out of 3600 s included gives "25%".
                string share = included <= 0 || store.IsExcluded(usage.Key) ? "-" : string.Format("{0:0}%", usage.Seconds * 100.0 / included);
                int rowIndex;
                if (editableExclude)
                {
                    rowIndex = grid.Rows.Add(usage.Label, FormatLongMinutes(minutes), share, store.IsExcluded(usage.Key));
                }
                else
                {
                    rowIndex = grid.Rows.Add(usage.Label, FormatLongMinutes(minutes), share);
                }
                // The row keeps the store key so the click handler can find the app even when
                // several apps share a label.
                grid.Rows[rowIndex].Tag = usage.Key;
                if (store.IsExcluded(usage.Key))
                {
                    grid.Rows[rowIndex].DefaultCellStyle.ForeColor = ColorMuted;
                }
            }
        }

        /// <summary>
        /// Chooses the largest unit whose value stays below its threshold. For example, 45 gives
        /// "45分", 90 gives "1.5時間", 1500 minutes (25 hours, or 1.04 days) gives "1.0日", and 525600
        /// minutes (365 days) gives "1.0年". Negative input falls into the first branch.
        /// </summary>
        internal static string FormatLongMinutes(int minutes)
        {
            if (minutes < 60)
            {
                return minutes + "分";
            }
            double hours = minutes / 60.0;
            if (hours < 24)
            {
                return string.Format("{0:0.0}時間", hours);
            }
            double days = hours / 24.0;
            if (days < 365)
            {
                return string.Format("{0:0.0}日", days);
            }
            return string.Format("{0:0.0}年", days / 365.0);
        }

        /// <summary>
        /// Closing the overlay also clears overlayForm through its FormClosed handler, so the next
        /// call creates a new one.
        /// </summary>
        private void ToggleOverlay()
        {
            if (overlayForm != null && !overlayForm.IsDisposed)
            {
                overlayForm.Close();
                return;
            }
            ShowOverlay();
        }

        /// <summary>
        /// An open overlay is just refreshed and brought forward. Otherwise a new one is created at
        /// the saved position and scale. Each position commit writes the file, and closing clears
        /// the field.
        /// </summary>
        private void ShowOverlay()
        {
            if (overlayForm != null && !overlayForm.IsDisposed)
            {
                overlayForm.UpdateSnapshot(store.GetSnapshot());
                overlayForm.Show();
                overlayForm.Activate();
                return;
            }

            OverlayState savedState = LoadOverlayState();
            var form = new OverlayForm(savedState.Location, savedState.Scale);
            overlayForm = form;
            form.Icon = Icon;
            // The lambda uses the captured form rather than the field, so a late event from a
            // closed overlay cannot save another instance's position; the IsDisposed check skips
            // saving after disposal.
            form.PositionCommitted += (sender, args) =>
            {
                if (!form.IsDisposed)
                {
                    SaveOverlayState(form.Location, form.ScaleFactor);
                }
            };
            form.FormClosed += (sender, args) => overlayForm = null;
            form.UpdateSnapshot(store.GetSnapshot());
            // The main window becomes the overlay's owner only while it is visible; after a tray
            // start the overlay is shown without an owner.
            if (Visible)
            {
                form.Show(this);
            }
            else
            {
                form.Show();
            }
        }

        /// <summary>
        /// Reads the position file in one of three layouts: a tab-separated v2 record (marker,
        /// monitor device name, x and y relative to that monitor's working area, scale), a comma
        /// pair x,y in absolute coordinates, or a comma triple x,y,scale. A missing file, an
        /// unrecognized layout or any exception falls back to the default location.
        /// </summary>
        private OverlayState LoadOverlayState()
        {
            float scale = 1.0f;
            try
            {
                if (File.Exists(overlayPositionPath))
                {
                    string text = File.ReadAllText(overlayPositionPath, Encoding.UTF8).Trim();
                    string[] parts = text.Split('\t');
                    int x;
                    int y;
                    if (parts.Length >= 5 && parts[0] == "v2" && int.TryParse(parts[2], out x) && int.TryParse(parts[3], out y) && float.TryParse(parts[4], out scale))
                    {
                        scale = OverlayForm.ClampScale(scale);
                        Screen screen = FindScreen(parts[1]);
                        // When the saved monitor is no longer attached, the offsets are applied to
                        // the primary screen's working area, or to the virtual screen if there is
                        // no primary screen. For example, an area left of 1920 with x = 80 gives
                        // an absolute X of 2000.
                        Rectangle area = screen != null ? screen.WorkingArea : (Screen.PrimaryScreen == null ? SystemInformation.VirtualScreen : Screen.PrimaryScreen.WorkingArea);
                        Point location = new Point(area.Left + x, area.Top + y);
                        return new OverlayState(ClampOverlayLocation(location, scale), scale);
                    }

                    // For the legacy comma formats the scale is not clamped in the two-value case
                    // because it is still 1.0 there.
                    string[] oldParts = text.Split(',');
                    int oldX;
                    int oldY;
                    if (oldParts.Length == 2 && int.TryParse(oldParts[0], out oldX) && int.TryParse(oldParts[1], out oldY))
                    {
                        return new OverlayState(ClampOverlayLocation(new Point(oldX, oldY), scale), scale);
                    }

                    if (oldParts.Length >= 3 && int.TryParse(oldParts[0], out oldX) && int.TryParse(oldParts[1], out oldY) && float.TryParse(oldParts[2], out scale))
                    {
                        scale = OverlayForm.ClampScale(scale);
                        return new OverlayState(ClampOverlayLocation(new Point(oldX, oldY), scale), scale);
                    }
                }
            }
            catch
            {
            }

            // Every path that does not return a parsed record ends here with the default location.
            return new OverlayState(GetDefaultOverlayLocation(), scale);
        }

        /// <summary>
        /// A location of exactly (0,0) is treated as unset and never written. Write failures are
        /// swallowed, so the previous file stays in place.
        /// </summary>
        private void SaveOverlayState(Point location, float scale)
        {
            if (location == Point.Empty)
            {
                return;
            }
            try
            {
                Size size = OverlayForm.GetSizeForScale(scale);
                // The monitor is chosen from the whole overlay rectangle at the given scale, so an
                // overlay straddling two monitors is stored against the one holding more of it.
                Screen screen = Screen.FromRectangle(new Rectangle(location, size));
                Rectangle area = screen.WorkingArea;
                int x = location.X - area.Left;
                int y = location.Y - area.Top;
                // Stores offsets relative to that monitor's working area so the overlay keeps its
                // place on the monitor even if the desktop layout moves. The scale is clamped and
                // written with two decimals.
                string text = string.Join("\t", new string[] {
                    "v2",
                    screen.DeviceName,
                    x.ToString(),
                    y.ToString(),
                    OverlayForm.ClampScale(scale).ToString("0.00")
                });
                File.WriteAllText(overlayPositionPath, text, Encoding.UTF8);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Matches device names case-insensitively and returns null when no attached monitor has
        /// the saved name.
        /// </summary>
        private static Screen FindScreen(string deviceName)
        {
            foreach (Screen screen in Screen.AllScreens)
            {
                if (string.Equals(screen.DeviceName, deviceName, StringComparison.OrdinalIgnoreCase))
                {
                    return screen;
                }
            }
            return null;
        }

        /// <summary>
        /// Keeps the location when enough of the overlay is visible on any monitor. Otherwise it
        /// clamps the location into the primary working area. For example, with a 0,0,1920,1040
        /// area and a 300×120 overlay, (5000, −50) becomes (1620, 0). The Math.Max calls pin an
        /// overlay larger than the area to the area's left or top edge.
        /// </summary>
        private static Point ClampOverlayLocation(Point location, float scale)
        {
            if (IsOverlayLocationUsable(location, scale))
            {
                return location;
            }

            Rectangle area = Screen.PrimaryScreen == null ? SystemInformation.VirtualScreen : Screen.PrimaryScreen.WorkingArea;
            Size size = OverlayForm.GetSizeForScale(scale);
            int maxX = Math.Max(area.Left, area.Right - size.Width);
            int maxY = Math.Max(area.Top, area.Bottom - size.Height);
            int x = Math.Min(Math.Max(location.X, area.Left), maxX);
            int y = Math.Min(Math.Max(location.Y, area.Top), maxY);
            return new Point(x, y);
        }

        /// <summary>
        /// A location counts as usable when at least 80×40 pixels of the overlay lie inside one
        /// monitor's working area, which leaves enough showing to grab and drag.
        /// </summary>
        private static bool IsOverlayLocationUsable(Point location, float scale)
        {
            Rectangle overlayBounds = new Rectangle(location, OverlayForm.GetSizeForScale(scale));
            foreach (Screen screen in Screen.AllScreens)
            {
                Rectangle intersection = Rectangle.Intersect(overlayBounds, screen.WorkingArea);
                if (intersection.Width >= 80 && intersection.Height >= 40)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The default location is 80 pixels right of and 96 pixels below the top-left corner of
        /// the primary working area.
        /// </summary>
        private static Point GetDefaultOverlayLocation()
        {
            Rectangle area = Screen.PrimaryScreen == null ? SystemInformation.VirtualScreen : Screen.PrimaryScreen.WorkingArea;
            return new Point(area.Left + 80, area.Top + 96);
        }

        /// <summary>
        /// With no overlay open, only the saved scale is kept: the default location is saved and
        /// ShowOverlay then loads it from the file. With an overlay open, it is moved directly and
        /// the new location is saved.
        /// </summary>
        private void ResetOverlayLocation()
        {
            Point location = GetDefaultOverlayLocation();
            if (overlayForm == null || overlayForm.IsDisposed)
            {
                SaveOverlayState(location, LoadOverlayState().Scale);
                ShowOverlay();
                return;
            }

            overlayForm.Location = location;
            SaveOverlayState(overlayForm.Location, overlayForm.ScaleFactor);
            overlayForm.Activate();
        }

        /// <summary>
        /// With no overlay open, the change is applied to the saved state: the new scale is
        /// clamped, the location is re-clamped for the new size, and the result is saved before
        /// ShowOverlay reads it back. With an overlay open, the value saved is ScaleFactor as read
        /// back after SetScale, not the requested sum.
        /// </summary>
        private void ChangeOverlayScale(float delta)
        {
            if (overlayForm == null || overlayForm.IsDisposed)
            {
                OverlayState state = LoadOverlayState();
                float scale = OverlayForm.ClampScale(state.Scale + delta);
                SaveOverlayState(ClampOverlayLocation(state.Location, scale), scale);
                ShowOverlay();
                return;
            }

            overlayForm.SetScale(overlayForm.ScaleFactor + delta);
            SaveOverlayState(overlayForm.Location, overlayForm.ScaleFactor);
            overlayForm.Activate();
        }

        /// <summary>
        /// Works like ChangeOverlayScale, but sets the scale to exactly 1.0 in both branches.
        /// </summary>
        private void ResetOverlayScale()
        {
            if (overlayForm == null || overlayForm.IsDisposed)
            {
                OverlayState state = LoadOverlayState();
                SaveOverlayState(ClampOverlayLocation(state.Location, 1.0f), 1.0f);
                ShowOverlay();
                return;
            }

            overlayForm.SetScale(1.0f);
            SaveOverlayState(overlayForm.Location, overlayForm.ScaleFactor);
            overlayForm.Activate();
        }

        private void UpdateTrayText()
        {
            UpdateTrayText(store.GetSnapshot());
        }

        /// <summary>
        /// The tooltip shows today's total in hours and minutes. It is cut to 63 characters because
        /// NotifyIcon.Text in Windows Forms rejects longer strings.
        /// </summary>
        private void UpdateTrayText(UsageSnapshot snapshot)
        {
            string text = string.Format("Screen Time Meter PC - 今日 {0}", TimeText.FormatHoursMinutes(snapshot.TodayMinutes));
            if (text.Length > 63)
            {
                text = text.Substring(0, 63);
            }
            trayIcon.Text = text;
        }

        /// <summary>
        /// Shows a fixed help text describing each page, the overlay, the tray behavior and
        /// auto-start.
        /// </summary>
        private void ShowHelpDialog()
        {
            MessageBox.Show(
                "操作説明\n\n" +
                "・メイン: 今日の合計、平均、上位アプリ、長期換算を確認します。\n" +
                "・今日の詳細: アプリごとの時間と割合を確認し、除外を切り替えます。\n" +
                "・履歴: 直近365日分の日別記録を確認します。\n" +
                "・平均時間: 1週間、1か月、1年、10年、50年、100年の換算時間を表示します。\n" +
                "・常時表示: 背景透明、白文字、黒枠の小窓を最前面に表示します。今日と平均は「0時間0分」の時分形式で表示します。ドラッグで移動でき、位置は表示中モニタ内の相対位置として保存します。サイズも次回起動時に復元します。初期位置、拡大、縮小、初期サイズはトレイメニューから操作できます。\n" +
                "・メニュー: ホバー時も標準ボタン背景を使わず、白く残らないアイコンボタンとして描画します。\n\n" +
                "・画面レイアウト: 見出しやカード内の文字がDPI差やウィンドウ幅で見切れないよう、余白と高さを広めに調整しています。\n\n" +
                "・自動起動: PC起動時にシステムトレイへ自動常駐し、常時表示ウィンドウも自動で表示します。設定は左メニューまたはトレイメニューから切り替えます。\n\n" +
                "・システムトレイ: ×ボタンや最小化で画面を隠しても記録を続けます。トレイアイコンのダブルクリックで画面を戻し、右クリックメニューの終了で完全終了します。Windowsの再起動やシャットダウン時は妨げず、記録を保存して終了します。\n\n" +
                "PC版について\n" +
                "Windowsの前面ウィンドウを1秒ごとに記録します。スマホ本体の利用時間をPCから直接取得する機能ではありません。\n\n" +
                "紫表示対策\n" +
                "常時表示の透明下地に紫色を使わないようにし、表示環境によって紫の縁や帯が出ないようにしています。\n\n" +
                "アプリアイコン\n" +
                "小さい表示でも分かるように、exeに埋め込まれたアイコンをフォームとトレイに直接使います。16pxから48pxは濃いバッジ、白い時計針、オレンジの使用量リングを強調した専用アイコンで表示します。\n\n" +
                "現在のバージョン: Ver.0.25",
                "操作説明",
                MessageBoxButtons.OK,
                MessageBoxIcon.Information);
        }
    }
}
