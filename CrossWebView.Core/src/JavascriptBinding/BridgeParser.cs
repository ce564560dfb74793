/*
 * A bridge message: the method name with one key/value payload.
 */
namespace CrossWebView.Core.JavascriptBinding;

public class BridgeParser
{
    public string method { get; set; }
    public BridgeData data { get; set; }
}
