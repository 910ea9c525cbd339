/*
 * Drives the Client, Group and User masters and Company Setup through the running site, and checks
 * the results in both the returned HTML and the database. Each test gets a fresh suffix from
 * MasterDataPage.Unique so its names cannot clash with other runs. Small helpers insert
 * prerequisite rows straight into SQL, and the pages are then driven through MasterDataPage calls
 * such as Open, Add, Change, Save, Search and EditRow. Mode matters between those calls: EditRow
 * leaves the page editing that record, and Tab(0) or Add leaves it in Add mode. Later calls act on
 * whichever record or mode the previous call left behind.
 */
using System.Text.RegularExpressions;

namespace Irrigation.Tests;

/// <summary>Client Master, Group Master, User Master and Company Setup, driven through the running site.</summary>
[Collection("site")]
public class MasterDataPart1Tests
{
    /// <summary>
    /// Builds the form values for a valid client, with the email derived from the name. Tests pass
    /// an empty name to hit the required-field check, or a differently cased name to hit the
    /// duplicate check.
    /// </summary>
    private static Dictionary<string, string> Client(string name) => new()
    {
        ["Client_Name"] = name, ["Address"] = "1 Farm Road", ["Contact_No"] = "0400000000", ["Email_Id"] = name + "@example.com",
        ["Country"] = "Australia", ["Time_Zone"] = "AUS Eastern Standard Time", ["ClientIsActive"] = "True",
    };

    /// <summary>
    /// Inserts an active client directly in the database and returns its generated id through
    /// RETURNING. This skips the UI, so the page sees the row as already present.
    /// </summary>
    private static int NewClient(string name) =>
        Convert.ToInt32(SiteFixture.Sql($"INSERT INTO client_master (client_name, clientisactive) VALUES ('{name}', true) RETURNING client_id"));

    /// <summary>
    /// Inserts an active site under the given client and returns the new site id.
    /// </summary>
    private static int NewSite(string name, int clientId) =>
        Convert.ToInt32(SiteFixture.Sql($"INSERT INTO site_master (site_name, client_id, siteisactive) VALUES ('{name}', {clientId}, true) RETURNING site_id"));

    /// <summary>
    /// Inserts an active group for the client and returns its id; the group tests pass client 0 for
    /// a group with no client.
    /// </summary>
    private static int NewGroup(string name, int clientId) =>
        Convert.ToInt32(SiteFixture.Sql($"INSERT INTO group_master (group_name, client_id, groupisactive) VALUES ('{name}', {clientId}, true) RETURNING group_id"));

    /// <summary>
    /// Returns the client name at a 1-based position in name order. For example, position 1 gives
    /// OFFSET 0 (the first name) and position 5 gives OFFSET 4. It is compared against
    /// page.Position after stepping.
    /// </summary>
    private static string ClientAt(int position) =>
        (string)SiteFixture.Sql($"SELECT client_name::text FROM client_master ORDER BY client_master.client_name OFFSET {position - 1} LIMIT 1");

    /// <summary>The posted name of a rights check box (Form_Open ...) in the gvRights row of a form.</summary>
    private static string RightsBox(MasterDataPage page, string form, string box)
    {
        // Walks each table row and takes the first one whose cell text is exactly the form title.
        // It then pulls out the posted input name that contains gvRights and ends in $ followed by
        // the box name. If no row carries the title, it throws.
        foreach (Match row in Regex.Matches(page.Html, "<tr[^>]*>(.*?)</tr>", RegexOptions.Singleline))
            if (row.Value.Contains(">" + form + "<"))
                return Regex.Match(row.Value, "name=\"([^\"]*gvRights[^\"]*\\$" + box + ")\"").Groups[1].Value;
        throw new InvalidOperationException("No rights row " + form);
    }

