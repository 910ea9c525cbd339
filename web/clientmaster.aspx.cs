/*
 * Backs a client maintenance page: a form tab edits one row of Client_Master, and a search tab
 * lists matching rows in a grid. Hidden labels such as lblMode, lblRowId, lblUniqueId,
 * lblCurrentPosition and the three rights labels carry state across postbacks, and Page_Load
 * restores currentPosition from one of them on every request. Toolbar handlers pass command names
 * to MyButtonClick, and MyRefresh handles those same names by checking rights, running insert,
 * update or delete SQL, re-running the search and redisplaying the current row. The mode text in
 * lblMode ("Add", "Edit" or empty) decides which buttons ButtonEnableDisable enables.
 */
using System;


using System.IO;

using System.Data;
using System.Data.SqlClient;


using System.Web;
using System.Web.Security;

using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class ClientMaster : MyDataPage
{
    /// <summary>
    /// Gives typed access to the master page so DisplayError, DisplayMessage and registerpostback
    /// can be called directly; the cast throws if the page runs under a master of another type.
    /// </summary>
    public new Administrator_MasterPage Master
    { get { return ((Administrator_MasterPage)base.Master); } }
    
    protected void Page_Load(object sender, EventArgs e)
    {
        // Both values are set on every request because searchRecords, SaveCheck and the save SQL
        // build their statements from them.
        TableName = "Client_Master";
        TableOrderBy = "Client_Name";
        // The label must always hold an integer, since Convert.ToInt32 throws on empty or
        // non-numeric text.
        currentPosition = Convert.ToInt32(lblCurrentPosition.Text);

        if (!Page.IsPostBack)
        {
            // Rights are written into the three hidden labels by ref, and later checks compare
            // their text with "False".
            IsAuthenticatedUser(Path.GetFileName(HttpContext.Current.Request.Url.AbsolutePath),Path.GetFileNameWithoutExtension(HttpContext.Current.Request.Url.AbsolutePath),Convert.ToString(Session["UserId"]),ref lblAddRight,ref lblEditRight,ref lblDelRight);
            searchRecords();
            // When the first search finds nothing, mode is blanked so only the Add button stays
            // enabled.
            if (dtMain.Rows.Count <= 0)
            {
                lblMode.Text = "";
            }
        }
        // The export buttons are registered with the master on every request, postbacks included.
        Master.registerpostback(this.printExcel);
        Master.registerpostback(this.printWord);
        // Runs last so the buttons reflect whatever mode the search or ClearData left behind.
        ButtonEnableDisable(lblMode.Text);
    }

    /// <summary>
    /// Shows only row 0 of dtMain, so callers call GetData after changing currentPosition and
    /// before calling this; an empty table falls through to ClearData and so into Add mode.
    /// </summary>
    public override void DisplayData()
    {
        if (dtMain.Rows.Count > 0)
        {
            // Unique Is
            lblUniqueId.Text = dtMain.Rows[0]["Client_Id"].ToString();
            Client_Name.Text = dtMain.Rows[0]["Client_Name"].ToString();
            Address.Text = dtMain.Rows[0]["Client_Address"].ToString();
            Contact_No.Text = dtMain.Rows[0]["Contact_No"].ToString();
            Email_Id.Text = dtMain.Rows[0]["Email_Id"].ToString();

            // SelectValue chooses the list item matching the stored column value.
            FunctionClassObj.SelectValue(ref Country, dtMain.Rows[0]["Country"].ToString());
            FunctionClassObj.SelectValue(ref Time_Zone, dtMain.Rows[0]["Time_Zone"].ToString());
            FunctionClassObj.SelectValue(ref ClientIsActive, dtMain.Rows[0]["ClientIsActive"].ToString());
            // row_id is kept for the timestamp check in SaveCheck and for rowId before a delete.
            lblRowId.Text = dtMain.Rows[0]["row_id"].ToString();
        }
        else
        {
            ClearData();
        }
    }

    /// <summary>
    /// Besides emptying the fields, this always switches the page to Add mode and the form tab,
    /// including when it is reached from a tab change or an empty DisplayData.
    /// </summary>
    public override void ClearData()
    {
        lblUniqueId.Text = Client_Name.Text = Address.Text = Contact_No.Text = Email_Id.Text = string.Empty ;
        ClientIsActive.SelectedIndex = Country.SelectedIndex = Time_Zone.SelectedIndex = 0;
        TabContainer1.ActiveTabIndex = 0;
        lblMode.Text = "Add";
    }

    /// <summary>
    /// Early returns skip the final ButtonEnableDisable call, so buttons keep their previous state
    /// after a refused action.
    /// </summary>
    public override void MyRefresh(string command)
    {
        switch (command)
        {
            case "Add":
                // Only the exact text "False" blocks an action; any other text, including empty,
                // lets it through.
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
                   Client_Name.Focus();
               }
               break;
            case "Delete":
                if (lblDelRight.Text == "False")
                {
                    Master.DisplayError("Access Denied.");
                    return;
                }
                // rowId is set from the label before the base delete runs; the label must hold an
                // integer.
                rowId = Convert.ToInt32(lblRowId.Text);
                // Deleting is refused while the search tab (index 1) is showing.
                if (TabContainer1.ActiveTabIndex != 1)
                {
                    // An empty or zero Client_Id means no record is loaded.
                    if (FunctionClassObj.StringToInt(lblUniqueId.Text) <= 0)
                    {
                        Master.DisplayError("Select record for deletion !!");
                        return;
                    }
                    // Five tables are checked in turn, and the first one that still references the
                    // client stops the delete with its own message.
                    if (FunctionClassObj.ExecuteScalar("SELECT COUNT(*) FROM Group_Master Where Client_Id=" + lblUniqueId.Text) > 0)
                    {
                        Master.DisplayError("You can't delete This client because it is used in Group Master !");
                        return;
                    }
                    if (FunctionClassObj.ExecuteScalar("SELECT COUNT(*) FROM User_Master Where Client_Id=" + lblUniqueId.Text) > 0)
                    {
                        Master.DisplayError("You can't delete This client because it is used in User Master!");
                        return;
                    }
                    if (FunctionClassObj.ExecuteScalar("SELECT COUNT(*) FROM Site_Master Where Client_Id=" + lblUniqueId.Text) > 0)
                    {
                        Master.DisplayError("You can't delete This client because it is used in Site Master!");
                        return;
                    }
                    if (FunctionClassObj.ExecuteScalar("SELECT COUNT(*) FROM Field_Master Where Client_Id=" + lblUniqueId.Text) > 0)
                    {
                        Master.DisplayError("You can't delete This client because it is used in Field Master!");
                        return;
                    }
                    if (FunctionClassObj.ExecuteScalar("SELECT COUNT(*) FROM Device_Master Where Client_Id=" + lblUniqueId.Text) > 0)
                    {
                        Master.DisplayError("You can't delete This client because it is used in Device Master!");
                        return;
                    }
                    // The actual delete is handed to the base MyRefresh with the same command.
                    base.MyRefresh(command);
                    Master.DisplayMessage("Record deleted sucessfully!!");
                    // Client_Name still shows the deleted client here because the form has not
                    // been redisplayed yet.
                    base.AddUserLog("Client " + Client_Name.Text + " Deleted.");
                    // When no row remains, mode, row id and position are reset; searchRecords runs
                    // afterwards in either case and may set them again.
                    if (dtMain.Rows.Count == 0)
                    {
                        lblMode.Text = "";
                        lblRowId.Text = "0";
                        lblCurrentPosition.Text = "0";
                        Master.DisplayError("No More Record to Delete");
                    }
                    searchRecords();

                }
                else
                {
                    Master.DisplayError("Select record for deletion !!");
                    return;
                }

                break;
            case "Save":
                // Save does nothing when no mode is active, for example after an empty search.
                if (lblMode.Text == "")
                {
                    return;
                }
                // Add and Edit are gated by separate rights.
                if ((lblMode.Text == "Add" && lblAddRight.Text == "False") || (lblMode.Text == "Edit" && lblEditRight.Text == "False"))
                {
                    Master.DisplayError("Access Denied.");
                    return;
                }
                if (!SaveCheck())
                {
                    return;
                }
                if (lblMode.Text == "Add")
                {
                    // The INSERT and SELECT SCOPE_IDENTITY() run as one batch, so the new
                    // Client_Id comes back and is stored for the position lookup below; single
                    // quotes are removed and text trimmed, so " O'Neil " is saved as "ONeil".
                    lblUniqueId.Text = FunctionClassObj.ExecuteScalarString("INSERT INTO " + TableName + " (Client_Name,Client_Address,Contact_No,Email_Id,Country,Time_Zone,ClientIsActive) Values('" + Client_Name.Text.Replace("'", "").Trim() + "','" + Address.Text.Replace("'", "").Trim() + "','" + Contact_No.Text.Replace("'", "").Trim() + "','" + Email_Id.Text.Replace("'", "").Trim() + "','" + Country.SelectedValue + "','" + Time_Zone.SelectedValue + "','" + ClientIsActive.SelectedValue + "');SELECT SCOPE_IDENTITY()");
                    AddUserLog("Client " + Client_Name.Text + " Added.");
                }
                else
                {
                    // The update is keyed by the Client_Id held in lblUniqueId and uses the same
                    // quote stripping as the insert.
                    FunctionClassObj.ExecuteCommand("UPDATE " + TableName + " SET Client_Name = '" + Client_Name.Text.Replace("'", "").Trim() + "',Client_Address='" + Address.Text.Replace("'", "").Trim() + "',Contact_No='" + Contact_No.Text.Replace("'", "").Trim() + "',Email_Id='" + Email_Id.Text.Replace("'", "").Trim() + "',Country='" + Country.SelectedValue + "',Time_Zone='" + Time_Zone.SelectedValue + "',ClientIsActive='" + ClientIsActive.SelectedValue + "' WHERE Client_Id = '" + lblUniqueId.Text + "'");
                    AddUserLog("Client " + Client_Name.Text + " Saved.");
                }

                Master.DisplayMessage("Record saved sucessfully!!");
                // Finds the saved row's 1-based position with the same row_number ordering that
                // searchRecords uses for SrNo; with names Alpha, Beta and Gamma, saving Beta gives
                // 2.
                int savedPosition = FunctionClassObj.ExecuteScalar("SELECT row_no FROM (SELECT *,row_number() Over (Order By " + TableOrderBy + ") AS row_no FROM " + TableName + ") AS " + TableName + " WHERE Client_Id = '" + lblUniqueId.Text.Trim().Replace("'", "") + "'");
                searchRecords();
                // searchRecords moves the position to the first listed row, so the saved position
                // is restored afterwards and the row is reloaded and shown.
                currentPosition = savedPosition;
                lblCurrentPosition.Text = Convert.ToString(currentPosition);
                lblMode.Text = "Edit";
                GetData(); // Refill Data
                DisplayData(); // Fill Data to Controls
                break;
            case "Cancel":
                // Mode follows whether a row is loaded, and then the search tab is shown again.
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
            // Navigation commands only store currentPosition back in the label so the next
            // Page_Load reads it.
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
    /// Rejects the save when an edited row's timestamp check fails or when another record already
    /// uses the name; the name is compared after the same quote stripping and trimming used when
    /// saving.
    /// </summary>
    private Boolean SaveCheck()
    {
        // The label must hold an integer; in Add mode it is the value left by the last displayed
        // row or reset.
        rowId = Convert.ToInt32(lblRowId.Text);

        if (lblMode.Text == "Edit")
        {
            if (FunctionClassObj.CheckTimeStamp(TableName, rowId) == false)
            {
                Master.DisplayError("Record already Edited/Deleted by some other user.");
                return false;
            }
        }
        if (FunctionClassObj.CheckExisting(TableName, "Client_Name = '" + Client_Name.Text.Replace("'", "").Trim() + "'", lblMode.Text, rowId))
        {
            Master.DisplayError("Client Name already Exists");
            Client_Name.Focus();
            return false;
        }
        return true;
    }
    
    /// <summary>
    /// Each toolbar handler forwards a command name that MyRefresh handles.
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
    /// Add enables only Save and Cancel, Edit enables all four, and any other text, including
    /// empty, enables only Add.
    /// </summary>
    public void ButtonEnableDisable(string Mode)
    {
        switch (Mode)
        {
            case "Add":
                imgBtnSave.Enabled = imgBtnCancel.Enabled =  true;
                imgBtnAdd.Enabled = imgBtnDelete.Enabled = false;
                break;

            case "Edit":
                imgBtnSave.Enabled = imgBtnCancel.Enabled =imgBtnAdd.Enabled = imgBtnDelete.Enabled = true;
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
    /// The second criterion's validator is active only while a second search field is chosen.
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
    /// Opening the search tab clears the filter text and lists every row; any other tab clears the
    /// form into Add mode.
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
    /// Each ddSearch item value holds a one-character type flag followed by a column name, and the
    /// item text becomes the column alias; the value "nContact_No" with text "Contact No" adds
    /// "Contact_No [Contact No]".
    /// </summary>
    public void searchRecords()
    {
        try
        {

            string strFields = string.Empty;
            for (int i = 0; i < ddSearch.Items.Count; i++)
            {
                if (ddSearch.Items[i].Value != "--Select--")
                {
                    if (strFields == string.Empty)
                    {
                        strFields = ddSearch.Items[i].Value.Substring(1) + " [" + ddSearch.Items[i].Text + "]";
                    }
                    else
                    {
                        strFields = strFields + ", " + ddSearch.Items[i].Value.Substring(1) + " [" + ddSearch.Items[i].Text + "]";
                    }
                }
            }


            // SrNo is numbered over the whole table before any WHERE filter, so each listed row
            // keeps its position in the full sorted table, which is the number used as
            // currentPosition.
            string strSql = "SELECT * " +
                                "FROM (SELECT row_number() OVER (ORDER BY " + TableOrderBy + ") SrNo, " + strFields + " FROM " + TableName + ") " + TableName;

            // A filter is applied only when both the text and a search field are set.
            if (txtSearch.Text != string.Empty && ddSearch.SelectedValue != "--Select--")
            {
                // The bracketed alias is valid here because the outer query reads the derived
                // table's aliased columns.
                strSql = strSql + " WHERE [" + ddSearch.SelectedItem.Text + "]";

                // A field flagged "n" needs a numeric value; otherwise the current row is reloaded
                // and the search stops.
                if (ddSearch.SelectedValue.Substring(0, 1) == "n" && FunctionClassObj.IsDecimal(txtSearch.Text.Trim()) == false) // For Non Numeric and Not Empty
                {
                    Master.DisplayError("Search Value should be Numeric");
                    currentPosition = Convert.ToInt32(lblCurrentPosition.Text);
                    GetData();
                    DisplayData();
                    txtSearch.Focus();
                    return ;
                }


                // "Start With" gives 'x%', "End With" gives '%x' and "Like" gives '%x%'; any other
                // selected value is used as the comparison operator itself, so "=" yields [Name]=
                // 'x'.
                if (Search_Opr1.SelectedValue == "Start With")
                {
                    strSql = strSql + " Like '" + txtSearch.Text.Trim().Replace("'", "") + "%' ";
                }
                else if (Search_Opr1.SelectedValue == "End With")
                {
                    strSql = strSql + " Like '%" + txtSearch.Text.Trim().Replace("'", "") + "' ";
                }
                else if (Search_Opr1.SelectedValue == "Like")
                {
                    strSql = strSql + " Like '%" + txtSearch.Text.Trim().Replace("'", "") + "%' ";
                }
                else
                {
                    strSql = strSql + Search_Opr1.SelectedValue + " '" + txtSearch.Text.Trim().Replace("'", "") + "' ";
                }

                // The second criterion applies only together with the first and is joined by the
                // value selected in RadioButtonList1.
                if (ddSearch1.SelectedValue != "--Select--")
                {

                    strSql = strSql + RadioButtonList1.SelectedValue + " [" + ddSearch1.SelectedItem.Text + "]";
                    // Same numeric check as above, applied to the second value.
                    if (ddSearch1.SelectedValue.Substring(0, 1) == "n" && FunctionClassObj.IsDecimal(txtSearch1.Text.Trim()) == false) // For Non Numeric and Not Empty
                    {
                        Master.DisplayError("Search Value should be Numeric");
                        currentPosition = Convert.ToInt32(lblCurrentPosition.Text);
                        GetData();
                        DisplayData();
                        txtSearch1.Focus();
                        return ;
                    }


                    if (Search_Opr2.SelectedValue == "Start With")
                    {
                        strSql = strSql + " Like '" + txtSearch1.Text.Trim().Replace("'", "") + "%' ";
                    }
                    else if (Search_Opr2.SelectedValue == "End With")
                    {
                        strSql = strSql + " Like '%" + txtSearch1.Text.Trim().Replace("'", "") + "' ";
                    }
                    else if (Search_Opr2.SelectedValue == "Like")
                    {
                        strSql = strSql + " Like '%" + txtSearch1.Text.Trim().Replace("'", "") + "%' ";
                    }
                    else
                    {
                        strSql = strSql + Search_Opr2.SelectedValue + " '" + txtSearch1.Text.Trim().Replace("'", "") + "' ";
                    }
                }
            }
            dtTemp = FunctionClassObj.GetData(strSql);
            // With no rows, the label keeps its old position, so the reload below shows that
            // position again.
            if (dtTemp.Rows.Count == 0) //When No Data Found
            {
                Master.DisplayError("No Record Found.");
                dgvSearchGrid.DataSource = dtTemp;
                dgvSearchGrid.DataBind();
            }
            else
            {
                // With results, the form moves to the first listed row's SrNo and into Edit mode.
                lblCurrentPosition.Text = dtTemp.Rows[0]["SrNo"].ToString();
                lblMode.Text = "Edit";
                dgvSearchGrid.DataSource = dtTemp;
                dgvSearchGrid.DataBind();
            }
            currentPosition = Convert.ToInt32(lblCurrentPosition.Text);
            GetData();
            DisplayData();
            // The search tab is always shown after a successful search.
            TabContainer1.ActiveTabIndex = 1;


        }
        catch (Exception ex)
        {
            // Any error during the search is shown through the master instead of being raised.
            Master.DisplayError(ex.Message);
        }
    }
    /// <summary>
    /// Cell 1 holds the row's SrNo, which is hidden in ItemDataBound; it becomes the current
    /// position, and the row is loaded into the form tab in Edit mode.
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
        // Runs for every item, including the header, so the SrNo column never shows.
        e.Item.Cells[1].Visible = false;
    }
    /// <summary>
    /// Hides the first grid column, renders the grid's HTML into Session["PrintMe"], and registers
    /// a client call to PrintOpen; the column stays hidden for the rest of this request.
    /// </summary>
    protected void printButton_Click(object sender, ImageClickEventArgs e)
    {
        dgvSearchGrid.Columns[0].Visible = false;
            StringWriter stWrite = new StringWriter();
            HtmlTextWriter htmlWrite = new HtmlTextWriter(stWrite);
            dgvSearchGrid.RenderControl(htmlWrite);
            Session["PrintMe"] = stWrite.ToString();
            ScriptManager.RegisterClientScriptBlock(this, GetType(), "", "PrintOpen()", true);
    }
   /// <summary>
   /// Hides the first grid column and hands the grid to ExportData with an Excel file name.
   /// </summary>
   protected void printExcel_Click(object sender, ImageClickEventArgs e)
    {
         dgvSearchGrid.Columns[0].Visible = false;        
        ExportData(dgvSearchGrid, "DIDGroupName.xls", "Excel");
   }
   /// <summary>
   /// Hides the first grid column and hands the grid to ExportData with a Word file name.
   /// </summary>
   protected void printWord_Click(object sender, ImageClickEventArgs e)
    {
         dgvSearchGrid.Columns[0].Visible = false;
        ExportData(dgvSearchGrid, "DIDGroupName.doc", "Word");
    }
}
