using System.Collections.Generic;

namespace ScreenTimeMeterPc
{
    internal sealed class ProjectionItem
    {
        public ProjectionItem(string label, double minutes)
        {
            Label = label;
            Minutes = minutes;
        }

        public string Label { get; private set; }

        public double Minutes { get; private set; }

        // The periods of the help text, each at the current daily average.
        public static List<ProjectionItem> Defaults(double averagePerDay)
        {
            return new List<ProjectionItem>
            {
                new ProjectionItem("1週間", averagePerDay * 7),
                new ProjectionItem("1か月", averagePerDay * 30),
                new ProjectionItem("1年", averagePerDay * 365),
                new ProjectionItem("10年", averagePerDay * 365 * 10),
                new ProjectionItem("50年", averagePerDay * 365 * 50),
                new ProjectionItem("100年", averagePerDay * 365 * 100)
            };
        }
    }
}
