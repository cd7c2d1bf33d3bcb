namespace ScreenTimeMeterPc
{
    internal static class TimeText
    {
        public static string FormatHoursMinutes(int minutes)
        {
            return string.Format("{0}時間{1}分", minutes / 60, minutes % 60);
        }
    }
}
