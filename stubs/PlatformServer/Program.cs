// Stand-in of the platform's HTTP services that the SDK calls, with all state in memory.
using Brimerel.PlatformServer;

PlatformServerApp.Build(args).Run();

namespace Brimerel.PlatformServer
{
    public static class PlatformServerApp
    {
        /// <summary>The app with every route mapped; its requests are served one at a time, and each remembers
        /// the username that came with its principal id.</summary>
        public static WebApplication Build(string[] args)
        {
            var app = WebApplication.CreateSlimBuilder(args).Build();
            var gate = new SemaphoreSlim(1);
            var principals = new Dictionary<string, string>();
            app.Use(async (context, next) =>
            {
                await gate.WaitAsync();
                try
                {
                    var headers = context.Request.Headers;
                    if (headers.ContainsKey("Sprox-Principal-Id"))
                        principals[headers["Sprox-Principal-Id"]] = User(context.Request);
                    await next();
                }
                finally
                {
                    gate.Release();
                }
            });
            DataManager.Map(app);
            Instruments.Map(app, principals);
            return app;
        }

        /// <summary>The acting user, named by the Sprox-Username header.</summary>
        public static string User(HttpRequest r) => r.Headers["Sprox-Username"].ToString();
    }
}
