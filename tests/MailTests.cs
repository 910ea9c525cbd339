/*
 * MailFixture starts local mail servers through a shell script once for the MailTests class, with
 * a fresh temporary folder, and stops them and deletes the folder when the class is done.
 * MailTests checks the forgot-password mail and Company Setup's server test, reading received
 * mails straight from the fixture's Maildir instead of fetching them. All tests of the class share
 * that Maildir, so each test finds its own mails and users by a random name. The test that stops
 * servers restarts both afterwards, so later tests keep working.
 */
namespace Irrigation.Tests;

/// <summary>
/// Runs Debian's mail servers for the tests with tests/mail/mail-servers.sh on Company_Setup's seeded settings:
/// aiosmtpd on 127.0.0.1:2525 writing a Maildir, and dovecot's POP3 on 127.0.0.1:1110 serving it to admin@localhost.
/// </summary>
public sealed class MailFixture : IDisposable
{
    private static readonly string Script = Path.Combine(SiteFixture.Root, "tests", "mail", "mail-servers.sh");
    /// <summary>
    /// A field initializer runs before the constructor, so the folder already exists when the
    /// constructor passes it to the start action.
    /// </summary>
    public readonly string Folder = Directory.CreateTempSubdirectory("irrigation-mail-").FullName;

    public MailFixture()
    {
        Run("start");
    }

    /// <summary>start, stop, start-pop3 or stop-pop3.</summary>
    public void Run(string action)
    {
        SiteFixture.Run(Script, action, Folder);
    }

    /// <summary>The text of every mail received so far (new ones and those the POP3 server has seen).</summary>
    public List<string> Mails()
    {
        // By Maildir convention new holds mails nobody has fetched and cur those a client has
        // already seen; Directory.GetFiles throws if either folder is missing.
        return new[] { "new", "cur" }.SelectMany(d => Directory.GetFiles(Path.Combine(Folder, "Maildir", d)))
            .Select(File.ReadAllText).ToList();
    }

    public void Dispose()
    {
        // Stopping the servers before deleting the folder keeps them from writing into it after it
        // is gone.
        Run("stop");
        Directory.Delete(Folder, true);
    }
}

[Collection("site")]
public class MailTests : IClassFixture<MailFixture>
{
    private readonly MailFixture mail;
    /// <summary>
    /// xUnit builds a new instance for every test, so each test gets its own name, and the mails
    /// and user rows it looks for carry that name.
    /// </summary>
    private readonly string name = "mail-" + Guid.NewGuid().ToString("N").Substring(0, 8);

    public MailTests(MailFixture mail)
    {
        this.mail = mail;
    }

    private string ForgotPassword(string userName, string email = "")
    {
        var browser = new Browser();
        browser.Get("forgotpassword.aspx");
        return browser.Submit(new() { ["UserName"] = userName, ["Email"] = email }, button: "btnSubmit");
    }

    private void AddUser(string userName, string email)
    {
        // The email is spliced in as raw SQL, so callers pass a quoted literal such as
        // 'x@localhost' or the word NULL.
        SiteFixture.Sql($"INSERT INTO user_master (user_name, user_pwd, email_id, client_id, userisactive) VALUES ('{userName}', encryptbypassphrase('PASSPHRASE_PLACEHOLDER', 'pw'), {email}, 0, true)");
    }

    /// <summary>Company Setup's Test Settings with the page's own fields, some changed.</summary>
    private string TestSettings(Dictionary<string, string> changes)
    {
        var browser = new Browser().SignIn("admin", "admin");
        browser.Get("companysetup.aspx");
        return browser.Submit(changes, button: "btnTestSettings");
    }

    [Fact]
    public void ForgotPasswordMailsTheUser()
    {
        AddUser(name, $"'{name}@localhost'");
        string html = ForgotPassword(name);
        Assert.Contains("Your user name and password has been mail to your email !!", html);
        string from = (string)SiteFixture.Sql("SELECT user_name::text FROM company_setup");
        // Of all mails in the shared Maildir, exactly one may be addressed to this test's user.
        string sent = Assert.Single(mail.Mails(), m => m.Contains($"To: {name}@localhost"));
        Assert.Contains("From: " + from, sent);
        Assert.Contains("Subject: Forgot Password Mail", sent);
    }

    [Fact]
    public void ForgotPasswordAnswersBadInput()
    {
        Assert.Contains("User name dose not exist !!", ForgotPassword(name + "-none"));
        Assert.Contains("Please provide User Name or Email !!", ForgotPassword(""));
        AddUser(name, "NULL");
        // A user who exists but has no email gets this message and no mail.
        Assert.Contains("Please contact Administrator !!", ForgotPassword(name));
        // Covers all three cases at once: no mail in the Maildir may mention this test's name.
        Assert.DoesNotContain(mail.Mails(), m => m.Contains(name));
    }

    [Fact]
    public void TestSettingsChecksBothServers()
    {
        string html = TestSettings(new() { ["Company_Name"] = name });
        Assert.Contains("All tests completed successfully.", html);
        // The subject is the company name followed directly by "Test Email", so the random name
        // marks this run's test mail.
        Assert.Single(mail.Mails(), m => m.Contains($"Subject: {name}Test Email"));
    }

    [Fact]
    public void TestSettingsReportsTheFailingServers()
    {
        // With a wrong password only the POP3 login fails; the SMTP server still accepts the test
        // mail, so each server is reported on its own.
        string wrongPassword = TestSettings(new() { ["Password"] = "wrong" });
        Assert.Contains("Incoming Mail server tests failed.", wrongPassword);
        Assert.Contains("Outgoing Mail Server tested ok.", wrongPassword);
        // Stopping only POP3 leaves SMTP running, so the outgoing test should still pass.
        mail.Run("stop-pop3");
        try
        {
            string html = TestSettings(new());
            Assert.Contains("Incoming Mail server tests failed.", html);
            Assert.Contains("Outgoing Mail Server tested ok.", html);
            // With both servers down, the page gives the all-failed message.
            mail.Run("stop");
            Assert.Contains("All tests failed.Invalid configuration settings.", TestSettings(new()));
        }
        finally
        {
            // Stopping first means start always begins with no servers running, whichever step the
            // test reached.
            mail.Run("stop");
            mail.Run("start");
        }
    }
}
