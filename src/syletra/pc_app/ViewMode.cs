namespace ScreenTimeMeterPc
{
    internal enum ViewMode
    {
        Dashboard,
        Details,
        History,
        Projection
    }
}
