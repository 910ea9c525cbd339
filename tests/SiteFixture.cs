/*
 * Test infrastructure. SiteFixture makes sure the site answers on BaseUrl before tests in the
 * "site" collection run. When it does not answer, the fixture runs start.sh from the folder
 * FindRoot locates, and at disposal it runs stop.sh only if it did that start itself. Sql and
 * CreateUser read and write the database directly through Npgsql. Browser keeps one cookie session
 * and replays the posts a browser makes for a Web Forms page: Fields reads the inputs of the last
 * HTML, and Submit overlays changes, click data and event fields, then posts to the form's action.
 * Keep stores each response as the state for the next call, so Get must have loaded a page before
 * Submit or NameOf is used.
 */
using System.Diagnostics;
using System.Net;
using System.Text.RegularExpressions;
using Npgsql;

namespace Irrigation.Tests;

/// <summary>Starts the site with the README's start script (unless it already answers) and stops what it started.</summary>
public sealed class SiteFixture : IDisposable
{
    /// <summary>
    /// Fixed address and connection string; both tests and Browser build every request from them.
    /// </summary>
    public const string BaseUrl = "http://127.0.0.1:8080/";
    public const string Database = "Host=127.0.0.1;Port=5433;Username=postgres;Database=irrigation";
    /// <summary>
    /// Resolved once, when the type is first used.
    /// </summary>
    public static readonly string Root = FindRoot();
    /// <summary>
    /// True only when this instance ran start.sh, so Dispose leaves an already running site alone.
    /// </summary>
    private readonly bool started;

    public SiteFixture()
    {
        // A site that already answers is reused, and started stays false.
        if (Answers())
            return;
        Run(Path.Combine(Root, "start.sh"));
        started = true;
        // Polls at most 240 times with 0.5 s sleeps, about 120 s of sleeping plus up to 60 s per
        // Answers call. If the site never answers, the loop ends without error and the tests fail
        // on their own requests.
        for (int i = 0; i < 240 && !Answers(); i++)
            Thread.Sleep(500);
    }

    private static string FindRoot()
    {
        // Walks up from the build output folder until a folder holding start.sh is found;
        // GetDirectoryName returns null past the root, which ends the loop.
        string dir = AppContext.BaseDirectory;
        while (dir != null && !File.Exists(Path.Combine(dir, "start.sh")))
            dir = Path.GetDirectoryName(dir);
        // Fallback: two levels above this source file's path, i.e. tests/SiteFixture.cs → tests →
        // the folder above it.
        return dir ?? Path.GetDirectoryName(Path.GetDirectoryName(SourceFile())); // built outside the tree (--artifacts-path)
    }

    /// <summary>
    /// CallerFilePath fills the default argument with the path of this source file as it was when
    /// built.
    /// </summary>
    private static string SourceFile([System.Runtime.CompilerServices.CallerFilePath] string path = "") => path;

    /// <summary>
    /// Only a 200 for Login.aspx counts as answering. Refused connections, timeouts and any other
    /// exception give false.
    /// </summary>
    private static bool Answers()
    {
        try
        {
            using var client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
            return client.GetAsync(BaseUrl + "Login.aspx").Result.StatusCode == HttpStatusCode.OK;
        }
        catch (Exception)
        {
            return false;
        }
    }

    public static void Run(string script, params string[] args)
    {
        // Runs the script through bash with both output streams captured, so a failure can report
        // them.
        var info = new ProcessStartInfo("bash") { RedirectStandardOutput = true, RedirectStandardError = true };
        info.ArgumentList.Add(script);
        foreach (string arg in args)
            info.ArgumentList.Add(arg);
        using var process = Process.Start(info);
        // Standard output comes first, then standard error; the text is used only in the exception
        // message.
        string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
        process.WaitForExit();
        // A non-zero exit code throws, which stops the fixture and with it the collection's tests.
        if (process.ExitCode != 0)
            throw new InvalidOperationException(script + " failed: " + output);
    }

    /// <summary>Runs SQL on the database behind the stand-in and returns the first column of the first row.</summary>
    public static object Sql(string sql)
    {
        // Opens a new connection for every call. ExecuteScalar returns the first column of the
        // first row, DBNull for a SQL NULL and null when there is no row.
        using var connection = new NpgsqlConnection(Database);
        connection.Open();
        using var command = new NpgsqlCommand(sql, connection);
        return command.ExecuteScalar();
    }

