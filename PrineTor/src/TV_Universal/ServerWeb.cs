/*
 * Hosts an EmbedIO web server on port 11003 with regex routing, open CORS and one Web API
 * controller, and keeps it running until the parar token is cancelled.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Unosquare.Labs.EmbedIO;
using Unosquare.Labs.EmbedIO.Constants;
using Unosquare.Labs.EmbedIO.Modules;

namespace TV_Universal
{
    internal class ServerWeb
    {
        
        private WebServer server;
        internal static List<string> allowed = new List<string>();
        internal const int puerto = 11003;
        /// <summary>
        /// Cancelling this token ends the RunAsync call awaited in Run.
        /// </summary>
        internal System.Threading.CancellationTokenSource parar = new System.Threading.CancellationTokenSource();
        internal async Task Run()
        {
            try
            {
                // Each call to Run builds a new server and replaces the field.
                server = new WebServer(puerto, RoutingStrategy.Regex);

                // Accepts any origin, header and method.
                server.EnableCors("*", "*", "*");

                server.RegisterModule(new WebApiModule());
                server.Module<WebApiModule>().RegisterController<server.PathIA>();
                await server.RunAsync(parar.Token);
            }
            catch (Exception)
            {
                
            }
        }
    }
}
