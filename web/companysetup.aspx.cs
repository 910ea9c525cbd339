/*
 * Shows and edits one company settings row and tests its mail settings. On first load the page
 * checks the user's rights and fills the form from the first row of Company_Setup. lblUniqueId
 * carries that row's Company_Id forward to the save handler, which writes every form field back
 * with one UPDATE statement and then reloads the form. The test button uses the unsaved form
 * values to send a mail over SMTP and to open a POP3 connection, then reports which of the two
 * worked.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.IO;
using System.Data.Common;
using System.EnterpriseServices;
using System.Web.SessionState;
using System.Web.Profile;
using System.Data.SqlClient;
using System.Net.Mail;
using System.Web.UI.HtmlControls;
using AjaxControlToolkit;
using System.Web.Caching;

/// <summary>
/// Implementing IRequiresSessionState gives the page read-write session access, which Page_Load
/// needs in order to read Session["UserId"].
/// </summary>
public class CompanySetup : MyDataPage, System.Web.SessionState.IRequiresSessionState {
    protected System.Web.UI.WebControls.ImageButton imgBtnSave;
    protected System.Web.UI.UpdatePanel UpdatePanel1;
    /// <summary>
    /// Holds the Company_Id loaded by DisplayData. The save handler uses it in its WHERE clause, so
    /// a save only targets the row that was displayed.
    /// </summary>
    protected System.Web.UI.WebControls.Label lblUniqueId;
    protected System.Web.UI.WebControls.TextBox Company_Name;
    protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator3;
    protected AjaxControlToolkit.ValidatorCalloutExtender RequiredFieldValidator3_ValidatorCalloutExtender;
    protected System.Web.UI.WebControls.TextBox Company_Address;
    protected System.Web.UI.WebControls.TextBox Contact_Number;
    protected AjaxControlToolkit.TabPanel TabPanel1;
    protected System.Web.UI.WebControls.TextBox Email_Id;
    protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
    protected AjaxControlToolkit.ValidatorCalloutExtender ValidatorCalloutExtender1;
    protected System.Web.UI.WebControls.TextBox User_Name;
    protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator2;
    protected AjaxControlToolkit.ValidatorCalloutExtender ValidatorCalloutExtender2;
    protected System.Web.UI.WebControls.TextBox Password;
    protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator4;
    protected AjaxControlToolkit.ValidatorCalloutExtender ValidatorCalloutExtender3;
    protected System.Web.UI.WebControls.TextBox POP3_Server;
    protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator5;
    protected AjaxControlToolkit.ValidatorCalloutExtender ValidatorCalloutExtender4;
    protected System.Web.UI.WebControls.TextBox POP3_Port;
    protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator6;
    protected AjaxControlToolkit.ValidatorCalloutExtender ValidatorCalloutExtender5;
    protected System.Web.UI.WebControls.CheckBox POP3_isSSL;
    protected System.Web.UI.WebControls.TextBox SMTP_Server;
    protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator7;
    protected AjaxControlToolkit.ValidatorCalloutExtender ValidatorCalloutExtender6;
    protected System.Web.UI.WebControls.TextBox SMTP_Port;
    protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator8;
    protected AjaxControlToolkit.ValidatorCalloutExtender ValidatorCalloutExtender7;
    protected System.Web.UI.WebControls.CheckBox SMTP_isSSL;
    protected System.Web.UI.WebControls.DropDownList Security_Protocol;
    protected System.Web.UI.WebControls.Button btnTestSettings;
    protected System.Web.UI.WebControls.TextBox SMS_API;
    protected AjaxControlToolkit.TabPanel TabPanel2;
    protected AjaxControlToolkit.TabContainer TabContainer1;
    protected System.Web.UI.UpdatePanel UpdatePanel2;
    protected System.Web.UI.WebControls.Label lblCurrentPosition;
    protected System.Web.UI.WebControls.Label lblRowId;
    protected System.Web.UI.WebControls.Label lblMode;
    /// <summary>
    /// These three labels are passed by ref to IsAuthenticatedUser, which may write the user's add,
    /// edit and delete rights into them.
    /// </summary>
    protected System.Web.UI.WebControls.Label lblAddRight;
    protected System.Web.UI.WebControls.Label lblEditRight;
    protected System.Web.UI.WebControls.Label lblDelRight;
    protected System.Web.UI.UpdateProgress UpdateProgress1;
    
    protected System.Web.Profile.DefaultProfile Profile {
        get {
            return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
        }
    }
    
    protected System.Web.HttpApplication ApplicationInstance {
        get {
            return this.Context.ApplicationInstance;
        }
    }
    
    /// <summary>
    /// Typed as Administrator_MasterPage so the handlers can call its DisplayMessage and
    /// DisplayError methods.
    /// </summary>
    public new Administrator_MasterPage Master {
        get {
            return (Administrator_MasterPage)base.Master;
        }
    }
    
    protected void Page_Load(object sender, System.EventArgs e) {
        // These are set on every request, not only on first load, because the save handler runs on
        // a postback and builds its UPDATE from TableName.
        TableName = "Company_Setup";
        TableOrderBy = "Company_Name";
        // This runs only on the first request. On a postback the fields keep the user's edits
        // through view state, and reloading here would overwrite them before the click handler
        // reads them.
        if (!IsPostBack) {
            // The page is identified by its file name with and without extension; for example,
            // /x/companysetup.aspx gives "companysetup.aspx" and "companysetup".
            IsAuthenticatedUser(Path.GetFileName(HttpContext.Current.Request.Url.AbsolutePath), Path.GetFileNameWithoutExtension(HttpContext.Current.Request.Url.AbsolutePath), Convert.ToString(Session["UserId"]), ref lblAddRight, ref lblEditRight, ref lblDelRight);
            DisplayData();
        }
    }
    
    public override void DisplayData() {
        // Every row is read, but only row 0 is used. If the table is empty, the form and
        // lblUniqueId stay blank.
        dtMain = FunctionClassObj.GetData("SELECT * FROM Company_Setup");
        if (dtMain.Rows.Count > 0) {
            lblUniqueId.Text = dtMain.Rows[0]["Company_Id"].ToString();
            Company_Name.Text = dtMain.Rows[0]["Company_Name"].ToString();
            Company_Address.Text = dtMain.Rows[0]["Company_Address"].ToString();
            Contact_Number.Text = dtMain.Rows[0]["Contact_No"].ToString();
            Email_Id.Text = dtMain.Rows[0]["Email_Id"].ToString();
            User_Name.Text = dtMain.Rows[0]["User_Name"].ToString();
            // The password is written as the rendered value attribute instead of Text; a TextBox
            // in password mode does not render its Text.
            Password.Attributes.Add("value", dtMain.Rows[0]["Password"].ToString());
            POP3_Server.Text = dtMain.Rows[0]["POP3_Server"].ToString();
            POP3_Port.Text = dtMain.Rows[0]["POP3_Port"].ToString();
            FunctionClassObj.SelectValue(ref POP3_isSSL, dtMain.Rows[0]["POP3_isSSL"].ToString());
            SMTP_Server.Text = dtMain.Rows[0]["SMTP_Server"].ToString();
            SMTP_Port.Text = dtMain.Rows[0]["SMTP_Port"].ToString();
            FunctionClassObj.SelectValue(ref SMTP_isSSL, dtMain.Rows[0]["SMTP_isSSL"].ToString());
            FunctionClassObj.SelectValue(ref Security_Protocol, dtMain.Rows[0]["Security_Protocol"].ToString());
            SMS_API.Text = dtMain.Rows[0]["SMS_API"].ToString();
        }
    }
    
    protected void imgBtnSave_Click(object sender, System.Web.UI.ImageClickEventArgs e) {
        // Each text value has its single quotes removed and is trimmed, so "O'Neil " is stored as
        // "ONeil". The ports pass through StringToInt. The checkboxes are concatenated as the C#
        // strings "True" or "False".
        string Strsave = "UPDATE " + TableName + " SET Email_Id='"
                        + Email_Id.Text.Replace("'", "").Trim()
                        + "',User_Name = '"
                        + User_Name.Text.Replace("'", "").Trim()
                        + "',Password = '"
                        + Password.Text.Replace("'", "").Trim()
                        + "',POP3_Server = '"
                        + POP3_Server.Text.Replace("'", "").Trim()
                        + "',POP3_Port = '"
                        + FunctionClassObj.StringToInt(POP3_Port.Text)
                        + "',SMTP_Server = '"
                        + SMTP_Server.Text.Replace("'", "").Trim()
                        + "',SMTP_Port = '"
                        + FunctionClassObj.StringToInt(SMTP_Port.Text)
                        + "',POP3_isSSL = '"
                        + POP3_isSSL.Checked
                        + "',SMTP_isSSL = '"
                        + SMTP_isSSL.Checked
                        + "',Security_Protocol='"
                        + Security_Protocol.SelectedValue.Replace("'", "").Trim()
                        + "',Company_Name='"
                        + Company_Name.Text.Replace("'", "").Trim()
                        + "',Company_Address='"
                        + Company_Address.Text.Replace("'", "").Trim()
                        + "',Contact_No='"
                        + Contact_Number.Text.Replace("'", "").Trim()
                        + "' WHERE Company_Id = "
                        + FunctionClassObj.StringToInt(lblUniqueId.Text.Trim());
        // After the update, DisplayData reloads the form from the table, so the fields show the
        // stored values. These are the values without quotes, and the ports as StringToInt
        // returned them.
        FunctionClassObj.ExecuteCommand(Strsave);
        Master.DisplayMessage("Record Update Sucessfully!!");
        DisplayData();
        // The log entry reads Company_Name after the reload, so it records the name as stored.
        AddUserLog("Company  : " + Company_Name.Text + " Edited.");
    }
    
    protected void btnTestSettings_Click(object sender, System.EventArgs e) {
        // Both flags start false and are only set on success. Any path that skips a test therefore
        // counts that test as failed.
        bool SendMailTest = false;
        bool ReceiveEmailTest = false;
        try {
            // If the email address is blank, neither test runs, and the result is "All tests
            // failed".
            if (Email_Id.Text.Replace("'", "").Trim() != "") {
                string companyName = Company_Name.Text;
                // The test mail goes from and to the configured address. The subject joins the
                // company name and "Test Email" without a space, so "Acme" gives "AcmeTest Email".
                // The form's values are used, not the stored ones, so settings can be tested
                // before saving.
                string sendemailstatus = FunctionClassObj.SendMail(Email_Id.Text.Replace("'", "").Trim(), Email_Id.Text.Replace("'", "").Trim(), companyName + "Test Email", "This is a Test Email from " +
                                companyName + " .", SMTP_Server.Text.Replace("'", "").Trim(), true, User_Name.Text.Replace("'", "").Trim(), Password.Text.Replace("'", "").Trim(), SMTP_Port.Text.Trim(), SMTP_isSSL.Checked);
                // Success is judged by comparing the returned text exactly with these two strings;
                // any other return value counts as a failed send.
                if (sendemailstatus == "E-Mail has been sent successfully."
                            || sendemailstatus == "EMail Queued") {
                    SendMailTest = true;
                }
                // The POP3 client uses the same user name and password as the SMTP send, together
                // with the POP3 server, port and SSL fields.
                Pop3.Pop3MimeClient pop3MC = new Pop3.Pop3MimeClient(0, "Test", POP3_Server.Text.Replace("'", "").Trim(), FunctionClassObj.StringToInt(POP3_Port.Text.Trim()), POP3_isSSL.Checked, User_Name.Text.Replace("'", "").Trim(), Password.Text.Replace("'", "").Trim());
                // Connection errors are caught here so that a failed POP3 connection only leaves
                // ReceiveEmailTest false. Without this catch the outer handler would replace the
                // combined result with a bare error message.
                try {
                    pop3MC.Connect();
                }
                catch (System.Exception) {
                }
                // Only the Connected state counts as a pass, and the connection is closed straight
                // away because the test needs nothing more from it.
                if (pop3MC.Pop3ConnectionState
                            == Pop3.Pop3ConnectionStateEnum.Connected) {
                    pop3MC.Disconnect();
                    ReceiveEmailTest = true;
                }
            }
            // The two flags give four outcomes: both passed, both failed, only sending passed, or
            // only receiving passed.
            if (SendMailTest && ReceiveEmailTest) {
                Master.DisplayMessage("All tests completed successfully.");
            }
            else {
                if (!SendMailTest && !ReceiveEmailTest) {
                    Master.DisplayError("All tests failed.Invalid configuration settings.");
                }
                else {
                    if (SendMailTest && !ReceiveEmailTest) {
                        Master.DisplayError("Incoming Mail server tests failed." + Environment.NewLine + "Outgoing Mail Server tested ok.");
                    }
                    else {
                        Master.DisplayError("Incoming Mail server tested ok." + Environment.NewLine + "Outgoing Mail Server tests failed.");
                    }
                }
            }
        }
        catch (System.Exception ex) {
            // This catches errors the inner catch does not cover, for example from SendMail or
            // from building the POP3 client. In that case only the exception message is shown, not
            // the test results.
            Master.DisplayError("Error :" + ex.Message);
        }
    }
}
