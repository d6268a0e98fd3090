// Stand-in for the EmbedIO 2.x package (Unosquare.Labs.EmbedIO): a web server with a Web API module whose controllers route
// by attributes ({name} segments bound to the method's parameters), serving through System.Net.HttpListener.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Unosquare.Labs.EmbedIO;
using Unosquare.Labs.EmbedIO.Constants;
using Unosquare.Labs.EmbedIO.Modules;

namespace Unosquare.Labs.EmbedIO.Constants
{
    public enum RoutingStrategy
    {
        Regex
    }

    public enum HttpVerbs
    {
        Any,
        Get,
        Post,
        Put,
        Delete
    }
}

namespace Unosquare.Net
{
    public class HttpContext : IHttpContext
    {
        public HttpContext(HttpListenerContext context)
        {
            Request = context.Request;
            Response = context.Response;
        }

        public HttpListenerRequest Request { get; }
        public HttpListenerResponse Response { get; }
    }
}

namespace Unosquare.Labs.EmbedIO
{
    public interface IHttpContext
    {
        HttpListenerRequest Request { get; }
        HttpListenerResponse Response { get; }
    }

    public abstract class WebModuleBase
    {
        // True when the module answered the request.
        internal abstract Task<bool> HandleRequestAsync(IHttpContext context, CancellationToken ct);
    }

    public class WebServer
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly List<WebModuleBase> modules = new List<WebModuleBase>();
        private string[] cors;

        // Listens on the address the start was given (PRINETOR_IP), so that devices on one machine each have their own; on all addresses without it.
        public WebServer(int port, RoutingStrategy strategy)
        {
            string host = Environment.GetEnvironmentVariable("PRINETOR_IP");
            listener.Prefixes.Add("http://" + (string.IsNullOrEmpty(host) ? "*" : host) + ":" + port + "/");
        }

        public void EnableCors(string origins, string headers, string methods)
        {
            cors = new[] { origins, headers, methods };
        }

        public void RegisterModule(WebModuleBase module)
        {
            modules.Add(module);
        }

        public T Module<T>() where T : WebModuleBase
        {
            return modules.OfType<T>().FirstOrDefault();
        }

