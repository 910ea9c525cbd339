/*
 * Maintains user accounts in User_Master. The page has a form tab, a grid of rights per form, and
 * a search tab at index 2. Page_Load sets the table name and sort column and restores the current
 * position. On first load it also fills the add/edit/delete rights labels and runs searchRecords.
 * Toolbar buttons pass a command string to MyButtonClick, and MyRefresh handles it. DisplayData
 * fills the form from row 0 of dtMain. Labels carry mode, ids and position across postbacks, and
 * edits to the rights grid live in a ViewState DataTable ("dtUserRights") that SaveCheck validates
 * and Save writes.
 */
using System;
using System.Data;
using System.IO;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class UserMaster : MyDataPage
{
    /// <summary>
    /// Scratch reference reused by the checkbox handlers to reach each row's checkbox; it holds
    /// nothing between requests.
    /// </summary>
    private CheckBox chk;

    protected void Page_Load(object sender, EventArgs e)
    {
        // Set on every request before anything else, because search, save and the row-number
        // lookup all build their SQL from TableName and TableOrderBy.
        TableName = "User_Master";
        TableOrderBy = "User_Name";

        // The label is what survives postbacks, so the position is reread from it each time; it
        // must hold an integer string or Convert.ToInt32 throws.
        currentPosition = Convert.ToInt32(lblCurrentPosition.Text);
        if (!IsPostBack)
        {
            // Passes the page file name with and without extension and the session UserId; the
            // three rights labels are filled by ref and later compared with "False" in MyRefresh.
            IsAuthenticatedUser(Path.GetFileName(HttpContext.Current.Request.Url.AbsolutePath), Path.GetFileNameWithoutExtension(HttpContext.Current.Request.Url.AbsolutePath), Convert.ToString(Session["UserId"]), ref lblAddRight, ref lblEditRight, ref lblDelRight);
            // Only active clients are listed, sorted by name; this binding happens once, on first
            // load.
            FunctionClassObj.BindDropDown(ref Client, "SELECT CLIENT_ID,CLIENT_NAME FROM Client_Master Where ClientISActive=1 ORDER BY CLIENT_NAME");
            
            searchRecords();
            // With an empty dtMain the mode is blanked, so ButtonEnableDisable below takes its
            // default case and only Add stays enabled.
            if (dtMain.Rows.Count <= 0)
            {
                lblMode.Text = "";
            }
        }
        // Registered on every request, not only the first load.
        Master.registerpostback(printExcel);
        Master.registerpostback(printWord);
        // Button state is recomputed from lblMode on every request.
        ButtonEnableDisable(lblMode.Text);
    }

    /// <summary>
    /// Fills the form from row 0 of dtMain but never shows the admin row. If row 0 is named ADMIN
    /// in any letter case and more than one user exists, it moves on with "Next". If admin is the
    /// only user, the form is cleared and the mode blanked.
    /// </summary>
    public override void DisplayData()
    {
        if (dtMain.Rows.Count > 0)
        {
            if (dtMain.Rows[0]["User_Name"].ToString().ToUpper() != "ADMIN")
            {
                lblUniqueId.Text = dtMain.Rows[0]["User_Id"].ToString();
                User_Name.Text = dtMain.Rows[0]["User_Name"].ToString();

                // row_id, not User_Id, is what SaveCheck passes to CheckTimeStamp and
                // CheckExisting.
                lblRowId.Text = dtMain.Rows[0]["row_id"].ToString();
                FunctionClassObj.SelectValue(ref Client, dtMain.Rows[0]["Client_Id"].ToString());
                Email_Id.Text = dtMain.Rows[0]["Email_Id"].ToString();
                Contact_No.Text = dtMain.Rows[0]["Contact_No"].ToString();
                // The stored password is decrypted with the same passphrase that Save and the
                // password reset use, then converted to VARCHAR for display.
                TxtPwd.Text = FunctionClassObj.ExecuteScalarString("SELECT CONVERT(VARCHAR,DECRYPTBYPASSPHRASE('PASSPHRASE_PLACEHOLDER',user_pwd)) FROM User_Master WHERE User_Id="+lblUniqueId.Text);
                
                // Must run after lblUniqueId is set, because its query filters on that id.
                UserRights();
                // Groups are bound for the client selected just above, and only then are the
                // user's own groups selected from that list; a group that belongs to another
                // client has no item to select.
                FunctionClassObj.BindListBox(ref User_Group, "Select Group_ID,Group_Name FROM Group_Master Where GroupISActive=1 AND Client_Id=" + Client.SelectedValue + " ORDER BY Group_Name");
                FunctionClassObj.SelectListBoxWithCmd(ref User_Group, "SELECT Group_ID FROM User_Group WHERE User_Id=" + lblUniqueId.Text);
                
            }
            else
            {
                // A count above 1 means at least one non-admin user exists to move to.
                if (FunctionClassObj.ExecuteScalar("SELECT Count(*) NoOfUser FROM User_Master") > 1)
                {
                    MyButtonClick("Next");
                }
                else
                {
                    ClearData();
                    lblMode.Text = "";
                }
            }
        }
        else
        {
                ClearData();
        }


    }
    /// <summary>
    /// Builds one row per Menu_Master form. Forms with no Rights_Master row for this user get
    /// 'False' for all four flags; the rest take their stored flags. The UNION is sorted by form
    /// description, kept in ViewState as the copy that is edited and saved, and bound to gvRights.
    /// After ClearData the id is "0", so every form shows all False unless Rights_Master has rows
    /// for user 0.
    /// </summary>
    public void UserRights()
    {
        string strQuery;
        strQuery = "SELECT Form_Id,Menu_Name Form_Desc,'False' Form_Open,'False' Form_Update,'False' Form_Insert,'False' Form_Delete FROM Menu_Master "
                    + "WHERE Form_Id NOT IN (SELECT Form_Id FROM Rights_Master WHERE User_Id = '"+lblUniqueId.Text+"') "
                    + "UNION "
                    + "SELECT Menu_Master.Form_Id,Menu_Master.Menu_Name Form_Desc,Rights_Master.Form_Open,Rights_Master.Form_Update,Rights_Master.Form_Insert,Rights_Master.Form_Delete "
                    + "FROM Rights_Master "
                    + "JOIN Menu_Master ON Rights_Master.Form_Id = Menu_Master.Form_Id "
                    + "WHERE Rights_Master.User_Id = '" + lblUniqueId.Text + "' "
                    + "ORDER BY Form_Desc";
        dtTemp = FunctionClassObj.GetData(strQuery);
        // When the query returns nothing, the grid and the ViewState table keep their earlier
        // contents.
        if (dtTemp.Rows.Count > 0)
        {
            ViewState["dtUserRights"] = dtTemp;
            gvRights.DataSource = dtTemp;
            gvRights.DataBind();
            // Each header box is ticked only when the number of this user's rows with that flag
            // 'True' equals the total number of forms. For example, with 12 forms and 12 open
            // rows, chkOpenAll is checked. Otherwise the box is left as it is.
            Int32 totalForm = FunctionClassObj.ExecuteScalar("SELECT Count(Form_Id)  totalForm FROM Menu_Master");
            //Open rights
            Int32 openRights = FunctionClassObj.ExecuteScalar("SELECT Count(Form_Open) openRights FROM Rights_Master WHERE Form_Open = 'True' and User_Id = " + lblUniqueId.Text);
            if (totalForm == openRights)
            {
                ((CheckBox)gvRights.HeaderRow.FindControl("chkOpenAll")).Checked = true;
            }
            //Insert Rights
            Int32 insertRights = FunctionClassObj.ExecuteScalar("SELECT Count(Form_Insert) insertRights FROM Rights_Master WHERE Form_Insert = 'True' AND User_Id = " + lblUniqueId.Text);
            if (totalForm == insertRights)
            {
                ((CheckBox)gvRights.HeaderRow.FindControl("chkInsertAll")).Checked = true;
            }
            //Update Rights
            Int32 updateRights = FunctionClassObj.ExecuteScalar("SELECT Count(Form_Update) updateRights FROM Rights_Master WHERE Form_Update = 'True' AND User_Id = " + lblUniqueId.Text);
            if (totalForm == updateRights)
            {
                ((CheckBox)gvRights.HeaderRow.FindControl("chkUpdateAll")).Checked = true;
            }
            //Delete Rights
            Int32 deleteRights = FunctionClassObj.ExecuteScalar("SELECT Count(Form_Delete) deleteRights FROM Rights_Master WHERE Form_Delete = 'True' AND User_Id = " + lblUniqueId.Text);
            if (totalForm == deleteRights)
            {
                ((CheckBox)gvRights.HeaderRow.FindControl("chkDeleteAll")).Checked = true;
            }
            // Select-all needs all four counts to equal the form total.
            chkSelectAll.Checked = (totalForm == openRights && totalForm == insertRights && totalForm == updateRights && totalForm == deleteRights);
        }
    }
    /// <summary>
    /// Resets the form for a new entry and rebuilds an all-False rights grid for id "0".
    /// </summary>
    public override void ClearData()
    {
        lblUniqueId.Text = User_Name.Text = Contact_No.Text = TxtPwd.Text = Email_Id.Text = string.Empty;
        // The "0" replaces the empty string just set, because UserRights and the Delete check
        // treat the id as a number.
        lblUniqueId.Text = "0";
        UserRights();
        lblMode.Text = "Add";
        // An index of -1 clears the selection in both the client list and the group list.
        Client.SelectedIndex = User_Group.SelectedIndex= -1;
        TabContainer1.ActiveTabIndex = 0;
        ButtonEnableDisable(lblMode.Text);
    }

    /// <summary>
    /// Acts on the toolbar command, checking the rights labels first. Add and Save go through
    /// cancel() when access is denied, while Delete only shows the error.
    /// </summary>
    public override void MyRefresh(string command)
    {
        if (command == "Add")
        {
            // Only the exact text "False" denies; any other label text allows the action.
            if(lblAddRight.Text=="False")
            {
                Master.DisplayError("Access Denied.");
                cancel();
                return;
            }
            lblMode.Text = "Add";
            ClearData();
            User_Name.Focus();
        }
        else if (command == "Delete")
        {
            if (lblDelRight.Text == "False")
            {
                Master.DisplayError("Access Denied.");
                return;
            }
             // Parsed before the checks that follow, so lblRowId must hold an integer.
             rowId = Convert.ToInt32(lblRowId.Text);
             // Deletion is allowed only from the form tab, index 0.
             if (TabContainer1.ActiveTabIndex > 0)
             {
                 Master.DisplayError("Select record for deletion !!");
                 return;
             }
            //return if user id is blank
            if (FunctionClassObj.StringToInt(lblUniqueId.Text) <= 0)
            {
                Master.DisplayError("Select record for deletion !!");
                return;
            }
            // The base delete runs first. Rights and group rows are then removed under the same
            // User_Id, which lblUniqueId still holds, as User_Name still holds the name written to
            // the log.
            base.MyRefresh("Delete");
            FunctionClassObj.ExecuteCommand("DELETE Rights_Master WHERE User_Id = " + lblUniqueId.Text);
            FunctionClassObj.ExecuteCommand("Delete FROM User_Group WHERE User_Id=" + lblUniqueId.Text);
            Master.DisplayMessage("Record deleted sucessfully!!");
            
            searchRecords();
            AddUserLog("User Name " + User_Name.Text + " Deleted.");

            // Once the search returns no rows, mode, row id and position are reset so nothing
            // stale can be deleted.
            if (dtMain.Rows.Count == 0)
            {
                lblMode.Text = "";
                lblRowId.Text = "0";
                lblCurrentPosition.Text = "0";
                Master.DisplayError("No More Record to Delete");
            }
        }

        else if (command == "Save")
        {
            // Which right is checked depends on the current mode: Add needs the add right, Edit
            // needs the edit right.
            if ((lblMode.Text == "Add" && lblAddRight.Text == "False") || (lblMode.Text == "Edit" && lblEditRight.Text == "False"))
            {
                Master.DisplayError("Access Denied.");
                cancel();
                return;
            }
            // A blank mode means no record is loaded or started, so Save does nothing.
            if (lblMode.Text != "")
            {
                if (!SaveCheck()) return;

                if (lblMode.Text == "Add")
                {
                    // SCOPE_IDENTITY in the same batch returns the new id, and storing it in
                    // lblUniqueId lets the rights and group inserts below use it. The user name
                    // has quotes removed, while the other text fields double them. Created_Date is
                    // UTC plus 10 hours.
                    lblUniqueId.Text = FunctionClassObj.ExecuteScalarString("INSERT INTO " + TableName + " (User_Name,User_Pwd,Email_Id,Contact_No,Created_Date,Client_Id,UserIsActive) Values('" + User_Name.Text.Replace("'", "").Trim() + "',EncryptByPassPhrase('PASSPHRASE_PLACEHOLDER','" + TxtPwd.Text.Trim().Replace("'", "''") + "'),'" + Email_Id.Text.Replace("'", "''").Trim() + "','" + Contact_No.Text.Replace("'", "''").Trim() + "',DATEADD(HOUR,10,GETUTCDATE()),'" + Client.SelectedValue + "','"+UserIsActive.SelectedValue+"');SELECT SCOPE_IDENTITY()");
                    AddUserLog("User Name " + User_Name.Text + " Added.");
                }
                else
                {
                    // Every column is rewritten, including the password, which is re-encrypted
                    // from TxtPwd.
                    FunctionClassObj.ExecuteCommand("UPDATE " + TableName + " SET User_Name = '" + User_Name.Text.Replace("'", "").Trim() + "',Email_Id='" + Email_Id.Text.Replace("'", "''").Trim() + "',Contact_No='" + Contact_No.Text.Replace("'", "''").Trim() + "',User_Pwd=EncryptByPassPhrase('PASSPHRASE_PLACEHOLDER','" + TxtPwd.Text.Replace("'", "''").Trim() + "'),Client_ID='" + Client.SelectedValue + "',UserIsActive='" + UserIsActive.SelectedValue + "' WHERE User_Id = '" + lblUniqueId.Text + "'");
                    AddUserLog("User Name " + User_Name.Text + " Saved.");
                }

                //Delete and insert user rights
                FunctionClassObj.ExecuteCommand("DELETE Rights_Master WHERE User_Id = " + lblUniqueId.Text);
                // Rights come from the ViewState table, not the grid, so only changes already
                // copied back by the checkbox handlers are saved; the user's rights are replaced
                // as a whole.
                dtTemp = (DataTable)ViewState["dtUserRights"];
                string strQuery = "";
                // Builds one SELECT list joined by UNION ALL. For forms 3 and 5 and user 7 it
                // gives " SELECT 3,7,'True',... UNION ALL SELECT 5,7,...". The values follow the
                // order Form_Id, User_Id, Open, Insert, Update, Delete, and with no column list
                // they map to Rights_Master columns by position.
                for (int i = 0; i < dtTemp.Rows.Count; i++)
                {
                    if (strQuery == "")
                    {
                        strQuery = strQuery + " SELECT " + dtTemp.Rows[i]["Form_Id"] + "," + lblUniqueId.Text + ",'" + dtTemp.Rows[i]["Form_Open"] + "','" + dtTemp.Rows[i]["Form_Insert"] + "','" + dtTemp.Rows[i]["Form_Update"] + "','" + dtTemp.Rows[i]["Form_Delete"] + "'";
                    }
                    else
                    {
                        strQuery = strQuery + " UNION ALL SELECT " + dtTemp.Rows[i]["Form_Id"] + "," + lblUniqueId.Text + ",'" + dtTemp.Rows[i]["Form_Open"] + "','" + dtTemp.Rows[i]["Form_Insert"] + "','" + dtTemp.Rows[i]["Form_Update"] + "','" + dtTemp.Rows[i]["Form_Delete"] + "'";
                    }
                }
                // An empty rights table skips the insert.
                if (strQuery != "")
                {
                    FunctionClassObj.ExecuteCommand("INSERT INTO Rights_Master " + strQuery);
                }
                //End
                FunctionClassObj.ExecuteCommand("Delete FROM User_Group WHERE User_Id=" + lblUniqueId.Text);
                // Group links are rebuilt from the list, inserting each selected item whose value
                // is not "0".
                foreach (ListItem groupItem in User_Group.Items)
                {
                    if (groupItem.Selected && groupItem.Value != "0")
                    {
                        FunctionClassObj.ExecuteCommand("INSERT INTO User_Group (User_Id,Group_Id) VALUES(" + FunctionClassObj.StringToInt(lblUniqueId.Text) + "," + groupItem.Value + ")");
                    }
                }
                Master.DisplayMessage("Record saved sucessfully!!");
                searchRecords();
                // Finds the saved user's number in the whole table sorted by TableOrderBy. This is
                // the same numbering that searchRecords exposes as SrNo, since both number all
                // rows before admin is filtered out.
                currentPosition = FunctionClassObj.ExecuteScalar("SELECT row_no FROM (SELECT *,row_number() Over (Order By " + TableOrderBy + ") AS row_no FROM " + TableName + ") AS " + TableName + " WHERE User_Id = '" + lblUniqueId.Text.Trim().Replace("'", "") + "'");
                lblCurrentPosition.Text = Convert.ToString(currentPosition);
                // After a successful save the record stays loaded in Edit mode.
                lblMode.Text = "Edit";
            }
            else
            {
                return;
            }
        }
        else if (command == "Cancel")
        {
            if (dtMain.Rows.Count > 0)
            {
                lblMode.Text = "Edit";
            }
            else
            {
                lblMode.Text = "";
            }
            // Cancel always switches to the search tab and reloads the list.
            TabContainer1.ActiveTabIndex = 2;
            searchRecords();
        }
        else if (command == "First" || command == "Next" || command == "Previous" || command == "Last")
        {
            // Copies currentPosition into the label so the new position survives the next
            // postback.
            lblCurrentPosition.Text = Convert.ToString(currentPosition);
        }

        ButtonEnableDisable(lblMode.Text);

    }

    /// <summary>
    /// Returns false, after showing the reason, on the first rule that fails. User id 1 can never
    /// be edited. An edited record must pass the timestamp check. The user name, with quotes
    /// removed as in Save, must not already exist. Every form with Insert, Update or Delete must
    /// also have Open.
    /// </summary>
    private bool SaveCheck()
    {
        rowId = Convert.ToInt32(lblRowId.Text);
        if (lblMode.Text == "Edit" && lblUniqueId.Text.Trim() == "1")
        {
            Master.DisplayError("Admin user can't be changed");
            return false;
        }
        if (lblMode.Text == "Edit")
        {
            if (!FunctionClassObj.CheckTimeStamp(TableName, rowId))
            {
                Master.DisplayError("Record already Edited/Deleted by some other user.");
                return false;
            }
        }
        if (FunctionClassObj.CheckExisting(TableName, "User_Name= '" + User_Name.Text.Replace("'", "").Trim() + "'", lblMode.Text, rowId))
        {
            Master.DisplayError("User Name already Exists");
            User_Name.Focus();
            return false;
        }
        dtTemp = (DataTable)ViewState["dtUserRights"];
        if (dtTemp.Rows.Count > 0)
        {
            for (int i = 0; i < dtTemp.Rows.Count; i++)
            {
                // Flags are compared as the strings "True" and "False". For example, a row with
                // Insert "True" and Open "False" fails and names that form.
                if (dtTemp.Rows[i]["Form_Insert"].ToString() == "True" || dtTemp.Rows[i]["Form_Update"].ToString() == "True" || dtTemp.Rows[i]["Form_Delete"].ToString() == "True")
                {
                    if (dtTemp.Rows[i]["Form_Open"].ToString() == "False")
                    {
                        Master.DisplayError("Open rights are must for Insert/Update/Delete rights for " + dtTemp.Rows[i]["Form_Desc"].ToString() );
                        return false;
                    }
                }
            }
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
    /// "Add" enables Save and Cancel only, and "Edit" enables all four buttons. Any other mode,
    /// including blank, enables only Add.
    /// </summary>
    public void ButtonEnableDisable(String Mode)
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
    /// The second search value becomes required only when a second field is chosen.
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

    protected void TabContainer1_ActiveTabChanged(object sender, EventArgs e)
    {
        // Opening the search tab clears the search text and relists every user.
        if (TabContainer1.ActiveTabIndex == 2)
        {
            txtSearch.Text = string.Empty;
            searchRecords();
        }
        // Opening the form tab starts a new blank entry.
        if (TabContainer1.ActiveTabIndex == 0)
        {
            ClearData();
        }
    }

    /// <summary>
    /// Lists users in dgvSearchGrid, filtered by up to two conditions, and sets lblCurrentPosition
    /// to the first result's SrNo. Any exception is shown as an error message.
    /// </summary>
    public void searchRecords()
    {
        try
	    {
        string SearchBy = string.Empty;
        for(int i = 0; i< ddSearch.Items.Count;i++)
        {
            if ( ddSearch.Items[i].Value != "--Select--"  )
            {
                if (SearchBy == string.Empty)
                {
                    SearchBy = ddSearch.Items[i].Value.Substring(1) + " [" + ddSearch.Items[i].Text + "]";
                }
                else
                {
                    SearchBy = SearchBy + ", " + ddSearch.Items[i].Value.Substring(1) + " [" + ddSearch.Items[i].Text + "]";
                }
            }
        }

        // The inner query numbers every user by TableOrderBy as SrNo and joins the client name. It
        // joins group names with FOR XML PATH, and STUFF removes the leading comma, so groups A
        // and B give ",A,B" and then "A,B". The outer WHERE drops admin; style 103 formats dates
        // as dd/mm/yyyy.
        string strSearch = "SELECT * FROM (SELECT row_number() OVER (ORDER BY " + TableOrderBy + ") SrNo,User_name [User Name],Client_Name [Client Name],STUFF((Select ','+COALESCE(Group_Name, '') FROM User_Group  LEFT JOIN Group_Master ON Group_Master.Group_Id=User_Group.Group_Id  where User_Master.User_Id=User_Group.User_Id FOR XML PATH ('')),1,1,'') as [Group]  ,User_Master.Contact_No [Contact No],User_Master.Email_Id [Email Id],Convert(VARCHAR,Created_Date,103) [Created Date],Convert(VARCHAR,Last_Login_Date,103)+' '+Convert(VARCHAR,Last_Login_Date,101) [Last Login]  FROM " + TableName + " LEFT JOIN Client_Master ON Client_Master.Client_Id=User_Master.Client_Id) " +
            TableName + " WHERE [User name]<>'admin' ";
        // The first filter applies only when both text and field are given. The column is named by
        // the item text in brackets, and a value starting with "n" marks a numeric column.
        if (txtSearch.Text != string.Empty && ddSearch.SelectedValue != "--Select--")
        {
            strSearch = strSearch + " AND [" + ddSearch.SelectedItem.Text + "]";
            if (ddSearch.SelectedValue.Substring(0, 1) == "n")
            {
                if (!FunctionClassObj.IsDecimal(txtSearch.Text.Trim()))
                {
                    // On a non-numeric value, the record at the current position is reloaded and
                    // shown before returning, so the form is not left empty.
                    Master.DisplayError("Search Value should be Numeric");
                    currentPosition = Convert.ToInt32(lblCurrentPosition.Text);
                    GetData();
                    DisplayData();
                    txtSearch.Focus();
                    return;
                }
            }
                
            // "Start With" gives 'x%', "End With" gives '%x' and "Like" gives '%x%'. Any other
            // choice is used as the SQL operator itself, so "=" gives = 'x'. Single quotes are
            // removed from the text.
            if (Search_Opr1.SelectedValue == "Start With")
            {
                strSearch = strSearch + " Like '" + txtSearch.Text.Trim().Replace("'", "") + "%' ";
            }
            else if (Search_Opr1.SelectedValue == "End With")
            {
                strSearch = strSearch + " Like '%" + txtSearch.Text.Trim().Replace("'", "") + "' ";
            }
            else if (Search_Opr1.SelectedValue == "Like")
            {
                strSearch = strSearch + " Like '%" + txtSearch.Text.Trim().Replace("'", "") + "%' ";
            }
            else
            {
                strSearch = strSearch + Search_Opr1.SelectedValue + " '" + txtSearch.Text.Trim().Replace("'", "") + "' ";
            }
            if (ddSearch1.SelectedValue != "--Select--")
            {
                // The radio list value is inserted as the connector between the first and second
                // conditions.
                strSearch = strSearch + RadioButtonList1.SelectedValue + " [" + ddSearch1.SelectedItem.Text + "]";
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
                {
                    strSearch = strSearch + " Like '" + txtSearch1.Text.Trim().Replace("'", "") + "%' ";
                }
                else if (Search_Opr2.SelectedValue == "End With")
                {
                    strSearch = strSearch + " Like '%" + txtSearch1.Text.Trim().Replace("'", "") + "' ";
                }
                else if (Search_Opr2.SelectedValue == "Like")
                {
                    strSearch = strSearch + " Like '%" + txtSearch1.Text.Trim().Replace("'", "") + "%' ";
                }
                else
                {
                    strSearch = strSearch + Search_Opr2.SelectedValue + " '" + txtSearch1.Text.Trim().Replace("'", "") + "' ";
                }
            }

        }
        dtTemp = FunctionClassObj.GetData(strSearch);
        if (dtTemp.Rows.Count == 0)
        {
            Master.DisplayError("No Record Found.");
            dgvSearchGrid.DataSource = dtTemp;
            dgvSearchGrid.DataBind();
        }
        else
        {
            // The first result's SrNo becomes the current position, and the mode becomes Edit.
            lblCurrentPosition.Text = dtTemp.Rows[0]["SrNo"].ToString();
            lblMode.Text = "Edit";
            dgvSearchGrid.DataSource = dtTemp;
            dgvSearchGrid.DataBind();
        }
        // When nothing is found the label keeps its earlier value, so the position is unchanged.
        currentPosition = Convert.ToInt32(lblCurrentPosition.Text);
        TabContainer1.ActiveTabIndex = 2;
		}
	catch (Exception ex)
        {
            Master.DisplayError(ex.Message);
        }
    }

    protected void dgvSearchGrid_ItemCommand(object source, DataGridCommandEventArgs e)
    {
        // Cell 1 holds the row's SrNo. It is used as the position that GetData loads before the
        // form tab is shown in Edit mode.
        if (e.CommandName == "Edit")
        {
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
        // Hides the SrNo cell in every item, header included, so it is never shown but can still
        // be read by ItemCommand.
        e.Item.Cells[1].Visible = false;
    }

    protected void printButton_Click(object sender, ImageClickEventArgs e)
    {
        // Column 0 is hidden before rendering so it is left out of the printed HTML.
        dgvSearchGrid.Columns[0].Visible = false;

        StringWriter stringWrite = new StringWriter();
        HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
        dgvSearchGrid.RenderControl(htmlWrite);
        // The rendered grid HTML is passed through Session["PrintMe"], and the client function
        // PrintOpen() is registered to run on return.
        Session["PrintMe"] =stringWrite.ToString();
        ScriptManager.RegisterClientScriptBlock(this, this.GetType(), "", "PrintOpen()", true);
    }

    protected void printExcel_Click(object sender, ImageClickEventArgs e)
    {
        // Column 0 is hidden so it is left out of the exported file.
        dgvSearchGrid.Columns[0].Visible = false;

        ExportData(dgvSearchGrid, "DIDGroupName.xls", "Excel");
    }

    protected void printWord_Click(object sender, ImageClickEventArgs e)
    {
        dgvSearchGrid.Columns[0].Visible = false;

        ExportData(dgvSearchGrid, "DIDGroupName.doc", "Word");
    }

    /// <summary>
    /// Sets all four checkboxes in every row, and the four header boxes, to the sender's state. It
    /// then copies the grid back into the ViewState table so that Save and SaveCheck see the
    /// change.
    /// </summary>
    protected void chkSelectAll_CheckedChanged(object sender, EventArgs e)
    {
        foreach (GridViewRow gvRow in gvRights.Rows)
        {
            chk = (CheckBox)gvRow.Cells[0].FindControl("Form_Open");
            chk.Checked = ((CheckBox)sender).Checked;
            chk = (CheckBox)gvRow.Cells[0].FindControl("Form_Insert");
            chk.Checked = ((CheckBox)sender).Checked;
            chk = (CheckBox)gvRow.Cells[0].FindControl("Form_Update");
            chk.Checked = ((CheckBox)sender).Checked;
            chk = (CheckBox)gvRow.Cells[0].FindControl("Form_Delete");
            chk.Checked = ((CheckBox)sender).Checked;
        }

        ((CheckBox)gvRights.HeaderRow.FindControl("chkOpenAll")).Checked = ((CheckBox)sender).Checked;
        ((CheckBox)gvRights.HeaderRow.FindControl("chkInsertAll")).Checked = ((CheckBox)sender).Checked;
        ((CheckBox)gvRights.HeaderRow.FindControl("chkUpdateAll")).Checked = ((CheckBox)sender).Checked;
        ((CheckBox)gvRights.HeaderRow.FindControl("chkDeleteAll")).Checked = ((CheckBox)sender).Checked;
        
        //Update gridview to dt
        dtTemp = (DataTable)ViewState["dtUserRights"];
        UpdateDtWithGridView(gvRights, dtTemp);
        ViewState["dtUserRights"] = dtTemp;
    }

    /// <summary>
    /// The column-wide handlers set only their own flag in each row before syncing the grid into
    /// the ViewState table.
    /// </summary>
    protected void chkOpenAll_CheckedChanged(object sender, EventArgs e)
    {
        foreach (GridViewRow gvRow in gvRights.Rows)
        {
            chk = (CheckBox)gvRow.Cells[0].FindControl("Form_Open");
            chk.Checked = ((CheckBox)sender).Checked;
        }
        //Update gridview to dt
        dtTemp = (DataTable)ViewState["dtUserRights"];
        UpdateDtWithGridView(gvRights, dtTemp);
        ViewState["dtUserRights"] = dtTemp;
    }

    protected void chkInsertAll_CheckedChanged(object sender, EventArgs e)
    {
        foreach (GridViewRow gvRow in gvRights.Rows)
        {
            chk = (CheckBox)gvRow.Cells[0].FindControl("Form_Insert");
            chk.Checked = ((CheckBox)sender).Checked;
        }
        //Update gridview to dt
        dtTemp = (DataTable)ViewState["dtUserRights"];
        UpdateDtWithGridView(gvRights, dtTemp);
        ViewState["dtUserRights"] = dtTemp;
    }

    protected void chkUpdateAll_CheckedChanged(object sender, EventArgs e)
    {
        foreach (GridViewRow gvRow in gvRights.Rows)
        {
            chk = (CheckBox)gvRow.Cells[0].FindControl("Form_Update");
            chk.Checked = ((CheckBox)sender).Checked;
        }
        //Update gridview to dt
        dtTemp = (DataTable)ViewState["dtUserRights"];
        UpdateDtWithGridView(gvRights, dtTemp);
        ViewState["dtUserRights"] = dtTemp;
    }

    protected void chkDeleteAll_CheckedChanged(object sender, EventArgs e)
    {
        foreach (GridViewRow gvRow in gvRights.Rows)
        {
            chk = (CheckBox)gvRow.Cells[0].FindControl("Form_Delete");
            chk.Checked = ((CheckBox)sender).Checked;
        }
        //Update gridview to dt
        dtTemp = (DataTable)ViewState["dtUserRights"];
        UpdateDtWithGridView(gvRights, dtTemp);
        ViewState["dtUserRights"] = dtTemp;
    }
    
    /// <summary>
    /// A single checkbox change copies the whole grid back into the ViewState table, because Save
    /// reads only that table.
    /// </summary>
    protected void Form_Open_CheckedChanged(object sender, EventArgs e)
    {
        //Update gridview to dt
        dtTemp = (DataTable)ViewState["dtUserRights"];
        UpdateDtWithGridView(gvRights, dtTemp);
        ViewState["dtUserRights"] = dtTemp;
    }
    protected void Form_Insert_CheckedChanged(object sender, EventArgs e)
    {
        //Update gridview to dt
        dtTemp = (DataTable)ViewState["dtUserRights"];
        UpdateDtWithGridView(gvRights, dtTemp);
        ViewState["dtUserRights"] = dtTemp;
    }
    protected void Form_Update_CheckedChanged(object sender, EventArgs e)
    {
        //Update gridview to dt
        dtTemp = (DataTable)ViewState["dtUserRights"];
        UpdateDtWithGridView(gvRights, dtTemp);
        ViewState["dtUserRights"] = dtTemp;
    }
    protected void Form_Delete_CheckedChanged(object sender, EventArgs e)
    {
        //Update gridview to dt
        dtTemp = (DataTable)ViewState["dtUserRights"];
        UpdateDtWithGridView(gvRights, dtTemp);
        ViewState["dtUserRights"] = dtTemp;
    }

    /// <summary>
    /// Sets the user's password to their user name, encrypted with the same passphrase used in
    /// Save.
    /// </summary>
    protected void btnResetPassword_Click(object sender, EventArgs e)
    {
        FunctionClassObj.ExecuteCommand("Update User_Master Set User_Pwd = EncryptByPassPhrase('PASSPHRASE_PLACEHOLDER','"+ User_Name.Text.Trim().Replace("'","''") +"') WHERE User_ID="+ FunctionClassObj.StringToInt(lblUniqueId.Text));
        Master.DisplayMessage("Password reset sucessfully !");
    }

    /// <summary>
    /// Changing the client rebinds the group list with that client's active groups.
    /// </summary>
    protected void Client_SelectedIndexChanged(object sender, EventArgs e)
    {
        FunctionClassObj.BindListBox(ref User_Group, "Select Group_ID,Group_Name FROM Group_Master Where GroupISActive=1 AND Client_Id=" + Client.SelectedValue + " ORDER BY Group_Name");
    }
}
