/*
 * Snapshot of app and device details plus a message, built for sending as a log entry. The values
 * are copied from an IAppAndDeviceInfoProvider once, at construction, and every property is
 * read-only afterwards.
 */
namespace CrossWebView.Core.LogFormat;

public class LogContent 
{
    public string AppName { get; }
    public string PackageName { get; }
    public string Version { get; }
    public string NetworkAccess { get; }
    public string Device { get; }
    public string Manufacturer { get; }
    public string DeviceName { get; }
    public string DeviceVersion { get; }
    public string Platform { get; }

    public string Idiom { get; }

    public string DeviceType { get; }
    public string Msg { get; }

    /// <summary>
    /// The provider's Client value is not copied, so log content carries every provider detail
    /// except the client.
    /// </summary>
    public LogContent(IAppAndDeviceInfoProvider provider, string message)
    {
        AppName = provider.AppName;
        PackageName = provider.PackageName;
        Version = provider.Version;
        NetworkAccess = provider.NetworkAccess;
        Device = provider.Device;
        Manufacturer = provider.Manufacturer;
        DeviceName = provider.DeviceName;
        DeviceVersion = provider.DeviceVersion;
        Platform = provider.Platform;
        Idiom = provider.Idiom;
        DeviceType = provider.DeviceType;
        Msg = message;
    }
}
