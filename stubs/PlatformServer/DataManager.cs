// Stand-in of the platform's data manager: each user's folders and files, in memory.
using Brimerel.PlatformServicesSDK.Model.DM;

namespace Brimerel.PlatformServer;

public static class DataManager
{
    /// <summary>Every user's allowance in bytes.</summary>
    public const long Allowance = 1L << 30;

    private record Upload(Dictionary<string, AssetDetailInfo> Owner, string FileName, string FolderId, long Size,
        int Parts);

    public static void Map(WebApplication app)
    {
        var users = new Dictionary<string, Dictionary<string, AssetDetailInfo>>();
        var uploads = new Dictionary<string, Upload>();
        var next = 0;

        Dictionary<string, AssetDetailInfo> Mine(HttpRequest r)
        {
            var user = PlatformServerApp.User(r);
            users.TryAdd(user, new());
            return users[user];
        }

        bool IsFolder(HttpRequest r, string id) =>
            id is null || Mine(r).TryGetValue(id, out var a) && a.isFolder;

        AssetIdAndName IdAndName(AssetDetailInfo a) => new() { id = a.id, name = a.name };

        List<AssetIdAndName> Inside(HttpRequest r, string id, bool folders) =>
            Mine(r).Values.Where(a => a.parentId == id && a.isFolder == folders).Select(IdAndName).ToList();

        FolderAssetTree Tree(HttpRequest r, string id, string name) => new()
        {
            id = id, name = name, children = Inside(r, id, true).Select(c => Tree(r, c.id, c.name)).ToList()
        };

        string Add(Dictionary<string, AssetDetailInfo> mine, string name, string parentId, bool isFolder, long size)
        {
            var id = (++next).ToString();
            mine[id] = new AssetDetailInfo
            {
                id = id, name = name, parentId = parentId, isFolder = isFolder, size = size, version = 1,
                metadata = new()
            };
            return id;
        }

        void Remove(Dictionary<string, AssetDetailInfo> mine, string id)
        {
            mine.Remove(id);
            foreach (var child in mine.Values.Where(a => a.parentId == id).ToList()) Remove(mine, child.id);
        }

        string Pending(HttpRequest r, string fileName, string folderId, long size, int parts)
        {
            var id = (++next).ToString();
            uploads[id] = new Upload(Mine(r), fileName, folderId, size, parts);
            return id;
        }

        string UploadUrl(HttpRequest r, string uploadId) => $"{r.Scheme}://{r.Host}/dhap/upload/{uploadId}";

        IResult Complete(HttpRequest r, string uploadId, int parts)
        {
            if (!uploads.TryGetValue(uploadId, out var u) || u.Owner != Mine(r)) return Results.NotFound();
            if (u.Parts != parts) return Results.BadRequest();
            uploads.Remove(uploadId);
            return Results.Ok(new UploadCompleteResult { assetId = Add(u.Owner, u.FileName, u.FolderId, false, u.Size) });
        }

        app.MapGet("/dhap/dm/svc/api/v3/user/assets/",
            (HttpRequest r) => new RootAssetResponse { assets = Inside(r, null, true) });
        var dm = app.MapGroup("/dhap/dmsvc/api/");
        dm.MapGet("quota/v2/usage",
            (HttpRequest r) => new QuotaUsage { used = Mine(r).Values.Sum(a => a.size), limit = Allowance });
        dm.MapGet("externaljs/v1/assets/getFolderTree", (HttpRequest r) => Tree(r, null, PlatformServerApp.User(r)));
        dm.MapGet("externaljs/v1/assets/list/{folderId?}", (HttpRequest r, string folderId) =>
            IsFolder(r, folderId)
                ? Results.Ok(new FileFolderAssetTree
                    { folders = Inside(r, folderId, true), files = Inside(r, folderId, false) })
                : Results.NotFound());
        dm.MapGet("externaljs/v1/assets/{id}", (HttpRequest r, string id) =>
            Mine(r).TryGetValue(id, out var a) ? Results.Ok(a) : Results.NotFound());
        dm.MapGet("externaljs/v1/assets/getPathToRoot/{id}", (HttpRequest r, string id) =>
        {
            var mine = Mine(r);
            if (!mine.ContainsKey(id)) return Results.NotFound();
            var path = new List<AssetIdAndName>();
            for (var at = id; at is not null; at = mine[at].parentId)
                path.Add(IdAndName(mine[at]));
            return Results.Ok(path);
        });
        dm.MapPost("external/v2/assetservice/assets/createFolder", (HttpRequest r, NewDMFolderInfo f) =>
            string.IsNullOrEmpty(f.name) ? Results.BadRequest()
            : !IsFolder(r, f.parentId) ? Results.NotFound()
            : Results.Ok(new CreateFolderResult { id = Add(Mine(r), f.name, f.parentId, true, 0) }));
        dm.MapPost("external/v2/assetservice/{assetId}/metadata/versions/{v:int}",
            (HttpRequest r, string assetId, int v, Dictionary<string, string> metadata) =>
            {
                if (!Mine(r).TryGetValue(assetId, out var a)) return Results.NotFound();
                if (a.version != v) return Results.Conflict();
                a.metadata = metadata;
                a.version++;
                return Results.Ok();
            });
        dm.MapDelete("external/v2/assetservice/assets/{id}", (HttpRequest r, string id) =>
        {
            if (!Mine(r).TryGetValue(id, out var a)) return Results.NotFound();
            Remove(Mine(r), id);
            return Results.Ok(IdAndName(a));
        });

        var files = dm.MapGroup("external/v1/fileservice/");
        files.MapPost("requestSecureUploadUrl", (HttpRequest r, SecureUploadRequest s) =>
        {
            if (!IsFolder(r, s.folderId)) return Results.NotFound();
            var id = Pending(r, s.fileName, s.folderId, s.size, 0);
            return Results.Ok(new SecureUploadResult { uploadId = id, url = UploadUrl(r, id) });
        });
        files.MapPost("uploadCompleteWithParameters",
            (HttpRequest r, UploadCompleteRequest c) => Complete(r, c.uploadId, 0));
        files.MapPost("upload/multipart", (HttpRequest r, MultipartUploadRequest m) =>
        {
            if (!IsFolder(r, m.folderId)) return Results.NotFound();
            var id = Pending(r, m.fileName, m.folderId, m.size, m.partCount);
            var urls = Enumerable.Range(1, m.partCount).Select(p => $"{UploadUrl(r, id)}/{p}").ToList();
            return Results.Ok(new MultipartUploadResult { uploadId = id, urls = urls });
        });
        files.MapPut("upload/multipart/{uploadId}", (HttpRequest r, string uploadId, MultipartUploadCompleteRequest c) =>
            Complete(r, uploadId, c.etags?.Count ?? 0));
        files.MapPost("requestDirectDownload/{id}", (HttpRequest r, string id) =>
            Mine(r).TryGetValue(id, out var a) && !a.isFolder
                ? Results.Ok(new DownloadURLResult
                    { url = $"{r.Scheme}://{r.Host}/dhap/download/{id}/{Uri.EscapeDataString(a.name)}" })
                : Results.NotFound());
    }
}
