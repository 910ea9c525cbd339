/*
 * Maintains the rows of the Crop_Master table on a page with two tabs: tab 0 edits one crop
 * record, and tab 1 lists and filters records in a grid that can be printed or exported. The
 * button handlers pass command names to the base page's MyButtonClick, and MyRefresh acts on those
 * same names. MyRefresh checks the add, edit and delete rights held in labels, runs the SQL, and
 * then reloads the list through searchRecords. State is carried between requests in labels: the
 * current row number, the record's row_id and Crop_Id, and the mode, which is "Add", "Edit" or
 * empty. Page_Load sets TableName and TableOrderBy and restores currentPosition before any control
 * event runs, because the shared queries read them.
 */
using System;
using System.Data;
using System.IO;
using System.Data.OleDb;
using System.Web;
using System.Web.Profile;
using System.Web.Security;
using System.Web.UI;
using System.Web.SessionState;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

/// <summary>
/// Derives from MyDataPage, which supplies the members used here but not declared in this class:
/// dtMain, dtTemp, currentPosition, rowId, TableName, TableOrderBy and FunctionClassObj.
/// IRequiresSessionState gives write access to Session, which printButton_Click uses.
/// </summary>
public class CropMaster : MyDataPage, IRequiresSessionState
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
    protected TextBox Crop_Name;
    protected RequiredFieldValidator RequiredFieldValidator3;
    protected AjaxControlToolkit.ValidatorCalloutExtender RequiredFieldValidator3_ValidatorCalloutExtender;
    protected TextBox Initial_Groth_Phase;
    protected AjaxControlToolkit.NumericUpDownExtender NumericUpDownExtender1;
    protected TextBox Middle_Groth_Phase;
    protected AjaxControlToolkit.NumericUpDownExtender NumericUpDownExtender3;
    protected TextBox Mature_Groth_Phase;
    protected AjaxControlToolkit.NumericUpDownExtender NumericUpDownExtender2;
    protected TextBox Initial_Root_Depth;
    protected AjaxControlToolkit.NumericUpDownExtender NumericUpDownExtender5;
    protected TextBox Middle_Root_Depth;
    protected AjaxControlToolkit.NumericUpDownExtender NumericUpDownExtender6;
    protected TextBox Mature_Root_Depth;
    protected AjaxControlToolkit.NumericUpDownExtender NumericUpDownExtender7;
    protected TextBox Initial_Crop_Coefficient;
    protected AjaxControlToolkit.NumericUpDownExtender NumericUpDownExtender9;
    protected TextBox Middle_Crop_Coefficient;
    protected AjaxControlToolkit.NumericUpDownExtender NumericUpDownExtender10;
    protected TextBox Mature_Crop_Coefficient;
    protected AjaxControlToolkit.NumericUpDownExtender NumericUpDownExtender11;
    protected TextBox Maximum_Lifecycle;
    protected AjaxControlToolkit.NumericUpDownExtender NumericUpDownExtender4;
    protected TextBox Depletion_Factor;
    protected AjaxControlToolkit.NumericUpDownExtender NumericUpDownExtender12;
    protected TextBox Effictiv_Area;
    protected AjaxControlToolkit.NumericUpDownExtender NumericUpDownExtender13;
    protected AjaxControlToolkit.TabPanel TabPanel1;
    protected ImageButton printButton;
    protected ImageButton printExcel;
    protected ImageButton printWord;
    protected DataGrid dgvSearchGrid;
    protected AjaxControlToolkit.TabPanel TabPanel2;
    protected AjaxControlToolkit.TabContainer TabContainer1;
    protected UpdatePanel UpdatePanel2;
    /// <summary>
    /// Holds the 1-based SrNo of the record on show and must always parse as an integer, because
    /// Page_Load converts it on every request.
    /// </summary>
    protected Label lblCurrentPosition;
    /// <summary>
    /// Holds the row_id of the record on show; Delete and SaveCheck convert it into rowId.
    /// </summary>
    protected Label lblRowId;
    /// <summary>
    /// Holds "Add", "Edit" or empty; it decides between INSERT and UPDATE on Save and which buttons
    /// ButtonEnableDisable enables.
    /// </summary>
    protected Label lblMode;
    /// <summary>
    /// The three rights labels are filled once by IsAuthenticatedUser on the first load; the text
    /// "False" denies the action and any other text allows it.
    /// </summary>
    protected Label lblAddRight;
    protected Label lblEditRight;
    protected Label lblDelRight;
    protected UpdateProgress UpdateProgress1;

    protected DefaultProfile Profile
    {
        get { return (DefaultProfile)base.Context.Profile; }
    }

    protected HttpApplication ApplicationInstance
    {
        get { return base.Context.ApplicationInstance; }
    }
    public new Administrator_MasterPage Master
    {
        get { return (Administrator_MasterPage)base.Master; }
    }
    protected void Page_Load(object sender, EventArgs e)
    {
        // Set on every request because the base page's data methods and the queries below read
        // them; TableOrderBy also fixes the numbering behind both SrNo and row_no, so list
        // positions and saved positions agree.
        TableName = "Crop_Master";
        TableOrderBy = "Crop_Name";
        // Restores the position written to the label on the previous response; Convert.ToInt32
        // throws if the label holds non-numeric text.
        currentPosition = Convert.ToInt32(lblCurrentPosition.Text);
   
        if (!IsPostBack)
        {
            // First request only: the page file name, that name without its extension, and the
            // session user id go to IsAuthenticatedUser, which writes the three rights labels
            // through ref parameters.
            IsAuthenticatedUser(Path.GetFileName(HttpContext.Current.Request.Url.AbsolutePath), Path.GetFileNameWithoutExtension(HttpContext.Current.Request.Url.AbsolutePath), Convert.ToString(Session["UserId"]), ref lblAddRight, ref lblEditRight, ref lblDelRight);
            searchRecords();
            // With no rows, searchRecords has shown an empty form through ClearData, which sets
            // the mode to "Add"; blanking the mode here leaves only the Add button enabled.
            if (dtMain.Rows.Count <= 0)
            {
                lblMode.Text = "";
            }
        }
        // Registered on every request, outside the IsPostBack check.
        Master.registerpostback(printExcel);
        Master.registerpostback(printWord);
        // Runs on every request with the mode carried in lblMode; MyRefresh calls it again after
        // it changes the mode.
        ButtonEnableDisable(lblMode.Text);
    }
    /// <summary>
    /// Copies row 0 of dtMain into the edit controls. Crop_Id goes to lblUniqueId for the UPDATE
    /// and delete queries, and row_id goes to lblRowId for the timestamp check. An empty dtMain
    /// falls through to ClearData, which also switches the page to Add mode.
    /// </summary>
    public override void DisplayData()
    {
        if (dtMain.Rows.Count > 0)
        {
            lblUniqueId.Text = dtMain.Rows[0]["Crop_Id"].ToString();
            Crop_Name.Text = dtMain.Rows[0]["Crop_Name"].ToString();
            Initial_Groth_Phase.Text = dtMain.Rows[0]["Initial_Groth_Phase"].ToString();
            Middle_Groth_Phase.Text = dtMain.Rows[0]["Middle_Groth_Phase"].ToString();
            Mature_Groth_Phase.Text = dtMain.Rows[0]["Mature_Groth_Phase"].ToString();
            Initial_Root_Depth.Text = dtMain.Rows[0]["Initial_Root_Depth"].ToString();
            Middle_Root_Depth.Text = dtMain.Rows[0]["Middle_Root_Depth"].ToString();
            Mature_Root_Depth.Text = dtMain.Rows[0]["Mature_Root_Depth"].ToString();
            Initial_Crop_Coefficient.Text = dtMain.Rows[0]["Initial_Crop_Coefficient"].ToString();
            Middle_Crop_Coefficient.Text = dtMain.Rows[0]["Middle_Crop_Coefficient"].ToString();
            Mature_Crop_Coefficient.Text = dtMain.Rows[0]["Mature_Crop_Coefficient"].ToString();
            Maximum_Lifecycle.Text = dtMain.Rows[0]["Maximum_Lifecycle"].ToString();
            Depletion_Factor.Text = dtMain.Rows[0]["Depletion_Factor"].ToString();
            Effictiv_Area.Text = dtMain.Rows[0]["Effictiv_Area"].ToString();
            lblRowId.Text = dtMain.Rows[0]["row_id"].ToString();
        }
        else
        {
            ClearData();
        }
    }
    public override void ClearData()
    {
        // One chained assignment empties every edit field; lblRowId and lblCurrentPosition keep
        // their values.
        lblUniqueId.Text = Crop_Name.Text = Initial_Groth_Phase.Text = Middle_Groth_Phase.Text = Mature_Groth_Phase.Text = Initial_Root_Depth.Text = Middle_Root_Depth.Text = Mature_Root_Depth.Text =
            Initial_Crop_Coefficient.Text = Middle_Crop_Coefficient.Text = Mature_Crop_Coefficient.Text = Maximum_Lifecycle.Text = Depletion_Factor.Text = Effictiv_Area.Text = string.Empty;
        // Leaves the page on tab 0 in "Add" mode, so the next Save inserts.
        TabContainer1.ActiveTabIndex = 0;
        lblMode.Text = "Add";
    }
    /// <summary>
    /// Branches that return early skip the ButtonEnableDisable call at the end: a denied Add or
    /// Delete, a refused Delete, and a Save that is refused or has no mode. In those cases the
    /// buttons stay as they were.
    /// </summary>
    public override void MyRefresh(string command)
    {
        switch (command)
        {
            case "Add":
                // A denied Add shows an error and calls cancel() before leaving; lblMode is not
                // changed here.
                if (lblAddRight.Text == "False")
                {
                    Master.DisplayError("Access Denied.");
                    cancel();
                    return;
                }
                else
                {
                    lblMode.Text = "Add";
                    ClearData();
                    Crop_Name.Focus();
                }
                break;
            case "Delete":
                if (lblDelRight.Text == "False")
                {
                    Master.DisplayError("Access Denied.");
                    return;
                }
                // Sets the shared rowId from lblRowId before the base Delete call below.
                rowId = Convert.ToInt32(lblRowId.Text);
                // The list tab has no single record in the form, so Delete is refused there; a
                // Crop_Id that StringToInt turns into zero or less is refused as well.
                if (TabContainer1.ActiveTabIndex == 1)
                {
                    Master.DisplayError("Select record for deletion !!");
                    return;
                }
                else
                {
                    if (FunctionClassObj.StringToInt(lblUniqueId.Text) <= 0)
                    {
                        Master.DisplayError("Select record for deletion !!");
                        return;
                    }

                    // A crop used by any Field_Master row is not deleted; the count query uses the
                    // Crop_Id in lblUniqueId.
                    if (FunctionClassObj.ExecuteScalar("SELECT COUNT(*) FROM Field_Master Where Crop_Id=" + lblUniqueId.Text) > 0)
                    {
                        Master.DisplayError("You can't delete This Crop because it is used in Field Master!");
                        return;
                    }

                    // The base page's Delete command runs here.
                    base.MyRefresh("Delete");

                    Master.DisplayMessage("Record deleted sucessfully!!");
                    base.AddUserLog("Crop " + Crop_Name.Text + " Deleted.");
                    // An empty dtMain after the delete leaves nothing to show, so mode, row id and
                    // position are reset to empty, "0" and "0"; the "0" values keep the later
                    // Convert.ToInt32 calls valid.
                    if (dtMain.Rows.Count == 0)
                    {
                        lblMode.Text = "";
                        lblRowId.Text = "0";
                        lblCurrentPosition.Text = "0";
                        Master.DisplayError("No More Record to Delete");
                    }
                    // Reloads the list, which moves the position to the first matching row and
                    // shows tab 1.
                    searchRecords();
                    break;
                }
            case "Save":
                // A Save with an empty mode does nothing and falls to the return below, as does a
                // refused save.
                if (lblMode.Text != "")
                {
                    // Rights are checked against the mode: Add needs the add right and Edit needs
                    // the edit right.
                    if ((lblMode.Text == "Add" && lblAddRight.Text == "False") || (lblMode.Text == "Edit" && lblEditRight.Text == "False"))
                    {
                        Master.DisplayError("Access Denied.");
                        return;
                    }
                    if (SaveCheck())
                    {
                       
                        // Quote characters are stripped from the name and whitespace is trimmed,
                        // while the numeric fields go through StringToDecimal. The trailing SELECT
                        // SCOPE_IDENTITY() returns the new Crop_Id into lblUniqueId, which the
                        // position query below needs.
                        if (lblMode.Text == "Add")
                        {
                            lblUniqueId.Text = FunctionClassObj.ExecuteScalarString("INSERT INTO " + TableName + " (Crop_Name,Initial_Groth_Phase,Middle_Groth_Phase,Mature_Groth_Phase,Maximum_Lifecycle,Initial_Root_Depth,Middle_Root_Depth,Mature_Root_Depth,Initial_Crop_Coefficient,Middle_Crop_Coefficient,Mature_Crop_Coefficient,Depletion_Factor,Effictiv_Area) " +
                                "Values('" + Crop_Name.Text.Replace("'", "").Trim() + "'," + FunctionClassObj.StringToDecimal(Initial_Groth_Phase.Text) + "," + FunctionClassObj.StringToDecimal(Middle_Groth_Phase.Text) + "," + FunctionClassObj.StringToDecimal(Mature_Groth_Phase.Text) + "," + FunctionClassObj.StringToDecimal(Maximum_Lifecycle.Text) + "," + FunctionClassObj.StringToDecimal(Initial_Root_Depth.Text) + "," + FunctionClassObj.StringToDecimal(Middle_Root_Depth.Text) + "," + FunctionClassObj.StringToDecimal(Mature_Root_Depth.Text) + "," + FunctionClassObj.StringToDecimal(Initial_Crop_Coefficient.Text) + "," + FunctionClassObj.StringToDecimal(Middle_Crop_Coefficient.Text) + "," + FunctionClassObj.StringToDecimal(Mature_Crop_Coefficient.Text) + "," + FunctionClassObj.StringToDecimal(Depletion_Factor.Text) + "," + FunctionClassObj.StringToDecimal(Effictiv_Area.Text) + ");SELECT SCOPE_IDENTITY()");
                            base.AddUserLog("Crop " + Crop_Name.Text + " Added.");
                        }
                        else
                        {
                            // Updates the row whose Crop_Id is in lblUniqueId, with the same name
                            // cleaning and decimal conversion as the insert.
                            FunctionClassObj.ExecuteCommand("UPDATE " + TableName + " SET Crop_Name = '" + Crop_Name.Text.Replace("'", "").Trim() + "',Initial_Groth_Phase=" + FunctionClassObj.StringToDecimal(Initial_Groth_Phase.Text) + ",Middle_Groth_Phase=" + FunctionClassObj.StringToDecimal(Middle_Groth_Phase.Text) + ",Mature_Groth_Phase=" + FunctionClassObj.StringToDecimal(Mature_Groth_Phase.Text) + ",Maximum_Lifecycle=" + FunctionClassObj.StringToDecimal(Maximum_Lifecycle.Text) + ",Initial_Root_Depth=" + FunctionClassObj.StringToDecimal(Initial_Root_Depth.Text) + ",Middle_Root_Depth=" + FunctionClassObj.StringToDecimal(Middle_Root_Depth.Text) + ",Mature_Root_Depth=" + FunctionClassObj.StringToDecimal(Mature_Root_Depth.Text) + ",Initial_Crop_Coefficient=" + FunctionClassObj.StringToDecimal(Initial_Crop_Coefficient.Text) + ",Middle_Crop_Coefficient=" + FunctionClassObj.StringToDecimal(Middle_Crop_Coefficient.Text) + ",Mature_Crop_Coefficient=" + FunctionClassObj.StringToDecimal(Mature_Crop_Coefficient.Text) + ",Depletion_Factor=" + FunctionClassObj.StringToDecimal(Depletion_Factor.Text) + ",Effictiv_Area=" + FunctionClassObj.StringToDecimal(Effictiv_Area.Text) + " WHERE Crop_Id = '" + lblUniqueId.Text + "'");
                            base.AddUserLog("Crop " + Crop_Name.Text + " Saved.");
                        }
                        Master.DisplayMessage("Record saved sucessfully!!");
                        // Finds the saved crop's 1-based place in the table ordered by
                        // TableOrderBy, which is the ordering searchRecords uses for SrNo; for
                        // example, with crops Barley, Maize and Wheat ordered by Crop_Name, saving
                        // Maize gives 2.
                        int savedPosition = FunctionClassObj.ExecuteScalar("SELECT row_no FROM (SELECT *,row_number() Over (Order By " + TableOrderBy + ") AS row_no FROM " + TableName + ") AS " + TableName + " WHERE Crop_Id = '" + lblUniqueId.Text.Trim().Replace("'", "") + "'");
                        // searchRecords moves the position to the first listed row, so the saved
                        // position is applied after it; the record is then fetched again and shown
                        // in Edit mode.
                        searchRecords();
                        currentPosition = savedPosition;
                        lblCurrentPosition.Text = System.Convert.ToString(currentPosition);
                        lblMode.Text = "Edit";
                        GetData();
                        DisplayData();
                        break;
                    }
                }
                return;
            case "Cancel":
                // The mode goes back to Edit when records exist and to empty otherwise, and then
                // the list tab is shown.
                if (dtMain.Rows.Count <= 0)
                {
                    lblMode.Text = "";
                }
                else
                {
                    lblMode.Text = "Edit";
                }
                searchRecords();
                TabContainer1.ActiveTabIndex = 1;
                break;
            // The four navigation commands only copy currentPosition into lblCurrentPosition, so
            // that Page_Load restores it on the next request; currentPosition itself is not
            // changed here.
            case "First":
            case "Next":
            case "Previous":
            case "Last":
                lblCurrentPosition.Text = System.Convert.ToString(currentPosition);
                break;
        }
        ButtonEnableDisable(lblMode.Text);
    }
    /// <summary>
    /// Runs before an insert or update. In Edit mode CheckTimeStamp is given the table and rowId,
    /// and a false result stops the save. The name is checked with quotes removed and trimmed, the
    /// same form that is stored, so "  Wheat " is checked as "Wheat". A false return leaves the
    /// form as it was with an error shown.
    /// </summary>
    bool SaveCheck()
    {
        rowId = Convert.ToInt32(lblRowId.Text);
        if ((lblMode.Text == "Edit") && (!FunctionClassObj.CheckTimeStamp(TableName, rowId)))
        {
            Master.DisplayError("Record already Edited/Deleted by some other user.");
            return false;
        }
        if (FunctionClassObj.CheckExisting(TableName, "Crop_Name='" + Crop_Name.Text.Replace("'", "").Trim() + "'", lblMode.Text, rowId))
        {
            Master.DisplayError("Crop already Exists !!");
            Crop_Name.Focus();
            return false;
        }
        return true;
    }
    /// <summary>
    /// Each image button handler passes its command name to the base page's MyButtonClick; the
    /// names match the cases in MyRefresh.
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
    /// Add mode enables only Save and Cancel; Edit enables all four buttons; an empty or any other
    /// mode leaves only Add enabled.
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
    /// <summary>
    /// RequiredFieldValidator2 is switched on only while a second search field is chosen.
    /// </summary>
    protected void ddSearch1_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (ddSearch1.SelectedValue != "--Select--")
        {
            RequiredFieldValidator2.Enabled = true;
        }
        else
        {
            RequiredFieldValidator2.Enabled = false;
        }
    }
    /// <summary>
    /// Opening the list tab clears the first search value, and with it empty no filter is applied,
    /// so the full list is reloaded. Opening the edit tab clears the form into Add mode.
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
    /// Builds a query that lists every ddSearch column numbered by SrNo, optionally filtered by one
    /// or two conditions. It binds the result to the grid, loads and shows the record at the
    /// current position, and switches to tab 1. Any exception is shown as an error message.
    /// </summary>
    public void searchRecords()
    {
        try
        {
            string Fields = string.Empty;
            // Each ddSearch item other than "--Select--" adds one column: the value without its
            // first character is the column name, and the text is its alias. For example, Value
            // "nMaximum_Lifecycle" with Text "Lifecycle" gives "Maximum_Lifecycle [Lifecycle]".
            for (int i = 0; i < ddSearch.Items.Count; i++)
            {
                if (ddSearch.Items[i].Value != "--Select--")
                {
                    if (Fields == string.Empty)
                        Fields = ddSearch.Items[i].Value.Substring(1) + " [" + ddSearch.Items[i].Text + "]";
                    else
                        Fields = Fields + ", " + ddSearch.Items[i].Value.Substring(1) + " [" + ddSearch.Items[i].Text + "]";
                }
            }
            // The numbered select is wrapped in a derived table named after the table, so the
            // WHERE below can filter on the bracketed aliases, which a WHERE at the same level
            // cannot see.
            string strQuery = "SELECT * FROM (SELECT row_number() OVER (ORDER BY " + TableOrderBy + ") SrNo, " + Fields + " FROM " + TableName + ") " + TableName;
            // Filtering needs both a first value and a chosen field; if either is missing, the
            // second condition is ignored too.
            if (txtSearch.Text != string.Empty && ddSearch.SelectedValue != "--Select--")
            {
                strQuery = strQuery + " WHERE [" + ddSearch.SelectedItem.Text + "]";
                // A first character "n" in the item value marks a numeric column. A non-numeric
                // search value stops the search, reloads the current record and returns without
                // rebinding the grid.
                if (ddSearch.SelectedValue.Substring(0, 1) == "n" && !FunctionClassObj.IsDecimal(txtSearch.Text.Trim()))
                {
                    Master.DisplayError("Search Value should be Numeric");
                    currentPosition = Convert.ToInt32(lblCurrentPosition.Text);
                    GetData();
                    DisplayData();
                    txtSearch.Focus();
                    return;
                }
                // "Start With", "End With" and "Like" become LIKE patterns, and any other operator
                // value is inserted as given. For example, "Start With" with "Ri" gives "[Crop
                // Name] Like 'Ri%' ", and "=" with "Rice" gives "[Crop Name]= 'Rice' ".
                if (Search_Opr1.SelectedValue == "Start With")
                    strQuery = strQuery + " Like '" + txtSearch.Text.Trim().Replace("'", "") + "%' ";
                else if (Search_Opr1.SelectedValue == "End With")
                    strQuery = strQuery + " Like '%" + txtSearch.Text.Trim().Replace("'", "") + "' ";
                else if (Search_Opr1.SelectedValue == "Like")
                    strQuery = strQuery + " Like '%" + txtSearch.Text.Trim().Replace("'", "") + "%' ";
                else
                    strQuery = strQuery + Search_Opr1.SelectedValue + " '" + txtSearch.Text.Trim().Replace("'", "") + "' ";
                if (ddSearch1.SelectedValue != "--Select--")
                {
                    // The radio list value is placed between the two conditions exactly as given,
                    // so it must be a SQL connective.
                    strQuery = strQuery + RadioButtonList1.SelectedValue + " [" + ddSearch1.SelectedItem.Text + "]";
                    if (ddSearch1.SelectedValue.Substring(0, 1) == "n" && !FunctionClassObj.IsDecimal(txtSearch1.Text.Trim()))
                    {
                        Master.DisplayError("Search Value should be Numeric");
                        currentPosition = Convert.ToInt32(lblCurrentPosition.Text);
                        GetData();
                        DisplayData();
                        txtSearch1.Focus();
                        return;
                    }
                    if (Search_Opr2.SelectedValue == "Start With")
                        strQuery = strQuery + " Like '" + txtSearch1.Text.Trim().Replace("'", "") + "%' ";
                    else if (Search_Opr2.SelectedValue == "End With")
                        strQuery = strQuery + " Like '%" + txtSearch1.Text.Trim().Replace("'", "") + "' ";
                    else if (Search_Opr2.SelectedValue == "Like")
                        strQuery = strQuery + " Like '%" + txtSearch1.Text.Trim().Replace("'", "") + "%' ";
                    else
                        strQuery = strQuery + Search_Opr2.SelectedValue + " '" + txtSearch1.Text.Trim().Replace("'", "") + "' ";
                }
            }
            dtTemp = FunctionClassObj.GetData(strQuery);
            // With no rows, the grid is bound empty and the position label keeps its old value;
            // otherwise the position moves to the first row's SrNo and the mode becomes Edit.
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
            // Runs for both outcomes, so the record at the kept or new position is loaded and
            // shown.
            currentPosition = Convert.ToInt32(lblCurrentPosition.Text);
            GetData();
            DisplayData();
            TabContainer1.ActiveTabIndex = 1;
        }
        catch (Exception ex)
        {
            Master.DisplayError(ex.Message);
        }
    }
    /// <summary>
    /// The grid's Edit command reads SrNo from cell 1, loads that record, and opens the edit tab in
    /// Edit mode.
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
    }
    protected void dgvSearchGrid_ItemDataBound(object sender, DataGridItemEventArgs e)
    {
        // Cell 1 carries SrNo for the Edit command but is hidden in every row.
        e.Item.Cells[1].Visible = false;
    }
    protected void printButton_Click(object sender, ImageClickEventArgs e)
    {
        // Column 0 is hidden before rendering so it is left out of the printed HTML. The markup is
        // stored in Session["PrintMe"], and a registered script calls the client function
        // PrintOpen().
        dgvSearchGrid.Columns[0].Visible = false;
        StringWriter sw = new StringWriter();
        HtmlTextWriter hw = new HtmlTextWriter(sw);
        dgvSearchGrid.RenderControl(hw);
        Session["PrintMe"] = sw.ToString();
        ScriptManager.RegisterClientScriptBlock(this, GetType(), "", "PrintOpen()", true);
    }
    protected void printExcel_Click(object sender, ImageClickEventArgs e)
    {
        // Hides the same column before ExportData writes the grid as an Excel file; the Word
        // handler below does the same with a .doc name.
        dgvSearchGrid.Columns[0].Visible = false;
        ExportData(dgvSearchGrid, "DIDGroupName.xls", "Excel");
    }
    protected void printWord_Click(object sender, ImageClickEventArgs e)
    {
        dgvSearchGrid.Columns[0].Visible = false;
        ExportData(dgvSearchGrid, "DIDGroupName.doc", "Word");
    }
}
