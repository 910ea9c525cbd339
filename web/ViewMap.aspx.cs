/*
 * Shows a map of clients' devices, sites, recipes or fields, and sends anyone without a UserId in
 * session to the login page. On first load the view comes from the MapType query string, with
 * Device as the default; on postback it comes from the GType radio list. GetMapData builds one SQL
 * query per view and binds its rows to rptMarkers. The columns aliased Par1–Par6, Image_Loc,
 * Latitude and Longitude carry each marker's values, and the Par hidden fields hold the label
 * prefixes that go with those values in that view. ToIdList cleans every session id list before it
 * is joined into the SQL text.
 */
#pragma warning disable 1591

/// <summary>
///The map page (viewmap).
///</summary>
public class ViewMap : MyDataPage, System.Web.SessionState.IRequiresSessionState {
    
    /// <summary>
    ///Profile property.
    ///</summary>
    /// <remarks>
    ///Auto-generated property.
    ///</remarks>
    protected System.Web.Profile.DefaultProfile Profile {
        get {
            return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
        }
    }
    
    /// <summary>
    ///ApplicationInstance property.
    ///</summary>
    /// <remarks>
    ///Auto-generated property.
    ///</remarks>
    protected System.Web.HttpApplication ApplicationInstance {
        get {
            return this.Context.ApplicationInstance;
        }
    }

	/// <summary>
	///rptMarkers control.
	///</summary>
	/// <remarks>
	///Auto-generated field.
	///</remarks>
	protected global::System.Web.UI.WebControls.Repeater rptMarkers;
	
	/// <summary>
	///Par1 control.
	///</summary>
	/// <remarks>
	///Auto-generated field.
	///</remarks>
	protected global::System.Web.UI.WebControls.HiddenField Par1;
	
	/// <summary>
	///Par2 control.
	///</summary>
	/// <remarks>
	///Auto-generated field.
	///</remarks>
	protected global::System.Web.UI.WebControls.HiddenField Par2;
	
	/// <summary>
	///Par3 control.
	///</summary>
	/// <remarks>
	///Auto-generated field.
	///</remarks>
	protected global::System.Web.UI.WebControls.HiddenField Par3;
	
	/// <summary>
	///Par4 control.
	///</summary>
	/// <remarks>
	///Auto-generated field.
	///</remarks>
	protected global::System.Web.UI.WebControls.HiddenField Par4;
	
	/// <summary>
	///Par5 control.
	///</summary>
	/// <remarks>
	///Auto-generated field.
	///</remarks>
	protected global::System.Web.UI.WebControls.HiddenField Par5;
	
	/// <summary>
	///Par6 control.
	///</summary>
	/// <remarks>
	///Auto-generated field.
	///</remarks>
	protected global::System.Web.UI.WebControls.HiddenField Par6;
	
	/// <summary>
	///ErrorMessage control.
	///</summary>
	/// <remarks>
	///Auto-generated field.
	///</remarks>
	protected global::System.Web.UI.WebControls.Label ErrorMessage;
	
	/// <summary>
	///ShowError control.
	///</summary>
	/// <remarks>
	///Auto-generated field.
	///</remarks>
	protected global::System.Web.UI.HtmlControls.HtmlGenericControl ShowError;
	
	/// <summary>
	///GType control.
	///</summary>
	/// <remarks>
	///Auto-generated field.
	///</remarks>
	protected global::System.Web.UI.WebControls.RadioButtonList GType;
	
	/// <summary>
	///lblView control.
	///</summary>
	/// <remarks>
	///Auto-generated field.
	///</remarks>
	protected global::System.Web.UI.WebControls.Label lblView;

    /// <summary>
    /// Runs the login check first, then builds the initial view only on the first request.
    /// </summary>
    protected void Page_Load(object sender, System.EventArgs e) {
        if (Session["UserId"] == null) {
            // Passing false to Redirect does not end the response, so the return below is what
            // stops the rest of the method from running.
            Response.Redirect("Login.aspx", false);
            return;
        }
        // Postbacks skip the query-string load; a change of view arrives through
        // GType_SelectedIndexChanged instead.
        if (IsPostBack) {
            return;
        }
        string mapType = Request.QueryString["MapType"];
        if (string.IsNullOrEmpty(mapType)) {
            GetMapData("Device");
        } else {
            GetMapData(mapType);
        }
    }