    /// <summary>Adds an active user with a password the site can read, and the given rights (form id to open/insert); returns the user id.</summary>
    public static int CreateUser(string name, string password, params (int form, bool open, bool insert)[] rights)
    {
        // The password goes through the database function encryptbypassphrase so the site can read
        // it at sign-in; the user has client 0 and is active.
        int id = Convert.ToInt32(Sql("INSERT INTO user_master (user_name, user_pwd, client_id, userisactive, email_id) VALUES ('" + name +
            "', encryptbypassphrase('PASSPHRASE_PLACEHOLDER', '" + password + "'), 0, true, '') RETURNING user_id"));
        foreach (var right in rights)
            Sql($"INSERT INTO rights_master VALUES ({right.form}, {id}, {right.open}, {right.insert}, false, false)");
        return id;
    }

    public void Dispose()
    {
        if (started)
            Run(Path.Combine(Root, "stop.sh"));
    }
}

/// <summary>
/// Every class marked [Collection("site")] shares one SiteFixture instance, and xUnit does not run
/// those classes in parallel with each other.
/// </summary>
[CollectionDefinition("site")]
public class SiteCollection : ICollectionFixture<SiteFixture>
{
}

/// <summary>A browser session: cookies, and Web Forms postbacks that send back the page's own fields.</summary>
public sealed class Browser
{
    /// <summary>
    /// One client per Browser, so each Browser is its own signed-in session.
    /// </summary>
    private readonly HttpClient client;
    public string Html { get; private set; } = "";
    public Uri Url { get; private set; }
    public HttpResponseMessage Last { get; private set; }

