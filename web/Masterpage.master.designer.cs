/// <summary>
/// Administrator_MasterPage class.
/// </summary>
/// <remarks>
/// Auto-generated partial class.
/// </remarks>
public partial class Administrator_MasterPage {
    
    /// <summary>
    /// ScriptManager1 control.
    /// </summary>
    /// <remarks>
    /// Auto-generated field.
    /// To change this field, edit the designer file.
    /// </remarks>
    protected global::System.Web.UI.ScriptManager ScriptManager1;
    
    /// <summary>
    /// MainRepeater control.
    /// </summary>
    /// <remarks>
    /// Auto-generated field.
    /// To change this field, edit the designer file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Repeater MainRepeater;
    
    /// <summary>
    /// UserName control.
    /// </summary>
    /// <remarks>
    /// Auto-generated field.
    /// To change this field, edit the designer file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label UserName;
    
    /// <summary>
    /// ContentPlaceHolder2 control.
    /// </summary>
    /// <remarks>
    /// Auto-generated field.
    /// To change this field, edit the designer file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.ContentPlaceHolder ContentPlaceHolder2;
    
    /// <summary>
    /// lblPageName control.
    /// </summary>
    /// <remarks>
    /// Auto-generated field.
    /// To change this field, edit the designer file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label lblPageName;
    
    /// <summary>
    /// ErrorMessage control.
    /// </summary>
    /// <remarks>
    /// Auto-generated field.
    /// To change this field, edit the designer file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label ErrorMessage;
    
    /// <summary>
    /// ShowError control.
    /// </summary>
    /// <remarks>
    /// Auto-generated field.
    /// To change this field, edit the designer file.
    /// </remarks>
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl ShowError;
    
    /// <summary>
    /// lblMessage control.
    /// </summary>
    /// <remarks>
    /// Auto-generated field.
    /// To change this field, edit the designer file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label lblMessage;
    
    /// <summary>
    /// ShowMessage control.
    /// </summary>
    /// <remarks>
    /// Auto-generated field.
    /// To change this field, edit the designer file.
    /// </remarks>
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl ShowMessage;
    
    /// <summary>
    /// UpdatePanel3 control.
    /// </summary>
    /// <remarks>
    /// Auto-generated field.
    /// To change this field, edit the designer file.
    /// </remarks>
    protected global::System.Web.UI.UpdatePanel UpdatePanel3;
    
    /// <summary>
    /// ContentPlaceHolder1 control.
    /// </summary>
    /// <remarks>
    /// Auto-generated field.
    /// To change this field, edit the designer file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.ContentPlaceHolder ContentPlaceHolder1;
    
    /// <summary>
    /// form1 control.
    /// </summary>
    /// <remarks>
    /// Auto-generated field.
    /// To change this field, edit the designer file.
    /// </remarks>
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
}
