using Android.Content;
using Android.Webkit;
using CrossWebView.Droid;
using Java.Interop;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(HybridWebView), typeof(HybridWebViewRenderer))]

namespace CrossWebView.Droid {
    /// <summary>
    /// Renders HybridWebView as Forms' Android web view and gives its page the script object
    /// jsBridge, whose invokeAction hands each JSON message on to HybridWebView.InvokeAction.
    /// </summary>
    public class HybridWebViewRenderer : WebViewRenderer {
        const string BridgeName = "jsBridge";

        public HybridWebViewRenderer(Context context) : base(context) {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.WebView> e) {
            base.OnElementChanged(e);
            if (e.OldElement != null) {
                Control.RemoveJavascriptInterface(BridgeName);
            }

            if (e.NewElement is HybridWebView hybridWebView) {
                Control.AddJavascriptInterface(new JavascriptBridge(hybridWebView), BridgeName);
            }
        }
    }

    /// <summary>
    /// The page's jsBridge object.
    /// </summary>
    public class JavascriptBridge : Java.Lang.Object {
        readonly HybridWebView hybridWebView;

        public JavascriptBridge(HybridWebView hybridWebView) {
            this.hybridWebView = hybridWebView;
        }

        /// <summary>
        /// Called by the page's script on the web view's own thread, not the main thread.
        /// </summary>
        [JavascriptInterface]
        [Export("invokeAction")]
        public void InvokeAction(string data) {
            hybridWebView.InvokeAction(data);
        }
    }
}