        public async Task RunAsync(CancellationToken ct = default)
        {
            listener.Start();
            using (ct.Register(() => listener.Stop()))
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = await listener.GetContextAsync().ConfigureAwait(false);
                    }
                    catch (Exception)
                    {
                        if (!listener.IsListening)
                        {
                            break;
                        }
                        continue;
                    }
                    _ = Task.Run(() => HandleAsync(new Unosquare.Net.HttpContext(context), ct));
                }
            }
        }

        private async Task HandleAsync(IHttpContext context, CancellationToken ct)
        {
            try
            {
                bool handled = false;
                if (cors != null)
                {
                    context.Response.AddHeader("Access-Control-Allow-Origin", cors[0]);
                    context.Response.AddHeader("Access-Control-Allow-Headers", cors[1]);
                    context.Response.AddHeader("Access-Control-Allow-Methods", cors[2]);
                    handled = context.Request.HttpMethod == "OPTIONS";
                }
                foreach (WebModuleBase module in modules)
                {
                    if (handled)
                    {
                        break;
                    }
                    handled = await module.HandleRequestAsync(context, ct).ConfigureAwait(false);
                }
                if (!handled)
                {
                    context.Response.StatusCode = (int)HttpStatusCode.NotFound;
                }
            }
            catch (Exception)
            {
                try
                {
                    context.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
                }
                catch (Exception)
                {
                    // The answer had already begun.
                }
            }
            finally
            {
                try
                {
                    context.Response.Close();
                }
                catch (Exception)
                {
                    // The client went away.
                }
            }
        }
    }

    public static class Extensions
    {
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true, PropertyNameCaseInsensitive = true };

        public static Task<bool> JsonResponseAsync(this IHttpContext context, object data, CancellationToken ct = default)
        {
            return JsonResponseAsync(context, JsonSerializer.Serialize(data, data?.GetType() ?? typeof(object), options), ct);
        }

        // The text is already JSON.
        public static async Task<bool> JsonResponseAsync(this IHttpContext context, string json, CancellationToken ct = default)
        {
            byte[] body = Encoding.UTF8.GetBytes(json);
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.ContentLength64 = body.Length;
            await context.Response.OutputStream.WriteAsync(body, 0, body.Length, ct).ConfigureAwait(false);
            return true;
        }

        public static async Task<bool> BinaryResponseAsync(this IHttpContext context, Stream buffer, CancellationToken ct = default)
        {
            if (context.Response.ContentType == null)
            {
                context.Response.ContentType = "application/octet-stream";
            }
            if (buffer.CanSeek)
            {
                context.Response.ContentLength64 = buffer.Length - buffer.Position;
            }
            await buffer.CopyToAsync(context.Response.OutputStream, 81920, ct).ConfigureAwait(false);
            return true;
        }

        // A file that is not there answers 404.
        public static async Task<bool> FileResponseAsync(this IHttpContext context, FileInfo file, string contentType = "application/octet-stream", CancellationToken ct = default)
        {
            if (!file.Exists)
            {
                context.Response.StatusCode = (int)HttpStatusCode.NotFound;
                return true;
            }
            context.Response.ContentType = contentType;
            using (FileStream stream = file.OpenRead())
            {
                return await BinaryResponseAsync(context, stream, ct).ConfigureAwait(false);
            }
        }

        public static string RequestBody(this IHttpContext context)
        {
            using (var reader = new StreamReader(context.Request.InputStream, context.Request.ContentEncoding ?? Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        public static T ParseJson<T>(this IHttpContext context)
        {
            return JsonSerializer.Deserialize<T>(RequestBody(context), options);
        }
    }
}

namespace Unosquare.Labs.EmbedIO.Modules
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class WebApiHandlerAttribute : Attribute
    {
        public WebApiHandlerAttribute(HttpVerbs verb, string path)
        {
            Verb = verb;
            Path = path;
        }

        public HttpVerbs Verb { get; }
        public string Path { get; }
    }

    // A controller is made anew for each request it answers.
    public abstract class WebApiController : IHttpContext
    {
        protected WebApiController(IHttpContext context)
        {
            HttpContext = context;
        }

        public IHttpContext HttpContext { get; }
        public HttpListenerRequest Request => HttpContext.Request;
        public HttpListenerResponse Response => HttpContext.Response;
    }

    public class WebApiModule : WebModuleBase
    {
        private readonly List<Route> routes = new List<Route>();

        public void RegisterController<T>() where T : WebApiController
        {
            foreach (MethodInfo method in typeof(T).GetMethods(BindingFlags.Public | BindingFlags.Instance))
            {
                foreach (WebApiHandlerAttribute handler in method.GetCustomAttributes<WebApiHandlerAttribute>())
                {
                    routes.Add(new Route(typeof(T), method, handler));
                }
            }
        }

        internal override async Task<bool> HandleRequestAsync(IHttpContext context, CancellationToken ct)
        {
            foreach (Route route in routes)
            {
                Dictionary<string, string> values = route.Match(context.Request.HttpMethod, context.Request.Url.AbsolutePath);
                if (values == null)
                {
                    continue;
                }
                object[] arguments;
                try
                {
                    arguments = route.Method.GetParameters().Select(p => Bind(p, values, ct)).ToArray();
                }
                catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
                {
                    context.Response.StatusCode = (int)HttpStatusCode.BadRequest;
                    return true;
                }
                object controller = Activator.CreateInstance(route.Controller, context);
                object result;
                try
                {
                    result = route.Method.Invoke(controller, arguments);
                }
                catch (TargetInvocationException e)
                {
                    throw e.InnerException ?? e;
                }
                if (result is Task<bool> answered)
                {
                    return await answered.ConfigureAwait(false);
                }
                if (result is Task running)
                {
                    await running.ConfigureAwait(false);
                    return true;
                }
                return result is bool done ? done : true;
            }
            return false;
        }

        private static object Bind(ParameterInfo parameter, Dictionary<string, string> values, CancellationToken ct)
        {
            if (parameter.ParameterType == typeof(CancellationToken))
            {
                return ct;
            }
            string text;
            if (values.TryGetValue(parameter.Name, out text))
            {
                Type type = Nullable.GetUnderlyingType(parameter.ParameterType) ?? parameter.ParameterType;
                return type == typeof(Guid) ? Guid.Parse(text) : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            }
            if (parameter.HasDefaultValue)
            {
                return parameter.DefaultValue;
            }
            return parameter.ParameterType.IsValueType ? Activator.CreateInstance(parameter.ParameterType) : null;
        }

        private class Route
        {
            private readonly HttpVerbs verb;
            private readonly string[] segments;

            internal Route(Type controller, MethodInfo method, WebApiHandlerAttribute handler)
            {
                Controller = controller;
                Method = method;
                verb = handler.Verb;
                segments = Split(handler.Path);
            }

            internal Type Controller { get; }
            internal MethodInfo Method { get; }

            private static string[] Split(string path)
            {
                return path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            }

            // The values of the {name} segments, or null when the request is not for this route.
            internal Dictionary<string, string> Match(string httpMethod, string path)
            {
                if (verb != HttpVerbs.Any && !string.Equals(verb.ToString(), httpMethod, StringComparison.OrdinalIgnoreCase))
                {
                    return null;
                }
                string[] parts = Split(path);
                if (parts.Length != segments.Length)
                {
                    return null;
                }
                var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                for (int i = 0; i < parts.Length; i++)
                {
                    string part = Uri.UnescapeDataString(parts[i]);
                    string segment = segments[i];
                    if (segment.Length > 2 && segment[0] == '{' && segment[segment.Length - 1] == '}')
                    {
                        values[segment.Substring(1, segment.Length - 2)] = part;
                    }
                    else if (!string.Equals(segment, part, StringComparison.OrdinalIgnoreCase))
                    {
                        return null;
                    }
                }
                return values;
            }
        }
    }
}