    /// <summary>Adds a user through User Master with a password and the given rights on Client Master; returns the page.</summary>
    private static MasterDataPage AddUser(string name, string password, bool open, bool insert, int clientId = 0, int groupId = 0)
    {
        // Opens User Master and switches to Add mode before any field is posted.
        var page = MasterDataPage.Open("UserMaster.aspx");
        page.Add();
        var fields = new Dictionary<string, string> { ["User_Name"] = name, ["TxtPwd"] = password, ["Email_Id"] = name + "@example.com", ["UserIsActive"] = "True" };
        if (clientId > 0)
        {
            // When a client is given, posts the client change first. RightsBox and Multi then read
            // the page HTML as it stands after that postback.
            fields["Client"] = clientId.ToString();
            page.Change("Client", fields);
        }
        // Check boxes are sent as name/"on" pairs, and leaving a box out means unchecked. So
        // open=false with insert=true posts only the insert box, which the rights rule then
        // refuses.
        var extra = new List<KeyValuePair<string, string>>();
        if (open)
            extra.Add(new(RightsBox(page, "Client Master", "Form_Open"), "on"));
        if (insert)
            extra.Add(new(RightsBox(page, "Client Master", "Form_Insert"), "on"));
        // Group membership is a multi-select, so its values go in as extra pairs rather than as
        // dictionary entries.
        if (groupId > 0)
            extra.AddRange(page.Multi("User_Group", groupId.ToString()));
        // One Save posts the fields and all the rights and group pairs together. Callers then read
        // Message or Error from the returned page.
        page.Save(fields, extra);
        return page;
    }

    [Fact]
    public void ClientMasterAddsEditsStepsSearchesExportsAndPrints()
    {
        // Covers the full client workflow in one session: add, search, edit, stepping, exports,
        // print, and adding from the entry tab.
        string x = MasterDataPage.Unique();
        var page = MasterDataPage.Open("clientmaster.aspx");
        page.AddRecord(Client("CA" + x));
        Assert.Equal("Record saved sucessfully!!", page.Message);
        // After the add, the page shows the new client, and its Position matches where that name
        // sits in the database's name order.
        Assert.Equal(("CA" + x, "CA" + x), (page.Value("Client_Name"), ClientAt(page.Position)));
        page.AddRecord(Client("CB" + x));
        // In LIKE, _ matches exactly one character, so C_<x> counts both CA<x> and CB<x>. The
        // count is taken before CT<x> is added later.
        Assert.Equal(2L, SiteFixture.Sql($"SELECT COUNT(*) FROM client_master WHERE client_name LIKE 'C_{x}'"));

        // Search "Client Name Start With CA<x>", open the hit, edit it.
        page.Search("Client Name", "Start With", "CA" + x);
        // Column 1 of the grid holds the client name; the search must return only CA<x>.
        Assert.Equal(new[] { "CA" + x }, page.GridRows().Select(r => r[1]));
        page.EditRow("CA" + x);
        Assert.Equal("CA" + x, page.Value("Client_Name"));
        Assert.Equal("Australia", page.Value("Country"));
        // Save here posts only the changed fields on top of the record EditRow loaded, so it
        // updates CA<x> rather than adding a row.
        page.Save(new() { ["Contact_No"] = "0411111111", ["Country"] = "New Zealand" });
        Assert.Equal("0411111111|New Zealand", SiteFixture.Sql($"SELECT contact_no || '|' || country FROM client_master WHERE client_name = 'CA{x}'"));

        // First / Last / Previous / Next show the record at that position of the name order.
        page.First();
        Assert.Equal(1, page.Position);
        Assert.Equal(ClientAt(1), page.Value("Client_Name"));
        // Other sessions may add clients meanwhile, so Last/Previous/Next are checked against each other.
        page.Last();
        // Last's position is kept so Previous and Next can be checked relative to it, whatever the
        // total is at that moment.
        int last = page.Position;
        string lastName = page.Value("Client_Name");
        Assert.True(last >= 2);
        page.Previous();
        Assert.Equal(last - 1, page.Position);
        // Compares as citext so the ordering check is case-insensitive. The record one step before
        // last must sort before the last name.
        Assert.Equal(true, SiteFixture.Sql($"SELECT '{page.Value("Client_Name")}'::citext < '{lastName}'::citext"));
        page.Next();
        Assert.Equal(last, page.Position);
        Assert.Equal(lastName, page.Value("Client_Name"));

        // Excel, Word and print hold the grid's rows.
        page.Search("Client Name", "End With", x);
        // Both CA<x> and CB<x> end with x, so the grid holds exactly those two rows.
        Assert.Equal(2, page.GridRows().Count);
        var excel = page.Export("printExcel");
        Assert.Contains("DIDGroupName.xls", excel.Disposition);
        Assert.Equal("application/vnd.ms-excel", excel.ContentType);
        // The export body must hold the names as cell text but no Edit link text. That shows the
        // grid's action column is left out of the export.
        Assert.Contains(">CA" + x + "<", excel.Body);
        Assert.Contains(">CB" + x + "<", excel.Body);
        Assert.DoesNotContain(">Edit<", excel.Body);
        // The search is run again before each export or print, so each one starts from the same
        // two-row grid.
        page.Search("Client Name", "End With", x);
        var word = page.Export("printWord");
        Assert.Contains("DIDGroupName.doc", word.Disposition);
        Assert.Contains(">CB" + x + "<", word.Body);
        page.Search("Client Name", "End With", x);
        string printed = page.Print();
        Assert.Contains("window.print()", printed);
        Assert.Contains(">CA" + x + "<", printed);
        Assert.Contains(">CB" + x + "<", printed);

        // The entry tab clears into Add mode: Save adds the client.
        page.Tab(0);
        // Saving from the cleared entry tab inserts CT<x> as a new client; the count proves a
        // single row exists.
        page.Save(Client("CT" + x));
        Assert.Equal(1L, SiteFixture.Sql($"SELECT COUNT(*) FROM client_master WHERE client_name = 'CT{x}'"));
    }

