/*
 * Drives the status pages, HistoricalData, Filtring and ViewMap end to end. Each test inserts
 * clients, sites, devices, readings, crops, fields, recipes and users straight into PostgreSQL
 * through the helpers. It then signs in with Browser, drives the page with list picks, search
 * clicks and sort or page postbacks, and reads grid rows or map markers back as plain text through
 * Row. xUnit creates a new instance for every test, so the suffix s differs per test; picking the
 * test's own client keeps other tests' rows out. Times are written relative to Now10, so ages such
 * as "61 minutes" or "100 days" are measured on the clock the pages use.
 */
using System.Net;
using System.Text.RegularExpressions;

namespace Irrigation.Tests;

/// <summary>
/// The dashboard's status pages (DeviceStatus, fieldstatus, RecipeStatus), HistoricalData, Filtring and
/// ViewMap, on data each test inserts; every name carries a random suffix and lists are narrowed to it.
/// </summary>
[Collection("site")]
public class StatusPagesTests
{
    // The site's clock: UTC plus 10 hours, as the pages' SQL computes it.
    private const string Now10 = "(now() at time zone 'utc' + interval '10 hours')";
    /// <summary>
    /// The grid's full postback name; it contains '$', so Submit sends it as __EVENTTARGET
    /// unchanged.
    /// </summary>
    private const string Grid = "ctl00$ContentPlaceHolder1$GridView1";
    /// <summary>
    /// Eight hex characters of a new Guid.
    /// </summary>
    private readonly string s = Guid.NewGuid().ToString("N")[..8];

    // ---- data set-up (PostgreSQL, straight into the database) ----
    private static int Id(string sql) => Convert.ToInt32(SiteFixture.Sql(sql));

    private static int Client(string name) =>
        Id($"INSERT INTO client_master (client_name, clientisactive) VALUES ('{name}', true) RETURNING client_id");

    /// <summary>
    /// Latitude and longitude are built from the client id: client 42 gives '-33.42' and '151.42'.
    /// Marker assertions can therefore rebuild them.
    /// </summary>
    private static int Site(int client, string name, bool active = true) =>
        Id($"INSERT INTO site_master (site_name, client_id, siteisactive, site_address, area, location, latitude, longitude) " +
           $"VALUES ('{name}', {client}, {active}, 'addr {name}', '5ha', 'loc {name}', '-33.{client}', '151.{client}') RETURNING site_id");

    /// <summary>A device; with a first reading, one taken <paramref name="age"/> ago with Bus 1 at <paramref name="bus1"/>.</summary>
    private static int Device(int client, int site, string name, string status, double? bus1 = null, string age = "5 minutes")
    {
        // The imei is "I" plus the name; readings and Reading find the device by it.
        int id = Id($"INSERT INTO device_master (device_name, imei, client_id, site_id, devicestatus) VALUES ('{name}', 'I{name}', {client}, {site}, {status}) RETURNING device_id");
        // Without bus1 no current-data row is written, so the grid shows the device with no
        // reading.
        if (bus1 != null)
            SiteFixture.Sql($"INSERT INTO device_current_data (imei, bus_1_reading, bus_2_reading, bus_3_reading, bus_4_reading, site, insertion_date) " +
                            $"VALUES ('I{name}', {bus1}, 21, 1.5, 6.5, {site}, {Now10} - interval '{age}')");
        return id;
    }

    /// <summary>Replaces a device's reading (the trigger keeps the old one in Device_Historical_Data).</summary>
    private static void Reading(string device, double bus1, string age) =>
        SiteFixture.Sql($"UPDATE device_current_data SET bus_1_reading = {bus1}, insertion_date = {Now10} - interval '{age}' WHERE imei = 'I{device}'");

    private static int Crop(string name, int lifecycle = 90) =>
        Id($"INSERT INTO crop_master (crop_name, maximum_lifecycle) VALUES ('{name}', {lifecycle}) RETURNING crop_id");

