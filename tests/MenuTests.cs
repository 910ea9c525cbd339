/*
 * Signs into the running site with Browser and checks the master pages against what
 * SiteFixture.Sql reads straight from the database: the dashboard's figures, the admin's top menu
 * and form list, how rights rows written by CreateUser narrow a user's menu and landing page, the
 * UnAuthorize round trip, and the redirect to Login when there is no session. Tests insert their
 * own rows under names made unique by a suffix. Expected figures are counted from the tables at
 * assertion time, so rows left by other tests do not break them. The class joins the "site"
 * collection, so all its tests share one SiteFixture.
 */
using System.Text.RegularExpressions;

namespace Irrigation.Tests;

/// <summary>The master pages' menus by rights, the dashboard figures and the rights redirect.</summary>
[Collection("site")]
public class MenuTests
{
    private static string Unique(string prefix) => prefix + MasterDataPage.Unique();
    /// <summary>
    /// A NULL scalar is read as 0, so Convert.ToInt64 never sees DBNull.
    /// </summary>
    private static long Count(string sql) => Convert.ToInt64(SiteFixture.Sql(sql) is DBNull ? 0 : SiteFixture.Sql(sql));
    /// <summary>
    /// Finds the element whose id ends in "_" plus the given id and captures its text up to the
    /// first '&lt;'; for example id="ctl00_x_Clients"&gt;12&lt; gives "12". A missed match yields
    /// "", because a failed group's Value is empty.
    /// </summary>
    private static string Label(string html, string id) => Regex.Match(html, "id=\"[^\"]*_" + id + "\"[^>]*>([^<]*)<").Groups[1].Value;
    /// <summary>
    /// The value attribute must follow the id inside the same tag, so a hidden field written with
    /// value before id is not found and yields "".
    /// </summary>
    private static string Hidden(string html, string id) => Regex.Match(html, "id=\"[^\"]*_" + id + "\"[^>]* value=\"([^\"]*)\"").Groups[1].Value;
    /// <summary>
    /// Only anchors written exactly as &lt;li&gt;&lt;a href='…'&gt; with single quotes are
    /// collected, in page order, so other links on the page are ignored.
    /// </summary>
    private static List<string> Links(string html) => Regex.Matches(html, "<li><a href='([^']+)'>").Select(m => m.Groups[1].Value).ToList();

    [Fact]
    public void DashboardShowsTheFiguresOfItsQueries()
    {
        string name = Unique("d");
        // Builds one client, one site and one crop so the device, field and recipe rows below
        // satisfy the dashboard's joins.
        int client = Convert.ToInt32(SiteFixture.Sql($"INSERT INTO client_master (client_name, clientisactive) VALUES ('{name}', true) RETURNING client_id"));
        int site = Convert.ToInt32(SiteFixture.Sql($"INSERT INTO site_master (site_name, client_id, siteisactive) VALUES ('{name}', {client}, true) RETURNING site_id"));
        int crop = Convert.ToInt32(SiteFixture.Sql($"INSERT INTO crop_master (crop_name) VALUES ('{name}') RETURNING crop_id"));
        // The second device's status is NULL: it counts towards DeviceInactive through IS NOT
        // TRUE, but not towards DeviceActive.
        SiteFixture.Sql($"INSERT INTO device_master (device_name, imei, client_id, site_id, devicestatus) VALUES ('{name}a', '{name}a', {client}, {site}, true), ('{name}b', '{name}b', {client}, {site}, null)");
        SiteFixture.Sql($"INSERT INTO field_master (field_name, client_id, site_id, crop_id, field_status) VALUES ('{name}', {client}, {site}, {crop}, true)");
        SiteFixture.Sql($"INSERT INTO current_recipes (site, status) VALUES ({site}, 'Recent'), ({site}, 'Critical')");

        // For admin, sign-in lands on the dashboard, so its HTML is read without a further Get.
        string html = new Browser().SignIn("admin", "admin").Html;
        Assert.Equal(Count("SELECT count(*) FROM client_master").ToString(), Label(html, "Clients"));
        Assert.Equal(Count("SELECT count(*) FROM site_master").ToString(), Label(html, "Sites"));
        Assert.Equal(Count("SELECT count(*) FROM device_master").ToString(), Label(html, "Devices"));
        Assert.Equal(Count("SELECT count(*) FROM user_master").ToString(), Label(html, "Users"));
        Assert.Equal(Count("SELECT count(*) FROM device_master WHERE devicestatus").ToString(), Hidden(html, "DeviceActive"));
        Assert.Equal(Count("SELECT count(*) FROM device_master WHERE devicestatus IS NOT TRUE").ToString(), Hidden(html, "DeviceInactive"));
        Assert.Equal(Count("SELECT count(*) FROM field_master WHERE field_status").ToString(), Hidden(html, "FieldsActive"));
        // A recipe is counted once for each field on its site that joins to a crop, so a site with
        // two fields counts each recipe twice. Here the new site has one field, so each of the two
        // inserted recipes adds 1 to its status.
        string recipes = "SELECT count(*) FROM current_recipes r JOIN site_master s ON r.site = s.site_id JOIN client_master c ON s.client_id = c.client_id " +
            "JOIN field_master f ON f.site_id = s.site_id JOIN crop_master p ON p.crop_id = f.crop_id WHERE r.status = ";
        Assert.Equal(Count(recipes + "'Recent'").ToString(), Hidden(html, "RecentVal"));
        Assert.Equal(Count(recipes + "'Critical'").ToString(), Hidden(html, "CriticalVal"));
    }

