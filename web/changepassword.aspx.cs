/*
 * Lets a signed-in user change their password. Page_Load sends visitors with no UserId in session
 * to Login.aspx. The button's click handler runs one UPDATE on User_Master that stores the new
 * password encrypted by pass phrase. The row count it returns decides between a success message
 * with a log entry and an error.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

public partial class ChangePassword : MyDataPage
{
    #region AccessControls

    protected System.Web.UI.WebControls.ImageButton imgBtnAdd;
    protected System.Web.UI.WebControls.TextBox OldPwd;
    protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator3;
    protected AjaxControlToolkit.ValidatorCalloutExtender RequiredFieldValidator3_ValidatorCalloutExtender;
    protected System.Web.UI.WebControls.TextBox NewPwd;
    protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
    protected AjaxControlToolkit.ValidatorCalloutExtender ValidatorCalloutExtender1;
    protected System.Web.UI.WebControls.TextBox ConfirmPwd;
    protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator2;
    protected AjaxControlToolkit.ValidatorCalloutExtender ValidatorCalloutExtender2;
    protected System.Web.UI.WebControls.CompareValidator CompareValidator1;
    protected AjaxControlToolkit.ValidatorCalloutExtender ValidatorCalloutExtender3;
    protected System.Web.Profile.DefaultProfile Profile
    {
        get
        {
            return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
        }
    }

    protected System.Web.HttpApplication ApplicationInstance
    {
        get
        {
            return this.Context.ApplicationInstance;
        }
    }
	
    public new Administrator_MasterPage Master
    {
        get
        {
            return ((Administrator_MasterPage)(base.Master));
        }
    }
    #endregion
   
    protected void Page_Load(object sender, EventArgs e)
    {
        // The click handler picks the row by Session["UserId"], so a session without it goes to
        // the login page instead.
        if (Session["UserId"] == null)
        {
            Response.Redirect("Login.aspx");
        }
    }
    
    protected void imgBtnAdd_Click(object sender, ImageClickEventArgs e)
    {
        String User_Id = Convert.ToString(Session["UserId"]);
                   
        // The old password is checked inside SQL: the WHERE clause decrypts the stored value to
        // varchar(30) and compares it with the trimmed old password. A wrong password or an
        // unknown user id therefore changes no row. Single quotes are doubled so the typed text
        // stays inside its string literal.
        int iRow = FunctionClassObj.ExecuteCommand("UPDATE User_Master SET  User_pwd = EncryptByPassPhrase('PASSPHRASE_PLACEHOLDER','" + NewPwd.Text.Trim().Replace("'", "''") + "') WHERE User_Id = '" + User_Id.Replace("'", "''") + "' AND CONVERT(Varchar(30),DECRYPTBYPASSPHRASE('PASSPHRASE_PLACEHOLDER',User_Pwd)) ='" + OldPwd.Text.Trim().Replace("'", "''") + "'");
        // Only exactly one changed row counts as success; 0 means the user id or old password did
        // not match.
        if (iRow == 1)
        {
            Master.DisplayMessage("Password has been changed succesfully");
            AddUserLog("User Id : " + User_Id + " Password Changed.");
        }
        else
            Master.DisplayError("Please recheck old password or login with a valid user name");
    }
}
