using System.Net;
using System.Text.RegularExpressions;

namespace Irrigation.Tests;

/// <summary>
/// Drives one master-data page built on MyDataPage (entry tab(s) and a search tab in TabContainer1,
/// the Add/Save/Delete/Cancel and First/Previous/Next/Last image buttons, the two-condition search,
/// the search grid's Edit link, and the Print/Excel/Word buttons) as a signed-in browser.
/// Field ids are the controls' own ids (e.g. "Client_Name"); values are what the browser posts.
/// </summary>
public sealed class MasterDataPage
{
    public Browser Browser { get; }
    public string Path { get; }
    public string Html => Browser.Html;

    private MasterDataPage(Browser browser, string path)
    {
        Browser = browser;
        Path = path;
    }

    /// <summary>Signs in (admin unless told) and opens the page.</summary>
    public static MasterDataPage Open(string path, string user = "admin", string password = "admin")
    {
        var page = new MasterDataPage(new Browser().SignIn(user, password), path);
        page.Reload();
        return page;
    }

    /// <summary>Opens the page afresh (a GET: new view state).</summary>
    public string Reload() => Browser.Get(Path);

    /// <summary>Posts the page back, clicking the (image) button with that id; fields are changed first.</summary>
    public string Click(string buttonId, Dictionary<string, string> fields = null, IEnumerable<KeyValuePair<string, string>> extra = null)
        => Browser.Submit(fields, button: buttonId, extra: extra);

    public string Add() => Click("imgBtnAdd");
    public string Save(Dictionary<string, string> fields = null, IEnumerable<KeyValuePair<string, string>> extra = null) => Click("imgBtnSave", fields, extra);
    public string Delete() => Click("imgBtnDelete");
    public string Cancel() => Click("imgBtnCancel");
    public string First() => Click("imgBtnFirst");
    public string Previous() => Click("imgBtnPrevious");
    public string Next() => Click("imgBtnNext");
    public string Last() => Click("imgBtnLast");

    /// <summary>Adds a record: Add, then Save with the fields.</summary>
    public string AddRecord(Dictionary<string, string> fields, IEnumerable<KeyValuePair<string, string>> extra = null)
    {
        Add();
        return Save(fields, extra);
    }

    /// <summary>Posts a control's change event (an AutoPostBack list or check box), with the fields changed first.</summary>
    public string Change(string id, Dictionary<string, string> fields = null, IEnumerable<KeyValuePair<string, string>> extra = null)
        => Browser.Submit(fields, eventTarget: Browser.NameOf(id), extra: extra);

    /// <summary>Selected values of a multi-select list box, as extra posted fields.</summary>
    public IEnumerable<KeyValuePair<string, string>> Multi(string listId, params string[] values)
        => values.Select(v => new KeyValuePair<string, string>(Browser.NameOf(listId), v)).ToList();

    /// <summary>Clicks the header of tab <paramref name="index"/> of TabContainer1.</summary>
    public string Tab(int index)
    {
        var m = Regex.Match(Html, @"__doPostBack\(&#39;([^&']*TabContainer1)&#39;|__doPostBack\('([^']*TabContainer1)'");
        if (!m.Success)
            throw new InvalidOperationException("No TabContainer1 on " + Browser.Url);
        string target = m.Groups[1].Success && m.Groups[1].Value != "" ? m.Groups[1].Value : m.Groups[2].Value;
        return Browser.Submit(eventTarget: target, eventArgument: index.ToString());
    }

    /// <summary>Searches: ddSearch's item with that heading, Search_Opr1, txtSearch; optionally the second condition.</summary>
    public string Search(string column, string op, string value, string column2 = null, string op2 = null, string value2 = null, string andOr = " AND ")
    {
        var fields = new Dictionary<string, string>
        {
            ["ddSearch"] = OptionValue("ddSearch", column),
            ["Search_Opr1"] = op,
            ["txtSearch"] = value,
        };
        if (column2 != null)
        {
            fields["ddSearch1"] = OptionValue("ddSearch1", column2);
            fields["Search_Opr2"] = op2;
            fields["txtSearch1"] = value2;
            fields["RadioButtonList1"] = andOr;
        }
        return Click("BtnSearch", fields);
    }

    /// <summary>Clicks the Edit link of the search grid's row that contains <paramref name="text"/> in a cell.</summary>
    public string EditRow(string text)
    {
        foreach (Match row in Regex.Matches(GridHtml(), "<tr[^>]*>(.*?)</tr>", RegexOptions.Singleline | RegexOptions.IgnoreCase))
        {
            if (!Regex.IsMatch(row.Value, "<td[^>]*>\\s*" + Regex.Escape(WebUtility.HtmlEncode(text)) + "\\s*</td>", RegexOptions.IgnoreCase))
                continue;
            var link = Regex.Match(row.Value, @"__doPostBack\((?:&#39;|')([^&']*dgvSearchGrid[^&']*)(?:&#39;|')");
            if (link.Success)
                return Browser.Submit(eventTarget: link.Groups[1].Value);
        }
        throw new InvalidOperationException("No grid row with " + text);
    }