    /// <summary>
    /// The planting date is plantedDaysAgo days before Now10 and the refill point is 40. status is
    /// SQL text, so "true", "false" or "NULL".
    /// </summary>
    private static int Field(int client, int site, int crop, int plantedDaysAgo, string status = "true") =>
        Id($"INSERT INTO field_master (field_name, planting_date, refill_point, client_id, site_id, crop_id, field_status) " +
           $"VALUES ('f', {Now10} - interval '{plantedDaysAgo} days', 40, {client}, {site}, {crop}, {status}) RETURNING field_id");

    private static void Recipe(int site, string status, int amount) =>
        SiteFixture.Sql($"INSERT INTO current_recipes (insertion_date, moisture_content, refill_point, evapotranspiration, irrigation_amount, irrigation_time, status, site, last_update, rtmax, rtmin, rsolarradiation) " +
                        $"VALUES ({Now10}, 35, 40, 4.1, {amount}, 30, '{status}', {site}, {Now10}, 30, 15, 20)");

    /// <summary>A user (password "pw") whose one group holds the given sites.</summary>
    private static string User(string name, params int[] sites)
    {
        // The user's client is 0; which sites the user sees comes through user_group and
        // group_site.
        int user = Id($"INSERT INTO user_master (user_name, user_pwd, client_id, userisactive, failed_login_attempt) VALUES ('{name}', encryptbypassphrase('PASSPHRASE_PLACEHOLDER', 'pw'), 0, true, 0) RETURNING user_id");
        int group = Id($"INSERT INTO group_master (group_name, client_id, groupisactive) VALUES ('g{name}', 0, true) RETURNING group_id");
        SiteFixture.Sql($"INSERT INTO user_group VALUES ({user}, {group})");
        foreach (int site in sites)
            SiteFixture.Sql($"INSERT INTO group_site VALUES ({group}, {site})");
        return name;
    }

    // ---- browsing ----
    private static Browser Open(string page, string user = "admin", string password = "admin")
    {
        // Every Open starts a new session.
        var browser = new Browser().SignIn(user, password);
        browser.Get(page);
        Assert.Equal(HttpStatusCode.OK, browser.Last.StatusCode);
        return browser;
    }

    /// <summary>Chooses a value in an AutoPostBack list (its change event runs).</summary>
    private static void Pick(Browser b, string list, int value) => b.Submit(new() { [list] = value.ToString() }, eventTarget: list);

    private static string Search(Browser b, Dictionary<string, string> changes = null) => b.Submit(changes, button: "btnSearch");

    private static string GridHtml(Browser b)
    {
        // Returns everything from the grid's id to the end of the page, or "" when no grid is
        // rendered. With "", Contains fails and DoesNotContain passes.
        int at = b.Html.IndexOf("_GridView1\"", StringComparison.Ordinal);
        return at < 0 ? "" : b.Html[at..];
    }

    /// <summary>The text of the grid row (or map marker) holding <paramref name="key"/>, grid cells ended by " |".</summary>
    private static string Row(string html, string key, string start = "<tr", string end = "</tr>")
    {
        // outside matches text that never starts another start tag or an end; end is inserted as a
        // regex, which Marker relies on.
        string outside = "(?:(?!" + Regex.Escape(start) + "|" + end + ").)*";
        // The match runs from a start tag to key without crossing another row, then on to just
        // before the row's end.
        var m = Regex.Match(html, Regex.Escape(start) + outside + "?" + Regex.Escape(key) + outside, RegexOptions.Singleline);
        Assert.True(m.Success, "no row with " + key);
        // Closing td/th become " |" and other tags become spaces, then entities are decoded and
        // whitespace collapsed; "<tr><td>a</td><td>b</td></tr>" gives "a | b |".
        string text = Regex.Replace(Regex.Replace(m.Value, "</t[dh]>", " |"), "<[^>]*>", " ");
        return Regex.Replace(WebUtility.HtmlDecode(text), @"\s+", " ").Trim();
    }

    /// <summary>
    /// A map marker runs from its li class="marker" to the closing &lt;/ul&gt; and &lt;/li&gt;.
    /// </summary>
    private static string Marker(string html, string site) => Row(html, site, "<li class=\"marker\"", @"</ul>\s*</li>");

