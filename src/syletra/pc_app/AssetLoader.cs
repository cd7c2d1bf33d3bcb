using System.Drawing;
using System.Windows.Forms;

namespace ScreenTimeMeterPc
{
    internal static class AssetLoader
    {
        // The icon embedded in the exe (ApplicationIcon), else a system icon.
        public static Icon LoadIcon()
        {
            try
            {
                Icon icon = Icon.ExtractAssociatedIcon(Application.ExecutablePath);
                if (icon != null)
                {
                    return icon;
                }
            }
            catch
            {
            }
            return SystemIcons.Application;
        }
    }
}
