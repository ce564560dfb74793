/*
 * Starts the app on Android. The launcher activity initializes Xamarin.Essentials, then
 * Xamarin.Forms, and then loads App, whose constructor builds the settings, the helpers and
 * MainPage.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Xamarin.Forms.Platform.Android;

namespace CrossWebView.Droid {
    /// <summary>
    /// The listed configuration changes are handled by the activity instead of recreating it, so
    /// the page and its web view survive rotation and theme changes.
    /// </summary>
    [Activity(Label = "CrossWebView", Theme = "@style/MainTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode)]
    public class MainActivity : FormsAppCompatActivity {
        protected override void OnCreate(Bundle savedInstanceState) {
            base.OnCreate(savedInstanceState);
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            // Forms must be initialized before App is constructed.
            Xamarin.Forms.Forms.Init(this, savedInstanceState);
            LoadApplication(new App());
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults) {
            // Forwards permission results so Essentials can complete its pending requests.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }
}
