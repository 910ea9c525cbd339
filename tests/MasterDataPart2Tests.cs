/*
 * Drives the Site, Field, Crop, Soil Type and Irrigation Type masters through the running site and
 * checks the database after each step. Rows needed by a test are inserted directly through
 * SiteFixture.Sql. Most workflows go through Job, which adds two records, edits one, steps through
 * the list, and exports and prints a search. Other tests cover field dates, saving again after an
 * add, group-limited site lists, missing rights, duplicate names, in-use records and the soil
 * water checks. Names end in a suffix from MasterDataPage.Unique so that LIKE patterns match only
 * this test's rows.
 */
using System.Text.RegularExpressions;

namespace Irrigation.Tests;

/// <summary>Site, Field, Crop, Soil Type and Irrigation Type masters, driven through the running site.</summary>
[Collection("site")]
public class MasterDataPart2Tests
{
    /// <summary>
    /// Runs SQL that yields one value and converts it to an int; used for RETURNING ids and single
    /// lookups.
    /// </summary>
    private static int Id(string sql) => Convert.ToInt32(SiteFixture.Sql(sql));
    private static int NewClient(string name) => Id($"INSERT INTO client_master (client_name, clientisactive) VALUES ('{name}', true) RETURNING client_id");
    private static int NewSite(string name, int clientId) => Id($"INSERT INTO site_master (site_name, client_id, siteisactive) VALUES ('{name}', {clientId}, true) RETURNING site_id");
    private static int NewCrop(string name) => Id($"INSERT INTO crop_master (crop_name) VALUES ('{name}') RETURNING crop_id");
    /// <summary>
    /// The inserted soil type is given non-zero water values, unlike the refused case at the end of
    /// the file.
    /// </summary>
    private static int NewSoil(string name) => Id($"INSERT INTO soil_type_master (soil_type, total_available_water, readily_available_water) VALUES ('{name}', 100, 50) RETURNING soil_type_id");
    private static int NewIrrigation(string name) => Id($"INSERT INTO irrigation_type_master (irrigation_type, output_holes) VALUES ('{name}', 2) RETURNING irrigation_type_id");

    /// <summary>A client with a site, and a crop, soil type and irrigation type, for fields.</summary>
    private static (int Client, int Site, int Crop, int Soil, int Irrigation) FieldParts(string x)
    {
        int client = NewClient("FC" + x);
        // Builds one full set of parts for a field; the prefixes FC, FS, FCr, FSo and FIr plus x
        // are what later searches and LIKE checks look for.
        return (client, NewSite("FS" + x, client), NewCrop("FCr" + x), NewSoil("FSo" + x), NewIrrigation("FIr" + x));
    }

    /// <summary>
    /// Builds the posted values for a field from a set of parts. Field_Status 1 is the value later
    /// read back as 1 and stored as a true flag; the date is day-first.
    /// </summary>
    private static Dictionary<string, string> Field(string name, (int Client, int Site, int Crop, int Soil, int Irrigation) p, string date = "15/08/2025") => new()
    {
        ["Client_Id"] = p.Client.ToString(), ["Site_Id"] = p.Site.ToString(), ["Field_Name"] = name, ["Planting_Date"] = date,
        ["REfill_Point"] = "30", ["Crop_Id"] = p.Crop.ToString(), ["Soil_Type_Id"] = p.Soil.ToString(),
        ["Irrigation_Type_Id"] = p.Irrigation.ToString(), ["Irrigation_Flow"] = "1.5", ["Field_Status"] = "1",
    };

    /// <summary>Field Master's Add: the client's change fills the site list, then Save.</summary>
    private static void AddField(MasterDataPage page, Dictionary<string, string> fields)
    {
        page.Add();
        // Posts the client change first, so the site list holds that client's sites before Save
        // posts Site_Id.
        page.Change("Client_Id", new() { ["Client_Id"] = fields["Client_Id"] });
        page.Save(fields);
    }

