// Stand-in for the app's backend: HTTPS on localhost with a certificate from the test CA in this
// folder, the fixed path the client posts to, one request key per call. Backend.cs does the work.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Server
{
    public static class Program
    {
        public const string BasePath = "/engelmobile/json/";

        public static void Main(string[] args)
        {
            int port = 5443;
            string data = Path.Combine(AppContext.BaseDirectory, "data.json");
            int sessionSeconds = 3600;
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--port": port = int.Parse(args[++i]); break;
                    case "--data": data = args[++i]; break;
                    case "--session-seconds": sessionSeconds = int.Parse(args[++i]); break;
                }
            }
            var app = Create(new Backend(File.ReadAllText(data), TimeSpan.FromSeconds(sessionSeconds)), port);
            Console.WriteLine($"server stand-in on https://localhost:{port}{BasePath}");
            app.Run();
        }

        /// <summary>Builds the server for a backend on a port of this machine.</summary>
        public static WebApplication Create(Backend backend, int port)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.ClearProviders();
            var certificate = X509Certificate2.CreateFromPemFile(Path.Combine(AppContext.BaseDirectory, "server.pem"), Path.Combine(AppContext.BaseDirectory, "server.key"));
            builder.WebHost.ConfigureKestrel(kestrel =>
            {
                kestrel.Limits.MaxRequestBodySize = 100 * 1024 * 1024;
                kestrel.ListenLocalhost(port, listen => listen.UseHttps(certificate));
            });
            builder.Services.Configure<FormOptions>(form =>
            {
                form.ValueLengthLimit = int.MaxValue;
                form.MultipartBodyLengthLimit = 100 * 1024 * 1024;
            });
            var app = builder.Build();
            app.Run(context => Answer(backend, context));
            return app;
        }

        private static async Task Answer(Backend backend, HttpContext context)
        {
            string path = context.Request.Path.Value ?? string.Empty;
            if (!path.StartsWith(BasePath, StringComparison.Ordinal))
            {
                context.Response.StatusCode = 404;
                return;
            }
            string key = path.Substring(BasePath.Length).TrimEnd('?');
            var form = context.Request.HasFormContentType ? await context.Request.ReadFormAsync() : null;
            string answer = backend.Handle(key, name => form != null && form.TryGetValue(name, out var value) ? value.ToString() : null);
            context.Response.StatusCode = 200;
            context.Response.ContentType = "application/json; charset=utf-8";
            await context.Response.WriteAsync(answer);
        }
    }
}
