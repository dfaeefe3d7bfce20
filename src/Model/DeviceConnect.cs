/*
 * Data classes for DeviceConnect answers: an instrument's id, name and type, and a principal's
 * username.
 */
namespace Brimerel.PlatformServicesSDK.Model.DeviceConnect;

public class DcInstrumentInfo
{
    public int deviceId { get; set; }
    public string name { get; set; }
    public string type { get; set; }
}

public class DcUserDetails
{
    public string userPrincipalId { get; set; }
    public string username { get; set; }
}
