/*
 * Builds the navigation menu for report pages and shows their error and message panels. Each load
 * sends users without a session to the login page, hides both panels, and loads the menu rows the
 * user may see. It then binds one top-level item per distinct menu type. Each bound item filters
 * those same rows into its own sub-menu.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class ReportMasterPage : System.Web.UI.MasterPage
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
        if (Request.UserAgent != null && Request.UserAgent.IndexOf("AppleWebKit") > 0)
        {
            Request.Browser.Adapters.Clear();
        }
        
        ShowError.Visible = false;
        ShowMessage.Visible = false;

        // User id "1" sees every menu row with no rights check, and its rows are also sorted by
        // name. Other users get only rows their rights mark as open. Both queries put Dashboard
        // first, then Master, then the other types alphabetically.
        if (Convert.ToString(Session["UserId"]) == "1")
        {
            dtTemp = functionClassObj.GetData("SELECT Menu_Type, Menu_Name, Form_Url FROM Menu_Master WHERE Show_In_Menu =1 AND LeftMenu=0 ORDER BY CASE WHEN Menu_Type = 'Dashboard' THEN 'A' WHEN Menu_Type = 'Master' THEN 'B' ELSE Menu_Type END,Order_No,Menu_Name");

        }
        else
        {
            dtTemp = functionClassObj.GetData("SELECT Menu_Type, Menu_Name, Form_Url FROM Rights_Master JOIN Menu_Master ON Rights_Master.Form_Id = Menu_Master.Form_Id WHERE Form_Open = 1 AND LeftMenu=0 AND Show_In_Menu =1 AND User_Id = '" + Convert.ToString(Session["UserId"]).Replace("'", "''") + "' ORDER BY CASE WHEN Menu_Type = 'Dashboard' THEN 'A' WHEN Menu_Type = 'Master' THEN 'B' ELSE Menu_Type END,Order_No");        
        }
        
        UserName.Text = Session["UserName"].ToString();
        
        // The distinct-type table keeps first-seen order, so top-level items follow the query's
        // sort.
        MainRepeater.DataSource = dtTemp.DefaultView.ToTable(true, "Menu_Type");
        MainRepeater.DataBind();
    }
   
    public void registerpostback(Control trigger)
    {
        // Makes the control trigger a full postback instead of a partial update.
        ScriptManager1.RegisterPostBackControl(trigger);
    }
   
    public void DisplayError(String error)
    {       
        // Load hides this panel again, so it must be called after load.
        ShowError.Visible = true;
        ErrorMessage.Text = error;   
    }

    public void DisplayMessage(String message)
    {
        ShowMessage.Visible = true;
        lblMessage.Text = message;
    }

    protected void MainRepeater_ItemDataBound(object sender, RepeaterItemEventArgs e)
    {
        string menuType = ((Label)e.Item.FindControl("lblMain")).Text;
        // Doubling quotes keeps a type containing an apostrophe valid in the filter expression.
        dt = functionClassObj.FilterRecords(dtTemp, "Menu_Type='" + menuType.Replace("'", "''") + "'");
        ((Repeater)e.Item.FindControl("SubRepeater")).DataSource = dt;
        ((Repeater)e.Item.FindControl("SubRepeater")).DataBind();
        
        // Marks the item active when its type equals the page-name label's text.
        if(menuType == lblPageName.Text)
        {
            ((HtmlGenericControl)e.Item.FindControl("liControl")).Attributes.Add("class", "hasChild active");
        }
        else
        {
            ((HtmlGenericControl)e.Item.FindControl("liControl")).Attributes.Add("class", "hasChild");
        }
    }
}
