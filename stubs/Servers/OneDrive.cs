// Stand-in for OneDrive in Microsoft Graph v1.0 (graph.microsoft.com/v1.0): the routes that the app's NubeOneDrive and
// controlRemotoNube call through the real Microsoft.Graph client, for the one account of the sign-in stand-in (Login).
// The drive is the folder "onedrive" under the data folder; an item's id is its path there (base64url), "root" the drive itself.
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;

public static class OneDrive
{
    const string DriveId = "prinetor";
    static readonly (string Name, string Path)[] special = { ("music", "Music"), ("cameraroll", "Pictures/Camera Roll") };
    static string drive;
    static readonly JsonSerializerOptions options = new JsonSerializerOptions { DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull };

    public static void Map(WebApplication app, string dataDir)
    {
        drive = Path.Combine(Path.GetFullPath(dataDir), "onedrive");
        Directory.CreateDirectory(drive);
        app.Map("/v1.0/{**route}", async context => await (await Answer(context)).ExecuteAsync(context));
    }

    static async Task<IResult> Answer(HttpContext context)
    {
        // Raw target: Graph escapes '/' inside a path as %2F, and the item id and the path are unescaped apart.
        string route = context.Features.Get<IHttpRequestFeature>().RawTarget.Split('?')[0].Substring("/v1.0/".Length);
        string method = context.Request.Method;
        if (route.StartsWith("shares/"))
        {
            return Shared(route.Substring("shares/".Length), method);
        }
        string auth = context.Request.Headers.Authorization.ToString();
        if (!auth.StartsWith("Bearer ") || !Login.Valid(auth.Substring("Bearer ".Length)))
        {
            return Error(401, "InvalidAuthenticationToken", "Access token is empty or not valid.");
        }
        if (route == "me" && method == "GET")
        {
            return Json(new { id = Login.UserId, displayName = Login.Name, userPrincipalName = Login.Email, mail = Login.Email });
        }
        if (route == "me/drive" && method == "GET")
        {
            return Json(new { id = DriveId, driveType = "personal", owner = new { user = new { id = Login.UserId, displayName = Login.Name } } });
        }
        string prefix = "drives/" + DriveId + "/";
        if (!route.StartsWith(prefix))
        {
            return Error(404, "itemNotFound", "The resource could not be found.");
        }
        route = route.Substring(prefix.Length);
        if (route.StartsWith("special/") && method == "GET")
        {
            var folder = special.FirstOrDefault(s => s.Name == Uri.UnescapeDataString(route.Substring("special/".Length)).ToLowerInvariant());
            if (folder.Path == null)
            {
                return Error(404, "itemNotFound", "Item not found");
            }
            Directory.CreateDirectory(Full(folder.Path));
            return Json(Item(folder.Path));
        }
        if (!route.StartsWith("items/"))
        {
            return Error(404, "itemNotFound", "The resource could not be found.");
        }
        // items/{id}[/action] or items/{id}:/{path}:[/action]
        route = route.Substring("items/".Length);
        string path, action;
        int colon = route.IndexOf(":/");
        if (colon >= 0)
        {
            string rest = route.Substring(colon + 2);
            int end = rest.IndexOf(':');
            path = Join(PathOf(Uri.UnescapeDataString(route.Substring(0, colon))), end < 0 ? Uri.UnescapeDataString(rest) : Uri.UnescapeDataString(rest.Substring(0, end)));
            action = end < 0 ? "" : rest.Substring(end + 1).TrimStart('/');
        }
        else
        {
            string[] parts = route.Split('/', 2);
            path = PathOf(Uri.UnescapeDataString(parts[0]));
            action = parts.Length > 1 ? parts[1] : "";
        }
        if (path == null)
        {
            return Error(404, "itemNotFound", "Item not found");
        }
        string full = Full(path);
        bool exists = File.Exists(full) || Directory.Exists(full);
        switch (method + " " + action)
        {
            case "PUT content":
                bool created = !File.Exists(full);
                Directory.CreateDirectory(Path.GetDirectoryName(full));
                using (var file = File.Create(full))
                {
                    await context.Request.Body.CopyToAsync(file);
                }
                return Json(Item(path), statusCode: created ? 201 : 200);
        }
        if (!exists)
        {
            return Error(404, "itemNotFound", "Item not found");
        }
        switch (method + " " + action)
        {
            case "GET ":
                return Json(Item(path));
            case "DELETE ":
                if (Directory.Exists(full))
                {
                    Directory.Delete(full, true);
                }
                else
                {
                    File.Delete(full);
                }
                return Results.NoContent();
            case "GET children":
                if (!Directory.Exists(full))
                {
                    return Error(400, "invalidRequest", "The item is not a folder.");
                }
                return Json(new { value = Directory.EnumerateFileSystemEntries(full).OrderBy(e => e, StringComparer.Ordinal).Select(e => Item(Join(path, Path.GetFileName(e)))).ToArray() });
            case "POST children":
                using (var body = await JsonDocument.ParseAsync(context.Request.Body))
                {
                    string name = body.RootElement.GetProperty("name").GetString();
                    string child = Join(path, name);
                    if (File.Exists(Full(child)) || Directory.Exists(Full(child)))
                    {
                        return Error(409, "nameAlreadyExists", "An item with the same name already exists.");
                    }
                    Directory.CreateDirectory(Full(child));
                    return Json(Item(child), statusCode: 201);
                }
            case "GET content":
                return File.Exists(full) ? Results.File(full, "application/octet-stream") : Error(400, "invalidRequest", "The item is a folder.");
            case "POST copy":
                using (var body = await JsonDocument.ParseAsync(context.Request.Body))
                {
                    string target = PathOf(body.RootElement.GetProperty("parentReference").GetProperty("id").GetString());
                    if (target == null || !Directory.Exists(Full(target)))
                    {
                        return Error(404, "itemNotFound", "Item not found");
                    }
                    string name = body.RootElement.TryGetProperty("name", out var n) && n.GetString() != null ? n.GetString() : Path.GetFileName(full);
                    Copy(full, Full(Join(target, name)));
                    context.Response.Headers.Location = context.Request.Scheme + "://" + context.Request.Host + "/v1.0/monitor/" + Id(Join(target, name));
                    return Results.StatusCode(202);
                }
            case "POST createLink":
                using (var body = await JsonDocument.ParseAsync(context.Request.Body))
                {
                    string share = "s!" + Id(path);
                    string type = body.RootElement.GetProperty("type").GetString();
                    string scope = body.RootElement.TryGetProperty("scope", out var s) ? s.GetString() : "anonymous";
                    return Json(new
                    {
                        id = share, roles = new[] { type == "edit" ? "write" : "read" }, shareId = share,
                        link = new { type = type, scope = scope, webUrl = context.Request.Scheme + "://" + context.Request.Host + "/v1.0/shares/" + share + "/root" }
                    }, statusCode: 201);
                }
        }
        return Error(400, "invalidRequest", "Not supported by this stand-in: " + method + " " + action);
    }

