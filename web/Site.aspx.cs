/*
 * Maintains site records for a web form with a details tab holding one site and a search tab
 * holding a grid of matching sites. Page_Load sets the table name, sort column and row query. The
 * query is limited to the user's groups unless the session user id is "1". On first load it also
 * reads rights, fills the client list and runs a search. Button clicks pass a command name to
 * MyButtonClick, and the MyRefresh override carries out Add, Save, Delete, Cancel and navigation.
 * State between postbacks lives in labels: the mode, the current position, the row version, the
 * site id and the three rights.
 */
using System;

using System.Data;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using AjaxControlToolkit;

public class SiteMaster : MyDataPage, System.Web.SessionState.IRequiresSessionState
{
    protected ImageButton imgBtnAdd;
    protected ImageButton imgBtnSave;
    protected ImageButton imgBtnDelete;
    protected ImageButton imgBtnCancel;
    protected ImageButton ImageButton1;
    protected DropDownList ddSearch;
    protected TextBox txtSearch;
    protected DropDownList Search_Opr1;
    protected RadioButtonList RadioButtonList1;
    protected DropDownList ddSearch1;
    protected DropDownList Search_Opr2;
    protected RequiredFieldValidator RequiredFieldValidator2;
    protected TextBox txtSearch1;
    protected Button BtnSearch;
    protected Panel Panel2;
    protected CollapsiblePanelExtender CollapsiblePanelExtender1;
    protected UpdatePanel UpdatePanel1;
    protected Label lblUniqueId;
    protected DropDownList Client;
    protected TextBox Site_Name;
    protected RequiredFieldValidator RequiredFieldValidator3;
    protected ValidatorCalloutExtender RequiredFieldValidator3_ValidatorCalloutExtender;
    protected TextBox Site_Address;
    protected RequiredFieldValidator RequiredFieldValidator1;
    protected ValidatorCalloutExtender ValidatorCalloutExtender1;
    protected TextBox Area;
    protected RequiredFieldValidator RequiredFieldValidator4;
    protected ValidatorCalloutExtender ValidatorCalloutExtender2;
    protected TextBox Location;
    protected TextBox Longitude;
    protected TextBox Latitude;
    protected TextBox Description;
    protected DropDownList SiteIsActive;
    protected TabPanel TabPanel1;
    protected ImageButton printButton;
    protected ImageButton printExcel;
    protected ImageButton printWord;
    protected DataGrid dgvSearchGrid;
    protected TabPanel TabPanel2;
    protected TabContainer TabContainer1;
    protected UpdatePanel UpdatePanel2;
    /// <summary>
    /// Holds the current row number in the Site_Name order, as text. Page_Load reads it into
    /// currentPosition on every request, so it must always parse as an integer.
    /// </summary>
    protected Label lblCurrentPosition;
    /// <summary>
    /// Holds the row's time_stamp converted to int, taken from the row_id column. SaveCheck and
    /// Delete parse it to feed the concurrency check.
    /// </summary>
    protected Label lblRowId;
    protected Label lblMode;
    /// <summary>
    /// The three rights labels are filled through ref by IsAuthenticatedUser. Only the exact text
    /// "False" denies an action.
    /// </summary>
    protected Label lblAddRight;
    protected Label lblEditRight;
    protected Label lblDelRight;
    protected UpdateProgress UpdateProgress1;

    protected System.Web.Profile.DefaultProfile Profile
    {
        get
        {
            return (System.Web.Profile.DefaultProfile)Context.Profile;
        }
    }

    protected HttpApplication ApplicationInstance
    {
        get
        { return HttpContext.Current.ApplicationInstance; }
    }

    /// <summary>
    /// Casts the page's master so DisplayError, DisplayMessage and registerpostback can be called.
    /// The cast throws InvalidCastException if the page runs under any other master type.
    /// </summary>
    public new Administrator_MasterPage Master
    {
        get
        {
            return (Administrator_MasterPage)base.Master;

        }
    }

    /// <summary>
    /// Redirect is called with false, which does not end the response. The return is what stops the
    /// rest of the method from running without a session user.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        if (Session["UserId"] == null)
        {
            Response.Redirect("Login.aspx", false);
            return;
        }
        // TableName and TableOrderBy must be set before TableQuery and searchRecords use them, on
        // every request, postbacks included.
        TableName = "Site_Master";
        TableOrderBy = "Site_Name";