    /// <summary>Sorts by a column twice: returns the grid after the first and after the second click.</summary>
    private static (string, string) SortTwice(Browser b, string column)
    {
        // The same sort event sent twice: the tests expect ascending after the first and
        // descending after the second.
        b.Submit(eventTarget: Grid, eventArgument: "Sort$" + column);
        string first = GridHtml(b);
        b.Submit(eventTarget: Grid, eventArgument: "Sort$" + column);
        return (first, GridHtml(b));
    }

    /// <summary>
    /// Fails when a is missing or b comes first; a missing b gives IndexOf -1, so it fails too.
    /// </summary>
    private static void Before(string html, string a, string b) =>
        Assert.True(html.IndexOf(a, StringComparison.Ordinal) >= 0 && html.IndexOf(a, StringComparison.Ordinal) < html.IndexOf(b, StringComparison.Ordinal), a + " should come before " + b);

    // ---- Device status ----
    [Fact]
    public void DeviceStatusListsSilentDevicesWithLastReadingAndResetsHourOldOnes()
    {
        int c = Client("dc" + s), site = Site(c, "ds" + s);
        // Four states: silent (NULL) with a reading, faulty (false) without one, active with a
        // reading 61 minutes old, active with one 5 minutes old.
        Device(c, site, "silent" + s, "NULL", 12.5);
        Device(c, site, "faulty" + s, "false");
        int old = Device(c, site, "old" + s, "true", 13.5, "61 minutes");
        int fresh = Device(c, site, "fresh" + s, "true", 14.5, "5 minutes");

        var b = Open("DeviceStatus.aspx");
        // Just loading the page sets an active device whose reading is over an hour old back to
        // NULL, while the 5-minute one stays true.
        Assert.Equal(DBNull.Value, SiteFixture.Sql($"SELECT devicestatus FROM device_master WHERE device_id = {old}"));
        Assert.Equal(true, SiteFixture.Sql($"SELECT devicestatus FROM device_master WHERE device_id = {fresh}"));

        Pick(b, "Client_Name", c);
        Search(b);
        string grid = GridHtml(b);
        // The row text starts with client, site, device, imei and the four bus readings.
        Assert.StartsWith($"dc{s} | ds{s} | silent{s} | Isilent{s} | 12.5 | 21 | 1.5 | 6.5 | ", Row(grid, "silent" + s));
        Assert.Contains("faulty" + s, grid);
        Assert.Contains("13.5", Row(grid, "old" + s));
        // Only devices that are not active are listed: the faulty one is there without a reading,
        // the fresh active one is absent.
        Assert.DoesNotContain("fresh" + s, grid);
    }

    [Fact]
    public void DeviceStatusFiltersByClientSiteAndDeviceAndSaysWhenNothingMatches()
    {
        // A second client with its own device d4, which must stay out of the first client's list.
        int c = Client("fc" + s), a = Site(c, "fa" + s), z = Site(c, "fz" + s), other = Client("fo" + s);
        int d1 = Device(c, a, "d1" + s, "NULL", 1);
        Device(c, a, "d2" + s, "NULL", 2);
        Device(c, z, "d3" + s, "NULL", 3);
        Device(other, Site(other, "os" + s), "d4" + s, "NULL", 4);
        int empty = Client("empty" + s);

        var b = Open("DeviceStatus.aspx");
        Pick(b, "Client_Name", c);
        Search(b);
        Assert.Contains("d3" + s, GridHtml(b));
        Assert.DoesNotContain("d4" + s, GridHtml(b));

        // Search reposts the client already picked together with the changed site.
        Search(b, new() { ["Site_Name"] = a.ToString() });
        Assert.Contains("d2" + s, GridHtml(b));
        Assert.DoesNotContain("d3" + s, GridHtml(b));

        Search(b, new() { ["Device_Name"] = d1.ToString() });
        Assert.Contains("d1" + s, GridHtml(b));
        Assert.DoesNotContain("d2" + s, GridHtml(b));

        // A client with no devices produces the empty-grid message.
        Pick(b, "Client_Name", empty);
        Search(b);
        Assert.Contains("No records found !!", b.Html);
    }