    public Browser()
    {
        // The CookieContainer carries the session cookie between requests, and redirects are
        // followed, so each response is the final page.
        client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = true })
        { BaseAddress = new Uri(SiteFixture.BaseUrl), Timeout = TimeSpan.FromSeconds(120) };
        // A desktop browser User-Agent string is sent with every request.
        client.DefaultRequestHeaders.UserAgent.ParseAdd("Mozilla/5.0 (X11; Linux x86_64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/120.0 Safari/537.36");
    }

    public string Get(string path, string referrer = null)
    {
        var request = new HttpRequestMessage(HttpMethod.Get, path);
        if (referrer != null)
            request.Headers.Referrer = new Uri(referrer);
        // Blocks on the send and stores the response through Keep, returning its HTML.
        return Keep(client.SendAsync(request).Result);
    }

    public string Post(string path, IEnumerable<KeyValuePair<string, string>> fields)
    {
        return Keep(client.PostAsync(path, new FormUrlEncodedContent(fields)).Result);
    }

    /// <summary>
    /// Every request ends here, so Html, Url and Last always describe the latest response, and the
    /// next Submit posts from that page.
    /// </summary>
    private string Keep(HttpResponseMessage response)
    {
        Last = response;
        // After followed redirects, the response's RequestMessage is the last request, so Url is
        // the address finally reached.
        Url = response.RequestMessage.RequestUri;
        Html = response.Content.ReadAsStringAsync().Result;
        return Html;
    }

    /// <summary>The form's current fields as a browser would send them (text, hidden, checked boxes, selected options).</summary>
    public Dictionary<string, string> Fields()
    {
        // Scans the whole page's HTML with regexes, not just the form element.
        var fields = new Dictionary<string, string>();
        foreach (Match input in Regex.Matches(Html, "<input[^>]*>", RegexOptions.IgnoreCase))
        {
            // An input without a type counts as text.
            string name = Attr(input.Value, "name"), type = (Attr(input.Value, "type") ?? "text").ToLowerInvariant();
            // Buttons are left out; Submit adds only the clicked one.
            if (name == null || type is "submit" or "image" or "button")
                continue;
            // Unchecked boxes and radios are not sent, as in a browser.
            if ((type is "checkbox" or "radio") && !Regex.IsMatch(input.Value, @"\schecked", RegexOptions.IgnoreCase))
                continue;
            // A later input with the same name overwrites an earlier one. A checked box without a
            // value sends "on".
            fields[name] = WebUtility.HtmlDecode(Attr(input.Value, "value") ?? (type == "checkbox" ? "on" : ""));
        }
        foreach (Match area in Regex.Matches(Html, "<textarea[^>]*name=\"([^\"]+)\"[^>]*>(.*?)</textarea>", RegexOptions.Singleline | RegexOptions.IgnoreCase))
            fields[WebUtility.HtmlDecode(area.Groups[1].Value)] = WebUtility.HtmlDecode(area.Groups[2].Value);
        foreach (Match select in Regex.Matches(Html, "<select[^>]*>(.*?)</select>", RegexOptions.Singleline | RegexOptions.IgnoreCase))
        {
            string name = Attr(select.Value, "name");
            // Only the select's opening tag is checked for multiple. Multi-select lists are
            // skipped, and callers send their values through Submit's extra pairs.
            if (name == null || Regex.IsMatch(select.Value.Substring(0, select.Value.IndexOf('>')), @"\smultiple", RegexOptions.IgnoreCase))
                continue;
            var options = Regex.Matches(select.Groups[1].Value, "<option[^>]*>", RegexOptions.IgnoreCase);
            // The first option marked selected wins, otherwise the first option, as a browser
            // sends for a single-choice list; a list with no options sends nothing.
            var chosen = options.FirstOrDefault(o => Regex.IsMatch(o.Value, @"\sselected", RegexOptions.IgnoreCase)) ?? options.FirstOrDefault();
            if (chosen != null)
                fields[name] = WebUtility.HtmlDecode(Attr(chosen.Value, "value") ?? "");
        }
        return fields;
    }

    private static string Attr(string tag, string name)
    {
        // The attribute must be double-quoted and preceded by whitespace; a missing attribute
        // yields null.
        var m = Regex.Match(tag, @"\s" + name + "=\"([^\"]*)\"", RegexOptions.IgnoreCase);
        return m.Success ? WebUtility.HtmlDecode(m.Groups[1].Value) : null;
    }

    /// <summary>The name attribute of the control whose id ends with the given id (ctl00$Content$X for X).</summary>
    public string NameOf(string id)
    {
        // Matches a name ending in "$" plus the id, or equal to it, and the first such name on the
        // page wins; for example "ctl00$ContentPlaceHolder1$Client_Name" for "Client_Name". Throws
        // if none is found.
        var m = Regex.Match(Html, "name=\"([^\"]*\\$" + Regex.Escape(id) + "|" + Regex.Escape(id) + ")\"");
        if (!m.Success)
            throw new InvalidOperationException("No control " + id + " on " + Url);
        return WebUtility.HtmlDecode(m.Groups[1].Value);
    }

    /// <summary>Posts the page back with some fields changed; a button is clicked by naming it in <paramref name="button"/>.</summary>
    public string Submit(Dictionary<string, string> changes = null, string button = null, string eventTarget = null, string eventArgument = "", IEnumerable<KeyValuePair<string, string>> extra = null)
    {
        var fields = Fields();
        // Change keys are short ids, resolved to full field names through NameOf on the current
        // page.
        foreach (var change in changes ?? new())
            fields[NameOf(change.Key)] = change.Value;
        var list = fields.ToList();
        if (button != null)
        {
            string name = NameOf(button);
            // Looks for the name and type="image" in either order inside a tag; an image button
            // posts click coordinates name.x and name.y instead of a name/value pair.
            bool image = Regex.IsMatch(Html, "name=\"" + Regex.Escape(name) + "\"[^>]*type=\"image\"|type=\"image\"[^>]*name=\"" + Regex.Escape(name) + "\"");
            if (image)
            {
                list.Add(new(name + ".x", "1"));
                list.Add(new(name + ".y", "1"));
            }
            else
            {
                list.Add(new(name, "x"));
            }
        }
        if (eventTarget != null)
        {
            // Drops the page's own hidden event fields first, so only one __EVENTTARGET and one
            // __EVENTARGUMENT are sent.
            list.RemoveAll(f => f.Key is "__EVENTTARGET" or "__EVENTARGUMENT");
            // A target that already contains '$' is taken as a full name; any other is resolved
            // through NameOf.
            list.Add(new("__EVENTTARGET", eventTarget.Contains('$') ? eventTarget : NameOf(eventTarget)));
            list.Add(new("__EVENTARGUMENT", eventArgument));
        }
        if (extra != null)
            list.AddRange(extra);
        // Takes the first form's action and resolves it against the current Url; an empty action
        // posts back to the same page.
        string action = Regex.Match(Html, "<form[^>]*action=\"([^\"]*)\"").Groups[1].Value;
        return Post(new Uri(Url, WebUtility.HtmlDecode(action)).ToString(), list);
    }

    public Browser SignIn(string user, string password)
    {
        Get("Login.aspx");
        // The Get first loads the login page, so its hidden state fields are posted along with the
        // credentials.
        Submit(new() { ["txtUserName"] = user, ["txtPwd"] = password }, button: "btnLogin");
        return this;
    }
}
