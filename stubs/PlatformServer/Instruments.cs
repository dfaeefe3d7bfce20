// Stand-in of the platform's ICON and DeviceConnect services: one in-memory store of instruments and their users.
using Brimerel.PlatformServicesSDK.Model.DeviceConnect;
using Brimerel.PlatformServicesSDK.Model.Icon;

namespace Brimerel.PlatformServer;

public static class Instruments
{
    private record Instrument(IconInstrumentInfo Info, string Token, Dictionary<string, string> Users);

    public static void Map(WebApplication app, Dictionary<string, string> principals)
    {
        var all = new Dictionary<int, Instrument>();
        var next = 0;

        SendMessageResult Message(int deviceId, string message) => new() { deviceId = deviceId, message = message };

        bool TokenMatches(int deviceId, string token) => all.TryGetValue(deviceId, out var i) && i.Token == token;

        bool IsLinked(int deviceId, string username) =>
            all.TryGetValue(deviceId, out var i) && i.Users.ContainsKey(username);

        IResult Reset(int deviceId) =>
            all.Remove(deviceId) ? Results.Ok(Message(deviceId, "Instrument reset")) : Results.NotFound();

        IEnumerable<Instrument> Linked(HttpRequest r, string type) => all.Values.Where(i =>
            i.Users.ContainsKey(PlatformServerApp.User(r)) && (type == "all" || i.Info.type == type));

        var system = app.MapGroup("/ic/icsvc/api/system/v1/instruments/");
        system.MapPost("registerinstrument", (RegisterInstrument d) =>
        {
            if (string.IsNullOrEmpty(d.name)) return Results.BadRequest();
            var i = new Instrument(new() { deviceId = ++next, name = d.name, type = d.type },
                Guid.NewGuid().ToString("N"), new() { [d.username] = "Owner" });
            all[i.Info.deviceId] = i;
            return Results.Ok(new SendMessageResultWithToken
                { deviceId = next, message = $"Instrument {d.name} registered", token = i.Token });
        });
        system.MapPost("verifyinstrument", (VerifyInstrumentToken d) => TokenMatches(d.deviceId, d.token)
            ? Results.Ok(new VerifyInstrumentTokenResult { deviceId = d.deviceId, name = all[d.deviceId].Info.name })
            : Results.Unauthorized());
        system.MapPost("authenticateuser", (UserNameInstrumentToken d) =>
            TokenMatches(d.deviceId, d.token) && IsLinked(d.deviceId, d.username)
                ? Results.Ok(Message(d.deviceId, $"{d.username} authenticated"))
                : Results.Unauthorized());
        system.MapPost("updateinstrumentname", (UpdateInstrumentName d) =>
        {
            if (string.IsNullOrEmpty(d.name)) return Results.BadRequest();
            if (!all.TryGetValue(d.deviceId, out var i)) return Results.NotFound();
            i.Info.name = d.name;
            return Results.Ok(Message(d.deviceId, $"Instrument renamed to {d.name}"));
        });
        system.MapPost("resetinstrument", (ResetInstrumentRequestInfo d) => Reset(d.deviceId));
        system.MapPost("verifyuser", (VerifyUserRequestInfo d) => IsLinked(d.deviceId, d.username)
                ? Results.Ok(Message(d.deviceId, $"{d.username} is a user")) : Results.NotFound());
        system.MapPost("registeruser", (UserRegistrationRequest d) =>
        {
            if (!all.TryGetValue(d.deviceId, out var i)) return Results.NotFound();
            i.Users[d.username] = d.role;
            return Results.Ok(new UserRegistrationResult { deviceId = d.deviceId, username = d.username, role = d.role });
        });
        system.MapPost("deactivateuser", (UnlinkUserRequest d) =>
            all.TryGetValue(d.deviceId, out var i) && i.Users.Remove(d.username)
                ? Results.Ok(Message(d.deviceId, $"{d.username} unlinked")) : Results.NotFound());

        var user = app.MapGroup("/ic/icsvc/api/user/v1/instruments/");
        user.MapPost("resetinstrument", (DisconnectInstrumentRequestInfo d) => Reset(d.deviceId));
        user.MapGet("", (HttpRequest r, string type) => Linked(r, type).Select(i => i.Info));
        user.MapGet("{deviceId:int}/users", (int deviceId) => all.TryGetValue(deviceId, out var i)
            ? Results.Ok(i.Users.Select(u => new IconDeviceUserRole { username = u.Key, role = u.Value }))
            : Results.NotFound());

        app.MapGet("/dconnect/api/v1/user/devicelist", (HttpRequest r, string type) => Linked(r, type)
            .Select(i => new DcInstrumentInfo { deviceId = i.Info.deviceId, name = i.Info.name, type = i.Info.type }));
        app.MapGet("/dconnect/api/v1/system/user/{principalId}/details", (string principalId) =>
            principals.TryGetValue(principalId, out var name)
                ? Results.Ok(new DcUserDetails { userPrincipalId = principalId, username = name })
                : Results.NotFound());
    }
}
