/*
 * Supplies app and device details to the rest of the program through IAppAndDeviceInfoProvider,
 * and registers itself with the Xamarin.Forms dependency service. Every value is read from
 * Xamarin.Essentials once, when an instance is created, and then stays fixed.
 */
using CrossWebView.Core;
using Xamarin.Essentials;

[assembly: Xamarin.Forms.Dependency(typeof(CrossWebView.InfoCollection.AppAndDeviceInfoProvider))]

namespace CrossWebView.InfoCollection {
    public class AppAndDeviceInfoProvider : IAppAndDeviceInfoProvider {
        public string AppName { get; } = AppInfo.Name;
        public string PackageName { get; } = AppInfo.PackageName;
        public string Version { get; } = AppInfo.VersionString;
        /// <summary>
        /// Captured at construction, so later connectivity changes are not reflected here.
        /// </summary>
        public string NetworkAccess { get; } = Connectivity.NetworkAccess.ToString();
        public string Device { get; } = DeviceInfo.Model;
        public string Manufacturer { get; } = DeviceInfo.Manufacturer;
        public string DeviceName { get; } = DeviceInfo.Name;
        public string DeviceVersion { get; } = DeviceInfo.VersionString;
        public string Platform { get; } = DeviceInfo.Platform.ToString();
        public string Idiom { get; } = DeviceInfo.Idiom.ToString();
        public string DeviceType { get; } = DeviceInfo.DeviceType.ToString();
        /// <summary>
        /// Unlike the other members, this is a constant that does not come from the platform.
        /// </summary>
        public string Client => "app";
    }
}
