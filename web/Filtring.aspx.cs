/*
 * Lets a user pick clients and sites, keeps the picks in session and sends the user to
 * ViewMap.aspx with the chosen map type. On first load both lists are filled by queries, and
 * earlier picks are restored from Session["MCid"] and Session["MSid"]. The search handler writes
 * those same keys as comma-separated id lists. Changing the client selection refills the site list
 * with the sites of the chosen clients.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

public class Filtring : MyDataPage, System.Web.SessionState.IRequiresSessionState
{
    protected Button btnSearch;
    protected Button btnClear;
    protected ListBox Client_Name;
    protected ListBox Site_Name;
    protected RadioButtonList MapType;
    protected Label ErrorMessage;
    protected HtmlGenericControl ShowError;

    protected System.Web.Profile.DefaultProfile Profile
    {
        get { return (System.Web.Profile.DefaultProfile)Context.Profile; }
    }

    protected HttpApplication ApplicationInstance
    {
        get { return Context.ApplicationInstance; }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        // Runs only on first load, so postbacks keep the user's current selections.
        if (!IsPostBack)
        {
            FunctionClassObj.BindListBox(ref Client_Name, "SELECT Client_Id,Client_Name FROM Client_master ORDER BY 2");
            FunctionClassObj.BindListBox(ref Site_Name, "SELECT Site_Id,Site_Name FROM Site_master ORDER BY 2");

            // Both keys hold "" when nothing was picked, and this check skips restoring in that
            // case.
            if (Session["MCid"] != null && Session["MCid"].ToString() != "")
            {
                FunctionClassObj.SelectListBoxWithCommaSeperated(ref Client_Name, Session["MCid"].ToString());
            }

            if (Session["MSid"] != null && Session["MSid"].ToString() != "")
            {
                FunctionClassObj.SelectListBoxWithCommaSeperated(ref Site_Name, Session["MSid"].ToString());
            }
        }
    }

    protected void btnSearch_Click(object sender, EventArgs e)
    {
        // The list starts with "0" so it is never empty, and picking ids 3 and 7 yields "0,3,7".
        // Items whose value is not a positive number are skipped.
        string clientIds = "0";

        foreach (ListItem li in Client_Name.Items)
        {
            if (FunctionClassObj.StringToInt(li.Value) > 0 && li.Selected == true)
            {
                clientIds = clientIds + "," + li.Value;
            }
        }


        string siteIds = "0";

        foreach (ListItem li in Site_Name.Items)
        {
            if (FunctionClassObj.StringToInt(li.Value) > 0 && li.Selected == true)
            {
                siteIds = siteIds + "," + li.Value;
            }
        }

        // A list still equal to "0" means nothing was chosen, so "" is stored, which Page_Load
        // treats as no selection.
        if (clientIds != "0")
        {
            Session["MCid"] = clientIds;
        }
        else
        {
            Session["MCid"] = "";
        }

        if (siteIds != "0")
        {
            Session["MSid"] = siteIds;
        }
        else
        {
            Session["MSid"] = "";
        }

        // The ids travel through session, and only the map type goes in the query string.
        Response.Redirect("ViewMap.aspx?MapType=" + MapType.SelectedValue);
    }

    protected void btnClear_Click(object sender, EventArgs e)
    {
        FunctionClassObj.BindListBox(ref Client_Name,"SELECT Client_Id,Client_Name FROM Client_master ORDER BY 2");
        FunctionClassObj.BindListBox(ref Site_Name, "SELECT Site_Id,Site_Name FROM Site_master ORDER BY 2");
    }

    protected void Client_Name_SelectedIndexChanged(object sender, EventArgs e)
    {
        string clientIds = "0";

        foreach (ListItem li in Client_Name.Items)
        {
            if (FunctionClassObj.StringToInt(li.Value) > 0 && li.Selected == true)
            {
                // The value passes through StringToInt, so the id is written in its numeric form.
                clientIds = clientIds + "," + FunctionClassObj.StringToInt(li.Value);
            }
        }

        // The leading "0" keeps the IN list valid when no client is selected, giving "IN(0)".
        FunctionClassObj.BindListBox(ref Site_Name, "SELECT Site_Id,Site_Name FROM Site_master WHERE Client_ID IN(" + clientIds + ") ORDER BY 2");

        // When more than one item comes back, every item whose value is not "0" is selected, so
        // all sites of the chosen clients start out picked.
        if (Site_Name.Items.Count > 1)
        {
            foreach (ListItem li in Site_Name.Items)
            {
                if (li.Value != "0")
                {
                    li.Selected = true;
                }
            }
        }
    }
}
