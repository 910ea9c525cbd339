/*
 * Maintains field records in the Field_Master table through a two-tab web form: tab 0 edits one
 * record and tab 1 lists search results in a grid. Page_Load sets the table name and sort order
 * that the inherited data-page logic uses. It then restores the current row position from a label,
 * and on first load also reads the user's rights into three labels and fills the lookup dropdowns.
 * Button clicks pass a command string to the inherited MyButtonClick, and the MyRefresh override
 * handles Add, Delete, Save, Cancel and navigation. Labels carry the mode, position, row version
 * and record id between postbacks, and ButtonEnableDisable turns the mode into the enabled
 * buttons. searchRecords builds a filtered, numbered query whose SrNo values feed back into
 * currentPosition.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.Configuration;
using System.IO;
using System.Web.UI.DataVisualization.Charting;
using System.Drawing;
using System.Web.Profile;
using System.Drawing.Drawing2D;

/// <summary>
/// Implementing IRequiresSessionState makes Session available, which this page reads for UserId and
/// writes for PrintMe.
/// </summary>
public class FieldMaster : MyDataPage, System.Web.SessionState.IRequiresSessionState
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
    protected AjaxControlToolkit.CollapsiblePanelExtender CollapsiblePanelExtender1;
    protected UpdatePanel UpdatePanel1;
    protected Label lblUniqueId;
    protected TextBox Field_Name;
    protected RequiredFieldValidator RequiredFieldValidator3;
    protected AjaxControlToolkit.ValidatorCalloutExtender RequiredFieldValidator3_ValidatorCalloutExtender;
    protected DropDownList Client_Id;
    protected DropDownList Site_Id;
    protected TextBox Planting_Date;
    protected AjaxControlToolkit.CalendarExtender CalendarExtender1;
    protected TextBox REfill_Point;
    protected DropDownList Crop_Id;
    protected DropDownList Soil_Type_Id;
    protected DropDownList Irrigation_Type_Id;
    protected TextBox Irrigation_Flow;
    protected AjaxControlToolkit.NumericUpDownExtender NumericUpDownExtender5;
    protected DropDownList Field_Status;
    protected AjaxControlToolkit.TabPanel TabPanel1;
    protected ImageButton printButton;
    protected ImageButton printExcel;
    protected ImageButton printWord;
    protected DataGrid dgvSearchGrid;
    protected AjaxControlToolkit.TabPanel TabPanel2;
    protected AjaxControlToolkit.TabContainer TabContainer1;
    protected UpdatePanel UpdatePanel2;
    protected Label lblCurrentPosition;
    protected Label lblRowId;
    protected Label lblMode;
    protected Label lblAddRight;
    protected Label lblEditRight;
    protected Label lblDelRight;
    protected UpdateProgress UpdateProgress1;

    /// <summary>
    /// Typed access to the request's profile object through a cast of Context.Profile.
    /// </summary>
    protected DefaultProfile Profile { get { return (DefaultProfile)Context.Profile; } }

    protected HttpApplication ApplicationInstance { get { return Context.ApplicationInstance; } }

    /// <summary>
    /// Hides Page.Master with the typed master page so that DisplayError, DisplayMessage and
    /// registerpostback can be called directly.
    /// </summary>
    public new Administrator_MasterPage Master
    {
        get { return (Administrator_MasterPage)this.Page.Master; }
    }
    protected void Page_Load(object sender, EventArgs e)
    {
        // TableName and TableOrderBy are set on every request, before any query below is built
        // from them.
        TableName = "Field_Master";
        this.TableOrderBy = "Field_Name";
        // Convert.ToInt32 throws if the label does not hold an integer, so every path that writes
        // lblCurrentPosition must leave a number in it.
        currentPosition = Convert.ToInt32(lblCurrentPosition.Text);
        if (IsPostBack == false)
        {
            // Fills lblAddRight, lblEditRight and lblDelRight by reference; MyRefresh later
            // compares their text with "False" to refuse an action.
            IsAuthenticatedUser(Path.GetFileName(System.Web.HttpContext.Current.Request.Url.AbsolutePath), Path.GetFileNameWithoutExtension(System.Web.HttpContext.Current.Request.Url.AbsolutePath), Convert.ToString(Session["UserId"]), ref lblAddRight, ref lblEditRight, ref lblDelRight);
            // Only active clients are offered, sorted by name.
            FunctionClassObj.BindDropDown(ref this.Client_Id, "SELECT CLIENT_ID,CLIENT_NAME FROM Client_Master Where ClientISActive=1 ORDER BY CLIENT_NAME");
            FunctionClassObj.BindDropDown(ref this.Crop_Id, "SELECT Crop_Id,Crop_NAME FROM Crop_Master ORDER BY Crop_NAME");
            FunctionClassObj.BindDropDown(ref this.Soil_Type_Id, "SELECT Soil_Type_Id,Soil_Type FROM Soil_Type_Master ORDER BY Soil_Type");
            FunctionClassObj.BindDropDown(ref this.Irrigation_Type_Id, "SELECT Irrigation_Type_Id,Irrigation_Type FROM Irrigation_Type_Master ORDER BY Irrigation_Type");

           
            // HttpRequest query-string lookups ignore case, so "Fid" here and "FID" below read the
            // same value; when it is absent or empty, the search list is shown instead.
            if (Request.QueryString["Fid"] != null && Request.QueryString["Fid"] != "")
            {
                // Numbers every row in TableOrderBy order, the same order the search grid uses,
                // and picks the row's number; e.g. the third field by name gives position 3.
                lblCurrentPosition.Text = FunctionClassObj.ExecuteScalarString("SELECT SrNo FROM (SELECT row_number() OVER (ORDER BY " + TableOrderBy + ") SrNo,* FROM " + TableName + ") " + TableName + " WHERE Field_ID=" + FunctionClassObj.StringToInt(Request.QueryString["FID"]));
                currentPosition = Convert.ToInt32(lblCurrentPosition.Text);
                GetData();
                DisplayData();
                lblMode.Text = "Edit";
                TabContainer1.ActiveTabIndex = 0;
            }
            else
                searchRecords();
            // With no loaded row, an empty mode makes ButtonEnableDisable leave only Add enabled.
            if (dtMain.Rows.Count <= 0)
            {
                lblMode.Text = "";
            }
        }
        // The export buttons are registered with the master page on every request, not only the
        // first.
        Master.registerpostback(printExcel);
        Master.registerpostback(printWord);
        // Runs last so the buttons match whatever mode the steps above left.
        ButtonEnableDisable(lblMode.Text);
    }

    /// <summary>
    /// Copies the first row of dtMain into the form controls, or resets the form through ClearData
    /// when there is no row.
    /// </summary>
    public override void DisplayData()
    {
        if (dtMain.Rows.Count > 0)
        {
            lblUniqueId.Text = dtMain.Rows[0]["Field_Id"].ToString();
            this.Field_Name.Text = dtMain.Rows[0]["Field_Name"].ToString();
            this.Planting_Date.Text = FunctionClassObj.DateToMDYDate(dtMain.Rows[0]["Planting_Date"].ToString());
            this.REfill_Point.Text = dtMain.Rows[0]["REfill_Point"].ToString();
            // "True" in any case selects index 0; any other text, including an empty value from a
            // database null, selects index 1.
            this.Field_Status.SelectedIndex = dtMain.Rows[0]["Field_Status"].ToString().ToUpper() == "TRUE" ? 0 : 1;
            FunctionClassObj.SelectValue(ref Client_Id, dtMain.Rows[0]["Client_Id"].ToString());
            // The site list depends on the selected client, so it is rebound after the client is
            // selected and before the stored site is picked; e.g. client 5 offers only client 5's
            // sites.
            FunctionClassObj.BindDropDown(ref Site_Id, "SELECT Site_Id,Site_Name FROM Site_Master WHERE Client_Id=" + FunctionClassObj.StringToInt(Client_Id.SelectedValue) + " ORDER BY Site_Name");
            FunctionClassObj.SelectValue(ref Site_Id, dtMain.Rows[0]["Site_Id"].ToString());
            FunctionClassObj.SelectValue(ref Crop_Id, dtMain.Rows[0]["Crop_Id"].ToString());
            FunctionClassObj.SelectValue(ref Soil_Type_Id, dtMain.Rows[0]["Soil_Type_Id"].ToString());
            FunctionClassObj.SelectValue(ref Irrigation_Type_Id, dtMain.Rows[0]["Irrigation_Type_Id"].ToString());
            this.Irrigation_Flow.Text = dtMain.Rows[0]["Irrigation_Flow"].ToString();
            // The stored row version is what SaveCheck later hands to CheckTimeStamp.
            lblRowId.Text = dtMain.Rows[0]["row_id"].ToString();

        }
        else
            ClearData();
    }
    /// <summary>
    /// Resets the form for a new record, switches to the entry tab and puts the page in Add mode.
    /// </summary>
    public override void ClearData()
    {
        this.lblUniqueId.Text = this.Field_Name.Text = this.Planting_Date.Text = this.REfill_Point.Text  = string.Empty;
        // A new record starts with an irrigation flow of 0.01 rather than empty.
        this.Irrigation_Flow.Text = "0.01";
        this.Client_Id.SelectedIndex = this.Site_Id.SelectedIndex = this.Crop_Id.SelectedIndex = this.Soil_Type_Id.SelectedIndex = this.Irrigation_Type_Id.SelectedIndex = 0;
        // Index 1 is the same status DisplayData shows for any value other than true.
        this.Field_Status.SelectedIndex = 1;
        TabContainer1.ActiveTabIndex = 0;
        lblMode.Text = "Add";
        ButtonEnableDisable(lblMode.Text);
    }

    /// <summary>
    /// The early returns below skip the ButtonEnableDisable call at the end, so the buttons keep
    /// their previous state on a refusal.
    /// </summary>
    public override void MyRefresh(string command)
    {
        switch (command)
        {
            case "Add":
                // A refused Add calls cancel() and then returns, so the form is never cleared.
                if (lblAddRight.Text == "False")
                {
                    Master.DisplayError("Access Denied.");
                    cancel();
                    return;
                }
                lblMode.Text = "Add";
                ClearData();
                this.Field_Name.Focus();
                break;
            case "Delete":
                if (lblDelRight.Text == "False")
                {
                    Master.DisplayError("Access Denied.");
                    return;
                }
                // rowId is taken before the checks, so lblRowId must hold an integer even when the
                // delete is refused.
                rowId = Convert.ToInt32(lblRowId.Text);
                // On the search tab the form does not show a record, so there is nothing to
                // delete.
                if (TabContainer1.ActiveTabIndex == 1)
                {
                    Master.DisplayError("Select record for deletion !!");
                    return;
                }
                else
                {
                    // A form without a positive Field_Id, such as one just cleared for Add, is
                    // refused.
                    if (FunctionClassObj.StringToInt(lblUniqueId.Text) <= 0)
                    {
                        Master.DisplayError("Select record for deletion !!");
                        return;
                    }
                    // The base handler receives Delete with rowId already set; the message and the
                    // log entry follow it, and the log uses the name still shown on the form.
                    base.MyRefresh(command);
                    Master.DisplayMessage("Record deleted sucessfully!!");
                    AddUserLog("Field Name " + this.Field_Name.Text + " Deleted.");
                    // If no rows remain, the labels are reset to an empty mode and position 0
                    // before the list is refreshed.
                    if (dtMain.Rows.Count == 0)
                    {
                        lblMode.Text = "";
                        lblRowId.Text = "0";
                        lblCurrentPosition.Text = "0";
                        Master.DisplayError("No More Record to Delete");
                    }
                    searchRecords();
                }
                break;
            case "Save":
                // An empty mode means no record is loaded and the form is not in Add mode, so
                // there is nothing to save.
                if (lblMode.Text == "")
                    return;
                // The right checked depends on the mode: Add needs the add right and Edit needs
                // the edit right.
                if ((lblMode.Text == "Add" && lblAddRight.Text == "False") || (lblMode.Text == "Edit" && lblEditRight.Text == "False"))
                {
                    Master.DisplayError("Access Denied.");
                    return;
                }
                if (SaveCheck() == false)
                    return;
                if (lblMode.Text == "Add")
                {
                    // SCOPE_IDENTITY returns the new Field_Id into lblUniqueId, so the position
                    // lookup and row-version read below find the new row. A status value of "1" or
                    // "0" is written as is and any other value is written as NULL.
                    lblUniqueId.Text = FunctionClassObj.ExecuteScalarString("INSERT INTO " + TableName + " (Field_Name,Planting_Date,REfill_Point,Client_Id,Site_Id,Crop_Id,Soil_Type_Id,Irrigation_Type_Id,Irrigation_Flow,Field_Status)Values('" + this.Field_Name.Text.Replace("'", "").Trim() + "'," + FunctionClassObj.DateToMDYWithNull(this.Planting_Date.Text.Replace("'", "").Trim()) + ",'" + FunctionClassObj.StringToDecimal(this.REfill_Point.Text.Trim()) + "','" + Client_Id.SelectedValue + "','" + Site_Id.SelectedValue + "','" + Crop_Id.SelectedValue + "','" + Soil_Type_Id.SelectedValue + "','" + Irrigation_Type_Id.SelectedValue + "','" + FunctionClassObj.StringToDecimal(this.Irrigation_Flow.Text) + "'," + (this.Field_Status.SelectedValue == "1" ? "1" : (this.Field_Status.SelectedValue == "0" ? "0" : "NULL")) + ");SELECT SCOPE_IDENTITY()");
                    AddUserLog("Field Name " + this.Field_Name.Text + " Added.");

                }
                else
                {
                    // Writes the same columns as the insert, keyed by the Field_Id held in
                    // lblUniqueId.
                    FunctionClassObj.ExecuteCommand("UPDATE " + TableName +
                        " SET Field_Name = '" + this.Field_Name.Text.Replace("'", "").Trim() + "',Planting_Date=" + FunctionClassObj.DateToMDYWithNull(this.Planting_Date.Text.Replace("'", "").Trim()) + ",REfill_Point='" + FunctionClassObj.StringToDecimal(REfill_Point.Text.Trim()) + "',Client_Id='" + Client_Id.SelectedValue + "',Site_Id='" + Site_Id.SelectedValue + "',Crop_Id='" + Crop_Id.SelectedValue + "',Soil_Type_Id='" + Soil_Type_Id.SelectedValue + "',Irrigation_Type_Id='" + Irrigation_Type_Id.SelectedValue + "',Irrigation_Flow='" + FunctionClassObj.StringToDecimal(Irrigation_Flow.Text) + "',Field_Status=" + (this.Field_Status.SelectedValue == "1" ? "1" : (this.Field_Status.SelectedValue == "0" ? "0" : "NULL")) + " WHERE  Field_Id = '" + lblUniqueId.Text + "'");
                    AddUserLog("Field Name " + this.Field_Name.Text + " Saved.");
                }
                Master.DisplayMessage("Record saved sucessfully!!");
                // searchRecords sets the position to the first search result, so the next line
                // overwrites it with the saved row's own rank in Field_Name order.
                searchRecords();
                currentPosition = FunctionClassObj.ExecuteScalar("SELECT row_no FROM (SELECT *,row_number() Over (Order By " + TableOrderBy + ") AS row_no FROM " + TableName + ") AS " + TableName + " WHERE  Field_Id = '" + lblUniqueId.Text.Trim().Replace("'", "") + "'");
                lblCurrentPosition.Text = Convert.ToString(currentPosition);
                // The saved row's own row version: the next Save edits this row (after an Add it still held the row shown before).
                lblRowId.Text = FunctionClassObj.GetData("SELECT CONVERT(int, time_stamp) FROM Field_Master WHERE Field_Id = @id", new SqlParameter("@id", FunctionClassObj.StringToInt(lblUniqueId.Text))).Rows[0][0].ToString();
                // After a save the record counts as loaded, so the next Save updates it instead of
                // inserting again.
                lblMode.Text = "Edit";
                break;
            // Cancel keeps Edit mode only if a row is loaded, then refreshes the list and shows
            // the search tab.
            case "Cancel":
                if (dtMain.Rows.Count > 0)
                {
                    lblMode.Text = "Edit";
                    
                }
                else
                {
                    lblMode.Text = "";
                    
                }
                searchRecords();
                TabContainer1.ActiveTabIndex = 1;
                break;
            // currentPosition as it stands here is stored in the label, and Page_Load reads it
            // back on the next request.
            case "First":
            case "Next":
            case "Previous":
            case "Last":
                lblCurrentPosition.Text = Convert.ToString(currentPosition);
                break;
        }
        // Reached by every command that did not return early.
        ButtonEnableDisable(lblMode.Text);
    }

    /// <summary>
    /// Returns false, with an error shown, when a Save must not go ahead. In Edit mode the row
    /// version in lblRowId must still match; in any mode the field name must not already exist.
    /// </summary>
    private bool SaveCheck()
    {
        rowId = Convert.ToInt32(lblRowId.Text);
        if (lblMode.Text == "Edit")
        {
            // Only Edit checks the row version; an Add has no stored row to compare against.
            if (!FunctionClassObj.CheckTimeStamp(TableName, rowId))
            {
                Master.DisplayError("Record already Edited/Deleted by some other user.");
                return false;
            }
        }
      
        // The name is trimmed and stripped of quotes the same way the insert and update do, so the
        // check compares against the value that would be stored.
        if (FunctionClassObj.CheckExisting(TableName, " Field_Name= '" + this.Field_Name.Text.Replace("'", "").Trim() + "'", lblMode.Text, rowId))
        {
            Master.DisplayError(" Field Name already Exists");
            this.Field_Name.Focus();
            return false;
        }
        
        return true;
    }

    /// <summary>
    /// Each of these handlers only passes its command string to MyButtonClick; the work happens in
    /// MyRefresh.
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
    /// Add enables only Save and Cancel, Edit enables all four buttons, and any other mode,
    /// including empty, enables only Add.
    /// </summary>
    public void ButtonEnableDisable(string Mode)
    {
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
    protected void ddSearch1_SelectedIndexChanged(object sender, EventArgs e)
    {
        // The second condition's validator is active only when a second search field is chosen.
        if (ddSearch1.SelectedValue != "--Select--")
            RequiredFieldValidator2.Enabled = true;
        else
            RequiredFieldValidator2.Enabled = false;
    }
    public void searchRecords()
    {
        try
        {
            string strfields = string.Empty;
            for (int i = 0; i < ddSearch.Items.Count; i++)
            {
                if (ddSearch.Items[i].Value != "--Select--")
                {
                    if (strfields == string.Empty)
                        strfields = ddSearch.Items[i].Value.Substring(1) + " [" + ddSearch.Items[i].Text + "]";
                    else
                        strfields = strfields + ", " + ddSearch.Items[i].Value.Substring(1) + " [" + ddSearch.Items[i].Text + "]";
                }
            }
            // Rows are numbered over the whole joined table before any WHERE is applied, so SrNo
            // stays the row's position in Field_Name order even in a filtered list. For example, a
            // filter matching the 4th and 9th fields yields SrNo 4 and 9. The left joins keep
            // fields that lack a lookup row.
            string sql = "SELECT * FROM (SELECT row_number() OVER (ORDER BY " + TableOrderBy + ") SrNo, Client_Name [Client Name],Site_Name [Site Name],Field_Name [Field Name],Refill_Point [Refill Point],Crop_Name Crop,CONVERT(VARCHAR,Planting_Date,103) [Planting Date],Irrigation_Type [Irrigation Type],Soil_Type [Soil Type ] FROM " + TableName + " LEFT JOIN Site_Master ON Site_Master.Site_Id=Field_Master.Site_Id LEFT JOIN Client_Master ON Client_Master.Client_Id=Field_Master.Client_Id LEFT JOIN Crop_Master ON Crop_Master.Crop_Id=Field_Master.Crop_Id LEFT JOIN Irrigation_Type_Master ON Irrigation_Type_Master.Irrigation_Type_Id=Field_Master.Irrigation_Type_Id LEFT JOIN Soil_Type_Master ON Soil_Type_Master.Soil_Type_Id=Field_Master.Soil_Type_Id) " + TableName;

            // The filter applies only when a field is chosen and a value is typed. The filter
            // column is the item's display text, which must match one of the bracketed aliases
            // above.
            if (this.txtSearch.Text != string.Empty && ddSearch.SelectedValue != "--Select--")
            {
                sql = sql + " WHERE [" + ddSearch.SelectedItem.Text + "]";
                // A value starting with "n" marks a numeric search field.
                if (ddSearch.SelectedValue.Substring(0, 1) == "n")
                {
                    // A non-numeric value for a numeric field reloads the current record and
                    // returns without running a query or changing the tab.
                    if (!FunctionClassObj.IsDecimal(txtSearch.Text.Trim()))
                    {
                        Master.DisplayError("Search Value should be Numeric");
                        currentPosition = Convert.ToInt32(lblCurrentPosition.Text);
                        GetData();
                        DisplayData();
                        txtSearch.Focus();
                        return;
                    }

                }
                // "Start With" with Ba gives Like 'Ba%', "End With" gives '%Ba', and "Like" gives
                // '%Ba%'. Any other operator value is placed before the quoted text as it stands,
                // e.g. = 'Ba'.
                if (Search_Opr1.SelectedValue == "Start With")
                    sql = sql + " Like '" + txtSearch.Text.Trim().Replace("'", "") + "%' ";
                else if (Search_Opr1.SelectedValue == "End With")
                    sql = sql + " Like '%" + txtSearch.Text.Trim().Replace("'", "") + "' ";
                else if (Search_Opr1.SelectedValue == "Like")
                    sql = sql + " Like '%" + txtSearch.Text.Trim().Replace("'", "") + "%' ";
                else
                    sql = sql + Search_Opr1.SelectedValue + " '" + txtSearch.Text.Trim().Replace("'", "") + "' ";

                if (ddSearch1.SelectedValue != "--Select--")
                {
                    // The radio list's value is placed between the two conditions. The second
                    // condition is nested inside the first, so it applies only when the first one
                    // does.
                    sql = sql + RadioButtonList1.SelectedValue + " [" + ddSearch1.SelectedItem.Text + "]";

                    if (ddSearch1.SelectedValue.Substring(0, 1) == "n")
                    {
                        if (!FunctionClassObj.IsDecimal(txtSearch1.Text.Trim()))
                        {
                            Master.DisplayError("Search Value should be Numeric");
                            currentPosition = Convert.ToInt32(lblCurrentPosition.Text);
                            GetData();
                            DisplayData();
                            txtSearch1.Focus();
                            return;
                        }

                    }
                    if (Search_Opr2.SelectedValue == "Start With")
                        sql = sql + " Like '" + txtSearch1.Text.Trim().Replace("'", "") + "%' ";
                    else if (Search_Opr2.SelectedValue == "End With")
                        sql = sql + " Like '%" + txtSearch1.Text.Trim().Replace("'", "") + "' ";
                    else if (Search_Opr2.SelectedValue == "Like")
                        sql = sql + " Like '%" + txtSearch1.Text.Trim().Replace("'", "") + "%' ";
                    else
                        sql = sql + Search_Opr2.SelectedValue + " '" + txtSearch1.Text.Trim().Replace("'", "") + "' ";
                }
            }

            dtTemp = FunctionClassObj.GetData(sql);

            // With no match the grid is bound empty and lblCurrentPosition is left unchanged, so
            // the previous position is kept.
            if (dtTemp.Rows.Count == 0)
            {
                Master.DisplayError("No Record Found.");
                dgvSearchGrid.DataSource = dtTemp;
                dgvSearchGrid.DataBind();
            }
            else
            {
                // With matches, the first row's SrNo becomes the current position and the page
                // switches to Edit mode.
                lblCurrentPosition.Text = dtTemp.Rows[0]["SrNo"].ToString();
                lblMode.Text = "Edit";
                dgvSearchGrid.DataSource = dtTemp;
                dgvSearchGrid.DataBind();
            }
            currentPosition = Convert.ToInt32(lblCurrentPosition.Text);
            TabContainer1.ActiveTabIndex = 1;
        }
        catch (Exception ex)
        {
            // Any exception in building or running the search is shown as an error message and
            // goes no further.
            Master.DisplayError(ex.Message);
        }

    }
    protected void TabContainer1_ActiveTabChanged(object sender, EventArgs e)
    {
        // Clearing the first search value also drops the second condition, so the search tab
        // always lists every field. Switching to the entry tab instead clears the form into Add
        // mode.
        if (TabContainer1.ActiveTabIndex == 1)
        {
            txtSearch.Text = string.Empty;
            searchRecords();
        }
        else
            this.ClearData();


    }

    protected void dgvSearchGrid_ItemCommand(object source, DataGridCommandEventArgs e)
    {
        if (e.CommandName == "Edit")
        {
            // Cells[1] holds the SrNo column, which is hidden on binding; it gives the row's
            // position in the full ordered table.
            lblCurrentPosition.Text = e.Item.Cells[1].Text;
            currentPosition = Convert.ToInt32(lblCurrentPosition.Text);
            GetData();
            DisplayData();
            TabContainer1.ActiveTabIndex = 0;
            lblMode.Text = "Edit";
            ButtonEnableDisable(lblMode.Text);

        }

    }
    protected void dgvSearchGrid_ItemDataBound(object sender, DataGridItemEventArgs e)
    {
        // Hides the SrNo cell in every grid item, the header included.
        e.Item.Cells[1].Visible = false;
    }
    protected void printButton_Click(object sender, ImageClickEventArgs e)
    {
        // Column 0 is hidden before rendering so it is left out of the printed HTML.
        dgvSearchGrid.Columns[0].Visible = false;
        StringWriter stringWrite = new StringWriter();
        HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
        dgvSearchGrid.RenderControl(htmlWrite);
        // The rendered grid HTML is passed through Session["PrintMe"], and the client-side
        // PrintOpen function is then run.
        Session["PrintMe"] = stringWrite.ToString();
        ScriptManager.RegisterClientScriptBlock(this, this.GetType(), "", "PrintOpen()", true);
    }
    protected void printExcel_Click(object sender, ImageClickEventArgs e)
    {
        // Column 0 is hidden first so it is left out of the exported file.
        dgvSearchGrid.Columns[0].Visible = false;
        ExportData(dgvSearchGrid, "DIDGroupName.xls", "Excel");
    }
    protected void printWord_Click(object sender, ImageClickEventArgs e)
    {
        // Same as the Excel export, but in Word format.
        dgvSearchGrid.Columns[0].Visible = false;
        ExportData(dgvSearchGrid, "DIDGroupName.doc", "Word");
    }
   
    protected void Client_Id_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Rebinds the site list to the newly selected client's sites, so a site chosen for another
        // client cannot remain selected.
        FunctionClassObj.BindDropDown(ref Site_Id, "SELECT Site_Id,Site_Name FROM Site_Master WHERE Client_Id=" + FunctionClassObj.StringToInt(Client_Id.SelectedValue) + " ORDER BY Site_Name");
    }
}
