/*
 * Runs DMClient over HTTP against TestServer.Url and checks folders, uploads, quota, metadata
 * versions, download urls and deletion. xUnit creates a new class instance for each test, so each
 * test acts as its own user from TestServer.NewUser. Counts and Single() calls rely on that and
 * see only the assets made in that test. The principal argument is always the fixed string "p".
 */
using Brimerel.PlatformServicesSDK.DataManagerApi;
using Xunit;

namespace Brimerel.PlatformServicesSDK.Tests;

public class DMClientTests
{
    private readonly DMClient _dm = new(TestServer.Url, "tests");
    /// <summary>
    /// A new value per test instance, and so per test.
    /// </summary>
    private readonly string _user = TestServer.NewUser();

    private string Folder(string name, string parentId = null) =>
        _dm.CreateFolder(new() { name = name, parentId = parentId }, _user, "p").Result.id;

    /// <summary>
    /// Uploads in two calls, requesting an upload id and then completing it without sending bytes;
    /// returns the new file's asset id.
    /// </summary>
    private string Upload(string folderId, string fileName, long size)
    {
        var secure = _dm.SecureUploadURL(new() { fileName = fileName, folderId = folderId, size = size }, _user, "p");
        return _dm.UploadComplete(new() { uploadId = secure.Result.uploadId }, _user, "p").Result.assetId;
    }

    [Fact]
    public void QuotaUsedGrowsByTheSizesUploaded()
    {
        var folder = Folder("docs");
        Upload(folder, "a.bin", 100);
        Upload(folder, "b.bin", 23);

        // 100 + 23 = 123: the folder adds nothing, and used counts only the two uploaded sizes.
        Assert.Equal(123, _dm.GetQuota(_user, "p").Result.used);
    }

    [Fact]
    public void FoldersShowInTreeRootAndListsOfTheirOwnerOnly()
    {
        var top = Folder("top");
        var inner = Folder("inner", top);

        // The tree's root holds top as its only child, and inner is top's only child.
        Assert.Equal(inner, _dm.GetFolderTree(_user, "p").Result.children.Single().children.Single().id);
        Assert.Equal(top, _dm.ListRootFolders(_user, "p").Result.assets.Single().id);
        // A null folder id lists the root level.
        Assert.Equal(top, _dm.ListAssetsInFolder(_user, "p", null).Result.folders.Single().id);
        Assert.Equal(inner, _dm.ListAssetsInFolder(_user, "p", top).Result.folders.Single().id);
        // A second user must see none of the first user's folders, and listing the first user's
        // folder id must fail for them.
        var other = TestServer.NewUser();
        Assert.Empty(_dm.GetFolderTree(other, "p").Result.children);
        Assert.Empty(_dm.ListRootFolders(other, "p").Result.assets);
        Assert.False(_dm.ListAssetsInFolder(other, "p", top).IsSuccess);
        // An empty name is rejected, and Error holds the status name BadRequest.
        Assert.Equal("BadRequest", _dm.CreateFolder(new() { name = "" }, _user, "p").Error);
    }

    [Fact]
    public void UploadedFileTwoFoldersDeepIsListedWithItsDetailAndPathToRoot()
    {
        var a = Folder("a");
        var b = Folder("b", a);
        var file = Upload(b, "deep.txt", 7);

        Assert.Equal(file, _dm.ListAssetsInFolder(_user, "p", b).Result.files.Single().id);
        var detail = _dm.GetAssetDetail(file, _user, "p").Result;
        Assert.Equal(("deep.txt", b, 7L), (detail.name, detail.parentId, detail.size));
        // The path runs from the file up to the top folder: file, then b, then a.
        Assert.Equal([file, b, a], _dm.GetPathToRoot(_user, "p", file).Result.Select(x => x.id));
    }

    [Fact]
    public void MultipartUploadCompletesWithOneEtagAPart()
    {
        var started = _dm.InitiateMultipartUpload(
            new() { fileName = "big.raw", folderId = Folder("m"), size = 300, partCount = 2 }, _user, "p").Result;

        // Two parts were announced, so completing with one etag must fail; the upload can still be
        // completed afterwards with two.
        Assert.False(_dm.CompleteMultipartUpload(new() { etags = ["e1"] }, started.uploadId, _user, "p").IsSuccess);
        var done = _dm.CompleteMultipartUpload(new() { etags = ["e1", "e2"] }, started.uploadId, _user, "p");
        // The file's size is the 300 given when the upload started.
        Assert.Equal(300, _dm.GetAssetDetail(done.Result.assetId, _user, "p").Result.size);
    }

    [Fact]
    public void UpdateFileMetadataNeedsTheCurrentVersion()
    {
        var file = Upload(Folder("meta"), "m.txt", 1);
        var update = new Model.DM.UpdateFileMetadataRequest
            { AssetId = file, assetVersion = 1, Metadata = new() { ["sample"] = "S1" } };

        Assert.True(_dm.UpdateFileMetadata(update, _user, "p").IsSuccess);
        var detail = _dm.GetAssetDetail(file, _user, "p").Result;
        // A new file starts at version 1, so an update naming version 1 succeeds and moves it to
        // 2.
        Assert.Equal(("S1", 2), (detail.metadata["sample"], detail.version));
        // Sending the same request again names the outdated version 1 and gets Conflict.
        Assert.Equal("Conflict", _dm.UpdateFileMetadata(update, _user, "p").Error);
    }

    [Fact]
    public void GetDownloadURLNamesTheFile()
    {
        var file = Upload(Folder("dl"), "report.pdf", 5);

        // The url ends with the asset id followed by the file name.
        Assert.EndsWith($"/{file}/report.pdf", _dm.GetDownloadURL(_user, "p", new() { assetID = file }).Result.url);
    }

    [Fact]
    public void DeleteReturnsIdAndNameAndRemovesTheFolderWithItsContents()
    {
        var folder = Folder("gone");
        var file = Upload(folder, "x.txt", 3);

        var deleted = _dm.DeleteAssetDetails(folder, _user, "p").Result;

        Assert.Equal((folder, "gone"), (deleted.id, deleted.name));
        // Deleting the folder also removes the file inside it, so both lookups fail afterwards.
        Assert.Equal("NotFound", _dm.GetAssetDetail(folder, _user, "p").Error);
        Assert.False(_dm.GetAssetDetail(file, _user, "p").IsSuccess);
    }
}
