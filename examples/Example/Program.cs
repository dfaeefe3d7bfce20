// A short tour of the SDK's clients: run it against the platform, or the stand-in server in stubs/PlatformServer.
using Brimerel.Adapt.BaseModel;
using Brimerel.PlatformServicesSDK.DataManagerApi;
using Brimerel.PlatformServicesSDK.DeviceConnectApi;
using Brimerel.PlatformServicesSDK.IconApi;
using Brimerel.PlatformServicesSDK.Model.Logging;

// The first command-line argument, if given, is the base address; otherwise the example calls a
// local address on port 5000.
var baseUri = args.FirstOrDefault() ?? "http://127.0.0.1:5000";
const string user = "alice", principal = "alice-principal";

// Prints the call's name with its result as JSON on success, or with its Error otherwise, and
// returns the result so that later calls can use it.
T Show<T>(string call, BaseResult<T> ret)
{
    Console.WriteLine($"{call}: " + (ret.IsSuccess ? System.Text.Json.JsonSerializer.Serialize(ret.Result) : ret.Error));
    return ret.Result;
}

var icon = new IconSystemClient(baseUri, new ConsoleLogger(), "example");
Show("RegisterInstrument", icon.RegisterInstrument(new() { username = user, name = "MS-1", type = "LsmsMassSpec" }));
Show("GetDeviceList", new DeviceConnectClient(baseUri, "example").GetDeviceList(user, principal));

var dm = new DMClient(baseUri, "example");
// The folder id feeds the upload and the listing below; the ?. gives null when Show returns no
// result.
var folder = Show("CreateFolder", dm.CreateFolder(new() { name = "Results" }, user, principal))?.id;
var upload = Show("SecureUploadURL",
    dm.SecureUploadURL(new() { fileName = "run1.csv", folderId = folder, size = 2048 }, user, principal));
// No bytes are sent to the returned url; the example goes straight to completion with the upload
// id.
Show("UploadComplete", dm.UploadComplete(new() { uploadId = upload?.uploadId }, user, principal));
Show("ListAssetsInFolder", dm.ListAssetsInFolder(user, principal, folder));
Show("GetQuota", dm.GetQuota(user, principal));

/// <summary>
/// Writes each warning to the console with its user name; the exception argument is not printed.
/// </summary>
internal class ConsoleLogger : ISimplePlatformLogger
{
    public void Warning(string userName, string message, Exception exception) =>
        Console.WriteLine($"warning ({userName}): {message}");
}
