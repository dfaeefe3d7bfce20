/*
 * Request and answer classes for the ICON instrument calls, all plain auto-properties. Every
 * instrument is named by an integer deviceId. Registration answers with
 * SendMessageResultWithToken, and its token is passed back later in VerifyInstrumentToken and
 * UserNameInstrumentToken. Users are linked to a device with a role and unlinked through
 * UnlinkUserRequest.
 */
namespace Brimerel.PlatformServicesSDK.Model.Icon;

public class SendMessageResult
{
    public int deviceId { get; set; }
    public string message { get; set; }
}

/// <summary>
/// Adds the token that registration returns; the tests send it back to verify the instrument and to
/// authenticate its users.
/// </summary>
public class SendMessageResultWithToken : SendMessageResult
{
    public string token { get; set; }
}

public class RegisterInstrument
{
    public string username { get; set; }
    public string name { get; set; }
    public string type { get; set; }
}

public class VerifyInstrumentToken
{
    public int deviceId { get; set; }
    public string token { get; set; }
}

public class VerifyInstrumentTokenResult
{
    public int deviceId { get; set; }
    public string name { get; set; }
}

public class UserNameInstrumentToken
{
    public string username { get; set; }
    public int deviceId { get; set; }
    public string token { get; set; }
}

public class UpdateInstrumentName
{
    public string username { get; set; }
    public int deviceId { get; set; }
    public string name { get; set; }
}

public class ResetInstrumentRequestInfo
{
    public string username { get; set; }
    public int deviceId { get; set; }
}

public class DisconnectInstrumentRequestInfo
{
    public int deviceId { get; set; }
}

public class VerifyUserRequestInfo
{
    public string username { get; set; }
    public int deviceId { get; set; }
}

public class UserRegistrationRequest
{
    public string username { get; set; }
    public int deviceId { get; set; }
    public string role { get; set; }
}

public class UserRegistrationResult
{
    public int deviceId { get; set; }
    public string username { get; set; }
    public string role { get; set; }
}

public class UnlinkUserRequest
{
    /// <summary>
    /// Who asks for the unlink, as distinct from the username being unlinked.
    /// </summary>
    public string requester { get; set; }
    public string username { get; set; }
    public int deviceId { get; set; }
}

public class IconInstrumentInfo
{
    public int deviceId { get; set; }
    public string name { get; set; }
    public string type { get; set; }
}

public class IconDeviceUserRole
{
    public string username { get; set; }
    public string role { get; set; }
}
