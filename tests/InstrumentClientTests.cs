/*
 * Runs IconSystemClient, IconUserClient and DeviceConnectClient over HTTP against TestServer.Url,
 * each test acting as a fresh owner from TestServer.NewUser. Both ICON clients share one
 * RecordingLogger. Tests can therefore assert which failed calls were logged and with what user
 * and message, and that successful calls logged nothing. Register creates an instrument for the
 * test's owner or for another given owner. Mine lists the owner's instruments, optionally by type.
 * Most tests register an instrument, act on it through a client, then check the outcome through
 * Mine or another call.
 */
using Brimerel.PlatformServicesSDK.DeviceConnectApi;
using Brimerel.PlatformServicesSDK.IconApi;
using Brimerel.PlatformServicesSDK.Model.Icon;
using Brimerel.PlatformServicesSDK.Model.Logging;
using Xunit;

namespace Brimerel.PlatformServicesSDK.Tests;

public class RecordingLogger : ISimplePlatformLogger
{
    /// <summary>
    /// Every warning in call order, with its user, message and exception, for the tests to inspect.
    /// </summary>
    public readonly List<(string User, string Message, Exception Exception)> Warnings = [];

    public void Warning(string userName, string message, Exception exception) =>
        Warnings.Add((userName, message, exception));
}

public class InstrumentClientTests
{
    private readonly RecordingLogger _logger = new();
    private readonly IconSystemClient _system;
    private readonly IconUserClient _user;
    private readonly string _owner = TestServer.NewUser();

    public InstrumentClientTests()
    {
        _system = new IconSystemClient(TestServer.Url, _logger, "tests");
        _user = new IconUserClient(TestServer.Url, _logger, "tests");
    }

    /// <summary>
    /// The name is "LC-" plus the type, which the verify test expects as LC-LsmsMassSpec.
    /// </summary>
    private SendMessageResultWithToken Register(string type = "LsmsMassSpec", string owner = null) =>
        _system.RegisterInstrument(new() { username = owner ?? _owner, name = "LC-" + type, type = type }).Result;

    /// <summary>
    /// A null type is passed on unchanged; the tests expect that to list instruments of every type.
    /// </summary>
    private List<IconInstrumentInfo> Mine(string type = null) => _user.GetInstrumentsByType(_owner, "p", type).Result;

    [Fact]
    public void RegisteredTokenVerifiesAndAWrongOneIsLoggedWithoutUser()
    {
        var registered = Register();

        var verified = _system.VerifyInstrument(new() { deviceId = registered.deviceId, token = registered.token });
        Assert.Equal("LC-LsmsMassSpec", verified.Result.name);
        // A successful verification logs no warning.
        Assert.Empty(_logger.Warnings);

        var wrong = _system.VerifyInstrument(new() { deviceId = registered.deviceId, token = "x" });
        Assert.Equal("Unauthorized", wrong.Error);
        var warning = Assert.Single(_logger.Warnings);
        // The call is given no username, and its warning is expected to carry a null user.
        Assert.Null(warning.User);
        // The expected message joins BaseUri directly to the method name, followed by the reason
        // phrase.
        Assert.Contains(_system.BaseUri + "VerifyInstrument failed. ReasonPhrase:Unauthorized.", warning.Message);
    }

    [Fact]
    public void AuthenticateUserInstrumentOnlyForALinkedUser()
    {
        var registered = Register();
        var data = new UserNameInstrumentToken
            { username = _owner, deviceId = registered.deviceId, token = registered.token };

        Assert.True(_system.AuthenticateUserInstrument(data).IsSuccess);
        data.username = TestServer.NewUser();
        // Same device and token, but with a user never linked to the instrument, so authentication
        // must fail.
        Assert.False(_system.AuthenticateUserInstrument(data).IsSuccess);
    }

    [Fact]
    public void UpdateInstrumentNameShowsInTheUsersInstruments()
    {
        _system.UpdateInstrumentName(new() { username = _owner, deviceId = Register().deviceId, name = "Renamed" });

        Assert.Equal("Renamed", Mine().Single().name);
    }

