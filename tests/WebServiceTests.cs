/*
 * Seeds one user, group, site, two devices, a field, current and historical readings and two
 * recipes, then drives the web service with form posts and checks its answers. Every test goes
 * through Call, which runs the seeding first, posts the fields and returns the text of the XML
 * string answer. Rows parses that text as a JSON array of row objects. The tests match the
 * service's message texts and dd/MM/yyyy dates exactly, so a change of wording or date format on
 * the server fails them.
 */
using System.Text.Json;
using System.Xml.Linq;

namespace Irrigation.Tests;

/// <summary>The phone app's web service (Expert365.asmx), called as the app calls it: form fields posted to /Expert365.asmx/Method.</summary>
[Collection("site")]
public class WebServiceTests
{
    // One user in a group holding one site with two devices, one field, two recipes, current and historical readings.
    private static readonly string Name = "ws-" + Guid.NewGuid().ToString("N").Substring(0, 8);
    /// <summary>
    /// Lazy runs the insert at most once per run, whichever test calls first; if the insert throws,
    /// Lazy keeps that exception and every later test rethrows it.
    /// </summary>
    private static readonly Lazy<bool> Data = new(() =>
    {
        // One statement whose CTEs pass generated ids on through RETURNING; the device and reading
        // joins give two devices with one current row each and 2 × 3 = 6 historical rows, and the
        // series gives recipes with moisture 31 and 32.
        SiteFixture.Sql($@"
WITH cl AS (INSERT INTO client_master (client_name, clientisactive) VALUES ('{Name}', true) RETURNING client_id),
us AS (INSERT INTO user_master (user_name, user_pwd, email_id, client_id, userisactive)
       SELECT '{Name}', encryptbypassphrase('PASSPHRASE_PLACEHOLDER', 'pw-{Name}'), '{Name}@localhost', client_id, true FROM cl RETURNING user_id),
si AS (INSERT INTO site_master (site_name, latitude, longitude, client_id, siteisactive) SELECT '{Name}', '-33.8', '151.2', client_id, true FROM cl RETURNING site_id, client_id),
gr AS (INSERT INTO group_master (group_name, client_id, groupisactive) SELECT '{Name}', client_id, true FROM cl RETURNING group_id),
ug AS (INSERT INTO user_group (user_id, group_id) SELECT user_id, group_id FROM us, gr),
gs AS (INSERT INTO group_site (group_id, site_id) SELECT group_id, site_id FROM gr, si),
dv AS (INSERT INTO device_master (device_name, imei, client_id, site_id, devicestatus)
       SELECT '{Name}-d' || n, '{Name}-' || n, client_id, site_id, true FROM si, generate_series(1, 2) n RETURNING imei, site_id),
cd AS (INSERT INTO device_current_data (imei, bus_1_reading, bus_2_reading, bus_3_reading, bus_4_reading, site, insertion_date)
       SELECT imei, 11, 12, 13, 14, site_id, '2024-03-05 10:00' FROM dv),
hd AS (INSERT INTO device_historical_data (imei, bus_1_reading, bus_2_reading, bus_3_reading, bus_4_reading, site, insertion_date)
       SELECT imei, 21, 22, 23, 24, site_id, d FROM dv, (VALUES (timestamp '2024-03-01 08:00'), ('2024-03-02 09:30'), ('2024-04-01 07:00')) v(d)),
fm AS (INSERT INTO field_master (field_name, refill_point, client_id, site_id, field_status) SELECT '{Name}', 25, client_id, site_id, true FROM si)
INSERT INTO current_recipes (insertion_date, moisture_content, refill_point, temprature, rainfall, evapotranspiration, irrigation_amount, irrigation_time, status, site)
SELECT '2024-03-05 06:00', 30 + n, 25, 20, 1, 4, 5, 60, 'Pending', site_id FROM si, generate_series(1, 2) n");
        // The value is never read; the Lazy only serves to run the insert once.
        return true;
    });

    /// <summary>Posts the form fields to the method and returns the text inside the answer's &lt;string&gt;.</summary>
    private static string Call(string method, params string[] nameValues)
    {
        // Reading Value makes sure the rows exist before the first request.
        _ = Data.Value;
        var fields = new List<KeyValuePair<string, string>>();
        // Arguments come as name, value pairs; an odd count throws on the missing value.
        for (int i = 0; i < nameValues.Length; i += 2)
            fields.Add(new(nameValues[i], nameValues[i + 1]));
        // A client per call; the 120 second timeout leaves room for slow queries.
        using var client = new HttpClient { BaseAddress = new Uri(SiteFixture.BaseUrl), Timeout = TimeSpan.FromSeconds(120) };
        var response = client.PostAsync("Expert365.asmx/" + method, new FormUrlEncodedContent(fields)).Result;
        string body = response.Content.ReadAsStringAsync().Result;
        // The body is the failure message, so a server error page shows in the test output.
        Assert.True(response.IsSuccessStatusCode, body);
        var root = XDocument.Parse(body).Root;
        // The service wraps its result in a string element; LocalName ignores that element's
        // namespace.
        Assert.Equal("string", root.Name.LocalName);
        return root.Value;
    }

    private static JsonElement[] Rows(string method, params string[] nameValues)
    {
        // Only for methods that answer with a JSON array; a plain message such as an error text
        // fails to parse here.
        return JsonDocument.Parse(Call(method, nameValues)).RootElement.EnumerateArray().ToArray();
    }

    [Fact]
    public void UserLoginAcceptsTheUsersPassword()
    {
        Assert.Equal("success", Call("UserLogin", "userName", Name, "UserPwd", "pw-" + Name));
    }

    [Fact]
    public void ForgotPasswordKnowsTheUser()
    {
        Assert.Equal("Password will be mail to corresponding maild Id", Call("ForgotPassword", "userName", Name));
        Assert.Equal("User name not found", Call("ForgotPassword", "userName", Name + "-none"));
    }

    [Fact]
    public void SiteScreenListsTheDeviceReadingsOfTheUsersSites()
    {
        var rows = Rows("SiteScreen", "UserName", Name);
        // Order() makes the check independent of the order in which the service lists rows.
        Assert.Equal(new[] { Name + "-d1", Name + "-d2" }, rows.Select(r => r.GetProperty("Device_Name").GetString()).Order());
        Assert.All(rows, r => Assert.Equal(Name, r.GetProperty("Site_Name").GetString()));
        // Both devices carry the same current readings and time, so either row can be rows[0]; the
        // time 2024-03-05 10:00 comes back day first.
        Assert.Equal(11.0, rows[0].GetProperty("bus_1_reading").GetDouble());
        Assert.Equal("05/03/2024 10:00:00", rows[0].GetProperty("last_Update").GetString());
    }

    [Fact]
    public void SitesListsTheUsersSitesWithTheirRecipes()
    {
        var rows = Rows("Sites", "UserName", Name);
        // The site has two recipes, one row each.
        Assert.Equal(2, rows.Length);
        Assert.All(rows, r => Assert.Equal(Name, r.GetProperty("Site_Name").GetString()));
        Assert.Equal(60.0, rows[0].GetProperty("Irrigation_Time").GetDouble());
    }

    [Fact]
    public void RecipesListsTheRecipesOfTheUsersSites()
    {
        var rows = Rows("Recipes", "UserName", Name);
        // The recipes' moisture_content values 31 and 32 come back under the Bus_1_Reading key.
        Assert.Equal(new[] { 31.0, 32.0 }, rows.Select(r => r.GetProperty("Bus_1_Reading").GetDouble()).Order());
        Assert.All(rows, r => Assert.Equal("Pending", r.GetProperty("Status").GetString()));
    }

    [Fact]
    public void DeviceDetailsListsTheSitesDevices()
    {
        var rows = Rows("DeviceDetails", "UserName", Name, "SiteName", Name);
        Assert.Equal(new[] { Name + "-d1", Name + "-d2" }, rows.Select(r => r.GetProperty("Device_Name").GetString()).Order());
        // The field and the recipes both hold 25 as the refill point.
        Assert.All(rows, r => Assert.Equal(25.0, r.GetProperty("REfill_Point").GetDouble()));
    }

    [Fact]
    public void HistoricalGraphListsTheReadingsBetweenTheDatesNewestFirst()
    {
        var rows = Rows("HistoricalGraph", "UserName", Name, "SiteName", Name, "FromDate", "01/03/2024", "ToDate", "31/03/2024");
        // March leaves out the 1 April reading; each date appears twice, once per device, newest
        // first.
        Assert.Equal(new[] { "02/03/2024 09:30:00", "02/03/2024 09:30:00", "01/03/2024 08:00:00", "01/03/2024 08:00:00" },
            rows.Select(r => r.GetProperty("Insertion_Date").GetString()));
        Assert.All(rows, r => Assert.Equal(21.0, r.GetProperty("bus_1_Reading").GetDouble()));
        rows = Rows("HistoricalGraph", "UserName", Name, "SiteName", Name, "FromDate", "01/03/2024", "ToDate", "30/04/2024");
        // Widening to April brings the 1 April 07:00 reading in as the newest row.
        Assert.Equal("01/04/2024 07:00:00", rows[0].GetProperty("Insertion_Date").GetString());
    }

    [Fact]
    public void UserLoginRejectsBadInput()
    {
        // Each case breaks one rule, checking the empty name, empty password, wrong password and
        // unknown user answers in turn.
        Assert.Equal("User name required", Call("UserLogin", "userName", "", "UserPwd", "x"));
        Assert.Equal("User password required", Call("UserLogin", "userName", Name, "UserPwd", ""));
        Assert.Equal("Password not match", Call("UserLogin", "userName", Name, "UserPwd", "wrong"));
        Assert.Equal("User name not found", Call("UserLogin", "userName", Name + "-none", "UserPwd", "x"));
    }

    [Fact]
    public void HistoricalGraphRejectsBadInput()
    {
        string Graph(string user, string from, string to) => Call("HistoricalGraph", "UserName", user, "SiteName", Name, "FromDate", from, "ToDate", to);
        Assert.Equal("From date required !!", Graph(Name, "", "31/03/2024"));
        Assert.Equal("To date required !!", Graph(Name, "01/03/2024", ""));
        // 31 February is no date in dd/MM/yyyy, so the text has the right shape but still fails.
        Assert.Equal("From date not correct", Graph(Name, "31/02/2024", "31/03/2024"));
        // An ISO date is refused; only the day-first slash form passes.
        Assert.Equal("To date not correct", Graph(Name, "01/03/2024", "2024-03-31"));
        // Valid dates with an empty user give the user message, matched letter for letter.
        Assert.Equal("Userame Required", Graph("", "01/03/2024", "31/03/2024"));
    }
}
