/*
 * A single key/value pair carried across the JavaScript bridge.
 */
namespace CrossWebView.Core.JavascriptBinding;

public class BridgeData
{
    public string key { get; set; }
    public object value { get; set; }

    public BridgeData(string key, object value)
    {
        this.key = key;
        this.value = value;
    }
}