    [Fact]
    public void ClientWithAnExistingNameIsRefused()
    {
        string x = MasterDataPage.Unique();
        // The existing client is created as CD<x>, and the page then tries cd<x>. A refusal shows
        // the duplicate check ignores case.
        NewClient("CD" + x);
        var page = MasterDataPage.Open("clientmaster.aspx");
        page.AddRecord(Client("cd" + x));
        Assert.Equal("Client Name already Exists", page.Error);
        // Only the original CD<x> row remains, so the refused add stored nothing.
        Assert.Equal(1L, SiteFixture.Sql($"SELECT COUNT(*) FROM client_master WHERE client_name = 'CD{x}'"));
    }

    [Fact]
    public void SaveWithAnEmptyRequiredNameStoresNothing()
    {
        // Counts clients first; the later count must be equal, since other clients are not touched
        // by this test.
        long before = (long)SiteFixture.Sql("SELECT COUNT(*) FROM client_master");
        var page = MasterDataPage.Open("clientmaster.aspx");
        page.AddRecord(Client(""));
        // The validator span renders with a visible style, and no success message is set.
        Assert.Contains("rfvClient_Name\" style=\"color:Red;\">Client name required<", page.Html); // shown: no display:none
        Assert.Equal("", page.Message);
        Assert.Equal(before, SiteFixture.Sql("SELECT COUNT(*) FROM client_master"));
    }

    [Fact]
    public void ClientUsedBySiteCannotBeDeletedButAnUnusedOneCan()
    {
        string x = MasterDataPage.Unique();
        // CU<x> gets a site, so it is in use; CF<x> has none.
        NewSite("S" + x, NewClient("CU" + x));
        NewClient("CF" + x);
        var page = MasterDataPage.Open("clientmaster.aspx");
        page.Search("Client Name", "=", "CU" + x);
        page.EditRow("CU" + x);
        page.Delete();
        // The in-use client is refused. The same page is then searched again for the free client,
        // which deletes and leaves a user_log entry naming it.
        Assert.Equal("You can't delete This client because it is used in Site Master!", page.Error);
        page.Search("Client Name", "=", "CF" + x);
        page.EditRow("CF" + x);
        page.Delete();
        Assert.Equal("Record deleted sucessfully!!", page.Message);
        // C_<x> matches CU<x> and CF<x>, so one remaining row means only CF<x> was removed.
        Assert.Equal(1L, SiteFixture.Sql($"SELECT COUNT(*) FROM client_master WHERE client_name LIKE 'C_{x}'"));
        Assert.Equal(1L, SiteFixture.Sql($"SELECT COUNT(*) FROM user_log WHERE log_text = 'Client CF{x} Deleted.'"));
    }