        // The row_no column numbers rows by Site_Name, and row_id exposes the row version. For
        // users other than "1", Session["UserGroup"] is inserted as-is into IN (...). Only sites
        // joined through Group_Site to those groups are counted, so positions differ per user.
        if (Session["UserId"].ToString()=="1")
            TableQuery = "SELECT row_number() OVER (ORDER BY " + TableOrderBy + ") row_no,Convert(int, " + TableName + ".time_stamp) as row_id," + TableName + ".* FROM " + TableName+" JOIN Client_Master ON Client_Master.Client_Id=Site_Master.Client_Id";
        else
            TableQuery = "SELECT row_number() OVER (ORDER BY " + TableOrderBy + ") row_no,Convert(int, " + TableName + ".time_stamp) as row_id," + TableName + ".* FROM " + TableName + " JOIN Client_Master ON Client_Master.Client_Id=Site_Master.Client_Id JOIN Group_Site ON Group_Site.Site_Id=Site_Master.Site_Id WHERE Group_Id IN (" + Session["UserGroup"].ToString() + ") ";
       
        //Display data on screen.
        currentPosition = Convert.ToInt32(lblCurrentPosition.Text);
        // Rights, the client list and the first search run only on the initial GET. Postbacks rely
        // on the labels and control state kept from earlier requests.
        if (!IsPostBack)
        {
            // Passes the page file name, that name without its extension and the user id. The
            // results come back through the three rights labels.
            IsAuthenticatedUser(System.IO.Path.GetFileName(HttpContext.Current.Request.Url.AbsolutePath),System.IO.Path.GetFileNameWithoutExtension(HttpContext.Current.Request.Url.AbsolutePath),Convert.ToString(Session["UserId"]), ref lblAddRight, ref lblEditRight, ref lblDelRight);
           
            //Call user defined function to populate combo box
            if (Session["UserId"].ToString() == "1")
                FunctionClassObj.BindDropDown(ref Client, "SELECT Client_Id,Client_Name FROM Client_Master ORDER BY Client_Name");
            else // for other client users
                FunctionClassObj.BindDropDown(ref Client, "SELECT Client_Id,Client_Name FROM Client_Master WHERE Client_Id=" + FunctionClassObj.StringToInt(Session["ClientId"].ToString()) + " ORDER BY Client_Name");
            // Loads the first matching record into the form. With no rows, DisplayData falls into
            // ClearData, which sets Add mode. The next line then blanks the mode so only Add stays
            // enabled.
            searchRecords();
            if (dtMain.Rows.Count <= 0)
                lblMode.Text = "";
        }

        Master.registerpostback(printExcel);
        Master.registerpostback(printWord);

