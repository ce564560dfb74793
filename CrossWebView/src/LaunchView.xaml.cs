using Xamarin.Forms;

namespace CrossWebView {
    /// <summary>
    /// The splash shown over the web view until MainPage removes it.
    /// </summary>
    public partial class LaunchView : ContentView {
        public static readonly BindableProperty ImageProperty = BindableProperty.Create(nameof(Image), typeof(ImageSource), typeof(LaunchView));
        public ImageSource Image { get => (ImageSource)GetValue(ImageProperty); set => SetValue(ImageProperty, value); }

        public static readonly BindableProperty IsIndicatorRunningProperty = BindableProperty.Create(nameof(IsIndicatorRunning), typeof(bool), typeof(LaunchView), true);
        public bool IsIndicatorRunning { get => (bool)GetValue(IsIndicatorRunningProperty); set => SetValue(IsIndicatorRunningProperty, value); }

        /// <summary>
        /// Set once the minimum display time has passed.
        /// </summary>
        public bool IsTimeout { get; set; }
        /// <summary>
        /// Set once the page has asked to close the launch view.
        /// </summary>
        public bool IsInvokeClosed { get; set; }

        public LaunchView() {
            InitializeComponent();
        }
    }
}
