using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace ScreenTimeMeterPc
{
    internal sealed class ForegroundTracker
    {
        [DllImport("user32.dll")]
        private static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        private static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint processId);

        public string LastActiveLabel { get; private set; }

        // The process of the foreground window, or null when there is none.
        public ActiveSample GetActiveSample()
        {
            IntPtr window = GetForegroundWindow();
            if (window == IntPtr.Zero)
            {
                return null;
            }

            uint processId;
            GetWindowThreadProcessId(window, out processId);
            if (processId == 0)
            {
                return null;
            }

            try
            {
                using (Process process = Process.GetProcessById((int)processId))
                {
                    string key = process.ProcessName;
                    string label = key;
                    try
                    {
                        string description = process.MainModule.FileVersionInfo.FileDescription;
                        if (!string.IsNullOrWhiteSpace(description))
                        {
                            label = description;
                        }
                    }
                    catch
                    {
                        // The module of another user's or an elevated process can't be read: keep the name.
                    }
                    LastActiveLabel = label;
                    return new ActiveSample(process.Id, key, label);
                }
            }
            catch (ArgumentException)
            {
                return null;
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }
    }
}
