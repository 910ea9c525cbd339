/*
 * Builds the shared frame for signed-in pages: it sends requests with no user in session to the
 * login page, loads the menu rows that user may see, shows the current page's menu name as a
 * heading, and binds a two-level menu. Page_Load fills dtTemp before binding MainRepeater, and
 * MainRepeater_ItemDataBound then filters that same table for each top-level item. Content pages
 * call DisplayError, DisplayMessage and registerpostback to reach the master's panels and script
 * manager.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.IO;
using System.Data.SqlClient;
using System.Web.Profile;
using System.Security.Cryptography;
using System.Net.Mail;


public partial class Administrator_MasterPage : System.Web.UI.MasterPage
{
    FunctionClass functionClassObj = new FunctionClass();
    DataTable dtTemp = new DataTable();
    DataTable dt = new DataTable();

    protected void Page_Load(object sender, EventArgs e)
    {

        if (Session["UserId"] == null)
        {
            // Ending the response sends the redirect alone: the content page has already loaded,
            // and none of it is rendered for a session with no user.
            Response.Redirect("Login.aspx", true);
            return;
        }

        // IndexOf > 0 matches only when "AppleWebKit" appears after the first character; such
        // requests have their control adapters cleared.
        if (Request.UserAgent != null && Request.UserAgent.IndexOf("AppleWebKit") > 0)
            Request.Browser.Adapters.Clear();

        // Both panels start hidden on each request and appear only through DisplayError or
        // DisplayMessage.
        ShowError.Visible = false;
        ShowMessage.Visible = false;

        // User "1" gets every shown menu row, while others get only rows granted with Form_Open in
        // Rights_Master. In the sort key, Dashboard becomes 'A' and Master becomes 'B'.
        if (Convert.ToString(Session["UserId"]) == "1")
        {
            dtTemp = functionClassObj.GetData("SELECT Menu_Type, Menu_Name, Form_Url FROM Menu_Master WHERE Show_In_Menu =1 AND LeftMenu=0 ORDER BY CASE WHEN Menu_Type = 'Dashboard' THEN 'A' WHEN Menu_Type = 'Master' THEN 'B' ELSE Menu_Type END,Order_No,Menu_Name");
        }
        else
        {
            dtTemp = functionClassObj.GetData("SELECT Menu_Type, Menu_Name, Form_Url FROM Rights_Master JOIN Menu_Master ON Rights_Master.Form_Id = Menu_Master.Form_Id WHERE Form_Open = 1 AND LeftMenu=0 AND Show_In_Menu =1 AND User_Id = '" + Convert.ToString(Session["UserId"]).Replace("'", "''") + "' ORDER BY CASE WHEN Menu_Type = 'Dashboard' THEN 'A' WHEN Menu_Type = 'Master' THEN 'B' ELSE Menu_Type END,Order_No");
        }

        // For example, /admin/Users.aspx is looked up as Users.aspx, with single quotes doubled.
        lblPageName.Text = functionClassObj.ExecuteScalarString("SELECT Menu_Name FROM Menu_Master WHERE Form_Url = '" + Path.GetFileName(Context.Request.Url.AbsolutePath).Replace("'", "''") + "'");
        UserName.Text = Session["UserName"].ToString();
        // Each distinct Menu_Type becomes one top-level item.
        MainRepeater.DataSource = dtTemp.DefaultView.ToTable(true, "Menu_Type");
        MainRepeater.DataBind();
    }
    /// <summary>
    /// Makes the given control do a full postback rather than a partial one.
    /// </summary>
    public void registerpostback(Control trigger)
    {
        ScriptManager1.RegisterPostBackControl(trigger);
    }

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

    protected void MainRepeater_ItemDataBound(object sender, RepeaterItemEventArgs e)
    {
        string menuType = ((Label)e.Item.FindControl("lblMain")).Text;
        // Relies on dtTemp already being filled by Page_Load.
        dt = functionClassObj.FilterRecords(dtTemp, "Menu_Type='" + menuType + "'");
        ((Repeater)e.Item.FindControl("SubRepeater")).DataSource = dt;
        ((Repeater)e.Item.FindControl("SubRepeater")).DataBind();
        // The group is marked active when its name equals the page heading.
        if (menuType == lblPageName.Text)
            ((HtmlGenericControl)e.Item.FindControl("liControl")).Attributes.Add("class", "hasChild active");
        else
            ((HtmlGenericControl)e.Item.FindControl("liControl")).Attributes.Add("class", "hasChild");
    }
}
