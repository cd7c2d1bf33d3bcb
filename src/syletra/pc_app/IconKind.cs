namespace ScreenTimeMeterPc
{
    internal enum IconKind
    {
        Home,
        List,
        Clock,
        Chart,
        Window,
        Help,
        Startup
    }
}