    /// <summary>
    /// A page's whole job: adds records a and b (names ending in x), searches a's name and opens it from
    /// the grid, saves <paramref name="edit"/> on it, steps First/Last/Previous/Next against
    /// <paramref name="names"/> (SQL giving the page's records' names in its order), then exports and
    /// prints the search "ends with x". Returns the page.
    /// </summary>
    private static MasterDataPage Job(string path, string nameField, string heading, string x, Dictionary<string, string> a,
        Dictionary<string, string> b, Dictionary<string, string> edit, string names, Action<MasterDataPage, Dictionary<string, string>> add = null)
    {
        // Pages without a client-driven list use a plain AddRecord; Field Master passes AddField.
        add ??= (p, f) => p.AddRecord(f);
        var page = MasterDataPage.Open(path);
        add(page, a);
        Assert.Equal("Record saved sucessfully!!", page.Message);
        // At is a local function declared further down; C# allows calling it here. Position must
        // map to a's name in the names query.
        Assert.Equal((a[nameField], a[nameField]), (page.Value(nameField), At(page.Position)));
        add(page, b);
        Assert.Equal("Record saved sucessfully!!", page.Message);

        page.Search(heading, "Start With", a[nameField]);
        // The search starts with a's full name, so the grid may hold other matches too; only a's
        // presence is required.
        Assert.Contains(page.GridRows(), r => r.Contains(a[nameField]));
        page.EditRow(a[nameField]);
        Assert.Equal(a[nameField], page.Value(nameField));
        page.Save(edit);
        Assert.Equal("Record saved sucessfully!!", page.Message);

        // Appends OFFSET n-1 LIMIT 1 to the caller's ordered query, so that query must not already
        // end with OFFSET or LIMIT. For example, n = 3 gives OFFSET 2.
        string At(int n) => (string)SiteFixture.Sql($"{names} OFFSET {n - 1} LIMIT 1");
        // Counts the same query as a subquery. With a and b already added, the count is at least
        // 2, so count - 1 is a valid position.
        int count = Convert.ToInt32(SiteFixture.Sql($"SELECT COUNT(*) FROM ({names}) n"));
        page.First();
        Assert.Equal((1, At(1)), (page.Position, page.Value(nameField)));
        page.Last();
        Assert.Equal((count, At(count)), (page.Position, page.Value(nameField)));
        // From Last, Previous must land one before the end and Next must return to the end. For
        // example, with 40 names, Previous goes to 39 and Next back to 40.
        page.Previous();
        Assert.Equal((count - 1, At(count - 1)), (page.Position, page.Value(nameField)));
        page.Next();
        Assert.Equal((count, At(count)), (page.Position, page.Value(nameField)));

        page.Search(heading, "End With", x);
        // Both a and b end with x, so the search holds exactly those two rows.
        Assert.Equal(2, page.GridRows().Count);
        var excel = page.Export("printExcel");
        Assert.Contains("DIDGroupName.xls", excel.Disposition);
        Assert.Contains(">" + a[nameField] + "<", excel.Body);
        Assert.Contains(">" + b[nameField] + "<", excel.Body);
        Assert.DoesNotContain(">Edit<", excel.Body);
        // The search is repeated before the Word export and the print, so each one starts from the
        // same two-row grid.
        page.Search(heading, "End With", x);
        var word = page.Export("printWord");
        Assert.Contains("DIDGroupName.doc", word.Disposition);
        Assert.Contains(">" + b[nameField] + "<", word.Body);
        page.Search(heading, "End With", x);
        string printed = page.Print();
        Assert.Contains(">" + a[nameField] + "<", printed);
        Assert.Contains(">" + b[nameField] + "<", printed);
        return page;
    }