    /// <summary>
    /// A MapType other than Device, Site, Recipe or Field matches no branch, so the repeater is not
    /// rebound. The empty check at the end then tests whatever items it already holds, and on a
    /// first load that shows the error panel.
    /// </summary>
    public void GetMapData(string MapType) {
        string clientFilter = "";
        string siteFilter = "";
        // MCid and MSid are optional comma-separated client and site id lists kept in session;
        // when one is missing or empty its filter is left out.
        if (Session["MCid"] != null && Session["MCid"].ToString() != "") {
            clientFilter = " AND Client_Master.Client_Id IN (" + ToIdList(Session["MCid"].ToString()) + ")";
        }
        if (Session["MSid"] != null && Session["MSid"].ToString() != "") {
            siteFilter = " AND Site_Master.Site_Id IN (" + ToIdList(Session["MSid"].ToString()) + ")";
        }
        // Only the user whose id is "1" skips the Group_Site join; everyone else sees only sites
        // linked to their UserGroup ids.
        bool isAdmin = Session["UserId"].ToString() == "1";

        if (MapType == "Device") {
            lblView.Text = "Current View : Device Status";
            Par5.Value = "Device : ";
            Par1.Value = "Bus 1: ";
            Par2.Value = "Bus 2: ";
            Par3.Value = "Bus 3: ";
            Par4.Value = "Bus 4: ";
            Par6.Value = "Status: ";
            // The Par column aliases line up with the Par hidden field labels set just above, for
            // example Par1 as the bus 1 reading with "%" appended under the label "Bus 1: ".
            string query = "SELECT CASE WHEN DeviceStatus=1 THEN 'Active' ELSE 'Faulty' END Par6,CASE WHEN DeviceStatus=1 THEN 'Images/ActiveDevice.png' ELSE 'images/FaultyDevice.png' END Image_Loc, Client_Name,Site_Name,Device_Name Par5,CONVERT(VARCHAR,Bus_1_Reading)+'%' Par1,CONVERT(VARCHAR,Bus_2_Reading)+' Deg C' Par2,CONVERT(VARCHAR,Bus_3_Reading)+' dS/cm' Par3, 'pH'+CONVERT(VARCHAR,Bus_4_Reading)  Par4,Longitude,Latitude  FROM Device_Current_Data  JOIN Device_Master ON Device_Master.IMEI=DEVICE_Current_Data.IMEI JOIN Site_Master ON Site_Master.Site_Id=Device_Master.Site_Id  JOIN Client_Master ON Client_Master.Client_Id=Site_Master.Client_Id";
            if (isAdmin) {
                // WHERE 1=1 gives the optional filters, which each begin with AND, a clause they
                // can always be appended to.
                query += " WHERE 1=1 " + clientFilter + siteFilter + "ORDER BY DeviceStatus DESC";
            } else {
                query += "  JOIN Group_Site ON Group_Site.Site_Id=Site_Master.Site_Id WHERE 1=1 " + clientFilter + siteFilter
                    + " AND Group_Id IN (" + ToIdList(Session["UserGroup"].ToString()) + ") ORDER BY DeviceStatus DESC";
            }
            // The repeater rows in every view come from FunctionClassObj.GetData with the query
            // built here.
            rptMarkers.DataSource = FunctionClassObj.GetData(query);
            rptMarkers.DataBind();
        } else if (MapType == "Site") {
            lblView.Text = "Current View : Site Status";
            // The Site view clears Par4 to Par6 and its query returns empty strings for those
            // columns.
            Par4.Value = "";
            Par5.Value = "";
            Par6.Value = "";
            Par1.Value = "Address: ";
            Par2.Value = "Area: ";
            Par3.Value = "Location: ";
            // Site_Address has line feeds replaced with spaces and carriage returns removed before
            // it becomes Par1.
            string query = "SELECT Client_Name,CASE WHEN SiteIsActive=1 THEN 'Images/ActiveDevice.png' ELSE 'images/FaultyDevice.png' END Image_Loc,Site_Name,REPLACE(REPLACE(Site_Address,char(10),' '),char(13),'') Par1,Area Par2,Location Par3,'' Par4,Longitude,Latitude,''Par5,''Par6  FROM  Site_Master  JOIN Client_Master ON Client_Master.Client_Id=Site_Master.Client_Id";
            if (isAdmin) {
                query += " WHERE 1=1 " + clientFilter + siteFilter;
            } else {
                query += "  JOIN Group_Site ON Group_Site.Site_Id=Site_Master.Site_Id WHERE 1=1 " + clientFilter + siteFilter
                    + " AND Group_Id IN (" + ToIdList(Session["UserGroup"].ToString()) + ")";
            }
            rptMarkers.DataSource = FunctionClassObj.GetData(query);
            rptMarkers.DataBind();
        } else if (MapType == "Recipe") {
            lblView.Text = "Current View : Recipe Status";
            Par1.Value = "Refill Point : ";
            Par2.Value = "Recent MC% : ";
            Par3.Value = "Status : ";
            Par4.Value = "Irrigation Amount : ";
            Par5.Value = "";
            Par6.Value = "Irrigation Time n: ";
            // Image_Loc maps Recent, Caution and Critical to three icons, and any other Status
            // gives NULL. This view applies the group filter but not the client or site filters.
            string query = "SELECT Irrigation_Amount Par4,Irrigation_Time Par6,'' Par5, CASE WHEN Status='Recent' THEN 'Images/ActiveDevice.png' WHEN Status='Caution' THEN 'images/CautionRec.png' WHEN Status='Critical' THEN 'images/FaultyDevice.png' END Image_Loc,Longitude,Latitude,Client_Name,Site_Name,Refill_Point Par1,Moisture_Content Par2,Status Par3 FROM Current_Recipes JOIN Site_Master ON Site_Master.Site_Id=Current_Recipes.Site JOIN Client_Master ON Client_Master.Client_Id=Site_Master.Client_Id JOIN Device_Master ON Device_Master.Site_Id=Site_Master.Site_Id";
            if (!isAdmin) {
                query += "  JOIN Group_Site ON Group_Site.Site_Id=Site_Master.Site_Id WHERE Group_Id IN (" + ToIdList(Session["UserGroup"].ToString()) + ")";
            }
            rptMarkers.DataSource = FunctionClassObj.GetData(query);
            rptMarkers.DataBind();
        } else if (MapType == "Field") {
            lblView.Text = "Current View : Field Status";
            Par1.Value = "Crop : ";
            Par2.Value = "Current Age : ";
            Par3.Value = "Crop Max Lifecycle : ";
            Par4.Value = "";
            Par5.Value = "";
            Par6.Value = "";
            // Par2 is the number of day boundaries between Planting_Date and the current UTC time
            // plus 10 hours. For example, a planting date three days before that shifted time
            // gives 3.
            string query = "SELECT CASE WHEN Field_Status=1 THEN 'Images/ActiveDevice.png' ELSE 'images/FaultyDevice.png' END Image_Loc,Client_Name,Site_Name,Crop_Name Par1,Crop_Master.Maximum_Lifecycle Par3,DATEDIFF(DD,Field_Master.Planting_Date,DATEADD(HOUR,10,GETUTCDATE())) Par2,'' Par4,Latitude,Longitude,'' Par5,'' Par6 FROM Field_Master JOIN Site_Master ON Site_Master.Site_Id=Field_Master.Site_Id JOIN Client_Master ON Client_Master.Client_Id=Field_Master.Client_Id  JOIN Crop_Master ON Crop_Master.Crop_Id=Field_Master.Crop_Id";
            if (isAdmin) {
                // Admins get every field row here, because the client and site filters are not
                // used in this view.
                query += "  WHERE 1=1";
            } else {
                query += "  JOIN Device_Master ON Device_Master.Site_Id=Site_Master.Site_Id  JOIN Group_Site ON Group_Site.Site_Id=Site_Master.Site_Id  WHERE 1=1 AND Group_Id IN ("
                    + ToIdList(Session["UserGroup"].ToString()) + ")";
            }
            rptMarkers.DataSource = FunctionClassObj.GetData(query);
            rptMarkers.DataBind();
        }

        // The count is read after DataBind, so it reflects the rows just returned by the query.
        if (rptMarkers.Items.Count <= 0) {
            ErrorMessage.Text = "No records found !!";
            ShowError.Visible = true;
        } else {
            ErrorMessage.Text = "";
            ShowError.Visible = false;
        }
    }

    /// <summary>
    /// SelectedValue is passed through unchanged, so the list's values must match the four view
    /// names exactly for a view to load.
    /// </summary>
    protected void GType_SelectedIndexChanged(object sender, System.EventArgs e) {
        GetMapData(GType.SelectedValue);
    }

    /// <summary>
    /// Turns a comma-separated id string into a list of parsed integers and drops any part that
    /// does not parse. For example, " 3, x,12" becomes "3,12".
    /// </summary>
    private static string ToIdList(string value) {
        System.Collections.Generic.List<string> ids = new System.Collections.Generic.List<string>();
        foreach (string part in value.Split(',')) {
            long id;
            if (long.TryParse(part.Trim(), out id)) {
                ids.Add(id.ToString());
            }
        }
        // When nothing parses, "NULL" keeps the SQL valid, and IN (NULL) matches no rows.
        return ids.Count > 0 ? string.Join(",", ids) : "NULL";
    }
}
