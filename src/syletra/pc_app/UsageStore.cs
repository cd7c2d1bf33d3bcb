using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace ScreenTimeMeterPc
{
    internal sealed class UsageStore
    {
        private const int KeptDays = 365;
        private const string DateFormat = "yyyy-MM-dd";

        // Date key -> app key -> seconds.
        private readonly Dictionary<string, Dictionary<string, int>> days = new Dictionary<string, Dictionary<string, int>>();
        private readonly Dictionary<string, string> labels = new Dictionary<string, string>();
        private readonly HashSet<string> excluded = new HashSet<string>();
        private readonly string usagePath;

        public UsageStore()
        {
            DataDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ScreenTimeMeterPC");
            Directory.CreateDirectory(DataDirectory);
            usagePath = Path.Combine(DataDirectory, "usage.txt");
            Load();
        }

        public string DataDirectory { get; private set; }

        private static string TodayKey
        {
            get { return DateTime.Today.ToString(DateFormat, CultureInfo.InvariantCulture); }
        }

        public void AddSecond(ActiveSample sample)
        {
            Dictionary<string, int> today;
            if (!days.TryGetValue(TodayKey, out today))
            {
                today = new Dictionary<string, int>();
                days[TodayKey] = today;
                RemoveOldDays();
            }

            int seconds;
            today.TryGetValue(sample.Key, out seconds);
            today[sample.Key] = seconds + 1;
            labels[sample.Key] = sample.Label;
        }

        public bool IsExcluded(string key)
        {
            return excluded.Contains(key);
        }

        public void SetExcluded(string key, bool value)
        {
            if (value)
            {
                excluded.Add(key);
            }
            else
            {
                excluded.Remove(key);
            }
        }

        public List<AppUsage> GetTodayAppUsages()
        {
            Dictionary<string, int> today;
            if (!days.TryGetValue(TodayKey, out today))
            {
                return new List<AppUsage>();
            }
            return today.Select(x => new AppUsage(x.Key, labels.ContainsKey(x.Key) ? labels[x.Key] : x.Key, x.Value))
                .OrderByDescending(x => x.Seconds)
                .ToList();
        }

        public UsageSnapshot GetSnapshot()
        {
            Dictionary<string, int> today;
            int todaySeconds = days.TryGetValue(TodayKey, out today) ? IncludedSeconds(today) : 0;
            double average = 0;
            if (days.Count > 0)
            {
                DateTime first = ParseDate(days.Keys.Min());
                int dayCount = Math.Max(1, (DateTime.Today - first).Days + 1);
                average = days.Values.Sum(x => IncludedSeconds(x)) / 60.0 / dayCount;
            }
            return new UsageSnapshot(todaySeconds / 60, average);
        }

        public List<DayUsage> GetHistory()
        {
            return days.Select(x => new DayUsage(x.Key, IncludedSeconds(x.Value) / 60)).ToList();
        }

        public void Save()
        {
            RemoveOldDays();
            var lines = new List<string>();
            foreach (var day in days)
            {
                foreach (var app in day.Value)
                {
                    lines.Add(string.Join("\t", "day", day.Key, app.Key, app.Value.ToString(CultureInfo.InvariantCulture)));
                }
            }
            foreach (var label in labels)
            {
                lines.Add(string.Join("\t", "label", label.Key, label.Value));
            }
            foreach (string key in excluded)
            {
                lines.Add(string.Join("\t", "excluded", key));
            }
            File.WriteAllLines(usagePath, lines, Encoding.UTF8);
        }

        private void Load()
        {
            if (!File.Exists(usagePath))
            {
                return;
            }

            foreach (string line in File.ReadAllLines(usagePath, Encoding.UTF8))
            {
                string[] parts = line.Split('\t');
                int seconds;
                if (parts[0] == "day" && parts.Length >= 4 && int.TryParse(parts[3], NumberStyles.Integer, CultureInfo.InvariantCulture, out seconds))
                {
                    if (!days.ContainsKey(parts[1]))
                    {
                        days[parts[1]] = new Dictionary<string, int>();
                    }
                    days[parts[1]][parts[2]] = seconds;
                }
                else if (parts[0] == "label" && parts.Length >= 3)
                {
                    labels[parts[1]] = parts[2];
                }
                else if (parts[0] == "excluded" && parts.Length >= 2)
                {
                    excluded.Add(parts[1]);
                }
            }
            RemoveOldDays();
        }

        private void RemoveOldDays()
        {
            DateTime oldest = DateTime.Today.AddDays(1 - KeptDays);
            foreach (string key in days.Keys.Where(x => ParseDate(x) < oldest).ToList())
            {
                days.Remove(key);
            }
        }

        private int IncludedSeconds(Dictionary<string, int> apps)
        {
            return apps.Where(x => !excluded.Contains(x.Key)).Sum(x => x.Value);
        }

        private static DateTime ParseDate(string dateKey)
        {
            return DateTime.ParseExact(dateKey, DateFormat, CultureInfo.InvariantCulture);
        }
    }
}
