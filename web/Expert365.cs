/*
 * Answers the phone app's calls by checking the inputs, running one SQL query through
 * FunctionClassObj.GetData into the shared dt table, and returning either a plain message string
 * or that table serialized to JSON by Newtonsoft. Every text the user supplies goes into the SQL
 * literal with its single quotes doubled. Site lists are limited to sites in groups the user
 * belongs to, while the device and history queries are limited by the user's client. Clients must
 * tell a message reply apart from a JSON array, since both come back as strings.
 */
using System;
using System.Web;
using System.Web.Services;
using System.Web.Script.Serialization;
using System.Data;
using System.Data.SqlClient;

/// <summary>
/// The phone app's JSON web service: sign-in, the password reminder, sites, devices, recipes and
/// the readings' history.
/// </summary>
[WebService(Namespace = "http://tempuri.org/")]
[WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
public class Expert365 : System.Web.Services.WebService
{
    /// <summary>
    /// Helper used by every method: GetData returns a DataTable for a query, and IsDate and
    /// DateToMDY check and reformat date strings.
    /// </summary>
    FunctionClass FunctionClassObj = new FunctionClass();
    /// <summary>
    /// Holds the last query's result. Each web method overwrites it before reading it, so no value
    /// carries meaning from one call to the next.
    /// </summary>
    DataTable dt = new DataTable();

    [WebMethod]
    [System.Web.Script.Services.ScriptMethod(ResponseFormat = System.Web.Script.Services.ResponseFormat.Json)]
    public string UserLogin(string userName,string UserPwd)
    {
        // Only the empty string is rejected here. The name is checked before the password, so a
        // blank name is the error reported first.
        if (userName == "")
        {
            return "User name required";
        }
        if (UserPwd == "")
        {
            return "User password required";
        }
        // Decrypts the stored password in SQL and converts it to varchar(30). Doubling the quotes
        // turns a name like a'b into 'a''b' inside the literal.
        dt = FunctionClassObj.GetData("SELECT User_Name,CONVERT(Varchar(30),DECRYPTBYPASSPHRASE('PASSPHRASE_PLACEHOLDER',User_Pwd)) Password From User_Master WHERE User_Name='" + userName.Replace("'", "''") + "'");
        if (dt.Rows.Count > 0)
        {
            // The comparison is ordinal and case-sensitive. If decryption yields NULL, the DBNull
            // cell's ToString gives "", which can never equal the non-empty password that passed
            // the check above.
            if (dt.Rows[0]["Password"].ToString() != UserPwd)
            {
                return "Password not match";
            }
            return "success";
        }
        else
        {
            return "User name not found";
        }
    }

    [WebMethod]
    [System.Web.Script.Services.ScriptMethod(ResponseFormat = System.Web.Script.Services.ResponseFormat.Json)]
    public string ForgotPassword(string userName)
    {
      
        // Runs the same lookup as UserLogin; the reply depends only on whether a row came back.
        dt = FunctionClassObj.GetData("SELECT User_Name,CONVERT(Varchar(30),DECRYPTBYPASSPHRASE('PASSPHRASE_PLACEHOLDER',User_Pwd)) Password From User_Master WHERE User_Name='" + userName.Replace("'", "''") + "'");
        if (dt.Rows.Count > 0)
        {
          
            return "Password will be mail to corresponding maild Id";
        }
        else
        {
            return "User name not found";
        }
    }

    [WebMethod]
    [System.Web.Script.Services.ScriptMethod(ResponseFormat = System.Web.Script.Services.ResponseFormat.Json)]
    public string SiteScreen(string UserName)
    {
        if (UserName == "")
        {
            return "Userame Required";
        }

        // Inner joins mean a site appears only when it has current device data, a device record, a
        // field record and a group link. A site linked to two of the user's groups appears once
        // per link. Styles 103 and 108 build last_Update as dd/mm/yyyy hh:mi:ss.
        dt = FunctionClassObj.GetData("SELECT Site_Name,Device_Name,bus_1_reading,bus_2_reading,bus_3_reading,bus_4_reading,latitude,longitude,REfill_Point, Convert(VARCHAR,Insertion_Date,103)+' '+Convert(VARCHAR,Insertion_Date,108) last_Update FROM Site_master  JOIN Device_Current_Data ON Device_Current_Data.Site=Site_master.Site_id JOIN Device_Master ON Device_Master.IMEI=Device_Current_Data.IMEI JOIN Field_master ON Field_master.Site_ID=Site_master.Site_id JOIN Group_Site ON Group_Site.Site_Id=Site_Master.Site_Id WHERE Group_Site.Group_Id IN (SELECT Group_ID FROM User_Group JOIN User_Master ON User_Master.User_Id=User_Group.User_Id WHERE User_Name='" + UserName.Replace("'", "''") + "')");
        // Newtonsoft writes a DataTable as an array of row objects, so no match yields "[]".
        return Newtonsoft.Json.JsonConvert.SerializeObject(dt);
    }

    [WebMethod]
    [System.Web.Script.Services.ScriptMethod(ResponseFormat = System.Web.Script.Services.ResponseFormat.Json)]
    public string Sites(string UserName)
    {
        if (UserName == "")
        {
            return "Userame Required";
        }
        // The LEFT JOIN keeps sites that have no current recipe, with null recipe columns.
        // Insertion_Date stays a datetime here rather than a formatted string.
        dt = FunctionClassObj.GetData("SELECT Site_Name,latitude,longitude,Field_master.REfill_Point, Current_Recipes.Insertion_Date,Current_Recipes.Evapotranspiration,Current_Recipes.Temprature,Current_Recipes.RainFall, Current_Recipes.Irrigation_Amount,Current_Recipes.Irrigation_Time FROM Site_master JOIN Field_master ON Field_master.Site_ID=Site_master.Site_id JOIN Group_Site ON Group_Site.Site_Id=Site_Master.Site_Id LEFT JOIN Current_Recipes ON Current_Recipes.Site=Site_Master.Site_Id WHERE  Group_Site.Group_Id IN (SELECT Group_ID FROM User_Group JOIN User_Master ON User_Master.User_Id=User_Group.User_Id WHERE User_Name='" + UserName.Replace("'", "''") + "') ");
      
        return Newtonsoft.Json.JsonConvert.SerializeObject(dt);
    }

    [WebMethod]
    [System.Web.Script.Services.ScriptMethod(ResponseFormat = System.Web.Script.Services.ResponseFormat.Json)]
    public string DeviceDetails(string UserName, string SiteName)
    {
        // Results are scoped by the user's Client_Id and the site name rather than by group
        // membership. No empty check is made, so an unknown name simply yields "[]".
        dt = FunctionClassObj.GetData("SELECT Device_Name,bus_1_Reading,bus_2_Reading,bus_3_Reading,bus_4_Reading,Field_Master.REfill_Point,Convert(VARCHAR,Insertion_Date,103)+' '+Convert(VARCHAR,Insertion_Date,108)Insertion_Date FROM Device_master  JOIN Device_Current_Data ON Device_Current_Data.IMEI=Device_master.IMEI JOIN User_Master ON User_Master.Client_Id=Device_Master.Client_Id  JOIN Site_Master ON Site_Master.Site_Id= Device_Current_Data.Site JOIN Field_Master ON Field_Master.Site_Id=Site_Master.Site_Id where User_Name='" + UserName.Replace("'", "''") + "' AND Site_Name='" + SiteName.Replace("'", "''") + "'");
        return Newtonsoft.Json.JsonConvert.SerializeObject(dt);
    }

    [WebMethod]
    [System.Web.Script.Services.ScriptMethod(ResponseFormat = System.Web.Script.Services.ResponseFormat.Json)]
    public string Recipes(string UserName)
    {
        // Unlike Sites, the inner join to Current_Recipes drops sites with no recipe.
        // Moisture_Content is returned under the name Bus_1_Reading.
        dt = FunctionClassObj.GetData("SELECT Site_Name,Field_master.REfill_Point,Moisture_Content Bus_1_Reading,Current_Recipes.Insertion_Date,Current_Recipes.Evapotranspiration,Current_Recipes.Temprature,RainFall,Irrigation_Amount,Irrigation_Time,Current_Recipes.Status FROM Site_master JOIN Field_master ON Field_master.Site_ID=Site_master.Site_id JOIN Group_Site ON Group_Site.Site_Id=Site_Master.Site_Id  JOIN Current_Recipes ON Current_Recipes.Site=Site_Master.Site_Id WHERE Group_Site.Group_Id IN (SELECT Group_ID FROM User_Group JOIN User_Master ON User_Master.User_Id=User_Group.User_Id WHERE User_Name='" + UserName.Replace("'", "''") + "') ");
        return Newtonsoft.Json.JsonConvert.SerializeObject(dt);
    }


    [WebMethod]
    [System.Web.Script.Services.ScriptMethod(ResponseFormat = System.Web.Script.Services.ResponseFormat.Json)]
    public string HistoricalGraph(string UserName,string SiteName,string FromDate,string ToDate)
    {
      
        // The checks run in this order, so when several inputs are bad only the first failing one
        // is reported, and the dates are validated before the user name.
        if (FromDate == "")
        {
            return "From date required !!";
        }
        if (ToDate == "")
        {
            return "To date required !!";
        }
        if (!FunctionClassObj.IsDate(FromDate))
        {
            return "From date not correct";
        }
        if (!FunctionClassObj.IsDate(ToDate))
        {
            return "To date not correct";
        }
        if (UserName == "")
        {
            return "Userame Required";
        }
        // The 00:00 and 23:59:59.997 suffixes make both end days fully inclusive. .997 is the last
        // value SQL Server datetime stores before midnight, while .999 would round up to the next
        // day. Rows come back newest first.
        dt = FunctionClassObj.GetData("SELECT Device_Name,bus_1_Reading,bus_2_Reading,bus_3_Reading,bus_4_Reading,Convert(VARCHAR,Insertion_Date,103)+' '+Convert(VARCHAR,Insertion_Date,108) Insertion_Date FROM Device_Historical_Data  JOIN Device_master ON Device_Historical_Data.IMEI=Device_master.IMEI JOIN User_Master ON User_Master.Client_Id=Device_Master.Client_Id  JOIN Site_Master ON Site_Master.Site_Id= Device_Historical_Data.Site  where User_Name='" + UserName.Replace("'", "''") + "' AND Insertion_Date >='" + FunctionClassObj.DateToMDY(FromDate) +" 00:00' AND Insertion_Date<='"+ FunctionClassObj.DateToMDY(ToDate) +" 23:59:59.997' AND Site_Name='" + SiteName.Replace("'", "''") + "' ORDER BY Device_Historical_Data.Insertion_Date DESC");
        return Newtonsoft.Json.JsonConvert.SerializeObject(dt);
    }
}
