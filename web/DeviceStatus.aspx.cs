/*
 * Lists devices whose status is 0 or null in a grid that can be filtered, sorted and paged. On the
 * first load it marks as null each device with status 1 whose latest reading is old, fills the
 * site and client lists, then runs the search. Choosing a client refills the device and site
 * lists. The sort expression is kept in view state between postbacks and copied into the sortOrder
 * field on each request. Each search also caches its result table in view state, so paging can
 * rebind without querying again.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.SqlClient;
using System.Text.RegularExpressions;

public partial class DeviceStatus : MyDataPage
{
    /// <summary>
    /// Default sort, used on the first request and whenever the stored expression fails the format
    /// check in SearchData.
    /// </summary>
    string sortOrder = "Client_Name ASC";

    protected void Page_Load(object sender, EventArgs e)
    {
        if (Session["UserId"] == null)
        {
            // Passing false means the response is not ended here, so the return is what stops the
            // rest of the page from running without a user.
            Response.Redirect("Login.aspx", false);
            return;
        }
        // The message is hidden on every request, so it shows only when the search in this request
        // returns no rows.
        ShowError.Visible = false;
        // Fields are rebuilt on every request, so the sort chosen on an earlier postback has to be
        // read back from view state.
        sortOrder = (ViewState["SortExpr"] ?? sortOrder).ToString();
        if (!IsPostBack)
        {
            // Runs before the search so that devices it has just set to null already appear in the
            // first grid.
            UpdateDeviceStatus();

            ViewState["SortExpr"] = sortOrder;

            FunctionClassObj.BindDropDown(ref this.Site_Name, "SELECT Site_Id,Site_Name FROM Site_MASTER WHERE SiteIsActive=1 order by 2");
            FunctionClassObj.BindDropDown(ref this.Client_Name, "SELECT Client_Id,Client_Name FROM Client_MASTER WHERE ClientIsActive=1 order by 2");
           
            SearchData();
        }
    }
    protected void GridView1_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        GridView1.PageIndex = e.NewPageIndex;
        // Paging reuses the table from the last search, so it shows the filters as they were then,
        // not the current dropdown selections.
        if (ViewState["dtSearchDev"] != null)
        {
            GridView1.DataSource = ViewState["dtSearchDev"];
            GridView1.DataBind();
        }
        else
        {
            SearchData();
        }
    }
    protected void GridView1_Sorting(object sender, GridViewSortEventArgs e)
    {
        // For example, with "Client_Name ASC" stored, clicking Client_Name stores "Client_Name
        // DESC", while clicking Site_Name stores "Site_Name ASC".
        string[] sortParts = ViewState["SortExpr"].ToString().Split(' ');

        if (sortParts[0] == e.SortExpression)
        {
            if (sortParts[1] == "ASC")
            {
                ViewState["SortExpr"] = e.SortExpression + " DESC";
            }
            else
            {
                ViewState["SortExpr"] = e.SortExpression + " ASC";
            }
        }
        else
        {
            ViewState["SortExpr"] = e.SortExpression + " ASC";
        }


        sortOrder = ViewState["SortExpr"].ToString();

        SearchData();

    }
    void SearchData()
    {
        string filter = "";
        // An expression must be one name of letters, digits, underscores or dots, with an optional
        // ASC or DESC, to be used. "Client_Name,Site_Name" fails and falls back to the default.
        string OrderBy = IsSafeSortExpression(sortOrder) ? sortOrder : "Client_Name ASC";

        // Index 0 is treated as no selection, so that filter is left out.
        if (Client_Name.SelectedIndex > 0)
        {
            filter += " AND DEVICE_MASTER.Client_ID=" + SqlText(Client_Name.SelectedValue);
        }

        if (Site_Name.SelectedIndex > 0)
        {
            filter += " AND DEVICE_MASTER.Site_ID=" + SqlText(Site_Name.SelectedValue);
        }

        if (Device_Name.SelectedIndex > 0)
        {
            filter += " AND DEVICE_MASTER.Device_ID=" + SqlText(Device_Name.SelectedValue);
        }

      
      
        // User id 1 sees devices on all sites, and its count ignores the filters. Other users see
        // only sites linked to their groups, and their count is the number of rows returned.
        if (Session["UserId"].ToString() == "1")
        {
            Faulty_Devices.Text = FunctionClassObj.ExecuteScalarString("SELECT COUNT(*) FROM DEVICE_MASTER WHERE (DEVICEStatus = 0 OR DEVICEStatus IS NULL)");

            ViewState["dtSearchDev"] = dtTemp = FunctionClassObj.GetData("SELECT Device_Id,Client_Name,Device_Name,Device_Master.IMEI,Site_Name, Bus_1_Reading ,Bus_2_Reading,Bus_3_Reading,Bus_4_Reading,CONVERT(VARCHAR,Insertion_Date,103)+' '+CONVERT(VARCHAR,Insertion_Date,108) LastEntry "
                + " FROM DEVICE_MASTER "
                + " JOIN Client_Master ON Client_Master.Client_Id=Device_Master.Client_Id "
                + " JOIN Site_Master ON Site_Master.Site_Id=Device_Master.Site_Id "
                + " LEFT JOIN Device_Current_Data ON Device_Current_Data.IMEI=Device_Master.IMEI "
                + " WHERE 1=1 AND (DEVICEStatus = 0 OR DEVICEStatus IS NULL) " + filter + " ORDER BY " + OrderBy);  
        }
        else
        {
            ViewState["dtSearchDev"] = dtTemp = FunctionClassObj.GetData("SELECT Device_Id,Client_Name,Device_Name,Device_Master.IMEI,Site_Name, Bus_1_Reading ,Bus_2_Reading,Bus_3_Reading,Bus_4_Reading,CONVERT(VARCHAR,Insertion_Date,103)+' '+CONVERT(VARCHAR,Insertion_Date,108) LastEntry "
               + " FROM DEVICE_MASTER "
               + " JOIN Client_Master ON Client_Master.Client_Id=Device_Master.Client_Id "
               + " JOIN Site_Master ON Site_Master.Site_Id=Device_Master.Site_Id "
               + " LEFT JOIN Device_Current_Data ON Device_Current_Data.IMEI=Device_Master.IMEI "
               + " JOIN Group_Site ON Group_Site.Site_Id=Site_Master.Site_Id "
               + " WHERE 1=1 AND (DEVICEStatus = 0 OR DEVICEStatus IS NULL) AND Group_Id IN (" + Session["UserGroup"].ToString() + ") "
               + filter + " ORDER BY " + OrderBy);

            Faulty_Devices.Text = dtTemp.Rows.Count.ToString();
        }

        GridView1.DataSource = dtTemp;
        GridView1.DataBind();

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
        // This only resets the selections; the grid changes on the next search.
        Client_Name.SelectedIndex = Site_Name.SelectedIndex = Device_Name.SelectedIndex = 0;
    }

    protected void UpdateDeviceStatus()
    {
        // Clears status 1 once the last insertion is at least 60 minutes older than UTC shifted by
        // ten hours. For example, a reading at 09:00 against a shifted time of 10:05 gives 65
        // minutes, so the status becomes null.
        FunctionClassObj.ExecuteCommand("UPDATE Device_Master SET DeviceStatus=NULL "
                    +" FROM "
                    + " Device_Master "
                    +"JOIN Device_Current_Data ON Device_Master.IMEI=Device_Current_Data.IMEI "
                    + " WHERE DATEDIFF(MI,Insertion_Date,DATEADD(HOUR,10,GETUTCDATE()))>=60 AND DeviceStatus=1");
    }
   
    protected void Client_Name_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Lists only the selected client's devices with status 0 or null, and narrows the site
        // list to that client's active sites.
        FunctionClassObj.BindDropDown(ref this.Device_Name, "SELECT Device_Id,Device_Name FROM DEVICE_MASTER WHERE (DEVICEStatus = 0 OR DEVICEStatus IS NULL) AND Client_id=" + SqlText(Client_Name.SelectedValue) +
                                                             " order by 2");

        FunctionClassObj.BindDropDown(ref this.Site_Name, "SELECT Site_Id,Site_Name FROM Site_MASTER  WHERE SiteIsActive=1 AND Client_id=" + SqlText(Client_Name.SelectedValue) + " order by 2");
    }

    static string SqlText(string value)
    {
        // Doubles each single quote and wraps the value in quotes: O'Brien becomes 'O''Brien', and
        // null becomes ''.
        return "'" + (value ?? "").Replace("'", "''") + "'";
    }

    static bool IsSafeSortExpression(string value)
    {
        return value != null && Regex.IsMatch(value, @"^[A-Za-z0-9_.]+( (ASC|DESC))?$");
    }
}