    [Fact]
    public void AdminSeesEveryMenuEntryInOrderAndTheLeftMenuOpensAForm()
    {
        var browser = new Browser().SignIn("admin", "admin");
        var top = Links(browser.Html);
        Assert.Equal(new[] { "home.aspx", "clientmaster.aspx", "Site.aspx", "o1-FenneVex.aspx", "CropMaster.aspx", "SoileTypeMaster.aspx",
            "IrrigationTypeMaster.aspx", "group.aspx", "UserMaster.aspx", "companysetup.aspx", "changepassword.aspx" }, top);
        // Counts the options whose value ends in .aspx, which is the left-hand list of forms.
        Assert.Equal(6, Regex.Matches(browser.Html, "<option[^>]*value=\"[^\"]+\\.aspx\"").Count);
        Assert.Contains("menuname_0\">Map View</span>", browser.Html);
        // Posting the list as __EVENTTARGET runs its change event. The redirect to the chosen form
        // is followed, so Url ends at that page.
        browser.Submit(new() { ["ddlForms"] = "DeviceStatus.aspx" }, eventTarget: "ddlForms");
        Assert.EndsWith("/DeviceStatus.aspx", browser.Url.AbsolutePath);
        browser.Get("changepassword.aspx");
        Assert.Equal("Change Password", Label(browser.Html, "lblPageName"));
    }

    [Fact]
    public void UserSeesOnlyTheFormsTheyMayOpen()
    {
        string name = Unique("m");
        // Rights tuples are (form, open, insert): form 8 open and insert, form 9 neither, form 17
        // open only. The menu checked below holds just two entries.
        SiteFixture.CreateUser(name, "pw", (8, true, true), (9, false, false), (17, true, false));
        var browser = new Browser().SignIn(name, "pw");
        // This user lands on ViewMap after sign-in rather than on the dashboard, and the final
        // response must be 200.
        Assert.EndsWith("/ViewMap.aspx", browser.Url.AbsolutePath);
        Assert.Equal(System.Net.HttpStatusCode.OK, browser.Last.StatusCode);
        browser.Get("changepassword.aspx");
        Assert.Equal(new[] { "clientmaster.aspx", "changepassword.aspx" }, Links(browser.Html));
    }

    [Fact]
    public void UserWithoutAnOpenRightLandsOnUnAuthorizeAndGoesBack()
    {
        string name = Unique("n");
        // The only right row denies opening, so clientmaster.aspx must be refused.
        SiteFixture.CreateUser(name, "pw", (8, false, false));
        var browser = new Browser().SignIn(name, "pw");
        browser.Get("changepassword.aspx");
        // The Referrer header names changepassword.aspx; after ImageButton1 is clicked on
        // UnAuthorize, the test expects to be back on that page.
        browser.Get("clientmaster.aspx", referrer: SiteFixture.BaseUrl + "changepassword.aspx");
        Assert.EndsWith("/UnAuthorize.aspx", browser.Url.AbsolutePath);
        browser.Submit(button: "ImageButton1");
        Assert.EndsWith("/changepassword.aspx", browser.Url.AbsolutePath);
    }

    [Fact]
    public void WithoutASessionEachMasterPageSendsToLogin()
    {
        // Redirects are not followed, so each 302's Location header and its own body can be read.
        using var client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }) { BaseAddress = new Uri(SiteFixture.BaseUrl) };
        foreach (string page in new[] { "changepassword.aspx", "home.aspx", "UnAuthorize.aspx", "Site.aspx", "DeviceStatus.aspx", "fieldstatus.aspx", "RecipeStatus.aspx", "ViewMap.aspx" })
        {
            var response = client.GetAsync(page).Result;
            Assert.EndsWith("/Login.aspx", response.Headers.Location.ToString());
            Assert.DoesNotContain("<form", response.Content.ReadAsStringAsync().Result); // the redirect alone, no page
        }
    }
}