    /// <summary>Twelve rows of one client: sorting twice flips the order, and the second page holds the last two.</summary>
    private static void AssertSortFlipsAndPages(Browser b, int client, string column, string firstKey, string lastKey)
    {
        // With twelve rows and two on the second page, a page holds ten. After the second sort,
        // page 1 runs from the last key down and page 2 holds the two lowest; for n00–n11 that is
        // n01 and n00.
        Pick(b, "Client_Name", client);
        Search(b);
        var (asc, desc) = SortTwice(b, column);
        Assert.Contains(firstKey, asc);
        Assert.DoesNotContain(lastKey, asc);
        Assert.Contains(lastKey, desc);
        Assert.DoesNotContain(firstKey, desc);
        b.Submit(eventTarget: Grid, eventArgument: "Page$2");
        Assert.Contains(firstKey, GridHtml(b));
        // Every row is counted, minus the header, the pager row and the pager's inner table row.
        Assert.Equal(2, Regex.Matches(GridHtml(b), "<tr").Count - 3); // header, pager row and its inner table
    }

    [Fact]
    public void DeviceStatusSortingTwiceFlipsTheOrderAndPagingMoves()
    {
        int c = Client("sc" + s), site = Site(c, "ss" + s);
        for (int i = 0; i < 12; i++)
            Device(c, site, $"n{i:00}{s}", "NULL", i);
        var b = Open("DeviceStatus.aspx");
        AssertSortFlipsAndPages(b, c, "Device_Name", "n00" + s, "n11" + s);
        Search(b); // keeps the descending sort: page 2 still holds n00
        Assert.Contains("n00" + s, GridHtml(b));
    }

    [Fact]
    public void NullsSortAsTheLowestValueInTheGridAndOnTheMap()
    {
        int c = Client("nc" + s), site = Site(c, "ns" + s), other = Site(c, "nt" + s);
        Device(c, site, "read" + s, "NULL", 5);
        Device(c, site, "none" + s, "NULL"); // no reading: Bus 1 is NULL
        var b = Open("DeviceStatus.aspx");
        Pick(b, "Client_Name", c);
        Search(b);
        // A device without a reading sorts first ascending and last descending.
        var (asc, desc) = SortTwice(b, "Bus_1_Reading");
        Before(asc, "none" + s, "read" + s);
        Before(desc, "read" + s, "none" + s);

        // The map lists active devices (DeviceStatus 1) before faulty ones (NULL).
        Device(c, other, "active" + s, "true", 7);
        b = Open("Filtring.aspx");
        string clients = b.NameOf("Client_Name");
        // Client_Name on Filtring is a multi-select that Fields skips, so its value goes through
        // extra under its full name.
        b.Submit(new() { ["MapType"] = "Device" }, button: "btnSearch", extra: new KeyValuePair<string, string>[] { new(clients, c.ToString()) });
        Before(b.Html, "active" + s, "read" + s);
    }

    [Fact]
    public void StatusPagesAndMapShowOtherUsersOnlyTheSitesOfTheirGroups()
    {
        // Two sites of one client with matching devices, fields and recipes; the user's group
        // holds only "mine".
        int c = Client("gc" + s), mine = Site(c, "mine" + s), theirs = Site(c, "theirs" + s), crop = Crop("gcrop" + s);
        Device(c, mine, "gd1" + s, "NULL", 1);
        Device(c, theirs, "gd2" + s, "NULL", 2);
        Field(c, mine, crop, 100);
        Field(c, theirs, crop, 100);
        Recipe(mine, "Recent", 1);
        Recipe(theirs, "Recent", 2);
        string user = User("gu" + s, mine);

        // No search is needed: the page's first load already lists this user's rows.
        var b = Open("DeviceStatus.aspx", user, "pw");
        Assert.Contains("gd1" + s, GridHtml(b));
        Assert.DoesNotContain("gd2" + s, GridHtml(b));
        foreach (string page in new[] { "fieldstatus.aspx", "RecipeStatus.aspx" })
        {
            b.Get(page);
            Assert.Contains("mine" + s, GridHtml(b));
            Assert.DoesNotContain("theirs" + s, GridHtml(b));
        }
        b.Get("ViewMap.aspx?MapType=Site");
        Assert.Contains("mine" + s, b.Html);
        Assert.DoesNotContain("theirs" + s, b.Html);
    }