    /// <summary>The search grid's rows (after the header) as lists of cell texts.</summary>
    public List<List<string>> GridRows() => Rows(GridHtml()).Skip(1).ToList();

    private string GridHtml()
    {
        var m = Regex.Match(Html, "<table[^>]*id=\"[^\"]*dgvSearchGrid\"[^>]*>.*?</table>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
        return m.Success ? m.Value : "";
    }

    /// <summary>The rows of an HTML table as lists of cell texts (tags removed, entities decoded).</summary>
    public static IEnumerable<List<string>> Rows(string tableHtml)
    {
        foreach (Match row in Regex.Matches(tableHtml, "<tr[^>]*>(.*?)</tr>", RegexOptions.Singleline | RegexOptions.IgnoreCase))
            yield return Regex.Matches(row.Groups[1].Value, "<t[dh][^>]*>(.*?)</t[dh]>", RegexOptions.Singleline | RegexOptions.IgnoreCase)
                .Select(c => WebUtility.HtmlDecode(Regex.Replace(c.Groups[1].Value, "<[^>]+>", "")).Trim()).ToList();
    }

    /// <summary>Clicks printExcel or printWord and returns (content-disposition, body); then reopens the page.</summary>
    public (string Disposition, string ContentType, string Body) Export(string buttonId)
    {
        Click(buttonId);
        var result = (Browser.Last.Content.Headers.ContentDisposition?.ToString() ?? "", Browser.Last.Content.Headers.ContentType?.MediaType ?? "", Html);
        Reload();
        return result;
    }

    /// <summary>Clicks printButton, checks the page asks for PrintOpen(), and returns what Print.aspx shows; then reopens the page.</summary>
    public string Print()
    {
        Click("printButton");
        if (!Html.Contains("PrintOpen()"))
            throw new InvalidOperationException("The page did not call PrintOpen()");
        string printed = Browser.Get("Print.aspx");
        Reload();
        return printed;
    }

    /// <summary>The text of the element with that id (a Label's span), or null when it isn't rendered.</summary>
    public string Label(string id)
    {
        var m = Regex.Match(Html, "<span[^>]*id=\"(?:[^\"]*_)?" + Regex.Escape(id) + "\"[^>]*>(.*?)</span>", RegexOptions.Singleline);
        return m.Success ? WebUtility.HtmlDecode(m.Groups[1].Value) : null;
    }

    /// <summary>The field's value as the browser would post it (a text box, text area or the selected option).</summary>
    public string Value(string id)
    {
        string name = Browser.NameOf(id);
        var fields = Browser.Fields();
        return fields.TryGetValue(name, out var value) ? value : null;
    }

    /// <summary>The selected values of a (multi-select) list.</summary>
    public List<string> Selected(string id)
    {
        var select = Regex.Match(Html, "<select[^>]*name=\"" + Regex.Escape(Browser.NameOf(id)) + "\"[^>]*>(.*?)</select>", RegexOptions.Singleline);
        return Regex.Matches(select.Groups[1].Value, "<option[^>]*>", RegexOptions.IgnoreCase)
            .Where(o => Regex.IsMatch(o.Value, @"\sselected", RegexOptions.IgnoreCase))
            .Select(o => WebUtility.HtmlDecode(Regex.Match(o.Value, "value=\"([^\"]*)\"").Groups[1].Value)).ToList();
    }

    /// <summary>The value of the option of a list whose text is <paramref name="text"/>.</summary>
    public string OptionValue(string listId, string text)
    {
        var select = Regex.Match(Html, "<select[^>]*name=\"" + Regex.Escape(Browser.NameOf(listId)) + "\"[^>]*>(.*?)</select>", RegexOptions.Singleline);
        foreach (Match o in Regex.Matches(select.Groups[1].Value, "<option([^>]*)>(.*?)</option>", RegexOptions.Singleline))
            if (WebUtility.HtmlDecode(o.Groups[2].Value).Trim() == text)
                return WebUtility.HtmlDecode(Regex.Match(o.Groups[1].Value, "value=\"([^\"]*)\"").Groups[1].Value);
        throw new InvalidOperationException("No option " + text + " in " + listId);
    }

    public int Position => int.Parse(Label("lblCurrentPosition"));
    /// <summary>The master page's error text ("" when none is shown).</summary>
    public string Error => Label("ErrorMessage") ?? "";
    /// <summary>The master page's message text ("" when none is shown).</summary>
    public string Message => Label("lblMessage") ?? "";

    /// <summary>A short random suffix for unique names.</summary>
    public static string Unique() => Guid.NewGuid().ToString("N").Substring(0, 8);
}