    [Fact]
    public void ResetInstrumentRemovesIt()
    {
        _system.ResetInstrument(new() { username = _owner, deviceId = Register().deviceId });

        // The fresh owner registered only this instrument, so after the reset none are left.
        Assert.Empty(Mine());
    }

    [Fact]
    public void RegisteredUserIsListedWithHisRoleAndVerifiedUntilUnlinked()
    {
        var id = Register().deviceId;
        var tech = TestServer.NewUser();

        _system.RegisterUser(new() { username = tech, deviceId = id, role = "Operator" });
        var users = _user.GetUserListForAnInstrument(_owner, id, "p").Result;
        // The owner comes first with the Owner role from registration, then the added user with
        // his role, in that order.
        Assert.Equal([(_owner, "Owner"), (tech, "Operator")], users.Select(u => (u.username, u.role)));
        var verify = new VerifyUserRequestInfo { username = tech, deviceId = id };
        Assert.True(_system.VerifyUser(verify).IsSuccess);

        _system.DeactivateUser(new() { requester = _owner, username = tech, deviceId = id });

        // After unlinking, the same verification answers NotFound.
        Assert.Equal("NotFound", _system.VerifyUser(verify).Error);
    }

    [Fact]
    public void GetInstrumentsByTypeFiltersByTypeAndWithNoTypeListsAll()
    {
        Register();
        Register("HPLC");

        Assert.Equal("HPLC", Mine("HPLC").Single().type);
        // With no type given, both the LsmsMassSpec and the HPLC instrument appear.
        Assert.Equal(2, Mine().Count);
    }

    [Fact]
    public void DisconnectInstrumentRemovesItAndAnUnknownOneIsLoggedForTheUser()
    {
        var data = new DisconnectInstrumentRequestInfo { deviceId = Register().deviceId };

        Assert.True(_user.DisconnectInstrument(data, _owner, "p").IsSuccess);
        Assert.Empty(Mine());
        // The instrument is gone, so a second disconnect fails and causes the only logged warning,
        // this time carrying the owner's name.
        Assert.False(_user.DisconnectInstrument(data, _owner, "p").IsSuccess);
        var warning = Assert.Single(_logger.Warnings);
        Assert.Equal(_owner, warning.User);
        // The user client's message also starts with ICONSystem, followed by its BaseUri and the
        // method name.
        Assert.StartsWith($"ICONSystem API call to path {_user.BaseUri}DisconnectInstrument failed.", warning.Message);
    }

    [Fact]
    public void DeviceListHasOnlyTheUsersMassSpecsAndSystemClientResolvesThePrincipal()
    {
        var massSpec = Register().deviceId;
        Register("HPLC");
        Register(owner: TestServer.NewUser());
        var principal = Guid.NewGuid().ToString();

        // The device list is expected to hold only the owner's LsmsMassSpec instrument, leaving
        // out the HPLC one and the one owned by another user.
        var devices = new DeviceConnectClient(TestServer.Url, "tests").GetDeviceList(_owner, principal);

        Assert.Equal(massSpec, devices.Result.Single().deviceId);
        // The principal id was used only in the GetDeviceList call above, and this client, built
        // with true, is expected to resolve it to the owner's username.
        var details = new DeviceConnectClient(TestServer.Url, "tests", true).GetUserDetails(principal);
        Assert.Equal(_owner, details.Result.username);
    }

    [Fact]
    public void WithNothingListeningACallFailsWithItsExceptionAndThrowsNothing()
    {
        // Port 1 on the loopback address is expected to have nothing listening, so the call fails
        // at connection.
        var ret = new IconSystemClient("http://127.0.0.1:1", _logger, "tests").VerifyInstrument(new());

        Assert.False(ret.IsSuccess);
        // The exception in the result is the same object that the logger received.
        Assert.Same(ret.Exception, Assert.Single(_logger.Warnings).Exception);
    }
}
