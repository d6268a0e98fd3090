using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Graph;
using Microsoft.Identity.Client;
using Microsoft.Identity.Client.Extensibility;
using Microsoft.Kiota.Abstractions.Authentication;
using PrineTor;
using PrineTor.Helpers;
using Xamarin.DataModel;
using Xamarin.Forms;

namespace Xamarin.Helpers
{
    /// <summary>
    /// Cliente de Microsoft Graph (OneDrive) con la cuenta Microsoft del usuario: los tokens los da MSAL (App.PCA).
    /// </summary>
    public class AuthenticationHelper : IAccessTokenProvider
    {
        public static string[] Scopes = { "User.Read", "Files.ReadWrite" };

        public static GraphServiceClient GetAuthenticatedClient()
        {
            return new GraphServiceClient(new BaseBearerTokenAuthenticationProvider(new AuthenticationHelper()), Settings.UrlGraph);
        }

        /// <summary>Token de la cuenta guardada; si no hay cuenta (o caducó) se inicia sesión</summary>
        public static async Task<string> GetTokenForUserAsync()
        {
            AuthenticationResult authResult;
            IEnumerable<IAccount> accounts = await App.PCA.GetAccountsAsync();
            try
            {
                authResult = await App.PCA.AcquireTokenSilent(Scopes, accounts.FirstOrDefault()).ExecuteAsync();
            }
            catch (MsalUiRequiredException)
            {
                authResult = await App.PCA.AcquireTokenInteractive(Scopes).WithCustomWebUi(DependencyService.Get<ICustomWebUi>()).ExecuteAsync();
            }
            return authResult.AccessToken;
        }

        public static void SignOut()
        {
            Task.Run(async () =>
            {
                foreach (var user in await App.PCA.GetAccountsAsync())
                {
                    await App.PCA.RemoveAsync(user);
                }
            }).Wait();
            //sin cuenta no queda nadie con la sesion iniciada, como tras un fallo de login()
            NubeOneDrive.Instance.graphClient = null;
            NubeOneDrive.Instance.userId = null;
            NubeOneDrive.Instance.folder = null;
        }

        public AllowedHostsValidator AllowedHostsValidator { get; } = new AllowedHostsValidator();

        public Task<string> GetAuthorizationTokenAsync(Uri uri, Dictionary<string, object> additionalAuthenticationContext = null, CancellationToken cancellationToken = default)
        {
            return GetTokenForUserAsync();
        }
    }
}
