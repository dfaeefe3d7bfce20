using Brimerel.PlatformServicesSDK.DataManagerApi;
using Brimerel.PlatformServicesSDK.Model.DM;
using Xunit;

namespace Brimerel.PlatformServicesSDK.Tests;

public class DMClientTests
{
    private readonly DMClient _client = new(TestServer.Url, "tests");
    private readonly string _user = TestServer.NewUser();

    private string Folder(string name, string parentId = null) =>
        _client.CreateFolder(new NewDMFolderInfo { name = name, parentId = parentId }, _user, "p-" + _user).Result.id;

    private string Upload(string folderId, string fileName, long size)
    {
        var secure = _client.SecureUploadURL(
            new SecureUploadRequest { fileName = fileName, folderId = folderId, size = size }, _user, "p").Result;
        return _client.UploadComplete(new UploadCompleteRequest { uploadId = secure.uploadId }, _user, "p").Result
            .assetId;
    }

    [Fact]
    public void QuotaUsedGrowsByTheSizesUploaded()
    {
        var folder = Folder("docs");
        Upload(folder, "a.bin", 100);
        Upload(folder, "b.bin", 23);

        var quota = _client.GetQuota(_user, "p");

        Assert.Equal(123, quota.Result.used);
        Assert.True(quota.Result.limit > 0);
    }

    [Fact]
    public void FoldersShowInTreeRootAndListsOfTheirOwnerOnly()
    {
        var top = Folder("top");
        var inner = Folder("inner", top);

        var tree = _client.GetFolderTree(_user, "p").Result;
        Assert.Equal(_user, tree.name);
        Assert.Equal("inner", Assert.Single(Assert.Single(tree.children).children).name);
        Assert.Equal(top, Assert.Single(_client.ListRootFolders(_user, "p").Result.assets).id);
        Assert.Equal(top, Assert.Single(_client.ListAssetsInFolder(_user, "p", null).Result.folders).id);
        Assert.Equal(inner, Assert.Single(_client.ListAssetsInFolder(_user, "p", top).Result.folders).id);

        var other = TestServer.NewUser();
        Assert.Empty(_client.GetFolderTree(other, "p").Result.children);
        Assert.Empty(_client.ListRootFolders(other, "p").Result.assets);
        Assert.False(_client.ListAssetsInFolder(other, "p", top).IsSuccess);

        var empty = _client.CreateFolder(new NewDMFolderInfo { name = "" }, _user, "p");
        Assert.False(empty.IsSuccess);
        Assert.Equal("BadRequest", empty.Error);
    }

    [Fact]
    public void DetailAndPathToRootOfAFileTwoFoldersDeep()
    {
        var a = Folder("a");
        var b = Folder("b", a);
        var file = Upload(b, "deep.txt", 7);

        var detail = _client.GetAssetDetail(file, _user, "p").Result;
        Assert.Equal(("deep.txt", b, false, 7L, 1), (detail.name, detail.parentId, detail.isFolder, detail.size,
            detail.version));

        var path = _client.GetPathToRoot(_user, "p", file).Result;
        Assert.Equal(new[] { file, b, a }, path.Select(x => x.id));
    }

    [Fact]
    public void SecureUploadThenUploadCompleteListsTheFileWithItsSize()
    {
        var folder = Folder("up");
        var secure = _client.SecureUploadURL(
            new SecureUploadRequest { fileName = "f.csv", folderId = folder, size = 42 }, _user, "p");
        Assert.StartsWith(TestServer.Url, secure.Result.url);

        var done = _client.UploadComplete(new UploadCompleteRequest { uploadId = secure.Result.uploadId }, _user, "p");

        var listed = Assert.Single(_client.ListAssetsInFolder(_user, "p", folder).Result.files);
        Assert.Equal((done.Result.assetId, "f.csv"), (listed.id, listed.name));
        Assert.Equal(42, _client.GetAssetDetail(listed.id, _user, "p").Result.size);
        Assert.False(_client.UploadComplete(new UploadCompleteRequest { uploadId = secure.Result.uploadId }, _user,
            "p").IsSuccess);
    }

    [Fact]
    public void MultipartUploadNeedsOneEtagAPart()
    {
        var folder = Folder("multi");
        var started = _client.InitiateMultipartUpload(
            new MultipartUploadRequest { fileName = "big.raw", folderId = folder, size = 300, partCount = 3 },
            _user, "p").Result;
        Assert.Equal(3, started.urls.Count);

        var tooFew = _client.CompleteMultipartUpload(
            new MultipartUploadCompleteRequest { etags = ["e1"] }, started.uploadId, _user, "p");
        Assert.Equal("BadRequest", tooFew.Error);

        var done = _client.CompleteMultipartUpload(
            new MultipartUploadCompleteRequest { etags = ["e1", "e2", "e3"] }, started.uploadId, _user, "p");
        Assert.Equal("big.raw", _client.GetAssetDetail(done.Result.assetId, _user, "p").Result.name);
    }

    [Fact]
    public void UpdateFileMetadataNeedsTheCurrentVersion()
    {
        var file = Upload(Folder("meta"), "m.txt", 1);
        var update = new UpdateFileMetadataRequest
            { AssetId = file, assetVersion = 1, Metadata = new() { ["sample"] = "S1" } };

        Assert.True(_client.UpdateFileMetadata(update, _user, "p").IsSuccess);
        var detail = _client.GetAssetDetail(file, _user, "p").Result;
        Assert.Equal(("S1", 2), (detail.metadata["sample"], detail.version));

        var stale = _client.UpdateFileMetadata(update, _user, "p");
        Assert.Equal("Conflict", stale.Error);
    }

    [Fact]
    public void GetDownloadURLNamesTheFile()
    {
        var file = Upload(Folder("dl"), "report.pdf", 5);

        var url = _client.GetDownloadURL(_user, "p", new DownloadURLDetail { assetID = file });

        Assert.EndsWith($"/{file}/report.pdf", url.Result.url);
    }

    [Fact]
    public void DeleteReturnsIdAndNameAndRemovesTheFolderWithItsContents()
    {
        var folder = Folder("gone");
        var file = Upload(folder, "x.txt", 3);

        var deleted = _client.DeleteAssetDetails(folder, _user, "p");

        Assert.Equal((folder, "gone"), (deleted.Result.id, deleted.Result.name));
        Assert.Equal("NotFound", _client.GetAssetDetail(folder, _user, "p").Error);
        Assert.False(_client.GetAssetDetail(file, _user, "p").IsSuccess);
        Assert.Equal(0, _client.GetQuota(_user, "p").Result.used);
    }
}
