/*
 * Contract for supplying app, device, network and platform details as strings, such as those
 * copied into log content.
 */
namespace CrossWebView.Core;

public interface IAppAndDeviceInfoProvider
{
    string AppName { get; }
    string PackageName { get; }
    string Version { get; }
    string NetworkAccess { get; }
    string Device { get; }
    string Manufacturer { get; }
    string DeviceName { get; }
    string DeviceVersion { get; }
    string Platform { get; }
    string Idiom { get; }
    string DeviceType { get; }
    string Client { get; }
}
