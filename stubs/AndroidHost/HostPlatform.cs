// Stand-in for the Android host: the OS's main looper, its store and device facts, and the parts of
// Xamarin.Forms' Android platform that the app calls. Not the real platform: nothing is drawn.
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using CrossWebView.Core;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace AndroidHost;

public class HostPlatform : IPlatformServices
{
    readonly BlockingCollection<Action> _mainLoop = new();
    Thread? _mainThread;

    /// <summary>
    /// Puts the stand-in under Xamarin.Forms and registers what Application and the app ask the
    /// platform for; the caller then runs the main loop with Run.
    /// </summary>
    public static HostPlatform Install()
    {
        var platform = new HostPlatform();
        Device.PlatformServices = platform;
        DependencyService.RegisterSingleton<ISystemResourcesProvider>(new SystemResources());
        DependencyService.RegisterSingleton<IDeserializer>(new PropertyStore());
        DependencyService.RegisterSingleton<IAppAndDeviceInfoProvider>(new MachineInfoProvider());
        return platform;
    }

    /// <summary>
    /// Marks the app's page platform-enabled, as a renderer does once the head has loaded the app.
    /// </summary>
    public static void LoadApplication(Application app)
    {
        typeof(VisualElement).GetProperty(nameof(VisualElement.IsPlatformEnabled))!.SetValue(app.MainPage, true);
    }

    /// <summary>
    /// Reads a launch image's bytes, as the image renderer would.
    /// </summary>
    public static async Task<byte[]> ReadImageAsync(ImageSource image)
    {
        var bytes = new MemoryStream();
        await (await ((StreamImageSource)image).Stream(CancellationToken.None)).CopyToAsync(bytes);
        return bytes.ToArray();
    }

    /// <summary>
    /// Makes the calling thread the main thread and runs what is posted to it, until the process ends.
    /// </summary>
    public void Run()
    {
        _mainThread = Thread.CurrentThread;
        foreach (var action in _mainLoop.GetConsumingEnumerable())
        {
            action();
        }
    }

    public void BeginInvokeOnMainThread(Action action) => _mainLoop.Add(action);

    public bool IsInvokeRequired => Thread.CurrentThread != _mainThread;

    public void StartTimer(TimeSpan interval, Func<bool> callback)
    {
        Task.Delay(interval).ContinueWith(_ => BeginInvokeOnMainThread(() =>
        {
            if (callback())
            {
                StartTimer(interval, callback);
            }
        }));
    }

    public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

    public string RuntimePlatform => Device.Android;

    public OSAppTheme RequestedTheme => OSAppTheme.Unspecified;

    public Ticker CreateTicker() => throw new NotSupportedException();
    public string GetHash(string input) => throw new NotSupportedException();
    public string GetMD5Hash(string input) => throw new NotSupportedException();
    public Color GetNamedColor(string name) => throw new NotSupportedException();
    public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => throw new NotSupportedException();
    public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => throw new NotSupportedException();
    public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
    public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
    public void OpenUriAction(Uri uri) => throw new NotSupportedException();
    public void QuitApplication() => throw new NotSupportedException();

    class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>
    /// The device's store of Application.Properties: a DataContractSerializer file beside the
    /// program, so only primitive values can be saved; a failed save is traced and the file kept,
    /// as on the device.
    /// </summary>
    class PropertyStore : IDeserializer
    {
        readonly string _path = Path.Combine(AppContext.BaseDirectory, "properties.xml");
        readonly DataContractSerializer _serializer = new(typeof(Dictionary<string, object>));

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            using var stream = File.Exists(_path) ? File.OpenRead(_path) : null;
            IDictionary<string, object> properties = stream != null
                ? (Dictionary<string, object>)_serializer.ReadObject(stream)!
                : new Dictionary<string, object>();
            return Task.FromResult(properties);
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            var bytes = new MemoryStream();
            try
            {
                _serializer.WriteObject(bytes, properties);
            }
            catch (SerializationException e)
            {
                Trace.WriteLine($"Could not save properties: {e.Message}");
                return Task.CompletedTask;
            }
            return File.WriteAllBytesAsync(_path, bytes.ToArray());
        }
    }

    /// <summary>
    /// App and device facts read from this machine, where Xamarin.Essentials has no platform.
    /// </summary>
    class MachineInfoProvider : IAppAndDeviceInfoProvider
    {
        public string AppName { get; } = "CrossWebView";
        public string PackageName { get; } = Assembly.GetEntryAssembly()?.GetName().Name ?? "";
        public string Version { get; } = Assembly.Load("CrossWebView").GetName().Version!.ToString();
        public string NetworkAccess { get; } = NetworkInterface.GetIsNetworkAvailable() ? "Internet" : "None";
        public string Device { get; } = RuntimeInformation.OSArchitecture.ToString();
        public string Manufacturer { get; } = RuntimeInformation.OSDescription;
        public string DeviceName { get; } = Environment.MachineName;
        public string DeviceVersion { get; } = Environment.OSVersion.VersionString;
        public string Platform { get; } = Xamarin.Forms.Device.Android;
        public string Idiom { get; } = "Phone";
        public string DeviceType { get; } = "Virtual";
        public string Client => "app";
    }
}
