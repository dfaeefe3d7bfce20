using Brimerel.PlatformServicesSDK.DeviceConnectApi;
using Xunit;

namespace Brimerel.PlatformServicesSDK.Tests;

public class ApiClientBaseTests
{
    [Fact]
    public void WithNothingListeningACallFailsWithItsExceptionAndThrowsNothing()
    {
        var ret = new DeviceConnectClient("http://127.0.0.1:1", "tests", true).GetUserDetails("p1");

        Assert.False(ret.IsSuccess);
        Assert.NotNull(ret.Exception);
        Assert.Equal(ret.Exception.Message, ret.Error);
    }
}
