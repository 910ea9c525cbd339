public partial class ReportMasterPage
{
    protected global::System.Web.UI.ScriptManager ScriptManager1;
    protected global::System.Web.UI.WebControls.Label UserName;
    protected global::System.Web.UI.WebControls.Label lblPageName;
    protected global::System.Web.UI.WebControls.Repeater MainRepeater;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl ShowError;
    protected global::System.Web.UI.WebControls.Label ErrorMessage;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl ShowMessage;
    protected global::System.Web.UI.WebControls.Label lblMessage;
}
