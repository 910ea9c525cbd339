/*
 * Handles a forgot-password request. The user name is looked up in User_Master, the stored
 * password is read back through DECRYPTBYPASSPHRASE, and mail settings come from Company_Setup.
 * Mail goes to the user's own address when one is stored, or to the company address when the
 * CEmail field is filled. Each outcome is reported through the error or message panel.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.SessionState;
using System.Data.SqlClient;
using System.Security.Cryptography;
public partial class ForgotPassword : MyDataPage
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Both panels are hidden only on first load; the click handler later shows one of them.
        if (!IsPostBack)
        {
            ShowMessage.Visible = ShowError.Visible = false;
        }
    }
    protected void btnSubmit_Click(object sender, EventArgs e)
    {
        if (UserName.Text != "")
        {
            // Single quotes are doubled so a name such as O'Neil stays inside the SQL string
            // literal.
            dtTemp = FunctionClassObj.GetData("select USER_NAME,CONVERT(VARCHAR,DECRYPTBYPASSPHRASE('PASSPHRASE_PLACEHOLDER',User_Pwd)) Pwd,Email_Id from User_Master WHERE User_Name='" + UserName.Text.Trim().Replace("'", "''") + "'");
            if (dtTemp.Rows.Count > 0)
            {
                // Only the first Company_Setup row is used, supplying the sender account, SMTP
                // server, port and SSL flag.
                dtMain = FunctionClassObj.GetData("SELECT Company_Name,Company_Address,Contact_No,Email_Id,User_Name,Password,POP3_Server,POP3_Port,POP3_isSSL,SMTP_Server,SMTP_Port,SMTP_isSSL,Security_Protocol,SMS_API FROM Company_Setup");
                // When the user has no stored address and CEmail is empty, nothing is sent.
                if (dtTemp.Rows[0]["Email_id"].ToString() == "" && CEmail.Value == "")
                {
                    DisplayError("Please contact Administrator !!");
                    return;
                }
                if (dtTemp.Rows[0]["Email_id"].ToString() != "")
                {
                    FunctionClassObj.SendMail(dtTemp.Rows[0]["Email_id"].ToString(), dtMain.Rows[0]["User_Name"].ToString(), "Forgot Password Mail", "Email Content", dtMain.Rows[0]["SMTP_Server"].ToString(), true, dtMain.Rows[0]["User_Name"].ToString(), dtMain.Rows[0]["Password"].ToString(), dtMain.Rows[0]["SMTP_Port"].ToString(), FunctionClassObj.StringToBoolean(dtMain.Rows[0]["SMTP_isSSL"].ToString()));
                    DisplayMessage("Your user name and password has been mail to your email !!");
                    return;
                }
                if (CEmail.Value != "")
                {
                    // The recipient here is the company's own Email_Id rather than the user's.
                    FunctionClassObj.SendMail(dtMain.Rows[0]["Email_Id"].ToString(), dtMain.Rows[0]["User_Name"].ToString(), "Forgot Password Mail", "Email Content", dtMain.Rows[0]["SMTP_Server"].ToString(), true, dtMain.Rows[0]["User_Name"].ToString(), dtMain.Rows[0]["Password"].ToString(), dtMain.Rows[0]["SMTP_Port"].ToString(), FunctionClassObj.StringToBoolean(dtMain.Rows[0]["SMTP_isSSL"].ToString()));
                    DisplayMessage("Your user name and password has been mail to administrator Email please contact administrator!!");
                    return;
                }
            }
            else
            {
                DisplayError("User name dose not exist !!");
                return;
            }
        }
        else
        {
            // A filled Email field with no user name ends the handler with no lookup and no
            // message shown.
            if (Email.Text != "")
            {
                return;
            }
            else
            {
                DisplayError("Please provide User Name or Email !!");
                return;
            }
        }
    }
    /// <summary>
    /// Sets only the error panel, so any success panel already visible from an earlier call stays
    /// as it was.
    /// </summary>
    public void DisplayError(string error)
    {
        ShowError.Visible = true;
        ErrorMessage.Text = error;
    }
    public void DisplayMessage(string message)
    {
        ShowMessage.Visible = true;
        lblMessage.Text = message;
    }
}
