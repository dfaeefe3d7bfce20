/*
 * Calls ICON's per-user instrument routes to disconnect an instrument, list instruments by type
 * and list the users of one device. Each method sends the Sprox identity headers from
 * HelperFunction.GetHeaderValues and logs failures through HelperFunction.LogIfNotSuccess under
 * APIServiceName. It then returns the result as received.
 */
using System.Collections.Generic;
using Brimerel.Adapt.BaseModel;
using Brimerel.ApiClientBase;
using Brimerel.PlatformServicesSDK.Model.Icon;
using Brimerel.PlatformServicesSDK.Model.Logging;

namespace Brimerel.PlatformServicesSDK.IconApi;

/// <summary>
/// an interface for accessing the ICON APIs as a user client
/// </summary>
public interface IIconUserClient
{
    BaseResult<SendMessageResult> DisconnectInstrument(DisconnectInstrumentRequestInfo data,
        string userName, string userPrincipalId);

    BaseResult<List<IconInstrumentInfo>> GetInstrumentsByType(string userName,
        string principalId, string type = null);

    BaseResult<List<IconDeviceUserRole>> GetUserListForAnInstrument(string userName, int deviceId,
        string userPrincipalId);
}

public class IconUserClient : ApiClientBaseClass, IIconUserClient
{
    /// <summary>
    /// Label passed to HelperFunction.LogIfNotSuccess as the service name in every failure warning
    /// from this class.
    /// </summary>
    private const string APIServiceName = "ICONSystem";
    private readonly ISimplePlatformLogger _appLogger;
    /// <summary>
    /// The instrument type of mass spectrometers, a value for GetInstrumentsByType's type.
    /// </summary>
    public const string MASS_SPEC_INSTTYPE = "MASS_SPEC";

    public IconUserClient(string baseUri, ISimplePlatformLogger appLogger, string serviceId) :
        base(baseUri + "/ic/icsvc/api/user/v1/instruments/", serviceId, null)
    {
        _appLogger = appLogger;
    }

    public BaseResult<SendMessageResult> DisconnectInstrument(
        DisconnectInstrumentRequestInfo data, string userName, string userPrincipalId)
    {
        // The route segment is "resetinstrument" under the user base path, sent with the caller's
        // headers.
        var ret = SendPostRequest<SendMessageResult>(data, "resetinstrument",
            HelperFunction.GetHeaderValues(userName, userPrincipalId));
        // The logged path is BaseUri plus the method name, ending in "DisconnectInstrument", not
        // the route actually called.
        HelperFunction.LogIfNotSuccess(_appLogger, ret, userName,
            BaseUri + nameof(DisconnectInstrument), APIServiceName);
        return ret;
    }

    /// <inheritdoc/>
    public BaseResult<List<IconInstrumentInfo>> GetInstrumentsByType(string userName, string principalId,
        string type = null)
    {
        // A null type becomes "all", so GetInstrumentsByType(u, p) requests "?type=all" and
        // passing MASS_SPEC_INSTTYPE requests "?type=MASS_SPEC"; the query string follows the base
        // path directly.
        type ??= "all";

        var ret = SendGetRequest<List<IconInstrumentInfo>>(
            $"?type={type}",
            HelperFunction.GetHeaderValues(userName, principalId));
        HelperFunction.LogIfNotSuccess(_appLogger, ret, userName,
            BaseUri + nameof(GetInstrumentsByType), APIServiceName);
        return ret;
    }

    /// <inheritdoc/>
    public BaseResult<List<IconDeviceUserRole>> GetUserListForAnInstrument(string userName,
        int deviceId, string userPrincipalId)
    {
        // deviceId 42 gives the relative path "42/users" under ".../user/v1/instruments/".
        var ret = SendGetRequest<List<IconDeviceUserRole>>($"{deviceId}/users",
            HelperFunction.GetHeaderValues(userName, userPrincipalId));
        HelperFunction.LogIfNotSuccess(_appLogger, ret, userName,
            BaseUri + nameof(GetUserListForAnInstrument), APIServiceName);
        return ret;
    }
}
