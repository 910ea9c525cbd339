public partial class DeviceStatus
{
    protected global::System.Web.UI.WebControls.Label Faulty_Devices;
    protected global::System.Web.UI.WebControls.DropDownList Client_Name;
    protected global::System.Web.UI.WebControls.DropDownList Site_Name;
    protected global::System.Web.UI.WebControls.DropDownList Device_Name;
    protected global::System.Web.UI.WebControls.Button btnSearch;
    protected global::System.Web.UI.WebControls.Button btnClear;
    protected global::System.Web.UI.WebControls.Label ErrorMessage;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl ShowError;
    protected global::System.Web.UI.WebControls.GridView GridView1;
}
