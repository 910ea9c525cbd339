/*
 * Checks that Login.aspx renders its user name, password and login button fields and makes the
 * button the form's default.
 */
namespace Irrigation.Tests;

[Collection("site")]
public class LoginPageTests
{
    [Fact]
    public void LoginPageIsServedThroughItsCode()
    {
        var browser = new Browser();
        string html = browser.Get("Login.aspx");
        Assert.Contains("name=\"txtUserName\"", html);
        Assert.Contains("name=\"txtPwd\"", html);
        Assert.Contains("name=\"btnLogin\"", html);
        // login.aspx.cs sets the button as the form's default button.
        Assert.Contains("WebForm_FireDefaultButton(event, 'btnLogin')", html);
    }
}