    // ---- Field status ----
    [Fact]
    public void FieldStatusMarksFieldsOfInactiveSitesAndPastTheirLifecycleInactiveAndListsThem()
    {
        int c = Client("lc" + s), active = Site(c, "la" + s), closed = Site(c, "lz" + s, active: false);
        int atClosed = Field(c, closed, Crop("young" + s), 10);
        int overdue = Field(c, active, Crop("over" + s), 100);
        int growing = Field(c, active, Crop("grow" + s), 5);

        var b = Open("fieldstatus.aspx");
        // Loading fieldstatus marks as inactive the field on the inactive site and the field 100
        // days old with a 90-day crop; the 5-day field stays active.
        Assert.Equal(false, SiteFixture.Sql($"SELECT field_status FROM field_master WHERE field_id = {atClosed}"));
        Assert.Equal(false, SiteFixture.Sql($"SELECT field_status FROM field_master WHERE field_id = {overdue}"));
        Assert.Equal(true, SiteFixture.Sql($"SELECT field_status FROM field_master WHERE field_id = {growing}"));

        Pick(b, "Client_Name", c);
        Search(b);
        // The expected planting date in dd/MM/yyyy on the site's UTC+10 clock.
        string planted = DateTime.UtcNow.AddHours(10).AddDays(-100).ToString("dd/MM/yyyy");
        // Cells: field id, client, site, crop, planting date, lifecycle 90, age 100, and 10 = 100
        // − 90.
        Assert.Equal($"{overdue} | lc{s} | la{s} | over{s} | {planted} | 90 | 100 | 10 |", Row(GridHtml(b), "over" + s));
        // The young field on the closed site is still listed: age 10, and 10 − 90 = −80.
        Assert.Contains($"| 10 | -80 |", Row(GridHtml(b), "young" + s));
        // The growing field is still active, so it is not listed.
        Assert.DoesNotContain("grow" + s, GridHtml(b));
    }

    [Fact]
    public void FieldStatusFiltersByClientSiteAndCropAndSaysWhenNothingMatches()
    {
        int c = Client("kc" + s), a = Site(c, "ka" + s), z = Site(c, "kz" + s), wheat = Crop("wheat" + s);
        Field(c, a, wheat, 100);
        Field(c, a, Crop("oats" + s), 100);
        Field(c, z, wheat, 100);
        int empty = Client("empty" + s);

        var b = Open("fieldstatus.aspx");
        Pick(b, "Client_Name", c);
        // Site_Name is picked as its own postback after the client, so its list holds that
        // client's sites.
        Pick(b, "Site_Name", a);
        Search(b);
        Assert.Contains("oats" + s, GridHtml(b));
        Assert.DoesNotContain("kz" + s, GridHtml(b));

        Search(b, new() { ["Crop_Name"] = wheat.ToString() });
        Assert.Contains("wheat" + s, GridHtml(b));
        Assert.DoesNotContain("oats" + s, GridHtml(b));

        Pick(b, "Client_Name", empty);
        Search(b);
        Assert.Contains("No records found !!", b.Html);
    }

    [Fact]
    public void FieldStatusSortingTwiceFlipsTheOrderAndPagingMoves()
    {
        int c = Client("pc" + s), site = Site(c, "ps" + s);
        for (int i = 0; i < 12; i++)
            Field(c, site, Crop($"c{i:00}{s}"), 100);
        AssertSortFlipsAndPages(Open("fieldstatus.aspx"), c, "Crop_Name", "c00" + s, "c11" + s);
    }

