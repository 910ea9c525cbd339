/*
 * Maintains the Irrigation_Type_Master table through a two-tab page: tab 0 edits one record, and
 * tab 1 searches and lists records in a grid. Buttons pass a command name to the inherited
 * MyButtonClick, and the MyRefresh override handles those same names (Add, Save, Delete, Cancel
 * and navigation). State between requests lives in labels: lblMode holds "Add", "Edit" or empty,
 * lblCurrentPosition holds the record's 1-based position in TableOrderBy order, lblUniqueId and
 * lblRowId hold the shown record's keys, and three labels hold the user's rights. searchRecords
 * builds and runs the search query, binds the grid, then loads the record at currentPosition
 * through GetData and DisplayData.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class IrrigationTypeMaster : MyDataPage
{
    #region Events
    protected void Page_Load(object sender, EventArgs e)
    {
        #region Initialize
        // Set the properties values
        this.TableName = "Irrigation_Type_Master";
        // TableName and TableOrderBy are set on every request, before any handler runs, because
        // the insert, update, position and search queries below are all built from them.
        this.TableOrderBy = "Irrigation_Type";
        // Restores the position saved by the previous request. Convert.ToInt32 throws if the label
        // text is not an integer.
        this.currentPosition = Convert.ToInt32(lblCurrentPosition.Text);
        #endregion

        #region Page Load For First Time
        if (!IsPostBack)
        {
            // Rights are looked up only on the first load; they are passed by ref into
            // lblAddRight, lblEditRight and lblDelRight, and later requests compare those labels'
            // text with "False".
            IsAuthenticatedUser(System.IO.Path.GetFileName(HttpContext.Current.Request.Url.AbsolutePath), System.IO.Path.GetFileNameWithoutExtension(HttpContext.Current.Request.Url.AbsolutePath), Convert.ToString(Session["UserId"]), ref lblAddRight, ref lblEditRight, ref lblDelRight);
            

            // Set the current Page Position
            searchRecords();
            
            // An empty table leaves the mode empty, so ButtonEnableDisable below enables only Add.
            if (dtMain.Rows.Count <=0)
            {
                
                lblMode.Text = "";
            }
          

        }
        #endregion
        // These registrations run on every request, not only on the first load.
        Master.registerpostback(printExcel);
        Master.registerpostback(printWord);
        // This runs before the click handlers, so MyRefresh applies it again once the command has
        // changed the mode.
        ButtonEnableDisable(lblMode.Text);
    }

    public override void DisplayData()
    {
        // dtMain is read at row 0 only, so it is expected to hold just the record at the current
        // position.
        if (dtMain.Rows.Count > 0)
        {
            // Set the Values in Page Controls
            lblUniqueId.Text = dtMain.Rows[0]["Irrigation_Type_Id"].ToString();
            // lblRowId, filled two lines below, is the row_id that SaveCheck passes to the
            // timestamp check. lblUniqueId is the key used by the update, delete and position
            // queries.
            Irrigation_Type.Text = dtMain.Rows[0]["Irrigation_Type"].ToString();
            FunctionClassObj.SelectValue(ref Output_Holes, dtMain.Rows[0]["Output_Holes"].ToString());
            lblRowId.Text = dtMain.Rows[0]["row_id"].ToString();
        }
        else
            ClearData();
    }

    public override void ClearData()
    {
        lblUniqueId.Text = Irrigation_Type.Text = string.Empty;
        // Index 0 counts as "nothing chosen": SaveCheck rejects a SelectedIndex of 0 or less.
        Output_Holes.SelectedIndex = 0;
        TabContainer1.ActiveTabIndex = 0;
        // Clearing the form always puts the page into Add mode, so a later Save inserts a new row.
        lblMode.Text = "Add";

    }

    public override void MyRefresh(string command)
    {
        switch (command)
        {
            case "Add":
                {
                    // Rights are stored as text, so only the exact string "False" blocks the
                    // action.
                    if (lblAddRight.Text == "False")
                    {
                        Master.DisplayError("Access Denied.");
                        cancel();

                        return;
                    }
                    lblMode.Text = "Add";
                    ClearData();
                    Irrigation_Type.Focus();
                    break;
                }
            case "Delete":
                {
                    if (lblDelRight.Text == "False")
                    {
                        Master.DisplayError("Access Denied.");
                        return;
                    }
                    // rowId is set before the checks below so the inherited delete step sees the
                    // record that is currently shown.
                    rowId = Convert.ToInt32(lblRowId.Text);

                    // Tab 1 is the search grid. Deleting is allowed only from the edit tab, with a
                    // loaded record whose id is above 0.
                    if (TabContainer1.ActiveTabIndex == 1)
                    {
                        Master.DisplayError("Select record for deletion !!");
                        return;
                    }
                    if (FunctionClassObj.StringToInt(lblUniqueId.Text) <= 0)
                    {
                        Master.DisplayError("Select record for deletion !!");
                        return;
                    }
                    // Check if the Value in Use.
                    if (FunctionClassObj.ExecuteScalar("SELECT COUNT(*) FROM Field_Master Where Irrigation_Type_Id=" + FunctionClassObj.StringToInt(lblUniqueId.Text)) > 0)
                    {
                        // A count above 0 means at least one Field_Master row still refers to this
                        // id, so the delete is refused before the base class is called.
                        Master.DisplayError("You can't delete This Irrigation Type because it is used in Field Master!");
                        return;
                    }

                    // Delete Record
                    

                    base.MyRefresh(command);

                    Master.DisplayMessage("Record deleted sucessfully!!");
                    // Irrigation_Type.Text still holds the name of the record just deleted,
                    // because the form has not been reloaded yet.
                    base.AddUserLog("Irrigation Type " + Irrigation_Type.Text + " Deleted.");
                    
                    // If nothing is left, mode, row id and position are reset to empty/0.
                    // searchRecords then finds no rows and reloads position 0.
                    if (dtMain.Rows.Count == 0)
                    {
                        lblMode.Text = "";
                        lblRowId.Text = "0";
                        lblCurrentPosition.Text = "0";
                        Master.DisplayError("No More Record to Delete");
                    }
                    
                    searchRecords();
                    break;
                }
            case "Save":
                {
                    // An empty mode means no record is loaded and the form is not in Add mode, so
                    // Save does nothing.
                    if (lblMode.Text == "")
                        return;
                    // The right that is checked depends on the mode: Add needs add rights and Edit
                    // needs edit rights.
                    if ((lblMode.Text == "Add" && lblAddRight.Text == "False") || (lblMode.Text == "Edit" && lblEditRight.Text == "False"))
                    {
                        Master.DisplayError("Access Denied.");
                        return;
                    }

                    // Check Conditions for Saving the Records.
                    if (!SaveCheck())
                        return;
                    if (lblMode.Text == "Add")
                    {
                        // Single quotes are removed and the text trimmed before it is put into the
                        // SQL. SCOPE_IDENTITY returns the new id into lblUniqueId, which the
                        // position query below relies on.
                        lblUniqueId.Text = FunctionClassObj.ExecuteScalarString("INSERT INTO " + TableName + " (Irrigation_Type,Output_Holes) Values('" + Irrigation_Type.Text.Replace("'", "").Trim() + "','" + Output_Holes.SelectedValue + "');SELECT SCOPE_IDENTITY()");
                        base.AddUserLog("Irrigation Type " + Irrigation_Type.Text + " Added.");
                    }
                    else
                    {
                        // The update is keyed on lblUniqueId, with quotes stripped the same way as
                        // for the insert.
                        FunctionClassObj.ExecuteCommand("UPDATE " + TableName + " SET Irrigation_Type = '" + Irrigation_Type.Text.Replace("'", "").Trim() + "',Output_Holes='" + Output_Holes.SelectedValue + "' WHERE Irrigation_Type_Id = '" + lblUniqueId.Text.Replace("'", "") + "'");
                        base.AddUserLog("Irrigation Type " + Irrigation_Type.Text + " Saved.");

                    }
                    Master.DisplayMessage("Record saved sucessfully!!");

                    // Finds where the saved row falls in the whole table ordered by TableOrderBy;
                    // for example, a new type that sorts third gives 3. It must be read before
                    // searchRecords, which overwrites the position with the first search hit.
                    int savedPosition = FunctionClassObj.ExecuteScalar("SELECT row_no FROM (SELECT *,row_number() Over (Order By " + TableOrderBy + ") AS row_no FROM " + TableName + ") AS " + TableName + " WHERE Irrigation_Type_Id = '" + lblUniqueId.Text.Trim().Replace("'", "") + "'");
                    searchRecords();
                    // Restores the saved row's position after searchRecords, so the form shows the
                    // record just saved and not the first hit.
                    currentPosition = savedPosition;
                    lblCurrentPosition.Text = Convert.ToString(currentPosition);
                   
                    lblMode.Text = "Edit"; 
                    // Reloading brings in the saved row's current row_id, so the next timestamp
                    // check compares against this save.
                    this.GetData();
                    DisplayData();
                    break;
                }
            case "Cancel":
                {
                    // After Cancel the mode depends only on whether dtMain still holds a record.
                    // The page then shows the search tab again.
                    if (dtMain.Rows.Count > 0)
                    {
                        lblMode.Text = "Edit";
                    }
                    else
                    { lblMode.Text = ""; }
                    TabContainer1.ActiveTabIndex = 1;
                    searchRecords();
                    break;
                }
            case "First":
            case "Next":
            case "Previous":
            case "Last":
                // Navigation only copies currentPosition into the label, so the next request's
                // Page_Load reads it back.
                lblCurrentPosition.Text = Convert.ToString(currentPosition);

                break;
            
        }
        ButtonEnableDisable(lblMode.Text);

    }



    /// <summary>
    /// Runs the checks in order and stops at the first one that fails, so only one error is shown.
    /// </summary>
    private bool SaveCheck()
    {
        rowId = Convert.ToInt32(lblRowId.Text);

        // Check Timestamp of Record (Makes sure that no two persons can update the same data silmultaneously
        if (lblMode.Text == "Edit" && (!FunctionClassObj.CheckTimeStamp(TableName, rowId)))
        {
            // In Edit mode, CheckTimeStamp is given the row_id loaded with the record. A false
            // result means the stored row no longer matches, and the save is refused.
            Master.DisplayError("Record already Edited/Deleted by some other user.");
            return false;
        }

        // Check for Duplicate Record
        if (FunctionClassObj.CheckExisting(TableName, "Irrigation_Type= '" + Irrigation_Type.Text.Replace("'", "").Trim() + "'", lblMode.Text, rowId))
        {
            // The duplicate check uses the same quote-stripped, trimmed name that the insert
            // writes, and gets the mode and rowId so that in Edit mode the record can be told
            // apart from itself.
            Master.DisplayError("Irrigation Type already Exists");
            Irrigation_Type.Focus();
            return false;
        }
        if (Output_Holes.SelectedIndex <= 0)
        {
            Master.DisplayError("Output holes Required !!");
            Output_Holes.Focus();
            return false;
        }
        return true;
    }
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
    public void ButtonEnableDisable(string Mode)
    {
        // Add mode leaves Add and Delete disabled until Save or Cancel. Edit enables all four
        // buttons. Any other mode, including empty, allows only Add.
        switch (Mode)
        {
            case "Add":

                imgBtnSave.Enabled = imgBtnCancel.Enabled = true;
                imgBtnAdd.Enabled = imgBtnDelete.Enabled = false;
                break;
            case "Edit":
                imgBtnSave.Enabled = imgBtnCancel.Enabled =imgBtnAdd.Enabled =imgBtnDelete.Enabled = true;
                break;
            default:
                imgBtnAdd.Enabled = true;
                imgBtnSave.Enabled = imgBtnCancel.Enabled = imgBtnDelete.Enabled = false;
                break;
        }
    }
    #endregion

    #region Search
    protected void BtnSearch_Click(object sender, EventArgs e)
    {
        searchRecords();
    }
    protected void ddSearch1_SelectedIndexChanged(object sender, EventArgs e)
    {
        // The second condition's validator is active only while a second search column is chosen.
        if (ddSearch1.SelectedValue != "--Select--")
        {
            RequiredFieldValidator2.Enabled = true;
        }
        else
        {
            RequiredFieldValidator2.Enabled = false;
        }
    }
    protected void TabContainer1_ActiveTabChanged(object sender, EventArgs e)
    {
        // Opening the search tab clears the first search text and searches again. Opening the edit
        // tab clears the form, which also switches it to Add mode.
        if (TabContainer1.ActiveTabIndex == 1)
        {
            txtSearch.Text = string.Empty;
            searchRecords();
        }
        else
        { ClearData(); }
    }
    public void searchRecords()
    {
        try
        {
            string columnList = string.Empty;
            // First of all concat selected display Fields with comma in between to use in SQL Query

            for (int i = 0; i < ddSearch.Items.Count; i++)
            {
                // Each real dropdown item becomes one column. Its value without the first
                // character is the column name and its text is the alias. For example, value
                // "nOutput_Holes" with text "Holes" adds "Output_Holes [Holes]".
                if (ddSearch.Items[i].Value != "--Select--")
                {
                    if (columnList == string.Empty)
                        columnList = ddSearch.Items[i].Value.Substring(1) + " [" + ddSearch.Items[i].Text + "]";
                    else
                        columnList = columnList + ", " + ddSearch.Items[i].Value.Substring(1) + " [" + ddSearch.Items[i].Text + "]";
                }
            }
            // row_number is taken inside the subquery, before any WHERE filter, so filtered rows
            // keep their positions in the full table. For example, matches at rows 3 and 7 keep
            // SrNo 3 and 7.
            string Query = "SELECT * FROM (SELECT row_number() OVER (ORDER BY " + TableOrderBy + ") SrNo, " + columnList + " FROM " + TableName + ") " + TableName;
            if (txtSearch.Text != string.Empty && ddSearch.SelectedValue != "--Select--")
            {


                // The filter refers to the alias, not the column, because it applies to the outer
                // select where the aliases are visible.
                Query = Query + " WHERE  [" + ddSearch.SelectedItem.Text + "]";
                // A value starting with "n" marks a numeric column. For non-numeric text, the
                // current record is reloaded and the method returns without rebinding the grid.
                if (ddSearch.SelectedValue.Substring(0, 1) == "n" && !FunctionClassObj.IsDecimal(txtSearch.Text.Trim()))
                {
                    // if ddSearch.SelectedValue starts with "n" it represents numeric value
                    // The Search Value shuould be numeric

                    Master.DisplayError("Search Value should be Numeric");
                    currentPosition = Convert.ToInt32(lblCurrentPosition.Text);
                    GetData();
                    DisplayData();
                    txtSearch.Focus();
                    return;
                }
                if (Search_Opr1.SelectedValue == "Start With")
                {
                    Query = Query + " Like '" + txtSearch.Text.Trim().Replace("'", "") + "%' ";
                }
                else if (Search_Opr1.SelectedValue == "End With")
                {
                    Query = Query + " Like '%" + txtSearch.Text.Trim().Replace("'", "") + "' ";
                }
                else if (Search_Opr1.SelectedValue == "Like")
                {
                    Query = Query + " Like '%" + txtSearch.Text.Trim().Replace("'", "") + "%' ";
                }
                else
                {
                    // Any other operator value is put between the alias and the quoted text as it
                    // stands; for example "=" gives "[Alias]= 'text' ".
                    Query = Query + Search_Opr1.SelectedValue + " '" + txtSearch.Text.Trim().Replace("'", "") + "' ";
                }

                if (ddSearch1.SelectedValue != "--Select--")
                {

                    // The radio list's value joins the second condition to the first. The second
                    // condition is used only when the first search text is filled in.
                    Query = Query + RadioButtonList1.SelectedValue + " [" + ddSearch1.SelectedItem.Text + "]";
                    if (ddSearch1.SelectedValue.Substring(0, 1) == "n" && !FunctionClassObj.IsDecimal(txtSearch1.Text.Trim()))
                    {
                        // if ddSearch.SelectedValue starts with "n" it represents numeric value
                        // The Search Value shuould be numeric

                        Master.DisplayError("Search Value should be Numeric");
                        currentPosition = Convert.ToInt32(lblCurrentPosition.Text);
                        GetData();
                        DisplayData();
                        txtSearch1.Focus();
                        return;
                    }
                    if (Search_Opr2.SelectedValue == "Start With")
                    {
                        Query = Query + " Like '" + txtSearch1.Text.Trim().Replace("'", "") + "%' ";
                    }
                    else if (Search_Opr2.SelectedValue == "End With")
                    {
                        Query = Query + " Like '%" + txtSearch1.Text.Trim().Replace("'", "") + "' ";
                    }
                    else if (Search_Opr2.SelectedValue == "Like")
                    {
                        Query = Query + " Like '%" + txtSearch1.Text.Trim().Replace("'", "") + "%' ";
                    }
                    else
                    {
                        Query = Query + Search_Opr2.SelectedValue + " '" + txtSearch1.Text.Trim().Replace("'", "") + "' ";
                    }
                }
            }
            // Do the search now for row id, if found set the current position to that row id otherwise move to first record
            dtTemp = FunctionClassObj.GetData(Query);
            // When nothing matches, the grid is bound empty and lblCurrentPosition stays as it
            // was, so the record already shown is loaded again.
            if (dtTemp.Rows.Count == 0)
            { 	//if no records found for search text 
                Master.DisplayError("No Record Found.");
                dgvSearchGrid.DataSource = dtTemp;
                dgvSearchGrid.DataBind();
                
            }
            else
            {
                // The first hit's SrNo is its position in the full table, so that row becomes the
                // record loaded below and the mode becomes Edit.
                lblCurrentPosition.Text = dtTemp.Rows[0]["SrNo"].ToString();
                lblMode.Text = "Edit";
                dgvSearchGrid.DataSource = dtTemp;
                dgvSearchGrid.DataBind();
            }
            currentPosition = Convert.ToInt32(lblCurrentPosition.Text);
            this.GetData();
            DisplayData();
            TabContainer1.ActiveTabIndex = 1;
        }


        catch (Exception ex)
        {
            // Any failure while building or running the query is only shown as a message, and the
            // grid and form can be left partly updated.
            Master.DisplayError(ex.Message);

        }
    }
    protected void dgvSearchGrid_ItemCommand(object source, DataGridCommandEventArgs e)
    {
        if (e.CommandName == "Edit")
        {
            // Cell 1 is read as the row's SrNo position. ItemDataBound hides it from view, but its
            // text is still used here.
            lblCurrentPosition.Text = e.Item.Cells[1].Text;
            currentPosition = Convert.ToInt32(lblCurrentPosition.Text);
            this.GetData();
            DisplayData();
            lblMode.Text = "Edit";
            ButtonEnableDisable(lblMode.Text);
            TabContainer1.ActiveTabIndex = 0;
            

        }
    }

    protected void dgvSearchGrid_ItemDataBound(object sender, DataGridItemEventArgs e)
    {
        // Runs for every grid item, header included, so the position column is hidden on every
        // row.
        e.Item.Cells[1].Visible = false;
    }
    protected void printButton_Click(object sender, ImageClickEventArgs e)
    {
        // Column 0 is hidden before rendering, so it does not appear in the printed or exported
        // output.
        dgvSearchGrid.Columns[0].Visible = false;
        System.IO.StringWriter stringWrite = new System.IO.StringWriter();
        System.Web.UI.HtmlTextWriter htmlWrite =
       new HtmlTextWriter(stringWrite);

        dgvSearchGrid.RenderControl(htmlWrite);

        // The rendered grid HTML is kept in session under "PrintMe", and the client-side PrintOpen
        // function is then started.
        Session["PrintMe"] = stringWrite.ToString();
        ScriptManager.RegisterClientScriptBlock(this, this.GetType(), "", "PrintOpen()", true); 
    }
    protected void printExcel_Click(object sender, ImageClickEventArgs e)
    {
        dgvSearchGrid.Columns[0].Visible = false;
        // The Excel and Word exports both use the same base file name and differ only in extension
        // and format argument.
        ExportData(dgvSearchGrid, "DIDGroupName.xls", "Excel");
    }
    protected void printWord_Click(object sender, ImageClickEventArgs e)
    {
        dgvSearchGrid.Columns[0].Visible = false;
        ExportData(dgvSearchGrid, "DIDGroupName.doc", "Word");
    }
    #endregion
}