    [Fact]
    public void SiteMasterAddsEditsStepsSearchesExportsAndPrints()
    {
        string x = MasterDataPage.Unique();
        int client = NewClient("SC" + x);
        // Site values for the current client; the edit later sets Location and turns the active
        // flag off.
        Dictionary<string, string> Site(string name) => new()
        {
            ["Client"] = client.ToString(), ["Site_Name"] = name, ["Site_Address"] = "1 Farm Road", ["Area"] = "12", ["Location"] = "North",
            ["Longitude"] = "150.1", ["Latitude"] = "-33.2", ["Description"] = "test", ["SiteIsActive"] = "True",
        };
        // The names query joins client_master, so only sites whose client row exists are counted
        // and ordered.
        Job("Site.aspx", "Site_Name", "Site Name", x, Site("SA" + x), Site("SB" + x), new() { ["Location"] = "South", ["SiteIsActive"] = "False" },
            "SELECT site_name::text FROM site_master JOIN client_master ON client_master.client_id = site_master.client_id ORDER BY site_master.site_name");
        // The edit stored the new location, the false active flag and the unchanged client.
        Assert.Equal($"South|false|{client}", SiteFixture.Sql($"SELECT location || '|' || siteisactive || '|' || client_id FROM site_master WHERE site_name = 'SA{x}'"));
    }

    [Fact]
    public void FieldMasterAddsEditsStepsSearchesExportsAndPrints()
    {
        string x = MasterDataPage.Unique();
        var parts = FieldParts(x);
        // Field Master is added through AddField, and its edit sets the refill point and
        // Field_Status 0.
        Job("o1-FenneVex.aspx", "Field_Name", "Field Name", x, Field("FA" + x, parts), Field("FB" + x, parts),
            new() { ["REfill_Point"] = "42", ["Field_Status"] = "0" }, "SELECT field_name::text FROM field_master ORDER BY field_master.field_name", AddField);
        // After the edit, Field_Status 0 reads back as false, while the site, crop, soil and
        // irrigation ids stay as posted.
        Assert.Equal($"42|false|{parts.Site}|{parts.Crop}|{parts.Soil}|{parts.Irrigation}", SiteFixture.Sql(
            $"SELECT refill_point || '|' || field_status || '|' || site_id || '|' || crop_id || '|' || soil_type_id || '|' || irrigation_type_id FROM field_master WHERE field_name = 'FA{x}'"));
    }

    [Fact]
    public void CropMasterAddsEditsStepsSearchesExportsAndPrints()
    {
        string x = MasterDataPage.Unique();
        Dictionary<string, string> Crop(string name) => new()
        {
            ["Crop_Name"] = name, ["Initial_Groth_Phase"] = "20", ["Middle_Groth_Phase"] = "40", ["Mature_Groth_Phase"] = "60", ["Maximum_Lifecycle"] = "120",
            ["Initial_Root_Depth"] = "10", ["Middle_Root_Depth"] = "20", ["Mature_Root_Depth"] = "30", ["Initial_Crop_Coefficient"] = "0.3",
            ["Middle_Crop_Coefficient"] = "1.1", ["Mature_Crop_Coefficient"] = "0.5", ["Depletion_Factor"] = "0.55", ["Effictiv_Area"] = "0.8",
        };
        Job("CropMaster.aspx", "Crop_Name", "Crop Name", x, Crop("CA" + x), Crop("CB" + x), new() { ["Maximum_Lifecycle"] = "150" },
            "SELECT crop_name::text FROM crop_master ORDER BY crop_master.crop_name");
        // concat_ws joins every stored crop number with a pipe. Only Maximum_Lifecycle differs
        // from the added values, after the edit.
        Assert.Equal("20|40|60|150|10|20|30|0.3|1.1|0.5|0.55|0.8", SiteFixture.Sql(
            "SELECT concat_ws('|', initial_groth_phase, middle_groth_phase, mature_groth_phase, maximum_lifecycle, initial_root_depth, middle_root_depth, " +
            $"mature_root_depth, initial_crop_coefficient, middle_crop_coefficient, mature_crop_coefficient, depletion_factor, effictiv_area) FROM crop_master WHERE crop_name = 'CA{x}'"));
    }

