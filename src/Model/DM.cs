/*
 * Request and answer classes for the data manager calls, holding only auto-properties and no
 * logic. Folders and files appear as id-and-name pairs, and FolderAssetTree nests itself through
 * children to form a tree. An upload starts with a request giving file name, folder and size,
 * which answers with an upload id, and a completion request then names that id. A multipart upload
 * also gets one url per part and is completed with a list of etags.
 */
using System.Collections.Generic;

namespace Brimerel.PlatformServicesSDK.Model.DM;

public class AssetIdAndName
{
    public string id { get; set; }
    public string name { get; set; }
}

public class QuotaUsage
{
    public long used { get; set; }
    public long limit { get; set; }
}

public class FolderAssetTree
{
    public string id { get; set; }
    public string name { get; set; }
    /// <summary>
    /// Subfolders of the same shape, so a tree is walked recursively.
    /// </summary>
    public List<FolderAssetTree> children { get; set; }
}

public class FileFolderAssetTree
{
    public List<AssetIdAndName> folders { get; set; }
    public List<AssetIdAndName> files { get; set; }
}

public class RootAssetResponse
{
    public List<AssetIdAndName> assets { get; set; }
}

public class NewDMFolderInfo
{
    public string name { get; set; }
    public string parentId { get; set; }
}

public class CreateFolderResult
{
    public string id { get; set; }
}

public class AssetDetailInfo
{
    public string id { get; set; }
    public string name { get; set; }
    public string parentId { get; set; }
    public bool isFolder { get; set; }
    public long size { get; set; }
    /// <summary>
    /// A metadata update names this version through assetVersion; the tests expect it to be 2 after
    /// one update of a new file.
    /// </summary>
    public int version { get; set; }
    public Dictionary<string, string> metadata { get; set; }
}

public class UpdateFileMetadataRequest
{
    public string AssetId { get; set; }
    /// <summary>
    /// Must match the asset's current version; the tests expect Conflict when it is out of date.
    /// </summary>
    public int assetVersion { get; set; }
    public Dictionary<string, string> Metadata { get; set; }
}

public class SecureUploadRequest
{
    public string fileName { get; set; }
    public string folderId { get; set; }
    public long size { get; set; }
}

public class SecureUploadResult
{
    public string uploadId { get; set; }
    public string url { get; set; }
}

public class UploadCompleteRequest
{
    public string uploadId { get; set; }
}

public class UploadCompleteResult
{
    public string assetId { get; set; }
}

public class MultipartUploadRequest
{
    public string fileName { get; set; }
    public string folderId { get; set; }
    public long size { get; set; }
    /// <summary>
    /// The number of part urls expected back; the tests complete an upload with one etag per part.
    /// </summary>
    public int partCount { get; set; }
}

public class MultipartUploadResult
{
    public string uploadId { get; set; }
    public List<string> urls { get; set; }
}

public class MultipartUploadCompleteRequest
{
    public List<string> etags { get; set; }
}

public class DownloadURLDetail
{
    public string assetID { get; set; }
}

public class DownloadURLResult
{
    public string url { get; set; }
}
