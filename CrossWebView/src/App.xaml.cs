/*
 * Binds the embedded appsettings to GlobalSetting, registers a LineHelper with the startup hosts
 * and ping timeout and a LogHelper with the log URL and project, then opens MainPage with the
 * launch options.
 */
using CrossWebView.Core;
using CrossWebView.Core.Configuration;
using CrossWebView.ProfileResources;
using Microsoft.Extensions.Configuration;
using Xamarin.Forms;

namespace CrossWebView {
    public partial class App : Application {
        public App() {
            InitializeComponent();
            var globalSetting = new ConfigurationBuilder().AddEmbeddedAppSettings().Build().Get<GlobalSetting>();
            var startupOption = globalSetting.StartupOption;
            var logOption = globalSetting.LogOption;
            DependencyService.RegisterSingleton(new LineHelper(startupOption.Hosts, startupOption.PingPongTestingTimeoutSeconds));
            // The IAppAndDeviceInfoProvider must already be registered by the platform.
            DependencyService.RegisterSingleton(new LogHelper(logOption.Url, logOption.Project, DependencyService.Get<IAppAndDeviceInfoProvider>()));
            MainPage = new MainPage(startupOption.Launch);
        }
    }
}