    [Fact]
    public void SoilTypeMasterAddsEditsStepsSearchesExportsAndPrints()
    {
        string x = MasterDataPage.Unique();
        Dictionary<string, string> Soil(string name) => new() { ["Soil_Type"] = name, ["Total_Available_Water"] = "120", ["Readily_Available_Water"] = "60" };
        Job("SoileTypeMaster.aspx", "Soil_Type", "Soil Type", x, Soil("TA" + x), Soil("TB" + x), new() { ["Readily_Available_Water"] = "70.5" },
            "SELECT soil_type::text FROM soil_type_master ORDER BY soil_type_master.soil_type");
        // The decimal readily-available value saved by the edit is stored as given.
        Assert.Equal("120|70.5", SiteFixture.Sql($"SELECT total_available_water || '|' || readily_available_water FROM soil_type_master WHERE soil_type = 'TA{x}'"));
    }

    [Fact]
    public void IrrigationTypeMasterAddsEditsStepsSearchesExportsAndPrints()
    {
        string x = MasterDataPage.Unique();
        Job("IrrigationTypeMaster.aspx", "Irrigation_Type", "Irrigation Type", x, new() { ["Irrigation_Type"] = "IA" + x, ["Output_Holes"] = "4" },
            new() { ["Irrigation_Type"] = "IB" + x, ["Output_Holes"] = "2" }, new() { ["Output_Holes"] = "6" },
            "SELECT irrigation_type::text FROM irrigation_type_master ORDER BY irrigation_type_master.irrigation_type");
        // output_holes must come back as an int 6 from the edit.
        Assert.Equal(6, SiteFixture.Sql($"SELECT output_holes FROM irrigation_type_master WHERE irrigation_type = 'IA{x}'"));
    }

    [Fact]
    public void FieldPlantingDateRoundTripsAndFidOpensTheField()
    {
        string x = MasterDataPage.Unique();
        var page = MasterDataPage.Open("o1-FenneVex.aspx");
        // The field is added with a day-first planting date.
        AddField(page, Field("FD" + x, FieldParts(x), "01/03/2026"));
        Assert.Equal("Record saved sucessfully!!", page.Message);
        // The date is stored as the same calendar day, read back here in ISO year-month-day form.
        Assert.Equal("2026-03-01", SiteFixture.Sql($"SELECT to_char(planting_date, 'YYYY-MM-DD') FROM field_master WHERE field_name = 'FD{x}'"));

        // A Fid query string holding the field id opens that field directly, showing its name, the
        // day-first date and status 1.
        page.Browser.Get("o1-FenneVex.aspx?Fid=" + Id($"SELECT field_id FROM field_master WHERE field_name = 'FD{x}'"));
        Assert.Equal("FD" + x, page.Value("Field_Name"));
        Assert.Equal("01/03/2026", page.Value("Planting_Date"));
        Assert.Equal("1", page.Value("Field_Status"));
        // Opening the same field from the grid shows the same day-first date.
        page.Search("Field Name", "=", "FD" + x);
        page.EditRow("FD" + x);
        Assert.Equal("01/03/2026", page.Value("Planting_Date"));
    }

    [Fact]
    public void SavingAgainRightAfterAddEditsTheNewSiteAndField()
    {
        string x = MasterDataPage.Unique();
        var parts = FieldParts(x);
        var site = MasterDataPage.Open("Site.aspx");
        // The site is added with only the fields it needs, and the following Save posts just
        // Location.
        site.AddRecord(new() { ["Client"] = parts.Client.ToString(), ["Site_Name"] = "SN" + x, ["Site_Address"] = "a", ["Area"] = "1" });
        // Saving straight after an add updates the record just added, which the final query sees
        // as the changed location.
        site.Save(new() { ["Location"] = "fixed" });
        Assert.Equal("Record saved sucessfully!!", site.Message);
        var field = MasterDataPage.Open("o1-FenneVex.aspx");
        AddField(field, Field("FN" + x, parts));
        // The same holds for Field Master: the second Save changes the new field's refill point.
        field.Save(new() { ["REfill_Point"] = "55" });
        Assert.Equal("Record saved sucessfully!!", field.Message);
        Assert.Equal("fixed|55", SiteFixture.Sql($"SELECT (SELECT location FROM site_master WHERE site_name = 'SN{x}') || '|' || (SELECT refill_point FROM field_master WHERE field_name = 'FN{x}')"));
    }

