/*
 * Lists fields whose Field_Status is null or 0, joined with their client, site and crop, and
 * filters them by three dropdowns and a sortable grid column. A first request with a session
 * UserId runs UpdateFieldStatus, which sets fields on inactive sites or past their crop's maximum
 * lifecycle to status 0, so they appear in the first search. SearchData builds the filter, runs
 * one of two queries and caches the resulting DataTable in ViewState. Paging and the sort-column
 * check read that cache. Choosing a client or site re-binds the dependent dropdown.
 */
using System;
using System.Data;
using System.Security;
using System.Security.Principal;
using System.Security.Permissions;
using System.Web.Security;
using System.Web;  
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
public class FieldStatus : MyDataPage, System.Web.SessionState.IRequiresSessionState
{
    protected Label Faulty_Devices;
    protected DropDownList Client_Name;
    protected DropDownList Site_Name;
    protected DropDownList Crop_Name;
    protected Button btnSearch;
    protected Button btnClear;
    protected Label ErrorMessage;
    protected HtmlGenericControl ShowError;
    protected GridView GridView1;

    /// <summary>
    /// Kept as "column direction" with a single space, because GridView1_Sorting splits on that
    /// space.
    /// </summary>
    string sortOrder = "Client_Name ASC";

    protected void Page_Load(object sender, EventArgs e)
    {
        if (Session["UserId"] == null)
        {
            // Passing false does not end the response, so the return is what stops the rest of
            // Page_Load.
            Response.Redirect("Login.aspx", false);
            return;
        }
        ShowError.Visible = false;
        // A stored ViewState value wins, so the chosen sort survives postbacks; only the first
        // request uses the default.
        sortOrder = (ViewState["SortExpr"] ?? sortOrder).ToString();
        if (!IsPostBack)
        {
            ViewState["SortExpr"] = sortOrder;
            UpdateFieldStatus();         
            FunctionClassObj.BindDropDown(ref Crop_Name, "SELECT Crop_Id,Crop_Name FROM Crop_MASTER order by 2");
            FunctionClassObj.BindDropDown(ref Site_Name, "SELECT Site_Id,Site_Name FROM Site_MASTER order by 2");
            FunctionClassObj.BindDropDown(ref Client_Name, "SELECT Client_Id,Client_Name FROM Client_MASTER order by 2");
            SearchData();
        }
    }

    protected void GridView1_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        GridView1.PageIndex = e.NewPageIndex;