    [Fact]
    public void NumericSearchColumnGivenTextIsRefused()
    {
        var page = MasterDataPage.Open("clientmaster.aspx");
        // Client Id is a numeric column, so the text abc is refused before any search runs.
        page.Search("Client Id", "=", "abc");
        Assert.Equal("Search Value should be Numeric", page.Error);
    }

    [Fact]
    public void GroupMasterAddsAGroupWithTwoSitesAndRefusesDeleteWhileAUserIsInIt()
    {
        // Creates a group with two of three sites, checks the grid and reopened selection, then
        // checks delete is blocked while a user_group row references the group.
        string x = MasterDataPage.Unique();
        int client = NewClient("GC" + x);
        int s1 = NewSite("SA" + x, client), s2 = NewSite("SB" + x, client);
        NewSite("SC" + x, client);
        NewGroup("F" + x, 0); // no client; sorts before G<x>
        var page = MasterDataPage.Open("group.aspx");
        page.Add();
        // The client change postback fills the site list; all three of the client's sites must
        // appear before any are chosen.
        page.Change("Client", new() { ["Client"] = client.ToString() });
        Assert.Equal(3, Regex.Matches(page.Html, ">S[ABC]" + x + "<").Count);
        // Only SA<x> and SB<x> are posted as selected group sites.
        page.Save(new() { ["Group_Name"] = "G" + x, ["GroupIsActive"] = "True" }, page.Multi("Group_Sites", s1.ToString(), s2.ToString()));
        Assert.Equal("Record saved sucessfully!!", page.Message);
        page.Search("Group Name", "=", "G" + x);
        var row = Assert.Single(page.GridRows());
        // Column 1 is the group name and column 2 the client name. The last column joins the
        // selected site names with a comma, in the order SA then SB.
        Assert.Equal(new[] { "G" + x, "GC" + x, "SA" + x + ",SB" + x }, new[] { row[1], row[2], row[^1] });

        page.EditRow("G" + x);
        // Sorted so the check holds whatever order the page lists the selected options in.
        Assert.Equal(new[] { s1.ToString(), s2.ToString() }, page.Selected("Group_Sites").OrderBy(v => v));
        int group = Convert.ToInt32(SiteFixture.Sql($"SELECT group_id FROM group_master WHERE group_name = 'G{x}'"));
        // A user_group row with user_id -1 is enough to make the group count as in use; it is
        // removed before the second delete.
        SiteFixture.Sql($"INSERT INTO user_group (user_id, group_id) VALUES (-1, {group})");
        page.Delete();
        Assert.Equal("You can't delete This Group because it is used in User Master !", page.Error);
        SiteFixture.Sql($"DELETE FROM user_group WHERE group_id = {group}");
        page.Delete();
        Assert.Equal("Record deleted sucessfully!!", page.Message);
        Assert.Equal(0L, SiteFixture.Sql($"SELECT COUNT(*) FROM group_master WHERE group_id = {group}"));
    }

    [Fact]
    public void UserMasterAddsAUserWhoSignsInAndSeesOnlyClientMaster()
    {
        // Adds a user with open and insert rights on Client Master, a client and a group. It then
        // signs in as that user and checks the landing page and menu.
        string x = MasterDataPage.Unique();
        int client = NewClient("UC" + x);
        int group = NewGroup("UG" + x, client);
        var page = AddUser("u" + x, "pw" + x, open: true, insert: true, client, group);
        Assert.Equal("Record saved sucessfully!!", page.Message);
        // The join keeps only rights rows with open or insert set. So the single expected row is
        // form 8 with open and insert true and update and delete false, along with the stored
        // client and group ids.
        Assert.Equal($"{client}|{group}|8 true true false false", SiteFixture.Sql(
            $"SELECT u.client_id || '|' || g.group_id || '|' || r.form_id || ' ' || r.form_open || ' ' || r.form_insert || ' ' || r.form_update || ' ' || r.form_delete " +
            $"FROM user_master u JOIN user_group g ON g.user_id = u.user_id JOIN rights_master r ON r.user_id = u.user_id AND (r.form_open OR r.form_insert) WHERE u.user_name = 'u{x}'"));
        // The user grid shown to the admin does not include an admin row.
        Assert.DoesNotContain(page.GridRows(), r => r[1] == "admin");

        // Non-admin users land on the map page; the top menu is the same on every master page.
        var user = new Browser().SignIn("u" + x, "pw" + x);
        Assert.Equal("/ViewMap.aspx", user.Url.AbsolutePath);
        // Takes the menu markup from the opening ul up to the first h2 of the Client Master page.
        // The only link in it must be clientmaster.aspx, the one form this user may open.
        string menu = Regex.Match(user.Get("clientmaster.aspx"), "<ul class=\"menu\">.*?<h2>", RegexOptions.Singleline).Value;
        Assert.Equal(new[] { "clientmaster.aspx" }, Regex.Matches(menu, "href=['\"]([^'\"]+)").Select(m => m.Groups[1].Value));
    }

