// Stands in for: the vendor's own servers and timeapi.io. licensing.example and product.example
// (the licence servers: they always refuse, nothing passes), updates.example (the appcast and the
// zip with the installer PeldaRa.exe that Updater starts) and timeapi.io (now, in a time zone).
using System.IO.Compression;
using System.Text;
using System.Text.RegularExpressions;

namespace Stubs;

static class Vendors
{
    public static void Map(WebApplication app, Store s)
    {
        var lic = app.MapGroup("").RequireHost("licensing.example");
        lic.MapPost("/api/checklicense", () => Results.Json(new { result = false, value = "Code Invalid" }));
        lic.MapPost("/api/issaleexists", () => Results.Json(new { result = false }));
        app.MapPost("/api/generatelicensekey", Store.Async(FreeKey)).RequireHost("product.example");

        var up = app.MapGroup("").RequireHost("updates.example");
        up.MapGet("/appcasts/peldara6.json", (HttpContext c) => Results.Json(new
        {
            s.Data.Update.Name,
            s.Data.Update.Version,
            DownloadURL = $"https://{c.Request.Host}/downloads/PeldaRa-{s.Data.Update.Version}.zip",
            MacDownloadURL = $"https://{c.Request.Host}/downloads/PeldaRa-{s.Data.Update.Version}-mac.zip",
        }));
        up.MapGet("/downloads/{file}", (string file) =>
            file == $"PeldaRa-{s.Data.Update.Version}.zip" || file == $"PeldaRa-{s.Data.Update.Version}-mac.zip"
                ? Results.File(Installer(s.Data.Update.Version), "application/zip", file)
                : Results.NotFound());

        app.MapGet("/api/Time/current/zone", Now).RequireHost("timeapi.io");
    }

    static async Task<IResult> FreeKey(HttpContext c)
    {
        var f = c.Request.HasFormContentType ? await c.Request.ReadFormAsync() : null;
        var email = f?["email"].ToString().Trim() ?? "";
        var reason = email == "" ? "An email address is required."
            : !Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$") ? $"'{email}' is not a valid email address."
            : $"No free licence key can be issued for {email}.";
        return Results.Json(new { result = false, reason });
    }

    /// <summary>A zip holding PeldaRa.exe: a shell script (mode 755) that logs its run next to itself.</summary>
    static byte[] Installer(string version)
    {
        using var ms = new MemoryStream();
        using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
        {
            var e = zip.CreateEntry("PeldaRa.exe");
            e.ExternalAttributes = Convert.ToInt32("100755", 8) << 16;
            using var w = new StreamWriter(e.Open(), new UTF8Encoding(false)) { NewLine = "\n" };
            w.WriteLine("#!/bin/sh");
            w.WriteLine($"# PeldaRa {version} installer (stand-in served by updates.example): nothing to install on this machine.");
            w.WriteLine($"echo \"PeldaRa {version} installer: done\"");
            w.WriteLine($"echo \"$(date -u +%Y-%m-%dT%H:%M:%SZ) PeldaRa {version} installer ran\" >> \"$(dirname \"$0\")/PeldaRa-installer.log\"");
        }
        return ms.ToArray();
    }

    static IResult Now(HttpContext c)
    {
        var name = c.Request.Query["timeZone"].ToString();
        TimeZoneInfo zone;
        try { zone = name.Equals("utc", StringComparison.OrdinalIgnoreCase) ? TimeZoneInfo.Utc : TimeZoneInfo.FindSystemTimeZoneById(name); }
        catch (Exception e) when (e is TimeZoneNotFoundException or InvalidTimeZoneException or ArgumentException)
        {
            return Results.Text("Invalid Timezone", statusCode: 400);
        }
        var t = TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, zone);
        return Results.Json(new
        {
            year = t.Year, month = t.Month, day = t.Day, hour = t.Hour, minute = t.Minute, seconds = t.Second, milliSeconds = t.Millisecond,
            dateTime = t.ToString("yyyy-MM-ddTHH:mm:ss.fffffff"), date = t.ToString("MM/dd/yyyy"), time = t.ToString("HH:mm"),
            timeZone = zone == TimeZoneInfo.Utc ? "UTC" : zone.Id, dayOfWeek = t.DayOfWeek.ToString(), dstActive = zone.IsDaylightSavingTime(t),
        });
    }
}
