/*
 * Queries the device-connect service for a user's instrument list and for user details. The
 * constructor fixes the base path once: UserUrl by default, or SystemUrl when system is true.
 */
using System.Collections.Generic;
using Brimerel.Adapt.BaseModel;
using Brimerel.ApiClientBase;
using Brimerel.PlatformServicesSDK.Model.DeviceConnect;

namespace Brimerel.PlatformServicesSDK.DeviceConnectApi;

public interface IDeviceConnectClient
{
    BaseResult<List<DcInstrumentInfo>> GetDeviceList(string userName, string userPrincipalId);
    BaseResult<DcUserDetails> GetUserDetails(string userPrincipalId);
}

public class DeviceConnectClient : ApiClientBaseClass, IDeviceConnectClient
{
    private const string UserUrl = "/dconnect/api/v1/user/";
    private const string SystemUrl = "/dconnect/api/v1/";

    public DeviceConnectClient(string baseUri, string serviceId, bool system = false) : base(
        baseUri + (system ? SystemUrl : UserUrl), serviceId, null)
    {
    }

    public BaseResult<List<DcInstrumentInfo>> GetDeviceList(string userName, string userPrincipalId)
    {
        // The device type filter is fixed in the query string.
        return SendGetRequest<List<DcInstrumentInfo>>("devicelist?type=LsmsMassSpec",
            HelperFunction.GetHeaderValues(userName, userPrincipalId));
    }

    public BaseResult<DcUserDetails> GetUserDetails(string userPrincipalId)
    {
        // No Sprox headers are sent; the principal ID travels only in the path, e.g. "p1" gives
        // "system/user/p1/details".
        return SendGetRequest<DcUserDetails>($"system/user/{userPrincipalId}/details");
    }
}
