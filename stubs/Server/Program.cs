// Stand-in for the lab's server: the REST API that the LIMS phone app calls (sign-in, signed-in user,
// sign-out, password reset, can-connect, the GetLatest download and the SendCompleted upload). It is
// not the real server: it answers from the seed data that ships beside it (seed.json) and from what
// clients upload, which it keeps in <DataDir>/store.json.
// Settings (appsettings.json; each can be overridden on the command line, e.g. --DataDir /tmp/x):
//   Urls      where Kestrel listens (http://127.0.0.1:5080)
//   ApiKey    the X-ACL-Key the app sends (MainActivity's LIVE key)
//   SeedFile  seed data (seed.json)
//   DataDir   folder of store.json (data)
// Relative paths are taken from the content root: --contentRoot when given (itself relative to the
// current folder), else the folder of the built server (where appsettings.json and seed.json are copied).
// Start: dotnet run --project stubs/Server [-- --DataDir /tmp/x]
using LimsServer;

ServerApp.Build(args).Run();

namespace LimsServer
{
    public static class ServerApp
    {
        public const string AuthCookie = "LIMSAuth";
        public const string KeyHeader = "X-ACL-Key";

        public static WebApplication Build(string[] args)
        {
            var given = new ConfigurationBuilder().AddCommandLine(args).Build();
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions
            {
                Args = args,
                // A relative --contentRoot is taken from the current folder (the host alone would take it
                // from the binaries' folder).
                ContentRootPath = given["contentRoot"] is { } contentRoot ? Path.GetFullPath(contentRoot) : AppContext.BaseDirectory,
            });
            var cfg = builder.Configuration;
            var root = builder.Environment.ContentRootPath;
            var apiKey = cfg["ApiKey"] is { Length: > 0 } key ? key : throw new InvalidOperationException("Setting ApiKey is missing.");
            var store = Store.Open(Path.GetFullPath(cfg["SeedFile"] ?? "seed.json", root), Path.GetFullPath(cfg["DataDir"] ?? "data", root));

            var app = builder.Build();
            app.Logger.LogInformation("Store: {Path}", store.StorePath);

            app.UseExceptionHandler(a => a.Run(ctx => Write(ctx, 500, Envelope.Fail(ErrorCodes.ServerError, "Server error."))));
            // Answers the framework gives without a body (unknown route 404, wrong method 405, ...).
            app.UseStatusCodePages(s => Write(s.HttpContext, s.HttpContext.Response.StatusCode,
                Envelope.Fail(s.HttpContext.Response.StatusCode == 404 ? ErrorCodes.NotFound : s.HttpContext.Response.StatusCode)));
            app.Use(async (ctx, next) =>
            {
                await next();
                app.Logger.LogInformation("{Method} {Path} -> {Status}", ctx.Request.Method, ctx.Request.Path, ctx.Response.StatusCode);
            });
            // Every request carries X-ACL-Key: the key, or "key:token" once signed in.
            app.Use(async (ctx, next) =>
            {
                var header = ctx.Request.Headers[KeyHeader].ToString();
                if (header != apiKey && !header.StartsWith(apiKey + ":", StringComparison.Ordinal))
                {
                    await Write(ctx, 403, Envelope.Fail(ErrorCodes.InvalidApiKey));
                    return;
                }
                await next();
            });

            // The signed-in user: by the auth cookie, else by the token after ':' in X-ACL-Key.
            SeedUser? CurrentUser(HttpContext ctx) =>
                store.UserForSession(ctx.Request.Cookies[AuthCookie]) ?? store.UserForSession(HeaderToken(ctx));
            IResult NotSignedIn() => Reply(Envelope.Fail(ErrorCodes.NotSignedIn), 401);

            // E1 sign in: form UserName (the email), Password, Application.
            app.MapPost("api/account/mobilelogin/v1", async (HttpContext ctx) =>
            {
                var form = await ReadForm(ctx);
                var (code, token) = store.Login(form["UserName"], form["Password"], form["Application"]);
                if (token is null) return Reply(Envelope.Fail(code));
                ctx.Response.Cookies.Append(AuthCookie, token, new CookieOptions { Path = "/", HttpOnly = true, Secure = false, IsEssential = true });
                return Reply(Envelope.Ok(token));
            });

