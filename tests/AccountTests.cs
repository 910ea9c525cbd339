/*
 * Drives sign in, sign out and password change through a Browser against the shared site, checking
 * both the page each request lands on and the rows written to user_log and user_master through
 * SiteFixture.Sql. Each test except the admin one creates its own user with a random name, so
 * tests never share accounts or log rows. Being in the "site" collection keeps these tests from
 * running in parallel with the other classes of that collection, which use the same site and
 * database.
 */
namespace Irrigation.Tests;

/// <summary>Sign in, sign out and change password (login.aspx.cs, logout.aspx.cs, changepassword.aspx.cs).</summary>
[Collection("site")]
public class AccountTests
{
    /// <summary>
    /// The prefix only tells the tests' users apart by eye; the 8 hex characters from a Guid make
    /// the name unique per run.
    /// </summary>
    private static string Unique(string prefix) => prefix + MasterDataPage.Unique();

    [Fact]
    public void AdminSignsInToTheDashboardAndIsLogged()
    {
        // Counting before signing in lets the test expect exactly one more LOGIN row for admin
        // (user_id 1), however many earlier runs logged.
        long logins = Convert.ToInt64(SiteFixture.Sql("SELECT count(*) FROM user_log WHERE user_id = 1 AND log_text = 'LOGIN'"));
        var browser = new Browser().SignIn("admin", "admin");
        Assert.EndsWith("/home.aspx", browser.Url.AbsolutePath);
        Assert.Equal(logins + 1, Convert.ToInt64(SiteFixture.Sql("SELECT count(*) FROM user_log WHERE user_id = 1 AND log_text = 'LOGIN'")));
        Assert.NotNull(SiteFixture.Sql("SELECT last_login_date FROM user_master WHERE user_id = 1"));
    }

    [Fact]
    public void OtherUserSignsInToTheMap()
    {
        string name = Unique("u");
        SiteFixture.CreateUser(name, "pw1");
        var browser = new Browser().SignIn(name, "pw1");
        // A user other than admin lands on ViewMap.aspx instead of home.aspx.
        Assert.EndsWith("/ViewMap.aspx", browser.Url.AbsolutePath);
    }

    [Fact]
    public void WrongPasswordUnknownOrInactiveUserAreRefused()
    {
        string inactive = Unique("i");
        int id = SiteFixture.CreateUser(inactive, "pw");
        SiteFixture.Sql("UPDATE user_master SET userisactive = false WHERE user_id = " + id);
        // A wrong password, a name that was never created and an inactive user with the right
        // password must all get the same page and message.
        foreach (var (user, password) in new[] { ("admin", "wrong"), (Unique("nobody"), "x"), (inactive, "pw") })
        {
            var browser = new Browser().SignIn(user, password);
            Assert.EndsWith("/Login.aspx", browser.Url.AbsolutePath);
            Assert.Contains("Invalid User Name or Password !!", browser.Html);
        }
    }

    [Fact]
    public void SignOutLogsAndEndsTheSession()
    {
        string name = Unique("o");
        int id = SiteFixture.CreateUser(name, "pw");
        var browser = new Browser().SignIn(name, "pw");
        browser.Get("logout.aspx");
        Assert.EndsWith("/Login.aspx", browser.Url.AbsolutePath);
        // The user was created by this test, so exactly one LOGOUT row is expected.
        Assert.Equal(1L, Convert.ToInt64(SiteFixture.Sql($"SELECT count(*) FROM user_log WHERE user_id = {id} AND log_text = 'LOGOUT'")));
        // A page that needs a session sends the browser back to Login.aspx, which shows the logout
        // ended the session.
        browser.Get("home.aspx");
        Assert.EndsWith("/Login.aspx", browser.Url.AbsolutePath);
    }

    [Fact]
    public void ChangedPasswordWorksAtTheNextSignIn()
    {
        string name = Unique("c");
        SiteFixture.CreateUser(name, "old1");
        var browser = new Browser().SignIn(name, "old1");
        browser.Get("changepassword.aspx");
        // The apostrophe in the new password checks that a quote survives being saved and then
        // compared at the next sign-in.
        browser.Submit(new() { ["OldPwd"] = "old1", ["NewPwd"] = "new'1", ["ConfirmPwd"] = "new'1" }, button: "imgBtnAdd");
        Assert.Contains("Password has been changed succesfully", browser.Html);
        // A fresh Browser has no session, so this sign-in can only succeed against the stored new
        // password.
        Assert.EndsWith("/ViewMap.aspx", new Browser().SignIn(name, "new'1").Url.AbsolutePath);
    }

    [Fact]
    public void WrongOldPasswordOrEmptyFieldChangesNothing()
    {
        string name = Unique("w");
        SiteFixture.CreateUser(name, "old2");
        var browser = new Browser().SignIn(name, "old2");
        browser.Get("changepassword.aspx");
        browser.Submit(new() { ["OldPwd"] = "bad", ["NewPwd"] = "new2", ["ConfirmPwd"] = "new2" }, button: "imgBtnAdd");
        Assert.Contains("Please recheck old password or login with a valid user name", browser.Html);
        // An empty box is refused in the browser, before the form is sent, by its required-field validator.
        browser.Get("changepassword.aspx");
        // The ctl00_ContentPlaceHolder1_ prefix is ASP.NET's client id for a control inside the
        // master page's content placeholder.
        Assert.Contains("RequiredFieldValidator1.controltovalidate = \"ctl00_ContentPlaceHolder1_NewPwd\"", browser.Html);
        Assert.Contains("if (!window.ValidatorOnSubmit()) return false;", browser.Html);
        // The old password still signing in shows that neither the wrong-old-password post nor the
        // empty form changed it.
        Assert.EndsWith("/ViewMap.aspx", new Browser().SignIn(name, "old2").Url.AbsolutePath);
    }
}