    // ---- Recipe status ----
    [Fact]
    public void RecipeStatusColoursEachRecipeByStatusAndCountsTheCriticalOnes()
    {
        int c = Client("rc" + s), site = Site(c, "rs" + s);
        Field(c, site, Crop("rcrop" + s), 10);
        Recipe(site, "Recent", 101);
        Recipe(site, "Caution", 102);
        Recipe(site, "Critical", 103);
        Recipe(site, "Pending", 104);

        var b = Open("RecipeStatus.aspx");
        Pick(b, "Client_Name", c);
        Search(b);
        // Only the Critical recipe is counted, although Pending shares its colour.
        Assert.Equal("1", Regex.Match(b.Html, "_Faulty_Devices\">(\\d+)<").Groups[1].Value);
        // Finds each status's row by a cell holding exactly that status and checks its inline
        // background colour.
        void Coloured()
        {
            foreach (var (status, colour) in new[] { ("Recent", "A9D18E"), ("Caution", "FFD966"), ("Critical", "FF6B6B"), ("Pending", "FF6B6B") })
            {
                // The lazy match stops at the first row, from a row start, whose cell equals the
                // status.
                var row = Regex.Match(GridHtml(b), "<tr[^>]*>(?:(?!</tr>).)*?<td>" + status + "</td>", RegexOptions.Singleline).Value;
                Assert.Contains("background-color:#" + colour, row, StringComparison.OrdinalIgnoreCase);
            }
        }
        Coloured();
        Pick(b, "Client_Name", c); // a postback that keeps the grid without searching again
        Coloured();
        string grid = GridHtml(b);
        // Amount 101 appears as "101.00", which identifies the row.
        Assert.Contains($"rc{s} | rs{s} | rcrop{s} |", Row(grid, "101.00"));
        // Refill 40 appears as "40%", moisture as "35.00%", then time, rtmax, rtmin, solar
        // radiation, status and evapotranspiration to two decimals.
        Assert.Contains("| 40% | 35.00% | 30.00 | 15.00 | 20.00 | Recent | 4.10 |", Row(grid, "101.00"));
    }

    [Fact]
    public void RecipeStatusFiltersByClientSiteAndCropAndSaysWhenNothingMatches()
    {
        int c = Client("qc" + s), a = Site(c, "qa" + s), z = Site(c, "qz" + s), wheat = Crop("qwheat" + s);
        Field(c, a, wheat, 10);
        Field(c, a, Crop("qoats" + s), 10);
        Field(c, z, wheat, 10);
        Recipe(a, "Recent", 201);
        Recipe(z, "Recent", 202);
        // A recipe of another client, which must stay out of the list.
        Recipe(Site(Client("qo" + s), "qother" + s), "Recent", 203);
        int empty = Client("empty" + s);

        var b = Open("RecipeStatus.aspx");
        Pick(b, "Client_Name", c);
        Search(b);
        Assert.Contains("201.00", GridHtml(b));
        Assert.Contains("202.00", GridHtml(b));
        Assert.DoesNotContain("203.00", GridHtml(b));

        Pick(b, "Site_Name", a);
        Search(b);
        Assert.Contains("qoats" + s, GridHtml(b));
        Assert.DoesNotContain("202.00", GridHtml(b));

        Search(b, new() { ["Crop_Name"] = wheat.ToString() });
        Assert.Contains("qwheat" + s, GridHtml(b));
        Assert.DoesNotContain("qoats" + s, GridHtml(b));

        Pick(b, "Client_Name", empty);
        Search(b);
        Assert.Contains("No records found !!", b.Html);
    }

    [Fact]
    public void RecipeStatusSortingTwiceFlipsTheOrderAndPagingMoves()
    {
        int c = Client("oc" + s), site = Site(c, "os" + s);
        Field(c, site, Crop("ocrop" + s), 10);
        for (int i = 0; i < 12; i++)
            Recipe(site, "Recent", 300 + i);
        // Amounts 300–311 appear as "300.00"–"311.00"; 300 sorts first ascending.
        AssertSortFlipsAndPages(Open("RecipeStatus.aspx"), c, "Irrigation_Amount", "300.00", "311.00");
    }

    // ---- Historical data ----
    private static Dictionary<string, string> Days(int fromDaysAgo) => new()
    {
        ["FromDate"] = DateTime.UtcNow.AddHours(10).AddDays(-fromDaysAgo).ToString("dd/MM/yyyy"),
        ["ToDate"] = DateTime.UtcNow.AddHours(10).ToString("dd/MM/yyyy"),
    };

