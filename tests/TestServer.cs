using Brimerel.PlatformServer;
using Microsoft.Extensions.Hosting;

namespace Brimerel.PlatformServicesSDK.Tests;

/// <summary>The stand-in server, started in-process once for the whole test run.</summary>
public static class TestServer
{
    public static readonly string Url = Start();

    private static string Start()
    {
        var app = PlatformServerApp.Build(["--urls", "http://127.0.0.1:0", "--Logging:LogLevel:Default=Warning"]);
        app.Start();
        return app.Urls.Single();
    }

    public static string NewUser() => "user-" + Guid.NewGuid().ToString("N");
}
