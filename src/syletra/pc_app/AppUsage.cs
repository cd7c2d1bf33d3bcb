namespace ScreenTimeMeterPc
{
    internal sealed class AppUsage
    {
        public AppUsage(string key, string label, int seconds)
        {
            Key = key;
            Label = label;
            Seconds = seconds;
        }

        public string Key { get; private set; }

        public string Label { get; private set; }

        public int Seconds { get; private set; }
    }
}
