using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

/// <summary>
/// The base of every data page: the record at <see cref="currentPosition"/> of the page's table,
/// the navigation and delete commands, user rights, the user log and the grid exports.
/// </summary>
public class MyDataPage : System.Web.UI.Page
{
    public FunctionClass FunctionClassObj = new FunctionClass();
    public DataTable dtMain = new DataTable();
    public DataTable dtTemp = new DataTable();
    public string TableName = "";
    public string TableOrderBy = "";
    public string TableQuery = "";
    public int currentPosition;
    public int rowId;

    /// <summary>The numbered rows of the page: TableQuery, or every row of TableName in TableOrderBy order.</summary>
    private string RecordQuery()
    {
        if (TableQuery != "")
            return TableQuery;
        return "SELECT row_number() OVER (ORDER BY " + TableOrderBy + ") row_no, CONVERT(int, time_stamp) row_id, * FROM " + TableName;
    }

    private int RecordCount()
    {
        return FunctionClassObj.ExecuteScalar("SELECT COUNT(*) FROM (" + RecordQuery() + ") records");
    }

    /// <summary>Loads row number currentPosition into dtMain.</summary>
    public void GetData()
    {
        dtMain = FunctionClassObj.GetData("SELECT * FROM (" + RecordQuery() + ") records WHERE row_no = @position",
            new SqlParameter("@position", currentPosition));
    }

    /// <summary>
    /// Moves to the first, previous, next or last record and shows it (Next at the last record and
    /// Previous at the first show nothing new), then hands the command to MyRefresh. Save goes no
    /// further when the button's validators failed.
    /// </summary>
    public void MyButtonClick(string command)
    {
        if (command == "Save" && !IsValid)
            return;
        if (command == "First" || command == "Previous" || command == "Next" || command == "Last")
        {
            int count = RecordCount();
            if ((command == "Next" && currentPosition >= count) || (command == "Previous" && currentPosition <= 1))
            {
                MyRefresh(command);
                return;
            }
            if (command == "First")
                currentPosition = 1;
            else if (command == "Previous")
                currentPosition = currentPosition - 1;
            else if (command == "Next")
                currentPosition = currentPosition + 1;
            else
                currentPosition = count;
            currentPosition = Math.Max(1, Math.Min(currentPosition, count));
            GetData();
            DisplayData();
        }
        MyRefresh(command);
    }

    public virtual void DisplayData()
    {
    }

    public virtual void ClearData()
    {
    }

    /// <summary>
    /// Handles "Delete": removes the row read with row version rowId and loads the row now at the position
    /// into dtMain; the controls still show the deleted record for the page's own delete code.
    /// </summary>
    public virtual void MyRefresh(string command)
    {
        if (command != "Delete")
            return;
        FunctionClassObj.ExecuteCommand("DELETE FROM " + TableName + " WHERE CONVERT(int, time_stamp) = @rowId",
            new SqlParameter("@rowId", rowId));
        currentPosition = Math.Max(1, Math.Min(currentPosition, RecordCount()));
        GetData();
    }

    public void cancel()
    {
        MyRefresh("Cancel");
    }

    /// <summary>
    /// Sets the three right labels to "True"/"False" for the form. User "1" has every right; a user
    /// without an open right is sent to UnAuthorize.aspx, with the page they came from remembered.
    /// </summary>
    public bool IsAuthenticatedUser(string formUrl, string formName, string userId, ref Label lblAdd, ref Label lblEdit, ref Label lblDelete)
    {
        bool open = true, add = true, edit = true, delete = true;
        if (userId != "1")
        {
            DataTable rights = FunctionClassObj.GetData("SELECT Form_Open, Form_Insert, Form_Update, Form_Delete FROM Rights_Master " +
                "JOIN Menu_Master ON Rights_Master.Form_Id = Menu_Master.Form_Id WHERE Menu_Master.Form_Url = @formUrl AND Rights_Master.User_Id = @userId",
                new SqlParameter("@formUrl", formUrl), new SqlParameter("@userId", FunctionClassObj.StringToInt(userId)));
            open = rights.Rows.Count > 0 && FunctionClassObj.StringToBoolean(rights.Rows[0]["Form_Open"].ToString());
            add = open && FunctionClassObj.StringToBoolean(rights.Rows[0]["Form_Insert"].ToString());
            edit = open && FunctionClassObj.StringToBoolean(rights.Rows[0]["Form_Update"].ToString());
            delete = open && FunctionClassObj.StringToBoolean(rights.Rows[0]["Form_Delete"].ToString());
        }
        lblAdd.Text = add.ToString();
        lblEdit.Text = edit.ToString();
        lblDelete.Text = delete.ToString();
        if (!open)
        {
            Session["LastPage"] = Request.UrlReferrer == null ? null : Request.UrlReferrer.PathAndQuery;
            Response.Redirect("UnAuthorize.aspx", false);
            Context.ApplicationInstance.CompleteRequest();
        }
        return open;
    }

    /// <summary>Writes a row in the user log with the signed-in user and the time.</summary>
    public void AddUserLog(string text)
    {
        FunctionClassObj.ExecuteCommand("INSERT INTO User_Log (User_Id, Log_Text, Log_Date) VALUES (@userId, @text, DATEADD(HOUR, 10, GETUTCDATE()))",
            new SqlParameter("@userId", FunctionClassObj.StringToInt(Convert.ToString(Session["UserId"]))), new SqlParameter("@text", text));
    }

    /// <summary>Sends the control's HTML as an Excel or Word attachment.</summary>
    public void ExportData(Control control, string fileName, string format)
    {
        Response.Clear();
        Response.Buffer = true;
        Response.AddHeader("content-disposition", "attachment;filename=" + fileName);
        Response.ContentType = format == "Word" ? "application/msword" : "application/vnd.ms-excel";
        Response.Charset = "";
        StringWriter stringWrite = new StringWriter();
        HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
        control.RenderControl(htmlWrite);
        Response.Write(stringWrite.ToString());
        Response.End();
    }

    /// <summary>Lets a grid render outside the server form (print and export).</summary>
    public override void VerifyRenderingInServerForm(Control control)
    {
    }

    /// <summary>Copies each grid row's check boxes into the table's columns of the same name.</summary>
    public void UpdateDtWithGridView(GridView grid, DataTable table)
    {
        for (int i = 0; i < grid.Rows.Count && i < table.Rows.Count; i++)
        {
            foreach (DataColumn column in table.Columns)
            {
                CheckBox box = grid.Rows[i].FindControl(column.ColumnName) as CheckBox;
                if (box != null)
                    table.Rows[i][column] = box.Checked.ToString();
            }
        }
    }

    /// <summary>Shows a message on a page without a master page (the sign-in page's lblMsg).</summary>
    public void DisplayMessage(string text)
    {
        Label label = Form.FindControl("lblMsg") as Label;
        HtmlGenericControl panel = Form.FindControl("ErrorMessage") as HtmlGenericControl;
        if (panel != null)
            panel.Visible = true;
        if (label != null)
        {
            label.Visible = true;
            label.Text = text;
        }
    }
}
