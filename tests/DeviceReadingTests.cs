using System.Diagnostics;
using System.Text;

namespace Irrigation.Tests;

/// <summary>
/// What the clock-bound tests need. BOM grids for the test day (2001-06-15) in web/DataForSolarRadiation, written with
/// ncgen and removed afterwards: every cell holds 99 except the one that clsSolarRadiation's index arithmetic picks for
/// latitude -27.47, longitude 153.02 (lat index 679 - round(16.48 / 0.05) = 349, lon index (40.97 / 0.05) = 819).
/// And private copies of the site whose clock runs from a given moment (Debian's faketime on its own
/// fastcgi-mono-server4 and nginx), so the shared site keeps its real clock. (The shared site can't be moved through
/// libfaketime's FAKETIME_TIMESTAMP_FILE: that needs FAKETIME_DONT_FAKE_MONOTONIC, under which libfaketime 0.9.10's
/// clock_nanosleep breaks Mono's monotonic sleeps: EINVAL aborts the runtime, or the sleep hangs.)
/// </summary>
public sealed class ClockedSites : IDisposable
{
    public const string Day = "20010615";
    private static readonly string Web = Path.Combine(SiteFixture.Root, "web");
    private readonly List<string> files = new();
    private readonly List<Action> stops = new();
    private readonly Dictionary<DateTime, string> sites = new();

    public ClockedSites()
    {
        // 691 x 886 cells, as the BOM grids: 4.9 MB of doubles and 2.4 MB of floats, over the size thresholds.
        Grid($"IDCKZSDAT0_{Day}_dailyExposure.nc", "solar_exposure", "double", 20, false);
        Grid($"IDCKZNDA90_tmin_mean_r005_{Day}_{Day}.nc", "tmin", "float", 18, true);
        Grid($"IDCKZXDA90_tmax_mean_r005_{Day}_{Day}.nc", "tmax", "float", 30, true);
    }

    /// <summary>A grid; a small one (compressed netCDF-4) stays under the size thresholds, as an incomplete file.</summary>
    public void Grid(string name, string variable, string type, int value, bool withTime, bool small = false)
    {
        var cdl = new StringBuilder("netcdf grid {\ndimensions:\n");
        cdl.Append(withTime ? " time = 1 ;\n" : "").Append(" lat = 691 ;\n lon = 886 ;\nvariables:\n");
        cdl.Append(withTime ? " double time(time) ;\n" : ""); // so the grid is variable 1 in the temperature files
        cdl.Append($" {type} {variable}({(withTime ? "time, " : "")}lat, lon) ;\n {variable}:_FillValue = 99{(type == "float" ? ".f" : ".")} ;\n{(small ? $" {variable}:_DeflateLevel = 9 ;\n" : "")}data:\n");
        cdl.Append(withTime ? " time = 0 ;\n" : "").Append($" {variable} = ");
        for (int i = 0; i < 349 * 886 + 819; i++)
            cdl.Append("_,"); // fill values up to the cell; ncgen fills the rest
        cdl.Append(value).Append(" ;\n}\n");
        string cdlFile = Path.GetTempFileName(), path = Path.Combine(Web, "DataForSolarRadiation", name);
        File.WriteAllText(cdlFile, cdl.ToString());
        files.Add(path);
        Run("ncgen", "-k", small ? "nc4" : "classic", "-o", path, cdlFile);
        File.Delete(cdlFile);
    }

    private static void Run(string program, params string[] args)
    {
        using var process = Process.Start(new ProcessStartInfo(program, args) { RedirectStandardError = true });
        string error = process.StandardError.ReadToEnd();
        process.WaitForExit();
        Assert.True(process.ExitCode == 0, program + ": " + error);
    }