    [Fact]
    public void OtherUserSeesOnlyTheSitesOfTheirGroups()
    {
        string x = MasterDataPage.Unique();
        int client = NewClient("GC" + x);
        int inGroup = NewSite("GIn" + x, client);
        NewSite("GOut" + x, client);
        // The group holds only the GIn site, and the user below is put in that group under the
        // same client.
        int group = Id($"INSERT INTO group_master (group_name, client_id, groupisactive) VALUES ('G{x}', {client}, true) RETURNING group_id");
        SiteFixture.Sql($"INSERT INTO group_site (group_id, site_id) VALUES ({group}, {inGroup})");
        // The user gets open and insert on the Site form, looked up by its URL; update is switched
        // on afterwards so the save below is allowed.
        int user = SiteFixture.CreateUser("gu" + x, "pw", (Id("SELECT form_id FROM menu_master WHERE form_url = 'Site.aspx'"), true, true));
        SiteFixture.Sql($"UPDATE user_master SET client_id = {client} WHERE user_id = {user}; INSERT INTO user_group (user_id, group_id) VALUES ({user}, {group}); UPDATE rights_master SET form_update = true WHERE user_id = {user}");

        var page = MasterDataPage.Open("Site.aspx", "gu" + x, "pw");
        // Column 2 of the user's grid holds the site name; only the grouped site is listed.
        Assert.Equal(new[] { "GIn" + x }, page.GridRows().Select(r => r[2]));
        // Reads the client drop-down out of the HTML; it offers only 0 and this user's client.
        string clients = Regex.Match(page.Html, "<select[^>]*\\$Client\"[^>]*>.*?</select>", RegexOptions.Singleline).Value;
        Assert.Equal(new[] { "0", client.ToString() }, Regex.Matches(clients, "value=\"([^\"]*)\"").Select(m => m.Groups[1].Value));
        // With a single visible site, Last is position 1. Saving keeps the page on that record.
        page.Last();
        Assert.Equal((1, "GIn" + x), (page.Position, page.Value("Site_Name")));
        page.Save(new() { ["Site_Address"] = "a", ["Area"] = "1" });
        Assert.Equal(1, page.Position);
        page.Search("Site Name", "=", "GOut" + x);
        // Searching for a site outside the user's groups finds nothing.
        Assert.Equal("No Record Found.", page.Error);
    }

