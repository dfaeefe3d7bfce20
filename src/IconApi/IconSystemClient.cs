/*
 * Calls ICON's system routes to register, reset, rename and verify instruments, and to
 * authenticate, verify, register and deactivate users. Each public method posts its request object
 * to a fixed lowercase route under ".../icsvc/api/system/v1/instruments/" without any Sprox user
 * headers. It then passes the result through LogIfNotSuccess and returns it unchanged. Warnings go
 * to the ISimplePlatformLogger given to the constructor and are tagged with a user taken from the
 * request where the method supplies one.
 */
using System;
using Brimerel.Adapt.BaseModel;
using Brimerel.ApiClientBase;
using Brimerel.PlatformServicesSDK.Model.Icon;
using Brimerel.PlatformServicesSDK.Model.Logging;

namespace Brimerel.PlatformServicesSDK.IconApi;

/// <summary>
/// an interface for accessing the ICON APIs as a service-to-service system.
/// </summary>
public interface IIconSystemClient
{
    BaseResult<SendMessageResult> AuthenticateUserInstrument(UserNameInstrumentToken data);
    BaseResult<SendMessageResultWithToken> RegisterInstrument(RegisterInstrument data);
    BaseResult<SendMessageResult> ResetInstrument(ResetInstrumentRequestInfo data);
    BaseResult<SendMessageResult> UpdateInstrumentName(UpdateInstrumentName data);
    BaseResult<SendMessageResult> VerifyUser(VerifyUserRequestInfo data);
    BaseResult<VerifyInstrumentTokenResult> VerifyInstrument(VerifyInstrumentToken data);
    BaseResult<UserRegistrationResult> RegisterUser(UserRegistrationRequest data);
    BaseResult<SendMessageResult> DeactivateUser(UnlinkUserRequest data);
}

/// <summary>
/// a client class for accessing the ICON APIs as a service-to-service system.
/// </summary>
public class IconSystemClient : ApiClientBaseClass, IIconSystemClient
{
    /// <summary>
    /// Set once in the constructor and read only by LogIfNotSuccess, so it is used only when a call
    /// fails.
    /// </summary>
    private readonly ISimplePlatformLogger _spLogger;


    /// <summary>
    /// Create an instance of the client.
    /// </summary>
    public IconSystemClient(string baseUri, ISimplePlatformLogger spLogger, string serviceId) : base(
        baseUri + "/ic/icsvc/api/system/v1/instruments/", serviceId,
        null)
    {
        _spLogger = spLogger;
    }

    #region System/Client Calls

    /// <inheritdoc />
    public BaseResult<SendMessageResultWithToken> RegisterInstrument(RegisterInstrument data)
    {
        var res =
            SendPostRequest<SendMessageResultWithToken>(data, "registerinstrument");
        // The route is appended to the base path, e.g.
        // ".../system/v1/instruments/registerinstrument"; data is dereferenced for its username
        // after the call.
        LogIfNotSuccess(res, data.username, nameof(RegisterInstrument));
        return res;
    }

    /// <inheritdoc />
    public BaseResult<SendMessageResult> ResetInstrument(ResetInstrumentRequestInfo data)
    {
        var res = SendPostRequest<SendMessageResult>(data, "resetinstrument");
        LogIfNotSuccess(res, data.username, nameof(ResetInstrument));
        return res;
    }

    /// <inheritdoc />
    public BaseResult<SendMessageResult> AuthenticateUserInstrument(UserNameInstrumentToken data)
    {
        var res = SendPostRequest<SendMessageResult>(data, "authenticateuser");
        LogIfNotSuccess(res, data.username, nameof(AuthenticateUserInstrument));
        return res;
    }

    /// <inheritdoc />
    public BaseResult<SendMessageResult> UpdateInstrumentName(UpdateInstrumentName data)
    {
        var res = SendPostRequest<SendMessageResult>(data, "updateinstrumentname");
        LogIfNotSuccess(res, data.username, nameof(UpdateInstrumentName));
        return res;
    }

    /// <inheritdoc />
    public BaseResult<SendMessageResult> VerifyUser(VerifyUserRequestInfo data)
    {
        var res = SendPostRequest<SendMessageResult>(data, "verifyuser");
        LogIfNotSuccess(res, data.username, nameof(VerifyUser));
        return res;
    }

    /// <inheritdoc />
    public BaseResult<VerifyInstrumentTokenResult> VerifyInstrument(VerifyInstrumentToken data)
    {
        var res =
            SendPostRequest<VerifyInstrumentTokenResult>(data, "verifyinstrument");
        // Failures here are logged with a null user rather than a name from the request.
        LogIfNotSuccess(res, null, nameof(VerifyInstrument));
        return res;
    }

    /// <inheritdoc />
    public BaseResult<UserRegistrationResult> RegisterUser(UserRegistrationRequest data)
    {
        var res = SendPostRequest<UserRegistrationResult>(data, "registeruser");
        LogIfNotSuccess(res, data.username, nameof(RegisterUser));
        return res;
    }

    public BaseResult<SendMessageResult> DeactivateUser(UnlinkUserRequest data)
    {
        var res = SendPostRequest<SendMessageResult>(data, "deactivateuser");
        // Failures are logged under the request's requester rather than a username field.
        LogIfNotSuccess(res, data.requester, nameof(DeactivateUser));
        return res;
    }

    #endregion

    #region LogHelper Functions

    /// <summary>
    /// The message joins BaseUri with the C# method name, not the route, so a failed
    /// RegisterInstrument reads "IconSystem API call to path &lt;BaseUri&gt;RegisterInstrument
    /// failed. ReasonPhrase:... Error:... ErrorDetail:..."; unlike HelperFunction.LogIfNotSuccess
    /// it also includes ReasonPhrase.
    /// </summary>
    private void LogIfNotSuccess(BaseResultRoot ret, string userName, string apiMethod)
    {
        if (!ret.IsSuccess)
        {
            _spLogger.Warning(userName,
                $"IconSystem API call to path {BaseUri}" + apiMethod + " failed." +
                $" ReasonPhrase:{ret.ReasonPhrase}." +
                $" Error:{ret.Error}." +
                $" ErrorDetail:{ret.ErrorDetail}",
                ret.Exception);
        }
    }

    #endregion
}
