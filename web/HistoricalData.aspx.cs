/*
 * Shows meter readings for a chosen date range, optionally narrowed by client, site and device, in
 * a grid that can also be exported to Excel. Picking a client refills the site list and picking a
 * site refills the device list, both through one shared handler. The sort order is stored in view
 * state under "SortHis" as "column direction". It is read on every load, flipped when a grid
 * header is clicked, and placed in the query's ORDER BY. Search and export share one click
 * handler.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public class HistoricalData : MyDataPage, System.Web.SessionState.IRequiresSessionState
{
    protected TextBox FromDate;
    protected AjaxControlToolkit.CalendarExtender FromDate_CalendarExtender;
    protected RequiredFieldValidator RequiredFieldValidator;
    protected AjaxControlToolkit.ValidatorCalloutExtender RequiredFieldValidator_ValidatorCalloutExtender;
    protected TextBox ToDate;
    protected AjaxControlToolkit.CalendarExtender ToDate_CalendarExtender;
    protected DropDownList Client_name;
    protected DropDownList Site_Name;
    protected DropDownList Device_Name;
    protected Button btnSearch;
    protected Button btnToExcel;
    protected Label ErrorMessage;
    protected HtmlGenericControl ShowError;
    protected GridView GridView1;

    protected System.Web.Profile.DefaultProfile Profile
    {
        get
        {
            return (System.Web.Profile.DefaultProfile)this.Context.Profile;
        }
    }

    protected HttpApplication ApplicationInstance
    {
        get
        {
            return this.Context.ApplicationInstance;
        }
    }

    /// <summary>
    /// The empty body skips the base check, which throws when a control is rendered outside a
    /// server-side form tag.
    /// </summary>
    public override void VerifyRenderingInServerForm(Control control)
    {
    }

    /// <summary>
    /// Holds "column direction"; the sorting handler splits it on the single space.
    /// </summary>
    string sortOrder = "insertion_date DESC";

    /// <summary>
    /// Only digits from a parsed long, or the literal NULL, ever reach the query text. For example
    /// "42" gives "42", while "" or "abc" gives "NULL".
    /// </summary>
    static string SqlNumber(string value)
    {
        long number;
        return long.TryParse(value, out number) ? number.ToString() : "NULL";
    }

    /// <summary>
    /// True only for non-empty text of letters, digits and underscores. "Site_name" passes; "Site
    /// name" and "" fail.
    /// </summary>
    static bool IsColumnName(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return false;
        }
        foreach (char c in value)
        {
            if (!char.IsLetterOrDigit(c) && c != '_')
            {
                return false;
            }
        }
        return true;
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        // View state is empty on the first request, so the field's default is used and then saved
        // below.
        sortOrder = (ViewState["SortHis"] ?? sortOrder).ToString();
        if (!IsPostBack)
        {
            ViewState["SortHis"] = sortOrder;
            FunctionClassObj.BindDropDown(ref Client_name, "SELECT CLIENT_ID,CLIENT_NAME FROM Client_master ORDER BY 2");
            // Both boxes get the same day, taken as UTC plus ten hours, so the first search covers
            // that one whole day.
            FromDate.Text = ToDate.Text = DateTime.UtcNow.AddHours(10).ToString("dd/MM/yyyy");
        }
    }
    protected void Site_Name_SelectedIndexChanged(object sender, EventArgs e)
    {
        DropDownList dd = (DropDownList)sender;
        // The site list rebinds devices; any other sender, meaning the client list, rebinds sites.
        if (dd.ID == Site_Name.ID)
        {
            FunctionClassObj.BindDropDown(ref Device_Name, "select Device_Id,Device_Name from device_master where Site_Id=" + SqlNumber(Site_Name.SelectedValue) + " ORDER BY 2");
        }
        else
        {
            FunctionClassObj.BindDropDown(ref Site_Name, "select Site_Id,Site_Name from Site_master WHERE Client_Id=" + SqlNumber(Client_name.SelectedValue) + " ORDER BY 2");
        }
    }
    protected void btnSearch_Click(object sender, EventArgs e)
    {
        Button btn = (Button)sender;
        SearchData();
        // The search runs first so the grid is bound before it is exported.
        if (btn.ID == btnToExcel.ID)
        {
            ExportData(GridView1, "HistoricalData.xls", "Excel");
        }
    }
    void SearchData()
    {
        string condition = "";

        // Each piece starts with AND so it can follow the WHERE 1=1 that ends both query branches.
        if (FromDate.Text != "")
        {
            condition += " AND insertion_date >='" + FunctionClassObj.DateToMDY(FromDate.Text.Trim()).Replace("'", "''") + " 00:00'";
        }
        if (ToDate.Text != "")
        {
            // 23:59:59.997 is the last value a SQL Server datetime can hold within that day.
            condition += " AND insertion_date <='" + FunctionClassObj.DateToMDY(ToDate.Text.Trim()).Replace("'", "''") + " 23:59:59.997'";
        }
        // SelectedIndex 0 is the first list entry, which means no filter.
        if (Site_Name.SelectedIndex > 0)
        {
            condition += " AND Site_Master.Site_Id=" + SqlNumber(Site_Name.SelectedValue);
        }
        if (Device_Name.SelectedIndex > 0)
        {
            condition += " AND Device_Id=" + SqlNumber(Device_Name.SelectedValue);
        }
        if (Client_name.SelectedIndex > 0)
        {
            condition += " AND Client_master.Client_Id=" + SqlNumber(Client_name.SelectedValue);
        }

        // The same condition filters the current and historical tables. UNION drops rows that are
        // identical in both. Styles 103 and 108 build the display text, while the raw
        // insertion_date is kept so the wrapped T1 query can sort by it chronologically.
        GridView1.DataSource = FunctionClassObj.GetData("SELECT * FROM (SELECT Site_name,Client_Name,Device_Name,Device_Master.IMEI,Bus_1_Reading ,Bus_2_Reading,Bus_3_Reading,Bus_4_Reading,Convert(VARCHAR,insertion_date,103)+' '+Convert(VARCHAR,insertion_date,108) insertion_date_text,insertion_date FROM Device_Current_Data " +
                                                     " JOIN Site_Master ON Site_Master.Site_Id=Device_Current_Data.Site JOIN Client_Master ON Client_Master.Client_Id=Site_Master.Client_Id JOIN Device_Master ON Device_Master.IMEI=Device_Current_Data.IMEI WHERE 1=1 "
                                                     + condition +
                                                     " UNION SELECT Site_name,Client_Name,Device_Name,Device_Master.IMEI,Bus_1_Reading ,Bus_2_Reading,Bus_3_Reading,Bus_4_Reading,Convert(VARCHAR,insertion_date,103)+' '+Convert(VARCHAR,insertion_date,108) insertion_date_text,insertion_date FROM Device_Historical_Data " +
                                                     " JOIN Site_Master ON Site_Master.Site_Id=Device_Historical_Data.Site JOIN Client_Master ON Client_Master.Client_Id=Site_Master.Client_Id JOIN Device_Master ON Device_Master.IMEI=Device_Historical_Data.IMEI WHERE 1=1 "
                                                     + condition + ")T1 ORDER BY " + sortOrder);
        GridView1.DataBind();

    }


    protected void GridView1_Sorting(object sender, GridViewSortEventArgs e)
    {

        // Any expression that is not a plain name leaves the sort unchanged.
        if (!IsColumnName(e.SortExpression))
        {
            return;
        }

        string[] sortParts = ViewState["SortHis"].ToString().Split(' ');
        // Clicking the same column flips its direction, for example "insertion_date DESC" becomes
        // "insertion_date ASC"; a different column starts at ASC.
        if (sortParts[0] == e.SortExpression)
        {
            if (sortParts[1] == "ASC")
            {
                ViewState["SortHis"] = e.SortExpression + " DESC";
            }
            else
            {
                ViewState["SortHis"] = e.SortExpression + " ASC";
            }
        }
        else
        {
            ViewState["SortHis"] = e.SortExpression + " ASC";
        }

        // Page_Load read the old value before this event ran, so the field must be refreshed
        // before searching.
        sortOrder = ViewState["SortHis"].ToString();
        SearchData();
    }
}
