// Stand-in for the online weather forecast service (GET /forecasts/closest) that can't be had here (no network).
// Serves plain or proxy-form requests from a CSV of forecasts by place; the nearest place answers.
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;

int port = 8090;
string data = Path.GetFullPath("forecasts.csv"); // default: forecasts.csv in the current folder
for (int i = 0; i + 1 < args.Length; i++)
{
    if (args[i] == "--port") port = int.Parse(args[++i]);
    else if (args[i] == "--data") data = Path.GetFullPath(args[++i]);
}
var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine($"Weather stand-in on http://127.0.0.1:{port}/ data={data}");
while (true)
{
    var client = await listener.AcceptTcpClientAsync();
    _ = Task.Run(() => Handle(client));
}

async Task Handle(TcpClient client)
{
    using (client)
    try
    {
        var stream = client.GetStream();
        var reader = new StreamReader(stream, Encoding.ASCII);
        string? requestLine = await reader.ReadLineAsync();
        if (string.IsNullOrEmpty(requestLine)) return;
        while (!string.IsNullOrEmpty(await reader.ReadLineAsync())) { } // skip headers (GET has no body)
        var parts = requestLine.Split(' ');
        string target = parts.Length > 1 ? parts[1] : "/";
        if (Uri.TryCreate(target, UriKind.Absolute, out var abs) && abs.Scheme.StartsWith("http"))
            target = abs.PathAndQuery;                 // proxy form: GET http://host/path?query HTTP/1.1
        int q = target.IndexOf('?');
        string path = q < 0 ? target : target[..q];
        string query = q < 0 ? "" : target[(q + 1)..];
        int status = 200;
        string body;
        if (parts[0] != "GET" || path.TrimEnd('/') != "/forecasts/closest")
        {
            status = 404;
            body = JsonSerializer.Serialize(new { success = false, error = new { code = "not_found", description = "Unknown path " + path }, response = Array.Empty<object>() });
        }
        else body = Forecast(query);
        Console.WriteLine($"{requestLine} -> {status}");
        byte[] bytes = Encoding.UTF8.GetBytes(body);
        string head = $"HTTP/1.1 {status} {(status == 200 ? "OK" : "Not Found")}\r\nContent-Type: application/json; charset=utf-8\r\n" +
                      $"Content-Length: {bytes.Length}\r\nConnection: close\r\n\r\n";
        await stream.WriteAsync(Encoding.ASCII.GetBytes(head));
        await stream.WriteAsync(bytes);
    }
    catch (Exception e) { Console.WriteLine("error: " + e.Message); }
}

string Forecast(string query)
{
    string p = "";
    foreach (var kv in query.Split('&'))
        if (kv.StartsWith("p=")) p = Uri.UnescapeDataString(kv[2..].Replace('+', ' '));
    var ll = p.Split(',');
    if (ll.Length != 2 || !TryNum(ll[0], out double lat) || !TryNum(ll[1], out double lon))
        return Fail("invalid_location", "Expected p=<lat>,<lon>, got '" + p + "'");
    // CSV: name,lat,lon,maxTempC,humidity,pressureMB,pop[,tz]; '#' comments and the header line are skipped.
    string[]? best = null;
    double bestD = double.MaxValue;
    foreach (var line in File.Exists(data) ? File.ReadAllLines(data) : [])
    {
        var f = line.Split(',').Select(s => s.Trim()).ToArray();
        if (line.TrimStart().StartsWith('#') || f.Length < 7 || !TryNum(f[1], out double plat) || !TryNum(f[2], out double plon)) continue;
        double d = Distance(lat, lon, plat, plon);
        if (d < bestD) { bestD = d; best = f; }
    }
    if (best == null) return Fail("no_data", "No forecast places in " + data);
    Console.WriteLine($"  p={lat},{lon} -> {best[0]} ({bestD:F0} km)");
    double N(int i) => TryNum(best[i], out double v) ? v : 0;
    return JsonSerializer.Serialize(new
    {
        success = true,
        error = (object?)null,
        response = new[] { new {
            loc = new Dictionary<string, double> { ["long"] = N(2), ["lat"] = N(1) },
            interval = "day",
            periods = new[] { new { maxTempC = N(3), humidity = N(4), pressureMB = N(5), pop = N(6) } },
            profile = new { tz = best.Length > 7 && best[7] != "" ? best[7] : "UTC" } } }
    });
}

static string Fail(string code, string description) =>
    JsonSerializer.Serialize(new { success = false, error = new { code, description }, response = Array.Empty<object>() });

static bool TryNum(string s, out double v) =>
    double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out v);

static double Distance(double lat1, double lon1, double lat2, double lon2) // great-circle km (haversine)
{
    double R(double x) => x * Math.PI / 180;
    double a = Math.Pow(Math.Sin(R(lat2 - lat1) / 2), 2) + Math.Cos(R(lat1)) * Math.Cos(R(lat2)) * Math.Pow(Math.Sin(R(lon2 - lon1) / 2), 2);
    return 6371 * 2 * Math.Asin(Math.Min(1, Math.Sqrt(a)));
}