    [Fact]
    public void UserWithoutDeleteEditOrAddRightGetsAccessDeniedAndNothingChanges()
    {
        string x = MasterDataPage.Unique();
        var p = FieldParts(x);
        Id($"INSERT INTO field_master (field_name, client_id, site_id) VALUES ('FF{x}', {p.Client}, {p.Site}) RETURNING field_id");
        int g = Id($"INSERT INTO group_master (group_name, client_id, groupisactive) VALUES ('FG{x}', {p.Client}, true) RETURNING group_id");
        // Each case is a form id, the page, its name field and the prefix of a record that exists
        // for it. FU<x> is the test user's own name, used for User Master.
        var cases = new[] { (9, "Site.aspx", "Site_Name", "FS"), (10, "o1-FenneVex.aspx", "Field_Name", "FF"), (11, "CropMaster.aspx", "Crop_Name", "FCr"),
            (12, "SoileTypeMaster.aspx", "Soil_Type", "FSo"), (13, "IrrigationTypeMaster.aspx", "Irrigation_Type", "FIr"), (8, "clientmaster.aspx", "Client_Name", "FC"),
            (14, "group.aspx", "Group_Name", "FG"), (15, "UserMaster.aspx", "User_Name", "FU") };
        // Open right only; Soil Type and User Master also insert, for their edit check.
        int u = SiteFixture.CreateUser("FU" + x, "pw", cases.Select(c => (c.Item1, true, c.Item1 is 12 or 15)).ToArray());
        // The user is tied to the parts' client, the group to the parts' site, and the user to
        // that group.
        SiteFixture.Sql($"UPDATE user_master SET client_id = {p.Client} WHERE user_id = {u}; INSERT INTO group_site (group_id, site_id) VALUES ({g}, {p.Site}); INSERT INTO user_group VALUES ({u}, {g})");
        foreach (var (form, path, field, prefix) in cases)
        {
            string name = prefix + x;
            // The site page also needs address and area, so form 9 posts those with the name.
            Dictionary<string, string> Named(string n) => form == 9 ? new() { [field] = n, ["Site_Address"] = "a", ["Area"] = "1" } : new() { [field] = n };
            var page = MasterDataPage.Open(path, "FU" + x, "pw");
            // Turns the field name into the search heading; for example, Site_Name becomes Site
            // Name.
            page.Search(field.Replace('_', ' '), "=", name);
            page.EditRow(name);
            // Delete and an edit save on the opened record are both refused.
            page.Delete();
            Assert.Equal("Access Denied.", page.Error);
            page.Save(Named(name + "e"));
            Assert.Equal("Access Denied.", page.Error);
            // Forms 12 and 15 have insert, so only the other forms are switched to Add mode by
            // going to tab 1 and back to tab 0. There a new save must also be refused.
            if (form is not (12 or 15))
            {
                page.Tab(1);
                page.Tab(0);
                page.Save(Named(name + "a"));
                Assert.Equal("Access Denied.", page.Error);
            }
            // Builds the table name from the field: for example, Crop_Name gives Crop_Master and
            // Soil_Type gives Soil_Type_Master. The aggregate of names starting with the record
            // name must be that name alone, with no e or a variant stored.
            Assert.Equal(name, SiteFixture.Sql($"SELECT string_agg({field}::text, ',') FROM {field.Replace("_Name", "")}_Master WHERE {field} LIKE '{name}%'"));
        }
    }

    [Fact]
    public void DuplicateNamesAreRefusedWithEachPagesMessage()
    {
        string x = MasterDataPage.Unique();
        var parts = FieldParts(x);
        // An existing field DF<x> is needed so that the lower-case df<x> add has something to
        // clash with.
        Id($"INSERT INTO field_master (field_name, client_id, site_id) VALUES ('DF{x}', {parts.Client}, {parts.Site}) RETURNING field_id");
        // Each case gives the page, an add that posts a lower-case copy of an existing name, the
        // expected error, and a count that must stay 1.
        var cases = new (string Path, Action<MasterDataPage> Add, string Error, string Count)[]
        {
            ("Site.aspx", p => p.AddRecord(new() { ["Client"] = parts.Client.ToString(), ["Site_Name"] = "fs" + x, ["Site_Address"] = "a", ["Area"] = "1" }),
                "Site Name already Exists", $"SELECT COUNT(*) FROM site_master WHERE site_name = 'FS{x}'"),
            ("o1-FenneVex.aspx", p => AddField(p, Field("df" + x, parts)), "Field Name already Exists", $"SELECT COUNT(*) FROM field_master WHERE field_name = 'DF{x}'"),
            ("CropMaster.aspx", p => p.AddRecord(new() { ["Crop_Name"] = "fcr" + x }), "Crop already Exists !!", $"SELECT COUNT(*) FROM crop_master WHERE crop_name = 'FCr{x}'"),
            ("SoileTypeMaster.aspx", p => p.AddRecord(new() { ["Soil_Type"] = "fso" + x, ["Total_Available_Water"] = "1", ["Readily_Available_Water"] = "1" }),
                "Soil Type already Exists", $"SELECT COUNT(*) FROM soil_type_master WHERE soil_type = 'FSo{x}'"),
            ("IrrigationTypeMaster.aspx", p => p.AddRecord(new() { ["Irrigation_Type"] = "fir" + x, ["Output_Holes"] = "3" }),
                "Irrigation Type already Exists", $"SELECT COUNT(*) FROM irrigation_type_master WHERE irrigation_type = 'FIr{x}'"),
        };
        foreach (var c in cases)
        {
            var page = MasterDataPage.Open(c.Path);
            c.Add(page);
            // The error is trimmed before comparing, so surrounding whitespace in the page's
            // message is ignored.
            Assert.Equal(c.Error, page.Error.Trim());
            Assert.Equal(1L, SiteFixture.Sql(c.Count));
        }
    }

