using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Net;
using System.Net.Mail;
using System.Web.UI.WebControls;

/// <summary>
/// Data access over the site's connection string, and the conversions and list helpers that the
/// pages share.
/// </summary>
public class FunctionClass
{
    private readonly string connectionString = ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString;

    private SqlCommand NewCommand(SqlConnection connection, string sql, SqlParameter[] parameters)
    {
        SqlCommand command = new SqlCommand(sql, connection);
        if (parameters != null)
            command.Parameters.AddRange(parameters);
        return command;
    }

    public DataTable GetData(string sql)
    {
        return GetData(sql, null);
    }

    public DataTable GetData(string sql, params SqlParameter[] parameters)
    {
        DataTable table = new DataTable();
        using (SqlConnection connection = new SqlConnection(connectionString))
        using (SqlDataAdapter adapter = new SqlDataAdapter(NewCommand(connection, sql, parameters)))
        {
            adapter.Fill(table);
        }
        return table;
    }

    public int ExecuteCommand(string sql)
    {
        return ExecuteCommand(sql, null);
    }

    public int ExecuteCommand(string sql, params SqlParameter[] parameters)
    {
        using (SqlConnection connection = new SqlConnection(connectionString))
        {
            connection.Open();
            return NewCommand(connection, sql, parameters).ExecuteNonQuery();
        }
    }

    private object Scalar(string sql, SqlParameter[] parameters)
    {
        using (SqlConnection connection = new SqlConnection(connectionString))
        {
            connection.Open();
            return NewCommand(connection, sql, parameters).ExecuteScalar();
        }
    }

    /// <summary>The first column of the first row as a number; 0 when there is no row or it is NULL.</summary>
    public int ExecuteScalar(string sql)
    {
        object value = Scalar(sql, null);
        return value == null || value == DBNull.Value ? 0 : Convert.ToInt32(value);
    }

    /// <summary>The first column of the first row as text; "" when there is no row or it is NULL.</summary>
    public string ExecuteScalarString(string sql)
    {
        object value = Scalar(sql, null);
        return value == null || value == DBNull.Value ? "" : Convert.ToString(value);
    }

    public DataTable FilterRecords(DataTable table, string filter)
    {
        DataView view = new DataView(table);
        view.RowFilter = filter;
        return view.ToTable();
    }

    /// <summary>Fills a list from a query (first column the value, second the text) after a "--Select--" item valued "0".</summary>
    public void BindDropDown(ref DropDownList list, string sql)
    {
        Bind(list, sql);
    }

    public void BindListBox(ref ListBox list, string sql)
    {
        Bind(list, sql);
    }

    private void Bind(ListControl list, string sql)
    {
        DataTable table = GetData(sql);
        list.Items.Clear();
        list.Items.Add(new ListItem("--Select--", "0"));
        foreach (DataRow row in table.Rows)
            list.Items.Add(new ListItem(Convert.ToString(row[1]), Convert.ToString(row[0])));
    }

    public void SelectValue(ref DropDownList list, string value)
    {
        list.ClearSelection();
        ListItem item = list.Items.FindByValue(value) ?? list.Items.FindByText(value);
        if (item != null)
            item.Selected = true;
    }

    public void SelectValue(ref CheckBox checkBox, string value)
    {
        checkBox.Checked = StringToBoolean(value);
    }

    public void SelectListBoxWithCommaSeperated(ref ListBox list, string values)
    {
        list.ClearSelection();
        foreach (string value in values.Split(','))
        {
            ListItem item = list.Items.FindByValue(value.Trim());
            if (item != null)
                item.Selected = true;
        }
    }

    public void SelectListBoxWithCmd(ref ListBox list, string sql)
    {
        list.ClearSelection();
        foreach (DataRow row in GetData(sql).Rows)
        {
            ListItem item = list.Items.FindByValue(Convert.ToString(row[0]));
            if (item != null)
                item.Selected = true;
        }
    }

    public int StringToInt(string value)
    {
        int result;
        return int.TryParse(value, out result) ? result : 0;
    }

    public decimal StringToDecimal(string value)
    {
        decimal result;
        return decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out result) ? result : 0;
    }

    public bool StringToBoolean(string value)
    {
        value = (value ?? "").Trim();
        return value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase);
    }

    public bool IsDecimal(string value)
    {
        decimal result;
        return decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out result);
    }

    /// <summary>True for a date written dd/MM/yyyy.</summary>
    public bool IsDate(string value)
    {
        DateTime result;
        return DateTime.TryParseExact((value ?? "").Trim(), "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out result);
    }

    /// <summary>"dd/MM/yyyy" to "MM/dd/yyyy", the form the statements use for date literals.</summary>
    public string DateToMDY(string value)
    {
        return DateTime.ParseExact(value.Trim(), "dd/MM/yyyy", CultureInfo.InvariantCulture).ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
    }

    /// <summary>A quoted 'MM/dd/yyyy' literal for a dd/MM/yyyy text, or NULL when the text is no date.</summary>
    public string DateToMDYWithNull(string value)
    {
        return IsDate(value) ? "'" + DateToMDY(value) + "'" : "NULL";
    }

    /// <summary>A date read from the database, written dd/MM/yyyy for a text box; "" when there is none.</summary>
    public string DateToMDYDate(string value)
    {
        DateTime result;
        return DateTime.TryParse(value, CultureInfo.CurrentCulture, DateTimeStyles.None, out result)
            ? result.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture) : "";
    }

    /// <summary>True while the row read with that row version is unchanged.</summary>
    public bool CheckTimeStamp(string tableName, int rowId)
    {
        return Convert.ToInt32(Scalar("SELECT COUNT(*) FROM " + tableName + " WHERE CONVERT(int, time_stamp) = @rowId",
            new[] { new SqlParameter("@rowId", rowId) })) > 0;
    }

    /// <summary>True when another row meets the condition; in Edit mode the row being edited is left out.</summary>
    public bool CheckExisting(string tableName, string condition, string mode, int rowId)
    {
        string sql = "SELECT COUNT(*) FROM " + tableName + " WHERE (" + condition + ")";
        if (mode == "Edit")
            sql += " AND CONVERT(int, time_stamp) <> @rowId";
        return Convert.ToInt32(Scalar(sql, new[] { new SqlParameter("@rowId", rowId) })) > 0;
    }

    public string SendMail(string to, string from, string subject, string body, string smtpServer, bool isHtml,
        string userName, string password, string port, bool enableSsl)
    {
        try
        {
            using (MailMessage message = new MailMessage(from, to, subject, body))
            using (SmtpClient client = new SmtpClient(smtpServer, StringToInt(port)))
            {
                message.IsBodyHtml = isHtml;
                client.EnableSsl = enableSsl;
                client.Credentials = new NetworkCredential(userName, password);
                client.Send(message);
            }
            return "E-Mail has been sent successfully.";
        }
        catch (Exception ex)
        {
            return ex.Message;
        }
    }
}
