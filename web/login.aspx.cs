/*
 * Signs a user in against the User_Master table and prepares the session for later pages. On load,
 * the user name box gets focus and Enter submits through the login button. On click, one active
 * user row is looked up by name, and its decrypted password is compared with the typed one. On a
 * match, the user id, client id, name and a comma-joined group list are stored in Session, a LOGIN
 * log entry is written, and the last login date is updated. The user is then sent to a page chosen
 * by user id.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.Profile;
using System.Web.Services;
public class Login : MyDataPage, System.Web.SessionState.IRequiresSessionState
{
    protected Label lblMsg;
    protected HtmlGenericControl ErrorMessage;
    protected TextBox txtUserName;
    protected TextBox txtPwd;
    protected Button btnLogin;
    protected HtmlForm form1;
    protected DefaultProfile Profile
    {
        get { return (DefaultProfile)(this.Context.Profile); }
    }
    protected HttpApplication ApplicationInstance
    {
        get { return this.Context.ApplicationInstance; }
    }
    protected void Page_Load(object sender, EventArgs e)
    {
        txtUserName.Focus();
        // Using the button's UniqueID lets Enter in either text box fire btnLogin_Click.
        this.Page.Form.DefaultButton = btnLogin.UniqueID;
    }
    protected void btnLogin_Click(object sender, EventArgs e)
    {
        try
        {
            // Only active users match, and quotes are stripped from the trimmed name. The stored
            // password comes back decrypted as the Password column, converted to at most 30
            // characters.
            dtTemp = FunctionClassObj.GetData("SELECT User_Id,User_Name,CONVERT(Varchar(30),DECRYPTBYPASSPHRASE('PASSPHRASE_PLACEHOLDER',User_Pwd)) Password,Failed_Login_Attempt,Client_Id FROM User_Master WHERE UserIsActive = 1 AND User_Name = '" + txtUserName.Text.Trim().Replace("'", "") + "'");
            if (dtTemp.Rows.Count > 0)
            {
                // The typed password is compared exactly and untrimmed, and an unknown name gets
                // the same message as a wrong password.
                if (dtTemp.Rows[0]["Password"].ToString() != txtPwd.Text)
                {
                    ErrorMessage.Visible = lblMsg.Visible = true; lblMsg.Text = "Invalid User Name or Password !!";
                    return;
                }
                else
                {
                    Session["UserId"] = dtTemp.Rows[0]["User_Id"].ToString();
                    Session["ClientId"] = dtTemp.Rows[0]["Client_Id"].ToString();
                    AddUserLog("LOGIN");
                    Session["UserName"] = dtTemp.Rows[0]["User_Name"].ToString();
                    // The stored time is UTC plus ten hours.
                    FunctionClassObj.ExecuteCommand("Update User_Master Set Last_Login_Date=DATEADD(HOUR,10,GETUTCDATE()) WHERE User_Id=" + dtTemp.Rows[0]["User_Id"].ToString());
                    if (dtTemp.Rows[0]["User_Id"].ToString() != "1")
                    {
                        dtMain = FunctionClassObj.GetData("Select Group_Id FROM User_Group Where User_Id =" + FunctionClassObj.StringToInt(Session["UserId"].ToString()));
                        if (dtMain.Rows.Count > 0)
                        {
                            // Group ids 3 and 7 give "3,7". Aggregate without a seed throws on an
                            // empty sequence, which the Count check prevents.
                            Session["UserGroup"] = dtMain.AsEnumerable().Select(row => row["Group_Id"].ToString()).Aggregate((s1, s2) => s1 + "," + s2);
                        }
                        else
                        {
                            // "0" marks a user with no groups, and user id 1 gets the same value.
                            Session["UserGroup"] = "0";
                        }
                    }
                    else
                    {
                        Session["UserGroup"] = "0";
                    }
                    // This sets a non-persistent forms-authentication ticket for the typed name.
                    // User id 1 then goes to home.aspx and everyone else to ViewMap.aspx.
                    System.Web.Security.FormsAuthentication.RedirectFromLoginPage(txtUserName.Text, false);
                    if (Session["UserId"].ToString() == "1")
                        Response.Redirect("home.aspx", false);
                    else
                        Response.Redirect("ViewMap.aspx", false);
                }
            }
            else
            {
                DisplayMessage("Invalid User Name or Password !!");
            }
        }
        catch (Exception ex)
        {
            // Any failure, including a database error, shows its message in the label.
            ErrorMessage.Visible = lblMsg.Visible = true; lblMsg.Text = "Error : " + ex.Message;
        }
    }
}
