/*
 * Shows a filtered, sortable grid of current irrigation recipes with a count of critical ones, for
 * signed-in users. Page_Load restores the sort expression from ViewState, and on first load it
 * fills the client, site and crop lists and runs SearchData. The search, sort and paging handlers
 * all lead back to SearchData. SearchData builds the SQL from the list selections and the stored
 * sort, then caches the result table in ViewState so paging can rebind without a query. User "1"
 * sees every site, and other users only see sites in their groups.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Profile;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Linq;

public class RecipeStatus : MyDataPage, System.Web.SessionState.IRequiresSessionState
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
    /// Ascending by this CASE puts statuses other than Recent and Caution first (rank 1), then
    /// Caution (2), then Recent (3).
    /// </summary>
    private string sortOrder = "CASE WHEN Current_Recipes.Status='Recent' THEN 3 WHEN Current_Recipes.Status='Caution' THEN 2 ELSE 1 END";

    protected void Page_Load(object sender, EventArgs e)
    {
        if (Session["UserId"] == null)
        {
            // The return stops list binding and the query, which would otherwise read
            // Session["UserId"] while it is null.
            Response.Redirect("Login.aspx", false);
            return;
        }
        ShowError.Visible = false;
        // A sort chosen on an earlier postback survives, because ViewState wins over the field's
        // initial value.
        sortOrder = (ViewState["SortExpr"] ?? sortOrder).ToString();
        if (!IsPostBack)
        {
            ViewState["SortExpr"] = sortOrder;
            FunctionClassObj.BindDropDown(ref Crop_Name, "SELECT Crop_Id,Crop_Name FROM Crop_MASTER order by 2");
            FunctionClassObj.BindDropDown(ref Site_Name, "SELECT Site_Id,Site_Name FROM Site_MASTER order by 2");
            FunctionClassObj.BindDropDown(ref Client_Name, "SELECT Client_Id,Client_Name FROM Client_MASTER order by 2");
            SearchData();
        }
    }

    #region Class Property Declarations
    protected DefaultProfile Profile
    {
        get { return (DefaultProfile)Context.Profile; }
    }
    protected HttpApplication ApplicationInstance
    {
        get { return this.Context.ApplicationInstance; }
    }

    #endregion

    /// <summary>
    /// Turns a list value into an integer SQL literal, so only digits reach the query text. For
    /// example, "12" gives 12 and "abc" gives NULL. Under SQL Server's default settings a
    /// comparison with NULL is never true, so that filter matches no rows.
    /// </summary>
    private static string ToSqlId(string value)
    {
        int id;
        return int.TryParse(value, out id) ? id.ToString() : "NULL";
    }

    protected void GridView1_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        GridView1.PageIndex = e.NewPageIndex;
        // Rebinding the cached table keeps the current filter and sort without another database
        // round trip.
        if (ViewState["dtSearchDev"] != null)
        {
            GridView1.DataSource = ViewState["dtSearchDev"];
            GridView1.DataBind();
        }
        else
            SearchData();//incase if datatable is null reads data from table
    }
    protected void GridView1_Sorting(object sender, GridViewSortEventArgs e)
    {
        // The stored expression is expected as "Column DIRECTION". Splitting on spaces puts the
        // column in sortParts[0] and the direction in sortParts[1]. The default CASE expression splits to
        // "CASE" first, so it never matches a column, and the first click always sorts ascending.
        string[] sortParts = ViewState["SortExpr"].ToString().Split(new char[] { ' ' });
        // For example, with "Site_Name ASC" stored, clicking Site_Name stores "Site_Name DESC",
        // and clicking Crop_Name stores "Crop_Name ASC".
        if (sortParts[0] == e.SortExpression)// if same column sort clicked
        {
            if (sortParts[1] == "ASC")
            {
                ViewState["SortExpr"] = e.SortExpression + " " + "DESC";
            }
            else
            {
                ViewState["SortExpr"] = e.SortExpression + " " + "ASC";
            }
        }
        else// if another column clicked to sort with defautl sort direction as ASC
        {
            ViewState["SortExpr"] = e.SortExpression + " " + "ASC";
        }
        sortOrder = ViewState["SortExpr"].ToString();
        SearchData();
    }

    private void SearchData()
    {
        string filter = "";
        // Index 0 is treated as no selection, so no filter is added for that list. The queries
        // below join no Device_Master, so client and site are matched on Site_Master.
        if (Client_Name.SelectedIndex > 0)
        {
            filter += " AND Site_Master.Client_ID=" + ToSqlId(Client_Name.SelectedValue);
        }
        if (Site_Name.SelectedIndex > 0)
        {
            filter += " AND Site_Master.Site_ID=" + ToSqlId(Site_Name.SelectedValue);
        }
        if (Crop_Name.SelectedIndex > 0)
        {
            filter += " AND Crop_MASTER.Crop_ID=" + ToSqlId(Crop_Name.SelectedValue);
        }


        // The ORDER BY text comes straight from the stored sort, so it must stay a valid SQL
        // expression.
        if (Session["UserId"].ToString() == "1")
        {
            Faulty_Devices.Text = FunctionClassObj.ExecuteScalarString("SELECT COUNT(*) FROM Current_Recipes WHERE Status='Critical'");
            // Field_Master is joined on site, so a recipe appears once for each field at its site.
            // CONVERT styles 103 and 108 format the date as dd/mm/yyyy and the time as hh:mi:ss.
            dtTemp = FunctionClassObj.GetData("SELECT CONVERT(VARCHAR,Insertion_Date,103)+' '+CONVERT(VARCHAR,Insertion_Date,108) GenerateTime,CONVERT(VARCHAR,Last_Update,103)+' '+CONVERT(VARCHAR,Last_Update,108)Last_Update,Field_Id,Irrigation_Amount,Irrigation_Time,Client_Name,Site_Name,Crop_Name,Convert(VARCHAR,Field_Master.REfill_Point)+'%' REfill_Point ,Convert(VARCHAR,Moisture_Content)+'%' Current_Refill_Point,Current_Recipes.Status,rTmax,rTmin,rSolarRadiation,Evapotranspiration ETo FROM Current_Recipes " +
                  " JOIN Site_Master ON Current_Recipes.Site=Site_Master.Site_Id JOIN Client_Master ON Site_Master.Client_Id=Client_Master.Client_Id " +
                  " JOIN Field_Master ON Field_Master.Site_Id=Site_Master.Site_Id JOIN Crop_Master ON Crop_Master.Crop_Id=Field_Master.Crop_Id WHERE 1=1 " + filter + " ORDER BY " + sortOrder);
            ViewState["dtSearchDev"] = dtTemp;
        }
        else
        {
            // The extra Group_Site join keeps only sites whose group is listed in
            // Session["UserGroup"].
            dtTemp = FunctionClassObj.GetData("SELECT CONVERT(VARCHAR,Insertion_Date,103)+' '+CONVERT(VARCHAR,Insertion_Date,108)" +
                " GenerateTime,CONVERT(VARCHAR,Last_Update,103)+' '+CONVERT(VARCHAR,Last_Update,108)Last_Update,Field_Id,Irrigation_Amount,Irrigation_Time,Client_Name,Site_Name,Crop_Name,Convert(VARCHAR,Field_Master.REfill_Point)+'%' REfill_Point ,Convert(VARCHAR,Moisture_Content)+'%' Current_Refill_Point,Current_Recipes.Status,rTmax,rTmin,rSolarRadiation,Evapotranspiration ETo FROM Current_Recipes " +
                " JOIN Site_Master ON Current_Recipes.Site=Site_Master.Site_Id JOIN Client_Master ON Site_Master.Client_Id=Client_Master.Client_Id " +
                " JOIN Field_Master ON Field_Master.Site_Id=Site_Master.Site_Id JOIN Crop_Master ON Crop_Master.Crop_Id=Field_Master.Crop_Id JOIN Group_Site ON Group_Site.Site_Id=Site_Master.Site_Id " +
                " WHERE 1=1 " + filter + " AND Group_Id IN (" + Session["UserGroup"].ToString() + ") " +
                " ORDER BY " + sortOrder);
            ViewState["dtSearchDev"] = dtTemp;
            Faulty_Devices.Text = dtTemp.Rows.Count.ToString();
        }

        GridView1.DataSource = dtTemp;
        GridView1.DataBind();
        if (dtTemp.Rows.Count > 0)
        {
            // Counts the bound rows whose Status is Critical, so the label follows the current
            // filter.
            Faulty_Devices.Text = dtTemp.Compute("COUNT(Status)", "Status='Critical'").ToString();
        }
        else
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
        // Only resets the selections. The grid keeps its rows until the next search, and the site
        // and crop lists stay narrowed by earlier choices.
        Client_Name.SelectedIndex = Site_Name.SelectedIndex = Crop_Name.SelectedIndex = 0;
    }
    protected void Client_Name_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Narrows the site list to the chosen client. A non-numeric value becomes NULL, which
        // leaves the list with no sites.
        FunctionClassObj.BindDropDown(ref Site_Name, "SELECT Site_Id,Site_Name FROM Site_MASTER  WHERE Client_id=" + ToSqlId(Client_Name.SelectedValue) + " order by 2");
    }
    protected void Site_Name_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Lists only crops that have fields matching both the chosen client and the chosen site.
        FunctionClassObj.BindDropDown(ref Crop_Name, "select DISTINCT Crop_Master.Crop_id,Crop_Name from Crop_master "+
        " JOIN Field_master ON Field_master.Crop_Id=Crop_Master.Crop_Id WHERE Client_id=" + ToSqlId(Client_Name.SelectedValue) + " AND Site_Id=" + ToSqlId(Site_Name.SelectedValue) + " ORDER BY 2");

    }

    protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            // Cell 13 must be the Status column in the grid's layout. If the columns are
            // reordered, this comparison reads the wrong cell. Any status other than Recent or
            // Caution, Critical included, falls through to red.
            if (e.Row.Cells[13].Text == "Recent")
            {
                e.Row.BackColor = System.Drawing.ColorTranslator.FromHtml("#A9D18E");
                e.Row.ForeColor = System.Drawing.Color.White;
            }
            else if (e.Row.Cells[13].Text == "Caution")
            {
                e.Row.BackColor = System.Drawing.ColorTranslator.FromHtml("#FFD966");
                e.Row.ForeColor = System.Drawing.Color.Black;
            }
            else
            {
                e.Row.BackColor = System.Drawing.ColorTranslator.FromHtml("#FF6B6B");
                e.Row.ForeColor = System.Drawing.Color.White;
            }

        }
    }
}
