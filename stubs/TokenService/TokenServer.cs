// Stand-in for the app maker's token service, the backend at Settings:OblaDorBaseUrl that IVelvizaApi.GetToken
// calls: POST /token with "Authorization: Bearer <identity token>" is answered with the app's own token, a JWT
// whose sub and buyer_id are the identity token's subject, valid for an hour, signed (HS256) with a key made at
// start. No well-formed bearer JWT with a subject: 401; any other request: 404. Each answer is printed as a
// "[token service] ..." line. `dotnet run --project stubs/TokenService [url]` serves at the url given, else at the
// settings file's http://127.0.0.1:5080/, until Ctrl+C; tests start and stop it in-process (TokenServer.Start).
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.IdentityModel.Tokens;

namespace PriroNia.TokenService
{
    public static class TokenServer
    {
        public static void Main(string[] args)
        {
            var url = args.Length > 0 ? args[0] : "http://127.0.0.1:5080/";
            using var app = Start(url);
            Console.WriteLine("[token service] listening at " + url);
            app.WaitForShutdown();
        }

        /// <summary>Serves at the url until disposed.</summary>
        public static WebApplication Start(string url)
        {
            var key = new SymmetricSecurityKey(RandomNumberGenerator.GetBytes(32));
            var builder = WebApplication.CreateSlimBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls(url);
            var app = builder.Build();
            app.Run(context => Answer(context, key));
            app.Start();
            return app;
        }

        static async Task Answer(HttpContext context, SecurityKey key)
        {
            var request = context.Request;
            var handler = new JwtSecurityTokenHandler();
            string subject = null;

            if (request.Method != "POST" || request.Path != "/token")
                context.Response.StatusCode = 404;
            else if ((subject = SubjectOf(request.Headers.Authorization, handler)) == null)
                context.Response.StatusCode = 401;
            else
            {
                var token = new JwtSecurityToken(new JwtHeader(new SigningCredentials(key, SecurityAlgorithms.HmacSha256)), new JwtPayload
                {
                    ["sub"] = subject,
                    ["buyer_id"] = subject,
                    ["exp"] = DateTimeOffset.UtcNow.AddSeconds(3600).ToUnixTimeSeconds(),
                });
                await context.Response.WriteAsJsonAsync(new { access_token = handler.WriteToken(token), expires_in = 3600, token_type = "Bearer" });
            }
            Console.WriteLine($"[token service] {request.Method} {request.Path}: {context.Response.StatusCode}" + (subject != null ? " for " + subject : ""));
        }

        /// <summary>The subject of the bearer JWT in the Authorization header; null if there is none.</summary>
        static string SubjectOf(string authorization, JwtSecurityTokenHandler handler)
        {
            var bearer = authorization?.StartsWith("Bearer ") == true ? authorization.Substring(7) : null;
            try
            {
                return bearer != null && handler.CanReadToken(bearer) ? handler.ReadJwtToken(bearer).Subject : null;
            }
            catch (ArgumentException)
            {
                return null;
            }
        }
    }
}