    [Fact]
    public void LastOnUserMasterWithAdminLastByNameStopsThere()
    {
        // Users named after "admin" are moved before it for the test and given their names back.
        string mark = "0~" + MasterDataPage.Unique() + "~";
        // Names above admin get the mark prefix. Starting with 0, they sort ahead of admin, so
        // admin becomes last by name.
        SiteFixture.Sql($"UPDATE user_master SET user_name = '{mark}' || user_name WHERE user_name > 'admin'");
        try
        {
            // A user starting with Aaron sorts before admin, so admin stays last while the first
            // record is someone else.
            SiteFixture.CreateUser("Aaron" + MasterDataPage.Unique(), "pw");
            var page = MasterDataPage.Open("UserMaster.aspx");
            page.Last();
            int last = page.Position;
            // Last lands on the final position, which equals the total user count.
            Assert.Equal(SiteFixture.Sql("SELECT COUNT(*) FROM user_master"), (long)last);
            // Next at the end and Previous at the start leave the position where it was.
            page.Next();
            Assert.Equal(last, page.Position);
            page.First();
            page.Previous();
            Assert.Equal(1, page.Position);
            Assert.Equal(SiteFixture.Sql("SELECT user_name::text FROM user_master ORDER BY user_master.user_name LIMIT 1"), page.Value("User_Name"));
        }
        finally
        {
            // Strips the prefix: substr from mark.Length + 1 drops exactly the prefixed
            // characters. For a mark of length 10, it keeps the name from character 11 on.
            SiteFixture.Sql($"UPDATE user_master SET user_name = substr(user_name, {mark.Length + 1}) WHERE user_name LIKE '{mark}%'");
        }
        // After the names are restored, the login page still renders its user-name box.
        Assert.Contains("txtUserName", new Browser().Get("Login.aspx"));
    }

    [Fact]
    public void DeletingAUserRemovesItsRightsAndGroupsAndLeavesTheNextUsers()
    {
        string x = MasterDataPage.Unique();
        int group = NewGroup("DG" + x, NewClient("DC" + x));
        // A is given three rights rows and B four, and both are added to the same group.
        int a = SiteFixture.CreateUser("Del" + x + "A", "pw", (8, true, true), (9, true, false), (10, true, false));
        int b = SiteFixture.CreateUser("Del" + x + "B", "pw", (8, true, true), (9, true, false), (10, true, false), (11, true, false));
        SiteFixture.Sql($"INSERT INTO user_group VALUES ({a}, {group}), ({b}, {group})");
        var page = MasterDataPage.Open("UserMaster.aspx");
        page.Search("User Name", "Start With", "Del" + x);
        page.EditRow("Del" + x + "A");
        page.Delete();
        Assert.Equal("Record deleted sucessfully!!", page.Message);
        // Builds a count line for one user: user rows, rights rows and group rows, separated by
        // spaces.
        string Left(int user) => (string)SiteFixture.Sql($"SELECT (SELECT COUNT(*) FROM user_master WHERE user_id = {user}) || ' ' || " +
            $"(SELECT COUNT(*) FROM rights_master WHERE user_id = {user}) || ' ' || (SELECT COUNT(*) FROM user_group WHERE user_id = {user})");
        // Deleting A removes its user row with its rights and group rows. B keeps its one user
        // row, four rights and one group.
        Assert.Equal("0 0 0", Left(a));
        Assert.Equal("1 4 1", Left(b));
    }

