/*
 * Wraps the data manager's REST endpoints for quota, folder trees, asset listing and details,
 * folder creation, single and multipart uploads, metadata updates, download links and deletion.
 * Every public method builds a relative path, sometimes with an ID spliced in. It hands that path,
 * plus a request body where one exists, to the inherited send helpers and returns their typed
 * BaseResult as is. Each call also attaches the two Sprox headers built by SproxUsernameHeader
 * from the caller's username and principal ID. The class keeps no fields of its own.
 */
using System.Collections.Generic;
using Brimerel.Adapt.BaseModel;
using Brimerel.ApiClientBase;
using Brimerel.PlatformServicesSDK.Model.DM;

namespace Brimerel.PlatformServicesSDK.DataManagerApi;

#region Interfaces

/// <summary>
/// Contract implemented by DMClient; every member takes the acting user's name and principal ID,
/// which go into request headers rather than into paths or bodies.
/// </summary>
public interface IDMClient
{
    BaseResult<QuotaUsage> GetQuota(string username, string userPrincipalId);
    BaseResult<FolderAssetTree> GetFolderTree(string username, string userPrincipalId);
    BaseResult<CreateFolderResult> CreateFolder(NewDMFolderInfo data, string username, string userPrincipalId);

    BaseResult<MultipartUploadResult> InitiateMultipartUpload(MultipartUploadRequest data, string username,
        string userPrincipalId);

    BaseResult<UploadCompleteResult> CompleteMultipartUpload(MultipartUploadCompleteRequest data, string uploadId,
        string username, string userPrincipalId);

    BaseResult<SecureUploadResult> SecureUploadURL(SecureUploadRequest data, string username, string userPrincipalId);

    BaseResult<UploadCompleteResult> UploadComplete(UploadCompleteRequest data, string username,
        string userPrincipalId);

    BaseResult<NullResult> UpdateFileMetadata(UpdateFileMetadataRequest data, string username, string userPrincipalId);
    BaseResult<AssetDetailInfo> GetAssetDetail(string assetId, string username, string userPrincipalId);
    BaseResult<FileFolderAssetTree> ListAssetsInFolder(string username, string userPrincipalId, string folderId);

    BaseResult<DownloadURLResult> GetDownloadURL(string username, string userPrincipalId,
        DownloadURLDetail data);

    BaseResult<RootAssetResponse> ListRootFolders(string userName, string userPrincipalId);
    BaseResult<List<AssetIdAndName>> GetPathToRoot(string userName, string userPrincipalId, string assetId);
    BaseResult<AssetIdAndName> DeleteAssetDetails(string assetId, string username, string userPrincipalId);
}

#endregion Interfaces

public class DMClient : ApiClientBaseClass, IDMClient
{
    #region Constructor

    /// <summary>
    /// The "/dhap/" segment is appended here, so every relative path below, such as
    /// "dmsvc/api/quota/v2/usage", sits under that prefix; a baseUri ending in "/" would produce
    /// "//dhap/".
    /// </summary>
    public DMClient(string baseUri, string serviceId) : base(baseUri + "/dhap/", serviceId, null)
    {
    }

    #endregion Constructor

    #region DMClient Service API

    public BaseResult<QuotaUsage> GetQuota(string username, string userPrincipalId)
    {
        return SendGetRequest<QuotaUsage>("dmsvc/api/quota/v2/usage",
            SproxUsernameHeader(username, userPrincipalId));
    }

    public BaseResult<FolderAssetTree> GetFolderTree(string username, string userPrincipalId)
    {
        return SendGetRequest<FolderAssetTree>("dmsvc/api/externaljs/v1/assets/getFolderTree",
            SproxUsernameHeader(username, userPrincipalId));
    }

    public BaseResult<FileFolderAssetTree> ListAssetsInFolder(string username, string userPrincipalId,
        string folderId)
    {
        // Concatenating null adds nothing, so a null folderId gives ".../assets/list", "f1" gives
        // ".../assets/list/f1", and an empty string leaves a trailing slash.
        var path = "dmsvc/api/externaljs/v1/assets/list" + (folderId is null ? null : "/" + folderId);
        return SendGetRequest<FileFolderAssetTree>(path,
            SproxUsernameHeader(username, userPrincipalId));
    }

    public BaseResult<CreateFolderResult> CreateFolder(NewDMFolderInfo data, string username,
        string userPrincipalId)
    {
        return SendPostRequest<CreateFolderResult>(data, "dmsvc/api/external/v2/assetservice/assets/createFolder",
            SproxUsernameHeader(username, userPrincipalId));
    }