        // Button state is applied last, after the search has possibly changed lblMode.
        ButtonEnableDisable(lblMode.Text);
    }

    /// <summary>
    /// Reads only row 0 of dtMain, so it expects GetData to have left the single row at
    /// currentPosition there. An empty table resets the form through ClearData.
    /// </summary>
    public override void DisplayData()
    {
        if (dtMain.Rows.Count > 0)
        {
            lblUniqueId.Text = dtMain.Rows[0]["Site_Id"].ToString();
            Site_Name.Text = dtMain.Rows[0]["Site_Name"].ToString();
            Site_Address.Text = dtMain.Rows[0]["Site_Address"].ToString();
            Area.Text = dtMain.Rows[0]["Area"].ToString();
            Location.Text = dtMain.Rows[0]["Location"].ToString();
            Longitude.Text = dtMain.Rows[0]["Longitude"].ToString();
            Latitude.Text = dtMain.Rows[0]["Latitude"].ToString();
            Description.Text = dtMain.Rows[0]["Description"].ToString();
            // Both dropdowns are positioned by stored value rather than by index.
            FunctionClassObj.SelectValue(ref Client, dtMain.Rows[0]["Client_Id"].ToString());
            
            FunctionClassObj.SelectValue(ref SiteIsActive, dtMain.Rows[0]["SiteIsActive"].ToString());
           
            // The row version is stored so a later Save or Delete can detect changes made by
            // others since this load.
            lblRowId.Text = dtMain.Rows[0]["row_id"].ToString();
        }
        else
        {
            ClearData();
        }
    }

    /// <summary>
    /// Besides blanking fields, it moves to the details tab and switches to Add mode. Any caller
    /// that reaches it, such as an empty DisplayData or a tab change, ends up ready for a new
    /// entry.
    /// </summary>
    public override void ClearData()
    {
        lblUniqueId.Text = Site_Name.Text = Site_Address.Text = Area.Text = Location.Text = Longitude.Text = Latitude.Text = Description.Text = string.Empty;
        // Both dropdowns fall back to their first item.
        SiteIsActive.SelectedIndex = Client.SelectedIndex = 0;
       
        TabContainer1.ActiveTabIndex = 0;
        lblMode.Text = "Add";
        
        ButtonEnableDisable(lblMode.Text);
    }

    /// <summary>
    /// Each command checks its right before acting. A denied request returns early, so the final
    /// ButtonEnableDisable is skipped and the buttons keep their previous state.
    /// </summary>
    public override void MyRefresh(string command)
    {
        switch (command)
        {
            case "Add":
                if (lblAddRight.Text == "False")
                {
                    Master.DisplayError("Access Denied.");
                    cancel();
                    return;
                }
                lblMode.Text = "Add";
                ClearData();
                Site_Name.Focus();
                break;

            case "Delete":
                if (lblDelRight.Text == "False")
                {
                    Master.DisplayError("Access Denied.");
                    return;
                }
                //Check for vaild Id.
                rowId = Convert.ToInt32(lblRowId.Text);
                // Delete is refused while the search tab (index 1) is active, because the form
                // there may not show the record the user means.
                if (TabContainer1.ActiveTabIndex == 1)
                {
                    Master.DisplayError("Select record for deletion !!");
                    return;
                }
                // A site id that is not positive means no saved record is loaded in the form.
                if (FunctionClassObj.StringToInt(lblUniqueId.Text) <= 0)
                {
                    Master.DisplayError("Select record for deletion !!");
                    return;
                }

                // check  used in User Group or not
                if (FunctionClassObj.ExecuteScalar("SELECT COUNT(*) FROM Group_Site Where Site_Id=" + lblUniqueId.Text) > 0)
                {
                    Master.DisplayError("You can't delete This Site because it is used in User Group !");
                    return;
                }
                if (FunctionClassObj.ExecuteScalar("SELECT COUNT(*) FROM Field_Master Where Site_Id=" + lblUniqueId.Text) > 0)
                {
                    Master.DisplayError("You can't delete This Site because it is used in Field Master!");
                    return;
                }
                if (FunctionClassObj.ExecuteScalar("SELECT COUNT(*) FROM Device_Master Where Site_Id=" + lblUniqueId.Text) > 0)
                {
                    Master.DisplayError("You can't delete This Site because it is used in Device Master!");
                    return;
                }

                //now delete the record
                base.MyRefresh("Delete");
                // Site_Name.Text still holds the deleted site's name here, because the form is
                // only refreshed later by searchRecords.
                Master.DisplayMessage("Record deleted sucessfully!!");
                AddUserLog("Site " + Site_Name.Text + " Deleted.");
                // When nothing remains, the position labels are reset to "0" before searchRecords
                // runs. This keeps the position parse valid.
                if (dtMain.Rows.Count == 0)
                {
                    lblMode.Text = "";
                    lblRowId.Text = "0";
                    lblCurrentPosition.Text = "0";
                    Master.DisplayError("No More Record to Delete");
                }
                searchRecords();
                break;
            // An empty mode means no record is loaded and no Add has started, so there is nothing
            // to save.
            case "Save":
                // For Checking User has Add/Edit Right or not for insertion/updation purpose.
                if (lblMode.Text == "")
                    return;

                // The right checked depends on the mode: Add needs the add right, Edit needs the
                // edit right.
                if ((lblMode.Text == "Add" && lblAddRight.Text == "False") || (lblMode.Text == "Edit" && lblEditRight.Text == "False"))
                {
                    Master.DisplayError("Access Denied.");
                    return;
                }
               
                if (!SaveCheck())
                {
                    return;
                }
                // The INSERT and SELECT SCOPE_IDENTITY() run as one batch, so the new Site_Id
                // comes back in the same call. Text fields are trimmed with apostrophes removed,
                // the same way SaveCheck compares names.
                if (lblMode.Text == "Add")
                {
                    lblUniqueId.Text = FunctionClassObj.ExecuteScalarString("INSERT INTO " + TableName + " (Site_Name,Site_Address,Area,Location,Longitude,Latitude,Description,Client_Id,SiteIsActive) " +
                                    "Values('" + Site_Name.Text.Replace("'", "").Trim() + "','" + Site_Address.Text.Replace("'", "").Trim() + "','" + Area.Text.Replace("'", "").Trim() + "','" + Location.Text.Replace("'", "").Trim() + "','" + 
                                    Longitude.Text.Replace("'", "").Trim() + "','" + Latitude.Text.Replace("'", "").Trim() + "','" + Description.Text.Replace("'", "").Trim() + "'," + 
                                    "'" + Client.SelectedValue + "','" + SiteIsActive.SelectedValue + "');SELECT SCOPE_IDENTITY()");
                    AddUserLog("Site " + Site_Name.Text +" Added.");
                }
                else
                {
                    // Updates the row identified by lblUniqueId. Client and active flag are
                    // written from the dropdowns' selected values.
                    FunctionClassObj.ExecuteCommand("UPDATE " + TableName + " SET Site_Name = '" + Site_Name.Text.Replace("'", "").Trim() + "',Site_Address='" + Site_Address.Text.Replace("'", "").Trim() +
                                    "',Area='" + Area.Text.Replace("'", "").Trim() + "',Location='" + Location.Text.Replace("'", "").Trim() + "',Longitude='" + Longitude.Text.Replace("'", "").Trim() +
                                    "',Latitude='" + Latitude.Text.Replace("'", "").Trim() + "',Description='" + Description.Text.Replace("'", "").Trim() +
                                    "',Client_id='" +  Client.SelectedValue +
                                     "',SiteIsActive='" + SiteIsActive.SelectedValue + "' WHERE Site_Id = '" + lblUniqueId.Text + "'");
                    AddUserLog("Site Name " + Site_Name.Text + " Saved.");
                }

                Master.DisplayMessage("Record saved sucessfully!!");
                // Finds the saved row's place in the row_no order. For example, with sites A and C
                // already present, saving B returns 2. The next Page_Load then reads that position
                // back from the label.
                currentPosition = FunctionClassObj.ExecuteScalar("SELECT row_no FROM (" + TableQuery + ") AS " + TableName +" WHERE site_Id = '" + lblUniqueId.Text.Trim().Replace("'","") + "'");
                lblCurrentPosition.Text = Convert.ToString(currentPosition);
                // The saved row's own row version: the next Save edits this row (after an Add it still held the row shown before).
                lblRowId.Text = FunctionClassObj.GetData("SELECT CONVERT(int, time_stamp) FROM Site_Master WHERE Site_Id = @id", new System.Data.SqlClient.SqlParameter("@id", FunctionClassObj.StringToInt(lblUniqueId.Text))).Rows[0][0].ToString();
                // After a save the record counts as existing, so later saves go through the Edit
                // branch and the timestamp check.
                lblMode.Text = "Edit";
                TabContainer1.ActiveTabIndex = 1;
                break;

            // The mode depends on whether dtMain still has rows. The searchRecords call that
            // follows sets it to Edit again whenever the search finds anything.
            case "Cancel":
                if (dtMain.Rows.Count > 0)
                {
                    lblMode.Text = "Edit";
                }
                else
                {
                    lblMode.Text = "";
                }
                TabContainer1.ActiveTabIndex = 1;
                searchRecords();
                break;

            // Navigation only copies the current position to the label, so the next request's
            // Page_Load reads back the moved position.
            case "First":
            case "Next":
            case "Previous":
            case "Last":
                lblCurrentPosition.Text = Convert.ToString(currentPosition);
                break;
        }

        ButtonEnableDisable(lblMode.Text);
    }

    /// <summary>
    /// In Edit mode the row version check comes first, then the duplicate name check.
    /// Convert.ToInt32 throws if lblRowId holds non-numeric text.
    /// </summary>
    private bool SaveCheck()
    {
        rowId = Convert.ToInt32(lblRowId.Text);
        if (lblMode.Text == "Edit" && !FunctionClassObj.CheckTimeStamp(TableName, rowId))
        {
            Master.DisplayError("Record already Edited/Deleted by some other user.");
            return false;
        }
        else if (FunctionClassObj.CheckExisting(TableName, "Site_Name = '" + Site_Name.Text.Replace("'", "").Trim() + "'",
                lblMode.Text, rowId))
        {
            Master.DisplayError("Site Name already Exists");
            Site_Name.Focus();
            return false;
        }
        return true;
    }

    /// <summary>
    /// Each toolbar handler forwards a command name that must match a case label in MyRefresh. For
    /// example, "Previous" reaches the shared navigation case.
    /// </summary>
    protected void imgBtnAdd_Click(object sender, ImageClickEventArgs e)
    {
        MyButtonClick("Add");
    }

    protected void imgBtnSave_Click(object sender, ImageClickEventArgs e)
    {
        MyButtonClick("Save");
    }

    protected void imgBtnCancel_Click(object sender, ImageClickEventArgs e)
    {
        MyButtonClick("Cancel");
    }

    protected void imgBtnDelete_Click(object sender, ImageClickEventArgs e)
    {
        MyButtonClick("Delete");
    }

    protected void imgBtnFirst_Click(object sender, ImageClickEventArgs e)
    {
        MyButtonClick("First");
    }

    protected void imgBtnPrevious_Click(object sender, ImageClickEventArgs e)
    {
        MyButtonClick("Previous");
    }

    protected void imgBtnNext_Click(object sender, ImageClickEventArgs e)
    {
        MyButtonClick("Next");
    }

    protected void imgBtnLast_Click(object sender, ImageClickEventArgs e)
    {
        MyButtonClick("Last");
    }

    /// <summary>
    /// Add enables Save and Cancel but disables Add and Delete. Edit enables all four. Any other
    /// mode, including empty, leaves only Add enabled. Navigation buttons are not touched here.
    /// </summary>
    public void ButtonEnableDisable(string Mode)
    {
        //Disable/Enable Navigation Button according to current opetations.
        switch (Mode)
        {
            case "Add":
                imgBtnSave.Enabled = imgBtnCancel.Enabled = true;
                imgBtnAdd.Enabled = imgBtnDelete.Enabled = false;
                break;

            case "Edit":
                imgBtnSave.Enabled = imgBtnCancel.Enabled = imgBtnAdd.Enabled = imgBtnDelete.Enabled = true;
                break;

            default:
                imgBtnAdd.Enabled = true;
                imgBtnSave.Enabled = imgBtnCancel.Enabled = imgBtnDelete.Enabled = false;
                break;
        }
    }

  
    protected void BtnSearch_Click(object sender, EventArgs e)
    {
        searchRecords();
    }
    /// <summary>
    /// The validator on the second search value is active only while a second column is chosen.
    /// </summary>
    protected void ddSearch1_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (ddSearch1.SelectedValue != "--Select--")
            RequiredFieldValidator2.Enabled = true;
        else
            RequiredFieldValidator2.Enabled = false;
    }
    /// <summary>
    /// Opening the search tab clears the first search text and reruns the search; the second
    /// condition's controls are left as they are. Opening the details tab starts a new entry
    /// through ClearData.
    /// </summary>
    protected void TabContainer1_ActiveTabChanged(object sender, EventArgs e)
    {
        if (TabContainer1.ActiveTabIndex == 1)
        {
            txtSearch.Text = string.Empty;
            searchRecords();
        }
        else
        {
            ClearData();
        }

    }
    /// <summary>
    /// Cell 1 carries the SrNo value that dgvSearchGrid_ItemCommand reads back as the record
    /// position, so it is hidden rather than removed.
    /// </summary>
    protected void dgvSearchGrid_ItemDataBound(object sender, DataGridItemEventArgs e)
    {
        //Hide the First COlumn [Query Result]
        e.Item.Cells[1].Visible = false;
    }
    /// <summary>
    /// Each ddSearch item other than "--Select--" supplies one column. The value's first character
    /// is a type flag ("n" means numeric), and the rest is the column expression. The text becomes
    /// the bracketed alias. For example, an item with value xSite_Name and text Name adds
    /// "Site_Name [Name]".
    /// </summary>
    public void searchRecords()
    {
        try
        {
            string columnList = string.Empty;

            for (int i = 0; i < ddSearch.Items.Count; i++)
            {
                if (ddSearch.Items[i].Value != "--Select--")
                {
                    if (columnList == string.Empty)
                    {
                        //First Column Name which is not Select
                        columnList = ddSearch.Items[i].Value.Substring(1) + " [" + ddSearch.Items[i].Text + "]";
                    }
                    else
                    {
                        //Other Column Name which is not Select
                        columnList = columnList + ", " + ddSearch.Items[i].Value.Substring(1) + " [" + ddSearch.Items[i].Text + "]";
                    }

                }
            }

            // The row_number is computed in the inner query before any WHERE filter. Matches
            // therefore keep their numbers from the full list, which line up with TableQuery's
            // row_no, and SrNo can serve as currentPosition.
            string strSQLCommand = "";
            if (Session["UserId"].ToString() == "1")
                //Query 
                strSQLCommand = @"SELECT * FROM (SELECT row_number() OVER (ORDER BY " + TableOrderBy + ") SrNo, " + columnList + " FROM " + TableName + " JOIN Client_Master ON Client_Master.Client_Id=Site_Master.Client_Id) " + TableName;
            else // for other users
                strSQLCommand = @"SELECT * FROM (SELECT row_number() OVER (ORDER BY " + TableOrderBy + ") SrNo, " + columnList + " FROM " + TableName + " JOIN Client_Master ON Client_Master.Client_Id=Site_Master.Client_Id JOIN Group_Site ON Group_Site.Site_Id=Site_Master.Site_Id WHERE Group_Id IN (" + Session["UserGroup"].ToString() + ")) " + TableName;
            //Condition
            if (txtSearch.Text != string.Empty && ddSearch.SelectedValue != "--Select--")
            {

                // Conditions are added only when both a first column and a first value are given.
                // The second condition is only considered inside this block.
                strSQLCommand = strSQLCommand + " WHERE [" + ddSearch.SelectedItem.Text + "]";
                // A non-numeric value against an "n" column redisplays the current record and
                // returns, leaving the grid as it was.
                if (ddSearch.SelectedValue.Substring(0, 1) == "n" && !FunctionClassObj.IsDecimal(txtSearch.Text.Trim()))
                {
                    Master.DisplayError("Search Value should be Numeric");
                    currentPosition = Convert.ToInt32(lblCurrentPosition.Text);
                    GetData();
                    DisplayData();
                    txtSearch.Focus();
                    return;

                }
                else
                {
                    // "Start With" becomes Like 'x%', "End With" becomes Like '%x', and "Like"
                    // becomes Like '%x%'. Any other dropdown value is used directly as the SQL
                    // operator; for example "=" gives [Name]= 'x'.
                    if (Search_Opr1.SelectedValue == "Start With")
                        strSQLCommand = strSQLCommand + " Like '" + txtSearch.Text.Trim().Replace("'", "") + "%' ";
                    else if (Search_Opr1.SelectedValue == "End With")
                        strSQLCommand = strSQLCommand + " Like '%" + txtSearch.Text.Trim().Replace("'", "") + "' ";
                    else if (Search_Opr1.SelectedValue == "Like")
                        strSQLCommand = strSQLCommand + " Like '%" + txtSearch.Text.Trim().Replace("'", "") + "%' ";
                    else
                        strSQLCommand = strSQLCommand + Search_Opr1.SelectedValue + " '" + txtSearch.Text.Trim().Replace("'", "") + "' ";
                }
                // The radio list's selected value is placed between the two conditions as the
                // joining keyword.
                if (ddSearch1.SelectedValue != "--Select--")
                {

                    strSQLCommand = strSQLCommand + " " + RadioButtonList1.SelectedValue + " [" + ddSearch1.SelectedItem.Text + "]";
                    if (ddSearch1.SelectedValue.Substring(0, 1) == "n" && !FunctionClassObj.IsDecimal(txtSearch1.Text.Trim()))
                    {
                        Master.DisplayError("Search Value should be Numeric");
                        currentPosition = Convert.ToInt32(lblCurrentPosition.Text);
                        GetData();
                        DisplayData();
                        txtSearch1.Focus();
                        return;

                    }
                    else
                    {
                        if (Search_Opr2.SelectedValue == "Start With")
                            strSQLCommand = strSQLCommand + " Like '" + txtSearch1.Text.Trim().Replace("'", "") + "%' ";
                        else if (Search_Opr2.SelectedValue == "End With")
                            strSQLCommand = strSQLCommand + " Like '%" + txtSearch1.Text.Trim().Replace("'", "") + "' ";
                        else if (Search_Opr2.SelectedValue == "Like")
                            strSQLCommand = strSQLCommand + " Like '%" + txtSearch1.Text.Trim().Replace("'", "") + "%' ";
                        else
                            strSQLCommand = strSQLCommand + Search_Opr2.SelectedValue + " '" + txtSearch1.Text.Trim().Replace("'", "") + "' ";

                    }
                }
            }

            // With no matches the grid is bound empty and the position label is left unchanged.
            // Otherwise the position moves to the first match's SrNo and the mode becomes Edit.
            dtTemp = FunctionClassObj.GetData(strSQLCommand);
            if (dtTemp.Rows.Count == 0)
            {
                Master.DisplayError("No Record Found.");
                dgvSearchGrid.DataSource = dtTemp;
                dgvSearchGrid.DataBind();
            }
            else
            {
                lblCurrentPosition.Text = dtTemp.Rows[0]["SrNo"].ToString();
                lblMode.Text = "Edit";
                dgvSearchGrid.DataSource = dtTemp;
                dgvSearchGrid.DataBind();
            }
            // Loads and displays the record at the resulting position, then shows the search tab.
            currentPosition = Convert.ToInt32(lblCurrentPosition.Text);
            GetData();
            DisplayData();
            TabContainer1.ActiveTabIndex = 1;
        }
        catch (Exception exc)
        {
            // Any exception during the search is reported only as its message through the master
            // page.
            Master.DisplayError(exc.Message);
        }


    }
    /// <summary>
    /// The "Edit" command takes the row's SrNo from hidden cell 1 as the new position, loads that
    /// record and opens the details tab in Edit mode. Any other command clears the form.
    /// </summary>
    protected void dgvSearchGrid_ItemCommand(object source, DataGridCommandEventArgs e)
    {


        if (e.CommandName == "Edit")
        {
            lblCurrentPosition.Text = e.Item.Cells[1].Text;
            currentPosition = Convert.ToInt32(lblCurrentPosition.Text);
            GetData();
            DisplayData();
            lblMode.Text = "Edit";
            ButtonEnableDisable(lblMode.Text);
            TabContainer1.ActiveTabIndex = 0;



        }
        else
        {
            ClearData();
        }

    }
    /// <summary>
    /// Column 0 is hidden so it is left out of the rendered grid. The grid's HTML is stored in
    /// Session["PrintMe"] for the client-side PrintOpen() call to use.
    /// </summary>
    protected void printButton_Click(object sender, ImageClickEventArgs e)
    {
        dgvSearchGrid.Columns[0].Visible = false;
        StringWriter stringWrite = new StringWriter();
        HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);

        dgvSearchGrid.RenderControl(htmlWrite);

        Session["PrintMe"] = stringWrite.ToString();
        ScriptManager.RegisterClientScriptBlock(this, GetType(), "", "PrintOpen()", true);

    }
    /// <summary>
    /// Like printing, both exports hide column 0 before passing the grid to ExportData with a file
    /// name and format.
    /// </summary>
    protected void printExcel_Click(object sender, ImageClickEventArgs e)
    {
        dgvSearchGrid.Columns[0].Visible = false;
        ExportData(dgvSearchGrid, "DIDGroupName.xls", "Excel");

    }
    protected void printWord_Click(object sender, ImageClickEventArgs e)
    {
        dgvSearchGrid.Columns[0].Visible = false;
        ExportData(dgvSearchGrid, "DIDGroupName.doc", "Word");
    }
}
