/*
 * Log entry fields: project name, tag, level and message text.
 */
namespace CrossWebView.Core.LogFormat;

public class LogBody
{
    public string projectName { get; set; }
    public string tag { get; set; }
    public string level { get; set; }
    public string msg { get; set; }
}