    [Fact]
    public void HistoricalDataListsCurrentAndReplacedReadingsBetweenTheDatesFilteredAndSorted()
    {
        int c = Client("hc" + s), a = Site(c, "ha" + s), z = Site(c, "hz" + s);
        // One device read 10 days ago, then replaced 1 day ago and 1 minute ago. The replaced
        // readings move to the history, the newest stays current.
        int dev = Device(c, a, "hd" + s, "true", 10.25, "10 days");
        Reading("hd" + s, 20.25, "1 day");
        Reading("hd" + s, 30.25, "1 minute");
        Device(c, a, "he" + s, "true", 50.25, "1 minute");
        Device(c, z, "hf" + s, "true", 40.25, "1 minute");

        var b = Open("HistoricalData.aspx");
        Pick(b, "Client_name", c);
        // The two-day range keeps 20.25 (history) and 30.25 (current) and drops the 10-day 10.25.
        Search(b, Days(2));
        string grid = GridHtml(b);
        Assert.Contains($"hc{s} | ha{s} | hd{s} | Ihd{s} | 20.25 | 21 | 1.5 | 6.5 |", Row(grid, "20.25"));
        Assert.Contains("30.25", grid);
        Assert.Contains("40.25", grid);
        Assert.DoesNotContain("10.25", grid);

        Pick(b, "Site_Name", a);
        // The dates posted before are reposted from the page's fields, so the range still holds.
        Search(b);
        Assert.Contains("50.25", GridHtml(b));
        Assert.DoesNotContain("40.25", GridHtml(b));

        Search(b, new() { ["Device_Name"] = dev.ToString() });
        Assert.DoesNotContain("50.25", GridHtml(b));
        var (asc, desc) = SortTwice(b, "Bus_1_Reading");
        Before(asc, "20.25", "30.25");
        Before(desc, "30.25", "20.25");
        // A third click turns the sort back to ascending, and the Search that follows keeps it.
        b.Submit(eventTarget: Grid, eventArgument: "Sort$Bus_1_Reading");
        Search(b); // keeps the ascending sort
        Before(GridHtml(b), "20.25", "30.25");
    }

    [Fact]
    public void HistoricalDataListsTheNewestReadingFirstAcrossMonths()
    {
        int c = Client("hm" + s), site = Site(c, "hm" + s);
        Device(c, site, "hm" + s, "true");
        // History rows in January and February 2024 with only imei, site and date.
        SiteFixture.Sql($"INSERT INTO device_historical_data (imei, site, insertion_date) VALUES ('Ihm{s}', {site}, '2024-01-20'), ('Ihm{s}', {site}, '2024-02-10')");
        var b = Open("HistoricalData.aspx");
        Pick(b, "Client_name", c);
        Search(b, new() { ["FromDate"] = "01/01/2024", ["ToDate"] = "29/02/2024" });
        // Newest first by date: 10/02 before 20/01, the reverse of descending order on the dd/MM
        // text.
        Before(GridHtml(b), "10/02/2024", "20/01/2024");
    }

    [Fact]
    public void HistoricalDataExportsTheRowsAsAnExcelAttachment()
    {
        int c = Client("xc" + s);
        Device(c, Site(c, "xs" + s), "xd" + s, "true", 60.25, "1 minute");

        var b = Open("HistoricalData.aspx");
        Pick(b, "Client_name", c);
        // Exports without searching: the rows are those of the client just picked.
        b.Submit(button: "btnToExcel");
        Assert.Equal("attachment", b.Last.Content.Headers.ContentDisposition.DispositionType);
        Assert.Equal("HistoricalData.xls", b.Last.Content.Headers.ContentDisposition.FileName);
        Assert.Equal("application/vnd.ms-excel", b.Last.Content.Headers.ContentType.MediaType);
        Assert.Contains($"xc{s} | xs{s} | xd{s} | Ixd{s} | 60.25 |", Row(b.Html, "60.25"));
        // The response holds only the rows, not the page's form.
        Assert.DoesNotContain("<form", b.Html);
    }

