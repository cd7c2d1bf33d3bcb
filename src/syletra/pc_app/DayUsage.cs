namespace ScreenTimeMeterPc
{
    internal sealed class DayUsage
    {
        public DayUsage(string dateKey, int minutes)
        {
            DateKey = dateKey;
            Minutes = minutes;
        }

        public string DateKey { get; private set; }

        public int Minutes { get; private set; }
    }
}
