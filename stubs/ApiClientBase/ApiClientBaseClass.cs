// Stands in for the maker's library Brimerel.ApiClientBase: the base of the SDK's clients, real HTTP through HttpClient.
using System.Net.Http.Json;
using System.Text.Json;
using Brimerel.Adapt.BaseModel;

namespace Brimerel.ApiClientBase;

public class HeaderValue(string name, string value)
{
    public string Name { get; } = name;
    public string Value { get; } = value;
}

public class ApiClientBaseClass(string baseUri, string serviceId, HttpMessageHandler handler)
{
    private readonly HttpClient _client = handler is null ? new HttpClient() : new HttpClient(handler);

    public string BaseUri { get; } = baseUri;

    protected BaseResult<T> SendGetRequest<T>(string path, List<HeaderValue> headers = null) =>
        Send<T>(HttpMethod.Get, null, path, headers);

    protected BaseResult<T> SendPostRequest<T>(object data, string path, List<HeaderValue> headers = null) =>
        Send<T>(HttpMethod.Post, data, path, headers);

    protected BaseResult<T> SendPutRequest<T>(object data, string path, List<HeaderValue> headers = null) =>
        Send<T>(HttpMethod.Put, data, path, headers);

    protected BaseResult<T> SendDeleteRequest<T>(string path, List<HeaderValue> headers = null) =>
        Send<T>(HttpMethod.Delete, null, path, headers);

    /// <summary>Never throws: a failed status or an exception comes back as a result that is not IsSuccess.</summary>
    private BaseResult<T> Send<T>(HttpMethod method, object data, string path, List<HeaderValue> headers)
    {
        var result = new BaseResult<T>();
        try
        {
            using var request = new HttpRequestMessage(method, BaseUri + path);
            if (data is not null) request.Content = JsonContent.Create(data);
            request.Headers.Add("Service-Id", serviceId);
            foreach (var header in headers ?? []) request.Headers.Add(header.Name, header.Value);
            using var response = _client.Send(request);
            var body = response.Content.ReadAsStringAsync().Result;
            result.IsSuccess = response.IsSuccessStatusCode;
            result.ReasonPhrase = response.ReasonPhrase;
            if (!result.IsSuccess)
            {
                result.Error = response.StatusCode.ToString();
                result.ErrorDetail = body;
            }
            else if (body.Length > 0) result.Result = JsonSerializer.Deserialize<T>(body, JsonSerializerOptions.Web);
        }
        catch (Exception e)
        {
            result.IsSuccess = false;
            result.Error = e.Message;
            result.Exception = e;
        }
        return result;
    }
}
