/*
 * Shows a web view under a launch overlay and wires a JavaScript bridge into it. The constructor
 * registers the bridge, sets the bundled launch image and starts the display timer, then picks a
 * host on a background task. When a host is found, that task loads it into the web view and tries
 * to replace the launch image with a remote one. The overlay is removed only once both the minimum
 * display time has passed and the page has called CloseLaunchView, in either order, using the two
 * flags on LaunchView. The bridge also stores and reads JSON values in the application properties.
 */
using CrossWebView.Core;
using CrossWebView.Core.Configuration;
using CrossWebView.Core.Extensions;
using CrossWebView.Core.JavascriptBinding;
using CrossWebView.ProfileResources;
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace CrossWebView {
    public partial class MainPage : ContentPage {
        public static readonly BindableProperty LaunchImageProperty = BindableProperty.Create(nameof(LaunchImage), typeof(ImageSource), typeof(MainPage));
        public ImageSource LaunchImage { get => (ImageSource)GetValue(LaunchImageProperty); set => SetValue(LaunchImageProperty, value); }

        public LineHelper LineHelper { get; set; } = DependencyService.Get<LineHelper>();
        public LogHelper LogHelper { get; set; } = DependencyService.Get<LogHelper>();

        public MainPage(LaunchOption launchOption) {
            InitializeComponent();
            RegisterJavascriptActionToWebView();
            InitializeLocalLaunchImage(launchOption);
            InitializeLaunchViewTimer(launchOption);
            // Host picking runs off the constructor's thread, so every UI change it makes is sent
            // back through BeginInvokeOnMainThread.
            new Task(() => { InitializeHostAsync(launchOption); }).Start();
        }

        void InitializeLocalLaunchImage(LaunchOption launchOption) {
            if (launchOption.Disable) {
                return;
            }

            LaunchImage = ImageSource.FromResource($@"CrossWebView.ProfileResources.{ResourceFilenameHelper.MobileLaunchImageName}", ResourceFilenameHelper.ResourceAssembly);
        }

        async Task InitializeRemoteLaunchImageAsync(LaunchOption launchOption, string pickHost) {
            // Nothing is fetched when the overlay is disabled, no host was found or no remote
            // image path is configured, so the bundled image stays.
            if (launchOption.Disable || string.IsNullOrEmpty(pickHost) || string.IsNullOrEmpty(launchOption.RemoteImage)) {
                return;
            }

            var stream = await DownloadRemoteImageAsync();

            if (stream != null) {
                Device.BeginInvokeOnMainThread(() => {
                    // The factory hands back the same MemoryStream each time it is called.
                    LaunchImage = ImageSource.FromStream(() => stream);
                });
            }

            async Task<Stream?> DownloadRemoteImageAsync() {
                try {
                    using var httpClient = new HttpClient();
                    httpClient.Timeout = TimeSpan.FromSeconds(3);
                    // The relative RemoteImage path is resolved against the picked host, and an
                    // absolute RemoteImage replaces the host entirely.
                    var imageUri = new Uri(new Uri(pickHost), launchOption.RemoteImage);
                    // This first request reads only the headers so the status and content type can
                    // be checked before the body is downloaded.
                    var httpResponseMessage = await httpClient.GetAsync(imageUri, HttpCompletionOption.ResponseHeadersRead);
                    httpResponseMessage.EnsureSuccessStatusCode();
                    // An HTML response is not treated as an image. A missing Content-Type header
                    // throws here and ends in the catch, giving null.
                    if (httpResponseMessage.Content.Headers.ContentType.MediaType.Contains("html")) {
                        return null;
                    }

                    // The body is fetched with a second GET and copied into memory, then rewound,
                    // so it can still be read from the start after the HttpClient is disposed.
                    await using var stream = await httpClient.GetStreamAsync(imageUri);
                    var memStream = new MemoryStream();
                    await stream.CopyToAsync(memStream);
                    memStream.Seek(0, SeekOrigin.Begin);
                    return memStream;
                } catch {
                }

                // Any failure, including the three-second timeout or a non-success status, returns
                // null and leaves the current image in place.
                return null;
            }
        }

        void InitializeLaunchViewTimer(LaunchOption launchOption) {
            if (launchOption.Disable) {
                CloseLaunchView();
                return;
            }

            // Returning false makes this a one-shot timer. It marks the timeout and closes the
            // overlay only if the page has already asked for it.
            Device.StartTimer(TimeSpan.FromSeconds(launchOption.MinDisplaySeconds), () => {
                LaunchView.IsTimeout = true;
                if (LaunchView.IsInvokeClosed) {
                    CloseLaunchView();
                }

                return false;
            });
        }

        async void InitializeHostAsync(LaunchOption launchOption) {
            var pickHost = await LineHelper.PickHostAsync();
            if (string.IsNullOrEmpty(pickHost)) {
                Device.BeginInvokeOnMainThread(() => {
                    LaunchView.IsIndicatorRunning = false;
                    DisplayAlert("Oops", "找不到可用的线路，请联系平台客服", "OK");
                });
                // The hosts list is written as JSON so that every candidate that failed shows up
                // in the log.
                LogHelper.Log($@"Ping All Fail: {LineHelper.Hosts.ToJson()}");
            } else {
                Device.BeginInvokeOnMainThread(() => {
                    MainWebView.Source = pickHost;
                });
            }
            await InitializeRemoteLaunchImageAsync(launchOption, pickHost);
        }

        void RegisterJavascriptActionToWebView() {
            MainWebView.RegisterAction(jsonString => {
                Trace.WriteLine(@"#############");
                Trace.WriteLine(jsonString);
                Trace.WriteLine(@"#############");
                // The page sends a JSON payload whose method field selects the action and whose
                // data field carries a key and a value.
                var bridgeParser = System.Text.Json.JsonSerializer.Deserialize<BridgeParser>(jsonString);
                if (bridgeParser == null) {
                    Trace.WriteLine("Empty js invoke parameters");
                    return;
                }

                switch (bridgeParser.method) {
                    case "CloseLaunchView":
                    TryCloseLaunchView();
                    // Sends a "Ready" callback with no data back to the page once the close
                    // request has been recorded.
                    EvalAsync("Ready");
                    break;
                    case "StorageSet":
                    SetProperty(bridgeParser.data);
                    break;
                    case "StorageGet":
                    var result = GetProperty(bridgeParser.data);
                    // Replies under the same method name with the requested key and its stored
                    // value, or null when the key is absent.
                    EvalAsync(bridgeParser.method, new BridgeData(bridgeParser.data.key, result));
                    break;
                    default:
                    Trace.WriteLine($"Undefined method: {bridgeParser.method}");
                    break;
                }
            });
        }

        void TryCloseLaunchView() {
            // Paired with the timer callback: whichever of the two runs second performs the close.
            LaunchView.IsInvokeClosed = true;
            if (LaunchView.IsTimeout) {
                CloseLaunchView();
            }
        }

        void CloseLaunchView() {
            Device.BeginInvokeOnMainThread(() => {
                MainLayout.Children.Remove(LaunchView);
            });
        }

        void SetProperty(BridgeData data) {
            // Overwrites an existing key instead of calling Add, which would throw on a duplicate.
            // The value is kept as its JSON text, since the store saves only primitive values.
            if (Application.Current.Properties.ContainsKey(data.key)) {
                Application.Current.Properties[data.key] = data.value.ToJson();
            } else {
                Application.Current.Properties.Add(data.key, data.value.ToJson());
            }

            // The save is started but not awaited.
            Application.Current.SavePropertiesAsync();
        }

        /// <summary>
        /// The stored JSON text is parsed back into an untyped value, which System.Text.Json
        /// returns as a JsonElement.
        /// </summary>
        object? GetProperty(BridgeData data) => Application.Current.Properties.ContainsKey(data.key) ? System.Text.Json.JsonSerializer.Deserialize<object>((string)Application.Current.Properties[data.key]) : null;
        void EvalAsync(string method, BridgeData? data = null) {
            // The data is first turned into JSON with ToJson and then serialized again, so it
            // reaches invokeCallback as a quoted string literal that the page has to parse.
            var script = $@"invokeCallback('{method}', {System.Text.Json.JsonSerializer.Serialize(data.ToJson())})";
            Device.BeginInvokeOnMainThread(()  => {
                MainWebView.EvaluateJavaScriptAsync(script);
            });
        }
    }
}