    private static int FreePort()
    {
        var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        listener.Start();
        int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>The base URL of a copy of the site whose clock starts at the given UTC+10 time.</summary>
    public string At(DateTime utcPlus10)
    {
        if (sites.TryGetValue(utcPlus10, out string url))
            return url;
        string dir = Directory.CreateTempSubdirectory("h8site").FullName;
        foreach (string sub in new[] { "logs", "run", "tmp" })
            Directory.CreateDirectory(Path.Combine(dir, sub));
        int http = FreePort(), fastcgi = FreePort();
        File.WriteAllText(Path.Combine(dir, "nginx.conf"), $@"worker_processes 1; pid run/nginx.pid; error_log logs/error.log; daemon on;
events {{ worker_connections 64; }}
http {{ access_log off; client_body_temp_path run/body; fastcgi_temp_path run/fastcgi; proxy_temp_path run/proxy;
  uwsgi_temp_path run/uwsgi; scgi_temp_path run/scgi;
  server {{ listen 127.0.0.1:{http};
    location / {{ root {Web}; fastcgi_pass 127.0.0.1:{fastcgi}; include /etc/nginx/fastcgi_params; fastcgi_param PATH_INFO """";
      fastcgi_param SCRIPT_FILENAME $document_root$fastcgi_script_name; }} }} }}
");
        var info = new ProcessStartInfo("faketime", new[] { "-f", "@" + utcPlus10.AddHours(-10).ToString("yyyy-MM-dd HH:mm:ss"),
            "fastcgi-mono-server4", "/applications=/:" + Web + "/", "/socket=tcp:127.0.0.1:" + fastcgi })
        { RedirectStandardOutput = true, RedirectStandardError = true };
        info.Environment["MONO_IOMAP"] = "all";
        info.Environment["TMPDIR"] = Path.Combine(dir, "tmp"); // its own compiled pages
        info.Environment["TZ"] = "UTC";
        info.Environment["NO_FAKE_STAT"] = "1"; // file times stay real for ASP.NET's change watching
        var server = Process.Start(info);
        server.OutputDataReceived += (_, _) => { };
        server.ErrorDataReceived += (_, _) => { };
        server.BeginOutputReadLine();
        server.BeginErrorReadLine();
        stops.Add(() => { server.Kill(entireProcessTree: true); server.WaitForExit(); });
        Run("nginx", "-p", dir + "/", "-c", Path.Combine(dir, "nginx.conf"));
        stops.Add(() => Run("nginx", "-p", dir + "/", "-c", Path.Combine(dir, "nginx.conf"), "-s", "stop"));
        stops.Add(() => Directory.Delete(dir, true));
        url = $"http://127.0.0.1:{http}/";
        using var client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
        for (int i = 0; i < 240; i++)
        {
            try
            {
                if (client.GetAsync(url + "Login.aspx").Result.IsSuccessStatusCode)
                    break;
            }
            catch (AggregateException) { }
            Thread.Sleep(500);
        }
        return sites[utcPlus10] = url;
    }

    public void Dispose()
    {
        foreach (Action stop in stops)
            stop();
        foreach (string file in files)
            File.Delete(file);
    }
}

[Collection("site")]
public class DeviceReadingTests : IClassFixture<ClockedSites>
{
    private readonly ClockedSites clocked;
    private static readonly DateTime DayClock = new(2001, 6, 15, 12, 0, 0), NightClock = new(2001, 6, 15, 3, 0, 0); // UTC+10, the code's clock

    // Field of every test device: refill point 40, planted 5 days ago (initial phase of 30 days: Kc 0.5, root depth
    // 0.3), depletion 0.5, effective area 2, soil total available water 100, 4 output holes with a flow of 2.5.
    // The site sits on Brisbane of stubs/Weather/forecasts.csv: maxTempC 29, humidity 65, pressureMB 1013, pop 20.
    // By hand, with Rs 20, Tmax 30, Tmin 18, T 29, RH 65, P 101.3, Ts 28:
    //   Turc = 0.013 * (23.89 * 20 + 50) * 24 / (15 + 24) = 4.2224
    //   Es = (0.6108 e^(17.27*18/255.3) + 0.6108 e^(17.27*30/267.3)) / 2 = (2.06399 + 4.24307) / 2 = 3.15353
    //   Y = 2.501 - 0.00236 * 28 = 2.43492, M = 0.0016286 * 101.3 / Y = 0.067755, a = 4098 * Es / 266.3^2 = 0.182233
    //   Rn = -0.09*30 + 0.203*18 - 0.101*65 + 0.687*20 + 3.97 = 12.099
    //   Priestley-Taylor = 1.26 * a * Rn / ((a + M) * Y) = 4.56398 = ETo (the larger)
    //   amount = (4.56398 * 0.5 + 100 * 0.5 * 0.3) * 2 = 34.564, time = 34.564 / (4 * 2.5) * 60 = 207.384 minutes
    private const decimal Amount = 34.56m, Time = 207.38m;

    private static object Sql(string sql) => SiteFixture.Sql(sql);

    private static string NewDevice(bool siteActive = true)
    {
        string n = "h8" + Guid.NewGuid().ToString("N")[..10];
        Sql($@"WITH c AS (INSERT INTO client_master (client_name, clientisactive) VALUES ('{n}', true) RETURNING client_id),
            s AS (INSERT INTO site_master (site_name, latitude, longitude, client_id, siteisactive)
                  SELECT '{n}', '-27.47', '153.02', client_id, {siteActive} FROM c RETURNING site_id, client_id),
            cr AS (INSERT INTO crop_master (crop_name, initial_groth_phase, middle_groth_phase, mature_groth_phase, maximum_lifecycle,
                   initial_root_depth, middle_root_depth, mature_root_depth, initial_crop_coefficient, middle_crop_coefficient,
                   mature_crop_coefficient, depletion_factor, effictiv_area)
                   VALUES ('{n}', 30, 60, 90, 120, 0.3, 0.6, 0.9, 0.5, 1.0, 0.8, 0.5, 2) RETURNING crop_id),
            so AS (INSERT INTO soil_type_master (soil_type, total_available_water, readily_available_water) VALUES ('{n}', 100, 50) RETURNING soil_type_id),
            it AS (INSERT INTO irrigation_type_master (irrigation_type, output_holes) VALUES ('{n}', 4) RETURNING irrigation_type_id),
            f AS (INSERT INTO field_master (field_name, planting_date, refill_point, client_id, site_id, crop_id, soil_type_id,
                  irrigation_type_id, irrigation_flow, field_status)
                  SELECT '{n}', CURRENT_DATE - 5, 40, client_id, site_id, crop_id, soil_type_id, irrigation_type_id, 2.5, true FROM s, cr, so, it)
            INSERT INTO device_master (device_name, imei, client_id, site_id) SELECT '{n}', '{n}', client_id, site_id FROM s");
        return n;
    }

    public DeviceReadingTests(ClockedSites clocked) => this.clocked = clocked;

    /// <summary>A device's call to the shared site, or to a copy of it whose clock starts at the given UTC+10 time.</summary>
    private string Post(string query, DateTime? clock = null) =>
        new Browser().Get((clock == null ? SiteFixture.BaseUrl : clocked.At(clock.Value)) + "postdata.aspx?" + query);

    private string Reading(string imei, double bus1, DateTime? clock = null) =>
        Post($"IMEI={imei}&Bus1={bus1}&Bus2=2.5&Bus3=3&Bus4=4", clock);

    private static object Recipe(string table, string column, string imei) =>
        Sql($"SELECT {column} FROM {table} WHERE site = (SELECT site_id FROM device_master WHERE imei = '{imei}') ");

    [Fact]
    public void DayReadingUnderRefillPointWritesRecipe()
    {
        string imei = NewDevice();
        Assert.Equal("Sucesssucess", Reading(imei, 25, DayClock));
        Assert.Equal(true, Sql($"SELECT devicestatus FROM device_master WHERE imei = '{imei}'"));
        Assert.Equal("25|2.5|3|4", Sql($"SELECT concat_ws('|', bus_1_reading, bus_2_reading, bus_3_reading, bus_4_reading) FROM device_current_data WHERE imei = '{imei}'"));
        Assert.Equal("29|65|101.3|20|30|18|20|4.2224|4.564", Sql(
            $"SELECT concat_ws('|', temp, rh, pressure, rainfall, tmax, tmin, solarradiation, round(turceto::numeric, 4), round(tayloreto::numeric, 3)) FROM api_data WHERE imei = '{imei}'"));
        Assert.Equal($"Recent|25.00|40.00|29.00|20.00|4.56|{Amount}|{Time}|30.00|18.00|20.00|{imei}", Recipe("current_recipes",
            "concat_ws('|', status, moisture_content, refill_point, temprature, rainfall, evapotranspiration, irrigation_amount, irrigation_time, rtmax, rtmin, rsolarradiation, dimei)", imei));
    }

    [Fact]
    public void DayReadingsInARowAllAnswerAndWriteTheirRecipes()
    {
        foreach (string imei in Enumerable.Range(0, 5).Select(_ => NewDevice()).ToList())
        {
            Assert.Equal("Sucesssucess", Reading(imei, 25, DayClock));
            Assert.NotNull(Recipe("current_recipes", "recipe_id", imei));
        }
    }

    [Fact]
    public void CallWithoutImeiOrBusValueIsRefused()
    {
        Assert.Equal("IMEI Required !!", Post("Bus1=1&Bus2=2&Bus3=3&Bus4=4"));
        Assert.Equal("Bus1 Required !!", Post("IMEI=x&Bus1=&Bus2=2&Bus3=3&Bus4=4"));
        Assert.Equal("Bus2 Required !!", Post("IMEI=x&Bus1=1&Bus3=3&Bus4=4"));
        Assert.Equal("Bus3 Required !!", Post("IMEI=x&Bus1=1&Bus2=2&Bus4=4"));
        Assert.Equal("Bus4 Required !!", Post("IMEI=x&Bus1=1&Bus2=2&Bus3=3"));
    }

    [Fact]
    public void UnknownImeiIsAnsweredAndLogged()
    {
        string imei = "h8none" + Guid.NewGuid().ToString("N")[..8];
        Assert.Equal("IMEI dose not exist!!", Reading(imei, 30));
        Assert.Equal("IMEI dose not exist!!", Sql($"SELECT string_agg(log_desc::text, ',') FROM api_log WHERE imei = '{imei}'"));
    }

    [Fact]
    public void InactiveSiteKeepsReadingsButWritesNoRecipe()
    {
        string imei = NewDevice(siteActive: false);
        Assert.Equal("Either Field OR Site is inactive", Reading(imei, -5));
        Assert.Equal(DBNull.Value, Sql($"SELECT devicestatus FROM device_master WHERE imei = '{imei}'")); // NULL for a negative Bus1
        Assert.Equal("Either Field OR Site is inactive", Reading(imei, 12));
        Assert.Equal(true, Sql($"SELECT devicestatus FROM device_master WHERE imei = '{imei}'"));
        Assert.Equal(12.0, Sql($"SELECT bus_1_reading FROM device_current_data WHERE imei = '{imei}'"));
        Assert.Equal("-5", Sql($"SELECT string_agg(bus_1_reading::text, ',') FROM device_historical_data WHERE imei = '{imei}'"));
        Assert.Equal(0L, Sql($"SELECT count(*) FROM api_data WHERE imei = '{imei}'"));
        Assert.Null(Recipe("current_recipes", "recipe_id", imei));
    }

    [Fact]
    public void MoistureOfZeroWritesNoRecipe()
    {
        string imei = NewDevice();
        Assert.Equal("Moisture Content is less than or equal to zero so Recipe not generated !!sucess", Reading(imei, 0));
        Assert.Null(Recipe("current_recipes", "recipe_id", imei));
        Assert.Null(Recipe("historical_recipes", "historical_recipe_id", imei));
    }

    [Fact]
    public void DayReadingAtRefillPointMovesRecipeToHistory()
    {
        string imei = NewDevice();
        Reading(imei, 25, DayClock);
        Assert.Equal("sucess", Reading(imei, 40, DayClock));
        Assert.Null(Recipe("current_recipes", "recipe_id", imei));
        Assert.Equal($"40.00|{Amount}|{Time}", Recipe("historical_recipes", "concat_ws('|', moisture_content, irrigation_amount, irrigation_time)", imei));
    }

    [Fact]
    public void NightReadingWritesHistoricalRecipe()
    {
        string imei = NewDevice(), other = NewDevice();
        Reading(other, 25, DayClock);
        Assert.Equal("Sucesssucess", Reading(imei, 30, NightClock));
        Assert.NotNull(Recipe("current_recipes", "recipe_id", other)); // other sites keep their recipes
        Assert.Null(Recipe("current_recipes", "recipe_id", imei));
        Assert.Equal($"Recent|30.00|40.00|{Amount}|{Time}", Recipe("historical_recipes",
            "concat_ws('|', status, moisture_content, refill_point, irrigation_amount, irrigation_time)", imei));
        Reading(other, 30, NightClock); // its current recipe goes to history beside the night one
        Assert.Null(Recipe("current_recipes", "recipe_id", other));
        Assert.Equal(2L, Recipe("historical_recipes", "count(*)", other));
    }

    [Fact]
    public void DayReadingBetweenMiddleAndMaturePhaseUsesMaturePhase()
    {
        string imei = NewDevice();
        Sql($"UPDATE field_master SET planting_date = CURRENT_DATE - 70 WHERE field_name = '{imei}'"); // Kc 0.8, root depth 0.9
        Assert.Equal("Sucesssucess", Reading(imei, 25, DayClock));
        Assert.Equal("97.30|583.81", Recipe("current_recipes", "concat_ws('|', irrigation_amount, irrigation_time)", imei));
    }

    [Fact]
    public void FailedForecastWritesNoRecipe()
    {
        string imei = NewDevice(), csv = Path.Combine(SiteFixture.Root, "stubs/Weather/forecasts.csv"), places = File.ReadAllText(csv);
        clocked.At(DayClock);
        File.WriteAllText(csv, ""); // no places: the stand-in answers success false
        try { Assert.Equal("Response fail from API", Reading(imei, 25, DayClock)); }
        finally { File.WriteAllText(csv, places); }
        Assert.Null(Recipe("current_recipes", "recipe_id", imei));
        Assert.Equal(0L, Sql($"SELECT count(*) FROM api_data WHERE imei = '{imei}'"));
    }

    [Fact]
    public void SmallGridsOfTheDayGiveWayToTheDayBefore()
    {
        string imei = NewDevice(), day = "20010616";
        clocked.Grid($"IDCKZSDAT0_{day}_dailyExposure.nc", "solar_exposure", "double", 10, false, true);
        clocked.Grid($"IDCKZNDA90_tmin_mean_r005_{day}_{day}.nc", "tmin", "float", 10, true, true);
        clocked.Grid($"IDCKZXDA90_tmax_mean_r005_{day}_{day}.nc", "tmax", "float", 10, true, true);
        Assert.Equal("Sucesssucess", Reading(imei, 25, new DateTime(2001, 6, 16, 12, 0, 0)));
        Assert.Equal($"{Amount}|{Time}|30.00|18.00|20.00", Recipe("current_recipes",
            "concat_ws('|', irrigation_amount, irrigation_time, rtmax, rtmin, rsolarradiation)", imei));
    }
}
