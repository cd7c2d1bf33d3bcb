using System.Drawing;

namespace ScreenTimeMeterPc
{
    internal sealed class OverlayState
    {
        public OverlayState(Point location, float scale)
        {
            Location = location;
            Scale = scale;
        }

        public Point Location { get; private set; }

        public float Scale { get; private set; }
    }
}
