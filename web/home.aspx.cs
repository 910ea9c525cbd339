/*
 * Builds a dashboard page. It first checks that the session holds a user id. On the first
 * (non-postback) load it fills four labels with table row counts and seven hidden fields with
 * active/inactive and recipe-status tallies. All of these are read through FunctionClassObj, which
 * comes from the inherited MyDataPage. Each tally query yields one row whose values pass through
 * StringToInt before being written as text, so the numbers reach the browser inside the hidden
 * fields.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

/// <summary>
/// IRequiresSessionState gives the page read/write session access, which the UserId check in
/// Page_Load depends on.
/// </summary>
public class Home : MyDataPage, System.Web.SessionState.IRequiresSessionState
{
    protected Label Clients;
    protected Label Sites;
    protected Label Devices;
    protected Label Users;
    /// <summary>
    /// These hidden fields carry the tally numbers; a field keeps its markup value when its query
    /// returns no rows.
    /// </summary>
    protected HiddenField CautionVal;
    protected HiddenField RecentVal;
    protected HiddenField CriticalVal;
    protected HiddenField DeviceActive;
    protected HiddenField DeviceInactive;
    protected HiddenField FieldsActive;
    protected HiddenField FieldsInActive;

    protected void Page_Load(object sender, EventArgs e)
    {
        if (Session["UserId"] == null)
        {
            // Passing false does not end the response, so the explicit return is what keeps the
            // queries from running for a request without a user id.
            Response.Redirect("Login.aspx", false);
            return;
        }

        // Counts are computed only on the first request; on postback the controls keep their
        // values from view state and posted form data instead of re-querying.
        if (!IsPostBack)
        {
            // Every client is counted, for user "1" too (the filter after -- is an SQL comment).
            Clients.Text = FunctionClassObj.ExecuteScalarString
            ("Select Count(*) FROM Client_Master --WHERE ClientIsActive=1");

            Sites.Text = FunctionClassObj.ExecuteScalarString
                ("Select Count(*) FROM Site_Master --WHERE SiteIsActive=1");

            Devices.Text = FunctionClassObj.ExecuteScalarString
                ("Select Count(*) FROM Device_Master --WHERE DeviceStatus=1");

            Users.Text = FunctionClassObj.ExecuteScalarString
                ("Select Count(*) FROM User_Master --WHERE UserIsActive=1");

            // Each device lands in exactly one sum: DeviceStatus=1 counts as active and anything
            // else, NULL included, as inactive, so 10 devices with 7 at status 1 give 7 and 3.
            dtTemp = FunctionClassObj.GetData
                ("SELECT ACTIVEDevice  ActPer,INACTIVEDevice  InActPer FROM (SELECT " +
                "SUM(CASE WHEN DeviceStatus=1 THEN 1 ELSE 0 END ) ACTIVEDevice,SUM(CASE WHEN DeviceStatus=1 THEN 0 ELSE 1 END ) INACTIVEDevice" +
                ",COUNT(*) TotalDevice FROM Device_Master) AS Device");
            if (dtTemp.Rows.Count > 0)
            {
                DeviceActive.Value = FunctionClassObj.StringToInt(dtTemp.Rows[0]["ActPer"].ToString()).ToString();
                DeviceInactive.Value = FunctionClassObj.StringToInt(dtTemp.Rows[0]["InActPer"].ToString()).ToString();
            }

            dtTemp = FunctionClassObj.GetData
                ("SELECT ACTIVEField ActPer,INACTIVEField InActPer FROM (SELECT " +
                "SUM(CASE WHEN Field_Status=1 THEN 1 ELSE 0 END ) ACTIVEField,SUM(CASE WHEN Field_Status=1 THEN 0 ELSE 1 END ) INACTIVEField" +
                ",COUNT(*) TotalDevice FROM Field_Master) AS Field");
            if (dtTemp.Rows.Count > 0)
            {
                FieldsActive.Value = FunctionClassObj.StringToInt(dtTemp.Rows[0]["ActPer"].ToString()).ToString();
                FieldsInActive.Value = FunctionClassObj.StringToInt(dtTemp.Rows[0]["InActPer"].ToString()).ToString();
            }

            // Because of the joins, a recipe is counted once per field on its site, so a site with
            // three fields adds each recipe three times. Recipes with no matching site, client,
            // field or crop drop out entirely.
            dtTemp = FunctionClassObj.GetData
                ("SELECT Recent RecentPer,Caution  CautionPer,Critical CriticalPer FROM" +
                "(SELECT  SUM(CASE WHEN [Status]='Recent' THEN 1 ELSE 0 END) Recent, SUM(CASE WHEN [Status]='Caution' THEN 1 ELSE 0 END) Caution," +
                " SUM(CASE WHEN [Status]='Critical' THEN 1 ELSE 0 END)Critical,COUNT(*) Total FROM Current_Recipes  JOIN Site_Master ON Current_Recipes.Site=Site_Master.Site_Id" +
                " JOIN Client_Master ON Site_Master.Client_Id=Client_Master.Client_Id  " +
                " JOIN Field_Master ON Field_Master.Site_Id=Site_Master.Site_Id JOIN Crop_Master ON Crop_Master.Crop_Id=Field_Master.Crop_Id) AS Recipes");
            if (dtTemp.Rows.Count > 0)
            {
                CautionVal.Value = FunctionClassObj.StringToInt(dtTemp.Rows[0]["CautionPer"].ToString()).ToString();
                RecentVal.Value = FunctionClassObj.StringToInt(dtTemp.Rows[0]["RecentPer"].ToString()).ToString();
                CriticalVal.Value = FunctionClassObj.StringToInt(dtTemp.Rows[0]["CriticalPer"].ToString()).ToString();
            }
        }
    }
}
