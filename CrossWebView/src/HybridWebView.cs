using System;
using Xamarin.Forms;

namespace CrossWebView {
    /// <summary>
    /// A WebView whose page scripts reach the app: the platform's script bridge calls InvokeAction
    /// with each JSON message.
    /// </summary>
    public class HybridWebView : WebView {
        Action<string>? action;

        public void RegisterAction(Action<string> callback) {
            action = callback;
        }

        public void InvokeAction(string data) {
            action?.Invoke(data);
        }
    }
}