    public BaseResult<MultipartUploadResult> InitiateMultipartUpload(MultipartUploadRequest data,
        string username, string userPrincipalId)
    {
        return SendPostRequest<MultipartUploadResult>(data,
            "dmsvc/api/external/v1/fileservice/upload/multipart",
            SproxUsernameHeader(username, userPrincipalId));
    }

    /// <summary>
    /// Uses PUT rather than POST, with uploadId placed in the path by string.Format; a null
    /// uploadId formats as empty, leaving the path ending in "multipart/".
    /// </summary>
    public BaseResult<UploadCompleteResult> CompleteMultipartUpload(
        MultipartUploadCompleteRequest data, string uploadId, string username, string userPrincipalId)
    {
        return SendPutRequest<UploadCompleteResult>(data,
            string.Format("dmsvc/api/external/v1/fileservice/upload/multipart/{0}", uploadId),
            SproxUsernameHeader(username, userPrincipalId));
    }

    public BaseResult<SecureUploadResult> SecureUploadURL(SecureUploadRequest data, string username,
        string userPrincipalId)
    {
        return SendPostRequest<SecureUploadResult>(data, "dmsvc/api/external/v1/fileservice/requestSecureUploadUrl",
            SproxUsernameHeader(username, userPrincipalId));
    }

    public BaseResult<UploadCompleteResult> UploadComplete(UploadCompleteRequest data, string username,
        string userPrincipalId)
    {
        return SendPostRequest<UploadCompleteResult>(data,
            "dmsvc/api/external/v1/fileservice/uploadCompleteWithParameters",
            SproxUsernameHeader(username, userPrincipalId));
    }

    public BaseResult<NullResult> UpdateFileMetadata(UpdateFileMetadataRequest data, string username,
        string userPrincipalId)
    {
        // Only data.Metadata becomes the request body; AssetId and assetVersion serve solely to
        // build the path, e.g. asset "a1" and version 3 give
        // ".../assetservice/a1/metadata/versions/3". data itself must be non-null because its
        // members are read here.
        return SendPostRequest<NullResult>(data.Metadata,
            string.Format("dmsvc/api/external/v2/assetservice/{0}/metadata/versions/{1}", data.AssetId,
                data.assetVersion),
            SproxUsernameHeader(username, userPrincipalId));
    }

    public BaseResult<AssetDetailInfo> GetAssetDetail(string assetId, string username, string userPrincipalId)
    {
        // assetId is interpolated as the last path segment; a null assetId yields ".../assets/"
        // with nothing after the slash.
        return SendGetRequest<AssetDetailInfo>($"dmsvc/api/externaljs/v1/assets/{assetId}",
            SproxUsernameHeader(username, userPrincipalId));
    }

    public BaseResult<RootAssetResponse> ListRootFolders(string username, string userPrincipalId)
    {
        // Unlike the other calls, this path starts with "dm/svc", uses v3 and ends with a trailing
        // slash.
        return SendGetRequest<RootAssetResponse>("dm/svc/api/v3/user/assets/",
            SproxUsernameHeader(username, userPrincipalId));
    }

    public BaseResult<List<AssetIdAndName>> GetPathToRoot(string username, string userPrincipalId, string assetId)
    {
        return SendGetRequest<List<AssetIdAndName>>($"dmsvc/api/externaljs/v1/assets/getPathToRoot/{assetId}",
            SproxUsernameHeader(username, userPrincipalId));
    }

    //*Private Methods
    private List<HeaderValue> SproxUsernameHeader(string sproxUsername, string sproxPrincipalId)
    {
        // A new list is built on each call with the same Sprox-Username and Sprox-Principal-Id
        // pair that HelperFunction.GetHeaderValues produces; the arguments are placed in the
        // entries as given.
        return new List<HeaderValue> //*Will pass the username of DHAP user that owns the asset
        {
            new HeaderValue("Sprox-Username", sproxUsername),
            new HeaderValue("Sprox-Principal-Id", sproxPrincipalId)
        };
    }

    public BaseResult<DownloadURLResult> GetDownloadURL(string username, string userPrincipalId,
        DownloadURLDetail data)
    {
        // data.assetID is used twice, as the last path segment and inside the posted body, so data
        // must be non-null.
        return SendPostRequest<DownloadURLResult>(data,
            $"dmsvc/api/external/v1/fileservice/requestDirectDownload/{data.assetID}",
            SproxUsernameHeader(username, userPrincipalId));
    }

    public BaseResult<AssetIdAndName> DeleteAssetDetails(string assetId, string username,
        string userPrincipalId)
    {
        // Sends a DELETE with no body; the result is typed as AssetIdAndName.
        return SendDeleteRequest<AssetIdAndName>($"dmsvc/api/external/v2/assetservice/assets/{assetId}",
            SproxUsernameHeader(username, userPrincipalId));
    }

    #endregion DMClient Service API
}