            // E2 the signed-in user's account.
            app.MapGet("api/account/getloggedinusermobile/v1/{app}", (HttpContext ctx, string app) =>
            {
                var user = CurrentUser(ctx);
                if (user is null) return NotSignedIn();
                return Reply(user.HasApp(app) ? Envelope.Ok(user.Account) : Envelope.Fail(ErrorCodes.AccountNotFound));
            });

            // E3 sign out: ends the session of the cookie and of the header token, expires the cookie.
            app.MapGet("api/account/mobilelogoff", (HttpContext ctx) =>
            {
                store.EndSession(ctx.Request.Cookies[AuthCookie]);
                store.EndSession(HeaderToken(ctx));
                ctx.Response.Cookies.Delete(AuthCookie, new CookieOptions { Path = "/", HttpOnly = true, Secure = false });
                return Reply(Envelope.Ok(true));
            });

            // E4 password reset; the email is the raw rest of the path ("@", "." and "+" included).
            app.MapPost("api/registrationlims/limsregisterpasswordreset/{*email}", (string? email) =>
            {
                var code = store.RequestPasswordReset(email);
                // The client reads this answer as a bool result, which cannot be null.
                return Reply(code == ErrorCodes.None ? Envelope.Ok(true) : Envelope.Fail(code) with { Result = false });
            });

            // E5 can connect: reached only past the key check.
            app.MapGet("api/system/canconnect", () => Reply(Envelope.Ok(true)));

            // E6 download: form LastSyncDate, empty for everything.
            app.MapPost("api/MobileLIMS/GetLatest", async (HttpContext ctx) =>
            {
                var user = CurrentUser(ctx);
                if (user is null) return NotSignedIn();
                string? raw = (await ReadForm(ctx))["LastSyncDate"];
                DateTime? since = null;
                if (!string.IsNullOrWhiteSpace(raw))
                {
                    if (!DateTime.TryParseExact(raw.Trim(), SyncDateFormats, System.Globalization.CultureInfo.InvariantCulture,
                            System.Globalization.DateTimeStyles.None, out var parsed))
                        return Reply(Envelope.Fail(ErrorCodes.BadRequest, $"LastSyncDate '{raw}' is not yyyy-MM-ddTHH:mm:ss.fff."), 400);
                    since = parsed;
                }
                return Reply(Envelope.Ok(store.GetLatest(user, since)));
            });

            // E7 upload: JSON LIMSUploadData. Result null, or the CoC numbers already held.
            app.MapPost("api/MobileLIMS/SendCompleted", async (HttpContext ctx) =>
            {
                var user = CurrentUser(ctx);
                if (user is null) return NotSignedIn();
                UploadData? data;
                try { data = await System.Text.Json.JsonSerializer.DeserializeAsync<UploadData>(ctx.Request.Body, Json.In); }
                catch (System.Text.Json.JsonException e) { return Reply(Envelope.Fail(ErrorCodes.BadRequest, "Invalid upload: " + e.Message), 400); }
                if (data is null) return Reply(Envelope.Fail(ErrorCodes.BadRequest, "Empty upload."), 400);
                var (code, message, duplicates) = store.Upload(user, data);
                return Reply(code == ErrorCodes.None ? Envelope.Ok(duplicates) : Envelope.Fail(code, message));
            });

            return app;
        }

        static readonly string[] SyncDateFormats =
            ["yyyy-MM-ddTHH:mm:ss.fff", "yyyy-MM-ddTHH:mm:ss", "yyyy-MM-ddTHH:mm", "dd-MM-yyyy HH:mm:ss", "dd/MM/yyyy HH:mm:ss"];

        static string? HeaderToken(HttpContext ctx)
        {
            var header = ctx.Request.Headers[KeyHeader].ToString();
            var colon = header.IndexOf(':');
            return colon < 0 ? null : header[(colon + 1)..];
        }

        static async Task<IFormCollection> ReadForm(HttpContext ctx) =>
            ctx.Request.HasFormContentType ? await ctx.Request.ReadFormAsync() : FormCollection.Empty;

        static IResult Reply(Envelope envelope, int status = 200) => Results.Json(envelope, Json.Out, statusCode: status);

        static Task Write(HttpContext ctx, int status, Envelope envelope)
        {
            ctx.Response.StatusCode = status;
            return ctx.Response.WriteAsJsonAsync(envelope, Json.Out);
        }
    }
}