    // An anonymous link: /shares/{shareId or u!base64(sharing url)}/root[/content], no token needed.
    static IResult Shared(string route, string method)
    {
        string content = "/root/content";
        bool wantsContent = route.EndsWith(content);
        if (!route.EndsWith("/root") && !wantsContent || method != "GET")
        {
            return Error(400, "invalidRequest", "Not supported by this stand-in.");
        }
        string token = Uri.UnescapeDataString(route.Substring(0, route.Length - (wantsContent ? content.Length : "/root".Length)));
        if (token.StartsWith("u!"))
        {
            try
            {
                string b64 = token.Substring(2).Replace('-', '+').Replace('_', '/').TrimEnd('=');
                string url = Encoding.UTF8.GetString(Convert.FromBase64String(b64.PadRight(b64.Length + (4 - b64.Length % 4) % 4, '=')));
                token = url.Substring(url.LastIndexOf('/') + 1);
            }
            catch (FormatException)
            {
                token = "";
            }
        }
        string path = token.StartsWith("s!") ? PathOf(token.Substring(2)) : null;
        if (path == null || !File.Exists(Full(path)) && !Directory.Exists(Full(path)))
        {
            return Error(404, "itemNotFound", "Item not found");
        }
        return wantsContent ? Results.File(Full(path), "application/octet-stream") : Json(Item(path));
    }

