// Stand-in of the platform's HTTP services that the SDK calls, with all state in memory.
using Brimerel.PlatformServer;

PlatformServerApp.Build(args).Run();

namespace Brimerel.PlatformServer
{
    public static class PlatformServerApp
    {
        /// <summary>The app with every route mapped; its requests are served one at a time.</summary>
        public static WebApplication Build(string[] args)
        {
            var app = WebApplication.CreateSlimBuilder(args).Build();
            var gate = new SemaphoreSlim(1);
            app.Use(async (context, next) =>
            {
                await gate.WaitAsync();
                try
                {
                    await next();
                }
                finally
                {
                    gate.Release();
                }
            });
            DataManager.Map(app);
            return app;
        }
    }
}
