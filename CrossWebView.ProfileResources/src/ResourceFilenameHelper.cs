/*
 * Supplies fixed launch image file names for mobile and desktop, and the assembly this helper is
 * compiled into.
 */
using System.Reflection;

namespace CrossWebView.ProfileResources
{
    public static class ResourceFilenameHelper
    {
        public static string MobileLaunchImageName => "launch.mobile.jpg";

        public static string DesktopLaunchImageName => "launch.desktop.jpg";

        /// <summary>
        /// Set once when the type initializes.
        /// </summary>
        public static Assembly ResourceAssembly { get; } = typeof(ResourceFilenameHelper).Assembly;
    }
}