    [Fact]
    public void ResetPasswordSetsThePasswordToTheUserName()
    {
        string x = MasterDataPage.Unique();
        var page = AddUser("r" + x, "pw" + x, open: true, insert: false);
        page.Search("User Name", "=", "r" + x);
        page.EditRow("r" + x);
        // The edit form shows the stored password in TxtPwd, the same one the user was added with.
        Assert.Equal("pw" + x, page.Value("TxtPwd"));
        page.Click("btnResetPassword");
        Assert.Equal("Password reset sucessfully !", page.Message);
        // After the reset, the user name works as the password. Signing in with it must not send
        // the browser back to Login.aspx.
        var user = new Browser().SignIn("r" + x, "r" + x);
        Assert.DoesNotContain("Login.aspx", user.Url.AbsolutePath);
    }

    [Fact]
    public void InsertRightWithoutOpenRightIsRefused()
    {
        string x = MasterDataPage.Unique();
        // Insert without open on Client Master is refused with the page's own message.
        var page = AddUser("n" + x, "pw" + x, open: false, insert: true);
        Assert.Equal("Open rights are must for Insert/Update/Delete rights for Client Master", page.Error);
        // The refused save stored no user row.
        Assert.Equal(0L, SiteFixture.Sql($"SELECT COUNT(*) FROM user_master WHERE user_name = 'n{x}'"));
    }

    [Fact]
    public void AddWithoutInsertRightShowsAccessDenied()
    {
        string x = MasterDataPage.Unique();
        // Creates a user who may open Client Master but not insert, then opens the page as that
        // user.
        AddUser("d" + x, "pw" + x, open: true, insert: false);
        var page = MasterDataPage.Open("clientmaster.aspx", "d" + x, "pw" + x);
        // The page's lblAddRight label renders False for this user, and Add is answered with
        // Access Denied.
        Assert.Equal("False", page.Label("lblAddRight"));
        page.Add();
        Assert.Equal("Access Denied.", page.Error);
    }

    [Fact]
    public void CompanySetupShowsTheRowAndKeepsASavedChange()
    {
        var page = MasterDataPage.Open("companysetup.aspx");
        // Company Setup shows the single company_setup row; its name and security protocol must
        // match the database.
        string name = (string)SiteFixture.Sql("SELECT company_name::text FROM company_setup");
        // The current contact number is kept so the end of the test can save it back.
        string before = page.Value("Contact_Number");
        Assert.Equal(name, page.Value("Company_Name"));
        Assert.Equal(SiteFixture.Sql("SELECT security_protocol::text FROM company_setup"), page.Value("Security_Protocol"));
        string x = MasterDataPage.Unique();
        // Saves a unique contact number, and Reload proves it was stored and shown again with the
        // name untouched.
        page.Click("imgBtnSave", new() { ["Contact_Number"] = x });
        Assert.Equal("Record Update Sucessfully!!", page.Message);
        page.Reload();
        Assert.Equal(x, page.Value("Contact_Number"));
        Assert.Equal(name, page.Value("Company_Name"));
        // Puts the previous contact number back and confirms the row holds it again.
        page.Click("imgBtnSave", new() { ["Contact_Number"] = before });
        Assert.Equal(before, SiteFixture.Sql("SELECT contact_no::text FROM company_setup"));
    }

    [Fact]
    public void SaveButtonsValidateInTheBrowserBeforeAnyPostback()
    {
        var browser = new Browser().SignIn("admin", "admin");
        // Each case gives a page, its save button, and the validation group that button must pass
        // to Page_ClientValidate. Client Master uses entry; the other two use an empty group.
        foreach (var (path, button, group) in new[] { ("clientmaster.aspx", "imgBtnSave", "entry"), ("changepassword.aspx", "imgBtnAdd", ""), ("companysetup.aspx", "imgBtnSave", "") })
        {
            browser.Get(path);
            // Finds the onclick of the element whose id ends in _ plus the button name. The value
            // is HTML-decoded before comparing, because the attribute encodes its quotes.
            string onclick = Regex.Match(browser.Html, "id=\"[^\"]*_" + button + "\"[^>]*onclick=\"([^\"]*)\"").Groups[1].Value;
            Assert.StartsWith("return Page_ClientValidate('" + group + "');", System.Net.WebUtility.HtmlDecode(onclick));
        }
    }
}
