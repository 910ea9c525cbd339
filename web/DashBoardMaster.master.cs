/*
 * Master page that builds the navigation for a logged-in user on every request, or sends a request
 * with no session user to the login page. User "1" gets every menu row; any other user gets only
 * the rows granted to them in Rights_Master. The top-menu rows (LeftMenu=0) are bound to
 * MainRepeater, one group per Menu_Type. MainRepeater's item handler fills each group's
 * sub-repeater from dtTemp. dtTemp is then reloaded with the left-menu rows (LeftMenu=1) for the
 * dropdown and the left repeater. Because of this shared field, the top-menu binding must finish
 * before the reload.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Data.SqlClient;

public partial class DashBoardMaster : System.Web.UI.MasterPage
{
    private FunctionClass functionClassObj = new FunctionClass();
    /// <summary>
    /// Holds the top-menu rows while MainRepeater binds and the left-menu rows afterwards, so
    /// MainRepeater_ItemDataBound depends on the binding order in Page_Load.
    /// </summary>
    private DataTable dtTemp = new DataTable();
    /// <summary>
    /// Rows for one menu group, replaced for each MainRepeater item.
    /// </summary>
    private DataTable dt = new DataTable();

    protected void Page_Load(object sender, EventArgs e)
    {


        if (Session["UserId"] == null)
        {
            // Ending the response sends the redirect alone: the content page has already loaded,
            // and none of it is rendered for a session with no user.
            Response.Redirect("Login.aspx", true);
            return;
        }
        // IndexOf greater than 0 means the token was found after the first character; clearing the
        // adapters leaves controls with their default rendering for these agents.
        if (Request.UserAgent != null && Request.UserAgent.IndexOf("AppleWebKit") > 0)
        {
            Request.Browser.Adapters.Clear();
        }

        if (Convert.ToString(Session["UserId"]) == "1")
        {
            // The CASE sorts Dashboard as 'A', Master as 'B' and any other type by its own name,
            // so Dashboard, Admin, Master, Reports come out in that order.
            dtTemp = functionClassObj.GetData("SELECT Menu_Type, Menu_Name, Form_Url FROM Menu_Master WHERE Show_In_Menu =1 AND LeftMenu=0 ORDER BY CASE WHEN Menu_Type = 'Dashboard' THEN 'A' WHEN Menu_Type = 'Master' THEN 'B' ELSE Menu_Type END,Order_No,Menu_Name");
        }
        else
        {
            dtTemp = functionClassObj.GetData("SELECT Menu_Type, Menu_Name, Form_Url FROM Rights_Master JOIN Menu_Master ON Rights_Master.Form_Id = Menu_Master.Form_Id WHERE Form_Open = 1 AND Show_In_Menu =1 AND LeftMenu=0 AND User_Id = '" + Convert.ToString(Session["UserId"]).Replace("'", "''") + "' ORDER BY CASE WHEN Menu_Type = 'Dashboard' THEN 'A' WHEN Menu_Type = 'Master' THEN 'B' ELSE Menu_Type END,Order_No");
        }


        // The page title is the menu name whose Form_Url equals the requested file name, e.g.
        // "/app/Orders.aspx" gives "Orders.aspx".
        lblPageName.Text = functionClassObj.ExecuteScalarString("SELECT Menu_Name FROM Menu_Master WHERE Form_Url = '" + System.IO.Path.GetFileName(HttpContext.Current.Request.Url.AbsolutePath).Replace("'", "''") + "'");
        UserName.Text = Session["UserName"].ToString();
        // Distinct Menu_Type values give one MainRepeater item per group.
        MainRepeater.DataSource = dtTemp.DefaultView.ToTable(true, "Menu_Type");
        // Binding raises MainRepeater_ItemDataBound for each item, and that handler reads dtTemp
        // while it still holds the top-menu rows.
        MainRepeater.DataBind();



        if (Convert.ToString(Session["UserId"]) == "1")
        {
            dtTemp = functionClassObj.GetData("SELECT Menu_Type, Menu_Name, Form_Url FROM Menu_Master WHERE Show_In_Menu =1 AND LeftMenu=1 ORDER BY CASE WHEN Menu_Type = 'Dashboard' THEN 'A' WHEN Menu_Type = 'Master' THEN 'B' ELSE Menu_Type END,Order_No,Menu_Name");
        }
        else
        {
            dtTemp = functionClassObj.GetData("SELECT Menu_Type, Menu_Name, Form_Url FROM Rights_Master JOIN Menu_Master ON Rights_Master.Form_Id = Menu_Master.Form_Id WHERE Form_Open = 1 AND Show_In_Menu =1 AND LeftMenu=1 AND User_Id = '" + Convert.ToString(Session["UserId"]).Replace("'", "''") + "' ORDER BY CASE WHEN Menu_Type = 'Dashboard' THEN 'A' WHEN Menu_Type = 'Master' THEN 'B' ELSE Menu_Type END,Order_No");
        }
        // Binding only on the first request keeps the posted selection, which
        // ddlForms_SelectedIndexChanged needs.
        if (!IsPostBack)
        {
            ddlForms.DataSource = dtTemp;
            ddlForms.DataTextField = "Menu_Name";
            ddlForms.DataValueField = "Form_Url";
            ddlForms.DataBind();
        }
        // This overwrites the text of the selected item, by default the first, with the page
        // title; an empty list has no selected item and is left as it is.
        if (ddlForms.SelectedItem != null)
            ddlForms.SelectedItem.Text = lblPageName.Text;
        rptLeftMenu.DataSource = dtTemp;
        rptLeftMenu.DataBind();
    }

    /// <summary>
    /// Lets content pages make a control inside the script manager's partial updates cause a full
    /// postback.
    /// </summary>
    public void registerpostback(Control trigger)
    {
        ScriptManager1.RegisterPostBackControl(trigger);
    }

  

    protected void MainRepeater_ItemDataBound(object sender, RepeaterItemEventArgs e)
    {
        string menuType = ((Label)e.Item.FindControl("lblMain")).Text;
        // Filters the shared top-menu rows down to this item's Menu_Type.
        dt = functionClassObj.FilterRecords(dtTemp, "Menu_Type='" + menuType + "'");

        ((Repeater)e.Item.FindControl("SubRepeater")).DataSource = dt;
        ((Repeater)e.Item.FindControl("SubRepeater")).DataBind();

        // A group is marked active only when its type text equals the page title.
        if (menuType == lblPageName.Text)
        {
            ((HtmlGenericControl)e.Item.FindControl("liControl")).Attributes.Add("class", "hasChild active");
        }
        else
        {
            ((HtmlGenericControl)e.Item.FindControl("liControl")).Attributes.Add("class", "hasChild");
        }
    }

    protected void rptLeftMenu_ItemDataBound(object sender, RepeaterItemEventArgs e)
    {
        string FormName = ((Label)e.Item.FindControl("menuname")).Text;
        // Only the left-menu entry whose name matches the page title is marked as the active page.
        if (FormName == lblPageName.Text)
        {
            ((HtmlGenericControl)e.Item.FindControl("liControl1")).Attributes.Add("class", "activePage");
        }
        else
        {
            ((HtmlGenericControl)e.Item.FindControl("liControl1")).Attributes.Add("class", "");
        }
    }
    protected void ddlForms_SelectedIndexChanged(object sender, EventArgs e)
    {
        // SelectedValue is the chosen row's Form_Url, so the browser is sent to that page.
        Response.Redirect(ddlForms.SelectedValue);
    }
}