    static object Item(string path)
    {
        string full = Full(path);
        bool folder = Directory.Exists(full);
        var info = folder ? (FileSystemInfo)new DirectoryInfo(full) : new FileInfo(full);
        string parent = path.Contains('/') ? path.Substring(0, path.LastIndexOf('/')) : "";
        string specialName = special.FirstOrDefault(s => s.Path == path).Name;
        return new
        {
            id = Id(path),
            name = path == "" ? "root" : Path.GetFileName(full),
            size = folder ? 0 : ((FileInfo)info).Length,
            createdDateTime = new DateTimeOffset(info.CreationTimeUtc),
            lastModifiedDateTime = new DateTimeOffset(info.LastWriteTimeUtc),
            parentReference = path == "" ? null : new { driveId = DriveId, driveType = "personal", id = Id(parent), path = "/drive/root:" + (parent == "" ? "" : "/" + parent) },
            folder = folder ? new { childCount = Directory.EnumerateFileSystemEntries(full).Count() } : null,
            file = folder ? null : new { mimeType = "application/octet-stream" },
            specialFolder = specialName == null ? null : new { name = specialName },
            audio = folder ? null : Audio(full),
            root = path == "" ? new { } : null
        };
    }

    // A music file's audio facet, from its tags (duration in milliseconds); none for other files.
    static object Audio(string full)
    {
        try
        {
            using (var file = TagLib.File.Create(full))
            {
                return file.Properties.MediaTypes != TagLib.MediaTypes.Audio ? null : new
                {
                    title = file.Tag.Title, artist = file.Tag.FirstPerformer, album = file.Tag.Album, genre = file.Tag.FirstGenre,
                    duration = (long)file.Properties.Duration.TotalMilliseconds
                };
            }
        }
        catch (Exception)
        {
            return null;
        }
    }

    // Ids and paths: "root" is "", any other id is the base64url of its path ('/' between names).
    static string Id(string path)
    {
        return path == "" ? "root" : Convert.ToBase64String(Encoding.UTF8.GetBytes(path)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
    }

    static string PathOf(string id)
    {
        if (id == "root")
        {
            return "";
        }
        try
        {
            string b64 = id.Replace('-', '+').Replace('_', '/');
            string path = Encoding.UTF8.GetString(Convert.FromBase64String(b64.PadRight(b64.Length + (4 - b64.Length % 4) % 4, '=')));
            return Id(path) == id && Inside(path) ? path : null;
        }
        catch (FormatException)
        {
            return null;
        }
    }

    static string Join(string path, string name)
    {
        if (path == null)
        {
            return null;
        }
        string joined = string.Join("/", (path + "/" + name).Split('/', StringSplitOptions.RemoveEmptyEntries));
        return Inside(joined) ? joined : null;
    }

    static bool Inside(string path)
    {
        return path.Split('/').All(part => part != ".." && part != ".") && Path.GetFullPath(Full(path)).StartsWith(drive);
    }

    static string Full(string path)
    {
        return Path.Combine(drive, path);
    }

    static void Copy(string from, string to)
    {
        if (File.Exists(from))
        {
            File.Copy(from, to, true);
            return;
        }
        Directory.CreateDirectory(to);
        foreach (string entry in Directory.EnumerateFileSystemEntries(from))
        {
            Copy(entry, Path.Combine(to, Path.GetFileName(entry)));
        }
    }

    static IResult Error(int status, string code, string message)
    {
        return Json(new { error = new { code = code, message = message } }, status);
    }

    static IResult Json(object value, int statusCode = 200)
    {
        return Results.Json(value, options, statusCode: statusCode);
    }
}
