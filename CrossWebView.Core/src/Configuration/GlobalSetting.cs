/*
 * Settings classes that hold startup options (launch screen, host probing timeout and host list)
 * and log destination options.
 */
namespace CrossWebView.Core.Configuration;

public class GlobalSetting
{
    public StartupOption StartupOption { get; set; }
    public LogOption LogOption { get; set; }
}

public class LaunchOption
{
    public int MinDisplaySeconds { get; set; }
    /// <summary>
    /// Zero minimum display seconds turns the launch option off; any other value, including
    /// negative ones, leaves it on.
    /// </summary>
    public bool Disable => MinDisplaySeconds == 0;
    public string RemoteImage { get; set; } 
}

public class LogOption
{
    public string Url { get; set; }
    public string Project { get; set; }
}


public class StartupOption
{
    public LaunchOption Launch { get; set; }
    public int PingPongTestingTimeoutSeconds { get; set; }
    public string[] Hosts { get; set; }
}
