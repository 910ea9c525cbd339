public partial class DashBoardMaster
{
    protected global::System.Web.UI.ScriptManager ScriptManager1;
    protected global::System.Web.UI.WebControls.Label UserName;
    protected global::System.Web.UI.WebControls.Label lblPageName;
    protected global::System.Web.UI.WebControls.Repeater MainRepeater;
    protected global::System.Web.UI.WebControls.DropDownList ddlForms;
    protected global::System.Web.UI.WebControls.Repeater rptLeftMenu;
}
