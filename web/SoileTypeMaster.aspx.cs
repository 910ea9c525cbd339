/*
 * Drives a single-table maintenance page for soil types, where each record has a name and two
 * water amounts, using a form tab and a search-grid tab. Page state is kept in hidden labels
 * between postbacks: position, row id, record id, mode and the three rights flags. Button clicks
 * pass a command string to MyButtonClick, and MyRefresh handles Add, Delete, Save, Cancel and
 * navigation. searchRecords builds the grid query from the search controls, binds the grid and
 * then loads the record at the current position through GetData and DisplayData.
 * ButtonEnableDisable sets which toolbar buttons work for the current mode.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Data.SqlClient;
public partial class SoilTypeMaster : MyDataPage
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Table and sort column are set on every request, before any other step, because the
        // insert, update, row-number and search SQL below all use them.
        TableName = "Soil_Type_Master";
        TableOrderBy = "Soil_Type";

        // The position is read back from the label on every request, including postbacks, so the
        // label must always hold an integer; an empty label would throw here.
        currentPosition = Convert.ToInt32(lblCurrentPosition.Text);

        if (!IsPostBack)
        {
            // Runs only on first load; it fills the add, edit and delete rights labels, which the
            // command handlers later compare against the string "False".
            IsAuthenticatedUser(System.IO.Path.GetFileName(HttpContext.Current.Request.Url.AbsolutePath), System.IO.Path.GetFileNameWithoutExtension(HttpContext.Current.Request.Url.AbsolutePath), Convert.ToString(Session["UserId"]), ref lblAddRight, ref lblEditRight, ref lblDelRight);
            searchRecords();
            // With no rows loaded, the mode is blank, so ButtonEnableDisable leaves only Add
            // enabled.
            if (dtMain.Rows.Count <= 0)
            {
                lblMode.Text = "";
            }
        }
        // The two export buttons are registered with the master page on every request, postbacks
        // included.
        Master.registerpostback(printExcel);
        Master.registerpostback(printWord);
        ButtonEnableDisable(lblMode.Text);
    }

    /// <summary>
    /// Copies the first row of dtMain into the form. It also stores Soil_Type_Id, which Save and
    /// Delete use as the record key, and row_id, which the timestamp check uses.
    /// </summary>
    public override void DisplayData()
    {
        if (dtMain.Rows.Count > 0)
        {
            lblUniqueId.Text = dtMain.Rows[0]["Soil_Type_Id"].ToString();

            Soil_Type.Text = dtMain.Rows[0]["Soil_Type"].ToString();
            Total_Available_Water.Text = dtMain.Rows[0]["Total_Available_Water"].ToString();
            Readily_Available_Water.Text = dtMain.Rows[0]["Readily_Available_Water"].ToString();

            lblRowId.Text = dtMain.Rows[0]["row_id"].ToString();
        }
        else
        {
            ClearData();
        }
    }

    /// <summary>
    /// Empties the form, shows the form tab and sets Add mode, so any later Save inserts a new row.
    /// </summary>
    public override void ClearData()
    {
        lblUniqueId.Text = Soil_Type.Text = Total_Available_Water.Text =
            Readily_Available_Water.Text = string.Empty;
        TabContainer1.ActiveTabIndex=0;
        lblMode.Text = "Add";
    }
    public override void MyRefresh(string command)
    {
        switch (command)
        {
            case "Add":
                // The rights labels hold text, so only the exact string "False" denies access.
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
                    Soil_Type.Focus();
                }
                break;
            case "Delete":
                if (lblDelRight.Text == "False")
                {
                    Master.DisplayError("Access Denied.");
                    return;
                }
                // lblRowId must hold an integer here; an empty label would throw before any other
                // check.
                rowId = Convert.ToInt32(lblRowId.Text);
                // Tab index 1 is the search grid, where no single record is shown on the form.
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
                    // Deletion is refused while any Field_Master row still refers to this soil
                    // type id.
                    if (FunctionClassObj.ExecuteScalar("SELECT COUNT(*) FROM Field_Master Where Soil_Type_Id=" + FunctionClassObj.StringToInt(lblUniqueId.Text)) > 0)
                    {
                        Master.DisplayError("You can't delete This Soil because it is used in Field Master!");
                        return;
                    }
                    base.MyRefresh("Delete");
                    
                    Master.DisplayMessage("Record deleted sucessfully!!");

                    // Soil_Type.Text still holds the deleted record's name, because the form has
                    // not been refreshed yet.
                    AddUserLog("Soil Type " + Soil_Type.Text + " Deleted.");
                    if (dtMain.Rows.Count == 0)
                    {
                        lblMode.Text = "";
                        lblRowId.Text = "0";
                        lblCurrentPosition.Text = "0";
                        Master.DisplayError("No More Record to Delete");
                    }
                    // Searching again rebinds the grid and loads the record at the position the
                    // search settles on.
                    searchRecords();
                }
                break;
            case "Save":
                // The right that is checked depends on the mode: Add needs the add right and Edit
                // needs the edit right.
                if ((lblMode.Text == "Add" && lblAddRight.Text == "False") || (lblMode.Text == "Edit" && lblEditRight.Text == "False"))
                {
                    
                    Master.DisplayError("Access Denied.");
                    cancel();
                    return;
                }
                else
                {
                    // A blank mode means no record is loaded and no add was started, so Save does
                    // nothing.
                    if (lblMode.Text == "")
                    {
                        return;
                    }
                    if (!SaveCheck())
                    {
                        return;
                    }
                    if (lblMode.Text == "Add")
                    {
                        // The batch ends with SELECT SCOPE_IDENTITY(), so the new row's identity
                        // comes back and becomes the record key for the steps that follow.
                        lblUniqueId.Text = FunctionClassObj.ExecuteScalarString("INSERT INTO " + TableName + " (Soil_Type,Total_Available_Water,Readily_Available_Water) Values('" + Soil_Type.Text.Replace("'", "").Trim() + "','"+FunctionClassObj.StringToDecimal(Total_Available_Water.Text)+"','"+FunctionClassObj.StringToDecimal(Readily_Available_Water.Text)+"');SELECT SCOPE_IDENTITY()");
                        AddUserLog("Soil Type " + Soil_Type.Text + " Added.");
                    }
                    else
                    {
                        FunctionClassObj.ExecuteCommand("UPDATE " + TableName + " SET Soil_Type = '" + Soil_Type.Text.Replace("'", "").Trim() + "',Total_Available_Water='" + FunctionClassObj.StringToDecimal(Total_Available_Water.Text) + "',Readily_Available_Water='" + FunctionClassObj.StringToDecimal(Readily_Available_Water.Text) + "' WHERE Soil_Type_Id = '" + FunctionClassObj.StringToInt(lblUniqueId.Text) + "'");
                        AddUserLog("Soil Type " + Soil_Type.Text + " Saved.");
                    }
                    Master.DisplayMessage("Record saved sucessfully!!");
                    // Finds the saved record's 1-based place in the whole table, ordered by
                    // TableOrderBy. For example, if the saved name sorts third, this returns 3.
                    int savedPosition = FunctionClassObj.ExecuteScalar("SELECT row_no FROM (SELECT *,row_number() Over (Order By " + TableOrderBy + ") AS row_no FROM " + TableName + ") AS " + TableName + " WHERE Soil_Type_Id = '" + lblUniqueId.Text.Trim().Replace("'", "") + "'");
                    // searchRecords resets the position to the first grid row, so the saved
                    // position is restored right after it and the saved record is shown again.
                    searchRecords();
                    currentPosition = savedPosition;
                    lblCurrentPosition.Text = Convert.ToString(currentPosition);
                    lblMode.Text = "Edit";
                    GetData();
                    DisplayData();
                }
                break;
            case "Cancel":
                // Cancel returns to Edit if rows are loaded, or to the blank mode if none are,
                // then shows the search tab.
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
            case "First":
            case "Next":
            case "Previous":
            case "Last":
                // Navigation only writes currentPosition back to the label, so Page_Load reads the
                // same position on the next postback.
                lblCurrentPosition.Text = Convert.ToString(currentPosition);
                break;
        }
        ButtonEnableDisable(lblMode.Text);
    }
    /// <summary>
    /// Returns false and shows a message at the first failed rule. The rules are: a timestamp match
    /// in Edit mode, a soil type name not already in use for another row, and both water amounts
    /// greater than zero.
    /// </summary>
    private bool SaveCheck()
    {
        rowId = Convert.ToInt32(lblRowId.Text);
        // The timestamp check applies only to edits; a new record has no stored row to compare
        // against.
        if (lblMode.Text == "Edit" && FunctionClassObj.CheckTimeStamp(TableName, rowId) == false)
        {
            Master.DisplayError("Record already Edited/Deleted by some other user.");
            return false;
        }
        // The mode and row id are passed so the duplicate check can tell an edit of the same row
        // apart from a clash with another row.
        if (FunctionClassObj.CheckExisting(TableName, "Soil_Type= '" + Soil_Type.Text.Replace("'", "").Trim() + "'", lblMode.Text, rowId) == true)
        {
            Master.DisplayError("Soil Type already Exists");
            Soil_Type.Focus();
            return false;
        }

        if (FunctionClassObj.StringToDecimal(Total_Available_Water.Text) <= 0)
        {
            Master.DisplayError("Total Available Water Required !!");
            Soil_Type.Focus();
            return false;
        }

        if (FunctionClassObj.StringToDecimal(Readily_Available_Water.Text) <= 0)
        {
            Master.DisplayError("Readily Available Water Required !!");
            Soil_Type.Focus();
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
    /// <summary>
    /// Add mode allows only Save and Cancel. Edit mode allows all four buttons. Any other mode,
    /// including blank, allows only Add.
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
        // A second search column is optional; its validator is turned on only while a column other
        // than the placeholder is chosen.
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
        // Opening the search tab clears the search text, so the grid lists all rows; opening the
        // form tab starts a new record.
        if (TabContainer1.ActiveTabIndex == 1)
        {
            txtSearch.Text = string.Empty;
            searchRecords();
        }
        else
            ClearData();
    }
    public void searchRecords()
    {
        try
        {
            string columnList = string.Empty;
            // Each item value is a one-letter type prefix followed by a column name, and its text
            // is the alias shown in the grid. For example, value nX with text Y becomes "X [Y]".
            for (int j = 0; j < ddSearch.Items.Count; j++)
            {
                if (ddSearch.Items[j].Value != "--Select--")
                {
                    if (columnList == string.Empty)
                    {
                        columnList = ddSearch.Items[j].Value.Substring(1) + " [" + ddSearch.Items[j].Text + "]";
                    }
                    else
                    {
                        columnList = columnList + ", " + ddSearch.Items[j].Value.Substring(1) + " [" + ddSearch.Items[j].Text + "]";
                    }
                }
            }

            // Adds SrNo, a row number in TableOrderBy order, which the grid's hidden second column
            // carries for selecting rows.
            String strexpr = "SELECT * FROM (SELECT row_number() OVER (ORDER BY " + TableOrderBy + ") SrNo, " + columnList + " FROM " + TableName + ") " + TableName;
            if (txtSearch.Text != string.Empty && ddSearch.SelectedValue != "--Select--")
            {

                strexpr = strexpr + " WHERE [" + ddSearch.SelectedItem.Text + "]";
                // A leading "n" marks a numeric column; a value that is not numeric stops the
                // search and reloads the current record instead.
                if (ddSearch.SelectedValue.Substring(0, 1) == "n")
                {
                    if (FunctionClassObj.IsDecimal(txtSearch.Text.Trim()) == false)
                    {
                        Master.DisplayError("Search Value should be Numeric");
                        currentPosition = Convert.ToInt32(lblCurrentPosition.Text);
                        GetData();
                        DisplayData();
                        txtSearch.Focus();
                        return;
                    }
                }

                if (Search_Opr1.SelectedValue == "Start With")
                {
                    strexpr = strexpr + " Like '" + txtSearch.Text.Trim().Replace("'", "") + "%' ";
                }
                else if (Search_Opr1.SelectedValue == "End With")
                {
                    strexpr = strexpr + " Like '%" + txtSearch.Text.Trim().Replace("'", "") + "' ";
                }
                else if (Search_Opr1.SelectedValue == "Like")
                {
                    strexpr = strexpr + " Like '%" + txtSearch.Text.Trim().Replace("'", "") + "%' ";
                }
                else
                {
                    // Any other operator value is placed straight after the column, so a value
                    // such as "=" gives "[Y]= 'v' ".
                    strexpr = strexpr + Search_Opr1.SelectedValue + " '" + txtSearch.Text.Trim().Replace("'", "") + "' ";
                }

                if (ddSearch1.SelectedValue != "--Select--")
                {
                    // The radio list value joins the two conditions and is placed right after the
                    // first condition's trailing space.
                    strexpr = strexpr + RadioButtonList1.SelectedValue + " [" + ddSearch1.SelectedItem.Text + "]";
                    if (ddSearch1.SelectedValue.Substring(0, 1) == "n")
                    {
                        if (FunctionClassObj.IsDecimal(txtSearch1.Text.Trim()) == false)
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
                    {
                        strexpr = strexpr + " Like '" + txtSearch1.Text.Trim().Replace("'", "") + "%' ";
                    }
                    else if (Search_Opr2.SelectedValue == "End With")
                    {
                        strexpr = strexpr + " Like '%" + txtSearch1.Text.Trim().Replace("'", "") + "' ";
                    }
                    else if (Search_Opr2.SelectedValue == "Like")
                    {
                        strexpr = strexpr + " Like '%" + txtSearch1.Text.Trim().Replace("'", "") + "%' ";
                    }
                    else
                    {
                        strexpr = strexpr + Search_Opr2.SelectedValue + " '" + txtSearch1.Text.Trim().Replace("'", "") + "' ";
                    }
                }
            }

            dtTemp = FunctionClassObj.GetData(strexpr);
            // With no matches, the grid is bound empty and the previous position and mode are
            // kept.
            if (dtTemp.Rows.Count == 0)
            {
                Master.DisplayError("No Record Found.");
                dgvSearchGrid.DataSource = dtTemp;
                dgvSearchGrid.DataBind();
            }
            else
            {
                // With matches, the position moves to the first row's SrNo and the mode becomes
                // Edit.
                lblCurrentPosition.Text = dtTemp.Rows[0]["SrNo"].ToString();
                lblMode.Text = "Edit";
                dgvSearchGrid.DataSource = dtTemp;
                dgvSearchGrid.DataBind();
            }
            // Loads and shows the record at the resulting position, whether or not the search
            // found rows.
            currentPosition = Convert.ToInt32(lblCurrentPosition.Text);
            GetData();
            DisplayData();

            TabContainer1.ActiveTabIndex = 1;
        }
        catch (Exception Ex)
        {
            // Any failure in building or running the query is shown as a page error, and the tab
            // is left unchanged.
            Master.DisplayError(Ex.Message);
        }
    }
    protected void dgvSearchGrid_ItemCommand(object source, DataGridCommandEventArgs e)
    {
        if (e.CommandName == "Edit")
        {
            // Cell 1 holds SrNo, the row's place in TableOrderBy order, which becomes the position
            // used to load the record onto the form tab.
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
        // SrNo stays in the grid so row commands can read it, but it is hidden from view.
        e.Item.Cells[1].Visible = false;
    }
    protected void printButton_Click(object sender, ImageClickEventArgs e)
    {
        // Column 0 is hidden before rendering, so the printed output leaves it out; the rendered
        // HTML is passed through the session.
        dgvSearchGrid.Columns[0].Visible = false;        
        StringWriter stringWrite = new StringWriter();
        System.Web.UI.HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
        dgvSearchGrid.RenderControl(htmlWrite);
        Session["PrintMe"] = stringWrite.ToString();
        ScriptManager.RegisterClientScriptBlock(this, GetType(), "", "PrintOpen()", true);
    }
    protected void printExcel_Click(object sender, ImageClickEventArgs e)
    {
        // Column 0 is hidden here as well, so the exported file leaves it out.
        dgvSearchGrid.Columns[0].Visible = false;        
        ExportData(dgvSearchGrid, "DIDGroupName.xls", "Excel");
    }
    protected void printWord_Click(object sender, ImageClickEventArgs e)
    {
        dgvSearchGrid.Columns[0].Visible = false;        
        ExportData(dgvSearchGrid, "DIDGroupName.doc", "Word");
    }

}