    // ---- Filter and map ----
    [Fact]
    public void FilteringTwoClientsSitesOpensTheSiteMapWithOnlyThoseSites()
    {
        int c1 = Client("mc1" + s), c2 = Client("mc2" + s), c3 = Client("mc3" + s);
        int s1 = Site(c1, "ms1" + s), s2 = Site(c2, "ms2" + s);
        Site(c3, "ms3" + s);

        var b = Open("Filtring.aspx");
        // Both lists are multi-selects, so their values are sent through extra.
        string clients = b.NameOf("Client_Name"), sites = b.NameOf("Site_Name");
        // Posting the client list as event target with two values repeated makes the page
        // preselect the sites of both clients.
        b.Submit(eventTarget: clients, extra: new KeyValuePair<string, string>[] { new(clients, c1.ToString()), new(clients, c2.ToString()) });
        // Reads the chosen site ids from options rendered with selected before value.
        var chosen = Regex.Matches(Regex.Match(b.Html, "<select[^>]*Site_Name.*?</select>", RegexOptions.Singleline).Value, "<option selected=\"selected\" value=\"(\\d+)\"")
            .Select(m => m.Groups[1].Value).ToArray();
        Assert.Equal(new[] { s1.ToString(), s2.ToString() }, chosen);

        b.Submit(new() { ["MapType"] = "Site" }, button: "btnSearch",
            extra: new KeyValuePair<string, string>[] { new(clients, c1.ToString()), new(clients, c2.ToString()), new(sites, s1.ToString()), new(sites, s2.ToString()) });
        Assert.EndsWith("ViewMap.aspx?MapType=Site", b.Url.ToString());
        Assert.Equal(2, Regex.Matches(b.Html, "<li class=\"marker\"").Count);
        // The marker reads client / site, address, area, location, then latitude and longitude
        // derived from the client id.
        Assert.Equal($"mc1{s} / ms1{s} Address: addr ms1{s} Area: 5ha Location: loc ms1{s} Latitude: -33.{c1} , Longitude: 151.{c1}", Marker(b.Html, "ms1" + s));
        Assert.Contains("ms2" + s, b.Html);
        Assert.DoesNotContain("ms3" + s, b.Html);
    }

    [Fact]
    public void MapListsEachViewsMarkersWithTheirValues()
    {
        int c = Client("vc" + s), site = Site(c, "vs" + s);
        Device(c, site, "vd" + s, "true", 12.5);
        Field(c, site, Crop("vcrop" + s), 30);
        Recipe(site, "Caution", 77);

        var b = Open("ViewMap.aspx");
        Assert.Contains("Current View : Device Status", b.Html);
        // The default view is device status: Bus 1 12.5%, the fixed buses 2–4, and Active for a
        // true status.
        Assert.Equal($"vc{s} / vs{s} Bus 1: 12.5% Bus 2: 21 Deg C Bus 3: 1.5 dS/cm Bus 4: pH6.5 Device : vd{s} Status: Active Latitude: -33.{c} , Longitude: 151.{c}", Marker(b.Html, "vs" + s));

        // A plain postback with GType changed switches the map's view.
        b.Submit(new() { ["GType"] = "Recipe" });
        Assert.Contains("Current View : Recipe Status", b.Html);
        Assert.StartsWith($"vc{s} / vs{s} Refill Point : 40.00 Recent MC% : 35.00 Status : Caution Irrigation Amount : 77.00 Irrigation Time n: 30.00", Marker(b.Html, "vs" + s));

        b.Submit(new() { ["GType"] = "Field" });
        Assert.Contains("Current View : Field Status", b.Html);
        // Current age 30 comes from the field planted 30 days ago; 90 is the crop's default
        // lifecycle.
        Assert.StartsWith($"vc{s} / vs{s} Crop : vcrop{s} Current Age : 30 Crop Max Lifecycle : 90", Marker(b.Html, "vs" + s));

        b.Submit(new() { ["GType"] = "Site" });
        Assert.StartsWith($"vc{s} / vs{s} Address: addr vs{s} Area: 5ha", Marker(b.Html, "vs" + s));
    }

    [Fact]
    public void MapWithNothingToShowSaysNoRecordsFound()
    {
        // A client with no sites, so the site map has no markers.
        int lonely = Client("nc" + s);
        var b = Open("Filtring.aspx");
        string clients = b.NameOf("Client_Name");
        b.Submit(new() { ["MapType"] = "Site" }, button: "btnSearch", extra: new KeyValuePair<string, string>[] { new(clients, lonely.ToString()) });
        Assert.EndsWith("ViewMap.aspx?MapType=Site", b.Url.ToString());
        Assert.Contains("No records found !!", b.Html);
        Assert.DoesNotContain("<li class=\"marker\"", b.Html);
    }
}