        // Pages through the cached table without querying again, so it shows the results of the
        // last search.
        if (ViewState["dtSearchDev"] != null )
        {
            GridView1.DataSource = ViewState["dtSearchDev"];
            GridView1.DataBind();
        }
        else
        SearchData();
    }
    protected void GridView1_Sorting(object sender, GridViewSortEventArgs e)
    {
        if (!IsSortableColumn(e.SortExpression))
            return;

        // Toggles the direction for the same column and starts a new column ascending, e.g.
        // "Client_Name ASC" becomes "Client_Name DESC", and clicking Site_Name then gives
        // "Site_Name ASC".
        string[] sortParts = ViewState["SortExpr"].ToString().Split(' ');
        if (sortParts[0] == e.SortExpression)
        {
            if (sortParts[1] == "ASC")
                ViewState["SortExpr"] = e.SortExpression + " DESC";
            else
                ViewState["SortExpr"] = e.SortExpression + " ASC";
        }
        else
            ViewState["SortExpr"] = e.SortExpression + " ASC";

        sortOrder = ViewState["SortExpr"].ToString();
        SearchData();
    }

    private bool IsSortableColumn(string expression)
    {
        if (string.IsNullOrEmpty(expression))
            return false;
        // Only a name matching a grid column's SortExpression or a cached table column gets
        // through, so nothing else reaches the ORDER BY clause.
        foreach (DataControlField field in GridView1.Columns)
        {
            if (field.SortExpression == expression)
                return true;
        }
        DataTable dt = ViewState["dtSearchDev"] as DataTable;
        return dt != null && dt.Columns.Contains(expression);
    }

    private static string SqlValue(string value)
    {
        // Wraps the value in single quotes and doubles inner quotes, e.g. O'Brien becomes
        // 'O''Brien'; null becomes ''.
        return "'" + (value ?? "").Replace("'", "''") + "'";
    }
   
    private void SearchData()
    {
        string filter = "";

        // Index 0 adds no condition; each higher index ANDs one equality onto the WHERE clause.
        if (Client_Name.SelectedIndex > 0)
        {
            filter = filter + " AND Client_Master.Client_ID=" + SqlValue(Client_Name.SelectedValue);
        }

        if (Site_Name.SelectedIndex > 0)
        {
            filter = filter + " AND Site_Master.Site_ID=" + SqlValue(Site_Name.SelectedValue);
        }

        if (Crop_Name.SelectedIndex > 0)
        {
            filter = filter + " AND Crop_MASTER.Crop_ID=" + SqlValue(Crop_Name.SelectedValue);
        }

        if (Convert.ToString(Session["UserId"]) == "1")
        {
            // For this user the count covers the whole table and ignores the dropdown filters.
            Faulty_Devices.Text = FunctionClassObj.ExecuteScalarString("SELECT COUNT(*) FROM Field_MASTER WHERE Field_Status IS NULL OR Field_Status=0");
            // Current_Age counts days from Planting_Date to UTC plus ten hours, and DaysOver
            // subtracts Maximum_Lifecycle, e.g. 130 days with a lifecycle of 120 gives DaysOver
            // 10.
            ViewState["dtSearchDev"] = dtTemp = FunctionClassObj.GetData("SELECT Field_Master.Field_Id,Client_Name,Site_Name,Crop_Name,Planting_Date,Maximum_Lifecycle,DATEDIFF(DD,Planting_Date,DATEADD(HOUR,10,GETUTCDATE())) Current_Age, DATEDIFF(DD,Planting_Date,DATEADD(HOUR,10,GETUTCDATE()))-Maximum_Lifecycle DaysOver FROM Client_Master  JOIN Site_Master ON Site_Master.Client_Id=Client_Master.Client_Id  JOIN Field_Master ON Field_Master.Site_Id=Site_Master.Site_Id JOIN Crop_Master ON Crop_Master.Crop_Id=Field_Master.Crop_Id WHERE (Field_Status IS NULL OR Field_Status=0)" + filter + " ORDER BY " + sortOrder);
        }

        else
        {
            // UserGroup is inserted as-is into the IN list, so it must hold comma-separated group
            // ids; rows appear only for sites linked to those groups.
            ViewState["dtSearchDev"] =  dtTemp = FunctionClassObj.GetData("SELECT Field_Master.Field_Id,Client_Name,Site_Name,Crop_Name,Planting_Date,Maximum_Lifecycle,DATEDIFF(DD,Planting_Date,DATEADD(HOUR,10,GETUTCDATE())) Current_Age, DATEDIFF(DD,Planting_Date,DATEADD(HOUR,10,GETUTCDATE()))-Maximum_Lifecycle DaysOver FROM Client_Master  JOIN Site_Master ON Site_Master.Client_Id=Client_Master.Client_Id  JOIN Field_Master ON Field_Master.Site_Id=Site_Master.Site_Id JOIN Crop_Master ON Crop_Master.Crop_Id=Field_Master.Crop_Id JOIN Group_Site ON Group_Site.Site_Id=Site_Master.Site_Id  WHERE (Field_Status IS NULL OR Field_Status=0)" + filter + " AND Group_Id IN (" + Session["UserGroup"].ToString() + ") ORDER BY " + sortOrder);
            Faulty_Devices.Text =dtTemp.Rows.Count.ToString();
        }

        GridView1.DataSource = dtTemp;
        GridView1.DataBind();

        // ShowError is hidden on every Page_Load, so the message shows only for the current empty
        // result.
        if (dtTemp.Rows.Count <= 0)
        {
            ErrorMessage.Text = "No records found !!";
            ShowError.Visible = true;
        }
        
    }

    protected void btnSearch_Click(object sender, EventArgs e)
    {
        SearchData();
    }

    protected void btnClear_Click(object sender, EventArgs e)
    {
        // Only resets selections; the grid keeps its rows until the next search.
        Client_Name.SelectedIndex = Site_Name.SelectedIndex = Crop_Name.SelectedIndex = 0;
    }

    protected void UpdateFieldStatus()
    {
        // The second update uses >=, so a field turns 0 on the day its age equals the lifecycle;
        // neither update ever sets status 1.
        FunctionClassObj.ExecuteCommand("UPDATE Field_Master Set Field_Status=0 FROM Site_Master JOIN Field_Master ON Field_Master.Site_Id=Site_Master.Site_Id  WHERE Site_Master.SiteIsActive=0");
        FunctionClassObj.ExecuteCommand("UPDATE Field_Master SET Field_Status=0  FROM Crop_Master  JOIN Field_Master  ON Field_Master.Crop_Id = Crop_Master.Crop_Id  WHERE DATEDIFF(DD,Planting_Date,DATEADD(HOUR,10,GETUTCDATE()))>=Crop_Master.Maximum_Lifecycle AND Field_Master.Field_Status=1");
    }
   
    protected void Client_Name_SelectedIndexChanged(object sender, EventArgs e)
    {
      // Only the site list is rebound here; the crop list keeps its items until a site is chosen.
      FunctionClassObj.BindDropDown(ref Site_Name, "SELECT Site_Id,Site_Name FROM Site_MASTER  WHERE Client_id=" + SqlValue(Client_Name.SelectedValue) + " order by 2");
    }
  
    protected void Site_Name_SelectedIndexChanged(object sender, EventArgs e)
    {
      // Offers just the crops that have fields at the chosen client and site.
      FunctionClassObj.BindDropDown(ref Crop_Name, "select DISTINCT Crop_Master.Crop_id,Crop_Name from Crop_master  JOIN Field_master ON Field_master.Crop_Id=Crop_Master.Crop_Id WHERE Client_id=" + SqlValue(Client_Name.SelectedValue) +" AND Site_Id=" + SqlValue(Site_Name.SelectedValue)+ " ORDER BY 2");
    }
}
