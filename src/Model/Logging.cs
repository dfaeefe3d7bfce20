using System;

namespace Brimerel.PlatformServicesSDK.Model.Logging;

/// <summary>
/// The platform logger that the SDK's caller implements and hands in; the clients log failed calls through it.
/// </summary>
public interface ISimplePlatformLogger
{
    void Warning(string userName, string message, Exception exception);
}
