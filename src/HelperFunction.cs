/*
 * Shared helpers for the API clients that build the two Sprox identity headers and write a warning
 * when a call result reports failure.
 */
using System.Collections.Generic;
using Brimerel.Adapt.BaseModel;
using Brimerel.ApiClientBase;
using Brimerel.PlatformServicesSDK.Model.Logging;

namespace Brimerel.PlatformServicesSDK;

public static class HelperFunction
{
    public static List<HeaderValue> GetHeaderValues(string userName, string userPrincipalId)
    {
        return new List<HeaderValue>
        {
            new HeaderValue("Sprox-Username", userName),
            new HeaderValue("Sprox-Principal-Id", userPrincipalId),
        };
    }

    #region LogHelper Functions

    /// <summary>
    /// Does nothing when ret.IsSuccess is true, and ret must be non-null. On failure the warning
    /// reads "&lt;apiServiceName&gt; API call to path &lt;apiMethod&gt; failed.
    /// Error:...,ErrorDetail:..." and passes ret.Exception along.
    /// </summary>
    public static void LogIfNotSuccess(ISimplePlatformLogger spLogger, BaseResultRoot ret, string userName,
        string apiMethod, string apiServiceName)
    {
        if (!ret.IsSuccess)
        {
            spLogger.Warning(userName,
                $"{apiServiceName} API call to path {apiMethod} failed. Error:{ret.Error}" +
                $",ErrorDetail:{ret.ErrorDetail}", ret.Exception);
        }
    }

    #endregion
}
