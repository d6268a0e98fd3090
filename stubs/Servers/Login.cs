// Stand-in for the Microsoft sign-in (login.microsoftonline.com, Microsoft identity platform v2.0) as MSAL (Microsoft.Identity.Client)
// uses it for App.PCA: authorize and token for one local account, signed in with no password. The access tokens it gives are the
// ones the OneDrive stand-in takes; they are kept in its folder under the data folder, so they outlive a restart.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

public static class Login
{
    public const string UserId = "00000000-0000-0000-66f3-3332eca7ea81";
    public const string TenantId = "9188040d-6c67-4c5b-b112-36a304b66dad";
    public const string Email = "usuario@prinetor.local";
    public const string Name = "Usuario PrineTor";

    static readonly ConcurrentDictionary<string, bool> codes = new ConcurrentDictionary<string, bool>();
    static readonly ConcurrentDictionary<string, bool> tokens = new ConcurrentDictionary<string, bool>();
    static string file;

    /// <summary>True for an access token this sign-in gave.</summary>
    public static bool Valid(string token)
    {
        return token != null && token.StartsWith("at.") && tokens.ContainsKey(token);
    }

    public static void Map(WebApplication app, string dataDir)
    {
        string folder = Path.Combine(dataDir, "login");
        Directory.CreateDirectory(folder);
        file = Path.Combine(folder, "tokens");
        if (File.Exists(file))
        {
            foreach (string token in File.ReadAllLines(file))
            {
                tokens[token] = true;
            }
        }

        // The sign-in page: the one account signs in at once and the browser goes back to the app with a code.
        app.MapGet("/{tenant}/oauth2/v2.0/authorize", (HttpRequest request) =>
        {
            string code = "code." + Guid.NewGuid().ToString("N");
            codes[code] = true;
            string redirect = request.Query["redirect_uri"];
            return Results.Redirect(redirect + (redirect.Contains('?') ? "&" : "?") + "code=" + code + "&state=" + Uri.EscapeDataString(request.Query["state"].ToString()));
        });

        app.MapPost("/{tenant}/oauth2/v2.0/token", async (HttpRequest request) =>
        {
            var form = await request.ReadFormAsync();
            string grant = form["grant_type"];
            string given = grant == "refresh_token" ? form["refresh_token"] : form["code"];
            bool known = grant == "refresh_token" ? tokens.ContainsKey(given ?? "") : codes.TryRemove(given ?? "", out _);
            if (!known)
            {
                return Results.Json(new { error = "invalid_grant", error_description = "The code or refresh token is not valid." }, statusCode: 400);
            }
            string access = Keep("at." + Guid.NewGuid().ToString("N"));
            string refresh = Keep("rt." + Guid.NewGuid().ToString("N"));
            string issuer = request.Scheme + "://" + request.Host + "/" + TenantId + "/v2.0";
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            string idToken = Part(new { alg = "none", typ = "JWT" }) + "." + Part(new
            {
                aud = form["client_id"].ToString(), iss = issuer, iat = now, nbf = now, exp = now + 3600,
                name = Name, preferred_username = Email, oid = UserId, sub = UserId, tid = TenantId, ver = "2.0"
            }) + ".";
            string scope = string.Join(" ", form["scope"].ToString().Split(' ').Where(s => s != "openid" && s != "profile" && s != "offline_access"));
            return Results.Json(new
            {
                token_type = "Bearer", scope = scope, expires_in = 3600, ext_expires_in = 3600,
                access_token = access, refresh_token = refresh, id_token = idToken,
                client_info = Part(new { uid = UserId, utid = TenantId })
            });
        });
    }

    static string Keep(string token)
    {
        tokens[token] = true;
        lock (tokens)
        {
            File.AppendAllText(file, token + "\n");
        }
        return token;
    }

    static string Part(object value)
    {
        return Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonSerializer.Serialize(value))).TrimEnd('=').Replace('+', '-').Replace('/', '_');
    }
}
