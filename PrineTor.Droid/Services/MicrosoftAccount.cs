using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Identity.Client;
using Microsoft.Identity.Client.Extensibility;
using PrineTor.Helpers;

namespace PrineTor.Droid.Services
{
    /// <summary>
    /// The Microsoft account (App.PCA): MSAL signing in at the authority in Settings.UrlLogin, its token cache kept in the
    /// data folder as Android keeps it. There is no browser here, so this class plays it for the sign-in page: it opens the
    /// authorize address and hands MSAL the address the sign-in redirects to.
    /// </summary>
    public class MicrosoftAccount : ICustomWebUi
    {
        const string ClientId = "5b9d9a2e-6c1f-4e0b-9a34-2f8f3c1d7e61";

        public static IPublicClientApplication Build()
        {
            var pca = PublicClientApplicationBuilder.Create(ClientId)
                .WithAuthority(Settings.UrlLogin)
                .WithInstanceDiscovery(false)
                .WithRedirectUri("msal" + ClientId + "://auth")
                .Build();
            string cache = Path.Combine(Folders.Files, "msal.cache");
            pca.UserTokenCache.SetBeforeAccess(args =>
            {
                if (File.Exists(cache))
                {
                    args.TokenCache.DeserializeMsalV3(File.ReadAllBytes(cache));
                }
            });
            pca.UserTokenCache.SetAfterAccess(args =>
            {
                if (args.HasStateChanged)
                {
                    File.WriteAllBytes(cache, args.TokenCache.SerializeMsalV3());
                }
            });
            return pca;
        }

        public async Task<Uri> AcquireAuthorizationCodeAsync(Uri authorizationUri, Uri redirectUri, CancellationToken cancellationToken)
        {
            await Xamarin.Essentials.Launcher.TryOpenAsync(authorizationUri);
            using (var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }))
            {
                var response = await http.GetAsync(authorizationUri, cancellationToken);
                return response.Headers.Location;
            }
        }
    }
}
