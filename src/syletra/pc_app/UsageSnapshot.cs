namespace ScreenTimeMeterPc
{
    internal sealed class UsageSnapshot
    {
        public UsageSnapshot(int todayMinutes, double averageMinutesPerDay)
        {
            TodayMinutes = todayMinutes;
            AverageMinutesPerDay = averageMinutesPerDay;
        }

        public int TodayMinutes { get; private set; }

        public double AverageMinutesPerDay { get; private set; }
    }
}