    [Fact]
    public void RecordsUsedByAFieldCannotBeDeletedButUnusedOnesCan()
    {
        string x = MasterDataPage.Unique();
        var used = FieldParts(x);
        // The field uses every part in the first set, so that set's site, crop, soil and
        // irrigation type are all in use.
        Id($"INSERT INTO field_master (field_name, client_id, site_id, crop_id, soil_type_id, irrigation_type_id) " +
           $"VALUES ('UF{x}', {used.Client}, {used.Site}, {used.Crop}, {used.Soil}, {used.Irrigation}) RETURNING field_id");
        // The second set gets N before x, so its names sort and match apart from the used set. For
        // example, FSN<x> against FS<x>.
        var free = FieldParts("N" + x);
        // Each case names the page, its search heading, the used and free names, the refusal text,
        // and a LIKE count covering both names.
        var cases = new (string Path, string Heading, string Used, string Free, string Error, string Count)[]
        {
            ("Site.aspx", "Site Name", "FS" + x, "FSN" + x, "You can't delete This Site because it is used in Field Master!", $"SELECT COUNT(*) FROM site_master WHERE site_name LIKE 'FS%{x}'"),
            ("CropMaster.aspx", "Crop Name", "FCr" + x, "FCrN" + x, "You can't delete This Crop because it is used in Field Master!", $"SELECT COUNT(*) FROM crop_master WHERE crop_name LIKE 'FCr%{x}'"),
            ("SoileTypeMaster.aspx", "Soil Type", "FSo" + x, "FSoN" + x, "You can't delete This Soil because it is used in Field Master!", $"SELECT COUNT(*) FROM soil_type_master WHERE soil_type LIKE 'FSo%{x}'"),
            ("IrrigationTypeMaster.aspx", "Irrigation Type", "FIr" + x, "FIrN" + x, "You can't delete This Irrigation Type because it is used in Field Master!",
                $"SELECT COUNT(*) FROM irrigation_type_master WHERE irrigation_type LIKE 'FIr%{x}'"),
        };
        foreach (var c in cases)
        {
            var page = MasterDataPage.Open(c.Path);
            page.Search(c.Heading, "=", c.Used);
            page.EditRow(c.Used);
            page.Delete();
            Assert.Equal(c.Error, page.Error);
            page.Search(c.Heading, "=", c.Free);
            page.EditRow(c.Free);
            page.Delete();
            Assert.Equal("Record deleted sucessfully!!", page.Message);
            // FS%<x> matches FS<x> and FSN<x>, so a count of 1 means only the free record was
            // deleted.
            Assert.Equal(1L, SiteFixture.Sql(c.Count));
        }
        // Confirms by exact name that the free site is the one that went.
        Assert.Equal(0L, SiteFixture.Sql($"SELECT COUNT(*) FROM site_master WHERE site_name = 'FSN{x}'"));
    }

    [Fact]
    public void SoilTypeWithoutAvailableWaterIsRefused()
    {
        string x = MasterDataPage.Unique();
        var page = MasterDataPage.Open("SoileTypeMaster.aspx");
        // A total available water of 0 is treated as missing.
        page.AddRecord(new() { ["Soil_Type"] = "W" + x, ["Total_Available_Water"] = "0", ["Readily_Available_Water"] = "5" });
        Assert.Equal("Total Available Water Required !!", page.Error);
        // After the refusal, the page is still in Add mode, so this Save tries the add again, now
        // with readily available water at 0, which is refused too.
        page.Save(new() { ["Total_Available_Water"] = "5", ["Readily_Available_Water"] = "0" });
        Assert.Equal("Readily Available Water Required !!", page.Error);
        // Neither attempt stored the soil type.
        Assert.Equal(0L, SiteFixture.Sql($"SELECT COUNT(*) FROM soil_type_master WHERE soil_type = 'W{x}'"));
    }
}
