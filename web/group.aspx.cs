/*
 * Maintains group records, each tied to one client and a set of that client's sites, on a page
 * with a search tab (index 1) listing groups and an edit tab (index 0) showing one record. Toolbar
 * buttons pass a command name to the inherited MyButtonClick, and the MyRefresh override here
 * handles those same names. It checks the rights labels, writes the group and its site links, and
 * reloads the search grid. Page state lives in labels: mode, current position, row id, unique id
 * and rights. Page_Load reads lblCurrentPosition into currentPosition before any handler runs, and
 * lblMode ("Add", "Edit" or empty) decides which buttons ButtonEnableDisable enables.
 */
using System;
using System.IO;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class GroupMaster : MyDataPage
{
   /// <summary>
   /// Hides the base Master with one typed as Administrator_MasterPage so DisplayError,
   /// DisplayMessage and registerpostback can be called directly; the cast throws if the page runs
   /// under a master page of another type.
   /// </summary>
   public new Administrator_MasterPage Master
        {
            get
            {
                return (Administrator_MasterPage)this.Page.Master;
            }
        }
   protected void Page_Load(object sender, EventArgs e)
   {
       // Set on every request before anything else, because searchRecords, SaveCheck and the save
       // queries all build their SQL from TableName and TableOrderBy.
       TableName = "Group_Master";
       TableOrderBy = "Group_Name";
       // lblCurrentPosition must hold an integer on every request, since Convert.ToInt32 throws on
       // empty or non-numeric text; that is why the delete path writes "0" rather than clearing
       // it.
       currentPosition = Convert.ToInt32(lblCurrentPosition.Text);
       if (!IsPostBack)
       {
           // Runs on first load only and fills lblAddRight, lblEditRight and lblDelRight, which
           // MyRefresh later compares with the string "False".
           IsAuthenticatedUser(Path.GetFileName(HttpContext.Current.Request.Url.AbsolutePath), Path.GetFileNameWithoutExtension(HttpContext.Current.Request.Url.AbsolutePath), Convert.ToString(Session["UserId"]), ref lblAddRight, ref lblEditRight, ref lblDelRight);

           // Only active clients are listed, sorted by name; ClearData resets the list to index 0,
           // so the first entry is the default client.
           FunctionClassObj.BindDropDown(ref Client, "SELECT CLIENT_ID,CLIENT_NAME FROM Client_Master Where ClientISActive=1 ORDER BY CLIENT_NAME");

           searchRecords();
           // When dtMain has no rows after the search, the mode is blanked, so ButtonEnableDisable
           // below enables only Add.
           if (dtMain.Rows.Count <= 0)
           {
               lblMode.Text = "";
           }
       }
       Master.registerpostback(printExcel);
       Master.registerpostback(printWord);
       // Button states are recomputed from lblMode on every request, after any first-load change
       // above.
       ButtonEnableDisable(lblMode.Text);
   }

   public override void DisplayData()
   {
       if (dtMain.Rows.Count > 0)
       {
           lblUniqueId.Text = dtMain.Rows[0]["Group_Id"].ToString();
           Group_Name.Text = dtMain.Rows[0]["Group_Name"].ToString();
           lblRowId.Text = dtMain.Rows[0]["row_id"].ToString();
           FunctionClassObj.SelectValue(ref Client, dtMain.Rows[0]["Client_Id"].ToString());
           // The site list is rebound to this record's client before anything is selected, so only
           // that client's active sites appear; the next call then marks the sites linked to the
           // group in Group_SITE.
           FunctionClassObj.BindListBox(ref Group_Sites, "SELECT Site_ID,Site_NAME FROM Site_Master Where SiteISActive=1 AND Client_Id=" + dtMain.Rows[0]["Client_Id"].ToString() + "  ORDER BY Site_NAME");
           FunctionClassObj.SelectListBoxWithCmd(ref Group_Sites, "SELECT Site_ID FROM Group_SITE WHERE Group_Id=" + lblUniqueId.Text);
       }
       else
       {
           // With no row to show, the form becomes a blank Add form.
           ClearData();
       }
           
   }

   public override void ClearData()
   {
       lblUniqueId.Text = Group_Name.Text = string.Empty;
       Client.SelectedIndex = 0;
       // The condition 1=2 returns no rows, so the list is bound empty with the usual columns
       // until a client is chosen.
       FunctionClassObj.BindListBox(ref Group_Sites, "SELECT Site_ID,Site_NAME FROM Site_Master Where 1=2");
       TabContainer1.ActiveTabIndex = 0;
       lblMode.Text = "Add";
       ButtonEnableDisable(lblMode.Text);
   }

   public override void MyRefresh(string command)
   {
       switch (command)
       {
           case "Add":
               // A right counts as denied only when its label holds exactly "False"; any other
               // text is treated as allowed.
               if(lblAddRight.Text=="False")
               {
                   Master.DisplayError("Access Denied.");
                   cancel();
                   return;
               }
               lblMode.Text = "Add";
               ClearData();
               Group_Name.Focus();
               break;
           case "Delete":
               if (lblDelRight.Text == "False")
               {
                   Master.DisplayError("Access Denied.");
                   return;
               }
               // Read before the checks below, so a non-numeric lblRowId throws even when the
               // delete is then refused.
               rowId = Convert.ToInt32(lblRowId.Text);
               // Deletion needs a record open on the edit tab; index 1 is the search tab.
               if (TabContainer1.ActiveTabIndex == 1)
               {
                   Master.DisplayError("Select record for deletion !!");
                   return;
               }
               if (FunctionClassObj.StringToInt(lblUniqueId.Text) <= 0)//If record not displayed on Search Page
               {
                   Master.DisplayError("Select record for deletion !!");
                   return;
               }
               // A group still referenced by User_Group is refused. For example, a count of 2
               // stops the delete before the base class is reached.
               if (FunctionClassObj.ExecuteScalar("SELECT COUNT(*) FROM User_Group Where Group_Id=" + lblUniqueId.Text) > 0)
               {
                   Master.DisplayError("You can't delete This Group because it is used in User Master !");
                   return;
               }
               
               // The base class carries out the delete. The log line after it uses the group name
               // still shown in the form.
               base.MyRefresh("Delete");
               Master.DisplayMessage("Record deleted sucessfully!!");
               AddUserLog("Group Name " + Group_Name.Text + " Deleted.");
               // If nothing is left, the position and row labels are set to "0" so that later
               // Convert.ToInt32 calls still parse.
               if (dtMain.Rows.Count == 0)
               {
                   lblMode.Text = "";
                   lblRowId.Text = "0";
                   lblCurrentPosition.Text = "0";
                   Master.DisplayError("No More Record to Delete");
               }
               searchRecords();
               break;
           case "Save":
               // Empty mode means no record is open and no add is in progress, so Save does
               // nothing.
               if (lblMode.Text == "")
               {
                   return;
               }
               // The mode, not the button, decides which right is checked: Add needs add rights
               // and Edit needs edit rights.
               if ((lblMode.Text == "Add" && lblAddRight.Text == "False") || (lblMode.Text == "Edit" && lblEditRight.Text == "False"))
               {
                   Master.DisplayError("Access Denied.");
                   return;
               }
               if (!SaveCheck()) return;

               if (lblMode.Text == "Add")
               {
                   // The insert and SCOPE_IDENTITY run as one batch, so lblUniqueId receives the
                   // new Group_Id that the site links below need. Apostrophes are removed from the
                   // name, so O'Neil is stored as ONeil.
                   lblUniqueId.Text = FunctionClassObj.ExecuteScalarString("INSERT INTO " + TableName + " (Group_Name,Client_Id,GroupIsActive) Values('" + Group_Name.Text.Replace("'", "").Trim() + "','" + Client.SelectedValue + "','" + GroupIsActive.SelectedValue + "');SELECT SCOPE_IDENTITY()");
                   AddUserLog("Group Name " + Group_Name.Text + " Added.");
               }
               else
               {
                   FunctionClassObj.ExecuteCommand("UPDATE " + TableName + " SET Group_Name = '" + Group_Name.Text.Replace("'", "").Trim() + "',Client_id='" + Client.SelectedValue + "',GroupIsActive='" + GroupIsActive.SelectedValue + "' WHERE Group_Id = '" + lblUniqueId.Text + "'");
                   AddUserLog("Group Name " + Group_Name.Text + " Saved.");
               }
               // Site links are replaced wholesale: every GROUP_SITE row for the group is deleted,
               // then one row is inserted per selected item, skipping value "0". For example, if a
               // group had sites 3 and 5 and only 5 stays selected, both rows are deleted and 5 is
               // inserted again.
               FunctionClassObj.ExecuteCommand("Delete FROM GROUP_SITE WHERE Group_Id=" + lblUniqueId.Text);
               foreach (ListItem siteItem in Group_Sites.Items)
               {
                   if (siteItem.Selected == true)
                   {
                       if (siteItem.Value != "0")
                           FunctionClassObj.ExecuteCommand("INSERT INTO GROUP_SITE (Group_Id,Site_Id) VALUES(" + FunctionClassObj.StringToInt(lblUniqueId.Text) + "," + siteItem.Value + ")");
                   }
               }
               
               Master.DisplayMessage("Record saved sucessfully!!");
               searchRecords();
               // Finds the saved row's 1-based rank in the same ordering searchRecords uses for
               // SrNo, so navigation lands on it; a group that now sorts third by name gives 3.
               currentPosition = FunctionClassObj.ExecuteScalar("SELECT row_no FROM (SELECT *,row_number() Over (Order By " + TableOrderBy + ") AS row_no FROM " + TableName + ") AS " + TableName + " WHERE Group_Id = '" + lblUniqueId.Text.Trim().Replace("'", "") + "'");
               lblCurrentPosition.Text = Convert.ToString(currentPosition);
               // After a save the record stays open in Edit mode.
               lblMode.Text = "Edit";
               break;
           case "Cancel":
               // Cancel returns to the search tab, with Edit mode when dtMain still has rows and
               // empty mode otherwise.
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
               // currentPosition is copied to the label so that Page_Load restores it on the next
               // request.
               lblCurrentPosition.Text = Convert.ToString(currentPosition);
               break;
       }
       ButtonEnableDisable(lblMode.Text);
   }
   /// <summary>
   /// In Edit mode, CheckTimeStamp on row_id refuses to save a record that changed or was deleted
   /// after it was loaded. The group name must then not already exist; it is compared after the
   /// same apostrophe removal and trim that saving applies.
   /// </summary>
   private bool SaveCheck()
   {
       rowId = Convert.ToInt32(lblRowId.Text);
       if (lblMode.Text == "Edit" && !FunctionClassObj.CheckTimeStamp(TableName, rowId))
       {
           Master.DisplayError("Record already Edited/Deleted by some other user.");
           return false;
       }

       if (FunctionClassObj.CheckExisting(TableName, "Group_Name= '" + Group_Name.Text.Replace("'", "").Trim() + "'", lblMode.Text, rowId))
       {
           Master.DisplayError("Group Name already Exists");
           Group_Name.Focus();
           return false;
       }
       return true;
   }
   /// <summary>
   /// Each toolbar handler only passes a command name that matches a case in MyRefresh.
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
   /// Add mode allows only Save and Cancel, Edit mode enables all four buttons, and any other mode,
   /// including empty, allows only Add.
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

   #region Search
   protected void BtnSearch_Click(object sender, EventArgs e)
   {
       searchRecords();
   }
   protected void ddSearch1_SelectedIndexChanged(object sender, EventArgs e)
   {
       // RequiredFieldValidator2 is switched on only while a second search column is chosen.
       if (ddSearch1.SelectedValue != "--Select--")
           RequiredFieldValidator2.Enabled = true;
       else
           RequiredFieldValidator2.Enabled = false;
   }

   protected void TabContainer1_ActiveTabChanged(object sender, EventArgs e)
   {
       // Moving to the search tab clears the search text and reruns the search, which is then
       // unfiltered. Moving to the edit tab starts a blank Add.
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

   public void searchRecords()
   {
       try
       {
           string strColumns = string.Empty;
           // Every dropdown item except --Select-- adds a column: the Value without its first
           // character is the SQL expression and the Text is the alias. For example, value
           // "sGroup_Name" with text "Group" gives Group_Name [Group].
           for (int i = 0; i < ddSearch.Items.Count; i++)
           {
               if (ddSearch.Items[i].Value != "--Select--")
               {
                   if (strColumns == string.Empty)
                       strColumns = ddSearch.Items[i].Value.Substring(1) + " [" + ddSearch.Items[i].Text + "]";
                   else
                       strColumns = strColumns + ", " + ddSearch.Items[i].Value.Substring(1) + " [" + ddSearch.Items[i].Text + "]";
               }
           }
           // The query is wrapped so that filters can name the aliases. SrNo follows TableOrderBy,
           // matching row_no after a save. The LEFT JOIN keeps groups that have no client. SITES
           // joins the group's site names with commas, and STUFF removes the leading comma.
           string strSQL = "SELECT * FROM (SELECT row_number() OVER (ORDER BY " + TableOrderBy + ") SrNo, " + strColumns + ", STUFF((Select ','+COALESCE(Site_Name, '') FROM Group_Site  JOIN Site_Master ON Site_Master.Site_Id=Group_Site.Site_Id  where Group_Master.Group_Id=Group_Site.Group_Id FOR XML PATH ('')),1,1,'') as SITES  FROM " + TableName +" LEFT JOIN Client_Master ON Client_Master.Client_Id=Group_Master.Client_Id) " + TableName;
           // A filter is added only when there is both search text and a chosen column; otherwise
           // every group is listed.
           if (txtSearch.Text != string.Empty && ddSearch.SelectedValue != "--Select--")
           {
               strSQL = strSQL + " WHERE [" + ddSearch.SelectedItem.Text + "]";
               // A leading "n" in the value marks a numeric column. Non-numeric text shows an
               // error, reloads the current record and returns without searching.
               if (ddSearch.SelectedValue.Substring(0, 1) == "n" && !FunctionClassObj.IsDecimal(txtSearch.Text.Trim()))
               {
                   Master.DisplayError("Search Value should be Numeric");
                   currentPosition = Convert.ToInt32(lblCurrentPosition.Text);
                   GetData(); DisplayData();
                   txtSearch.Focus();
                   return;
               }
               // Start With, End With and Like become LIKE patterns; any other operator value,
               // such as =, is placed as it is between the column and the quoted text.
               if (Search_Opr1.SelectedValue == "Start With")
                   strSQL = strSQL + " Like '" + txtSearch.Text.Trim().Replace("'", "") + "%' ";
               else if (Search_Opr1.SelectedValue == "End With")
                   strSQL = strSQL + " Like '%" + txtSearch.Text.Trim().Replace("'", "") + "' ";
               else if (Search_Opr1.SelectedValue == "Like")
                   strSQL = strSQL + " Like '%" + txtSearch.Text.Trim().Replace("'", "") + "%' ";
               else
                   strSQL = strSQL + " " + Search_Opr1.SelectedValue + " '" + txtSearch.Text.Trim().Replace("'", "") + "' ";
               if (ddSearch1.SelectedValue != "--Select--")
               {
                   // The second condition is joined with whatever RadioButtonList1 holds and is
                   // reached only when the first filter applies.
                   strSQL = strSQL + " " + RadioButtonList1.SelectedValue + " [" + ddSearch1.SelectedItem.Text + "]";
                   if (ddSearch1.SelectedValue.Substring(0, 1) == "n" && !FunctionClassObj.IsDecimal(txtSearch1.Text.Trim()))
                   {
                       Master.DisplayError("Search Value should be Numeric");
                       currentPosition = Convert.ToInt32(lblCurrentPosition.Text);
                       GetData(); DisplayData();
                       txtSearch1.Focus();
                       return;
                   }
                   if (Search_Opr2.SelectedValue == "Start With")
                       strSQL = strSQL + " Like '" + txtSearch1.Text.Trim().Replace("'", "") + "%' ";
                   else if (Search_Opr2.SelectedValue == "End With")
                       strSQL = strSQL + " Like '%" + txtSearch1.Text.Trim().Replace("'", "") + "' ";
                   else if (Search_Opr2.SelectedValue == "Like")
                       strSQL = strSQL + " Like '%" + txtSearch1.Text.Trim().Replace("'", "") + "%' ";
                   else
                       strSQL = strSQL + " " + Search_Opr2.SelectedValue + " '" + txtSearch1.Text.Trim().Replace("'", "") + "' ";
               }
           }
           dtTemp = FunctionClassObj.GetData(strSQL );
           // An empty result is still bound so the grid clears, and lblCurrentPosition keeps its
           // old value.
           if (dtTemp.Rows.Count == 0)
           {
               Master.DisplayError("No Record Found.");
               dgvSearchGrid.DataSource = dtTemp;
               dgvSearchGrid.DataBind();
           }
           else
           {
               // The position moves to the first result's SrNo, its rank in the full ordering. A
               // filtered search whose first hit is the fifth group by name sets 5.
               lblCurrentPosition.Text = dtTemp.Rows[0]["SrNo"].ToString();
               lblMode.Text = "Edit";
               dgvSearchGrid.DataSource = dtTemp;
               dgvSearchGrid.DataBind();
           }
           currentPosition = Convert.ToInt32(lblCurrentPosition.Text);
           // Every search that gets this far ends on the search tab, which is why Cancel and
           // Delete land there.
           TabContainer1.ActiveTabIndex = 1;
       }
       catch (Exception exp)
       {
           // Any exception, whether from the query or from parsing the label, is shown as a
           // message instead of propagating.
           Master.DisplayError(exp.Message);
       }
   }

   protected void dgvSearchGrid_ItemCommand(object source, DataGridCommandEventArgs e)
   {
       if (e.CommandName == "Edit")
       {
           // Cell 1 is expected to hold SrNo. It becomes currentPosition for the inherited
           // GetData, and DisplayData then fills the edit tab.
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
       // Hides cell 1 in every item, including the header.
       e.Item.Cells[1].Visible = false;
   }
   #endregion

   protected void printButton_Click(object sender, ImageClickEventArgs e)
   {
       // Column 0 is hidden before rendering. The grid's HTML is stored in Session["PrintMe"], and
       // the client function PrintOpen is then called.
       dgvSearchGrid.Columns[0].Visible = false;
       StringWriter stringWrite = new StringWriter();
       HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
       dgvSearchGrid.RenderControl(htmlWrite);
       Session["PrintMe"] = stringWrite.ToString();
       ScriptManager.RegisterClientScriptBlock(this, GetType(), "", "PrintOpen()", true);
   }

   protected void printExcel_Click(object sender, ImageClickEventArgs e)
   {
       // As with printing, column 0 is hidden before the grid is exported to Excel.
       dgvSearchGrid.Columns[0].Visible = false;
       ExportData(dgvSearchGrid, "DIDGroupName.xls", "Excel");
   }

   protected void printWord_Click(object sender, ImageClickEventArgs e)
   {
       // Same as the Excel export but produces a Word file.
       dgvSearchGrid.Columns[0].Visible = false;
       ExportData(dgvSearchGrid, "DIDGroupName.doc", "Word");
   }

   /// <summary>
   /// Send Sites List In Client In Changed
   /// </summary>
   /// <param name="source"></param>
   /// <param name="e"></param>
   protected void Client_SelectedIndexChanged(object source, EventArgs e)
   {
       // Rebinds the site list to the newly chosen client's active sites, so any earlier
       // selections in the list are lost.
       FunctionClassObj.BindListBox(ref Group_Sites, "SELECT Site_ID,Site_NAME FROM Site_Master Where SiteISActive=1 AND Client_Id=" + Client.SelectedValue + "  ORDER BY Site_NAME");
   }
}
