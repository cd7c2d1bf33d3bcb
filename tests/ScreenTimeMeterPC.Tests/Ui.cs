/*
 * Test helpers that give each test a fresh temporary data folder through XDG_DATA_HOME, start a
 * MainForm, drive it and then shut it down. The form is driven in two ways: by reflection on its
 * private members, and by real pointer input sent with xdotool. After every step the helpers pump
 * the message loop on the test thread, so queued events and timers run before the test checks
 * anything. Tests run one at a time, which matters because each test replaces the process-wide
 * XDG_DATA_HOME.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace ScreenTimeMeterPc.Tests
{
    // Drives the real MainForm under Xvfb, with its data in a temporary folder.
    internal static class Ui
    {
        /// <summary>
        /// Only non-public instance members match these flags, so Get and Call reach private fields
        /// and methods but not public or static ones.
        /// </summary>
        private const BindingFlags Members = BindingFlags.NonPublic | BindingFlags.Instance;

        // A new empty data folder (Mono reads XDG_DATA_HOME on each call); returns ScreenTimeMeterPC inside it.
        public static string NewDataFolder()
        {
            string home = Path.Combine(Path.GetTempPath(), "stm-test-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", home);
            string folder = Path.Combine(home, "ScreenTimeMeterPC");
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static string Day(int daysAgo)
        {
            // Day(0) is today and Day(1) is yesterday, formatted with the invariant culture so the
            // text does not follow the machine's locale.
            return DateTime.Today.AddDays(-daysAgo).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        public static MainForm Start(bool startHidden)
        {
            var form = new MainForm(startHidden);
            form.Show();
            // Gives the window time to map and its load handlers time to run before the test
            // inspects it.
            Pump(300);
            return form;
        }

        public static void Exit(MainForm form)
        {
            Call(form, "ExitApplication");
            Pump(100);
            form.Dispose();
        }

        public static T Get<T>(object target, string field)
        {
            // An unknown field name makes GetField return null, so the call fails with a
            // NullReferenceException.
            return (T)target.GetType().GetField(field, Members).GetValue(target);
        }

        public static object Call(object target, string method, params object[] args)
        {
            // Takes the first method whose name and parameter count match, so overloads with the
            // same count are not told apart; exceptions thrown by the method arrive wrapped in
            // TargetInvocationException.
            return target.GetType().GetMethods(Members).First(x => x.Name == method && x.GetParameters().Length == args.Length).Invoke(target, args);
        }

        public static void TrayItem(MainForm form, string text)
        {
            // Matches the menu item by its exact text; First throws if no item has that text.
            Get<NotifyIcon>(form, "trayIcon").ContextMenuStrip.Items.Cast<ToolStripItem>().First(x => x.Text == text).PerformClick();
            Pump(100);
        }

        public static void Pump(int milliseconds)
        {
            var watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < milliseconds)
            {
                // DoEvents handles pending messages and the sleep avoids spinning, so the loop can
                // run past the limit by about one iteration.
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        // Real X input through xdotool, as a user gives it.
        public static void XDoTool(string arguments)
        {
            Run("xdotool", arguments);
            Pump(600); // longer than a double click, as a user waits
        }

        // What the X server shows: under Mono, Visible alone can say false for a mapped window.
        public static bool IsOnScreen(Form form)
        {
            return Run("xwininfo", "-id " + form.Handle).Contains("IsViewable");
        }

        private static string Run(string file, string arguments)
        {
            using (Process process = Process.Start(new ProcessStartInfo(file, arguments) { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                // Reading all output before waiting keeps a full pipe from stalling the child
                // process.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        public static void Click(Control control)
        {
            Click(control, control.ClientRectangle);
        }

        public static void Click(Control control, Rectangle area)
        {
            // Converts the centre of the area from client to screen coordinates; an area of
            // 0,0,100,20 gives client point (50,10).
            Point point = control.PointToScreen(new Point(area.Left + area.Width / 2, area.Top + area.Height / 2));
            XDoTool(string.Format("mousemove {0} {1} click 1", point.X, point.Y));
        }

        // Clicks a control whose action shows a modal box, and closes the box; tells whether it was shown.
        public static bool ClickThroughDialog(Control control, string caption)
        {
            bool shown = false;
            // A Windows Forms timer ticks on this thread, also inside the modal box's own message
            // loop, so it can find the box and close it.
            var closer = new System.Windows.Forms.Timer { Interval = 200 };
            closer.Tick += (sender, args) =>
            {
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.Text == caption);
                if (box != null)
                {
                    shown = true;
                    box.Close();
                }
            };
            closer.Start();
            Click(control);
            Pump(500);
            closer.Dispose();
            return shown;
        }

        public static string[] ReadFields(string path)
        {
            // Trim removes the trailing newline before the text is split into tab-separated
            // fields.
            return File.ReadAllText(path, Encoding.UTF8).Trim().Split('\t');
        }
    }
}
