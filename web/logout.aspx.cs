using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class Logout : MyDataPage
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // The finally guarantees the redirect to the login page even if logging, sign-out or
        // session clearing throws, so the user always leaves this page.
        try
        {
            try
            {

                // Logged first, while the session still identifies the user; a log that fails
                // still signs the user out.
                try
                {
                    AddUserLog("LOGOUT");
                }
                catch
                {
                }

                System.Web.Security.FormsAuthentication.SignOut();

                Session["UserId"] = "";
                Session.Abandon();

                Session.RemoveAll();
            }
            catch
            {
            }
        }
        finally
        {
            Response.Redirect("Login.aspx");
        }
    }
}
